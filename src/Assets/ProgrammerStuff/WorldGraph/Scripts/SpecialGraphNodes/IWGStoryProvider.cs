public interface IWGStoryProvider
{
    string StoryId { get; }
}
