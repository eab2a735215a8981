/*
 * Decides whether an ad may be shown. Ads stay blocked until every story listed in
 * GameConstants.DisableAdsBeforeCompletion has been completed at least once. After that,
 * MinTimeBetweenAds minutes must pass since the last ResetAdTimer call. LastAdTime lives only in
 * this instance's memory, so until ResetAdTimer is first called, only the story check applies.
 */
using System;
using UnityEngine;

/// <summary>
/// Allowed sits alongside the rejection reasons, so one return value covers both the yes and the no
/// answer.
/// </summary>
public enum AdRejectReason
{
	StoryNotCompleted,
	AdTimerNotExpired,
	Allowed
}

public class SlugThreeAdGuard
{
	private DateTime? LastAdTime;
	private GameConstants GameConstants;
	private WGStoryManager StoryManager;

	public SlugThreeAdGuard(GameConstants constants, WGStoryManager storyManager)
	{
		GameConstants = constants;
		StoryManager = storyManager;
	}
	
	/// <summary>
	/// The story check runs first and stops at the first incomplete story. A player with an
	/// incomplete story therefore gets StoryNotCompleted even if the timer has also not expired.
	/// </summary>
	public AdRejectReason GetShowAdDetails(string placementId, out string details)
	{
		// determine if any story in the admob disabled list has not been completed
		string incompleteStoryId = null;
		foreach (var story in GameConstants.DisableAdsBeforeCompletion)
		{
			if (StoryManager.ObservableStory.GetTotalStoryCompletions(story.ID) == 0)
			{
				incompleteStoryId = story.ID;
				break;
			}
		}
		if (incompleteStoryId != null)
		{
			details = $"Story not yet completed: {incompleteStoryId}";
			return AdRejectReason.StoryNotCompleted;
		}
		
		// check the ad timer
		if (LastAdTime.HasValue)
		{
			var m = DateTime.Now - LastAdTime.Value;
			// For example, with MinTimeBetweenAds set to 5 and 3.2 minutes elapsed, this returns
			// AdTimerNotExpired and reports about 1.8 minutes remaining in details.
			if (m.TotalMinutes < GameConstants.MinTimeBetweenAds)
			{
				details = $"Not enough time has passed ({GameConstants.MinTimeBetweenAds - (DateTime.Now - LastAdTime.Value).TotalMinutes} out of {GameConstants.MinTimeBetweenAds} minutes remaining)";
				return AdRejectReason.AdTimerNotExpired;
			}
		}
		
		// ad not rejected if we get here
		details = "Ad allowed";
		return AdRejectReason.Allowed;
	}

	public bool CanShowAd(string placementId)
	{
		string details;
		var reason = GetShowAdDetails(placementId, out details);
		return reason == AdRejectReason.Allowed;
	}

	/// <summary>
	/// Uses local time, so elapsed minutes are measured against DateTime.Now.
	/// </summary>
	public void ResetAdTimer()
	{
		LastAdTime = DateTime.Now;
	}
}
