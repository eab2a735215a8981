using UnityEngine;

public class WorldGraphStoryDatabase
{
	private StoryInfo[] Stories;

	public WorldGraphStoryDatabase()
	{
		Stories = Resources.LoadAll<StoryInfo>("Data/WorldGraphStories");
	}

	public bool InfoForStoryId(string storyId, out StoryInfo info)
	{
		foreach (StoryInfo story in Stories)
		{
			if (story.Story != null && story.Story.ID == storyId)
			{
				info = story;
				return true;
			}
		}
		info = null;
		return false;
	}
}
