using System;

public interface IWGStoryReadableData : IDisposable
{
    bool TryReadInt(string id, out int result);
    bool TryReadString(string id, out string result);
}
