using System;

public interface IWGStoryWritableData : IDisposable
{
    void WriteInt(string id, int value);
    void WriteString(string id, string value);
}
