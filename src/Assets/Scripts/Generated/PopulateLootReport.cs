/*
 * Runs a loot report in three stages (coins, then slugs, then one ad attempt), each tracked by its
 * own deferred, and exposes their combined promise as IsDismissed. LootReportFactory instantiates
 * the prefab and sets the loot, the ad flag and the root object before initializing the children.
 * Initialized resolves stages that have nothing to show, and Update re-evaluates every frame which
 * display elements are active. Next advances through the display stages, and Destroy removes the
 * whole instantiated object.
 */
using System;
using System.Linq;
using Zenject;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;
using DALRARA.SwitchBlade.Parameters;
using UnityEngine.UI;
using UnityEngine;

public class PopulateLootReport : SwitchBladeInitializableBehaviour {
    public Text CoinText;

    public IPromise IsDismissed {
        get {
            return Finished;
        }
    }

    private Deferred ShownCoins = new Deferred();
    private Deferred ShownSlugs = new Deferred();
    private Deferred TriedAd = new Deferred();

    public Transform SlugRoot;
    public GameObject SlugLootPrefab;

    public GameObject[] CoinLootDisplayElements;
    public GameObject[] SlugLootDisplayElements;

    [SwitchBladeInject] ISwitchBladeObjectFactory<LootUIItem.LootInfo, LootUIItem> Factory;

    [SwitchBladeInject] SlugThreeAdService AdService;

    Loot LootContents;
    bool ShowAd;

    GameObject ToDestroy;

    IPromise Finished;

    protected override void Initialized () {
        this.InjectFields();

        // Finished is built from all three stage deferreds.
        Finished = Deferred.When(ShownCoins, ShownSlugs, TriedAd);

        // A stage with nothing to show resolves at once, so with no coins and no slugs both
        // displays stay hidden from the first frame.
        if (LootContents == null || LootContents.coinLoot <= 0) ShownCoins.Resolve();
        if (LootContents == null || LootContents.slugLoot.Count <= 0) ShownSlugs.Resolve();
        if (!ShowAd) TriedAd.Resolve();

        if (LootContents != null) {
            foreach (var slug in LootContents.slugLoot) {
                // One loot item is created under SlugRoot for each slug entry.
                Factory.Create(new LootUIItem.LootInfo(SlugRoot, SlugLootPrefab));
            }
            
            if (LootContents.coinLoot > 0) {
                CoinText.text = "+ " + LootContents.coinLoot;
            }
        }

        UpdateAppearance();
    }

    void Update () {
        UpdateAppearance();
    }

    void UpdateAppearance () {
        // The stages are exclusive. Slugs show only after coins resolve, and the ad check runs
        // only after both, e.g. pending coins mean coin elements on and slug elements off.
        var coinsAreShowing = ShownCoins.IsPending();
        var slugsAreShowing = !coinsAreShowing && ShownSlugs.IsPending();
        var imageElementClickable = !slugsAreShowing && !coinsAreShowing;

        foreach (var element in CoinLootDisplayElements) {
            if (element && element.activeSelf != coinsAreShowing) element.SetActive(coinsAreShowing);
        }

        foreach (var element in SlugLootDisplayElements) {
            if (element && element.activeSelf != slugsAreShowing) element.SetActive(slugsAreShowing);
        }

        Debug.Log("Check showAd!");
        // UpdateAppearance runs every frame while the ad promise is still open, so HasRequestedAd
        // stops TryShowAd from being called again. Always resolves TriedAd whether the ad shows or
        // not.
        if (imageElementClickable && TriedAd.IsPending() && !HasRequestedAd) {
            Debug.Log("Try to showAd!");
            HasRequestedAd = true;
            AdService.TryShowAd("victory")
		           .Always(() => {
                        TriedAd.Resolve();
		           });	
        }
    }

    /// <summary>
    /// Each call resolves only the earliest pending stage, and does nothing once both display
    /// stages are resolved.
    /// </summary>
    public void Next () {
        // Move to next batch of loot
        if (ShownCoins.IsPending()) ShownCoins.Resolve();
        else if (ShownSlugs.IsPending()) ShownSlugs.Resolve();
    }

    public class LootReportFactory : IFactory<LootReportInfo, PopulateLootReport>, ISwitchBladeObjectFactory<LootReportInfo, PopulateLootReport> {
        SimplePrefabFactory PrefabFactory;

        public LootReportFactory(SimplePrefabFactory factory) {
            PrefabFactory = factory;
        }

        public PopulateLootReport Create(LootReportInfo info) {
            var go = PrefabFactory.InstantiateGameObject(
                Resources.Load<GameObject>("ProgrammerPrefabs/Loot/Loot"),
                new Vector3(),
                new Quaternion());

            var result = go.GetComponentInChildren<PopulateLootReport>();
            // These fields are set before the children are initialized because Initialized reads
            // LootContents and ShowAd.
            result.LootContents = info.Loot;

            // This is the prefab root, which may be a parent of this component, so Destroy removes
            // the whole instance.
            result.ToDestroy = go;

            result.ShowAd = info.ShowAds;
            
            IInitializableExtensions.InitializeChildren(go);
            return result;
        }
    }

    bool HasRequestedAd = false;

    public class LootReportInfo {
        public LootReportInfo(Loot l = null, bool showAds = false) {
            Loot = l;
            ShowAds = showAds;
        }

        public Loot Loot {
            get;
            private set;
        }

        public bool ShowAds;
    }

    public void Destroy () {
        GameObject.Destroy(ToDestroy);
    }
}
