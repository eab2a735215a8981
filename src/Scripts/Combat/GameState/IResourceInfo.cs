public interface IResourceInfo {
    int MaxMoves { get; }
    int MaxBasicShots { get; }
}
