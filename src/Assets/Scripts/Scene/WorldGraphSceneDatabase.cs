using DALRARA.SwitchBlade.Util.SceneInfo;
using UnityEngine;

public class WorldGraphSceneDatabase
{
	private WorldGraphScene[] Scenes;

	public WorldGraphSceneDatabase()
	{
		Scenes = Resources.LoadAll<WorldGraphScene>("Data/WorldGraphScenes");
	}

	public SceneInfo SceneInfoForSceneId(string sceneId)
	{
		foreach (WorldGraphScene scene in Scenes)
		{
			if (scene.ID == sceneId)
			{
				return scene.Scene;
			}
		}
		return null;
	}

	public string SceneIdForRuntimePath(string runtimePath)
	{
		foreach (WorldGraphScene scene in Scenes)
		{
			if (scene.Scene != null && scene.Scene.RuntimePath == runtimePath)
			{
				return scene.ID;
			}
		}
		return null;
	}
}
