// Stand-in for the AppsFlyer SDK: plain; it keeps its settings and events, and reports an organic install.
using System;
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string DevKey;
    public static string AppId;
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setAppsFlyerKey(string key) { DevKey = key; }

    public static void setAppID(string appId) { AppId = appId; }

    public static void getConversionData(Action<Dictionary<string, string>> onConversionData)
    {
        onConversionData(new Dictionary<string, string> { { "af_status", "Organic" }, { "media_source", "organic" } });
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
    }
}
