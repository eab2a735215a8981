public interface IWGSceneProvider
{
    string SceneId { get; }
}
