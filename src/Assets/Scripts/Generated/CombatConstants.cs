using DALRARA.SwitchBlade;
using UnityEngine;

/// <summary>
/// Scriptable object that contains baseline constants for combat.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Combat Constants")]
public class CombatConstants : ScriptableObject {
    /// <summary>
    /// The config for mana generation.
    /// </summary>
    public ManaConfig FriendlyManaConfig;

    /// <summary>
    /// The friendly players that may make attacks against enemies.
    /// </summary>
    public FriendlyTeam FriendlySlingers;

    /// <summary>
    /// Header attributes only group fields in the inspector. Field order below decides which
    /// heading each field appears under.
    /// </summary>
    [Header("Music constants")]
    /// <summary>
    /// The default soundtrack to play.
    /// </summary>
    public SlugThreeSoundtrack DefaultSoundtrack;

    /// <summary>
    /// The physics material we expect any background or platform that serves as a background to have.
    /// </summary>
    public PhysicMaterial ExpectedGroundMaterial;

    /// <summary>
    /// The cards per hand.
    /// </summary>
    public int CardsPerHand = 3;

    /// <summary>
    /// Do we draw from the discard pile if we have to?
    /// </summary>
    public bool DrawFromDiscardPile = true;

    /// <summary>
    /// Values below are defaults for newly created assets. Edited assets keep their serialized
    /// values even if these initializers change.
    /// </summary>
    [Header("Shot constants")]
    /// <summary>
    /// The maximum shot duration before a slug automatically explodes.
    /// </summary>
    public float DefaultMaxShotDuration = 10f;

    /// <summary>
    /// Measured in inches rather than pixels or world units, so the offset stays physically similar
    /// across screen densities.
    /// </summary>
    [Header("Touch constants")]
    /// <summary>
    /// The offset of a touch position before casting a raycast.
    /// </summary>
    public float TouchYOffsetInches = 0.3f;

    /// <summary>
    /// The dead zones and radii share one distance scale with the maximum fling distance, so
    /// changing one without the others changes how flings feel.
    /// </summary>
    [Header("Movement constants")]
    /// <summary>
    /// The maximum distance a character may be flung.
    /// </summary>
    public float MaxFlingDist = 2f;

    /// <summary>
    /// How far inwards in our wheel does the mouse need to fling before
    /// causing a reticule to spawn in the center.
    /// </summary>
    public float FlingDeadZone = 1f;

    /// <summary>
    /// How far inwards must a player fling to undo their powerline allocation?
    /// </summary>
    public float FlingInnerDeadZone = 0.5f;

    /// <summary>
    /// The expected radius of a player.
    /// </summary>
    public float ExpectedPlayerRadius = 0.5f;

    /// <summary>
    /// What are our kick distance constants?
    /// </summary>
    public float KickRadius = 2.5f;

    /// <summary>
    /// What our base kick force?
    /// </summary>
    public float BaseKickImpulse = 7.5f;

    /// <summary>
    /// The base kick knockback impulse on the kicking character.
    /// </summary>
    public float BaseKickKnockbackImpulse = 2.5f;

    /// <summary>
    /// How much force do we scale a kicked object by if it cannot use standard rigidbody physics?
    /// </summary>
    public float KinematicForceScaling = 3f;

    /// <summary>
    /// How much to scale a character's kick back based on their mass?
    /// </summary>
    public AnimationCurve ForceScalingByCharacterMass = AnimationCurve.Linear(0f, 1f, 1f, 0f);

    /// <summary>
    /// Extra space added around the arena when framing the orthographic camera.
    /// </summary>
    [Header("Camera constants")]
    /// <summary>
    /// Additional padding on our ortho camera.
    /// </summary>
    public float ArenaBoundsPadding = 10f;
}
