/*
 * Turns gameplay moments into analytics events: ads, coin and slug income, purchases, equipped
 * slugs and powers, and combat start and outcome. Every custom event goes through
 * ReportWithContext. It adds the player's story, scene, waypoint, completion count, encounter and
 * coin balance, then sends the event to the injected IUpsightAnalyticsService. Google Analytics
 * events are sent alongside only when that service was injected. Some of them are keyed by the
 * AppsFlyer media source once conversion data resolves. Event names embed enum member names, so
 * renaming those members changes the reported names.
 */
using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.AppsFlyerService;
using DALRARA.SwitchBlade.GoogleAnalytics;
using DALRARA.SwitchBlade.UpsightServiceUtils;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Outcome of one combat, passed to ReportCombatOutcome. Duration in seconds is rounded to a whole
/// number when reported.
/// </summary>
public struct AnalyticsCombatOutcome
{
	public readonly AnalyticsCombatOutcomeType OutcomeType;
	public readonly float DurationInSeconds;
	public readonly int DurationInTurns;
	
	public AnalyticsCombatOutcome(
		AnalyticsCombatOutcomeType type, 
		float durationInSeconds,
		int durationInTurns)
	{
		OutcomeType = type;
		DurationInSeconds = durationInSeconds;
		DurationInTurns = durationInTurns;
	}
}

public class SlugThreeAnalyticsService
{
	private enum AnalyticsBattleUtilizationType
	{
		slug,
		power
	}
	
	/// <summary>
	/// Member names become the last segment of event names; for example, used_in_battle yields
	/// inventory.power.used_in_battle.
	/// </summary>
	private enum AnalyticsSlugPowerUtilizationType
	{
		equipped_in_battle,
		used_in_battle
	}
    private IUpsightAnalyticsService AnalyticsService;
    private WorldGraphStoryDatabase StoryDatabase;
    private PlayerInformationService PlayerInfoService;
    private PendingCombatEncounter PendingEncounter;
    private WGStoryManager StoryManager;
    private PlayerInventory Inventory;
    private GoogleAnalyticsService GoogleService;
    private AppsFlyerService AppsflyerService;
    
    /// <summary>
    /// GoogleService may be null, and every Google call checks for it. AppsflyerService is
    /// dereferenced only inside those checks, so it matters only when Google is present.
    /// </summary>
    public SlugThreeAnalyticsService(IUpsightAnalyticsService analyticsService,
	    WorldGraphStoryDatabase storyDatabase,
	    PlayerInformationService infoService,
	    WGStoryManager storyManager,
	    PendingCombatEncounter pendingEncounter,
	    PlayerInventory inventory,
	    [SwitchBladeInjectOptional] GoogleAnalyticsService googleService = null,
	    [SwitchBladeInject] AppsFlyerService appsflyerService = null)
    {
	    AnalyticsService = analyticsService;
	    StoryDatabase = storyDatabase;
	    PlayerInfoService = infoService;
	    StoryManager = storyManager;
	    PendingEncounter = pendingEncounter;
	    Inventory = inventory;
	    GoogleService = googleService;
	    AppsflyerService = appsflyerService;
    }

	#region Ads
	/// <summary>
	/// Sends one custom event carrying placement and opted_in. It also sends two separate Google
	/// events, one labelled with the placement and one with True or False.
	/// </summary>
	public void ReportInterstitialAd(string placement, bool didOptIn)
	{
		string customEventName = "ads.interstitial";
		Dictionary<string, object> toAppend = new Dictionary<string, object>();
		toAppend.Add("placement", placement);
		toAppend.Add("opted_in", didOptIn);
		ReportWithContext(customEventName, toAppend);

		if (GoogleService != null)
		{
			GoogleService.LogEvent("ads", "interstitial", placement);
			GoogleService.LogEvent("ads", "interstitial", didOptIn.ToString());
		}
	}

	/// <summary>
	/// Google-only event with no custom-event counterpart; nothing is reported without
	/// GoogleService.
	/// </summary>
	public void ReportVideoAdButtonClicked()
	{
		if (GoogleService != null)
		{
			GoogleService.LogEvent("ads", "rewarded_video_clicked", "true");
		}	
	}

	public void ReportVideoAdOptIn()
	{
		if (GoogleService != null)
		{
			GoogleService.LogEvent("ads", "rewarded_video_opt_in", "true");
		}	
	}
	#endregion

	#region Economy
	/// <summary>
	/// Zero or negative coin counts report nothing at all.
	/// </summary>
	public void ReportCoinsPurchased(int coins)
	{
		if (coins > 0)
		{
			// loot analytics already handled through loot defs, so just track the purchase
			string customEventName = "economy.source.in_app_purchase";
			Dictionary<string, object> toAppend = new Dictionary<string, object>();
			toAppend.Add("value", coins);
			ReportWithContext(customEventName, toAppend);
			if (GoogleService != null)
			{
				// The Google event waits for AppsFlyer conversion data and uses its media source
				// as the category. It may fire later or never, independent of the custom event
				// above.
				AppsflyerService.ConversionData.Done(s =>
				{
					Debug.Log("AppsFlyer report to GA: " + s.media_source + " coin: " + coins);
					GoogleService.LogEvent(s.media_source, "coin_purchase", coins.ToString());
				});
			}
		}
	}
	
	/// <summary>
	/// Coins and slugs are reported separately. One economy.source event is sent for a positive
	/// coin amount, then one inventory.slug event per slug. For example, 50 coins and two slugs
	/// produce three custom events.
	/// </summary>
	public void ReportLoot(AnalyticsLootSource source, Loot loot)
	{
		if (loot.coinLoot > 0)
		{
			string customEventName = $"economy.source.{Enum.GetName(typeof(AnalyticsLootSource), source)}";
			Dictionary<string, object> toAppend = new Dictionary<string, object>();
			toAppend.Add("value", loot.coinLoot);
			
			ReportWithContext(customEventName, toAppend);
		}

		foreach (var slug in loot.slugLoot)
		{
			string sourceName = Enum.GetName(typeof(AnalyticsLootSource), source);
			string customEventName = $"inventory.slug.{sourceName}";
			Dictionary<string, object> toAppend = new Dictionary<string, object>();
			AppendSlugInfo(toAppend, slug);
			
			ReportWithContext(customEventName, toAppend);
			if (GoogleService != null)
			{
				// The label is rarity and slug name joined by an underscore, matching the other
				// slug Google events.
				GoogleService.LogEvent("slug", sourceName, slug.Rarity + "_" + slug.Slug.name);
			}
		}
	}

	/// <summary>
	/// Reports the spend, then reuses ReportLoot with store_purchase, so the bought slug also
	/// counts as slug income. A slug_bought Google event follows.
	/// </summary>
	public void ReportSlugPurchased(SlugStoreInfo storeInfo, SlugObject purchasedSlug)
	{
		string customEventName = "economy.sink.slug_purchase";
		Dictionary<string, object> toAppend = new Dictionary<string, object>();
		AppendSlugInfo(toAppend, purchasedSlug);
		toAppend.Add("value", storeInfo.Price);
		
		ReportWithContext(customEventName, toAppend);

		// A fresh Loot holds only the purchased slug, so ReportLoot sends no coin event for it,
		// assuming coinLoot starts at zero.
		var loot = new Loot();
		loot.slugLoot.Add(purchasedSlug);
		ReportLoot(AnalyticsLootSource.store_purchase, loot); 
		
		if (GoogleService != null)
		{
			GoogleService.LogEvent("slug", "slug_bought", purchasedSlug.Rarity + "_" + purchasedSlug.Slug.name);
		}
	}
	#endregion

	#region Inventory
	/// <summary>
	/// Sends the custom used_in_battle event and a Google event with an empty label.
	/// </summary>
	public void ReportSlugPowerUsed(SlugPower power)
	{
		ReportSlugPowerUtilized(AnalyticsSlugPowerUtilizationType.used_in_battle, power.name);
		if (GoogleService != null)
		{
			GoogleService.LogEvent("power_used_in_battle", power.name, "");
		}

	}
	
	/// <summary>
	/// The event name always resolves to inventory.slug.equipped_in_battle. Google gets one event
	/// for the slug and one per power, each labelled with rarity_slugname.
	/// </summary>
	private void ReportSlugUtilized(SlugObject slug)
	{
		string name = $"inventory.slug.{Enum.GetName(typeof(AnalyticsSlugPowerUtilizationType), AnalyticsSlugPowerUtilizationType.equipped_in_battle)}";
		Dictionary<string, object> toAppend = new Dictionary<string, object>();
		AppendSlugInfo(toAppend, slug);

		ReportWithContext(name, toAppend);
		if (GoogleService != null)
		{
			GoogleService.LogEvent("slug", "slug_equipped_in_battle", slug.Rarity + "_" + slug.Slug.name);
		}
		if (GoogleService != null)
		{
			for (int k = 0; k < slug.Powers.Count; k++)
			{
				GoogleService.LogEvent("power_equipped", slug.Powers[k].name, slug.Rarity + "_" + slug.Slug.name);
			}
		}
	}

	private void ReportSlugPowerUtilized(AnalyticsSlugPowerUtilizationType type, string name)
	{
		string customEventName = $"inventory.power.{Enum.GetName(typeof(AnalyticsSlugPowerUtilizationType), type)}";
		Dictionary<string, object> toAppend = new Dictionary<string, object>();
		toAppend.Add("name", name);
		
		ReportWithContext(customEventName, toAppend);
	}
	#endregion

	#region Combat
	/// <summary>
	/// Sends encounter_start with only context fields. It then sends one equipped event per
	/// equipped slug and per slug power in the inventory, then a Google event keyed by story type.
	/// </summary>
	public void ReportCombatStarted(CombatEncounterInfo encounterInfo)
	{
		string storyType = DetermineStoryType();
		Dictionary<string, object> toAppend = new Dictionary<string, object>();

		// Passing encounterInfo explicitly makes encounter_id come from it rather than from the
		// pending encounter.
		ReportWithContext($"progression.{storyType}.encounter_start", toAppend,null, encounterInfo);

		foreach (var slug in Inventory.EquippedSlugInstances)
		{
			ReportSlugUtilized(slug);
		}

		foreach (var power in Inventory.GetSlugPowers().SlugPowers)
		{
			ReportSlugPowerUtilized(AnalyticsSlugPowerUtilizationType.equipped_in_battle, power.name);
		}
		if (GoogleService != null)
		{
			GoogleService.LogEvent(storyType, "encounter_start", encounterInfo.EncounterId);
		}
	}
	
	public void ReportCombatOutcome(AnalyticsCombatOutcome result, CombatEncounterInfo encounterInfo)
	{
		string storyType = DetermineStoryType();
		
		string encounterResult = Enum.GetName(typeof(AnalyticsCombatOutcomeType), result.OutcomeType);
		string customEventName = $"progression.{storyType}.{encounterResult}";
		Dictionary<string, object> toAppend = new Dictionary<string, object>();
		// For example, 12.6 seconds is reported as 13.
		toAppend.Add("duration_in_seconds", Mathf.RoundToInt(result.DurationInSeconds));
		toAppend.Add("duration_in_turns", result.DurationInTurns);
		
		ReportWithContext(customEventName, toAppend,null, encounterInfo);
		if (GoogleService != null)
		{
			GoogleService.LogEvent(storyType, encounterResult, encounterInfo.EncounterId);
			// The second Google event uses the AppsFlyer media source as category and the
			// encounter id as action. It is sent only once conversion data resolves.
			AppsflyerService.ConversionData.Done(s =>
			{
				Debug.Log("AppsFlyer report to GA: " + s.media_source + " " + encounterResult + " " + encounterInfo.EncounterId);
				GoogleService.LogEvent(s.media_source, encounterInfo.EncounterId, encounterResult);
			});
		}
	}
	#endregion


	#region Utility Methods
	/// <summary>
	/// Falls back to unknown_story_type when the player's current story id is not found in the
	/// database.
	/// </summary>
	private string DetermineStoryType()
	{
		PlayerLocale playerLocale = PlayerInfoService.Locale;
		string storyType = "unknown_story_type";
		StoryInfo storyInfo;
		if (StoryDatabase.InfoForStoryId(playerLocale.StoryId, out storyInfo))
		{
			storyType = Enum.GetName(typeof(AnalyticsStoryType), storyInfo.AnalyticsStoryType);
		}

		return storyType;
	}

	/// <summary>
	/// Adds name and rarity keys, so callers must not add those keys themselves before or after.
	/// </summary>
	private void AppendSlugInfo(Dictionary<string, object> toAppend, SlugObject slug)
	{
		toAppend.Add("name", slug.Slug.name);
		toAppend.Add("rarity", Enum.GetName(typeof(Rarity), slug.Rarity));
	}
	/// <summary>
	/// Adds fixed keys to the caller's dictionary: story_id, scene_id, waypoint_id,
	/// num_story_completions, coin_balance and, when available, encounter_id. A caller already
	/// using one of them makes Dictionary.Add throw ArgumentException. The dictionary is changed in
	/// place, so it cannot be reused for a second report.
	/// </summary>
	private void ReportWithContext(string name, Dictionary<string, object> toAppend, PlayerLocale? customLocale = null, CombatEncounterInfo customCombatInfo = null)
	{
		if (customLocale == null)
		{
			customLocale = PlayerInfoService.Locale;
		}
		toAppend.Add("story_id", customLocale.Value.StoryId);
		toAppend.Add("scene_id", customLocale.Value.SceneId);
		toAppend.Add("waypoint_id", customLocale.Value.CurrentWaypointId);
		toAppend.Add("num_story_completions", StoryManager.ObservableStory.GetTotalStoryCompletions(customLocale.Value.StoryId));
		
		// When no encounter is passed and none is pending, encounter_id is left out rather than
		// sent as null.
		if (customCombatInfo == null)
		{
			customCombatInfo = PendingEncounter.PeekPendingEncounter();
		}
		if (customCombatInfo != null)
		{
			toAppend.Add("encounter_id", customCombatInfo.EncounterId);
		}
		toAppend.Add("coin_balance", Inventory.CoinBalance);
		
		AnalyticsService.ReportCustomEvent(name, toAppend);
	}
	#endregion

}
