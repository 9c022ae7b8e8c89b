// Stand-in for the phone notification plugin: prints what the phone would schedule or cancel.
using UnityEngine;

public static class EtceteraAndroid
{
    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
    {
        Engine.Print("Notification " + requestCode + " in " + secondsFromNow + " s: " + title + " / " + subtitle);
        return requestCode;
    }

    public static void cancelNotification(int requestCode) { Engine.Print("Notification " + requestCode + " cancelled"); }
}
