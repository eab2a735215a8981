/*
 * Holds a Story and SpawnPoint set in the Inspector; the component itself does nothing with them.
 */
using UnityEngine;

public class WorldGraphDebugOverride : MonoBehaviour
{
    public IDStory Story;
    public IDWorldGraphNode SpawnPoint;
}
