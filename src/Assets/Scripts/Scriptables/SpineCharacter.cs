/*
 * Asset for a Spine-animated character, holding its sound set and its alignment and scale in
 * dialogs.
 */
using Spine.Unity;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Spine Character")]
public class SpineCharacter : ScriptableObject
{
    [SerializeField]
    private CharacterSFXClass CharacterSFX;
    public bool AlignRightInDialog = true;
    public float ScaleInDialog = 1;

    public CharacterSFXClass characterSFX { get { return CharacterSFX; } } 

    /// <summary>
    /// Loads SpineCharacterPrefabs/&lt;asset name&gt; from Resources on each call; returns null if
    /// no such prefab exists.
    /// </summary>
    public SkeletonAnimator LoadPrefab()
    {
        return Resources.Load<SkeletonAnimator>("SpineCharacterPrefabs/" + name);
    }
}
