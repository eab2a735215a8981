/*
 * Registers with the round sequence controller for one phase and notifies every injected
 * responder, wrapping itself, when that phase begins. With MatchingRoundOnly, notification is
 * limited to rounds whose friendliness matches the value captured at initialization. The
 * FinishedOrDead promise handed over at registration resolves on gameplay destruction.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;

public class ListenForRoundSequencePhase : SwitchBladeInitializableBehaviour, ISequencedGameRoundParticipant
{
	public RoundSequencePhase Phase;
	[SwitchBladeInject] CombatState CombatState;
	bool ActivatedOnFriendlyRound;
	public bool MatchingRoundOnly;
	[SwitchBladeInject] IRoundSequenceController Controller;
	[SwitchBladeInject] List<IActionResponder> Responders;
	Deferred FinishedOrDead = new Deferred();

	protected override void Initialized ()
	{
		this.InjectFields();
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
		// Both branches dispatch the same wrapper; taken together they equal "not
		// MatchingRoundOnly, or the round types match". Example: MatchingRoundOnly true, activated
		// on a friendly round, now a non-friendly round: no dispatch.
		if (MatchingRoundOnly && info.IsFriendlyRound == ActivatedOnFriendlyRound)
		{
			var data = new ZenjectSwitchBladeComponentWrapper(this);
			foreach (IActionResponder r in Responders)
			{
				r.DispatchEvent(data);
			}
		}
		else if (!MatchingRoundOnly)
		{
			var data = new ZenjectSwitchBladeComponentWrapper(this);
			foreach (IActionResponder r in Responders)
			{
				r.DispatchEvent(data);
			}
		}
		// Reached on every path, so the lens is finished even when no responder is notified.
		lens.Finish();
	}
}
