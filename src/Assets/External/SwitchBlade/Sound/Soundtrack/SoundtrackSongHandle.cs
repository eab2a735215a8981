/*
 * Wraps one soundtrack clip in its own GameObject with an AudioSource that starts playing silently
 * at volume zero, so a caller can raise it later through Volume. The nested Factory creates that
 * object under a given parent, copies the clip and mixer group in, and only then calls Initialize,
 * because Initialized reads Clip and Group when it sets up the source.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using UnityEngine.Audio;

public class SoundtrackSongHandle : SwitchBladeInitializableBehaviour {
    private AudioClip Clip;
    private AudioMixerGroup Group;
    private AudioSource Source;

    public bool Looping { get { return Source.loop; } set { Source.loop = value; } }
    public float Volume { get { return Source.volume; } set { Source.volume = value; } }
    /// <summary>
    /// Anything at or below 0.001 volume counts as silent, so a source faded to near zero reads as
    /// false even while its clip is still running.
    /// </summary>
    public bool IsPlayingAndUnmuted { get { return Volume > 0.001f && Source.isPlaying; } }

    protected override void Initialized() {
        Source = gameObject.AddComponent<AudioSource>();
        Source.playOnAwake = false;
        Source.volume = 0;
        Source.outputAudioMixerGroup = Group;
        Source.clip = Clip;
        Source.Play();
    }

    public class Factory : ISwitchBladeObjectFactory<SoundtrackClipInfo, Transform, SoundtrackSongHandle> {
        public SoundtrackSongHandle Create(SoundtrackClipInfo param1, Transform param2) {
            // The new object is named after the clip, so Clip must be set on the info passed in.
            var newObj = new GameObject(param1.Clip.name);
            newObj.transform.SetParent(param2, false);
            
            var component = newObj.AddComponent<SoundtrackSongHandle>();
            component.Clip = param1.Clip;
            component.Group = param1.Group;
            component.Initialize();
            return component;
        }
    }
}
