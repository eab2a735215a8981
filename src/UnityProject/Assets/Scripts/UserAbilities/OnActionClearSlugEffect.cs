/*
 * On dispatch, resolves a SlugEffectTracker from the provider and calls RemoveGameObject. A null
 * provider or a missing tracker does nothing.
 */
using DALRARA.SwitchBlade;

/// <summary>
///     Class that clears temporary slug-made props.
/// </summary>
public class OnActionClearSlugEffect : SwitchBladeInitializableBehaviour, IActionResponder
{
    public void DispatchEvent(ISwitchBladeWrapper provider = null)
    {
        if (provider != null)
        {
            var clear = provider.Resolve<SlugEffectTracker>();
            if (clear != null)
            {
                clear.RemoveGameObject();
            }
        }
    }
}
