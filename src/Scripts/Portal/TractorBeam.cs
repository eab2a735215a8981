/*
 * A short-lived beam, drawn as a LineRenderer, that pulls a target KinematicsModule along behind a
 * moving parent Rigidbody. Factory creates it as a child placed at the parent's origin and stores
 * the TractorBeamInfo. Start then schedules DisableBeam after the set duration. Each physics step
 * cancels gravity on the target and applies force toward a point near the parent. The beam breaks
 * if the two velocities differ by more than breakVelocity.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;

public class TractorBeam : MonoBehaviour
{
	public struct TractorBeamInfo
	{
		public Rigidbody parent;
		public KinematicsModule target;
		public float beamWidth;
		public float tensionPerUnitDistance;
		public float minimumTension;
		public float maximumSpeed;
		public float duration;
		public float breakVelocity;
		public Material lineMat;
		
		public TractorBeamInfo(Rigidbody parent, KinematicsModule target, float beamWidth, float tensionPerUnitDistance, float minimumTension, float maximumSpeed, float duration, Material lineMaterial, float breakVelocity)
		{
			this.parent = parent;
			this.target = target;
			this.beamWidth = beamWidth;
			this.tensionPerUnitDistance = tensionPerUnitDistance;
			this.minimumTension = minimumTension;
			this.maximumSpeed = maximumSpeed;
			this.duration = duration;
			this.lineMat = lineMaterial;
			this.breakVelocity = breakVelocity;
		}
	}

	public class Factory : ISwitchBladeObjectFactory<TractorBeamInfo, TractorBeam>
	{
		public TractorBeam Create(TractorBeamInfo param)
		{
			// Mise en place
			GameObject go = new GameObject();
			go.transform.SetParent(param.parent.transform);
			go.transform.localPosition = Vector3.zero;
			TractorBeam TB = go.AddComponent<TractorBeam>();
			// Awake has already added the LineRenderer during AddComponent, and Start runs later,
			// so the duration copied here is the one Invoke uses.
			TB.Info = param;
			TB.duration = param.duration;
			TB.beam.SetPosition(0, TB.transform.position);
			TB.beam.SetPosition(1, param.target.transform.position);
			TB.beam.SetWidth(param.beamWidth, param.beamWidth);
			TB.beam.material = param.lineMat;
			
			return TB;
		}
	}

	private LineRenderer beam;
	private float duration = 1.5f;
	private TractorBeamInfo Info;

	// Use this for initialization
	void Awake()
	{
		beam = gameObject.AddComponent<LineRenderer>();
	}

	void Start()
	{
		// DisableBeam is invoked by its name string, so renaming the method would stop the timer.
		Invoke("DisableBeam", duration);
	}

	void LateUpdate()
	{
		beam.SetPosition(0, transform.position);
		if (Info.target != null)
		{
			beam.SetPosition(1, Info.target.transform.position);
		}
	}

	void FixedUpdate()
	{
		if (Info.target != null)
		{
			Vector3 targetVelocity = Info.target.RawVelocity;
			Vector3 parentVelocity = Info.parent.velocity;
			// The break test runs only when both speeds exceed the squared sleep threshold; slower
			// motion never breaks the beam.
			if (targetVelocity.magnitude > Mathf.Pow(Physics.sleepThreshold, 2) && parentVelocity.magnitude > Mathf.Pow(Physics.sleepThreshold, 2)) {
				float mod = Vector3.Dot(targetVelocity.normalized, parentVelocity.normalized);
				// mod is the cosine between the two directions. Example: moving opposite (mod -1)
				// at target speed 5 with break 4 gives -5 < -4, so the beam breaks. Moving
				// together (mod 1) at 10 against parent 5 gives 10 > 9, which also breaks it.
				if (((mod * 0.5f - 0.5f) * targetVelocity.magnitude) < (-Info.breakVelocity)
				|| ((mod * 0.5f + 0.5f) * targetVelocity.magnitude) > (parentVelocity.magnitude + Info.breakVelocity))
				{
					DisableBeam();
					return;
				}
			}
			
			// Counteract gravity
			Info.target.CounterAccelerationDueToGravity();
			Vector3 parentHeightTarget = Info.parent.transform.position;
			// While the parent moves, the sideways part of the gap (along the horizontal
			// perpendicular to its velocity) is removed from the aim point, so the target is
			// pulled only along the direction of travel and vertically.
			if (0.5f * parentVelocity.sqrMagnitude >= Physics.sleepThreshold) {
				parentHeightTarget = Info.parent.transform.position - Vector3.Project(Info.parent.transform.position - Info.target.transform.position, new Vector3(-parentVelocity.z, 0f, parentVelocity.x));
			}
			// Marks the aim point in the editor view for half a second.
			Debug.DrawLine(parentHeightTarget, parentHeightTarget + new Vector3(0, 0.5f, 0), Color.red, 0.5f);
			
			Vector3 delta = (parentHeightTarget) - Info.target.transform.position;
			
			// Pull toward the parent: first step is to project where the parent would be in one frame.
			Vector3 predictedParentPos = delta + Info.parent.velocity * Time.fixedDeltaTime;
			// Then figure out how far it would travel in one frame at our max allowed speed.
			float maximumPosition = Info.parent.velocity.magnitude * Info.maximumSpeed;
			// Clamp the position change delta to our maximum.
			Vector3 clampedPosition = Vector3.ClampMagnitude(predictedParentPos / Time.fixedDeltaTime, maximumPosition);
			// Add minimum tension and tension per unit to final calculation
			float minimumVelocity = Info.minimumTension + (delta.magnitude * Info.tensionPerUnitDistance);

			// Add our force in that direction.
			Info.target.ApplyAdjustedForceTowardsRawVelocity(minimumVelocity, clampedPosition);
		}
	}
	
	private void DisableBeam()
	{
		// Turns off both the line and the component, which stops FixedUpdate pulling; the
		// GameObject stays.
		beam.enabled = false;
		this.enabled = false;
	}
}
