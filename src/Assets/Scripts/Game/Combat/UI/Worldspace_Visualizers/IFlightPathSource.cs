public interface IFlightPathSource
{
    CalculatedFlightPath? Path { get; }
    bool PathIsValid { get; }
}
