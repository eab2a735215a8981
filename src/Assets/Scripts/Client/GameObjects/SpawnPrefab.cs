/*
 * On initialization, instantiates the assigned prefab at this object's position and rotation
 * through the injected factory, then parents it here.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class SpawnPrefab : SwitchBladeInitializableBehaviour {
	[SwitchBladeInject] private SimplePrefabFactory Factory;
	[SerializeField] public GameObject Prefab;

    protected override void Initialized () {
        this.InjectFields ();

		GameObject spawn = Factory.InstantiateGameObject(Prefab, transform.position, transform.rotation);
		// Passing true keeps the spawned object's world pose while parenting.
		spawn.transform.SetParent (transform, true);

		// Restoring the prefab's own local scale makes the spawn inherit this object's scale
		// instead of keeping the world scale.
		spawn.transform.localScale = Prefab.transform.localScale;
    }

	/// <summary>
	/// Draws a green sphere in the editor to mark the spawn point.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere (transform.position, 0.5f);
	}
}
