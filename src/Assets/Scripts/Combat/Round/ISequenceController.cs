using System;
using DALRARA.SwitchBlade.Util.Promise;

public interface ISequenceController
{
    event Action<IPromise> OnBeginNewSequence;
    IPromise CurrentSequencePromise { get; }
    void QueueParticipant(ISequencedParticipant p, int phase, IPromise finishedParticipating, bool parallel);
    void AppendQueuedParticipant(ISequencedParticipant p, IPromise finishedParticipating);
    void PrependQueuedParticipant(IPromise finishedParticipating);
}
