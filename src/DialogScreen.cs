/*
 * Yes/no dialog that raises OnConfirmed or OnCanceled to whoever subscribed. Cancel, including
 * Escape, hides the dialog itself, while confirm leaves hiding it to the subscriber.
 */
using UnityEngine;

public class DialogScreen : MonoBehaviour
{
    public event System.Action OnConfirmed;
    public event System.Action OnCanceled;

    public UILabel textLabel;

    public void SetText(string text)
    {
        textLabel.text = text;
    }
	
    void Confirmed()
    {
        if (null != OnConfirmed)
        {
            OnConfirmed();
        }
    }

    void Canceled()
    {
        if (null != OnCanceled)
        {
            OnCanceled();
        }

        gameObject.SetActive(false);
    }

    void Update()
    {
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            Canceled();
        }
    }
}
