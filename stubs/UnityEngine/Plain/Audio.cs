// Stand-in for the Unity engine: audio (sources and mixers hold their values; nothing is heard).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float dopplerLevel = 1f;
		public AudioMixerGroup outputAudioMixerGroup;
		float startTime;
		bool playing;

		// Plays until its clip's length has elapsed (a blank clip lasts the frame it starts in), unless looping or disabled.
		public bool isPlaying => playing && clip != null && isActiveAndEnabled && (loop || Time.time - startTime <= clip.length);

		public void Play() { playing = true; startTime = Time.time; }
		public void PlayOneShot(AudioClip clip) { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
	}
}
