/*
 * Builds and drives one slug card in the selection list. GiveSlugInfo fills the card from a
 * SlugObject and spawns a Spine prefab under SlugImage: the slug's own prefab, or an unknown box
 * for unidentified slugs. Identify reveals a box, swaps the prefab after a one-second coroutine,
 * then runs SetupSlug. Toggle changes reach OnToggled, which asks the parent
 * SelectionToggleManager to equip or unequip; SetToggle suppresses that reporting through the
 * Reporting flag. Release and a full loadout both go through popups shown by a
 * BeginConfirmationProcedure on the same object.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.LocalizationTools;
using DALRARA.SwitchBlade.Util.Promise;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

/// <summary>
///     Class that holds and shows data about a specific Slug
/// </summary>
public class SlugSelectionElement : SwitchBladeInitializableBehaviour, ISlugUIElement
{
    private const string UnidentifiedSlugKey = "UnidentifiedSlug";
    /// <summary>
    /// Uniform scale for an identified slug's Spine prefab; the unidentified box uses
    /// SlugMysterySize (24), so it is drawn larger.
    /// </summary>
    private const int SlugSize = 20;
    private const int SlugMysterySize = 24;
    /// <summary>
    /// Found on a parent in Initialized, and looked up again before each use in Identify, OnToggled
    /// and the release callback.
    /// </summary>
    private SelectionToggleManager SelectionToggleManager;
    public EquippedEvent OnEquippedChanged = new EquippedEvent();
    public UnityEvent OnIdentified = new UnityEvent();
    public Text TextName;
    public GameObject SlugImage;
    public GameObject EquippedToggleGameObject;
    public Image[] LightImages;
    public SlugSkillElement[] SkillSlots;
    public GameObject OverlayUnidentified;
    public GameObject OverlayRelease;
    public GameObject InfoBadge;
    public GameObject NewBadge;
    public Slug Slug;
    /// <summary>
    /// The Spine instance currently under SlugImage; other methods switch animations by setting its
    /// SkeletonAnimation AnimationName, and ShowIdentify replaces it.
    /// </summary>
    private GameObject SpineGameObject;
    [SwitchBladeInject]
    private PlayerInventory Inventory;
    [SwitchBladeInject]
    public LocalizationService LocalizationService;

    //Makes the component remember if the toggle value is being changed by a button or the player
    private bool Reporting = true;

    public SlugObject SlugInstance { get; set; }

    protected override void Initialized()
    {
        this.InjectFields();
        SelectionToggleManager = GetComponentInParent<SelectionToggleManager>();
    }

    public void GiveSlugInfo(SlugObject slugInstance)
    {
        // Runs injection and the parent lookup before any field is touched, since the Factory
        // calls this right after instantiating.
        Initialize();

        SlugInstance = slugInstance;
        Slug = slugInstance.Slug;

        OverlayRelease.SetActive(false);
        NewBadge.SetActive(false);

        var powerNames = string.Empty;
        foreach (var power in slugInstance.Powers)
            if (power != null)
            {
                powerNames += $"{power.Name}\n";
            }

        //Sets the slug image
        if (slugInstance.Identified)
        {
            // The prefab is loaded from Resources by the Slug asset's name, so each Slug needs a
            // prefab of the same name under SlugSpinePrefabs.
            SpineGameObject =
                Instantiate(Resources.Load<GameObject>("SlugSpinePrefabs/" + Slug.name));
            SpineGameObject.transform.SetParent(SlugImage.transform);
            SpineGameObject.transform.position = SlugImage.transform.position;
            SpineGameObject.transform.localScale = new Vector3(SlugSize, SlugSize, SlugSize);
            // Integer Random.Range excludes its upper bound, so Offset is between 0 and 99.
            SpineGameObject.AddComponent<OffsetSkeletonAnimation>().Offset = UnityEngine.Random.Range(0, 100);
        }

        // Identified slugs got their prefab above; this branch handles the unknown box, and the
        // else branch hands identified cards to SetupSlug.
        if (!SlugInstance.Identified)
        {
            SpineGameObject =
                Instantiate(Resources.Load<GameObject>("SlugSpinePrefabs/Unknown"));
            SpineGameObject.transform.SetParent(SlugImage.transform);
            SpineGameObject.transform.position = SlugImage.transform.position;
            SpineGameObject.transform.localScale = new Vector3(SlugMysterySize, SlugMysterySize, SlugMysterySize);
            SpineGameObject.AddComponent<OffsetSkeletonAnimation>().Offset = UnityEngine.Random.Range(0, 100);
            OverlayUnidentified.SetActive(true);
            InfoBadge.SetActive(false);
            foreach (var skillslot in SkillSlots)
                skillslot.gameObject.SetActive(false);

            // Disabling the toggle keeps a box from being equipped; OnClick identifies it instead.
            GetComponentInChildren<Toggle>().enabled = false;
            var unidentifiedName = LocalizationService.GetLocalizedString(UnidentifiedSlugKey,
                LocalizedTextCategory.menu.ToString());
            TextName.text = $"{unidentifiedName}";
        }
        else
        {
            SetupSlug();
        }
    }

    private void SetupSlug()
    {
        GetComponentInChildren<Toggle>().enabled = false;

        // Slots beyond the power count, or with a null power, are hidden; for example, 3 slots and
        // 2 powers show slots 0 and 1 and hide slot 2.
        for (var i = 0; i < SkillSlots.Length; i++)
            if (i < SlugInstance.Powers.Count && SlugInstance.Powers[i] != null)
            {
                var sprite = SlugInstance.Powers[i].Portrait;
                int cost = SlugInstance.Powers[i].BaseManaCost;
                SkillSlots[i].gameObject.SetActive(true);
                SkillSlots[i].SkillImage.sprite = sprite;
                SkillSlots[i].ManaAmount.text = cost.ToString();
            }
            else
            {
                SkillSlots[i].gameObject.SetActive(false);
            }

        var name = LocalizationService.GetLocalizedString(Slug.name, LocalizedTextCategory.slug.ToString());

        // The Rarity enum value indexes RarityNameKeys, RarityTextColors and RarityLightColors, so
        // each array needs an entry for every rarity value, in enum order.
        var rarity = LocalizationService.GetLocalizedString(GlobalSettings.RarityNameKeys[(int)SlugInstance.Rarity],
            "slug_tiers");

        //Sets slug name and rarity color
        TextName.text = rarity.ToUpper() + "\n" + name.ToUpper();
        TextName.color = GlobalSettings.RarityTextColors[(int)SlugInstance.Rarity];

        OverlayUnidentified.SetActive(false);
        GetComponentInChildren<Toggle>().enabled = true;

        //Gets rarity light to color the box image
        foreach (var image in LightImages) image.color = GlobalSettings.RarityLightColors[(int)SlugInstance.Rarity];


        InfoBadge.SetActive(true);
    }


    public void SetupReleaseMode()
    {
        OverlayRelease.SetActive(true);
    }

    public void SetupSelectionMode()
    {
        OverlayRelease.SetActive(false);
    }

    //Used on box to suppress error when box has no button
    public void OnClick()
    {
        // Only unidentified boxes react to a click; identified cards do nothing here.
        if (!SlugInstance.Identified) Identify();
    }


    public void Identify()
    {
        Initialize();
        if (!SlugInstance.Identified)
        {
            Inventory.IdentifySlug(SlugInstance);
            SelectionToggleManager = GetComponentInParent<SelectionToggleManager>();
            SelectionToggleManager.SetSlugAsNew(SlugInstance);
            // BoxUnlock plays on the box prefab while ShowIdentify waits one second before
            // replacing it.
            SpineGameObject.GetComponentInChildren<SkeletonAnimation>().AnimationName = "BoxUnlock";
            StartCoroutine(ShowIdentify());
            // OnIdentified fires right away, before the coroutine swaps in the slug prefab.
            OnIdentified.Invoke();
        }
    }

    public void ShowNewBadge()
    {
        NewBadge.SetActive(true);
    }

    private IEnumerator ShowIdentify()
    {
        yield return new WaitForSeconds(1f);

        // The new instance gets no OffsetSkeletonAnimation, unlike the ones spawned in
        // GiveSlugInfo.
        Destroy(SpineGameObject);
        SpineGameObject =
            Instantiate(Resources.Load<GameObject>("SlugSpinePrefabs/" + Slug.name));

        SpineGameObject.transform.SetParent(SlugImage.transform);
        SpineGameObject.transform.position = SlugImage.transform.position;
        SpineGameObject.transform.localScale = new Vector3(SlugSize, SlugSize, SlugSize);

        var effectGameObject = Instantiate(Resources.Load<GameObject>("ProgrammerPrefabs/Store/SlugRevealEFfect"));

        effectGameObject.transform.position = transform.position;
        effectGameObject.transform.SetParent(transform);

        ShowNewBadge();

        // Fills slots, name and colours for the now-identified slug and turns the toggle back on.
        SetupSlug();
    }


    public void Release()
    {
        //we cannot initialize here because the parent sets a field value 
        var confirmationMsg = LocalizationService.GetLocalizedString("message_release",
            LocalizedTextCategory.ui.ToString());

        // Run from the confirmation popup: the parent manager releases this card, then the card's
        // GameObject is destroyed.
        System.Action releaseSlug = () =>
        {
            SelectionToggleManager = GetComponentInParent<SelectionToggleManager>();
            SelectionToggleManager.ReleaseSlug(this);
            Destroy(gameObject);
        };

        var info = new ConfirmationPopupInfo(confirmationMsg, releaseSlug, true);
        GetComponent<BeginConfirmationProcedure>().ShowConfirmationWindow(info);
    }

    /// <summary>
    ///     Sets Active state for toggle without firing the onValueChanged event
    /// </summary>
    /// <param name="value">True or False</param>
    public void SetToggle(bool value)
    {
        // While Reporting is false, an OnToggled call caused by the isOn change takes its
        // non-reporting branch, which only sets the animation and makes no manager calls.
        Reporting = false;
        GetComponentInChildren<Toggle>().isOn = value;
        EquippedToggleGameObject.SetActive(value);
        Reporting = true;
    }

    /// <summary>
    ///     Used by the UI toggle when clicked
    /// </summary>
    /// <param name="value">True or False</param>
    public void OnToggled(bool value)
    {
        SelectionToggleManager = GetComponentInParent<SelectionToggleManager>();
        EquippedToggleGameObject.SetActive(value);


        // Reporting is true for player clicks and false while SetToggle is setting the value.
        if (Reporting)
        {
            if (value)
            {
                // A false result is handled as a full loadout: the toggle is reset, and a popup is
                // shown whose callback switches the manager to show equipped slugs only.
                if (SelectionToggleManager.AddEquipSlug(this))
                {
                    OnEquippedChanged.Invoke(true);
                    SpineGameObject.GetComponentInChildren<SkeletonAnimation>().AnimationName = "SlugSelectIdle";
                }
                else
                {
                    // Re-enters OnToggled with Reporting false, which only sets the Idle
                    // animation.
                    SetToggle(false);

                    var confirmationMsg = LocalizationService.GetLocalizedString("message_loadoutMaxed",
                        LocalizedTextCategory.ui.ToString());

                    Action showOnlyEquipped = () =>
                    {
                        SelectionToggleManager.ShowEquippedOnlyToggle();
                    };

                    var info = new ConfirmationPopupInfo(confirmationMsg, showOnlyEquipped);
                    GetComponent<BeginConfirmationProcedure>().ShowConfirmationWindow(info);
                }
            }
            else
            {
                SpineGameObject.GetComponentInChildren<SkeletonAnimation>().AnimationName = "Idle";

                SelectionToggleManager.RemoveEquipSlug(this);
                OnEquippedChanged.Invoke(false);
            }
        }
        else
        {
            if (value)
                SpineGameObject.GetComponentInChildren<SkeletonAnimation>().AnimationName = "SlugSelectIdle";
            else
                SpineGameObject.GetComponentInChildren<SkeletonAnimation>().AnimationName = "Idle";
        }
    }

    [Serializable]
    public class EquippedEvent : UnityEvent<bool>
    {
    }

    /// <summary>
    /// Factory for cards used with both Zenject and SwitchBlade: it instantiates the
    /// SlugSelectionItem prefab from Resources through SimplePrefabFactory and fills it with
    /// GiveSlugInfo.
    /// </summary>
    public class Factory : IFactory<SlugObject, SlugSelectionElement>, ISwitchBladeObjectFactory<SlugObject, SlugSelectionElement>
    {
        private readonly ISwitchBladeObjectFactory<Transform, SpineCharacter, GameObject> CharacterFactory;
        private readonly SimplePrefabFactory PrefabFactory;

        public Factory(SimplePrefabFactory prefabFactory, ISwitchBladeObjectFactory<Transform, SpineCharacter, GameObject> charFactory)
        {
            PrefabFactory = prefabFactory;
            CharacterFactory = charFactory;
        }

        public SlugSelectionElement Create(SlugObject info)
        {
            var result = PrefabFactory.Instantiate(Resources.Load<SlugSelectionElement>("ProgrammerPrefabs/Store/SlugSelectionItem"));
            // GiveSlugInfo calls Initialize itself, so the returned card is already injected and
            // filled.
            result.GiveSlugInfo(info);

            return result;
        }
    }
}
