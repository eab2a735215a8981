/*
 * Each frame, shows or hides three navigation controls: a campfire button and the arsenal and
 * store canvas groups. A control is locked while any lens created through its BooleanLensManager
 * exists, and callers get those lenses from the RequestLock methods. LateUpdate turns the lens
 * state into visibility. For the arsenal and store it also requires a story gate, which
 * CheckCompletion answers using the StoryProvider injected during initialization.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;

public class NavigationBar : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private IWGReadableStoryProvider StoryProvider;

    public GameObject CampfireButton;

    public CanvasGroup ArsenalGroup;
    public CanvasGroup StoreGroup;

    public IDStory ShowArsenalStory;
    public IDStoryElement ShowArsenalElement;

    public IDStory ShowStoreStory;
    public IDStoryElement ShowStoreElement;

    private BooleanLensManager CampfireManager = new BooleanLensManager();
    private BooleanLensManager ArsenalManager = new BooleanLensManager();
    private BooleanLensManager StoreManager = new BooleanLensManager();

    protected override void Initialized()
    {
        // This fills StoryProvider, which CheckCompletion dereferences whenever a story and
        // element are assigned.
        this.InjectFields();

        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }

    public ILens RequestLockCampfireLens()
    {
        return CampfireManager.CreateLens();
    }

    public ILens RequestLockArsenalLens()
    {
        return ArsenalManager.CreateLens();
    }

    public ILens RequestLockStoreLens()
    {
        return StoreManager.CreateLens();
    }

    void LateUpdate()
    {
        ///Hiding the campfire if needed
        if (CampfireButton != null)
        {
            // SetActive is called only on a mismatch, meaning the button is shown while locked or
            // hidden while unlocked, so steady frames make no calls.
            if (CampfireButton.activeSelf == CampfireManager.AnyLensesExist())
            {
                CampfireButton.SetActive(!CampfireManager.AnyLensesExist());
            }
        }
        
        ///Hiding the arsenal if needed
        if (ArsenalGroup != null)
        {
            bool isArsenalEnabled = CheckCompletion(ShowArsenalStory, ShowArsenalElement) && !ArsenalManager.AnyLensesExist();
            // The chained assignment gives blocksRaycasts and interactable the same value. Alpha 0
            // then hides the group without deactivating its GameObject.
            ArsenalGroup.blocksRaycasts = ArsenalGroup.interactable = isArsenalEnabled;
            ArsenalGroup.alpha = isArsenalEnabled ? 1.0f : 0.0f;
        }

        if (StoreGroup != null)
        {
            bool isStoreEnabled = CheckCompletion(ShowStoreStory, ShowStoreElement) && !StoreManager.AnyLensesExist();
            StoreGroup.blocksRaycasts = StoreGroup.interactable = isStoreEnabled;
            StoreGroup.alpha = isStoreEnabled ? 1.0f : 0.0f;
        }
    }

    /// <summary>
    /// Checks that if a story is found it is complete.
    /// </summary>
    private bool CheckCompletion(IDStory story, IDStoryElement element)
    {
        // This defaults to true, so a control with no story or element assigned is never gated.
        bool isComplete = true;

        // The gate fails only if the story has zero completions and the element is also
        // incomplete. For example, a story completed once passes even when the element is not
        // complete.
        if (story != null && element != null && StoryProvider.Observer.GetTotalStoryCompletions(story.ID) == 0 && !StoryProvider.Observer.GetStoryElementIsComplete(story.ID, element.ID))
        {
            isComplete = false;
        }

        return isComplete;
    }
}
