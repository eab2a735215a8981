/*
 * Pairs the clip to play with the fade timings for switching to it, as returned by
 * SoundtrackRoot.NextClip.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundtrackInfo {
    public readonly SoundtrackClipInfo ClipInfo;
    public readonly SlugThreeSoundtrackTransitionInfo TransitionInfo;

    public SoundtrackInfo(SoundtrackClipInfo clip, SlugThreeSoundtrackTransitionInfo transitionInfo) {
        ClipInfo = clip;
        TransitionInfo = transitionInfo;
    }
}
