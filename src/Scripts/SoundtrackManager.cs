/*
 * Chooses background music from prioritized override lenses, each holding either a playlist or
 * nothing, which means silence. Every frame Update picks the top lens and fetches its next clip
 * when it has none. It starts a song handle only when no handle exists, fades the chosen lens's
 * handle in and all others out, and removes finished or destroyed handles afterwards.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

public class SoundtrackManager : SwitchBladeSingletonBehaviour<SoundtrackManager>
{
	private class SoundtrackLens : Lens
	{
		public int Priority;
		public ISoundtrackAudioClipSelector Playlist;
		public SlugThreeSoundtrackTransitionInfo TransitionInfo;
		public SoundtrackClipInfo? CurrentClipInfo;
	}

	[SwitchBladeInject]
	ISwitchBladeObjectFactory<SoundtrackClipInfo, Transform, SoundtrackSongHandle> HandleFactory;

	[SwitchBladeInject]
	ISwitchBladeObjectFactory<string, Transform, ISoundtrackAudioClipSelector> SoundtrackFactory;

	LensManager<SoundtrackLens> Lenses = new LensManager<SoundtrackLens>();

	Dictionary<SoundtrackLens, SoundtrackSongHandle> CurrentHandles = new Dictionary<SoundtrackLens, SoundtrackSongHandle>();

	/// <summary>
	/// Collects keys during iteration because CurrentHandles cannot be changed inside its own
	/// foreach.
	/// </summary>
	List<SoundtrackLens> ToRemoveCache = new List<SoundtrackLens>();

	protected override void Initialized()
	{
		this.InjectFields();
	}

	void Update()
	{
		// Select current lens
		SoundtrackLens currentLens = null;
		foreach (SoundtrackLens lens in Lenses.TypedLenses)
		{
			// Using >= means that among equal priorities the lens enumerated last wins.
			if (currentLens == null || lens.Priority >= currentLens.Priority)
			{
				currentLens = lens;
			}
		}

		// When no lens exists this fresh default supplies the fade-out duration for every handle.
		SlugThreeSoundtrackTransitionInfo currentTransitionInfo = new SlugThreeSoundtrackTransitionInfo();

		if (currentLens != null)
		{
			if (currentLens.Playlist != null && currentLens.CurrentClipInfo == null)
			{
				SoundtrackInfo info = currentLens.Playlist.NextClip();
				if (info != null)
				{
					currentLens.TransitionInfo = info.TransitionInfo;
					currentLens.CurrentClipInfo = info.ClipInfo;
				}
			}

			// A new song starts only after every earlier handle, including one still fading out,
			// has been removed, so at most one handle exists.
			if (currentLens.CurrentClipInfo != null && CurrentHandles.Count == 0)
			{
				// Only play one
				SoundtrackSongHandle handle = HandleFactory.Create(currentLens.CurrentClipInfo.Value, transform);
				float fadeIn = currentLens.TransitionInfo.FadeInCurrentDuration;
				// With a fade-in duration the song starts silent and is raised in the loop below;
				// otherwise it starts at full volume.
				handle.Volume = fadeIn != 0 ? 0 : 1;
				CurrentHandles.Add(currentLens, handle);
			}

			currentTransitionInfo = currentLens.TransitionInfo;
		}

		foreach (var handle in CurrentHandles)
		{
			if (!handle.Value)
			{
				ToRemoveCache.Add(handle.Key);
			}
			else
			{
				float fadeDuration = currentTransitionInfo.FadeInCurrentDuration;
				int fadeMult = 1;

				if (handle.Key != currentLens)
				{
					fadeDuration = currentTransitionInfo.FadeOutPreviousDuration;
					fadeMult = -1;
				}

				if (fadeDuration == 0)
				{
					handle.Value.Volume = fadeMult > 0 ? 1 : 0;
				}
				else
				{
					// Volume moves by deltaTime/duration each frame: a 2-second fade drops 0.25 in
					// a 0.5-second frame, clamped to 0..1.
					handle.Value.Volume = Mathf.Clamp01(handle.Value.Volume + fadeMult * Time.deltaTime / fadeDuration);
				}

				if (!handle.Value.IsPlayingAndUnmuted)
				{
					ToRemoveCache.Add(handle.Key);
				}
			}
		}

		foreach (SoundtrackLens toRemove in ToRemoveCache)
		{
			var comp = CurrentHandles[toRemove];
			if (comp)
			{
				Destroy(comp.gameObject);
			}
			CurrentHandles.Remove(toRemove);
			// Resetting the clip makes the next Update ask that lens's playlist for another one.
			toRemove.CurrentClipInfo = null;
		}
		ToRemoveCache.Clear();
	}

	/// <summary>
	/// Creates a lens at the given priority. With a soundtrack name it builds a playlist under this
	/// transform, takes the first clip and registers the playlist's Finish through Always. Without
	/// a name, a winning lens starts nothing and other songs fade out.
	/// </summary>
	public ILens RequestSoundtrackOverride(int priority, string soundtrack = null)
	{
		Initialize();
		SoundtrackLens lens = Lenses.CreateLens();
		lens.Priority = priority;

		if (soundtrack != null)
		{
			lens.Playlist = SoundtrackFactory.Create(soundtrack, transform);

			if (lens.Playlist != null)
			{
				SoundtrackInfo info = lens.Playlist.NextClip();
				if (info != null)
				{
					lens.TransitionInfo = info.TransitionInfo;
					lens.CurrentClipInfo = info.ClipInfo;
				}
			}

			lens.Always(lens.Playlist.Finish);
		}

		return lens;
	}

	/// <summary>
	/// A silence lens: it has no playlist, so while it wins, existing songs fade out by the given
	/// transition info.
	/// </summary>
	public ILens RequestSilenceOverride(int priority, SlugThreeSoundtrackTransitionInfo transitionInfo)
	{
		Initialize();
		SoundtrackLens lens = Lenses.CreateLens();
		lens.Priority = priority;
		lens.TransitionInfo = transitionInfo;
		return lens;
	}
}
