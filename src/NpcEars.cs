/*
 * Sets the parent NpcAI's IsHearEnemy while a living player inside this trigger moves faster than
 * hearSpeedThreshold, and clears it two seconds after the player goes quiet or leaves.
 */
using UnityEngine;

public class NpcEars : MonoBehaviour
{
	public static float hearSpeedThreshold = 0.7f;
	NpcAI ai;
	PlayerController player;

	void Start()
	{
		ai = transform.parent.GetComponent<NpcAI>();
		player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
	}

	void OnTriggerStay(Collider other)
	{
		if (other.tag == "Player")
		{
			bool isEnemyInSound = player.currentSpeed > hearSpeedThreshold && other.gameObject.GetComponent<ICharacter>().IsAlive();
			if (isEnemyInSound)
			{
				ai.IsHearEnemy = true;
				// Cancels pending delayed clears, so hearing again keeps the flag set.
				StopAllCoroutines();
			}
            else
            {
                CantHear();
            }
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			CantHear ();
		}
	}

	void CantHear()
	{
		StartCoroutine(Actions.DelayCall(delegate {
            ai.IsHearEnemy = false;
        }, 2));
	}
}
