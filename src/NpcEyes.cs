/*
 * Sets the parent NpcAI's IsSeeEnemy when a living player enters this trigger and clears it when
 * the player leaves.
 */
using UnityEngine;

public class NpcEyes : MonoBehaviour
{
    NpcAI ai;

    void Start()
	{
        ai = transform.parent.GetComponent<NpcAI>();
    }

    void OnTriggerEnter(Collider other)
    {
		if (other.tag == "Player" && other.gameObject.GetComponent<ICharacter>().IsAlive())
        {
            ai.IsSeeEnemy = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            ai.IsSeeEnemy = false;
        }
    }
}
