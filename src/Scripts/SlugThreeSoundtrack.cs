/*
 * A soundtrack asset whose nested Factory turns a soundtrack name, or an asset by its name, into a
 * clip selector. It loads a SoundtrackRoot prefab from Resources under SoundtrackPrefabs,
 * instantiates it under that name and parents it to the given transform.
 */
using System;
using DALRARA.SwitchBlade;
using UnityEngine;

[CreateAssetMenu(fileName = "New Soundtrack", menuName = "Slug Three/Soundtrack", order = 1)]
public class SlugThreeSoundtrack : ScriptableObject
{
	public class Factory : ISwitchBladeObjectFactory<string, Transform, ISoundtrackAudioClipSelector>, ISwitchBladeObjectFactory<SlugThreeSoundtrack, Transform, ISoundtrackAudioClipSelector>
	{
		public ISoundtrackAudioClipSelector Create(string s, Transform t)
		{
			SoundtrackRoot prefab = Resources.Load<SoundtrackRoot>("SoundtrackPrefabs/" + s);
			SoundtrackRoot instance = UnityEngine.Object.Instantiate(prefab);
			instance.gameObject.name = s;
			// Passing false keeps the prefab's local position, rotation and scale instead of its
			// world pose.
			instance.transform.SetParent(t, false);
			return instance;
		}

		public ISoundtrackAudioClipSelector Create(SlugThreeSoundtrack soundtrack, Transform t)
		{
			return Create(soundtrack.name, t);
		}
	}
}
