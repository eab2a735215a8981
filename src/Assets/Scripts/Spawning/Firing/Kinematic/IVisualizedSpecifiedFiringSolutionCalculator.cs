public interface IVisualizedSpecifiedFiringSolutionCalculator
{
}
