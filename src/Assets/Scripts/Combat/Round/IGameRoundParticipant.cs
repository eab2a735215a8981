public interface IGameRoundParticipant
{
    void BeginRound(RoundLens handle, RoundInfo info);
}
