using UnityEngine;
using UnityEngine.Audio;

public struct SoundtrackClipInfo {
    public AudioClip Clip;
    public AudioMixerGroup Group;
}
