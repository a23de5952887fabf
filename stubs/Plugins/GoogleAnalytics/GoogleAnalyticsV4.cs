// Stand-in for the Google Analytics plug-in: each hit is printed on one line instead of sent.
using System;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogScreen(string title) { Console.WriteLine("[Analytics] screen " + title); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Console.WriteLine("[Analytics] event " + eventCategory + " " + eventAction + " " + eventLabel + " " + value);
    }

    public void StopSession() { Console.WriteLine("[Analytics] session stopped"); }
}
