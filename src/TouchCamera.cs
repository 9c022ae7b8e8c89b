/*
 * Dragging rotates the camera directly and stops the tween. Once no drag has come for
 * restorePosDelay seconds, the tween replays from its start.
 */
using UnityEngine;

public class TouchCamera : MonoBehaviour
{
    private float dragSpeed = 0.005f;
    private float restoreTimer;
    public float restorePosDelay = 3.0f;

    public Transform camera;

    public TweenTransform tween;

    void OnDrag(Vector2 delta)
    {
        // On a 1000-pixel-wide screen the divisor is 5, so a 50-pixel horizontal drag turns the
        // camera 10 degrees.
        Vector2 deltaRotation = delta / (Screen.width * dragSpeed);

        camera.rotation = Quaternion.Euler(camera.rotation.eulerAngles + new Vector3(-deltaRotation.y, deltaRotation.x, 0.0f));

        restoreTimer = restorePosDelay;
        tween.enabled = false;
    }

    void Update()
    {
        if (restoreTimer > 0.0f)
        {
            restoreTimer -= Time.deltaTime;

            // Fires only once per idle spell, because the timer then stays negative until the next
            // drag.
            if (restoreTimer < 0.0f)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
    }
}
