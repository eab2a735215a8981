using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

/// <summary>
/// Allows a scene (or portion of a scene) to request control of the soundtrack.
/// Cannot override another override with higher priority value.
/// Will also be overriden by a higher priority value, or yield control if the "Soundtrack" is deleted.
/// </summary>
public class SoundtrackOverride : SwitchBladeInitializableBehaviour {
    public SlugThreeSoundtrack Soundtrack;
    /// <summary>
    /// By default, silence fades out the previous track over 0.5 seconds and has no fade-in, since
    /// nothing new plays.
    /// </summary>
    public SlugThreeSoundtrackTransitionInfo SilenceTransitionInfo = new SlugThreeSoundtrackTransitionInfo() { FadeOutPreviousDuration = 0.5f, FadeInCurrentDuration = 0.0f };
    [SwitchBladeInject]
    private SoundtrackManager Manager;
    public int Priority;
    private ILens SoundtrackLens;

    /// <summary>
    /// An inactive object requests nothing here; the request is made only when it is already active
    /// and enabled.
    /// </summary>
    protected override void Initialized() {
        this.InjectFields();
        if (isActiveAndEnabled) {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled() {
        // Any earlier request is finished first, so this component never holds two overrides at
        // once.
        if (SoundtrackLens != null) {
            SoundtrackLens.Finish();
            SoundtrackLens = null;
        }

        if (Soundtrack != null) {
            SoundtrackLens = Manager.RequestSoundtrackOverride(Priority, Soundtrack ? Soundtrack.name : null);
        }
        else {
            // With no Soundtrack assigned, the same priority requests silence instead of a track.
            SoundtrackLens = Manager.RequestSilenceOverride(Priority, new SlugThreeSoundtrackTransitionInfo() { FadeInCurrentDuration = SilenceTransitionInfo.FadeInCurrentDuration, FadeOutPreviousDuration = SilenceTransitionInfo.FadeOutPreviousDuration });
        }
    }

    private void OnDisable() {
        // Finishing the lens gives control back; nothing is requested again until
        // InitializedThenEnabled runs.
        if (SoundtrackLens != null) {
            SoundtrackLens.Finish();
            SoundtrackLens = null;
        }
    }
}

[System.Serializable]
public struct SlugThreeSoundtrackTransitionInfo {
    /// <summary>
    /// How long to fade out the previous track if any (seconds)
    /// </summary>
    public float FadeOutPreviousDuration;
    /// <summary>
    /// How long to fade in the current track (seconds)
    /// </summary>
    public float FadeInCurrentDuration;

    public SlugThreeSoundtrackTransitionInfo(float fadeOutPrev, float fadeInCur) {
        FadeOutPreviousDuration = fadeOutPrev;
        FadeInCurrentDuration = fadeInCur;
    }
}
