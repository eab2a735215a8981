// Stand-in for Curvy splines (FluffyUnderware.Curvy): open splines through child control points, Catmull-Rom or linear interpolation, approximation caches, length and refresh events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FluffyUnderware.Curvy
{
	public enum CurvyInterpolation { Linear, CatmullRom }

	public enum CurvyClamping { Clamp, Loop, PingPong }

	public class CurvySplineEventArgs : EventArgs
	{
		public readonly CurvySplineBase Spline;

		public CurvySplineEventArgs(CurvySplineBase spline, CurvySplineSegment segment, object data) { Spline = spline; }
	}

	public class CurvySplineEvent : UnityEvent<CurvySplineEventArgs> { }

	public abstract class CurvySplineBase : MonoBehaviour
	{
		protected float mLength;
		protected bool mIsInitialized;
		public CurvySplineEvent OnRefresh = new CurvySplineEvent();

		public virtual bool IsInitialized => mIsInitialized;
		public virtual float Length => mLength;

		protected void OnRefreshEvent(CurvySplineEventArgs e) { OnRefresh.Invoke(e); }

		public abstract void Refresh();
		[Obsolete]
		public abstract void RefreshImmediately(bool refreshLength, bool refreshOrientation, bool skipIfInitialized);
		public abstract Vector3 Interpolate(float tf);
		public abstract Vector3 Interpolate(float tf, CurvyInterpolation interpolation);
		public abstract Vector3 InterpolateFast(float tf);
		public abstract Vector3 InterpolateUserValue(float tf, int index);
		public abstract Vector3 InterpolateScale(float tf);
		public abstract Vector3 GetOrientationUpFast(float tf);
		public abstract Quaternion GetOrientationFast(float tf);
		public abstract Vector3 GetTangent(float tf);
		public abstract Vector3 GetTangent(float tf, Vector3 position);
		public abstract Vector3 GetTangentFast(float tf);
		public abstract float GetNearestPointTF(Vector3 p);
		public abstract void Clear();
		public abstract Vector3[] GetApproximation(Space space = Space.Self);
		public abstract Vector3[] GetApproximationT();
		public abstract Vector3[] GetApproximationUpVectors();

		public float TFToDistance(float tf)
		{
			const int steps = 100;
			float d = 0;
			Vector3 p = Interpolate(0);
			for (int i = 1; i <= steps; i++)
			{
				Vector3 q = Interpolate(tf * i / steps);
				d += (q - p).magnitude;
				p = q;
			}
			return d;
		}

		// Steps along the spline until the tangent has turned by the given angle (at least 1 degree).
		public Vector3 MoveByAngle(ref float tf, ref int direction, float angle, CurvyClamping clamping, float stepSize)
		{
			if (clamping == CurvyClamping.PingPong)
			{
				Debug.LogError("CurvySplineBase.MoveByAngle: PingPong clamping isn't supported!");
				return Vector3.zero;
			}
			angle = Mathf.Max(1f, angle);
			float turned = 0f;
			Vector3 p1 = Interpolate(tf);
			Vector3 t1 = GetTangent(tf);
			int safe = 10000;
			stepSize = Mathf.Max(1f / safe, stepSize);
			while (safe-- > 0)
			{
				float ctf = tf + stepSize * direction;
				if (ctf > 1f || ctf < 0f)
				{
					if (clamping == CurvyClamping.Loop) ctf -= Mathf.Floor(ctf);
					else { tf = ctf > 1f ? 1f : 0f; return Interpolate(tf); }
				}
				Vector3 tangent = GetTangent(ctf);
				turned += Vector3.Angle(t1, tangent);
				tf = ctf;
				if (turned >= angle) return Interpolate(tf);
				t1 = tangent;
				p1 = Interpolate(tf);
			}
			return p1;
		}
	}

	public class CurvySpline : CurvySplineBase
	{
		const int CacheSize = 20;
		readonly List<CurvySplineSegment> controlPoints = new List<CurvySplineSegment>();
		bool dirty = true;

		CurvyInterpolation Interpolation = CurvyInterpolation.CatmullRom;

		public List<CurvySplineSegment> ControlPoints { get { Ensure(); return controlPoints; } }
		public int ControlPointCount => ControlPoints.Count;
		public override bool IsInitialized { get { Ensure(); return mIsInitialized; } }
		public override float Length { get { Ensure(); return mLength; } }

		public void SetDirtyAll() { dirty = true; }

		internal void Ensure() { if (dirty) Refresh(); }

		// Collects the child control points in order and rebuilds each segment's approximation and the length.
		public override void Refresh()
		{
			dirty = false;
			controlPoints.Clear();
			foreach (Transform child in transform)
			{
				var cp = child.GetComponent<CurvySplineSegment>();
				if (cp != null) controlPoints.Add(cp);
			}
			mLength = 0;
			for (int i = 0; i < controlPoints.Count; i++)
			{
				if (i == controlPoints.Count - 1) { controlPoints[i].approximation = new[] { Local(i) }; break; }
				var approx = new Vector3[CacheSize + 1];
				for (int k = 0; k <= CacheSize; k++) approx[k] = Point(i, (float)k / CacheSize, Interpolation);
				for (int k = 1; k <= CacheSize; k++) mLength += (approx[k] - approx[k - 1]).magnitude;
				controlPoints[i].approximation = approx;
			}
			mIsInitialized = true;
			OnRefreshEvent(new CurvySplineEventArgs(this, null, null));
		}

		[Obsolete]
		public override void RefreshImmediately(bool refreshLength, bool refreshOrientation, bool skipIfInitialized)
		{
			if (!skipIfInitialized || !mIsInitialized) Refresh();
		}

		Vector3 Local(int i) => transform.InverseTransformPoint(controlPoints[Mathf.Clamp(i, 0, controlPoints.Count - 1)].transform.position);

		int Segments => Mathf.Max(0, controlPoints.Count - 1);

		void Locate(float tf, out int seg, out float f)
		{
			Ensure();
			float s = Mathf.Clamp01(tf) * Segments;
			seg = Mathf.Min((int)s, Mathf.Max(0, Segments - 1));
			f = s - seg;
		}

		Vector3 Point(int seg, float f, CurvyInterpolation interpolation)
		{
			Vector3 p1 = Local(seg), p2 = Local(seg + 1);
			if (interpolation == CurvyInterpolation.Linear) return Vector3.Lerp(p1, p2, f);
			Vector3 p0 = Local(seg - 1), p3 = Local(seg + 2);
			return 0.5f * (2f * p1 + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (f * f * f));
		}

		Vector3 Derivative(int seg, float f)
		{
			Vector3 p1 = Local(seg), p2 = Local(seg + 1);
			if (Interpolation == CurvyInterpolation.Linear) return p2 - p1;
			Vector3 p0 = Local(seg - 1), p3 = Local(seg + 2);
			return 0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (3f * f * f));
		}

		public override Vector3 Interpolate(float tf) => Interpolate(tf, Interpolation);

		public override Vector3 Interpolate(float tf, CurvyInterpolation interpolation)
		{
			Locate(tf, out int seg, out float f);
			return controlPoints.Count == 0 ? Vector3.zero : Point(seg, f, interpolation);
		}

		public override Vector3 InterpolateFast(float tf)
		{
			Locate(tf, out int seg, out float f);
			if (controlPoints.Count < 2) return controlPoints.Count == 0 ? Vector3.zero : Local(0);
			var a = controlPoints[seg].approximation;
			float k = f * CacheSize;
			int i = Mathf.Min((int)k, CacheSize - 1);
			return Vector3.Lerp(a[i], a[i + 1], k - i);
		}

		public override Vector3 GetTangent(float tf)
		{
			Locate(tf, out int seg, out float f);
			return controlPoints.Count < 2 ? Vector3.zero : Derivative(seg, f).normalized;
		}

		public override Vector3 GetTangent(float tf, Vector3 position) => GetTangent(tf);

		public override Vector3 GetTangentFast(float tf)
		{
			Locate(tf, out int seg, out float f);
			if (controlPoints.Count < 2) return Vector3.zero;
			var a = controlPoints[seg].approximation;
			int i = Mathf.Min((int)(f * CacheSize), CacheSize - 1);
			return (a[i + 1] - a[i]).normalized;
		}

		T Blend<T>(float tf, Func<CurvySplineSegment, T> value, Func<T, T, float, T> lerp, T none)
		{
			Locate(tf, out int seg, out float f);
			if (controlPoints.Count == 0) return none;
			return lerp(value(controlPoints[seg]), value(controlPoints[Mathf.Min(seg + 1, controlPoints.Count - 1)]), f);
		}

		public override Vector3 InterpolateUserValue(float tf, int index) =>
			Blend(tf, cp => index < cp.UserValues.Length ? cp.UserValues[index] : Vector3.zero, Vector3.Lerp, Vector3.zero);

		public override Vector3 InterpolateScale(float tf) => Blend(tf, cp => cp.transform.localScale, Vector3.Lerp, Vector3.one);

		public override Vector3 GetOrientationUpFast(float tf) =>
			Blend(tf, cp => Quaternion.Inverse(transform.rotation) * cp.transform.rotation, Quaternion.Slerp, Quaternion.identity) * Vector3.up;

		public override Quaternion GetOrientationFast(float tf)
		{
			Vector3 tangent = GetTangentFast(tf);
			return tangent == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(tangent, GetOrientationUpFast(tf));
		}

		public override float GetNearestPointTF(Vector3 p)
		{
			Ensure();
			if (Segments == 0) return 0;
			float best = 0, bestDist = float.PositiveInfinity;
			for (int s = 0; s < Segments; s++)
			{
				var a = controlPoints[s].approximation;
				for (int i = 0; i < CacheSize; i++)
				{
					Vector3 d = a[i + 1] - a[i];
					float t = d.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(p - a[i], d) / d.sqrMagnitude) : 0;
					float dist = (a[i] + d * t - p).sqrMagnitude;
					if (dist < bestDist) { bestDist = dist; best = (s + (i + t) / CacheSize) / Segments; }
				}
			}
			return best;
		}

		public override void Clear()
		{
			foreach (var cp in ControlPoints) Destroy(cp.gameObject);
			controlPoints.Clear();
			mLength = 0;
			dirty = true;
		}

		Vector3[] Sample(Func<float, Vector3> at)
		{
			Ensure();
			if (Segments == 0) return controlPoints.Count == 0 ? new Vector3[0] : new[] { at(0) };
			var result = new Vector3[Segments * CacheSize + 1];
			for (int i = 0; i < result.Length; i++) result[i] = at((float)i / (result.Length - 1));
			return result;
		}

		public override Vector3[] GetApproximation(Space space = Space.Self)
		{
			var points = Sample(InterpolateFast);
			if (space == Space.World) for (int i = 0; i < points.Length; i++) points[i] = transform.TransformPoint(points[i]);
			return points;
		}

		public override Vector3[] GetApproximationT() => Sample(GetTangent);

		public override Vector3[] GetApproximationUpVectors() => Sample(GetOrientationUpFast);
	}

	public class CurvySplineSegment : MonoBehaviour
	{
		internal Vector3[] approximation = new Vector3[0];

		public Vector3[] UserValues = new Vector3[0];

		public CurvySpline Spline => transform.parent != null ? transform.parent.GetComponent<CurvySpline>() : null;

		// The segment's cached points from this control point to the next, in the spline's local space.
		public Vector3[] Approximation { get { var s = Spline; if (s != null) s.Ensure(); return approximation; } }

		public Vector3 position => transform.position;
	}

	// Joins control points of several splines at one place; the connections live under the global manager.
	public class CurvyConnection : MonoBehaviour
	{
		public List<CurvySplineSegment> ControlPoints = new List<CurvySplineSegment>();

		public int Count => ControlPoints.Count;

		public CurvySplineSegment this[int index] => ControlPoints[index];
	}

	public class CurvyGlobalManager : MonoBehaviour
	{
		public CurvyConnection[] Connections => GetComponentsInChildren<CurvyConnection>();
	}
}

namespace FluffyUnderware.Curvy.Controllers { internal class Placeholder { } }
