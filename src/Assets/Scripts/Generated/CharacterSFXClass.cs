using UnityEngine;

/// <summary>
/// Scriptable object that holds any reference to sfx prefab objects.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Audio/CharacterSFX")]
public class CharacterSFXClass : ScriptableObject {
    /// <summary>
    /// Gets the SFX prefab named after this object, falling back to the generic male prefab.
    /// </summary>
    public Transform LoadSFXPrefab () {
        // Loads by this asset's own name from a Resources folder, so renaming the asset changes
        // which prefab is found.
        var result = Resources.Load<Transform>("CharacterSFXPrefabs/" + name);
        if (result == null) {
            // Fallback for characters without their own prefab. This can still return null if the
            // fallback prefab is missing too.
            result = Resources.Load<Transform>("CharacterSFXPrefabs/GenericMale");
        }
        return result;
    }
}
