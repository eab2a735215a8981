using UnityEngine;
using UnityEngine.Audio;

public class SoundtrackInfo {
    public readonly SoundtrackClipInfo ClipInfo;
    public readonly SoundtrackTransitionInfo TransitionInfo;

    public SoundtrackInfo(SoundtrackClipInfo clip, SoundtrackTransitionInfo transitionInfo) {
        ClipInfo = clip;
        TransitionInfo = transitionInfo;
    }
}
