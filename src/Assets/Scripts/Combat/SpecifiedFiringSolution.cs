/*
 * Bundles a specified firing solution's visualizer generator, calculator and heuristic factory.
 * Each accessor calls Initialize first, so the fields are injected before they are returned.
 * Factory builds one from a BasicShotInfo: it loads the prefab from Resources under
 * BasicShotPrefabs by the info's name, caching the prefab per info. It then instantiates it,
 * attaches a SlugSource carrying the info's Slug, initializes the children, and returns the root's
 * ISpecifiedSlugPowerGenerator.
 */
using DALRARA.SwitchBlade;
using Zenject;
using System.Collections.Generic;
using UnityEngine;

public class SpecifiedFiringSolution : SwitchBladeInitializableBehaviour, ISpecifiedSlugPowerGenerator
{
    [SwitchBladeInject]
    private ISpecifiedFiringSolutionVisGenerator Gen;
    [SwitchBladeInject]
    private ISpecifiedFiringSolutionCalculator Calc;
    [SwitchBladeInject]
    private ISwitchBladeObjectFactory<IShotTarget, IPathfindingHeuristicCalculator> HeuristicCalc;

    public ISpecifiedFiringSolutionVisGenerator VisGenerator { get { Initialize(); return Gen; } }
    public ISpecifiedFiringSolutionCalculator Calculator { get { Initialize(); return Calc; } }
    public ISwitchBladeObjectFactory<IShotTarget, IPathfindingHeuristicCalculator> HeuristicCalculator { get { Initialize(); return HeuristicCalc; } }

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public class Factory : IFactory<BasicShotInfo, ISpecifiedSlugPowerGenerator>, ISwitchBladeObjectFactory<BasicShotInfo, ISpecifiedSlugPowerGenerator>
    {
        private SimplePrefabFactory PrefabFactory;
        /// <summary>
        /// The cache is keyed by the BasicShotInfo itself, so each info loads its prefab at most
        /// once per factory.
        /// </summary>
        private Dictionary<BasicShotInfo, GameObject> Prefabs = new Dictionary<BasicShotInfo, GameObject>();
        public Factory(SimplePrefabFactory factory)
        {
            PrefabFactory = factory;
        }

        public ISpecifiedSlugPowerGenerator Create(BasicShotInfo param)
        {
            GameObject pr;
            if (!Prefabs.TryGetValue(param, out pr))
            {
                pr = Resources.Load<GameObject>($"BasicShotPrefabs/{param.name}");
                Prefabs.Add(param, pr);
            }
            var newOne = PrefabFactory.InstantiateGameObject(pr);
            // Added before the children are initialized, so the slug is already set when their
            // Initialized runs.
            newOne.AddComponent<SlugSource>().Slug = param.Slug;
            IInitializableExtensions.InitializeChildren(newOne);
            // GetComponent returns null if the prefab's root has no ISpecifiedSlugPowerGenerator.
            return newOne.GetComponent<ISpecifiedSlugPowerGenerator>();
        }
    }
}
