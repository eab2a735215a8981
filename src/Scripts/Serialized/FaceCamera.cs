/*
 * Each late update turns the object toward the main camera. For a perspective camera it uses a
 * look-at rotation flipped 180 degrees about Y. For an orthographic camera it copies the camera's
 * rotation.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    private void LateUpdate()
    {
        var cam = Camera.main;
        if (cam != null)
        {
            Quaternion newRot;
            if (!cam.orthographic)
                newRot = Quaternion.LookRotation(Camera.main.transform.position - transform.position,
                    Camera.main.transform.up)*Quaternion.Euler(0f, 180f, 0f);
            else
                newRot = Camera.main.transform.rotation;

            if (newRot != transform.rotation)
                transform.rotation = newRot;
        }
    }
}
