using UnityEngine;

public interface IScrollAgentBoundsService
{
    Bounds LevelBounds { get; }
}
