using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines for delayed calls and one-shot animations.
/// </summary>
public static class Actions
{
    public static IEnumerator DelayCall(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static IEnumerator SetBool(Animator anim, int id, bool value, float delay)
    {
        yield return new WaitForSeconds(delay);
        anim.SetBool(id, value);
    }

    /// <summary>
    /// Raises the bool for one frame, so the animation plays once.
    /// </summary>
    public static IEnumerator AnimateOnce(Animator anim, int id)
    {
        anim.SetBool(id, true);
        yield return null;
        anim.SetBool(id, false);
    }
}
