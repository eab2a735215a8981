public interface IPhysicalHPModuleInfo {
    float BaseMassSquared { get; }
}
