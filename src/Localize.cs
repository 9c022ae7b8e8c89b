using UnityEngine;

/// <summary>
/// Puts the key's string on the label of this object when enabled.
/// </summary>
public class Localize : MonoBehaviour
{
    public string key;

    void OnEnable()
    {
        GetComponent<UILabel>().text = I18n.GetString(key);
    }
}
