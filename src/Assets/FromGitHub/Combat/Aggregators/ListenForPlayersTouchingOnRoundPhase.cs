/*
 * Registers with the round sequence controller for one phase. At each round sequence start, it
 * sends every valid PhysicsRig contact to all injected responders. The FinishedOrDead promise
 * given at registration is resolved on gameplay destruction. With MatchingRoundOnly, dispatch
 * happens only when the round's friendliness equals that seen at initialization.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;

public class ListenForPlayersTouchingOnRoundPhase : SwitchBladeInitializableBehaviour, ISequencedGameRoundParticipant
{
	public RoundSequencePhase Phase;
	[SwitchBladeInject] CombatState CombatState;
	bool ActivatedOnFriendlyRound;
	public bool MatchingRoundOnly;
	[SwitchBladeInject] IRoundSequenceController Controller;
	[SwitchBladeInject] List<IActionResponder> Responders;
	[SwitchBladeInject] IValidContactList<PhysicsRig> ContactList;
	Deferred FinishedOrDead = new Deferred();
	private List<PhysicsRig> ContactCache = new List<PhysicsRig>();

	protected override void Initialized ()
	{
		this.InjectFields();
		// Snapshot of the round type at initialization, compared later when MatchingRoundOnly is
		// set.
		ActivatedOnFriendlyRound = CombatState.RoundInfo.IsFriendlyRound;
		Controller.RegisterSequencedGameRoundParticipant(this, Phase, FinishedOrDead);
	}

	void OnGameplayDestroy()
	{
		if (FinishedOrDead.IsPending())
		{
			FinishedOrDead.Resolve();
		}
	}

	public void BeginRoundSequence (RoundLens lens, RoundInfo info)
	{
		if (!MatchingRoundOnly || info.IsFriendlyRound == ActivatedOnFriendlyRound)
		{
			ContactList.ListValidContacts(ContactCache);
			// Responders are the outer loop and a new wrapper is made per pair: 2 responders and 3
			// contacts give 6 dispatches.
			foreach(var r in Responders)
			{
				foreach(var c in ContactCache)
				{
					var data = new ZenjectSwitchBladeComponentWrapper(c);
					r.DispatchEvent(data);
				}
			}
		}
		// Finish is called whether or not anything was dispatched, so the sequence is never held
		// by a skipped round.
		lens.Finish();
	}
}
