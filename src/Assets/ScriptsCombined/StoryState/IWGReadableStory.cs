public interface IWGReadableStory
{
    WGStoryState GetStoryState(string storyId);
    int GetTotalStoryCompletions(string storyId);
    bool GetStoryElementIsComplete(string storyId, string storyElementId);
}
