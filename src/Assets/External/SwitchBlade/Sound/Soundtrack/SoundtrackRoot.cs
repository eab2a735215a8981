using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Algorithms;
using DALRARA.SwitchBlade.Util.Promise;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// A monobehaviour. The singleton that provides songs to the soundtrack.
/// 
/// Will exhaust songs from IntroStinger and RandomWithoutRepetition. After exhausting provided songs, will
/// loop over RandomWithoutRepetition (without repeating a single song unless it is the only song in the list.)
/// </summary>
public class SoundtrackRoot : SwitchBladeInitializableBehaviour, ISoundtrackAudioClipSelector {
    public AudioClip IntroStinger;
    public List<AudioClip> RandomWithoutRepetition;
    public AudioMixerGroup Group;
    public SlugThreeSoundtrackTransitionInfo ToStingerTransition = new SlugThreeSoundtrackTransitionInfo() { FadeOutPreviousDuration = 0.0f, FadeInCurrentDuration = 0.0f };
    public SlugThreeSoundtrackTransitionInfo ToPlaylistTransition = new SlugThreeSoundtrackTransitionInfo() { FadeOutPreviousDuration = 0.5f, FadeInCurrentDuration = 0.0f };
    /// <summary>
    /// Clip and transition pairs waiting to play: the stinger first, then one shuffled pass of the
    /// playlist.
    /// </summary>
    private Queue<KeyValuePair<AudioClip, SlugThreeSoundtrackTransitionInfo>> ToPlay = new Queue<KeyValuePair<AudioClip, SlugThreeSoundtrackTransitionInfo>>();

    /// <summary>
    /// Only the stinger uses ToStingerTransition; every playlist entry uses ToPlaylistTransition.
    /// </summary>
    protected override void Initialized() {
        if (IntroStinger != null) {
            ToPlay.Enqueue(new KeyValuePair<AudioClip, SlugThreeSoundtrackTransitionInfo>(IntroStinger, ToStingerTransition));
        }
        foreach (var clip in RandomWithoutRepetition.Shuffle()) {
            ToPlay.Enqueue(new KeyValuePair<AudioClip, SlugThreeSoundtrackTransitionInfo>(clip, ToPlaylistTransition));
        }
    }

    /// <summary>
    /// If this returns null, it is effectively finished and provides no more songs. It will not restart its playlist.
    /// </summary>
    /// <returns></returns>
    public SoundtrackInfo NextClip() {
        if (ToPlay.Count > 0) {
            var result = ToPlay.Dequeue();

            // When the last queued clip is taken, the next round is built so that the clip just
            // played cannot come straight back.
            if (ToPlay.Count == 0) {
                if (RandomWithoutRepetition.Count > 1) {
                    // Unity's integer Random.Range excludes its max, so this gives 1 to Count-2,
                    // or 1 when Count is 2. With 5 songs and a point of 2, two other songs play,
                    // then this one, then the other two. The clip is never first or last in the
                    // new round.
                    var interjectionPoint = Random.Range(1, RandomWithoutRepetition.Count - 1);
                    // Every copy of the clip just played is removed here, so duplicate entries in
                    // the list shrink later rounds.
                    var comingInAfter = RandomWithoutRepetition.Shuffle().Where(o => o != result.Key).ToList();
                    foreach (var clip in comingInAfter.Take(interjectionPoint)) {
                        ToPlay.Enqueue(new KeyValuePair<AudioClip, SlugThreeSoundtrackTransitionInfo>(clip, ToPlaylistTransition));
                    }
                    ToPlay.Enqueue(result);

                    foreach (var clip in comingInAfter.Skip(interjectionPoint)) {
                        ToPlay.Enqueue(new KeyValuePair<AudioClip, SlugThreeSoundtrackTransitionInfo>(clip, ToPlaylistTransition));
                    }
                }
                else if (RandomWithoutRepetition.Count == 1) {
                    // A single-song playlist repeats that song. An empty playlist lets the queue
                    // drain, after which this returns null.
                    ToPlay.Enqueue(result);
                }
            }

            var clipInfo = new SoundtrackClipInfo()
            {
                Clip = result.Key,
                Group = Group
            };

            return new SoundtrackInfo(clipInfo, new SlugThreeSoundtrackTransitionInfo() {
                FadeInCurrentDuration = result.Value.FadeInCurrentDuration,
                FadeOutPreviousDuration = result.Value.FadeOutPreviousDuration
            });
        }
        return null;
    }

    public void Finish() {
        // I don't think this can actually happen, but Unity's pseudo object equality apparently needs to be reminded
        if(this && gameObject) {
            Destroy(gameObject);
        }
    }
}
