using System;

public interface IWGStoryElementCompletable : IDisposable
{
    void CompleteStoryElement();
}
