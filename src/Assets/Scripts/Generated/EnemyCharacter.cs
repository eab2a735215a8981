using UnityEngine;

/// <summary>
/// A scriptable object used to associate a class with a location.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Enemy Character")]
public class EnemyCharacter : ScriptableObject {
    /// <summary>
    /// The character.
    /// </summary>
    public SpineCharacter Character;

    /// <summary>
    /// The character class.
    /// </summary>
    public EnemyClass Class;
}
