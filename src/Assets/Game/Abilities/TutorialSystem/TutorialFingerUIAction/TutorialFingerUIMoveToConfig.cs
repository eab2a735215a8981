/*
 * Asset holding the timing and optional start and finish transforms for a move-to finger gesture.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Tutorial/Finger/Move To")]
public class TutorialFingerUIMoveToConfig : ScriptableObject 
{
	public float ActionTimeLength;
	public float DelayBefore;
	public float DelayAfter;

	public Transform StartPos;
	public Transform FinishPos;
}
