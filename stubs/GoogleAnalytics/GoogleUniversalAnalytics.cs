// Stand-in for the Google Universal Analytics plugin: plain; hits are built and kept, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class Analytics : MonoBehaviour
{
    public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();

    public string newLevelAnalyticsEventPrefix;
    public string trackingID;
    public string appName;
    public string appVersion;
    public bool useOfflineCache;
    public bool sendExceptions;
    public bool sendSystemInfo;
}

public class GoogleUniversalAnalytics
{
    public enum HitType { Event }

    public readonly List<string> SentHits = new List<string>();
    string hit = "";

    public void beginHit(HitType type) { hit = "t=" + type; }
    public void addEventCategory(string category) { hit += "&ec=" + category; }
    public void addEventAction(string action) { hit += "&ea=" + action; }
    public void addEventLabel(string label) { hit += "&el=" + label; }
    public void addEventValue(int value) { hit += "&ev=" + value; }
    public void addCustomDimension(int index, string value) { hit += "&cd" + index + "=" + value; }
    public void sendHit() { SentHits.Add(hit); }
    public void sendAppScreenHit(string screen) { SentHits.Add("t=Appview&cd=" + screen); }
}
