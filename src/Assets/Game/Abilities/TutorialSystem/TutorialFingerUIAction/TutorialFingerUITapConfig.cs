/*
 * Asset holding the press and release delays for a tap finger gesture.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Tutorial/Finger/Tap")]
public class TutorialFingerUITapConfig : ScriptableObject
{
	public float DelayBefore;
	public float DelayAfter;
}
