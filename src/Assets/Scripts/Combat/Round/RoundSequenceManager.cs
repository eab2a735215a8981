/*
 * Runs a combat round as a series of participant turns. Registered participants are kept sorted by
 * their phase's OrderInTurn, and one phase group at a time is queued. Each queued participant gets
 * its own round lens and starts only after the interstitial lenses have finished. When a
 * participant's lens settles, HandleNext starts the next queued turn or pulls the next phase
 * group. When nothing remains, the manager finishes its own round lens. Interstitial participants
 * skip the phase list and go straight onto the queue, and all work stops once Destroying reports
 * true.
 */
using System.Collections.Generic;
using UnityEngine;
using DALRARA.SwitchBlade.Util.Promise;
using System;

public class RoundSequenceManager : IGameRoundParticipant, IRoundSequenceController
{
    /// <summary>
    /// Sorted ascending by Phase.OrderInTurn, with equal orders kept in registration order; an
    /// entry drops out when its Finished promise settles.
    /// </summary>
    private readonly List<ParticipantInfo> AllMembers = new List<ParticipantInfo>();
    private CombatState State;

    private RoundInfo CurrentInfo;

    private class ParticipantInfo
    {
        public ISequencedGameRoundParticipant Participant;
        public RoundSequencePhase Phase;
        public IPromise Finished;
    }

    private class PendingParticipant
    {

        public PendingParticipant(ISequencedGameRoundParticipant p, RoundLens lens, RoundInfo info)
        {
            Participant = p;
            CurrentLens = lens;
            CurrentInfo = info;
        }

        public ISequencedGameRoundParticipant Participant;
        public RoundLens CurrentLens;
        public RoundInfo CurrentInfo;

        public void TryBeginSequence()
        {
            // A participant whose lens has already finished is not started.
            if (CurrentLens != null && !CurrentLens.IsFinished)
            {
                Participant.BeginRoundSequence(CurrentLens, CurrentInfo);
            }
        }
    }

    /// <summary>
    /// Turns waiting to run, each paired with the participant's finished promise. That promise
    /// decides at start time whether the turn actually begins or only finishes its lens.
    /// </summary>
    private readonly Queue<KeyValuePair<IPromise, PendingParticipant>> PendingTurns = new Queue<KeyValuePair<IPromise, PendingParticipant>>();
    /// <summary>
    /// Lens of the turn now running; while it is unfinished, no other turn starts.
    /// </summary>
    private RoundLens CurrentSequenceParticipantLens;
    /// <summary>
    /// OrderInTurn of the phase group last pulled from AllMembers; null means no group has been
    /// pulled since the last resequence.
    /// </summary>
    private int? CurrentSequenceParticipantPhase;

    private RoundLens CurrentRoundLens;
    private IDestroying Destroying;

    public bool LogSequences;

    public RoundSequenceManager(CombatState state, IDestroying destroying)
    {
        Destroying = destroying;
        // Only assets named exactly Human or AI are kept, and any other phase asset in the folder
        // is ignored. If either asset is absent, its property stays null.
        var sequences = Resources.LoadAll<RoundSequencePhase>("Data/RoundSequencePhases");
        foreach (var p in sequences)
        {
            if (p.name == "Human")
            {
                HumanPhase = p;
            }
            else if (p.name == "AI")
            {
                AiPhase = p;
            }
        }
        State = state;
        // Registering with the combat state returns the lens for the current round, and BeginRound
        // starts sequencing right away.
        BeginRound(state.RegisterRoundParticipant(this), state.RoundInfo);
    }

    public RoundSequencePhase HumanPhase { get; private set; }

    public RoundSequencePhase AiPhase { get; private set; }

    public void BeginRound(RoundLens handle, RoundInfo info)
    {
        CurrentInfo = info;
        CurrentRoundLens = handle;
        UpdateSequence (true);
    }

    private void UpdateSequence(bool forceResequence = true)
    {
        if (Destroying.Destroying)
        {
            return;
        }
        if (CurrentRoundLens != null && !CurrentRoundLens.IsFinished)
        {
            // A forced resequence drops queued turns and forgets the current phase, so the scan
            // restarts from the lowest OrderInTurn.
            if (forceResequence)
            {
                CurrentSequenceParticipantPhase = null;
                CurrentSequenceParticipantLens = null;
                PendingTurns.Clear();
            }
            if (!HandleNext(forceResequence))
            {
                if (CurrentRoundLens != null)
                {
                    if (LogSequences)
                    {
                        Debug.Log ("Finishing current round sequence (no participants)");
                    }
                    CurrentRoundLens.Finish ();
                }
            }
        }
    }

    /// <summary>
    /// Hooked through Always on each participant lens; it passes advancePhase true, so a settled
    /// turn is followed by the next queued turn or the next phase group.
    /// </summary>
    private void HandleNext()
    {
        if (Destroying.Destroying)
        {
            return;
        }
        if (LogSequences)
        {
            Debug.Log ("Finished participant sequence");
        }
        if (!HandleNext(true))
        {
            if (CurrentRoundLens != null)
            {
                if (LogSequences)
                {
                    Debug.Log ("Finishing current round sequence (participants finished)");
                }
                CurrentRoundLens.Finish ();
            }
        }
    }

    private bool HandleNext(bool advancePhase)
    {
        if (Destroying.Destroying)
        {
            return false;
        }
        // A running turn blocks any other from starting, and the caller is told work is still in
        // progress.
        if (CurrentSequenceParticipantLens != null && !CurrentSequenceParticipantLens.IsFinished)
        {
            return true;
        }
        if (CurrentSequenceParticipantLens == null || CurrentSequenceParticipantLens.IsFinished)
        {
            // With advancePhase false and a phase already chosen, AllMembers is not consulted, so
            // only turns already queued, such as interstitial ones, can start.
            if (advancePhase || CurrentSequenceParticipantPhase == null)
            {
                if (PendingTurns.Count == 0)
                {
                    int? groupPhase = null;
                    // Finds the first member whose OrderInTurn is above the current phase, then
                    // queues it and each following member with the same order. Example: with
                    // orders 0,0,1,1,2 and current phase 0, the two zeros are skipped, the phase
                    // becomes 1, both ones are queued, and the scan stops at 2.
                    for (var i = 0; i < AllMembers.Count && (groupPhase == null || AllMembers[i].Phase.OrderInTurn == groupPhase.Value); i++)
                    {
                        var member = AllMembers[i];
                        if (groupPhase == null)
                        {
                            if (
                                CurrentSequenceParticipantPhase == null || 
                                member.Phase.OrderInTurn > CurrentSequenceParticipantPhase.Value)
                            {
                                groupPhase = CurrentSequenceParticipantPhase = member.Phase.OrderInTurn;
                                if (LogSequences)
                                {
                                    Debug.Log("Entering phase '" + member.Phase + "'");
                                }
                            }
                        }
                        if (groupPhase != null)
                        {
                            EnqueueParticipant(member.Participant, member.Finished);
                        }
                    }
                }
            }
            if (PendingTurns.Count > 0)
            {
                var cur = PendingTurns.Dequeue();
                // Each turn waits for all interstitial lenses to finish before it begins.
                var waitPromise = State.RequestPromiseForAllInterstitialLensesFinished();
                if (waitPromise.IsPending())
                {
                    if (LogSequences)
                    {
                        Debug.Log("Waiting to begin participation of '" + cur.Value.Participant + "'");
                    }
                }
                else if (LogSequences)
                {
                    Debug.Log("Beginning sequence for participant '" + cur.Value.Participant + "'");
                }
                CurrentSequenceParticipantLens = cur.Value.CurrentLens;
                // HandleNext is hooked before the wait, so finishing this lens for any reason
                // moves the sequence on.
                CurrentSequenceParticipantLens.Always(HandleNext);
                waitPromise.Always(() =>
                {
                    // A participant that finished while waiting is not started; its lens is
                    // finished instead, which fires HandleNext and skips the turn.
                    if (cur.Key.IsPending())
                    {
                        cur.Value.TryBeginSequence();
                    }
                    else
                    {
                        cur.Value.CurrentLens.Finish();
                    }
                });
                return true;
            }
        }
        return false;
    }

    private void EnqueueParticipant(ISequencedGameRoundParticipant participant, IPromise promise)
    {
        if (Destroying.Destroying)
        {
            return;
        }
        // The round lens is requested when the turn is queued, not when it starts.
        var pending = new PendingParticipant(participant, State.RequestLensForCurrentRound(), CurrentInfo);
        PendingTurns.Enqueue(new KeyValuePair<IPromise, PendingParticipant>(promise, pending));
    }

    private void FinishInfo(ParticipantInfo info)
    {
        AllMembers.Remove(info);
    }

    /// <summary>
    /// Interstitial participants bypass phase ordering and go behind any turns already pending.
    /// UpdateSequence(false) then starts one right away if nothing else is running.
    /// </summary>
    public void RegisterInterstitialGameRoundParticipant(ISequencedGameRoundParticipant p, IPromise finished)
    {
        if (Destroying.Destroying)
        {
            return;
        }
        EnqueueParticipant(p, finished);
        UpdateSequence(false);
    }

    public void RegisterSequencedGameRoundParticipant(ISequencedGameRoundParticipant p, RoundSequencePhase phase, IPromise finished)
    {
        if (Destroying.Destroying)
        {
            return;
        }
        if (phase == null)
        {
            throw new ArgumentException("RoundSequencePhase cannot be null");
        }
        var info = new ParticipantInfo
        {
            Participant = p,
            Phase = phase,
            Finished = finished,
        };
        var notAdded = true;
        // Inserts before the first member with a higher OrderInTurn, so a new member goes after
        // existing ones of equal order. Example: with orders 0,1,1,3, a new 1 lands at index 3.
        for (int i = 0, n = AllMembers.Count; i < n; i++)
        {
            if (AllMembers[i].Phase.OrderInTurn > phase.OrderInTurn)
            {
                AllMembers.Insert(i, info);
                notAdded = false;
                break;
            }
        }
        if (notAdded)
        {
            AllMembers.Add(info);
        }
        // When the participant finishes, it leaves AllMembers, so later phase scans skip it.
        finished.Always(() => FinishInfo(info));
        if (LogSequences)
        {
            Debug.Log("Registered round sequence participant '" + p + "' in phase " + phase.OrderInTurn);
        }
        // UpdateSequence(false) keeps the current queue, so registering mid-round does not restart
        // the running phase.
        UpdateSequence(false);
    }
}
