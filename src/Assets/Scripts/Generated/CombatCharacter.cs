using UnityEngine;

/// <summary>
/// A scriptable object used to associate a class with a location.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Combat Character")]
public class CombatCharacter : ScriptableObject {
    /// <summary>
    /// The character.
    /// </summary>
    public SpineCharacter Character;

    /// <summary>
    /// The character class.
    /// </summary>
    public CombatClass Class;
}
