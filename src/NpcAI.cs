using System.Collections;
using UnityEngine;

/// <summary>
/// Prey, and the base of the pack members: walks to targetPosition, flees from the player it sees
/// or hears, or attacks it when it has attack stats, and is the player's target when close.
/// </summary>
public class NpcAI : ICharacter
{
    public const float ESCAPE_DISTANCE = 30;
    protected const float STOP_DISTANCE = 2;
    const float FLEE_STEP = 10;
    const float BODY_TIME = 30;

    public enum AiState
    {
        Idle = 0,
        Escape = 1,
        Attack = 2,
        Eat = 3
    }

    public AiState aiState;
    public int exp;
    public Transform cachedTransform;

    protected Vector3 targetPosition;
    protected bool isAttackLocked;
    protected PlayerController player;

    /// <summary>
    /// Leaves aiState and targetPosition as they are, so a subclass can set them first.
    /// </summary>
    protected void Start()
    {
        anim = GetComponentInChildren<Animator>();
        hash = HashIDs.Instance();
        cachedTransform = transform;
        HpCurrent = HpMax;
        player = GameObject.FindWithTag(Tags.Player).GetComponent<PlayerController>();

        StartCoroutine(UpdateAI());
    }

    public bool IsIdle()
    {
        return aiState == AiState.Idle;
    }

    /// <summary>
    /// Every half second: an idle prey stays put until it sees or hears the player, then flees until
    /// the player is beyond ESCAPE_DISTANCE, or attacks if it can.
    /// </summary>
    protected virtual IEnumerator UpdateAI()
    {
        while (true)
        {
            UpdatePlayerTarget(true);
            float distance = Vector3.Distance(cachedTransform.position, player.cachedTransform.position);
            if (IsAlive())
            {
                if (aiState == AiState.Idle && (IsSeeEnemy || IsHearEnemy) && player.IsAlive() && distance < ESCAPE_DISTANCE)
                    aiState = attackMax > 0 ? AiState.Attack : AiState.Escape;
                else if (aiState != AiState.Idle && (distance > ESCAPE_DISTANCE || !player.IsAlive()))
                    aiState = AiState.Idle;

                switch (aiState)
                {
                    case AiState.Idle:
                        targetPosition = cachedTransform.position;
                        break;
                    case AiState.Escape:
                        targetPosition = cachedTransform.position + (cachedTransform.position - player.cachedTransform.position).normalized * FLEE_STEP;
                        break;
                    case AiState.Attack:
                        targetPosition = player.cachedTransform.position;
                        if (!isAttackLocked && distance < STOP_DISTANCE * 2)
                            StartCoroutine(Attack());
                        break;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Within twice STOP_DISTANCE this is the player's target: to attack while alive, to eat once
    /// dead. Leaving, or the body being removed, clears it.
    /// </summary>
    void UpdatePlayerTarget(bool isPresent)
    {
        if (isPresent && Vector3.Distance(cachedTransform.position, player.cachedTransform.position) < STOP_DISTANCE * 2)
        {
            player.targetToAttack = gameObject;
            player.CanAttack = IsAlive();
            player.CanEat = !IsAlive();
        }
        else if (player.targetToAttack == gameObject)
        {
            player.targetToAttack = null;
            player.CanAttack = false;
            player.CanEat = false;
        }
    }

    protected virtual IEnumerator Attack()
    {
        isAttackLocked = true;
        anim.SetBool(hash.attack, true);
        yield return new WaitForSeconds(0.5f);

        anim.SetBool(hash.attack, false);
        if (IsAlive() && Vector3.Distance(cachedTransform.position, player.cachedTransform.position) < STOP_DISTANCE * 2)
        {
            targetToAttack = player.gameObject;
            HitTarget();
        }

        yield return new WaitForSeconds(1);
        isAttackLocked = false;
    }

    /// <summary>
    /// The body gives its exp and stays BODY_TIME seconds to be eaten.
    /// </summary>
    public override void Die()
    {
        base.Die();
        UpdatePlayerTarget(true);
        Account.AddExp(exp);

        StartCoroutine(Actions.DelayCall(delegate
        {
            UpdatePlayerTarget(false);
            Destroy(gameObject);
        }, BODY_TIME));
    }

    /// <summary>
    /// Walks toward targetPosition at Speed, facing it, and stops within STOP_DISTANCE.
    /// </summary>
    protected void FixedUpdate()
    {
        Vector3 way = targetPosition - cachedTransform.position;
        way.y = 0;
        currentSpeed = IsAlive() && way.magnitude > STOP_DISTANCE ? 1 : 0;
        if (currentSpeed > 0)
        {
            cachedTransform.rotation = Quaternion.LookRotation(way);
            cachedTransform.position += way.normalized * Speed * Time.deltaTime;
        }
        anim.SetFloat(hash.speedFloat, currentSpeed);
    }
}
