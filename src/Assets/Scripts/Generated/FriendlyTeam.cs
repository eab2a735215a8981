using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using FullInspector;

/// <summary>
/// Scriptable object that contains the baseline team "objects" for combat.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Friendly Team")]
public class FriendlyTeam : BaseScriptableObject {
    /// <summary>
    /// The human players.
    /// </summary>
    public List<CombatCharacter> _HumanCharacters = new List<CombatCharacter>();

    /// <summary>
    /// The AI team.
    /// </summary>
    public List<EnemyCharacter> AICharacters = new List<EnemyCharacter>();

    /// <summary>
    /// How many characters to include in this list. Will pick randomly, and regardless of what it is, the character "Eli" will always be
    /// included.
    /// </summary>
    public int CharacterCount;

    /// <summary>
    /// Gets the total list of human characters, exempting those that have been removed from the team.
    /// </summary>
    public List<CombatCharacter> HumanCharacters {
        get {
            var teamCount = CharacterCount;
            // A zero or negative count yields null rather than an empty list.
            if (teamCount <= 0) return null;
            // When no trimming is needed, the serialized list itself is returned, so callers that
            // modify it modify the asset.
            if (teamCount == _HumanCharacters.Count) return _HumanCharacters;

            var origCount = _HumanCharacters.Count;
            var compareArray = new CombatCharacter[origCount];
            // Works on a copy so the random removals below leave the serialized list intact.
            _HumanCharacters.CopyTo(compareArray);
            var result = compareArray.ToList();

            var eliCharacter = result.Where(hc => hc.name == "Eli").FirstOrDefault();

            if (eliCharacter != null) {
                // The character named above is set aside before random removal, so it can never be
                // dropped.
                result.Remove(eliCharacter);
            }

            // Each access re-randomises. For example, 5 characters with a count of 3 removes 2 of
            // the other 4, then re-adds the set-aside character last. If the count is larger than
            // the list, nothing is removed.
            for (int i = 0; i < origCount - teamCount; i++) {
                result.RemoveAt(UnityEngine.Random.Range(0, result.Count));
            }

            if (eliCharacter != null) {
                result.Add(eliCharacter);
            }

            return result;
        }
    }
}
