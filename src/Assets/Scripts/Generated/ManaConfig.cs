using UnityEngine;

/// <summary>
/// Scriptable object that contains a description of how
/// mana will refresh.
/// </summary>
[CreateAssetMenu(menuName="Slug Three/Mana Config")]
public class ManaConfig : ScriptableObject {
    /// <summary>
    /// The starting mana.
    /// </summary>
    public int StartingMana = 1;

    /// <summary>
    /// The maximum amount of mana generated on a round.
    /// </summary>
    public int MaxMana = 5;

    /// <summary>
    /// The maximum round number mana config is designed for.
    /// </summary>
    public int MaxRound = 5;

    /// <summary>
    /// The mana curve.
    /// </summary>
    [SerializeField]
    AnimationCurve ManaCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    /// <summary>
    /// Gets the mana for the given round number.
    /// </summary>
    /// <returns>The mana for round.</returns>
    /// <param name="roundNumber">Round number.</param>
    public int ManaForRound (int roundNumber) {
        // InverseLerp clamps the round to 0..1 between round 1 and MaxRound. Then the curve shapes
        // that value. With the defaults (1, 5, 5, linear), round 3 gives t 0.5, which yields 3
        // mana, and any round past 5 gives 5. If MaxRound is 1, every round gives StartingMana.
        return Mathf.RoundToInt(
            Mathf.Lerp(
                StartingMana,
                MaxMana,
                ManaCurve.Evaluate(Mathf.InverseLerp(1, MaxRound, roundNumber))));
    }

    /// <summary>
    /// Return the mana at the max round.
    /// </summary>
    /// <value>The mana ceiling.</value>
    public int ManaCeiling {
        get {
            // This equals MaxMana only when the curve ends at 1.
            return ManaForRound(MaxRound);
        }
    }
}
