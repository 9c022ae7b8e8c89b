// Stand-in for NGUI: widgets, labels, button colours and the tweens the game's scripts drive.
// A label's text is what the screen would show; tweens really move their object.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1;

    internal override string Shown() { return gameObject.name + " alpha " + alpha; }
}

public class UILabel : UIWidget
{
    public string text = "";

    internal override string Shown() { return text == "" ? null : gameObject.name + ": " + text; }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public State state;
}

/// <summary>
/// Plays once from factor 0 to 1 over duration seconds while enabled, then disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;
    float factor;

    protected abstract void Sample(float factor);

    public void ResetToBeginning()
    {
        factor = 0;
        Sample(0);
    }

    public void PlayForward() { enabled = true; }

    void Update()
    {
        factor = Mathf.Clamp(factor + Time.deltaTime / duration, 0, 1);
        Sample(factor);
        if (factor >= 1)
            enabled = false;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void Sample(float factor) { transform.position = Vector3.Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;

    protected override void Sample(float factor) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

public class TweenTransform : UITweener
{
    public Transform from, to;

    protected override void Sample(float factor)
    {
        transform.position = Vector3.Lerp(from.position, to.position, factor);
        transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, factor);
    }
}
