public interface IWGReadableStoryProvider
{
    IWGReadableStory Observer { get; }
}
