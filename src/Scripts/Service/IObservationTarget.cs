using UnityEngine;

public interface IObservationTarget
{
    Vector3? Target { get; }
}
