public enum AnalyticsStoryType
{
	main_story,
	side_story
}
