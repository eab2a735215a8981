public interface IActorAlignment
{
    bool? IsOnFriendlyTeam { get; }
}
