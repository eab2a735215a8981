/*
 * At start, shifts the time of track 0's current animation by Offset plus up to half of
 * RandomRange either way. For example, Offset 1 and RandomRange 0.4 give 0.8 to 1.2.
 */
using UnityEngine;

public class OffsetSkeletonAnimation : MonoBehaviour
{
	public float Offset;
	public float RandomRange;
	// Use this for initialization
	void Start ()
	{
		SkeletonAnimation spine = GetComponent<SkeletonAnimation>();
		var trackEntry = spine.state.GetCurrent(0);
		
		trackEntry.Time += Random.Range(Offset - RandomRange * 0.5f, Offset + RandomRange * 0.5f);
	}
}
