/*
 * Represents one story as a prefab whose children populate the world graph. Activate runs once. It
 * recreates the story in WGStoryManager unless the story is in progress, calls the stateless
 * populators, then activates each WGStoryElement child with a wrapper for this story's ID and the
 * element's ID. The nested Factory loads and caches story prefabs from Resources by ID, then
 * instantiates one and sets its StoryId before initializing its children.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;

public class WGStory : SwitchBladeInitializableBehaviour, IWGStoryProvider
{
    [SwitchBladeInject] WGStoryManager StoryManager;
    public string StoryId { get; private set; }

    private bool IsActivated;

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
    }

    public void Activate()
    {
        // The flag is set before any other work, so a second call does nothing.
        if (!IsActivated)
        {
            IsActivated = true;
            Initialize();
            var state = StoryManager.ObservableStory.GetStoryState(this.StoryId);
            // Any state other than InProgress triggers RecreateStory; a story already in progress
            // keeps its data.
            if(state != WGStoryState.InProgress)
            {
                StoryManager.RecreateStory(this.StoryId);
            }

            List<string> foundIDs = new List<string>();

            var statelessPopulators = GetComponentsInChildren<IWGStatelessStoryPopulator>();
            foreach (var populator in statelessPopulators)
            {
                populator.PopulateWorldGraph();
            }
            var populators = GetComponentsInChildren<WGStoryElement>();
            foreach (var populator in populators)
            {
                // Duplicate element IDs keep the first element. With two children both using ID
                // "a", the first is activated and the second is logged and skipped.
                if(foundIDs.Contains(populator.ElementID.ID))
                {
                    Debug.LogError($"Duplicate story element id '{populator.ElementID.ID}' in WGStoryElement '{populator.name}': skipping");
                    continue;
                }
                foundIDs.Add(populator.ElementID.ID);
                populator.Activate(new StoryElementWrapper(StoryManager, this.StoryId, populator.ElementID.ID));
            }
        }
    }
    
    public class Factory : DALRARA.SwitchBlade.ISwitchBladeObjectFactory<string, WGStory>
    {
        private SimplePrefabFactory PrefabFactory;
        private readonly Dictionary<string, WGStory> Prefabs = new Dictionary<string, WGStory>();

        public Factory(SimplePrefabFactory prefabFactory)
        {
            PrefabFactory = prefabFactory;
        }

        public WGStory Create(string storyId)
        {
            // A loaded prefab is cached per storyId. A missing one throws and is not cached, so a
            // later call tries the load again.
            if(!Prefabs.TryGetValue(storyId, out WGStory prefab))
            {
                prefab = Resources.Load<WGStory>("Prefabs/WGStoryPrefabs/" + storyId);
                if (prefab == null)
                {
                    throw new System.Exception($"No Story Prefab in Resources/Prefabs/WGStoryPrefabs for storyId '{storyId}'");
                }
                Prefabs.Add(storyId, prefab);
            }

            var storyPrefab = PrefabFactory.Instantiate(prefab);
            storyPrefab.StoryId = storyId;
            storyPrefab.gameObject.InitializeChildren();
            return storyPrefab;

        }
    }
}
