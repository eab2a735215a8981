public interface ISpecifiedFiringSolutionVisGenerator
{
    IVisualizedSpecifiedFiringSolutionCalculator SpawnVisualizer(VisGeneratorInfo info);
}
