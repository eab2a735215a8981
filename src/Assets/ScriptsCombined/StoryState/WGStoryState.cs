public enum WGStoryState
{
    NotStarted,
    InProgress,
    Completed
}
