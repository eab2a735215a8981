public interface IWGStoryElementProvider
{
    string StoryElementId { get; }
}
