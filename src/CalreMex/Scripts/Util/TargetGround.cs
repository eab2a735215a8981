/*
 * Lends a temporary shot target placed at a ground point. Start builds a child object called
 * ShotHitTest with a disabled trigger capsule, a kinematic Rigidbody and a ShotTarget.
 * CreateRequest moves that child to the point, enables the collider only while the callback runs
 * synchronously, and then disables it again. Start must have run before CreateRequest, since it
 * creates the child object.
 */
using DALRARA.SwitchBlade;
using System;
using UnityEngine;

public class TargetGround : MonoBehaviour
{
    IShotTarget AreaTestTarget;
    CapsuleCollider AreaTestCollider;
    Rigidbody AreaTestBody;
    public float AreaAttackCapsuleRadius = 0.4f;
    public float AreaAttackCapsuleHeight = 0.5f;

    private void Start()
    {
        this.InjectFields();
        GameObject obj = new GameObject("ShotHitTest");
        obj.transform.SetParent(transform, false);
        AreaTestCollider = obj.AddComponent<CapsuleCollider>();
        AreaTestCollider.radius = AreaAttackCapsuleRadius;
        AreaTestCollider.height = AreaAttackCapsuleHeight;
        AreaTestCollider.isTrigger = true;
        AreaTestCollider.enabled = false;
        AreaTestBody = obj.AddComponent<Rigidbody>();
        // A kinematic body lets the trigger be moved by setting its position without any physics
        // forces acting on it.
        AreaTestBody.isKinematic = true;
        // ShotTarget finds this child's CapsuleCollider through GetComponent.
        AreaTestTarget = obj.AddComponent<ShotTarget>();
    }
    public void CreateRequest(Vector3 groundPoint, Action<IShotTarget> checkPhysics)
    {
        // Raises the centre by half the height, which is 0.25 with the default 0.5.
        var pos = groundPoint + new Vector3(0, AreaAttackCapsuleHeight * 0.5f, 0);
        AreaTestBody.transform.position = pos;
        AreaTestCollider.enabled = true;
        checkPhysics(AreaTestTarget);
        // Disabled right after the callback, so the capsule is collidable only during the check.
        AreaTestCollider.enabled = false;
    }
}
