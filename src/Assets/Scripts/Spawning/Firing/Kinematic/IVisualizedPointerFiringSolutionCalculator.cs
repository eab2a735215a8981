public interface IVisualizedPointerFiringSolutionCalculator
{
    IPointerFiringSolution CurrentVisualization { get; }
    void UpdateVisualization(PointerFiringSolutionRequest request);
    void Finish();
}
