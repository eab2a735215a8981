public interface ICurrentTeamStateSource {
    TeamState CurrentState { get; }
}
