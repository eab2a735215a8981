public interface ISequencedGameRoundParticipant
{
    void BeginRoundSequence(RoundLens lens, RoundInfo info);
}
