/*
 * Activating initializes injected fields, then passes the wrapper to this object's
 * IWGStoryPopulator component to populate the world graph.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class WGStoryElement : SwitchBladeInitializableBehaviour
{
    public IDStoryElement ElementID;

    protected override void Initialized()
    {
        this.InjectFields();
    }
    public void Activate( StoryElementWrapper wrapper )
    {
        Initialize();
        var populator = GetComponent<IWGStoryPopulator>();
        populator.PopulateWorldGraph(wrapper);
    }
}
