/*
 * Asset wrapping one SceneInfo and exposing it as ISceneInfo for combat encounters.
 */
using DALRARA.SwitchBlade.Util.SceneInfo;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Combat Scene")]
public class SlugThreeCombatScene : ScriptableObject
{
    [SerializeField]
    private SceneInfo Info;


    public ISceneInfo ScreenInfo
    {
        get { return Info; }
    } 
}
