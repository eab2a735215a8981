using System.Collections.Generic;
using UnityEngine;

public class PathSpringDamper
{
	private List<Vector3> Path = new List<Vector3>();

	public PathSpringDamper(float smoothTime, float maxSpeed)
	{
		SmoothTime = smoothTime;
		MaxSpeed = maxSpeed;
	}

	public float SmoothTime { get; set; }
	public float MaxSpeed { get; set; }
	public float VelocityAlongPath { get; set; }
	public float CurrentPathPosition { get; private set; }
	public float TotalPathLength { get; private set; }
	public Vector3 CurrentPosition { get; private set; }
	public Vector3 CurrentVelocity { get; private set; }

	public IList<Vector3> CurrentPath { get { return Path.AsReadOnly(); } }

	public bool HasPath { get { return Path.Count > 0; } }

	public bool IsAtDestination { get { return Path.Count == 0 || TotalPathLength - CurrentPathPosition < 0.01f; } }

	public Vector3 TerminusPosition { get { return Path.Count > 0 ? Path[Path.Count - 1] : CurrentPosition; } }

	public Vector3 TerminusDirection
	{
		get
		{
			return Path.Count > 1 ? (Path[Path.Count - 1] - Path[Path.Count - 2]).normalized : Vector3.zero;
		}
	}

	public void SetPath(Vector3 position)
	{
		Path.Clear();
		Path.Add(position);
		Reset();
	}

	public void SetPath(List<Vector3> path)
	{
		Path.Clear();
		if (path != null)
		{
			Path.AddRange(path);
		}
		Reset();
	}

	// Drops the part of the path already travelled, so that the path starts at the current position.
	public void TrimCurrentPath()
	{
		float travelled = 0f;
		int i = 1;
		while (i < Path.Count && travelled + Vector3.Distance(Path[i - 1], Path[i]) <= CurrentPathPosition)
		{
			travelled += Vector3.Distance(Path[i - 1], Path[i]);
			i++;
		}
		Path.RemoveRange(0, i - 1);
		if (Path.Count > 0)
		{
			Path[0] = CurrentPosition;
		}
		Reset();
	}

	public void Update(float deltaTime)
	{
		if (Path.Count == 0)
		{
			VelocityAlongPath = 0f;
			CurrentVelocity = Vector3.zero;
			return;
		}

		float velocity = VelocityAlongPath;
		CurrentPathPosition = Mathf.Clamp(Mathf.SmoothDamp(CurrentPathPosition, TotalPathLength, ref velocity, SmoothTime, MaxSpeed, deltaTime), 0f, TotalPathLength);
		VelocityAlongPath = velocity;

		Vector3 previous = CurrentPosition;
		CurrentPosition = PointAt(CurrentPathPosition);
		CurrentVelocity = deltaTime > 0f ? (CurrentPosition - previous) / deltaTime : Vector3.zero;
	}

	private void Reset()
	{
		TotalPathLength = 0f;
		for (int i = 1; i < Path.Count; i++)
		{
			TotalPathLength += Vector3.Distance(Path[i - 1], Path[i]);
		}
		CurrentPathPosition = 0f;
		if (Path.Count > 0)
		{
			CurrentPosition = Path[0];
		}
	}

	private Vector3 PointAt(float distance)
	{
		for (int i = 1; i < Path.Count; i++)
		{
			float length = Vector3.Distance(Path[i - 1], Path[i]);
			if (distance <= length)
			{
				return length > 0f ? Vector3.Lerp(Path[i - 1], Path[i], distance / length) : Path[i];
			}
			distance -= length;
		}
		return Path[Path.Count - 1];
	}
}
