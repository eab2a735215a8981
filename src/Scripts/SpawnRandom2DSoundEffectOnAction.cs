/*
 * Plays a randomly chosen entry of Clips as a one-shot 2D sound on each dispatched action or
 * SpawnSound call, and only on the first call when SpawnOnlyOnce is set.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;

public class SpawnRandom2DSoundEffectOnAction : SwitchBladeInitializableBehaviour, IActionResponder
{
	[SwitchBladeInject]
	SoundEffectFactory2D Factory;

	public bool SpawnOnlyOnce;

	bool HasSpawned;

	public AudioClip[] Clips = new AudioClip[]{};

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

		HasSpawned = true;

		if (Clips.Length > 0)
		{
			// The int overload of Random.Range excludes the maximum, so every index is valid; a
			// null entry picked here plays nothing but still counts as the spawn.
			var randomIndex = Random.Range(0, Clips.Length);
			if (Clips[randomIndex])
			{
				Factory.Create(param: Clips[randomIndex]);
			}
		}
	}
}
