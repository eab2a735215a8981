using System.Collections;
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using UnityEngine;

[RequireComponent(typeof(TargetDesignator))]
public class Hover : MonoBehaviour {

    public float hoverAltitude;
    private float targetAltitude;
    public float velocityDampener;
    bool occupied;

    [SwitchBladeInject]
    IValidContactList<PhysicsRig> Contacts;
    
    /// <summary>
    /// Bodies lifted here are remembered so OnDestroy can restore their gravity.
    /// </summary>
    ICollection<Collider> targets = new List<Collider>();
    List<PhysicsRig> ContactList = new List<PhysicsRig>();
    // Use this for initialization
    void Start() {
        this.InjectFields();
    }

    void FixedUpdate() {
        //Shit just got complicated, because the detector is now wild card.

        Contacts.ListValidContacts(ContactList);
        foreach (var contact in ContactList) {
            //Just checking the rigidbody on the object.
            Rigidbody rb = contact.InjectResolveType<Rigidbody>(true);
            // Contacts without a rigidbody are skipped entirely.
            if (rb == null)
                continue;
            //FIrstly we want to detect a location below us to stick to. We will just raycast it in the direction the deployed object is facing.
            RaycastHit hit;
            // The downward ray has no length limit, and a miss leaves hit.collider null, which the
            // next check handles.
            Physics.Raycast(new Ray(contact.transform.position, Vector3.down), out hit);

            //Very simple handling, say whatever was hit, try to get the targetableterrain. Simple looking, but may be a little intensive.
            //Should be using Tags or Game.
            if (!occupied && hit.collider != null && hit.collider.GetComponent<TargetableTerrain>()) {
                Transform ground = hit.collider.transform;

                //Raise the minion up 
                targetAltitude = hit.point.y + hoverAltitude;
                // occupied is never reset in this class, so only the first contact over
                // TargetableTerrain is lifted. Later contacts are only damped.
                StartCoroutine(RiseRoutine(contact.transform, rb));
                targets.Add(contact.InjectResolveType<Collider>(false));

                //We check collision relative to angle, and occupancy.
                occupied = true;
            }
            //We dampen the velocity to lessen resistance towards gravity-defying motion.
            //We also determine what direction the etoys are looking. In almost all cases, we want the toys to point forward, or in the direction of its velocity.
            if (rb.velocity.magnitude > 0) {
                // Speed drops by velocityDampener each physics step, floored at zero. Speed 3 with
                // dampener 1 becomes 2.
                if (rb.velocity.magnitude - velocityDampener < 0)
                    rb.velocity = Vector3.zero;
                else
                    rb.velocity = rb.velocity.normalized * (rb.velocity.magnitude - velocityDampener);
            }
            if (rb.velocity != Vector3.zero) {
                // This object faces along the contact's velocity, so the last moving contact in
                // the list wins.
                transform.forward = rb.velocity;
            }
        }

        //On enter collision, we want to handle which targets can actually stick a new speed. If we collide with something, we will get the closest point to the target on the surface.


    }

    void OnDestroy() {
        //On destruction, we want to remove all detected targets and restore their
        foreach (Collider col in targets) {
            Rigidbody rb = col.InjectResolveType<Rigidbody>(true);
            if (rb != null) {
                // Gravity returns and rotation stays locked, which also drops the FreezePositionY
                // set at the end of the rise.
                rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                rb.useGravity = true;
            }
        }
    }

    void OnDisable() {

    }

    IEnumerator RiseRoutine(Transform t, Rigidbody rb) {
        //Accelerate up until we hit our rise altitude. NO other force should be applied here, only internal logic.
        rb.useGravity = false;
        // If the body already sits at or above targetAltitude, it is locked immediately without
        // moving.
        while (t.position.y < targetAltitude) {
            // Moves at most fixedDeltaTime per step, so the body rises one unit per second of
            // physics time with gravity off.
            t.position = Vector3.MoveTowards(t.position, new Vector3(t.position.x, targetAltitude, t.position.z), Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }
        // Freezing Y and rotation holds the body at the hover height.
        rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
        yield break;
    }

    void OnTriggerEnter(Collider col) {
        //We just assume only valid targets are on their layer.
    }
}
