/*
 * Builds and removes the popup that describes one slug power. Factory loads the SlugPowerInfoPopup
 * prefab from Resources, instantiates it and finds this component among its children. It then
 * fills in the icon and mana cost, plus the name and description localized with the power's Name
 * and Description as keys in the slugpowers table.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using UnityEngine.UI;
using DALRARA.SwitchBlade.LocalizationTools;
using Zenject;

public class SlugPowerInfoDisplay : SwitchBladeInitializableBehaviour
{
    public Image PowerIconImage;
    public Text ManaCostText;
    public Text PowerNameText;
    public Text PowerNameDescriptionText;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void Remove()
    {
        // The component sits below the popup's root object, so destroying the parent removes the
        // whole popup.
        Destroy(transform.parent.gameObject);
    }

    public class Factory : IFactory<SlugPower, SlugPowerInfoDisplay>, ISwitchBladeObjectFactory<SlugPower, SlugPowerInfoDisplay>
    {
        SlugInfoDatabase Database;

        [SwitchBladeInject]
        public LocalizationService LocalizationService;

        public Factory(SlugInfoDatabase database)
        {
            Database = database;
        }

        public SlugPowerInfoDisplay Create(SlugPower slugPower)
        {
            Sprite portrait = slugPower.Portrait;
            int baseManaCost = slugPower.BaseManaCost;
            string name = slugPower.Name;
            string desc = slugPower.Description;
            GameObject prefab = Resources.Load<GameObject>("ProgrammerPrefabs/Store/SlugPowerInfoPopup");

            prefab = Instantiate(prefab);
            SlugPowerInfoDisplay script = prefab.GetComponentInChildren<SlugPowerInfoDisplay>();
            script.PowerIconImage.sprite = portrait;
            script.ManaCostText.text = baseManaCost.ToString();
            script.PowerNameText.text = LocalizationService.GetLocalizedString(name, "slugpowers");
            script.PowerNameDescriptionText.text = LocalizationService.GetLocalizedString(desc, "slugpowers");
            return script;
        }
    }
}
