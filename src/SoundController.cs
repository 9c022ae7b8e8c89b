/*
 * Holds arrays of clips. Instance searches for the GameController-tagged object on every call, so
 * that object must carry this component.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public AudioClip[] stepSounds;
	public AudioClip[] hitSounds;
	public AudioClip[] howlSounds;

    public static SoundController Instance()
    {
        return GameObject.FindWithTag("GameController").GetComponent<SoundController>();
    }
}
