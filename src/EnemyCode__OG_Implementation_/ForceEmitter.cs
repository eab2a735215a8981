using DALRARA.SwitchBlade;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component that affects the rigidbodies of valid contacts in some respect.
/// Requires that the host is a valid combatant to be instantiated, as sport implies the involvement of players.
/// </summary>
public class ForceEmitter : SwitchBladeInitializableBehaviour,IGameRoundParticipant {

	public ForceEmissionType emissionType;

	public ForceEmitMode emitMode;

	public float effectiveRadius;

	public bool invertDistanceScaling = false;

	public bool ignoreTargetsBehind = false;

	public bool nullifyGravity = false;

	public float verticalEffectiveRadiusScale = 1f;

	public float forceMagnitude = 25.0f;

	public Vector3 forceDirection = new Vector3(0,0,1);

	public float maximumApplicableQuantity = 25f;

	[Range(0f,3f)]
	public float fadeExponent = 0.5f;

	[SwitchBladeInject] IValidContactList<PhysicsRig> ValidContacts;
	[SwitchBladeInject] CombatState State;
	List<PhysicsRig> ValidContactsCache = new List<PhysicsRig>();

	float ImpulseSpentThisTurn = 0f;

	protected override void Initialized() {
		this.InjectFields();
		// If registration returns a handle, it is finished at once so this emitter does not hold
		// up the current round.
		var roundHandle = State.RegisterRoundParticipant(this);
		if(roundHandle != null)
			roundHandle.Finish();
	}
	/// <summary>
	/// The impulse budget is reset at every round start.
	/// </summary>
	public void BeginRound(RoundLens handle,RoundInfo info) {
		ImpulseSpentThisTurn = 0f;
		handle.Finish();
	}
	void FixedUpdate() {
		ValidContacts.ListValidContacts(ValidContactsCache);
		foreach(var contact in ValidContactsCache) {
			//We may want to transplant this into spell logic rather than being tied to this object.
			//Applying inverse square law with distance falloff. 
			//The radius of the object is some arbitrary constant, which can be set on the component to emulate closer interaction. Most of the explosion behaviour should occur within a radius of one.
			//The force depends on the direction of the contact from this exploder. The amount it is effected is linearly proportionate with precision.
			if(contact != null) {
				// Distance is measured in local space, so the transform's scale shapes the radius.
				// With verticalEffectiveRadiusScale 2, a target 1 unit above counts as 2 away.
				Vector3 localpoint = transform.worldToLocalMatrix.MultiplyPoint3x4(contact.transform.position);
				localpoint.y *= verticalEffectiveRadiusScale;
				float distance = localpoint.magnitude;

				if(distance < effectiveRadius ) {
					//if target is within range, we check to see if the target is behind the host. If this is the case, and we ignore targets behind, skip all of this.
					//Otherwise, we calculate the normalized point of force for the target, scaling it corresponding to proximity to the target. We then apply the force via physics module.
					//We also target a section where we apply gravity neutralization if the contact is within range. 
					//Force propagation
					if(nullifyGravity) {
						// Gravity is countered for every contact in range, including ones skipped
						// by ignoreTargetsBehind.
						contact.KinematicsModule.CounterAccelerationDueToGravity();
					}
					Vector3 TrajectoryForDirection = Vector3.zero;
					Vector3 LocalTargetPosition = transform.InverseTransformPoint(contact.transform.position);
					// When a target behind (local z <= 0) is ignored, the direction stays zero, so
					// TryApplyForce sees zero impulse and applies nothing.
					if(!ignoreTargetsBehind || LocalTargetPosition.z > 0) {
						switch(emitMode) {
							case ForceEmitMode.AbsoluteDirection:
							TrajectoryForDirection = forceDirection.normalized;
							break;
							case ForceEmitMode.RelativeToDirection:
							TrajectoryForDirection = transform.localToWorldMatrix.MultiplyVector(forceDirection).normalized;
							break;
							case ForceEmitMode.RelativeToOrigin:
							Vector3 adjustedDir = (contact.transform.position - transform.position);
							adjustedDir.y *= verticalEffectiveRadiusScale;
							adjustedDir.Normalize();
							// The emitter-to-target direction is rotated by the rotation taking
							// forward onto forceDirection. The default (0,0,1) pushes straight
							// outward.
							Vector3 RelativeForceDirection = Quaternion.LookRotation(forceDirection) * adjustedDir;
							TrajectoryForDirection = RelativeForceDirection;
							break;
						}
					}


					// With effectiveRadius 4 and distance 1 this gives 0.75, and fadeExponent 0.5
					// turns that into about 0.87. When inverted, 0.25 becomes 0.5.
					float baseForceScale = Mathf.InverseLerp(effectiveRadius,0,distance);
					if(invertDistanceScaling)
						baseForceScale = 1 - baseForceScale;

					float forceScale = Mathf.Pow(baseForceScale,fadeExponent);

					TryApplyForce(contact,TrajectoryForDirection * forceMagnitude * forceScale);

				}
			}
		}
	}
	void TryApplyForce(PhysicsRig rig,Vector3 force) {
		// maximumApplicableQuantity caps impulse per round. With 0.1 left and a 0.4 step impulse,
		// the force is clamped to a quarter.
		float remainingSpendable = Mathf.Max(0,maximumApplicableQuantity - ImpulseSpentThisTurn);
		float impulseThisStep = force.magnitude * Time.fixedDeltaTime;
		if(impulseThisStep > 0f) {
			Vector3 reclampedMagnitude = Vector3.ClampMagnitude(force,Mathf.Lerp(0,force.magnitude,Mathf.Clamp01(remainingSpendable / impulseThisStep)));
			// The full step impulse is counted even when clamped, capped at the maximum.
			ImpulseSpentThisTurn = Mathf.Min(maximumApplicableQuantity,ImpulseSpentThisTurn + impulseThisStep);
			if(emissionType == ForceEmissionType.Acceleration) {
				rig.KinematicsModule.ApplyAdjustedAcceleration(reclampedMagnitude);
			}
			else { 
				rig.KinematicsModule.ApplyAdjustedForce(reclampedMagnitude);
			}
		}
	}


}
