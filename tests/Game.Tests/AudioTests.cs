using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class AudioTests
    {
        static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

        static SoundtrackOverride Override(int priority, string soundtrack = null)
        {
            var o = new GameObject("Override").AddComponent<SoundtrackOverride>();
            o.Priority = priority;
            if (soundtrack != null)
            {
                o.Soundtrack = ScriptableObject.CreateInstance<SlugThreeSoundtrack>();
                o.Soundtrack.name = soundtrack;
            }
            return o;
        }

        static AudioSource[] Playing(SoundtrackManager manager) => manager.GetComponentsInChildren<AudioSource>();

        [Fact]
        public void TheHighestOverridePlaysItsIntroThenItsShuffledClipsOnTheMusicGroup()
        {
            TestHost.Boot();
            var manager = TestHost.Resolve<SoundtrackManager>();
            Override(0, "World");
            var songs = new List<string>();
            for (int i = 0; i < 16; i++)
            {
                EngineLoop.RunFrame();
                foreach (var s in Playing(manager))
                {
                    Assert.Equal("Music", s.outputAudioMixerGroup.name);
                    if (songs.Count == 0 || songs[songs.Count - 1] != s.clip.name) songs.Add(s.clip.name);
                }
            }
            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal("WorldIntro", songs[0]);
            Assert.Equal(new[] { "WorldA", "WorldB", "WorldC" }, songs.Skip(1).Take(3).OrderBy(s => s));
            Assert.Equal(new[] { "WorldA", "WorldB", "WorldC" }, songs.Skip(4).Take(3).OrderBy(s => s));
        }

        [Fact]
        public void ASilenceOverrideFadesTheSongOutAndTheNextSongFadesInWhenItEnds()
        {
            TestHost.Boot();
            var manager = TestHost.Resolve<SoundtrackManager>();
            var prefab = Resources.Load<SoundtrackRoot>("SoundtrackPrefabs/World");
            prefab.IntroStinger = Clip("Intro", 10);
            prefab.RandomWithoutRepetition = new List<AudioClip> { Clip("Song", 10) };
            prefab.ToPlaylistTransition.FadeInCurrentDuration = 1;
            var music = Override(0, "World");
            EngineLoop.RunFrame();
            Assert.Equal(1f, Playing(manager).Single().volume);

            var silence = Override(1);
            EngineLoop.RunFrames(15);
            Assert.InRange(Playing(manager).Single().volume, 0.4f, 0.6f);
            EngineLoop.RunFrames(20);
            Assert.Empty(Playing(manager));

            silence.enabled = false;
            EngineLoop.RunFrames(30);
            var song = Playing(manager).Single();
            Assert.Equal("Song", song.clip.name);
            Assert.InRange(song.volume, 0.4f, 0.6f);

            music.enabled = false;
            EngineLoop.RunFrames(40);
            Assert.Empty(Playing(manager));
            Assert.Null(manager.GetComponentInChildren<SoundtrackRoot>());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void RefillingThePlaylistKeepsEachClipOnceAndNeverRepeatsTheLast()
        {
            TestHost.Boot();
            var factory = TestHost.Resolve<ISwitchBladeObjectFactory<string, Transform, ISoundtrackAudioClipSelector>>();
            var root = (SoundtrackRoot)factory.Create("World", null);
            root.Initialize();
            var clips = Enumerable.Range(0, 31).Select(i => root.NextClip().ClipInfo.Clip.name).ToList();
            Assert.Equal("WorldIntro", clips[0]);
            for (int cycle = 1; cycle < 31; cycle += 3)
                Assert.Equal(new[] { "WorldA", "WorldB", "WorldC" }, clips.Skip(cycle).Take(3).OrderBy(c => c));
            for (int i = 1; i < clips.Count; i++) Assert.NotEqual(clips[i - 1], clips[i]);
        }

        [Fact]
        public void SoundEffectsPlayOnTheSfxGroupAndGoWhenTheyStop()
        {
            TestHost.Boot();
            var constants = TestHost.Resolve<InterfaceConstants>();
            var button = new GameObject("Button").AddComponent<ButtonTapSFX>();
            button.Tap();
            var tap = Object.FindObjectsOfType<AudioSource>().Single();
            Assert.Equal(constants.ButtonTapSFX, tap.clip);
            Assert.Same(constants.SFXGroup, tap.outputAudioMixerGroup);
            Assert.True(tap.isPlaying);
            EngineLoop.RunFrame();
            Assert.Empty(Object.FindObjectsOfType<AudioSource>());

            var trigger = new GameObject("Trigger");
            trigger.AddComponent<ListenForEvent>();
            var once = trigger.AddComponent<Spawn2DSoundEffectOnAction>();
            once.Clip = Clip("Once", 1);
            once.SpawnOnlyOnce = true;
            trigger.AddComponent<SpawnRandom2DSoundEffectOnAction>().Clips = new[] { Clip("Random", 1) };
            var tutorial = trigger.AddComponent<TutorialAudioManager>();
            tutorial.InstructionCheckMark = Clip("Check", 1);
            EngineLoop.RunFrame();
            trigger.GetComponent<ListenForEvent>().TriggerEvent();
            trigger.GetComponent<ListenForEvent>().TriggerEvent();
            TutorialAudioManager.Instance.PlayInstructionSound(TutorialAudioManager.InstructionSound.CHECK_MARK);
            TutorialAudioManager.Instance.PlayInstructionSound(TutorialAudioManager.InstructionSound.OPEN);
            Assert.Equal(new[] { "Check", "Once", "Random", "Random" }, Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name).OrderBy(n => n));
            EngineLoop.RunFrames(70);
            Assert.Empty(Object.FindObjectsOfType<AudioSource>());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void StartStopAudioTogglesItsSource()
        {
            TestHost.Start();
            var go = new GameObject("Portal");
            var source = go.AddComponent<AudioSource>();
            source.clip = Clip("Hum", 5);
            source.Play();
            var toggle = go.AddComponent<StartStopAudio>();
            EngineLoop.RunFrame();
            toggle.ToggleAudio();
            Assert.False(source.isPlaying);
            toggle.ToggleAudio();
            Assert.True(source.isPlaying);
        }

        [Fact]
        public void MutedMusicAndSoundStayMutedAtTheNextStartAndOverridesHoldTheMusic()
        {
            ToggleAudioMute MusicToggle()
            {
                var toggle = new GameObject("MuteMusic").AddComponent<ToggleAudioMute>();
                toggle.IsForMusic = true;
                toggle.MuteImage = toggle.gameObject.AddComponent<Image>();
                toggle.MutedSprite = new Sprite();
                toggle.UnmutedSprite = new Sprite();
                EngineLoop.RunFrame();
                return toggle;
            }
            float Volume(string parameter) { Resources.Load<AudioMixer>("Audio/Mixer/Master").GetFloat(parameter, out float v); return v; }

            TestHost.Boot();
            var toggle = MusicToggle();
            Assert.Same(toggle.UnmutedSprite, toggle.MuteImage.sprite);
            Assert.Equal(0f, Volume("MusicVolume"));
            toggle.ToggleMute();
            TestHost.Resolve<AudioMuteHandler>().ToggleMuteSFX();
            Assert.Equal(-80f, Volume("MusicVolume"));

            TestHost.Restart();
            var handler = TestHost.Resolve<AudioMuteHandler>();
            toggle = MusicToggle();
            Assert.True(handler.PlayerMutedMusic && handler.PlayerMutedSFX);
            Assert.Same(toggle.MutedSprite, toggle.MuteImage.sprite);
            Assert.Equal(new[] { -80f, -80f }, new[] { Volume("MusicVolume"), Volume("SFXVolume") });

            toggle.ToggleMute();
            var lens = handler.RequestMuteMusicOverride();
            Assert.Equal(-80f, Volume("MusicVolume"));
            lens.Finish();
            Assert.Equal(0f, Volume("MusicVolume"));
            handler.ToggleMuteSFX();
            Assert.Equal(0f, Volume("SFXVolume"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
