/*
 * Exposes an inspector-assigned Slug as a property source; TryGetProperty reports false when none
 * is set.
 */
using DALRARA.SwitchBlade.CameraTools;
using UnityEngine;

public class SlugSource : MonoBehaviour, DALRARA.SwitchBlade.IPropertySource<Slug> {
	public Slug Slug;

	public Slug Property { get{ return Slug; }}
	public bool TryGetProperty(out Slug result) {
		result = Slug; if (result != null) { return true; } return false;
	}
}
