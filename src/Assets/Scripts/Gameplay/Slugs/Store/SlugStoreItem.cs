/*
 * Shows one shop entry for a slug. Assigning SlugStoreInfo builds the slug's animated model, the
 * rarity platform sprite, the localized "RARITY\nNAME" label and the price. ShowInfo and Buy pass
 * the entry to procedures on this or a parent object and open info popups.
 */
using System;
using UnityEngine;
using Zenject;
using DALRARA.SwitchBlade;
using UnityEngine.UI;
using UnityEngine.Events;
using DALRARA.SwitchBlade.LocalizationTools;

public class SlugStoreItem : SwitchBladeInitializableBehaviour, ISlugUIElement
{
    private const int SlugSize = 22;

    public Text TextName;
    public Text TextPrice;

    public Image ImageRarityPlatform;
    public GameObject ImageSlug;

    [SwitchBladeInject] PlayerInventory PlayerInventory;

    [SwitchBladeInject]
    public LocalizationService LocalizationService;

    SlugStoreInfo Info;
    public SlugStoreInfo TestSlugStoreInfo;
    public SlugObject SlugInstance
    {
        get;
        set;
    }

    public UnityEvent OnCompletePurchase = new UnityEvent();

    public SlugStoreInfo SlugStoreInfo
    {
        get { return Info;  }
        set {
            // Runs initialization first so injected services such as LocalizationService are ready
            // before the text is localized below.
            Initialize();

            Info = value;

            // The model prefab is found by the slug asset's name under "SlugSpinePrefabs/".
            GameObject obj = Instantiate<GameObject>(
                Resources.Load<GameObject>("SlugSpinePrefabs/" + Info.Slug.name));

            obj.transform.SetParent(ImageSlug.transform);
            obj.transform.localScale = new Vector3(SlugSize, SlugSize, SlugSize);
            obj.transform.position = new Vector3(0, 0, 0);

            // The integer overload of Random.Range excludes its upper bound, so the offset is
            // 0–99.
            obj.AddComponent<OffsetSkeletonAnimation>().Offset = UnityEngine.Random.Range(0, 100);

            //Set Rarity
            ImageRarityPlatform.sprite = Resources.Load <Sprite>("UI/Platforms/" + GlobalSettings.RarityResourceId[(int)Info.Rarity]);

            //Set Name
            TextName.text = Info.Slug.name;
            TextName.color = GlobalSettings.RarityTextColors[(int)Info.Rarity];

            //Set Price
            TextPrice.text = Info.Price.ToString();

            //Clarity Algorithm
            string localizedName = LocalizationService.GetLocalizedString(Info.Slug.name, LocalizedTextCategory.slug.ToString());
            // The rarity enum's integer value indexes GlobalSettings' rarity tables. This line and
            // the ones around it depend on those tables having an entry for every rarity.
            string localizedRarity = LocalizationService.GetLocalizedString(GlobalSettings.RarityNameKeys[(int)Info.Rarity], "slug_tiers");

            // Replaces the earlier plain name with the upper-cased localized rarity and name on
            // two lines.
            TextName.text = localizedRarity.ToUpper() + "\n" + localizedName.ToUpper();
            TextName.color = GlobalSettings.RarityTextColors[(int)Info.Rarity];
        }
    }

    protected override void Initialized()
    {
        this.InjectFields();
    }


    void Update()
    {

    }

    public void ShowInfo()
    {
        // Builds a preview slug object with the rarity's power value to feed the info popup.
        SlugObject instance = PlayerInventory.GenerateSlugInstance(Info.Slug, GlobalSettings.RarityPowerValues[(int)Info.Rarity], Info.Rarity);

        GetComponentInParent<BeginPopInfoProcedure>().ShowHiddenInfo(instance, Info);
    }

    public void Buy()
    {
        // A null result means no purchase took place, so neither the event nor the popup runs.
        SlugObject output = GetComponent<BeginSlugPurchaseProcedure>().Buy(Info);

        if(output != null)
        {
            OnCompletePurchase.Invoke();
            GetComponentInParent<BeginPopInfoProcedure>().ShowPurchasedInfo(output);
        }
    }
}
