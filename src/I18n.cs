using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's strings, read from Resources/Localization/en as key=value lines.
/// </summary>
public static class I18n
{
    static Dictionary<string, string> strings;

    /// <summary>
    /// Returns the key itself when it has no string.
    /// </summary>
    public static string GetString(string key)
    {
        if (strings == null)
        {
            strings = new Dictionary<string, string>();
            foreach (string line in ((TextAsset)Resources.Load("Localization/en")).text.Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                    strings[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
        }
        string value;
        return strings.TryGetValue(key, out value) ? value : key;
    }
}
