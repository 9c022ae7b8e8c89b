using UnityEngine;

/// <summary>
/// The on-screen stick: NGUI drags move it up to radius pixels from its centre; release centres it.
/// </summary>
public class Joystick : MonoBehaviour
{
    public float radius = 60;

    Vector2 offset;

    public Vector2 GetDirection()
    {
        return offset.magnitude > radius ? offset / offset.magnitude : offset / radius;
    }

    void OnDrag(Vector2 delta)
    {
        offset = offset + delta;
    }

    void OnPress(bool isPressed)
    {
        if (!isPressed)
            offset = Vector2.zero;
    }
}
