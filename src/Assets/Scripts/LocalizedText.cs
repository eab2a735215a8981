/*
 * At initialization, replaces a UI Text's content with its localized form. The text already
 * present is the lookup key, and the Category enum name is the category.
 */
using UnityEngine.UI;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.LocalizationTools;

public class LocalizedText : SwitchBladeInitializableBehaviour
{
    public Text Text;
    public LocalizedTextCategory Category;

    [SwitchBladeInject]
    public LocalizationService LocalizationService;

    protected override void Initialized()
    {
        this.InjectFields();

        Text.text = LocalizationService.GetLocalizedString(Text.text, Category.ToString());
    }
}
