// Stand-in for the Unity engine: UnityEngine.Video, imported by the game but not used.
namespace UnityEngine.Video { internal static class Imported { } }
