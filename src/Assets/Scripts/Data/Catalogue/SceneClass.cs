/*
 * Asset storing scene names as strings for the campfire, world, battle, store and selection
 * screens.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Scene Class")]
public class SceneClass : ScriptableObject
{
    public string Campfire;
    public string World;
    public string Battle;
    public string Store;
    public string SlugSelection;
    public string CharacterSelection;
}
