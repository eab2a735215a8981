/*
 * Launches tractor beams from this body onto rigs that enter its trigger, passing its public
 * tuning fields to the injected factory. Start injects the factory, the body and the optional
 * shooter, which triggers rely on. The shooter's own target is skipped unless ignoreShooter is
 * false. With fixedRotation, the object faces its horizontal velocity every frame.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;

public class TractorManager : MonoBehaviour
{

	[SwitchBladeInject]
	private ISwitchBladeObjectFactory<TractorBeam.TractorBeamInfo, TractorBeam> Factory;

	[SwitchBladeInjectOptional]
	private IShotOriginProvider Shooter;
	
	[SwitchBladeInject]
	private Rigidbody Body;

	public float beamWidth = 0.06f;
	public float tensionPerUnitDistance = 4f;
	public float minimumTension = 4f;
	public float maximumNormalizedSpeed = 1.2f;
	public bool ignoreShooter = true;
	public float dragDuration = 1.5f;
	public bool fixedRotation = false;
	public Vector3 fixedUp = new Vector3();
	public float breakVelocity = 4;
	public Material lineMaterial;

	// Use this for initialization
	void Start()
	{
		this.InjectFields();
	}

	// Update is called once per frame
	void Update()
	{
		if (fixedRotation)
		{
			// The Rigidbody is resolved again every frame instead of using the injected Body
			// field.
			Vector3 velocity = this.InjectResolveType<Rigidbody>(false).velocity;
			// Up stays the same and forward points the way were going; at rest or going straight up or down it stays.
			if (velocity.x != 0 || velocity.z != 0)
			{
				transform.forward = new Vector3(velocity.x, 0, velocity.z);
			}
		}
	}

	void OnTriggerEnter(Collider col)
	{
		IShotTarget target = col.InjectResolveType<IShotTarget>(true);
		if (target != null)
		{
			// Targets other than the shooter always get a beam; with no Shooter, every target goes
			// this way.
			if (Shooter == null || !ReferenceEquals(target, Shooter.Origin))
			{
				PhysicsRig psr = col.InjectResolveType<PhysicsRig>(true);
				if (psr != null)
				{
					// Each trigger entry creates a new beam, so repeated entries by one rig
					// produce several beams at once.
					Factory.Create(new TractorBeam.TractorBeamInfo(Body, psr.KinematicsModule, beamWidth, tensionPerUnitDistance, minimumTension, maximumNormalizedSpeed, dragDuration, lineMaterial, breakVelocity));
				}
			}
			else if (!ignoreShooter)
			{
				// The shooter's own target gets a beam only when ignoreShooter is false.
				if (Shooter != null && ReferenceEquals(target, Shooter.Origin))
				{
					PhysicsRig psr = col.InjectResolveType<PhysicsRig>(true);
					if (psr != null)
					{
						Factory.Create(new TractorBeam.TractorBeamInfo(Body, psr.KinematicsModule, beamWidth, tensionPerUnitDistance, minimumTension, maximumNormalizedSpeed, dragDuration, lineMaterial, breakVelocity));
					}
				}
			}
		}
	}
}
