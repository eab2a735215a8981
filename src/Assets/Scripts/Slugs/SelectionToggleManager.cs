/*
 * Builds the paged grid of owned slugs for the selection screen and passes equip, unequip and
 * release requests on to the injected PlayerInventory. FullSceneRefresh drives every redraw. It
 * can rebuild ViewableSlugInstances by filter and sort, then clamps the page index, destroys and
 * recreates the SlugSelectionElement children for that page, and updates the page label, arrow
 * buttons and equipped counter. Button handlers only change the filter, sort, page or page size
 * and then call it. Elements call back into AddEquipSlug, RemoveEquipSlug and ReleaseSlug, and the
 * release-mode flag is reapplied to each newly built page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DALRARA.SwitchBlade;

/// <summary>
/// This class manages how the slugs look and can display on screen.
/// It does not handle updating player inventory directly, but alerts PlayerInventory of any changes to be made.
/// use FullSceneRefresh() to update what is displayed on the screen.
/// </summary>
public class SelectionToggleManager : SwitchBladeInitializableBehaviour
{
    [SerializeField] Text
        PageNumberText,
        SlugEquippedNumberText;
    [SerializeField] Button
        PrevButton,
        NextButton;

    [SwitchBladeInject] PlayerInventory PlayerInventory;

    /// <summary>
    /// Slugs marked through SetSlugAsNew; any element built for one of them shows a new badge.
    /// Nothing in this class removes entries.
    /// </summary>
    List<SlugObject> NewSlugs;
    List<SlugSelectionElement> SlugSelectionElements;
    /// <summary>
    /// Page sizes cycled by ChangeViewNumber; the index below starts at 2, so a page first holds 8
    /// slugs.
    /// </summary>
    readonly int[] FilteredNumberOfSlugsOnScreenChoices = new int[] { 4, 6, 8, 10 };
    int FilteredNumberOfSlugsOnScreenIndex = 2;
    public Filter CurrentFilter { get; private set; }
    public GameObject[] Rows;
    public Text TextForTotalSlugs;
    List<SlugObject> ViewableSlugInstances;
    /// <summary>
    /// Zero-based page number; FullSceneRefresh clamps it to the range 0 to pages-1, or to 0 when
    /// no slug is viewable.
    /// </summary>
    int CurrentGroupIndex;
    bool IsReleasingSlugs;
    SortType CurrentSort;
    public int NumEquippedSlugs
    {
        get {
            // Initialize() runs first because PlayerInventory is only set by InjectFields inside
            // Initialized(), and this public property may be read before then.
            Initialize();
            return PlayerInventory.EquippedSlugInstances.Count;
        }
    }

    public bool AnyUnidentifiedSlugExists
    {
        get {
            Initialize();
            int length = PlayerInventory.OwnedSlugInstances.Count;
            // Scans from the end and returns at the first unidentified slug; an empty inventory
            // yields false.
            for (int i = length - 1; i >= 0; i--)
            {
                if (!PlayerInventory.OwnedSlugInstances[i].Identified)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public Filter SelectionFilter
    {
        get { return CurrentFilter; }
    }

    protected override void Initialized()
    {
        this.InjectFields();
        IsReleasingSlugs = false;
        CurrentFilter = Filter.AllIdentified;
        CurrentSort = SortType.ByNames;
        ViewableSlugInstances = new List<SlugObject>();
        NewSlugs = new List<SlugObject>();
        // Collects any SlugSelectionElement already placed under this object so the next call
        // destroys them; after that the list holds only elements built by Create.
        SlugSelectionElements = new List<SlugSelectionElement>(GetComponentsInChildren<SlugSelectionElement>());
        ClearSlugSelectionElements();
        FullSceneRefresh();
    }

    void ClearSlugSelectionElements()
    {
        for(int i = 0; i < SlugSelectionElements.Count; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so the list is cleared below
            // to drop the references at once.
            Destroy(SlugSelectionElements[i].gameObject);
        }
        SlugSelectionElements.Clear();
    }

    void SetupViewableSlugSelectionElements()
    {
        // Rebuilt from scratch on every call from the full owned list.
        ViewableSlugInstances.Clear();
        foreach (SlugObject slug in PlayerInventory.OwnedSlugInstances)
        {
            if (CurrentFilter == Filter.EquippedOnly)
            {
                // Keeps owned slugs that also appear in the equipped list, so equipped entries
                // follow the owned list's order until sorting.
                foreach (SlugObject SlugInstance in PlayerInventory.EquippedSlugInstances)
                {
                    if (SlugInstance == slug)
                    {
                        ViewableSlugInstances.Add(slug);
                    }
                }
            }
            else if (CurrentFilter == Filter.NotIdentified)
            {
                if (!slug.Identified)
                {
                    ViewableSlugInstances.Add(slug);
                }
            }
            else if (CurrentFilter == Filter.AllIdentified)
            {
                if (slug.Identified)
                {
                    ViewableSlugInstances.Add(slug);
                }
            }
        }

        // ByNames sorts by Slug.name A to Z and breaks ties with the highest rarity first;
        // ByRarity swaps the two keys. ToList assigns a new list object to the field.
        if (CurrentSort == SortType.ByNames)
        {
            ViewableSlugInstances = ViewableSlugInstances
                .OrderBy(o => o.Slug.name)
                .ThenByDescending(o => o.Rarity)
                .ToList();
        }
        else if (CurrentSort == SortType.ByRarity)
        {
            ViewableSlugInstances = ViewableSlugInstances
                .OrderByDescending(o => o.Rarity)
                .ThenBy(o => o.Slug.name)
                .ToList();
        }
    }

    void SetupSlugSelectionElements()
    {
        SetupSlugSelectionElements(CurrentGroupIndex);
    }

    void SetupSlugSelectionElements(int startingIndex)
    {
        ClearSlugSelectionElements();

        // Builds at most one page: elements are created from startingIndex until the page size is
        // reached or the viewable list runs out.
        int maxSlugElements = FilteredNumberOfSlugsOnScreenChoices[FilteredNumberOfSlugsOnScreenIndex];
        while (SlugSelectionElements.Count < maxSlugElements)
        {
            if (ViewableSlugInstances.Count > startingIndex)
            {
                SlugObject SlugInstance = ViewableSlugInstances[startingIndex];

                SlugSelectionElement sse = Create(SlugInstance);
                // Spreads elements evenly over Rows by their position on the page. With 2 rows and
                // 8 per page, elements 0 to 3 give floor(2*c/8)=0 and elements 4 to 7 give row 1.
                int rowIndex = Mathf.FloorToInt(Rows.Length * SlugSelectionElements.Count * 1f / maxSlugElements);
                sse.transform.SetParent(Rows[rowIndex].transform);
                sse.transform.localScale = new Vector3(1, 1, 1);
                SlugSelectionElements.Add(sse);
                // Each element whose slug matches a NewSlugs entry by == gets the badge.
                foreach(SlugObject NewSlug in NewSlugs)
                {
                    if(NewSlug == sse.SlugInstance)
                    {
                        sse.ShowNewBadge();
                    }
                }

                ++startingIndex;
            }
            else
            {
                break;
            }
        }

        // Release mode is applied again when the flag is on, because the elements it was applied
        // to before were just destroyed.
        if (IsReleasingSlugs)
        {
            ReleaseMode();
        }
    }

    #region Button Behaviours
    public void NextPage()
    {
        CurrentGroupIndex = CurrentGroupIndex + 1;
        // Stays on the last page. With 10 slugs at 8 per page there are 2 pages, so the index
        // stops at 1. The refresh passes false because the filter and sort are unchanged.
        if (CurrentGroupIndex >= GetMaxNumberOfPages())
            CurrentGroupIndex = GetMaxNumberOfPages() - 1;
        FullSceneRefresh(false);
    }

    public void PreviousPage()
    {
        CurrentGroupIndex = CurrentGroupIndex - 1;
        if (CurrentGroupIndex < 0)
            CurrentGroupIndex = 0;
        FullSceneRefresh(false);
    }

    public void ChangeViewNumber()
    {
        // Cycles the page size through 4, 6, 8, 10 and back to 4. The refresh still clamps the
        // page: with 12 slugs on index 2 at 4 per page, moving to 6 per page leaves 2 pages, so
        // the index drops to 1.
        FilteredNumberOfSlugsOnScreenIndex = (FilteredNumberOfSlugsOnScreenIndex + 1) % FilteredNumberOfSlugsOnScreenChoices.Length;
        FullSceneRefresh(false);
    }

    public void ChangeSort()
    {
        // Moves to the next SortType and wraps by the enum's value count, so ByRarity goes back to
        // ByNames. The refresh passes true to rebuild and re-sort the list.
        CurrentSort += 1;
        int numSorts = System.Enum.GetValues(typeof(SortType)).Length;
        int newSortIndex = (int)(CurrentSort) % numSorts;
        CurrentSort = (SortType)newSortIndex;
        FullSceneRefresh(true);
    }

    enum SortType
    {
        ByNames,
        ByRarity
    }

    public void ShowEquippedOnlyToggle()
    {
        CurrentFilter = Filter.EquippedOnly;
        // Switching filter returns to the first page, since the old page may not exist in the new
        // list.
        CurrentGroupIndex = 0;
        FullSceneRefresh();
    }

    public void ShowAllIdentifiedToggle()
    {
        CurrentFilter = Filter.AllIdentified;
        CurrentGroupIndex = 0;
        FullSceneRefresh();
    }

    /// <summary>
    /// Pass false only when filter, sort and inventory are unchanged, or ViewableSlugInstances is
    /// stale. With no viewable slugs GetMaxNumberOfPages is 0, so Min gives -1 and Max brings the
    /// index back to 0.
    /// </summary>
    void FullSceneRefresh(bool sortSlugs = true)
    {
        if (sortSlugs)
        {
            // set up the different slugs to be displayed, depending on the filter.
            SetupViewableSlugSelectionElements();
        }
        // stay on a page that still holds slugs
        CurrentGroupIndex = Mathf.Max(0, Mathf.Min(CurrentGroupIndex, GetMaxNumberOfPages() - 1));
        // create the individual elements for each slug in the displayed group
        int startingElementIndex = ConvertGroupIndexToStartingElementIndex(CurrentGroupIndex);
        // Page index times page size gives the first list position shown; index 1 at 8 per page
        // starts at element 8.
        SetupSlugSelectionElements(startingElementIndex);

        // indicate which group we're at
        UpdateCurrentGroupText();
        UpdatePrevAndNextButtons();
        UpdateNumberOfSlugsEquipped();
    }

    public void ReleaseModeToggle()
    {
        // Only changes the mode of the current page's elements; nothing is rebuilt.
        IsReleasingSlugs = !IsReleasingSlugs;
        if (IsReleasingSlugs)
        {
            ReleaseMode();
        }
        else
        {
            SelectMode();
        }
    }

    public void UnboxModeToggle()
    {
        // Does nothing when the unbox filter is already active, so repeated presses keep the
        // current page. Release mode is turned off before the refresh, so the rebuilt page does
        // not enter it.
        if (CurrentFilter != Filter.NotIdentified)
        {
            IsReleasingSlugs = false;
            CurrentFilter = Filter.NotIdentified;
            CurrentGroupIndex = 0;
            FullSceneRefresh();
        }
    }

    public void ChangeUnboxMode(bool value)
    {
        // false returns to the identified list and leaves the release flag as it was. true acts
        // like UnboxModeToggle but always refreshes, even when already in unbox mode.
        if (value == false)
        {
            CurrentFilter = Filter.AllIdentified;
            CurrentGroupIndex = 0;
            FullSceneRefresh();
        }
        else
        {
            IsReleasingSlugs = false;
            CurrentFilter = Filter.NotIdentified;
            CurrentGroupIndex = 0;
            FullSceneRefresh();
        }
    }
    #endregion

    int GetMaxNumberOfPages()
    {
        // Rounds up so that a partly filled last page counts: 10 slugs at 8 per page gives
        // ceil(1.25)=2, and an empty list gives 0.
        return Mathf.CeilToInt(ViewableSlugInstances.Count * 1.0f / FilteredNumberOfSlugsOnScreenChoices[FilteredNumberOfSlugsOnScreenIndex]);
    }

    #region Scene Updating
    void UpdateCurrentGroupText()
    {
        PageNumberText.text = (1 + CurrentGroupIndex) + "/" + GetMaxNumberOfPages();
    }

    void UpdatePrevAndNextButtons()
    {
        if (CurrentGroupIndex == 0)
        {
            PrevButton.gameObject.SetActive(false);
        }
        else
        {
            PrevButton.gameObject.SetActive(true);
        }

        // Next is also hidden when there are no pages, since 0 >= -1.
        if (CurrentGroupIndex >= GetMaxNumberOfPages()-1)
        {
            NextButton.gameObject.SetActive(false);
        }
        else
        {
            NextButton.gameObject.SetActive(true);
        }
    }

    void UpdateNumberOfSlugsEquipped()
    {
        // Equipped count over PlayerInventory.MaxSlugs, for example 3/5.
        SlugEquippedNumberText.text = NumEquippedSlugs + "/" + PlayerInventory.MaxSlugs;
    }
    #endregion

    int ConvertGroupIndexToStartingElementIndex(int groupIndex)
    {
        return groupIndex * FilteredNumberOfSlugsOnScreenChoices[FilteredNumberOfSlugsOnScreenIndex];
    }

    /// <summary>
    /// Creates a SlugSelectionElement from a Slug instance.
    /// </summary>
    /// <param name="instance">The Slug to create</param>
    /// <returns></returns>
    SlugSelectionElement Create(SlugObject instance)
    {
        // Loads the prefab from Resources on every call and instantiates it unparented;
        // SetupSlugSelectionElements then parents it into a row.
        SlugSelectionElement slugSelectionElementPrefab = Resources.Load<SlugSelectionElement>("ProgrammerPrefabs/Store/SlugSelectionItem");
        SlugSelectionElement element = Instantiate(slugSelectionElementPrefab);
        element.GiveSlugInfo(instance);
        // The toggle starts out matching whether the inventory currently has this slug equipped.
        if (PlayerInventory.EquippedSlugInstances.Contains(instance))
        {
            element.SetToggle(true);
        }
        else
        {
            element.SetToggle(false);
        }
        return element;
    }

    public void SetSlugAsNew(SlugObject instance)
    {
        Initialize();
        // Only records the slug; the badge appears the next time a page containing it is built.
        NewSlugs.Add(instance);
    }

    public bool AddEquipSlug(SlugSelectionElement sse)
    {
        // PlayerInventory decides whether equipping is allowed. The counter is refreshed only when
        // it accepts, and the result is passed back to the calling element.
        bool equipAllowed = PlayerInventory.AddEquipSlug(sse.SlugInstance);
        if (equipAllowed)
        {
            UpdateNumberOfSlugsEquipped();
            return true;
        }
        return false;
    }

    public void RemoveEquipSlug(SlugSelectionElement sse)
    {
        // Unequips through PlayerInventory and updates the counter without rebuilding the page.
        PlayerInventory.RemoveEquipSlug(sse.SlugInstance);
        UpdateNumberOfSlugsEquipped();
    }

    public bool IsEquippedSlug(SlugSelectionElement sse)
    {
        Initialize();
        return PlayerInventory.IsEquippedSlug(sse.SlugInstance);
    }

    /// <summary>
    /// Unequips before removing the slug from the inventory, then refreshes fully so the list, page
    /// count and counter drop it. The page index is clamped if the removed slug was the only one on
    /// the last page.
    /// </summary>
    public void ReleaseSlug(SlugSelectionElement sse)
    {
        // unequip slug
        RemoveEquipSlug(sse);
        
        // burn slug
        PlayerInventory.RemoveSlugFromInventory(sse.SlugInstance);

        // reset
        FullSceneRefresh();
    }

    void ReleaseMode()
    {
        // Both mode methods affect only the elements on the current page.
        foreach (SlugSelectionElement sse in SlugSelectionElements)
        {
            sse.SetupReleaseMode();
        }
    }

    void SelectMode()
    {
        foreach (SlugSelectionElement sse in SlugSelectionElements)
        {
            sse.SetupSelectionMode();
        }
    }

    /// <summary>
    /// Selects which owned slugs SetupViewableSlugSelectionElements keeps.
    /// </summary>
    public enum Filter
    {
        AllIdentified,
        NotIdentified,
        EquippedOnly,
    }
}
