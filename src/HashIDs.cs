/*
 * Computes the Animator parameter hashes once, when Instance() first creates the shared object.
 * Callers such as NpcAI then pass these ints to SetBool and SetFloat instead of parameter names.
 */
using UnityEngine;

/// <summary>
/// Animator parameter ids, hashed once.
/// </summary>
public class HashIDs
{
    static HashIDs instance;

    public int deadBool = Animator.StringToHash("Dead");
    public int attack = Animator.StringToHash("Attack");
    public int attack2 = Animator.StringToHash("Attack2");
    public int eat = Animator.StringToHash("Eat");
    public int speedFloat = Animator.StringToHash("Speed");

    public static HashIDs Instance()
    {
        if (instance == null)
            instance = new HashIDs();
        return instance;
    }
}
