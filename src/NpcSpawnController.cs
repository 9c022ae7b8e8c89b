/*
 * Keeps a single target NPC near the player. A coroutine waits a random delay between
 * spawnDelayMin and spawnDelayMax and removes the current target once it is farther than
 * maxDistance from the player. It then spawns a replacement from a prefab list that grows with
 * Account.Level and raises OnTargetSpawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NpcSpawnController : MonoBehaviour
{
	public float maxDistance = 85;
	public float spawnDelayMin;
	public float spawnDelayMax;
	public GameObject[] npcs;

	private PlayerController player;
	private List<GameObject> npcsList = new List<GameObject>();

	public GameObject targetNpc;

	public event Action OnTargetSpawned;

	void Start ()
	{
		player = GetComponentInChildren<PlayerController>();

		Account.OnLevelChanged += UpdateSpawnList;
		UpdateSpawnList(0);

		StartCoroutine(SpawnTargetNpc());
	}

    void OnDestroy()
    {
        Account.OnLevelChanged -= UpdateSpawnList;
    }

    void UpdateSpawnList(int level)
    {
        npcsList.Clear();
        // Reads Account.Level, not the passed value. npcs needs at least five entries: below level
        // 5 only the first is used, from 5 to 9 four, and from 10 all five.
        npcsList.Add(npcs[0]);

        if (Account.Level >= 5)
        {
            npcsList.Add(npcs[1]);
            npcsList.Add(npcs[2]);
            npcsList.Add(npcs[3]);
        }

        if (Account.Level >= 10)
        {
            npcsList.Add(npcs[4]);
        }
    }

    IEnumerator SpawnTargetNpc()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(spawnDelayMin, spawnDelayMax));

            if (targetNpc != null && Vector3.Distance(player.transform.position, targetNpc.transform.position) > maxDistance)
            {
                // Destroy with a delay leaves targetNpc non-null for now, so the replacement
                // spawns on a later pass.
                Destroy(targetNpc, 1);
            }

            if (targetNpc == null)
            {
                var minBorder = 30;
                var maxBorder = 270;
                var sign = UnityEngine.Random.Range(0, 2) > 0 ? 1 : -1;
                // 40 units ahead of or behind the spawner and up to 30 sideways, then flattened to
                // y 0 and clamped into 30..270 on x and z; a point at x 10 moves to x 30.
                var posToSpawn = transform.position + transform.forward * 40 * sign + transform.right * UnityEngine.Random.Range(-30, 30);

                posToSpawn.y = 0;
                posToSpawn = new Vector3(Mathf.Clamp(posToSpawn.x, minBorder, maxBorder), posToSpawn.y, Mathf.Clamp(posToSpawn.z, minBorder, maxBorder));

                targetNpc = Instantiate(npcsList[UnityEngine.Random.Range(0, npcsList.Count)], posToSpawn, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0)) as GameObject;

                if (OnTargetSpawned != null)
                    OnTargetSpawned();
            }
        }
    }
}
