/*
 * Asset whose ID is its own asset name, paired with the scene it refers to.
 */
using DALRARA.SwitchBlade.Util.SceneInfo;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/World Graph/World Graph Scene", order = 1)]
public class WorldGraphScene : ScriptableObject
{
	public string ID { get { return name; } }

	public SceneInfo Scene;
}
