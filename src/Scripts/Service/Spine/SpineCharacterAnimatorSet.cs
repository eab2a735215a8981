/*
 * Holds optional animator controllers that replace a Spine character's default for combat or world
 * poses.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Spine Character Animator Set")]
public class SpineCharacterAnimatorSet : ScriptableObject
{
    public RuntimeAnimatorController CombatControllerOverride;

    public RuntimeAnimatorController WorldControllerOverride;
}
