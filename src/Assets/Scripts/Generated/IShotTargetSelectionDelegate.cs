public interface IShotTargetSelectionDelegate {
    void SelectTarget();
}
