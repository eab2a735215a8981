public interface ISpecifiedFiringSolutionCalculator
{
    IFiringSolution Calculate(IShotTarget target, IShooter shooter);
}
