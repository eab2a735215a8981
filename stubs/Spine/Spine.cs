// Stand-in for the Spine runtime (spine-unity): skeleton components that hold their values.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Skeleton
	{
		public bool flipX;
	}

	public class TrackEntry
	{
		public float Time;
	}

	public class AnimationState
	{
		private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			if (!tracks.TryGetValue(trackIndex, out entry))
				tracks[trackIndex] = entry = new TrackEntry();
			return entry;
		}
	}
}

namespace Spine.Unity
{
	internal class Placeholder { }
}

public class SkeletonRenderer : MonoBehaviour
{
	public float zSpacing;
	public bool forceRenderMeshes;
	public Spine.Skeleton skeleton = new Spine.Skeleton();
}

public class SkeletonAnimator : SkeletonRenderer { }

public class SkeletonAnimation : SkeletonRenderer
{
	public string AnimationName;
	public Spine.AnimationState state = new Spine.AnimationState();
}
