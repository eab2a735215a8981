/*
 * While the left mouse button is held, sphere-casts from the cursor toward this collider. If the
 * hit is on the side facing the selected character, it shows a line along the reflection of the
 * character-to-hit direction. The normal used is the horizontal offset from this object's center
 * to the hit point, kept in lastNormal. In every other case the line renderer is disabled.
 */
using UnityEngine;

public class TouchDetect : MonoBehaviour {
    private Collider myCollider;
	private CombatSelectionController csc;

	public Vector3 lastNormal;

	public LineRenderer line;

    // Use this for initialization
    void Start () {
        myCollider = GetComponent<Collider>();
		// The selection controller is looked up once here and read on every later frame.
		csc = FindObjectOfType<CombatSelectionController> ();

	}

    // Update is called once per frame
    void Update () {
        if (Input.GetMouseButton(0))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Casts a sphere of radius 0.4. If nothing is hit, hit keeps its default value and its
            // collider is null.
            Physics.SphereCast(ray, 0.4f, out hit);
            if (hit.collider != null && hit.collider == myCollider)
			{
                Vector3 hitNorm = hit.point - this.transform.position;
                hitNorm = new Vector3 (hitNorm.x, 0, hitNorm.z);

				// Only hits closer to the character than this object's center count, which limits
				// the effect to the near side.
				if (Vector3.Distance(FindActiveCharacterPosition(), hit.point) < Vector3.Distance(FindActiveCharacterPosition(), this.transform.position))
				{
					lastNormal = hitNorm;
	                // Reflects the direction from the character to the hit point about the
	                // horizontal normal.
	                var refl = Vector3.Reflect (hit.point - FindActiveCharacterPosition(), hitNorm);
	                // The hit point is moved to this object's height so the line lies at its
	                // level.
	                hit.point = new Vector3(hit.point.x, this.transform.position.y, hit.point.z);
	                
	                Debug.DrawLine(hit.point, hit.point + refl, Color.white);

					if (line != null) {
	                    line.enabled = true;
	                    line.SetPosition (0, hit.point);
	                    // The drawn segment is always 2 units long, whatever the reflection's
	                    // length.
	                    line.SetPosition (1, hit.point + refl.normalized * 2);
	                }
	            }
				else if (line != null)
				{
					line.enabled = false;
				}
			}
			else if (line != null)
            {
                line.enabled = false;
            }
		}
		else if (line != null)
        {
            line.enabled = false;
		}
	}

	/// <summary>
	/// Falls back to the world origin when no player is selected.
	/// </summary>
	private Vector3 FindActiveCharacterPosition() {
		if (csc.SelectedPlayer != null) {
			return csc.SelectedPlayer.gameObject.transform.position;
		}else{
			return Vector3.zero;
		}
	}
}
