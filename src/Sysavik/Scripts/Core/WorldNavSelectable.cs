/*
 * A component with no behaviour: its Start and Update bodies are empty.
 */
using UnityEngine;

public class WorldNavSelectable : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
