public interface IPointerFiringSolutionVisGenerator
{
    IVisualizedPointerFiringSolutionCalculator SpawnVisualizer(VisGeneratorInfo info);
}
