using System;

public interface IWGCompletableStory : IDisposable
{
    void CompleteStory();
}
