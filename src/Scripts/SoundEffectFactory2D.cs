/*
 * Spawns a one-shot sound: a blank GameObject named after the clip gets an AudioSource routed to
 * the SFX mixer group, which starts at once. A DestroyAfterAudioSourceStops component then removes
 * the object when playback ends.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;

public class SoundEffectFactory2D : IFactory, ISwitchBladeObjectFactory<AudioClip, GameObject>
{
	SimplePrefabFactory Factory;
	InterfaceConstants InterfaceConstants;

	public SoundEffectFactory2D(SimplePrefabFactory factory, InterfaceConstants constants)
	{
		Factory = factory;
		InterfaceConstants = constants;
	}

	public GameObject Create(AudioClip param)
	{
		GameObject target = Factory.InstantiateBlankGameObject(param.name, new Vector3(), new Quaternion());
		AudioSource source = target.AddComponent<AudioSource>();
		source.dopplerLevel = 0f;
		source.clip = param;
		source.outputAudioMixerGroup = InterfaceConstants.SFXGroup;
		source.Play();
		target.AddComponent<DestroyAfterAudioSourceStops>().Source = source;
		return target;
	}
}
