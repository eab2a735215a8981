/*
 * A physics ball that players can kick once it rests on terrain, counting down kicks and game
 * rounds, and exploding when the count runs out. Staying in contact with TargetableTerrain sets
 * isGrounded, and a collision exit from terrain clears it. Being grounded is what allows kicks and
 * a grounded explosion, and it moves the ball onto the GameplayTriggers layer. The ball registers
 * with CombatState as a round participant, handing over IsDead. Destroying the ball resolves
 * IsDead. An explosion pushes nearby rigidbodies and spawns the effect prefab.
 */
using System;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

public class SoccerBomb : MonoBehaviour, IGameRoundParticipant
{
	public bool randomizeRemainingRounds;
	public bool blastCountDownWithRounds;
	Rigidbody myBody;
	public float shotForce;
	public float upForce;
	bool isGrounded;
	public bool explodeOnGrounded;
	public float blastRadius;
	public float blastForce;
	public GameObject explosionPrefab;
	private KinematicsModule Module;

	[SwitchBladeInject]
	private SimplePrefabFactory simplePrefab;
	[SwitchBladeInject]
	private CombatState State;

	/// <summary>
	/// Handed to CombatState in Start; resolved once when the ball is gameplay-destroyed.
	/// </summary>
	private Deferred IsDead = new Deferred();
	/// <summary>
	/// Counts down on each kick and, when blastCountDownWithRounds is set, on each round. The ball
	/// explodes once it is zero or below.
	/// </summary>
	public int RemainingRounds = 9;

	void Awake()
	{
		// Keeps any module already assigned; otherwise adds one, so Start always has a module to
		// initialize.
		if (Module == null)
		{
			Module = gameObject.AddComponent<KinematicsModule>();
		}
	}

	// Use this for initialization
	void Start()
	{
		this.InjectFields();
		// Registration may return a lens; it is finished at once so it does not hold up the round.
		var lens = State.RegisterRoundParticipant(this, IsDead);
		if (lens != null) lens.Finish();
		if (!Module.IsInitialized)
		{
			Module.Initialize();
		}
		myBody = GetComponent<Rigidbody>();
		if (randomizeRemainingRounds)
		{
			// The integer overload excludes its upper bound, so this gives 1 to 4 rounds.
			RemainingRounds = UnityEngine.Random.Range(1, 5);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (isGrounded)
		{
			gameObject.layer = LayerMask.NameToLayer("GameplayTriggers");
		}

		// Checked every frame, so the kick that brings the count to 0 causes an explosion on the
		// next Update.
		if (RemainingRounds <= 0)
		{
			ExecuteExplosion();
			gameObject.GameplayDestroy();
		}
		else if (isGrounded && explodeOnGrounded)
		{
			ExecuteExplosion();
			gameObject.GameplayDestroy();
		}
	}

	void ExecuteExplosion()
	{
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, blastRadius);
		foreach (Collider hit in hitColliders)
		{
			Rigidbody rb = hit.GetComponent<Rigidbody>();
			if (rb != null)
			{
				rb.AddExplosionForce(blastForce, transform.position, blastRadius);
			}
		}

		simplePrefab.InstantiateGameObject(explosionPrefab, transform.position, Quaternion.identity);
	}

	void OnCollisionEnter(Collision col)
	{
		Rigidbody rb = col.collider.GetComponent<Rigidbody>();
		// Only a grounded ball reacts, and only to a rigidbody on the Player layer. Collisions
		// with the kicker are ignored until OnCollisionExit turns them back on, so the ball does
		// not hit it again at once.
		if (rb != null && rb.gameObject.layer == LayerMask.NameToLayer("Player") && isGrounded)
		{
			Physics.IgnoreCollision(col.collider, GetComponent<Collider>(), true);
			// Push is the kicker's direction times shotForce plus an upward lift; the kicker's own
			// velocity is then zeroed.
			Module.ApplyAdjustedForce(rb.velocity.normalized * shotForce + Vector3.up * upForce);
			rb.velocity = Vector3.zero;
			RemainingRounds--;
		}

		IBarrier barrier = col.collider.InjectResolveType<IBarrier>(true);
		if (barrier != null && barrier.DestroyOnContact)
		{
			gameObject.GameplayDestroy();
		}
	}

	void OnTriggerEnter(Collider col)
	{
		Rigidbody rb = col.GetComponent<Rigidbody>();

		// The trigger path also needs the player to be moving, because a zero velocity would
		// normalize to no direction.
		if (rb != null && rb.gameObject.layer == LayerMask.NameToLayer("Player") && rb.velocity != Vector3.zero && isGrounded)
		{
			Physics.IgnoreCollision(col, GetComponent<Collider>(), true);
			// Applied as an instant velocity change on the Rigidbody directly, rather than through
			// the kinematics module as in the collision path.
			myBody.AddForce(rb.velocity.normalized * shotForce + Vector3.up * upForce, ForceMode.VelocityChange);
			rb.velocity = Vector3.zero;
			RemainingRounds--;
		}

		IBarrier barrier = col.InjectResolveType<IBarrier>(true);
		if (barrier != null && barrier.DestroyOnContact)
		{
			gameObject.GameplayDestroy();
		}
	}

	void OnTriggerStay(Collider col)
	{
		if (col.GetComponent<TargetableTerrain>() != null)
		{
			isGrounded = true;
		}
	}

	void OnCollisionStay(Collision col)
	{
		if (col.collider.GetComponent<TargetableTerrain>() != null)
		{
			isGrounded = true;
		}
	}

	void OnCollisionExit(Collision col)
	{
		// Restores collision with whatever leaves, undoing an IgnoreCollision from a kick.
		Physics.IgnoreCollision(col.collider, GetComponent<Collider>(), false);
		if (col.collider.GetComponent<TargetableTerrain>() != null)
		{
			isGrounded = false;
		}
	}

	/// <summary>
	/// Round Advancement.
	/// </summary>
	public void BeginRound(RoundLens handle, RoundInfo info)
	{
		// Finished first, so the round goes ahead however the ball then acts.
		handle.Finish();

		// Example: with countdown on and 1 round left, this round lowers it to 0; the next Update
		// or round explodes it.
		if (RemainingRounds <= 0)
		{
			ExecuteExplosion();
			gameObject.GameplayDestroy();
		}
		else if (RemainingRounds >= 1)
		{
			if (blastCountDownWithRounds)
			{
				RemainingRounds--;
			}
		}
	}

	/// <summary>
	/// Game Object Destroyed.
	/// </summary>
	void OnGameplayDestroy()
	{
		// Resolves only while pending, so a repeated destroy notice cannot resolve the promise a
		// second time.
		if (IsDead.IsPending())
		{
			IsDead.Resolve();
		}
	}
}
