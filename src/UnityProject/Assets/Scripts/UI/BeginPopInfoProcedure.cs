/*
 * Passes requests to the injected SlugInfoDisplay. ShowInfo uses the slug held by the injected
 * ISlugUIElement on this object. The other two methods pass a slug supplied by the caller, either
 * with store info for the hidden view or alone for the purchased view.
 */
using DALRARA.SwitchBlade;

public class BeginPopInfoProcedure : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private ISlugUIElement SlugUIElement;

    [SwitchBladeInject]
    private SlugInfoDisplay SlugInfoPopup;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void ShowInfo()
    {
        SlugInfoPopup.ShowSlugInfo(SlugUIElement.SlugInstance);
    }

    public void ShowHiddenInfo(SlugObject slugInstance, SlugStoreInfo info)
    {
        SlugInfoPopup.ShowSlugHiddenInfo(slugInstance, info);
    }

    public void ShowPurchasedInfo(SlugObject slugInstance)
    {
        SlugInfoPopup.ShowSlugPurchasedInfo(slugInstance);
    }
}
