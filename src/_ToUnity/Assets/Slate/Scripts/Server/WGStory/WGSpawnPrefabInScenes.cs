/*
 * Instantiates Prefab once per PopulateWorldGraph call when the current scene is in InScenes, or
 * in any scene when InScenes is empty. No story element data is involved.
 */
using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using UnityEngine;

public class WGSpawnPrefabInScenes : SwitchBladeInitializableBehaviour, IWGStatelessStoryPopulator
{
    [SerializeField] public GameObject Prefab;
    public List<WorldGraphScene> InScenes = new List<WorldGraphScene>();

    [SwitchBladeInject] SimplePrefabFactory PrefabFactory;
    [SwitchBladeInject] IWGSceneProvider SceneProvider;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void PopulateWorldGraph()
    {
        if (InScenes.Count == 0 || InScenes.Any(o => o.ID == SceneProvider.SceneId))
        {
            PrefabFactory.InstantiateGameObject(Prefab);
        }
    }

}
