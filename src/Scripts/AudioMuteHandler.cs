/*
 * Drives two AudioMixer volume parameters from the player's music and SFX mute settings, which are
 * saved in PlayerPrefs and restored on initialization. Music is also muted while any lens from
 * RequestMuteMusicOverride exists. Each lens is handed UpdateMixers through Always, so the mixer
 * is updated again from the lens's side.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;
using UnityEngine.Audio;

public class AudioMuteHandler : SwitchBladeInitializableBehaviour
{
	[SerializeField]
	AudioMixer Mixer;

	[SerializeField]
	string MusicVolumeParameter;

	[SerializeField]
	string SFXVolumeParameter;

	public bool PlayerMutedMusic
	{
		get; private set;
	}

	public bool PlayerMutedSFX
	{
		get; private set;
	}

	BooleanLensManager MuteMusicManager = new BooleanLensManager();

	protected override void Initialized()
	{
		// A missing key leaves the setting false, and any stored value above 0 counts as muted.
		if (PlayerPrefs.HasKey("MuteSFX"))
		{
			PlayerMutedSFX = PlayerPrefs.GetInt("MuteSFX") > 0;
		}

		if (PlayerPrefs.HasKey("MuteMusic"))
		{
			PlayerMutedMusic = PlayerPrefs.GetInt("MuteMusic") > 0;
		}

		UpdateMixers();
	}

	public void ToggleMuteMusic()
	{
		PlayerMutedMusic = !PlayerMutedMusic;
		PlayerPrefs.SetInt("MuteMusic", PlayerMutedMusic ? 1 : 0);
		UpdateMixers();
	}

	public void ToggleMuteSFX()
	{
		PlayerMutedSFX = !PlayerMutedSFX;
		PlayerPrefs.SetInt("MuteSFX", PlayerMutedSFX ? 1 : 0);
		UpdateMixers();
	}

	public ILens RequestMuteMusicOverride()
	{
		BooleanLens lens = MuteMusicManager.CreateLens();
		lens.Always(UpdateMixers);
		// Runs after the lens is created, so AnyLensesExist already sees the new lens and music
		// mutes at once.
		UpdateMixers();
		return lens;
	}

	/// <summary>
	/// Writes the same value to both parameters; the next UpdateMixers call overwrites them with 0
	/// or -80.
	/// </summary>
	public void SetMixerVolume(float volume)
	{
		if (Mixer != null)
		{
			Mixer.SetFloat(MusicVolumeParameter, volume);
			Mixer.SetFloat(SFXVolumeParameter, volume);
		}
	}

	void UpdateMixers()
	{
		if (Mixer != null)
		{
			bool mute = PlayerMutedMusic || MuteMusicManager.AnyLensesExist();
			// -80 dB is the mixer's silent floor and 0 dB is unattenuated.
			Mixer.SetFloat(MusicVolumeParameter, mute ? -80f : 0.0f);
		}

		if (Mixer != null)
		{
			Mixer.SetFloat(SFXVolumeParameter, PlayerMutedSFX ? -80f : 0.0f);
		}
	}
}
