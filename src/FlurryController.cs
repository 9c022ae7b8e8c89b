/// <summary>
/// Sends the game's analytics events.
/// </summary>
public class FlurryController
{
    /// <summary>
    /// Instance creates this single object on its first call and returns the same one afterwards.
    /// </summary>
    static FlurryController instance;

    public static FlurryController Instance()
    {
        if (instance == null)
            instance = new FlurryController();
        return instance;
    }

    /// <summary>
    /// Each Log method sends one fixed event name, with no data attached.
    /// </summary>
    public void LogCreateChar()
    {
        Analytics.LogEvent("CreateChar");
    }

    public void LogMenuWatchAds()
    {
        Analytics.LogEvent("MenuWatchAds");
    }
}
