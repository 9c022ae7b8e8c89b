/*
 * While its TextMesh has text, the object climbs 5 units per second and turns toward the camera on
 * the horizontal plane.
 */
using UnityEngine;

public class PopupLabel : MonoBehaviour
{
    private TextMesh label;
	
	void Start()
    {
        label = GetComponent<TextMesh>();
    }

    void Update()
    {
        if (label.text != string.Empty)
        {
            transform.position += Vector3.up * Time.deltaTime * 5.0f;

            transform.LookAt(new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z));
            // LookAt points the local forward axis at the camera, and the half turn makes the
            // readable side face it instead.
            transform.Rotate(transform.up, 180.0f);
        }
    }
}
