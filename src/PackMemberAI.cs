/*
 * Companion AI that follows the player in a two-slot formation and joins the player's fights and
 * meals. The PlayerController's OnPlayerAttacked and OnPlayerStartedEat events switch aiState and
 * set targetToAttack. Every half second UpdateAI acts on that state, moving targetPosition and
 * starting the Attack coroutine or the eating sequence. memberNumber 1 takes the player's right
 * side, any other value the left.
 */
using UnityEngine;
using System.Collections;

public class PackMemberAI : NpcAI
{
	const float attackTime = 10;

    bool isEating;
    float attackTimer = 0;

    PlayerController playerController;
    public int memberNumber = 0;
	
	void Start ()
    {
        // Looks up the object named Player; both handlers are removed again in OnDestroy.
        playerController = GameObject.Find("Player").GetComponent<PlayerController>();
        playerController.OnPlayerAttacked += OnPlayerAttacked;
        playerController.OnPlayerStartedEat += OnPlayerStartedEat;

        UpdateIdleTargetPosition();

        base.Start();
        // Assigned after base.Start, so the member begins in Idle whatever base.Start leaves.
        aiState = AiState.Idle;
    }

    void OnPlayerStartedEat(GameObject target)
    {
        targetToAttack = target;
        aiState = AiState.Eat;
    }

    void OnPlayerAttacked(GameObject target)
    {
        targetToAttack = target;
        aiState = AiState.Attack;
        attackTimer = attackTime;
    }

    void OnDestroy()
    {
        playerController.OnPlayerAttacked -= OnPlayerAttacked;
        playerController.OnPlayerStartedEat -= OnPlayerStartedEat;
    }

    public void SetIdleState()
    {
        targetToAttack = null;
        aiState = AiState.Idle;
    }
	
	protected override IEnumerator UpdateAI()
	{
		while (true)
		{
            yield return new WaitForSeconds(0.5f);
            if (IsAlive())
            {
                targetPosition.y = cachedTransform.position.y;
                switch (aiState)
                {
                    case AiState.Idle:
                        // Re-anchors on the formation slot only after drifting farther than
                        // STOP_DISTANCE from the player, so it does not chase every small player
                        // move.
                        if (Vector3.Distance(cachedTransform.position, playerController.transform.position) > STOP_DISTANCE)
                            UpdateIdleTargetPosition();
                        break;
                    case AiState.Attack:
                        if (targetToAttack != null)
                        {
                            if (targetToAttack.GetComponent<ICharacter>().IsAlive())
                            {                            
                                // Flanks the target half a unit to its right for member 1, to its
                                // left for others, and one unit ahead of it.
                                targetPosition = targetToAttack.transform.position + targetToAttack.transform.right * 0.5f * (memberNumber == 1 ? 1 : -1) + targetToAttack.transform.forward;
                                
                                // Attacks start within twice STOP_DISTANCE; isAttackLocked stops a
                                // second Attack coroutine while one runs.
                                if (!isAttackLocked && Vector3.Distance(cachedTransform.position, targetToAttack.transform.position) < STOP_DISTANCE * 2)
                                    StartCoroutine(Attack());
                            }
                            else
                            {
                                // A dead target ends the attack and sends the member back to Idle.
                                targetToAttack = null;
                                aiState = AiState.Idle;
                            }
                        }
                        else
                        {
                            aiState = AiState.Idle;
                        }
                        break;
                    case AiState.Eat:
                        if (targetToAttack != null)
                        {
                            targetPosition = targetToAttack.transform.position;

                            if (Vector3.Distance(cachedTransform.position, targetToAttack.transform.position) < STOP_DISTANCE * 2 && !isEating)
                            {
                                // Stops in place to eat; clearing the target keeps this branch
                                // from starting again, and after 3 seconds the member goes back to
                                // Idle unless the player has given it a new target meanwhile.
                                targetPosition = cachedTransform.position;
                                isEating = true;
                                targetToAttack = null;

                                StartCoroutine(Actions.SetBool(anim, hash.eat, true, 0));
                                StartCoroutine(Actions.SetBool(anim, hash.eat, false, 3));
                                StartCoroutine(Actions.DelayCall(() => { isEating = false; if (targetToAttack == null) aiState = AiState.Idle; }, 3));

                            }
                        }
                        else if (!isEating)
                        {
                            // Leaves Eat only when not mid-meal. During the 3 second meal
                            // targetToAttack is null, so this check holds the state until the
                            // delayed call ends it.
                            aiState = AiState.Idle;
                        }
                        break;
                }
            }
        }
    }

    void UpdateIdleTargetPosition()
    {
        // Formation slot 3.5 units to the player's right for member 1, to the left otherwise, and
        // one unit ahead.
        targetPosition = playerController.cachedTransform.position + playerController.cachedTransform.right * (memberNumber == 1 ? 1 : -1)  * 3.5f + playerController.cachedTransform.forward;
    }

    protected override IEnumerator Attack() 
	{
		// The lock covers the whole swing and cooldown: two waits of 0.3 or 0.6 s each (integer
		// Range(1,3) gives 1 or 2) plus 1 s, so 1.6 to 2.2 s between attacks.
		isAttackLocked = true;
		anim.SetBool(hash.attack, true);
		yield return new WaitForSeconds (0.3f * UnityEngine.Random.Range(1, 3));

		EffectsManager.Slash (cachedTransform.position + cachedTransform.forward, cachedTransform.rotation); 

		yield return new WaitForSeconds (0.3f * UnityEngine.Random.Range(1, 3));

		anim.SetBool(hash.attack, false);

        // Damage lands only if the member survived the wind-up.
        if (IsAlive())
        {
            HitTarget();

            AudioSource.PlayClipAtPoint(SoundController.Instance().hitSounds[UnityEngine.Random.Range(0, SoundController.Instance().hitSounds.Length)], cachedTransform.position);
        }

		yield return new WaitForSeconds (1);
		isAttackLocked = false;
	}

	void FixedUpdate()
	{
		// Forwards to NpcAI's FixedUpdate.
		base.FixedUpdate();
	}
}
