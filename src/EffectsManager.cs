/*
 * Places a named effect prefab, loaded from Resources under "Effects/", at a position and
 * rotation. It destroys the effect EFFECT_TIME seconds later. Blood and LevelUp are parented so
 * they follow their parent; Slash gets no parent and stays where it was placed.
 */
using UnityEngine;

/// <summary>
/// Places the effect prefabs from Resources/Effects and removes them when they have played.
/// </summary>
public static class EffectsManager
{
    const float EFFECT_TIME = 2;

    static GameObject Show(string effect, Vector3 position, Quaternion rotation, Transform parent)
    {
        GameObject go = Object.Instantiate(Resources.Load("Effects/" + effect), position, rotation) as GameObject;
        go.transform.parent = parent;
        Object.Destroy(go, EFFECT_TIME);
        return go;
    }

    public static void Blood(Vector3 position, Transform parent) { Show("Blood", position, Quaternion.identity, parent); }
    public static void Slash(Vector3 position, Quaternion rotation) { Show("Slash", position, rotation, null); }
    public static void LevelUp(Vector3 position, Transform parent) { Show("LevelUp", position, Quaternion.identity, parent); }
}
