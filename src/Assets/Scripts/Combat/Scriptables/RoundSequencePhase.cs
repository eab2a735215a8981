/*
 * Asset for a round phase, carrying only an integer OrderInTurn.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Round Sequence Phase")]
public class RoundSequencePhase : ScriptableObject
{
	public int OrderInTurn;
}
