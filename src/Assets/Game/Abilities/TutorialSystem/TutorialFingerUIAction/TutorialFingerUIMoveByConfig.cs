/*
 * Asset holding the timing and relative offset for a move-by finger gesture, matching the
 * parameters of SetUpStartMoveByAction.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Tutorial/Finger/Move By")]
public class TutorialFingerUIMoveByConfig : ScriptableObject 
{
	public float ActionTimeLength;
	public float DelayBefore;
	public float DelayAfter;

	public float MoveAmountX;
	public float MoveAmountY;
	public float MoveAmountZ;
}
