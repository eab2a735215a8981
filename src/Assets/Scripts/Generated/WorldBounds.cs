using UnityEngine;

/// <summary>
/// Class that approximates the bounds of the entire world,
/// containing at most a playing field at a point but turning off
/// any and all objects outside of that, including UI.
/// </summary>
public class WorldBounds : MonoBehaviour {
    void Start () {
    
    }

    void Update () {
    }
}
