/*
 * Counts down qualifying round sequences and notifies every injected responder once the count
 * reaches zero. Initialization registers with the sequence controller, loads the counter from
 * InitialRoundCounters and checks it immediately. Each BeginRoundSequence decrements when the
 * round qualifies, then checks again. Reaching zero resolves FinishedOrDead, which is the promise
 * given at registration.
 */
using UnityEngine;
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;

public class ListenForRoundsElapsed : SwitchBladeInitializableBehaviour, ISequencedGameRoundParticipant
{
	public int InitialRoundCounters = 3;
	int RemainingRoundCounters;
	[SwitchBladeInject] IRoundSequenceController SequenceController;
	public RoundSequencePhase Phase;
	
	[SwitchBladeInject] CombatState CombatState;
	bool ActivatedOnFriendlyTurn;
	public bool OnlyListenForMatchingParticipant;
	[SwitchBladeInject] List<IActionResponder> Responders;
	Deferred FinishedOrDead = new Deferred();
	
	protected override void Initialized ()
	{
		this.InjectFields();
		SequenceController.RegisterSequencedGameRoundParticipant(this, Phase, FinishedOrDead);
		// An InitialRoundCounters of 0 or less makes the following check complete and dispatch
		// during initialization.
		RemainingRoundCounters = InitialRoundCounters;
		CheckComplete();
		ActivatedOnFriendlyTurn = CombatState.RoundInfo.IsFriendlyRound;
	}
	
	public void BeginRoundSequence (RoundLens lens, RoundInfo info)
	{
		// Example: InitialRoundCounters 3 with matching-only off counts 3, 2, 1, 0 and completes
		// on the third sequence. With it on, only rounds matching the captured friendliness
		// decrement.
		if (OnlyListenForMatchingParticipant && info.IsFriendlyRound == ActivatedOnFriendlyTurn)
		{
			RemainingRoundCounters--;
		}
		else if (!OnlyListenForMatchingParticipant)
		{
			RemainingRoundCounters--;
		}
		CheckComplete();
		lens.Finish();
	}
	
	void OnGameplayDestroy ()
	{
		if (FinishedOrDead.IsPending())
		{
			FinishedOrDead.Resolve();
		}
	}
	
	void CheckComplete ()
	{
		// The IsPending check makes completion fire once; later rounds may push the counter
		// negative without dispatching again.
		if (RemainingRoundCounters <= 0 && FinishedOrDead.IsPending())
		{
			FinishedOrDead.Resolve();
			var data = new ZenjectSwitchBladeComponentWrapper(this);
			foreach (IActionResponder r in Responders)
			{
				r.DispatchEvent(data);
			}
		}
	}
}
