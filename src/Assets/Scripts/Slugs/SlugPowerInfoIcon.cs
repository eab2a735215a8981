/*
 * A power label in the slug detail list that keeps the SlugPower it shows; DisplayPopup opens that
 * power's popup through the injected factory.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using UnityEngine.UI;

public class SlugPowerInfoIcon : SwitchBladeInitializableBehaviour
{
    public Image PowerIcon;
    public Text PowerName;
    public Text ManaCost;

    public SlugPower SlugPower;

    [SwitchBladeInject] private ISwitchBladeObjectFactory<SlugPower, SlugPowerInfoDisplay> InfoDisplayFactory;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void DisplayPopup()
    {
        // Initialize runs first so the factory is injected before use.
        Initialize();
        InfoDisplayFactory.Create(SlugPower);
    }
}
