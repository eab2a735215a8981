public interface IHPModuleInfo
{
    decimal InitialHitpoints { get; }
}
