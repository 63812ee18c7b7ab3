// Stand-in for the analytics plugin (GoogleAnalyticsV3): keeps and logs each screen and event.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public List<string> hits = new List<string>();

    public void LogScreen(string title) { Keep("Screen " + title); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Keep("Event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
    }

    void Keep(string hit)
    {
        hits.Add(hit);
        Debug.Log("Analytics " + hit);
    }
}
