using DALRARA.SwitchBlade.Util.Promise;

public interface IRoundSequenceController
{
    void RegisterInterstitialGameRoundParticipant(ISequencedGameRoundParticipant p, IPromise finished);
    void RegisterSequencedGameRoundParticipant(ISequencedGameRoundParticipant p, RoundSequencePhase phase, IPromise finished);
}
