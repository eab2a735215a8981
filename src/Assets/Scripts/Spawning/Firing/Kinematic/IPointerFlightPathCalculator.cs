public interface IPointerFlightPathCalculator
{
    IPointerFiringSolution Calculate(PointerFiringSolutionRequest request, out CalculatedFlightPath? flightPath);
}
