/*
 * On initialization, resolves the Slug and a slug power factory from injection. It then creates
 * the slug's shot rig under this transform.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class SpawnSlugShotAnimationRig : SwitchBladeInitializableBehaviour {
	private ISwitchBladeObjectFactory<Slug, Transform, GameObject> PowerFactory;
	private Slug Slug;

	protected override void Initialized() {
		Slug = this.InjectResolveType<Slug>(false, null);
		PowerFactory = this.InjectResolveType<ISwitchBladeObjectFactory<Slug, Transform, GameObject>>(false, null);
		// Both lookups must succeed before this call; the created object is not kept.
		PowerFactory.Create (Slug, this.transform);
	}
}
