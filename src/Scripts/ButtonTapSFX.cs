/*
 * Plays the button-tap clip held in InterfaceConstants through the injected 2D sound effect
 * factory on each Tap.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;

public class ButtonTapSFX : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private SoundEffectFactory2D Factory;

	[SwitchBladeInject]
	InterfaceConstants Constants;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void Tap()
	{
		Initialize();

		Factory.Create(param: Constants.ButtonTapSFX);
	}
}
