using UnityEngine;

/// <summary>
/// The home cave: it shows the puppies that have not yet grown into pack members.
/// </summary>
public class CaveWithPuppies : MonoBehaviour
{
    public GameObject[] puppies;

    void Start()
    {
        UpdateCave();
    }

    public static void UpdateCave()
    {
        CaveWithPuppies cave = GameObject.Find("CaveWithPuppies").GetComponent<CaveWithPuppies>();
        for (int i = 0; i < cave.puppies.Length; i++)
            cave.puppies[i].SetActive(i >= Account.PackMembersOnLvl);
    }
}
