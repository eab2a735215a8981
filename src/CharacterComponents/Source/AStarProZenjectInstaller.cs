/*
 * Binds one AstarPath, built when it is first resolved. A deactivated game object gets the
 * pathfinder and a dynamic tile helper and is then reactivated. It next receives a tiled recast
 * graph built from colliders on layer mask 1, which is scanned at once. The bounds service and the
 * tile-helper getter both depend on this same instance.
 */
using Pathfinding;
using UnityEngine;
using Zenject;
using ZenUtil;

public class AStarProZenjectInstaller : Installer
{
    private readonly CombatConstants Constants;

    public AStarProZenjectInstaller(CombatConstants constants)
    {
        Constants = constants;
    }

    public override void InstallBindings()
    {
        Container.Bind<AstarPath>().ToSingleMethod(context =>
        {
            var instantiator = context.Container.Resolve<IInstantiator>();

            var go = instantiator.InstantiateGameObject("Astar");
            // The object stays inactive while components are added, so scanOnStartup can be
            // switched off before the pathfinder's startup code runs.
            go.SetActive(false);

            var toReturn = go.AddComponent<AstarPath>();
            // Configuration
            toReturn.logPathResults = PathLog.OnlyErrors;
            toReturn.maxFrameTime   = 5.0f;
            toReturn.scanOnStartup  = false;

            // Add helpers
            var tile = go.AddComponent<TileHandlerHelper>(); // Dynamic navmesh
            go.SetActive(true);

            var recastGraph = new RecastGraph();
            recastGraph.maxSlope       = 15.0f;
            recastGraph.useTiles       = true;
            recastGraph.rasterizeMeshes = false;
            recastGraph.rasterizeColliders = true;
            recastGraph.editorTileSize = 15;
            recastGraph.contourMaxError = 1.0f;
            recastGraph.maxEdgeLength = 10.0f;
            // The walkable area is shrunk by the expected player radius from the combat constants.
            recastGraph.characterRadius = Constants.ExpectedPlayerRadius;
            recastGraph.mask = 1;
            recastGraph.SnapForceBoundsToScene();

            toReturn.astarData.AddGraph(recastGraph);

            // Scanned explicitly here because scan-on-startup is disabled above.
            toReturn.Scan();

            return toReturn;
        });
        Container.Bind<IScrollAgentBoundsService>().ToSingle<NavMeshBoundsService>();

        Container.Bind<TileHandlerHelper>().ToGetter<AstarPath>(path => path.GetComponent<TileHandlerHelper>());
    }
}
