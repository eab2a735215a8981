/*
 * Drives the slug detail popup, which is shown and hidden by toggling this object's parent. Each
 * of the three Show methods stores the slug and calls SetupSlugDisplay for the title, rarity
 * colours and animated model, then picks a mode. The modes are purchased (store list with revealed
 * power slots), store preview (price, buy button and hidden slots) and owned (a rebuilt list of
 * power labels). Buy hands the stored SlugStoreInfo to BeginSlugPurchaseProcedure on the same
 * object. On success it raises OnBuyCompleted, hides the popup and reopens it in purchased mode.
 */
using UnityEngine;
using UnityEngine.Events;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.LocalizationTools;
using UnityEngine.UI;

public class SlugInfoDisplay : SwitchBladeInitializableBehaviour
{
    GameObject SpineGameObject;

    [SerializeField]
    Text TitleText;

    [SerializeField]
    GameObject SlugImage;

    [SerializeField]
    Image LightImage;

    [SerializeField]
    GameObject PowerInfoList;

    [SerializeField]
    GameObject StoreInfoList;

    [SerializeField]
    Button BuyButton;

    [SerializeField]
    Text PriceText;

    [SerializeField]
    Text StoreMessageText;

    [SerializeField]
    SlugPowerSlot[] SlugSkills;

    [SwitchBladeInject]
    public LocalizationService LocalizationService;

    SlugStoreInfo SlugStoreInfo;
    SlugObject SlugObject;

    public UnityEvent OnBuyCompleted = new UnityEvent();

    protected override void Initialized()
    {
        this.InjectFields();
        // The popup starts hidden until a Show method is called.
        GoInvisible();
    }

    public void ShowSlugPurchasedInfo(SlugObject instance)
    {
        SlugObject = instance;
        if (instance != null)
        {
            SetupSlugDisplay(instance);
        }
        StoreInfoList.SetActive(true);
        PowerInfoList.SetActive(false);
        // Slot i shows power i when the slug has a non-null power there; otherwise the slot is
        // hidden with its secret image also off.
        for (int i = 0; i < SlugSkills.Length; i++)
        {
            if (i < instance.Powers.Count && instance.Powers[i] != null)
            {
                SlugSkills[i].Show(instance.Powers[i]);
            }
            else
            {
                SlugSkills[i].Hide(false);
            }
        }

        BuyButton.gameObject.SetActive(false);

        StoreMessageText.text = LocalizationService.GetLocalizedString("message_slugBought", "ui");

        GoVisible();
    }

    public void ShowSlugHiddenInfo(SlugObject instance, SlugStoreInfo info)
    {
        SlugStoreInfo = info;
        SlugObject = instance;
        if (instance != null)
        {
            SetupSlugDisplay(instance);
        }
        StoreInfoList.SetActive(true);
        PowerInfoList.SetActive(false);

        BuyButton.gameObject.SetActive(true);
        PriceText.text = info.Price.ToString();

        StoreMessageText.text = LocalizationService.GetLocalizedString("message_storeReminder", "ui");

        // Every power slot stays hidden with the secret image on, so the store preview reveals no
        // powers before purchase.
        for (int i = 0; i < SlugSkills.Length; i++)
        {
            SlugSkills[i].Hide(true);
        }

        GoVisible();
    }

    public void ShowSlugInfo(SlugObject instance)
    {
        SlugObject = instance;
        if (instance != null)
        {
            SetupSlugDisplay(instance);
        }
        PowerInfoList.SetActive(true);
        StoreInfoList.SetActive(false);
        //Clean out the old power list
        foreach (Transform child in PowerInfoList.transform)
        {
            Destroy(child.gameObject);
        }

        // Adds one label per power under PowerInfoList. The power's Name is the lookup key in the
        // slugpowers table, and each label keeps its SlugPower for the popup it can open.
        for (int i = 0; i < instance.Powers.Count; i++)
        {
            Sprite PowerIcon = instance.Powers[i].Portrait;
            string Description = instance.Powers[i].Description;
            int PowerCost = instance.Powers[i].BaseManaCost;

            SlugPowerInfoIcon iconInfo = Instantiate(Resources.Load<SlugPowerInfoIcon>("ProgrammerPrefabs/Store/SlugPowerInfoLabel"));
            iconInfo.transform.SetParent(PowerInfoList.transform);
            iconInfo.PowerIcon.sprite = PowerIcon;
            iconInfo.ManaCost.text = PowerCost.ToString();
            iconInfo.PowerName.text = LocalizationService.GetLocalizedString(instance.Powers[i].Name, "slugpowers");
            iconInfo.SlugPower = instance.Powers[i];
        }

        BuyButton.gameObject.SetActive(false);

        GoVisible();
    }

    Slug SetupSlugDisplay(SlugObject instance)
    {
        Slug slug = instance.Slug;

        string SlugName = LocalizationService.GetLocalizedString(slug.name, LocalizedTextCategory.slug.ToString());
        // The rarity cast to int indexes the GlobalSettings name, text colour and light colour
        // arrays, so each array needs an entry for every rarity value.
        string SlugRarityName = LocalizationService.GetLocalizedString(GlobalSettings.RarityNameKeys[(int)instance.Rarity], "slug_tiers");
        TitleText.text = SlugRarityName.ToUpper() + "\n" + SlugName.ToUpper();
        TitleText.color = GlobalSettings.RarityTextColors[(int)instance.Rarity];

        // The model prefab is looked up by the slug's name under SlugSpinePrefabs. SetParent with
        // false keeps its local values, and the scale of 70 is applied afterwards. Only the newest
        // model is held in SpineGameObject.
        SpineGameObject = Instantiate(Resources.Load<GameObject>("SlugSpinePrefabs/" + slug.name));
        SpineGameObject.transform.SetParent(SlugImage.transform, false);
        RectTransform SlugImageRectTransform = SlugImage.GetComponent<RectTransform>();
        SpineGameObject.transform.localScale = new Vector3(70, 70, 70);

        LightImage.color = GlobalSettings.RarityLightColors[(int)instance.Rarity];

        return slug;
    }

    void GoVisible()
    {
        // Visibility is the parent object's active state, so the whole popup container shows and
        // hides together.
        transform.parent.gameObject.SetActive(true);
    }

    void GoInvisible()
    {
        transform.parent.gameObject.SetActive(false);
        // The model is destroyed on hide so the next Show builds a fresh one.
        if (SpineGameObject)
        {
            Destroy(SpineGameObject);
            SpineGameObject = null;
        }
    }

    public void OnClick()
    {
        GoInvisible();
    }

    public void Buy()
    {
        // The purchase is delegated to BeginSlugPurchaseProcedure on this object; a null result
        // means nothing was bought, and the popup stays as it is.
        SlugObject = GetComponent<BeginSlugPurchaseProcedure>().Buy(SlugStoreInfo);
        if(SlugObject != null)
        {
            OnBuyCompleted.Invoke();
            // Hiding first destroys the preview model before ShowSlugPurchasedInfo creates a new
            // one for the bought slug.
            GoInvisible();
            ShowSlugPurchasedInfo(SlugObject);
        }
    }
}
