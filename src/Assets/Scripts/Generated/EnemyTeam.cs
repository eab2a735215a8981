using UnityEngine;
using System.Collections.Generic;
using FullInspector;

/// <summary>
/// Scriptable object that contains the baseline enemies for combat.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Enemy Team")]
public class EnemyTeam : BaseScriptableObject {
    /// <summary>
    /// The AI team.
    /// </summary>
    public List<EnemyCharacter> AICharacters = new List<EnemyCharacter>();
}
