/// <summary>
/// Pairs a story ID with a story element ID. StoryElementInfo only holds the two readonly IDs.
/// StoryElementWrapper also keeps a WGStoryManager and forwards each checkout to it with both IDs,
/// returning either writable or readable element data.
/// </summary>
public class StoryElementInfo
{
    public readonly string StoryId;
    public readonly string StoryElementId;
    
    public StoryElementInfo(string storyId, string storyElementId)
    {
        StoryId = storyId;
        StoryElementId = storyElementId;
    }
}

public class StoryElementWrapper
{
    WGStoryManager StoryManager;

    public string StoryID { get; private set; }
    public string StoryElementID { get; private set; }
    public StoryElementWrapper(WGStoryManager manager, string storyID, string storyElementID)
    {
        StoryID = storyID;
        StoryElementID = storyElementID;
        StoryManager = manager;
    }

    /// <summary>
    /// Each call asks the manager again; the wrapper keeps no element data of its own.
    /// </summary>
    public IWGStoryWritableData CheckoutWritableData()
    {
        return StoryManager.GetWritableStoryElement(StoryID, StoryElementID);
    }
    public IWGStoryReadableData CheckoutReadableData()
    {
        return StoryManager.GetReadableStoryElement(StoryID, StoryElementID);
    }
}
