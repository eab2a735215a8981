// The host's part, as Unity plays it when the game's first scene loads: a GameObject holding
// GameInitializer, then frames through the engine stand-in's loop; prints what came up.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
    static int Main()
    {
        EngineLoop.Begin("Boot");
        new GameObject("GameInitializer").AddComponent<GameInitializer>();
        EngineLoop.RunFrames(30);

        Console.WriteLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(o => o.transform.parent == null))
        {
            Console.WriteLine(" - " + go.name + ": " + string.Join(", ", go.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name)));
        }
        foreach (var e in EngineLoop.Exceptions)
        {
            Console.Error.WriteLine(e);
        }
        return EngineLoop.Exceptions.Count == 0 ? 0 : 1;
    }
}
