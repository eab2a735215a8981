/*
 * Asset wrapping a serialized SceneInfo and exposing it read-only as ISceneInfo.
 */
using DALRARA.SwitchBlade.Util.SceneInfo;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Game Screen")]
public class SlugThreeGameScreen : ScriptableObject
{
    [SerializeField]
    private SceneInfo Info;


    public ISceneInfo ScreenInfo {
        get { return Info; }
    } 
}
