// Stand-in for the analytics service FlurryController reports to: prints each event it would send.
using UnityEngine;

public static class Analytics
{
    public static void LogEvent(string eventName) { Engine.Print("Analytics event " + eventName); }
}
