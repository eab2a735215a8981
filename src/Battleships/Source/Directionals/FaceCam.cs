/*
 * Empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class FaceCam : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
