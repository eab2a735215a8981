using UnityEngine;

public class AlignToVelocity : MonoBehaviour
{
    private Vector3 LastPosition;

    void OnEnable()
    {
        LastPosition = transform.position;
    }

    void LateUpdate()
    {
        var velocity = transform.position - LastPosition;
        LastPosition = transform.position;
        if (velocity.sqrMagnitude > Mathf.Epsilon)
        {
            transform.rotation = Quaternion.LookRotation(velocity);
        }
    }
}
