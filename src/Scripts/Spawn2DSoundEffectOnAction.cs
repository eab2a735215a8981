/*
 * Plays the assigned clip as a one-shot 2D sound when an action is dispatched or SpawnSound is
 * called, and only the first time when SpawnOnlyOnce is set.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;

public class Spawn2DSoundEffectOnAction : SwitchBladeInitializableBehaviour, IActionResponder
{
	public AudioClip Clip;

	[SwitchBladeInject]
	SoundEffectFactory2D Factory;

	public bool SpawnOnlyOnce;

	bool HasSpawned;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void DispatchEvent(ISwitchBladeWrapper provider = null)
	{
		SpawnSound();
	}

	public void SpawnSound()
	{
		Initialize();

		if (SpawnOnlyOnce && HasSpawned)
		{
			return;
		}

		// This is set even when Clip is null, so with SpawnOnlyOnce a call without a clip still
		// uses up the single spawn.
		HasSpawned = true;

		if (Clip != null)
		{
			Factory.Create(param: Clip);
		}
	}
}
