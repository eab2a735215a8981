/*
 * Spawns a Spine character in the world at the spawn point chosen by the injected selector, using
 * the injected factory in a non-combat pose. The nested factory builds world characters. It
 * applies the pose's animator override and adds camera facing, a 0.5 offset toward the camera and
 * a world shader override. The skeleton, the shader override and the Animator are registered with
 * an off-camera disabler.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;
using Zenject.SpaceFighter;

public class WorldSpineCharacter : SwitchBladeInitializableBehaviour
{
	public SpineCharacter Character;

    [SwitchBladeInject]
    private SpawnPointSelector Selector;

	[SwitchBladeInject]
	private ISwitchBladeObjectFactory<Transform, WorldSpineCharacterInfo, GameObject> Factory;

	public class WorldCharacterFactory : ISwitchBladeObjectFactory<Transform, WorldSpineCharacterInfo, GameObject>
	{
		private Shader WorldShader;

        /// <summary>
        /// Captures the world shader once so every created character's override uses it.
        /// </summary>
        public WorldCharacterFactory(WorldConstants constants) {
			WorldShader = constants.SpineWorldShader;
		}

		public GameObject Create(Transform param, WorldSpineCharacterInfo info)
		{
			var prefab = info.Character.LoadPrefab();

			var instance = GameObject.Instantiate(prefab);
			// False keeps local values, and the position is then zeroed at the parent's origin.
			instance.transform.SetParent(param, false);

			instance.transform.localPosition = Vector3.zero;

			var customizer = instance.GetComponent<SpineCharacterCustomizer>();
			if (customizer != null && customizer.AnimatorSet != null)
			{
				var target = info.IsInCombatPose ? customizer.AnimatorSet.CombatControllerOverride : customizer.AnimatorSet.WorldControllerOverride;
				if (target != null) {
					instance.GetComponent<Animator>().runtimeAnimatorController = target;
				} 
			}

			instance.gameObject.AddComponent<FaceCamera>();
			var offset = instance.gameObject.AddComponent<OffsetTowardsCamera>();
			offset.OffsetDistance = 0.5f;

			var offCameraDisabler = instance.gameObject.AddComponent<DisableWhenOffCamera>();

			var s = instance.GetComponent<SkeletonAnimator>();
			var c = instance.GetComponent<Animator>();

			if(s != null) {
				offCameraDisabler.EnabledWhenVisible.Add(s);

				// A small negative spacing separates slot depths for world rendering.
				s.zSpacing = -0.03f;
		
				var overrider = instance.gameObject.AddComponent<OverrideSpineShaders>();
				overrider.Shader = WorldShader;
				offCameraDisabler.EnabledWhenVisible.Add(overrider);
			}

			if (c != null) {
				offCameraDisabler.EnabledWhenVisible.Add(c);
			}
	
			return instance.gameObject;
		}
	}

    protected override void Initialized() {
        this.InjectFields();

		var obj = Factory.Create (transform, new WorldSpineCharacterInfo(Character, false));

        // Sets world position after the factory's zero local position, so the spawn point wins.
        obj.transform.position = Selector.SpawnPoint;

    }

    private void OnDrawGizmos()
    {
        SpawnPointSelector.DrawGizmos(transform, Color.red);
    }
}

/// <summary>
/// Pairs a character with the pose that decides which animator override the factories apply.
/// </summary>
public struct WorldSpineCharacterInfo {
    public SpineCharacter Character;
    public bool IsInCombatPose;

    public WorldSpineCharacterInfo(SpineCharacter character, bool isInCombatPose) {
        Character = character;
        IsInCombatPose = isInCombatPose;
    }
}
