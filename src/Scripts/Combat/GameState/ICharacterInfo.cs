public interface ICharacterInfo : IResourceInfo, IPhysicalHPModuleInfo {
    BasicShotInfo BasicShot { get; }
}
