public interface IPlayerTurnUINodeDataSource {
    bool CanDrag { get; }
    bool DraggingOverridesPosition { get; }
    bool IsExpanded { get; }
    bool IsAvailable { get; }
}
