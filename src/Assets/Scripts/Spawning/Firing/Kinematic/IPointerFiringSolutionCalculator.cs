public interface IPointerFiringSolutionCalculator
{
    IPointerFiringSolution Calculate(PointerFiringSolutionRequest request);
}
