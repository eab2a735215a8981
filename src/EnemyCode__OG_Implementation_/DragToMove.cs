/*
 * Drags project the pointer onto a horizontal plane through this object to set dragEndPos, which
 * is clamped to maxFling and drawn by the LineRenderer. Fling spends one of the limited moves
 * pushing the parent Rigidbody away from that point. FixedUpdate zeroes speeds under
 * sleepThreshold and destroys the body once it is still with no moves left.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragToMove : MonoBehaviour, IDragHandler {

    LineRenderer lr;
    Vector3 dragEndPos;
    public float maxFling;
    public ForceMode forceMode;
    public float forceModifier;
    public float sleepThreshold;
    Rigidbody rb;
    /// <summary>
    /// Keeps a freshly flung body from counting as stopped until its speed next falls below
    /// sleepThreshold.
    /// </summary>
    bool justPushed;

    public int moves = 2;

    // Use this for initialization
    void Start() {
        lr = GetComponent<LineRenderer>();
        rb = GetComponentInParent<Rigidbody>();
        rb.sleepThreshold = sleepThreshold;
    }

    // Update is called once per frame
    void Update() {
        if (lr.enabled) {
            // With maxFling 2 and a drag point 5 units away, the point is pulled back to 2 units
            // along the same direction.
            if (Vector3.Distance(dragEndPos, transform.position) > maxFling) {
                Vector3 dragDir = (dragEndPos - transform.position).normalized;
                Vector3 linePoint = dragDir * maxFling;
                dragEndPos = transform.position + linePoint;
            }
            lr.SetPosition(0, transform.position);
            lr.SetPosition(1, dragEndPos);
        }
    }

    void FixedUpdate() {
        if(rb.velocity == Vector3.zero && moves == 0 && !justPushed) {
            DestroyImmediate(rb.gameObject);
        }
        if (rb != null) {
            if (rb.velocity.magnitude < sleepThreshold) {
                rb.velocity = Vector3.zero;
                justPushed = false;
            }
        }
    }

    public void OnDrag(PointerEventData eventData) {
        lr.enabled = true;
        Plane groundPlane = new Plane();
        groundPlane.SetNormalAndPosition(Vector3.up, transform.position);
        float distance;
        Ray ray = Camera.main.ScreenPointToRay(eventData.position);
        groundPlane.Raycast(ray, out distance);
        dragEndPos = ray.GetPoint(distance);
    }

    public void Fling() {
        if (moves > 0) {
            moves--;
            // The push points opposite the drag and grows with drag length, at most maxFling times
            // forceModifier.
            rb.AddForce((transform.position - dragEndPos) * forceModifier, forceMode);
            justPushed = true;
        }
    }
}
