using UnityEngine;

/// <summary>
/// A notice on the screen that clears itself after the time it is given.
/// </summary>
public class NotificationLabel : MonoBehaviour
{
    float timeLeft;

    public static NotificationLabel GetLabel1()
    {
        return GameObject.Find("NotificationLabel1").GetComponent<NotificationLabel>();
    }

    /// <summary>
    /// A localized text keeps its Localize on while shown, so the label follows the key;
    /// otherwise Localize is turned off and the text stays as given.
    /// </summary>
    public void SetText(string text, float seconds, bool isLocalized)
    {
        GetComponent<Localize>().enabled = isLocalized;
        GetComponent<UILabel>().text = text;
        timeLeft = seconds;
    }

    void Update()
    {
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                GetComponent<Localize>().enabled = false;
                GetComponent<UILabel>().text = "";
            }
        }
    }
}
