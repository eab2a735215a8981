using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Global settings asset. The initializers are only the starting values of a newly created asset.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Game Constants")]
public class GameConstants : ScriptableObject {
    /// <summary>
    /// The minimum time between ads.
    /// </summary>
    public float MinTimeBetweenAds = 3f;

    /// <summary>
    /// The stories that must be completed before ads may be shown.
    /// </summary>
    public List<IDStory> DisableAdsBeforeCompletion = new List<IDStory>();
}
