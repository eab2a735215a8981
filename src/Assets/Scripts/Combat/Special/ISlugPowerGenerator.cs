public interface ISlugPowerGenerator
{
    IPointerFiringSolutionVisGenerator VisGenerator { get; }
}
