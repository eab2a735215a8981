/*
 * Loads the next level in build order, wrapping from the last level back to the first.
 */
using UnityEngine;

public class Reload : MonoBehaviour
{
    public void NextLevel()
    {
        Application.LoadLevel((Application.loadedLevel + 1) % Application.levelCount);
    }
}
