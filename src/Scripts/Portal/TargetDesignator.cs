/*
 * Picks up to maxNumberOfTargets PhysicsRigs from a pool of potential targets and announces each
 * one to listeners through two events, one giving the rig and one its Collider. Both events carry
 * a promise that resolves when that target stops being current. The pool is filled either from a
 * PhysicsRigContactSensor's enter events, with removal when the contact promise settles, or, with
 * UseOverlapSphere, by rescanning a sphere every FixedUpdate. ReevaluateTargets rebuilds
 * CurrentTargets in pool order, queues the new-contact and finished events, runs the queue, and
 * raises OnTargetsChanged when anything was queued.
 */
using UnityEngine;
using System.Collections;
using DALRARA.SwitchBlade;
using System.Collections.Generic;
using System;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;

public class TargetDesignator : SwitchBladeInitializableBehaviour, IValidContactList<PhysicsRig>, IValidContactList<Collider>
{
	/// <summary>
	/// One pool entry per detected rig. LastValid and WasCurrentTarget are scratch flags rewritten
	/// on every reevaluation; Finished is the promise handed to listeners while the entry is
	/// current.
	/// </summary>
	private class PotentialTarget
	{
		public PhysicsRig Rig;
		public Collider Collider;
		public IShotTarget ShotTarget;
		public Deferred Finished;
		public bool LastValid;
		public bool WasCurrentTarget;
		/// <summary>
		/// In overlap mode every entry is cleared and re-marked on each scan; entries not found
		/// again are dropped.
		/// </summary>
		public bool FoundInOverlap = true;
		public PotentialTarget(PhysicsRig rig)
		{
			Rig = rig;
			Collider = rig.InjectResolveType<Collider>(false);
			ShotTarget = rig.InjectResolveType<IShotTarget>(false);
		}
	}

	/// <summary>
	/// Queue Item Interface
	/// </summary>
	private interface IQueueItem { void Execute(); }

	/// <summary>
	/// Physics Rig Queue Item
	/// </summary>
	private struct PhysicsRigQueueItem : IQueueItem
	{
		public TargetDesignator Parent;
		public PhysicsRig Rig;
		public IPromise Promise;
		/// <summary>
		/// Queued items are run only after both lists are rebuilt, so listeners never see the lists
		/// half-updated.
		/// </summary>
		public void Execute()
		{
			// Skips the call if there is no listener, if the rig has been destroyed, or if the
			// promise has already settled before the queue runs.
			if (Parent.NewPhysicsRigContact != null && Rig && Promise.IsPending())
			{
				Parent.NewPhysicsRigContact(Rig, Promise);
			}
		}
	}

	/// <summary>
	/// Collider Queue Item
	/// </summary>
	private struct ColliderQueueItem : IQueueItem
	{
		public TargetDesignator Parent;
		public Collider Collider;
		public IPromise Promise;
		public void Execute()
		{
			if (Parent.NewColliderContact != null && Collider && Promise.IsPending())
			{
				Parent.NewColliderContact(Collider, Promise);
			}
		}
	}

	/// <summary>
	/// Finished Queue Item
	/// </summary>
	private struct FinishedQueueItem : IQueueItem
	{
		public Deferred Deferred;
		public void Execute()
		{
			if (Deferred.IsPending())
			{
				Deferred.Resolve();
			}
		}
	}

	public event Action OnTargetsChanged;
	private event Action<Collider, IPromise> NewColliderContact;
	private event Action<PhysicsRig, IPromise> NewPhysicsRigContact;

	/// <summary>
	/// Explicit interface events route each contact type to its own private event, so one class can
	/// serve both contact lists.
	/// </summary>
	event Action<Collider, IPromise> IValidContactList<Collider>.OnNewContact
	{
		add { NewColliderContact += value; }
		remove { NewColliderContact -= value; }
	}

	event Action<PhysicsRig, IPromise> IValidContactList<PhysicsRig>.OnNewContact
	{
		add { NewPhysicsRigContact += value; }
		remove { NewPhysicsRigContact -= value; }
	}

	[SerializeField]
	private bool UseOverlapSphere;
	public float SphereRadius;
	[SerializeField]
	private bool IgnoreShooter;
	[SerializeField]
	private bool IgnoreAttachment;
	private PhysicsRigContactSensor ContactListener;
	public int maxNumberOfTargets = 1;

	[SwitchBladeInjectOptional]
	private IShotOriginProvider OriginProvider;

	[SwitchBladeInjectOptional]
	private AttachToCharacter Attachment;

	private List<PotentialTarget> PotentialTargets = new List<PotentialTarget>();
	private List<PotentialTarget> CurrentTargets = new List<PotentialTarget>();

	private Queue<IQueueItem> EventQueue = new Queue<IQueueItem>();

	protected override void Initialized()
	{
		this.InjectFields();

		if (!UseOverlapSphere)
		{
			// The sensor is resolved only in sensor mode; overlap mode never touches
			// ContactListener.
			ContactListener = this.InjectResolveType<PhysicsRigContactSensor>(false);
		}

		// If the component is already active when initialized, it subscribes now.
		if (isActiveAndEnabled)
		{
			InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		if (!UseOverlapSphere)
		{
			ContactListener.OnPlayerEnteredZone += ContactListener_OnPlayerEnteredZone;
		}
	}

	void OnDisable()
	{
		if (!UseOverlapSphere)
		{
			ContactListener.OnPlayerEnteredZone -= ContactListener_OnPlayerEnteredZone;
		}

		// Disabling empties the pool, resolves every current target's promise, and notifies only
		// if something was current.
		PotentialTargets.Clear();
		bool changed = CurrentTargets.Count > 0;
		for (int i = CurrentTargets.Count - 1; i >= 0; --i)
		{
			MakeUncurrent(CurrentTargets[i]);
		}
		CurrentTargets.Clear();
		if (changed)
		{
			NotifyChange();
		}
	}

	private void ContactListener_OnPlayerEnteredZone(PhysicsZoneHandlerEventInfo<PhysicsRig> info)
	{
		// A new entry is created per enter event. When the sensor's contact promise settles, by
		// resolve or reject, that same entry is removed and targets are reevaluated.
		PotentialTarget t = new PotentialTarget(info.Object);
		PotentialTargets.Add(t);
		ReevaluateTargets(true);
		info.ContactPromise.Always(()=>
			{
				PotentialTargets.Remove(t);
				ReevaluateTargets(true);
			}
		);
	}

	void FixedUpdate()
	{
		bool updatePool = false;
		if (UseOverlapSphere)
		{
			Collider[] results = Physics.OverlapSphere(transform.position, SphereRadius);
			// First pass: mark every entry unfound, and drop entries whose rig has been destroyed.
			for (int i = PotentialTargets.Count - 1; i >= 0; --i)
			{
				PotentialTargets[i].FoundInOverlap = false;
				if (!PotentialTargets[i].Rig)
				{
					updatePool = true;
					PotentialTargets.RemoveAt(i);
				}
			}

			foreach (Collider c in results)
			{
				// Known rigs are matched by reference. New rigs are appended at the end, so older
				// entries keep priority when current targets are chosen.
				PhysicsRig rig = c.InjectResolveType<PhysicsRig>(true);
				if (rig != null)
				{
					bool needNew = true;
					for (int i = PotentialTargets.Count - 1; i >= 0; --i)
					{
						if (PotentialTargets[i].Rig == rig)
						{
							PotentialTargets[i].FoundInOverlap = true;
							needNew = false;
							break;
						}
					}

					if (needNew)
					{
						PotentialTarget t = new PotentialTarget(rig);
						t.FoundInOverlap = true;
						PotentialTargets.Add(t);
						updatePool = true;
					}
				}
			}

			// Entries not seen in this scan have left the sphere.
			for (int i = PotentialTargets.Count - 1; i >= 0; --i)
			{
				if (!PotentialTargets[i].FoundInOverlap)
				{
					PotentialTargets.RemoveAt(i);
					updatePool = true;
				}
			}
		}

		// Validity is rechecked every physics step, but CurrentTargets is culled against the pool
		// only when the pool changed.
		ReevaluateTargets(updatePool);
	}

	private void ReevaluateTargets(bool cullPotentialTargets = true)
	{
		// First cull any CurrentTargets that no longer exist when asked.
		if (cullPotentialTargets)
		{
			for (int i = CurrentTargets.Count - 1; i >= 0; --i)
			{
				if (!PotentialTargets.Contains(CurrentTargets[i]))
				{
					EventQueue.Enqueue(new FinishedQueueItem() {Deferred = CurrentTargets[i].Finished});
					CurrentTargets.RemoveAt(i); // Cull it.
				}
			}
		}

		// Next, cull any CurrentTargets that have exceeded our current max number of targets
		for (int i = CurrentTargets.Count - 1; i >= maxNumberOfTargets; --i)
		{
			EventQueue.Enqueue(new FinishedQueueItem() {Deferred = CurrentTargets[i].Finished});
			CurrentTargets.RemoveAt(i);
		}

		// Evaluate the validity of all PotentialTargets.
		for (int i = PotentialTargets.Count - 1; i >= 0; --i)
		{
			// Targets are checked each pass because the shooter or attachment can change while a
			// rig stays in range.
			PotentialTargets[i].LastValid = IsValidTarget(PotentialTargets[i]);
			PotentialTargets[i].WasCurrentTarget = false;
		}

		// Then confirm all CurrentTargets are still valid
		for (int i = CurrentTargets.Count - 1; i >= 0; --i)
		{
			if (!CurrentTargets[i].LastValid)
			{
				EventQueue.Enqueue(new FinishedQueueItem() {Deferred = CurrentTargets[i].Finished});
				CurrentTargets.RemoveAt(i); // Cull it.
			}
			else
			{
				// Valid target; don't have to try adding it again.
				CurrentTargets[i].WasCurrentTarget = true;
			}
		}

		// Clear list
		CurrentTargets.Clear();

		// Up to our maximum current targets, search through the PotentialTargets pool for valid targets,
		// accounting for the targets that weren't culled.
		for (int i = 0, count = PotentialTargets.Count; i < count && CurrentTargets.Count < maxNumberOfTargets; ++i)
		{
			if (!PotentialTargets[i].LastValid)
			{
				continue;
			}

			CurrentTargets.Add(PotentialTargets[i]);
			// A target that stays current keeps its pending promise, so listeners see no new
			// contact for it.
			if (PotentialTargets[i].Finished == null || !PotentialTargets[i].Finished.IsPending())
			{
				PotentialTargets[i].Finished = new Deferred();
				PotentialTargets[i].Finished.DebugObject = "Potential Target for player '" + PotentialTargets[i].Rig.gameObject.name + "'";
			}

			// Only targets that were not current before are announced, with the rig event queued
			// before the collider event.
			if (!PotentialTargets[i].WasCurrentTarget)
			{
				EventQueue.Enqueue(new PhysicsRigQueueItem()
				{
					Parent = this,
					Promise = PotentialTargets[i].Finished,
					Rig = PotentialTargets[i].Rig
				});

				EventQueue.Enqueue(new ColliderQueueItem()
				{
					Parent = this,
					Promise = PotentialTargets[i].Finished,
					Collider = PotentialTargets[i].Collider
				});
			}
		}

		// Finish the targets that were current but gave way to valid targets earlier in the pool
		for (int i = 0, count = PotentialTargets.Count; i < count; ++i)
		{
			if (PotentialTargets[i].WasCurrentTarget && !CurrentTargets.Contains(PotentialTargets[i]))
			{
				EventQueue.Enqueue(new FinishedQueueItem() {Deferred = PotentialTargets[i].Finished});
			}
		}

		// Execute queued events, then tell of the change they make
		bool changed = EventQueue.Count > 0;
		while (EventQueue.Count > 0)
		{
			IQueueItem iqi = EventQueue.Dequeue();
			iqi.Execute();
		}
		if (changed)
		{
			NotifyChange();
		}
	}
	
	/// <summary>
	/// Creates a new promise only when none is pending, then raises the collider event and the rig
	/// event directly, without using the queue.
	/// </summary>
	private void MakeCurrent(PotentialTarget t)
	{
		if (t.Finished == null || !t.Finished.IsPending())
		{
			t.Finished = new Deferred();

			if (NewColliderContact != null)
			{
				NewColliderContact(t.Collider, t.Finished);
			}

			if (NewPhysicsRigContact != null)
			{
				NewPhysicsRigContact(t.Rig, t.Finished);
			}
		}
	}

	/// <summary>
	/// Make uncurrent.
	/// </summary>
	private void MakeUncurrent(PotentialTarget t)
	{
		// Resolves a pending promise so listeners release the target; called for every current
		// target on disable.
		if (t.Finished != null && t.Finished.IsPending())
		{
			t.Finished.Resolve();
		}
	}

	private bool IsValidTarget(PotentialTarget t)
	{
		// Rejects the shooter by reference identity with the IShotTarget resolved when the entry
		// was made.
		if (IgnoreShooter && OriginProvider != null && OriginProvider.Origin != null)
		{
			IShotTarget target = t.ShotTarget;
			if (target != null && ReferenceEquals(target, OriginProvider.Origin))
			{
				return false;
			}
		}

		if (IgnoreAttachment)
		{
			// Rejects the rig the attachment is currently attached to.
			if (Attachment != null && Attachment.AttachedRig != null)
			{
				if (Attachment.AttachedRig == t.Rig)
				{
					return false;
				}
			}
		}

		return true;
	}

	private void NotifyChange()
	{
		if (OnTargetsChanged != null)
		{
			OnTargetsChanged();
		}
	}

	void OnDrawGizmosSelected()
	{
		if (UseOverlapSphere)
		{
			Gizmos.DrawWireSphere(transform.position, SphereRadius);
		}
	}

	public void ListValidContacts(ICollection<Collider> toPopulate)
	{
		// The collection is cleared first, then filled with current targets in selection order.
		toPopulate.Clear();
		for (int i = 0, count = CurrentTargets.Count; i < count; ++i)
		{
			toPopulate.Add(CurrentTargets[i].Collider);
		}
	}

	public void ListValidContacts(ICollection<PhysicsRig> toPopulate)
	{
		toPopulate.Clear();
		for (int i = 0, count = CurrentTargets.Count; i < count; ++i)
		{
			toPopulate.Add(CurrentTargets[i].Rig);
		}
	}
}
