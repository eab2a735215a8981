/*
 * Holds world-wide settings in one asset: camera frame size, safety radius, navigation padding and
 * story update delay, plus the default story, world graph scene, spawn point, Spine shaders and
 * world soundtrack.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/World Constants")]
public class WorldConstants : ScriptableObject
{
    public Vector2 MinimumCameraFrameSize;
    public float ExtraSafetyRadius = 3.0f;
    public float NavBoundsPadding = 1.0f;
    public float WorldGraphStoryUpdateDelay = 1.0f;
    public IDStory DefaultStory;
    public WorldGraphScene DefaultWorldGraphScene;
    public IDWorldGraphNode DefaultWorldSpawnPoint;
    public Shader SpineCanvasShader;
    public Shader SpineWorldShader;
    public SlugThreeSoundtrack DefaultWorldSoundtrack;
}
