/*
 * Keeps the player's current locale (scene, story, entrance and current waypoint IDs) and persists
 * it with ES2 as one tagged dictionary in Data.txt. The constructor starts from world defaults,
 * replaces them with saved values only when all four keys are present, and registers itself with
 * the persistent data manager. UpdateLocale saves only when the locale actually changes.
 * PlayerLocale is a value type compared field by field.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInformationService : IPersistent
{
	public PlayerInformationService(WorldConstants constants)
	{
		// The default uses the spawn point ID for both the entrance and the current waypoint.
		Locale = new PlayerLocale(constants.DefaultWorldGraphScene.ID, constants.DefaultStory.ID, constants.DefaultWorldSpawnPoint.ID, constants.DefaultWorldSpawnPoint.ID);
		if (ES2.Exists("Data.txt?tag=CurrentPlayerLocale"))
		{
			Dictionary<string, string> dict = ES2.LoadDictionary<string, string>("Data.txt?tag=CurrentPlayerLocale");
			string storyId, sceneId, entranceWaypoint, currentWaypoint;
			// A partial save, for example one missing CurrentWaypointId, is ignored and the
			// defaults stay.
			if (
				dict.TryGetValue("StoryId", out storyId) &&
				dict.TryGetValue("SceneId", out sceneId) &&
				dict.TryGetValue("EntranceWaypointId", out entranceWaypoint) &&
				dict.TryGetValue("CurrentWaypointId", out currentWaypoint)
			)
			{
				Locale = new PlayerLocale(sceneId, storyId, entranceWaypoint, currentWaypoint);
			}
		}
		PersistentDataManager.Instance.Add(this, true);
	}

	public PlayerLocale Locale { get; private set; }

	public void UpdateLocale(PlayerLocale locale)
	{
		if (!Locale.Equals(locale))
		{
			Locale = locale;
			PersistentSave();
		}
	}

	public void PersistentSave()
	{
		Dictionary<string, string> prefs = new Dictionary<string, string>()
		{
			{ "StoryId", Locale.StoryId },
			{ "SceneId", Locale.SceneId },
			{ "EntranceWaypointId", Locale.EntranceWaypointId },
			{ "CurrentWaypointId", Locale.CurrentWaypointId }
		};
		ES2.Save(prefs, "Data.txt?tag=CurrentPlayerLocale");
	}


}

public struct PlayerLocale
{
	public readonly string SceneId;
	public readonly string StoryId;
	public readonly string EntranceWaypointId;
	public readonly string CurrentWaypointId;

	public PlayerLocale(string sceneId, string storyId, string entranceWaypointId, string currentWaypointId)
	{
		this.SceneId = sceneId;
		this.StoryId = storyId;
		this.EntranceWaypointId = entranceWaypointId;
		this.CurrentWaypointId = currentWaypointId;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (!(obj is PlayerLocale))
		{
			return false;
		}

		PlayerLocale other = (PlayerLocale)obj;
		return SceneId == other.SceneId
			&& StoryId == other.StoryId
			&& EntranceWaypointId == other.EntranceWaypointId
			&& CurrentWaypointId == other.CurrentWaypointId;
	}

	/// <summary>
	/// Sums the four field hashes, so locales that are equal under Equals hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		return SceneId.GetHashCode()
			+ StoryId.GetHashCode()
			+ EntranceWaypointId.GetHashCode()
			+ CurrentWaypointId.GetHashCode();
	}
}
