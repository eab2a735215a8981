using DALRARA.SwitchBlade;

public interface ISpecifiedSlugPowerGenerator
{
    ISpecifiedFiringSolutionVisGenerator VisGenerator { get; }
    ISpecifiedFiringSolutionCalculator Calculator { get; }
    ISwitchBladeObjectFactory<IShotTarget, IPathfindingHeuristicCalculator> HeuristicCalculator { get; }
}
