public interface ISequencedParticipant
{
    void BeginParticipating();
}
