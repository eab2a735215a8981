public interface IAnglePowerFiringSolutionCalculator
{
    AnglePowerFiringSolution CalculateSolution(AnglePowerFiringSolutionRequest info);
}
