/*
 * In each LateUpdate, moves the object OffsetDistance from its starting local position, in the
 * parent's space. A perspective camera pulls it toward the camera position, and an orthographic
 * one pulls it back along the view direction.
 */
using UnityEngine;

public class OffsetTowardsCamera : MonoBehaviour
{
    public float OffsetDistance;

    private Vector3 InitialLocalPosition;

	// Use this for initialization
	void Start ()
	{
	    InitialLocalPosition = transform.localPosition;
	}

    // Update is called once per frame
    void LateUpdate()
    {
        var camera = Camera.main;

        // Assumes a parent transform; with no main camera the last position is kept.
        if (camera != null)
        {
            var localSpaceCameraPos = transform.parent.worldToLocalMatrix.MultiplyPoint(Camera.main.transform.position);
            if (!camera.orthographic)
            {

                transform.localPosition = InitialLocalPosition + (localSpaceCameraPos - InitialLocalPosition).normalized * OffsetDistance;
            }
            else
            {
                transform.localPosition = InitialLocalPosition + transform.parent.worldToLocalMatrix.MultiplyVector(camera.transform.forward * -1f).normalized * OffsetDistance;
            }
        }
    }
}
