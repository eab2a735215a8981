/*
 * Builds slug power generators from prefabs. The nested Factory loads a prefab named after the
 * power from Resources, instantiates it through SimplePrefabFactory, adds a SlugSource holding the
 * power's Slug, initializes the children and returns the generator component. Each generator, once
 * initialized, makes its own copy of the AI firing-solution prefab as a local child and exposes
 * that copy's vis generator.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using Zenject;

public class SlugPowerPrefabGenerator : SwitchBladeInitializableBehaviour, ISlugPowerGenerator
{
    public class Factory : IFactory<SlugPower, ISlugPowerGenerator>, ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>
    {
        private SimplePrefabFactory PrefabFactory;

        public Factory(SimplePrefabFactory fac)
        {
            PrefabFactory = fac;
        }

        public ISlugPowerGenerator Create(SlugPower param)
        {
            if (param.name == "SlowBurnTutorial")
            {
                Debug.Log("STOP!");
            }
            var prefab = Resources.Load<GameObject>("SlugPowerPrefabs/" + param.name);
            var go = PrefabFactory.InstantiateGameObject(prefab);
            var src = go.AddComponent<SlugSource>();
            src.Slug = param.Slug;
            // Slug is set before InitializeChildren, so the value is in place when the children
            // initialize.
            go.gameObject.InitializeChildren();
            return go.GetComponent<ISlugPowerGenerator>();
        }
    }

    [SerializeField]
    private PointerFiringSolution AI;
    [SwitchBladeInject]
    private SimplePrefabFactory PrefabFactory;

    private PointerFiringSolution Instance;

    protected override void Initialized()
    {
        this.InjectFields();

        Instance = PrefabFactory.Instantiate(AI);
        // Passing false keeps the prefab's local pose, placing the copy relative to this
        // generator.
        Instance.transform.SetParent(transform, false);
    }

    public IPointerFiringSolutionVisGenerator VisGenerator
    {
        get
        {
            // Initialize runs first so Instance has been created before it is read.
            Initialize();
            return Instance.VisGenerator;
        }
    }
}
