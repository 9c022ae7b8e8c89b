/*
 * Base for the game's characters, holding health, attack range, crit chance and movement values,
 * and running the damage exchange. HitTarget rolls damage and a crit on the attacker, then calls
 * AddDamage on the target's ICharacter. AddDamage applies the crit multiplier, lowers HpCurrent,
 * calls Die at zero and shows a floating text popup. UpdateWalkSound is a coroutine that
 * subclasses start themselves.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ICharacter : MonoBehaviour
{
    #region constants
	const int CRIT_MULTIPLIER = 4;
    #endregion

    protected HashIDs hash;
	protected Animator anim;
    public bool isPlayer;
    
    #region current hp
    private float hpCurrent;
	/// <summary>
	/// Every assignment raises OnHpChanged, even with an unchanged value, so a killing blow fires
	/// it twice: once with the negative value, then with zero.
	/// </summary>
	public float HpCurrent
	{
		get { return hpCurrent; }
		set 
		{
			hpCurrent = value;
            
            if (OnHpChanged != null)
                OnHpChanged(hpCurrent);
		}
	}
    public event Action<float> OnHpChanged;
    #endregion

    public float crit;
    
	public float attackMin;

    public float attackMax;
    /// <summary>
    /// Virtual so subclasses can scale the raw hpMax, attackMin, attackMax and speed fields;
    /// HitTarget reads these getters, not the fields.
    /// </summary>
    public virtual float HpMax { get { return hpMax; } }
    public virtual float AttackMin { get { return attackMin; } }
    public virtual float AttackMax { get { return attackMax; } }

    public float hpMax;
	public float hpRegen;

    public virtual float Speed { get { return speed; } }

    #region CanAttack
    public virtual bool CanAttack
    {
        get;
        set;
    }
    #endregion

    #region CanEat
    public virtual bool CanEat
    {
        get;
        set;
    }
    #endregion

    public bool IsSeeEnemy
    {
        get;
        set;
    }

    public bool IsHearEnemy
    {
        get;
        set;
    }

    public float currentSpeed;

	public float speed;

    public float rotationSpeed;
    
    public GameObject targetToAttack;
	#region checks
    public bool IsAlive()
	{
		return HpCurrent > 0;
	}
    #endregion

    public virtual void Die()
	{
        EffectsManager.Blood (this.transform.position + Vector3.up, transform);
		anim.SetBool(hash.deadBool, true);
	}

	protected virtual bool IsCrit()
	{
		// Integer Random.Range returns 0 to 99, so crit is a percentage: crit 25 gives a 25 in 100
		// chance.
		return UnityEngine.Random.Range(0, 100) < crit;
	}

    #region damage
    public virtual void AddDamage(float damage, GameObject sender, bool isCritical)
	{
        // A dead target takes no further damage, so a corpse is not killed again.
        if (!IsAlive())
            return;

        // Example: 12 damage with a crit becomes 48, and the popup shows this multiplied value
        // cast to int.
        damage = isCritical ? damage * CRIT_MULTIPLIER : damage;

		HpCurrent -= damage;

		if (HpCurrent <= 0)
		{
			HpCurrent = 0;
			Die();
		}

		Color popupColor;
		if (!isPlayer)
		{
			popupColor =isCritical ? new Color(170f/255, 0, 1f) : new Color(170f / 255, 170f / 255, 1f);
		} 
		else
		{
			popupColor = isCritical ? new Color(1f, 0f, 0f) : new Color(1f, 170f / 255, 170f / 255);
		}

        string popupText = isCritical ? String.Format(I18n.GetString("ui.crit_hit"), CRIT_MULTIPLIER, (int)damage) : String.Format(I18n.GetString("ui.damage_popup"), (int)(damage));
        ShowPopup(popupText, popupColor, 2, 2); 

        if (isCritical)
        {
            EffectsManager.Blood(transform.position + Vector3.up, transform);
            EffectsManager.Blood(transform.position + Vector3.up, transform);
        }
	}

    public void HitTarget()
    {
        if (targetToAttack == null)
            return;

        // Float Range, so damage lies between AttackMin and AttackMax; the crit roll uses the
        // attacker's IsCrit, and the target object must carry an ICharacter.
        var damage = UnityEngine.Random.Range(AttackMin, AttackMax);

        var enemy = targetToAttack.GetComponent<ICharacter>();

        enemy.AddDamage(damage, gameObject, IsCrit());
    }
    #endregion

    protected void ShowPopup(string text, Color color, float destroyTime = 2, float yOffset = 2)
    {
        // Needs a child named Popup holding a TextMesh; the clone sits 9 units in front of the
        // main camera, raised by yOffset, and is removed after destroyTime seconds.
        GameObject hitTextGameObject = Instantiate(transform.FindChild("Popup").gameObject) as GameObject;

        Transform cameraTransform = Camera.main.transform;
        hitTextGameObject.transform.position = cameraTransform.position + cameraTransform.forward * 9 + cameraTransform.up * yOffset;

        TextMesh popupTextMesh = hitTextGameObject.GetComponent<TextMesh>();
        popupTextMesh.text = text;
        popupTextMesh.color = color;

        Destroy(hitTextGameObject, destroyTime);
    }

    protected IEnumerator UpdateWalkSound()
    {
        while (true)
        {
            // Steps quicken with movement: currentSpeed 1 gives 0.15 s between checks, while 0
            // gives 0.5 s and plays no step.
            var delayTime = 0.5f - 0.35f * currentSpeed;

            yield return new WaitForSeconds(delayTime);

            if (currentSpeed > 0)
            {
                AudioSource.PlayClipAtPoint(SoundController.Instance().stepSounds[UnityEngine.Random.Range(0, SoundController.Instance().stepSounds.Length)], transform.position);
            }
        }
    }
}
