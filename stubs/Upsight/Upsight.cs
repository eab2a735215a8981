// Stand-in for the Upsight SDK: plain; a placement scope has content to show only while it is listed in ScopesWithContent (none unless a test adds one),
// and showing it unlocks the reward a test listed for it in RewardsForScope.
using System;
using System.Collections.Generic;

public static class Upsight
{
    public static readonly HashSet<string> ScopesWithContent = new HashSet<string>();
    public static readonly Dictionary<string, KeyValuePair<string, int>> RewardsForScope = new Dictionary<string, KeyValuePair<string, int>>();
    public static event Action<string, int> onRewardUnlocked;

    public static void prefetchScope(string scope) { }

    public static bool hasContentForScope(string scope) { return ScopesWithContent.Contains(scope); }

    public static bool showScope(string scope)
    {
        if (!ScopesWithContent.Remove(scope)) return false;
        if (RewardsForScope.TryGetValue(scope, out var reward)) onRewardUnlocked?.Invoke(reward.Key, reward.Value);
        return true;
    }
}
