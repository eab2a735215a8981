/*
 * Plays tutorial instruction sounds through an injected 2D sound effect factory, and exposes
 * itself as the static Instance once initialized.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class TutorialAudioManager : SwitchBladeInitializableBehaviour {

	[SwitchBladeInject]
	SoundEffectFactory2D Factory;

	public static TutorialAudioManager Instance;

	public enum InstructionSound {
		OPEN,
		CHECK_MARK
	}

	public AudioClip InstructionOpen;
	public AudioClip InstructionCheckMark;

	protected override void Initialized()
	{
		this.InjectFields();

		Instance = this;
	}
	
	/// <summary>
	/// A clip left unassigned is skipped silently rather than passed to the factory.
	/// </summary>
	public void PlayInstructionSound (InstructionSound sound) {
		switch (sound) {
		
		case InstructionSound.OPEN:
			if (InstructionOpen) { Factory.Create(InstructionOpen); }
			break;

		case InstructionSound.CHECK_MARK:
			if (InstructionCheckMark) { Factory.Create(InstructionCheckMark); }
			break;
		}
	}
}
