/*
 * Player character: FixedUpdate turns joystick input into velocity and turning, while HUD button
 * events trigger dash, jump, attack and eat/drink. Health, damage and speed are ICharacter values
 * scaled by Account level multipliers. Level-ups rescale the body, spawn up to two PackMemberAI
 * companions and refill health. Coroutines started in Start run regeneration, stealth reporting,
 * water detection, step sounds and an ad attempt. OnPlayerAttacked and OnPlayerStartedEat drive
 * the companions, while OnStealthChanged, OnEatDrinkStateChanged and OnCanAttack report state to
 * other listeners.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : ICharacter
{
    /// <summary>
    /// Dash widens the main camera's field of view from FOV to DASH_FOV and back.
    /// </summary>
    private int DASH_FOV = 80;
    private int FOV = 60;
    public float JUMP_FORCE = 700;

    public enum EatDrinkState
    {
        None = 0, 
        Eat = 1, 
        Drink = 2
    }
    public enum StealthState
    {
        NoStealth = 0,
        Hidden = 1,
        Visible = 2
    }

    /// <summary>
    /// Length of the downward ground probe used by OnJumpButtonPressed.
    /// </summary>
    const float CAN_JUMP = 1.5f;
    /// <summary>
    /// Maximum sideways look angle applied through tweenRotation at full joystick deflection.
    /// </summary>
    const float rotationAngle = 25f;

    public TweenRotation tweenRotation;
    public float dashSpeed;
    public GameObject spawnPoint;

    private Joystick joystick;
    private Rigidbody cachedRigidbody;
    public Transform cachedTransform;

    private bool isDashLocked = false;
    private bool isAttackInProgress = false;

    private NpcSpawnController npcSpawnController;

    private GameObject packMember1;
    private GameObject packMember2;

    private bool isNearWater;
    private EatDrinkState eatDrinkState;

    #region events
    public event Action<StealthState> OnStealthChanged; 
    public event Action<EatDrinkState> OnEatDrinkStateChanged;
    #endregion

    public bool IsInputEnabled
    {
        get;
        set;
    }

    /// <summary>
    /// Base values times per-level multipliers from Account; Dash changes the raw speed field, so
    /// its boost is scaled too.
    /// </summary>
    public override float HpMax { get { return hpMax * Account.HPOnLvl; } }
    public override float AttackMin { get { return attackMin * Account.DamageOnLvl; } }
    public override float AttackMax { get { return attackMax * Account.DamageOnLvl; } }
    public override float Speed { get { return speed * Account.SpeedOnLvl; } }

	void Start()
	{
        HpCurrent = HpMax;
		IsInputEnabled = true;
		
		anim = GetComponentInChildren<Animator>();
		hash = HashIDs.Instance();
		cachedRigidbody = rigidbody;
		cachedTransform = transform;
		joystick = GameObject.Find("Joystick").GetComponent<Joystick>();

		HudScreen.Instance().OnActionButtonPressed += OnActionButtonPressed;
		HudScreen.Instance().OnAttackButtonPressed += OnAttackButtonPressed;
		HudScreen.Instance().OnJumpButtonPressed += OnJumpButtonPressed;
        HudScreen.Instance().OnEatButtonPressed += EatDrink;

        Account.OnExpChanged += OnExpChanged;
        Account.OnLevelChanged += OnLevelChanged;

        // Must sit on the same GameObject; IsHidden, used by NoiseLevel, Attack and IsCrit,
        // dereferences it.
        npcSpawnController = GetComponent<NpcSpawnController>();

        StartCoroutine(HpRegen());
        StartCoroutine(NoiseLevel());
        StartCoroutine(ShowAds(3));
        StartCoroutine(UpdateWalkSound());
        StartCoroutine(CheckIsNearWater());

        ScheduleNotification();
        // Runs after cachedTransform is set, since it rescales the body and places companions from
        // it.
        UpdateSkills();
    }

    void OnDestroy()
    {
        Account.OnExpChanged -= OnExpChanged;
        Account.OnLevelChanged -= OnLevelChanged;
    }

	void FixedUpdate()
	{
        // Input is zeroed while disabled or dead, which also stops the walking animation and step
        // sounds.
        Vector2 dir = IsInputEnabled && IsAlive() ? joystick.GetDirection() : Vector2.zero;
        currentSpeed = dir.magnitude;

        // Only the stick's vertical axis moves the body, and pushing down (negative y) moves
        // forward: dir (0,-1) gives forward * Speed, while dir (0,1) moves backward. Vertical
        // velocity is kept so gravity and jumps still work.
        cachedRigidbody.velocity = cachedTransform.forward * currentSpeed * Speed * -Vector2.Dot(dir, Vector2.up) + new Vector3(0, cachedRigidbody.velocity.y, 0);
        // The horizontal axis turns the body by up to rotationSpeed degrees per physics step; x 1
        // turns by -rotationSpeed about up.
        cachedRigidbody.rotation *= Quaternion.Euler(-Vector2.Dot(dir, Vector2.right) * rotationSpeed * Vector3.up);

		// Example: x 1 sets the look tween to -25 degrees, x 0 to 0.
		float rotationLookAngle = -Vector2.Dot (dir, Vector2.right) * rotationAngle;
		tweenRotation.to = new Vector3 (0, rotationLookAngle, 0);

		anim.SetFloat(hash.speedFloat, currentSpeed);
	}

    #region CanAttack
    public override bool CanAttack
    {
        get
        {
            return base.CanAttack;
        }
        set
        {
            base.CanAttack = value;

            // Raised on every assignment, including Die's reset to false.
            if (OnCanAttack != null)
                OnCanAttack(value);
        }
    }
    public event Action<bool> OnCanAttack;
    #endregion

    IEnumerator CheckIsNearWater()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            RaycastHit hit;
            // Probes two units ahead for the water layer within two units below a point one unit
            // above the ground.
            Physics.Raycast(new Ray(cachedTransform.position + Vector3.up + cachedTransform.forward * 2, Vector3.up * -1), out hit, 2);
            // A missed raycast leaves hit empty, so collider is null and isNearWater false.
            isNearWater = hit.collider != null && hit.collider.gameObject.layer == Tags.LayerWater;

            // Eat has priority; water decides between Drink and None only while CanEat is false.
            if (!CanEat)
                EatDrinkStateProp = isNearWater ? EatDrinkState.Drink : EatDrinkState.None;
        }
    }

    #region CanEat
    public override bool CanEat
    {
        get
        {
            return base.CanEat;
        }
        set
        {
            base.CanEat = value;

            // Eat wins over Drink; the state is recomputed only while someone listens to
            // OnEatDrinkStateChanged.
            if (OnEatDrinkStateChanged != null)
                EatDrinkStateProp = value ? EatDrinkState.Eat : isNearWater ? EatDrinkState.Drink : EatDrinkState.None;
        }
    }
    #endregion

    void OnActionButtonPressed()
    {
        if (IsInputEnabled && IsAlive() && !isDashLocked)
			StartCoroutine(Dash());
	}

	void OnJumpButtonPressed()
	{
        if (IsInputEnabled && IsAlive())
        {
            // The probe starts one unit up and two ahead and reaches 1.5 units down, so ground
            // ahead must be at most half a unit below the player's base to allow a jump.
            var canJump = Physics.Raycast(cachedTransform.forward * 2 + cachedTransform.position + Vector3.up, -Vector3.up, CAN_JUMP);

			if (canJump)
				cachedRigidbody.AddForce(Vector3.up * JUMP_FORCE);
		}
	}

	void OnAttackButtonPressed()
	{
        if (IsInputEnabled && IsAlive() && !isAttackInProgress)
        {
            // A 0.5 s button debounce, separate from how long Attack itself runs.
            isAttackInProgress = true;
            StartCoroutine (Actions.DelayCall (delegate {
                isAttackInProgress = false;}, 0.5f));

            StartCoroutine (Attack ());
        }
	}
	
	IEnumerator Dash()
	{
		// isDashLocked stops overlapping dashes from stacking dashSpeed; NoiseLevel also treats a
		// dash as noisy.
		isDashLocked = true;
		speed += dashSpeed;
		// FOV rises at 20 degrees per second and falls at 10, so from 60 the dash takes about one
		// second up and two down, roughly three seconds at boosted speed.
		while (Camera.main.fieldOfView < DASH_FOV)
		{
			Camera.main.fieldOfView += 20 * Time.deltaTime; 
			yield return new WaitForEndOfFrame();
		}

		while (Camera.main.fieldOfView > FOV)
		{
			Camera.main.fieldOfView -= 10 * Time.deltaTime; 
			yield return new WaitForEndOfFrame();
		}
		speed -= dashSpeed; 
		isDashLocked = false;
	}

	IEnumerator Attack()
	{
        if (CanAttack)
        {
            // Hidden takedown: slows time to half, moves the camera to one of two attack anchors,
            // locks input and lunges at the target with a TweenPosition.
            if (IsHidden() && targetToAttack != null)
            {
                StartCoroutine(Actions.DelayCall(delegate { EffectsManager.Slash(cachedTransform.position + cachedTransform.forward * 4, cachedTransform.rotation);
                                                            EffectsManager.Slash(cachedTransform.position + cachedTransform.forward * 4, cachedTransform.rotation); },
                                                            Time.timeScale * 0.25f));

                IsInputEnabled = false;
                cachedRigidbody.velocity = Vector3.zero;
                Time.timeScale = 0.5f;

                var anchorAttack = transform.FindChild("AttackCamera" + (UnityEngine.Random.Range(0, 2) < 1 ? "1" : "2") + "Anchor");
                var anchorDefault = transform.FindChild("CameraAnchor");

                Camera.main.transform.position = anchorAttack.position;
                Camera.main.transform.rotation = anchorAttack.rotation;
                anim.SetBool(hash.attack, true);

                cachedTransform.LookAt(new Vector3(targetToAttack.transform.position.x, cachedTransform.position.y, targetToAttack.transform.position.z));

                TweenPosition tween = GetComponent<TweenPosition>();
                tween.from = cachedTransform.position;
                tween.to = targetToAttack.transform.position;
                tween.ResetToBeginning();
                tween.PlayForward();

                // WaitForSeconds runs on scaled time, so 0.5 scaled seconds at timeScale 0.5 is
                // about one real second.
                yield return new WaitForSeconds(Time.timeScale);

                anim.SetBool(hash.attack, false);
                Time.timeScale = 1;

                Camera.main.transform.position = anchorDefault.position;
                Camera.main.transform.rotation = anchorDefault.rotation;
                IsInputEnabled = true;
            }
            else
            {
                EffectsManager.Slash(cachedTransform.position + cachedTransform.forward * 4, cachedTransform.rotation);
                StartCoroutine(Actions.AnimateOnce(anim, hash.attack2));
            }

            // Damage comes after the takedown, so IsCrit rechecks IsHidden at hit time;
            // OnPlayerAttacked then pulls pack members into the fight.
            if (targetToAttack != null)
            {
                HitTarget();
                if (OnPlayerAttacked != null)
                    OnPlayerAttacked(targetToAttack);

                AudioSource.PlayClipAtPoint(SoundController.Instance().hitSounds[UnityEngine.Random.Range(0, SoundController.Instance().hitSounds.Length)], cachedTransform.position);
            }
        }
        else
        {
            // With CanAttack false the swing is only an effect and deals no damage.
            EffectsManager.Slash(cachedTransform.position + cachedTransform.forward * 4, cachedTransform.rotation);
            StartCoroutine(Actions.AnimateOnce(anim, hash.attack2));
        }
	}

    #region exp - level
    void OnExpChanged(int value)
    {
        Color popupColor = new Color(230f / 255f, 200f / 255f, 110f / 255f);
        ShowPopup(string.Format(I18n.GetString("ui.exp_received"), value), popupColor, 2, 0); 
    }

    /// <summary>
    /// After base.Die, a respawn runs 4 s later: full health, a move to spawnPoint, companions
    /// placed 2 units either side and reset to Idle, and the dead animation flag cleared.
    /// </summary>
    public override void Die()
	{
		base.Die();
        CanAttack = false;

        StartCoroutine(Actions.DelayCall(delegate {
            
            HpCurrent = HpMax;
            transform.position = spawnPoint.transform.position;
            transform.rotation = spawnPoint.transform.rotation;

            if (packMember1 != null)
            {
                packMember1.transform.position = cachedTransform.position + cachedTransform.right * 2;
                packMember1.GetComponent<PackMemberAI>().SetIdleState();
            }

            if (packMember2 != null)
            {
                packMember2.transform.position = cachedTransform.position + cachedTransform.right * -2;
                packMember2.GetComponent<PackMemberAI>().SetIdleState();
            }

            anim.SetBool(hash.deadBool, false); 
            
        }, 4));
	}
    #endregion

	IEnumerator HpRegen()
	{
		while (true)
		{
			yield return new WaitForSeconds(10);
            if (IsAlive() && HpCurrent < HpMax)
            {
                // Clamped to HpMax: with HpMax 100, HpCurrent 95 and hpRegen 10, delta is 5 every
                // 10 seconds.
                float delta = Mathf.Clamp(HpCurrent + hpRegen, 0, HpMax) - HpCurrent;
                if (delta != 0)
                {
                    HpCurrent += delta;

                    ShowPopup(String.Format(I18n.GetString("ui.regen_popup"), (int)delta), Color.green, 2, 0);
                }
            }
        }
    }

    #region skills
    void OnLevelChanged(int value)
    {
        Localize localize = NotificationLabel.GetLabel1().GetComponent<Localize>();
        localize.key = "ui.levelup";
        localize.enabled = true;
        NotificationLabel.GetLabel1().SetText(I18n.GetString("ui.levelup"), 3, true);

        EffectsManager.LevelUp(cachedTransform.position, cachedTransform);

        // Level 25 also shows the game over label 2 seconds after the level-up text.
        if (value == 25)
        {
            StartCoroutine(Actions.DelayCall(delegate
            {
                localize.key = "ui.game_over";
                localize.enabled = true;
                NotificationLabel.GetLabel1().SetText(I18n.GetString("ui.game_over"), 5, true);
            }, 2));    
        }

        UpdateSkills();
        // Level-ups refill health to the new, possibly higher, HpMax.
        HpCurrent = HpMax;
    }

    void UpdateSkills()
    {
        // The body grows with the health multiplier: HPOnLvl 2 gives a scale of 1.5.
        cachedTransform.localScale = new Vector3(Account.HPOnLvl, Account.HPOnLvl, Account.HPOnLvl) * 0.75f;

        // Each slot is filled once; existing companions are kept and only get their stats
        // refreshed below.
        if (Account.PackMembersOnLvl > 0 && packMember1 == null)
        {
            packMember1 = Instantiate(Resources.Load("NPC-PackMember") as GameObject, cachedTransform.position + cachedTransform.right * 2, cachedTransform.rotation) as GameObject;
            packMember1.GetComponent<PackMemberAI>().memberNumber = 1;
        }

        if (Account.PackMembersOnLvl > 1 && packMember2 == null)
        {
            packMember2 = Instantiate(Resources.Load("NPC-PackMember") as GameObject, cachedTransform.position + cachedTransform.right * -2, cachedTransform.rotation) as GameObject;
            packMember2.GetComponent<PackMemberAI>().memberNumber = 2;
        }

        if (packMember1 != null)
            UpdatePackMemberGrow(packMember1.GetComponent<PackMemberAI>());

        if (packMember2 != null)
            UpdatePackMemberGrow(packMember2.GetComponent<PackMemberAI>());
    }

    /// <summary>
    /// Stats and size come from Account tables indexed by PackMembersGrowOnLvl, which must be
    /// within their bounds.
    /// </summary>
    void UpdatePackMemberGrow(PackMemberAI member)
    {
        member.attackMin = Account.packMemberAttackMin[Account.PackMembersGrowOnLvl];
        member.attackMax = Account.packMemberAttackMax[Account.PackMembersGrowOnLvl];
        member.crit = Account.packMemberAttackMax[Account.PackMembersGrowOnLvl];
        member.transform.localScale = new Vector3(Account.packMemberSize[Account.PackMembersGrowOnLvl], Account.packMemberSize[Account.PackMembersGrowOnLvl], Account.packMemberSize[Account.PackMembersGrowOnLvl]);
    }
    #endregion
    
    IEnumerator NoiseLevel()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			// While hidden, reports Visible when dashing or moving above the threshold NpcEars
			// uses for hearing, otherwise Hidden; NoStealth when no idle target NPC is close.
			if (IsHidden())
			{
                if (OnStealthChanged != null)
                    OnStealthChanged(isDashLocked || currentSpeed > NpcEars.hearSpeedThreshold ? StealthState.Visible : StealthState.Hidden);
            }
			else 
			{
                if (OnStealthChanged != null)
                    OnStealthChanged(StealthState.NoStealth);
            }
		}
	}

	bool IsHidden()
	{
		// Hidden means a living, idle target NPC exists within NpcAI.ESCAPE_DISTANCE.
		return npcSpawnController.targetNpc != null && Vector3.Distance(cachedTransform.position, npcSpawnController.targetNpc.transform.position) < NpcAI.ESCAPE_DISTANCE && npcSpawnController.targetNpc.GetComponent<NpcAI>().IsIdle() && npcSpawnController.targetNpc.GetComponent<NpcAI>().IsAlive();
	}

    IEnumerator ShowAds(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Retries every 5 s until AdsController reports that an ad was shown.
        while (true)
        {
            Debug.Log("*** Calling show ads ***");
            if (AdsController.ShowAds(true))
            {
                Debug.Log("SHOWN");
                break;
            }
            yield return new WaitForSeconds(5);
        }
    }
	
	void ScheduleNotification()
	{
        int id = 1488;
        // Cancelling the same id first keeps one pending notification; the subtitle depends on
        // whether Level is below 25.
        EtceteraAndroid.cancelNotification(id);
        EtceteraAndroid.scheduleNotification(86100, I18n.GetString("ui.notification_title"), I18n.GetString(Account.Level < 25 ? "ui.notification_subtitle_no_max_lvl" : "ui.notification_subtitle_max_lvl"), "", "", id);
    }

    protected override bool IsCrit()
    {
        // Any hit while hidden is a crit; otherwise CritsOnLvl is the percent chance against a 0
        // to 99 roll.
        return IsHidden() || UnityEngine.Random.Range(0, 100) < Account.CritsOnLvl;
    }

    #region eat & drink
    EatDrinkState EatDrinkStateProp
    {
        get
        {
            return eatDrinkState;
        }
        set
        {
            eatDrinkState = value;
            // Raised on each set, even when the value repeats.
            OnEatDrinkStateChanged(value);
        }
    }

    void EatDrink()
    {
        if (IsInputEnabled)
        {
            // Input stays locked for the 3 s eating animation.
            IsInputEnabled = false;

            StartCoroutine(Actions.SetBool(anim, hash.eat, true, 0));
            StartCoroutine(Actions.SetBool(anim, hash.eat, false, 3));
            StartCoroutine(Actions.DelayCall(() => { IsInputEnabled = true; }, 3));

            // Heals 20% of HpMax after 3 s, capped at missing health: HpMax 150 gives 30, but at
            // 140 of 150 only 10 is restored; nothing is healed if the player died meanwhile.
            int hpRestore = (int)(HpMax * 0.2f);
            StartCoroutine(Actions.DelayCall(() =>
            {
                if (IsAlive())
                {
                    var delta = Mathf.Clamp(hpRestore, 0, HpMax - HpCurrent);
                    ShowPopup(String.Format(I18n.GetString("ui.regen_popup"), (int)delta), Color.green, 2, 0);
                    HpCurrent += delta;
                }
            }, 3));

            // Pack members join only when the current target is dead, which sends them to eat it.
            if(OnPlayerStartedEat != null && targetToAttack != null && !targetToAttack.GetComponent<ICharacter>().IsAlive())
                OnPlayerStartedEat(targetToAttack);
        }
    }
    #endregion

    #region pack
    /// <summary>
    /// PackMemberAI subscribes to these to switch its members to Attack or Eat.
    /// </summary>
    public event Action<GameObject> OnPlayerAttacked;
    public event Action<GameObject> OnPlayerStartedEat;
    #endregion
}
