using UnityEngine;

// Data of one story, as a designer fills it in.
public class StoryInfo : ScriptableObject
{
	public IDStory Story;
	public AnalyticsStoryType AnalyticsStoryType;
}
