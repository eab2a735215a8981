/*
 * Instantiates a Spine character for display on a UI canvas. It applies the combat or world
 * animator override from the customizer's set, places the character at the parent's origin, scaled
 * by ScaleInDialog, and flattens the skeleton's depth. The mesh renderer is switched off and a
 * MeshRendererToCanvasRenderer component is added.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class CanvasCharacterFactory : ISwitchBladeObjectFactory<Transform, WorldSpineCharacterInfo, GameObject>
{
    public GameObject Create(Transform param, WorldSpineCharacterInfo info)
    {
        var prefab = info.Character.LoadPrefab();

        var instance = GameObject.Instantiate(prefab);

        var customizer = instance.GetComponent<SpineCharacterCustomizer>();
        if (customizer != null && customizer.AnimatorSet != null)
        {
            var target = info.IsInCombatPose ? customizer.AnimatorSet.CombatControllerOverride : customizer.AnimatorSet.WorldControllerOverride;
            if (target != null)
            {
                instance.GetComponent<Animator>().runtimeAnimatorController = target;
            }
        }

        // False keeps the prefab's local values, so the scaling below multiplies the prefab's own
        // scale.
        instance.transform.SetParent(param, false);

        instance.transform.localPosition = Vector3.zero;

        instance.transform.localScale *= info.Character.ScaleInDialog;

        var s = instance.GetComponent<SkeletonAnimator>();

        // Zero spacing draws all slots at one depth on the canvas.
        s.zSpacing = 0f;

        s.forceRenderMeshes = true;

        var renderer = instance.GetComponent<MeshRenderer>();
        renderer.enabled = false;


        instance.gameObject.AddComponent<MeshRendererToCanvasRenderer>();

        return instance.gameObject;
    }
}
