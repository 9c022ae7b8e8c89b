using System;
using UnityEngine;

/// <summary>
/// The player's saved account: level, exp and fur colour, kept through PlayerPrefs and loaded on
/// first use, with what each level gives.
/// </summary>
public static class Account
{
    public enum CharColor
    {
        Red = 0,
        White = 1,
        Black = 2
    }

    public const int MAX_LEVEL = 25;

    /// <summary>
    /// Pack member stats by growth stage, indexed by PackMembersGrowOnLvl.
    /// </summary>
    public static float[] packMemberAttackMin = { 4, 7, 11 };
    public static float[] packMemberAttackMax = { 8, 12, 18 };
    public static float[] packMemberSize = { 0.6f, 0.8f, 1.0f };

    public static event Action<int> OnLevelChanged;
    public static event Action<int> OnExpChanged;

    public static int Level { get; private set; }
    public static int Exp { get; private set; }
    public static CharColor CharColorData { get; set; }

    static Account()
    {
        Load();
    }

    /// <summary>
    /// True until an account has been saved.
    /// </summary>
    public static bool IsNewGame
    {
        get { return !PlayerPrefs.HasKey("level"); }
    }

    /// <summary>
    /// Each level takes 100 exp more than the one before: 100 to reach level 2, 200 more for 3.
    /// </summary>
    public static int ExpToNextLevel
    {
        get { return Level * 100; }
    }

    public static float HPOnLvl { get { return 1 + 0.05f * (Level - 1); } }
    public static float DamageOnLvl { get { return 1 + 0.1f * (Level - 1); } }
    public static float SpeedOnLvl { get { return 1 + 0.02f * (Level - 1); } }
    public static float CritsOnLvl { get { return 5 + (Level - 1); } }
    public static int PackMembersOnLvl { get { return Level >= 6 ? 2 : Level >= 3 ? 1 : 0; } }
    public static int PackMembersGrowOnLvl { get { return Math.Min((Level - 1) / 8, packMemberSize.Length - 1); } }

    public static void Load()
    {
        Level = PlayerPrefs.GetInt("level", 1);
        Exp = PlayerPrefs.GetInt("exp", 0);
        CharColorData = (CharColor)PlayerPrefs.GetInt("color", (int)CharColor.Black);
    }

    public static void CreateNew()
    {
        Level = 1;
        Exp = 0;
    }

    public static void Save()
    {
        PlayerPrefs.SetInt("level", Level);
        PlayerPrefs.SetInt("exp", Exp);
        PlayerPrefs.SetInt("color", (int)CharColorData);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reports the exp received, then each level reached, up to MAX_LEVEL, and saves.
    /// </summary>
    public static void AddExp(int value)
    {
        Exp += value;
        if (OnExpChanged != null)
            OnExpChanged(value);

        while (Level < MAX_LEVEL && Exp >= ExpToNextLevel)
        {
            Exp -= ExpToNextLevel;
            Level++;
            if (OnLevelChanged != null)
                OnLevelChanged(Level);
        }
        Save();
    }
}
