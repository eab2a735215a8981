using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Scriptable object that encapsulates the sounds we uses for
/// our interface elements.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Interface Constants")]
public class InterfaceConstants : ScriptableObject {
    /// <summary>
    /// The button tap sfx.
    /// </summary>
    public AudioClip ButtonTapSFX;

    /// <summary>
    /// The sfxgroup for this event.
    /// </summary>
    public AudioMixerGroup SFXGroup;
}
