/*
 * Schedules participants into sequences. Queued turns are kept sorted by phase, and HandleNext
 * starts the front turn together with any run of parallel turns, tracking them through one
 * combined promise. Each time that promise settles, UpdateSequence runs again to start more turns.
 * CurrentSequencePromise is replaced when work begins after an idle period and resolved when
 * nothing is left, and OnBeginNewSequence announces each new one. The public entry points return
 * early once Destroying reports true.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade.Util.Promise;
using System;
using System.Linq;

public class SequenceController : ISequenceController
{
    /// <summary>
    /// Ordered by Phase ascending, with ties in queue order; settled entries are removed once
    /// HandleNext scans past them.
    /// </summary>
    private readonly List<Participant> PendingTurns = new List<Participant>();
    /// <summary>
    /// Combined promise of the turns now running; while it is pending, only parallel turns at or
    /// below CurrentSequencePhase may join.
    /// </summary>
    private IPromise CurrentParticipantPromise;
    private int? CurrentSequencePhase;

    private Deferred CurrentSequenceDeferred;

    private IDestroying Destroying; 

    public SequenceController(IDestroying destroying)
    {
        Destroying = destroying;

        // The resolved placeholder keeps CurrentSequencePromise non-null and reading as idle
        // before any turn is queued.
        CurrentSequenceDeferred = new Deferred();
        CurrentSequenceDeferred.DebugObject = "Initial sequence placeholder";
        CurrentSequenceDeferred.Resolve();
    }

    private struct Participant
    {
        public ISequencedParticipant SequencedParticipant;
        public IPromise Promise;
        public int Phase;
        public bool Parallel;

        public Participant(ISequencedParticipant p, IPromise promise, int phase, bool parallel)
        {
            SequencedParticipant = p;
            Promise = promise;
            Phase = phase;
            Parallel = parallel;
        }

    }

    public event Action<IPromise> OnBeginNewSequence;

    public IPromise CurrentSequencePromise
    {
        get
        {
            return CurrentSequenceDeferred;
        }
    }

    public void QueueParticipant(ISequencedParticipant p, int phase, IPromise finishedParticipating, bool parallel)
    {
        if (Destroying.Destroying)
        {
            return;
        }
        var participant = new Participant(p, finishedParticipating, phase, parallel);
        //enqueue into proper spot
        bool notAdded = true;
        for (int i = 0, n = PendingTurns.Count; i < n; ++i)
        {
            if (PendingTurns[i].Phase > phase)
            {
                PendingTurns.Insert(i, participant);
                notAdded = false;
                break;
            }
        }
        if (notAdded)
        {
            PendingTurns.Add(participant);
        }

        //update sequence
        UpdateSequence();
    }

    public void AppendQueuedParticipant(ISequencedParticipant p, IPromise finishedParticipating)
    {
        if (Destroying.Destroying)
        {
            return;
        }
        // Phase int.MaxValue means turns queued later with any lower phase are inserted ahead of
        // this one.
        var participant = new Participant(p, finishedParticipating, int.MaxValue, false);
        PendingTurns.Add(participant);

        UpdateSequence();
    }

    public void PrependQueuedParticipant(IPromise finishedParticipating)
    {
        if (Destroying.Destroying)
        {
            return;
        }
        // The entry carries no participant, only a promise to wait on. Because it is parallel and
        // has int.MinValue, it can join a running sequence whenever a phase is set, and joining
        // lowers CurrentSequencePhase to int.MinValue.
        var participant = new Participant(null, finishedParticipating, int.MinValue, true);
        PendingTurns.Insert(0, participant);

        UpdateSequence();
    }

    private void UpdateSequence()
    {
        if (Destroying.Destroying)
        {
            return;
        }
        bool hadNext = HandleNext();
        if (hadNext)
        {
            // A new deferred is created only after the previous one settled, so starts within one
            // busy period share a single sequence promise.
            if (CurrentSequenceDeferred == null || !CurrentSequenceDeferred.IsPending())
            {
                CurrentSequenceDeferred = new Deferred();
                CurrentSequenceDeferred.DebugObject = "Sequence deferred";
                if (OnBeginNewSequence != null)
                {
                    OnBeginNewSequence(CurrentSequenceDeferred);
                }
            }
        }
        else
        {
            if (!hadNext)
            {
                if (CurrentSequenceDeferred != null && CurrentSequenceDeferred.IsPending())
                {
                    // Resolving the deferred and clearing the phase returns the controller to
                    // idle, so the next turn starts a fresh sequence.
                    CurrentSequenceDeferred.Resolve();
                    CurrentSequencePhase = null;
                }
            }
        }
    }

    private bool HandleNext()
    {
        if (Destroying.Destroying)
        {
            return false;
        }
        var isCurrentParticipant = CurrentParticipantPromise != null && CurrentParticipantPromise.IsPending();
        var current = new List<Participant>();
        int i = 0;
        while (i < PendingTurns.Count)
        {
            var turn = PendingTurns[i];
            if (!turn.Promise.IsPending())
            {
                i++;
                continue;
            }
            // When idle, turns are taken until a non-parallel one has been taken; while busy, only
            // parallel turns whose phase is at or below the current one may join. Example: idle
            // with A(1,parallel), B(1,parallel), C(2,serial) and D(3) takes A, B and C together
            // and leaves D queued.
            if (!isCurrentParticipant || (CurrentSequencePhase != null && turn.Phase <= CurrentSequencePhase.Value && turn.Parallel))
            {
                CurrentSequencePhase = turn.Phase;
                current.Add(turn);
                i++;
                if (!turn.Parallel)
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }
        if (i > 0)
        {
            // Removes both the taken turns and any settled ones skipped before the stopping point.
            PendingTurns.RemoveRange(0, i);
        }
        if (current.Count > 0)
        {
            var participatingThisSequence = Deferred.When(current.Select(o => o.Promise));
            if (isCurrentParticipant)
            {
                // Joining turns are merged with the running promise, so the sequence lasts until
                // both the old and the new turns settle.
                CurrentParticipantPromise = Deferred.When(new IPromise[] { participatingThisSequence, CurrentParticipantPromise });
            }
            else
            {
                CurrentParticipantPromise = participatingThisSequence;
            }
            // Every settle re-enters UpdateSequence to pull the next turns.
            CurrentParticipantPromise.Always(UpdateSequence);
            for (int h = 0; h < current.Count; h++)
            {
                var participant = current[h];
                if (participant.SequencedParticipant != null)
                {
                    participant.SequencedParticipant.BeginParticipating();
                }
            }
            // The pending state is read after BeginParticipating runs, so turns that settle during
            // those calls are reflected in the result.
            return CurrentParticipantPromise.IsPending();
        }
        else
        {
            // Nothing new started, so this reports whether earlier turns are still running.
            return isCurrentParticipant;
        }
    }

}
