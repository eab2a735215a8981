/*
 * Runs a paged slug shop. Each page shows up to eight entries from SlugInfos, spread across the
 * ItemRows containers. Initialization removes any items already in the hierarchy and builds page
 * one. NextPage and PreviousPage move CurrentGroupIndex, and FullSceneRefresh rebuilds the items,
 * the "page/total" label and the arrow buttons. For example, 20 infos gives ceil(20/8) = 3 pages,
 * and page three starts at index 16 and shows 4 items.
 */
using System;
using UnityEngine;
using Zenject;
using DALRARA.SwitchBlade;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class SlugStore : SwitchBladeInitializableBehaviour
{
    [SerializeField] private Text PageNumberText;

    [SerializeField] private Button PrevButton;
    [SerializeField] private Button NextButton;

    public GameObject[] ItemRows;

    public SlugStoreInfo[] SlugInfos;
    List<SlugStoreItem> SlugElements;
    

    int CurrentGroupIndex = 0;
    int FilteredNumberOfSlugsOnScreenChoice = 8;
    int FilteredNumberOfSlugsOnScreenIndex = 2;

    protected override void Initialized()
    {
        this.InjectFields();

        // Collects items already placed in the hierarchy so the next line can destroy them before
        // real entries are built.
        SlugElements = new List<SlugStoreItem>(GetComponentsInChildren<SlugStoreItem>());
        ClearSlugElements();
        SetupSlugElements(0);
        UpdateCurrentGroupText();
        UpdatePrevAndNextButtons();
    }

    private void ClearSlugElements()
    {
        for(int i = 0; i < SlugElements.Count; i++)
        {
            Destroy(SlugElements[i].gameObject);
        }
        SlugElements.Clear();
    }
    
    private void SetupSlugElements(int startingIndex)
    {
        ClearSlugElements();
        

        //Limitations
        int NumberOfSlugsToGenerate = FilteredNumberOfSlugsOnScreenChoice;
        
        int totalSlugsGenerated = 0;
        // Stops at the page size, or earlier through the break once SlugInfos runs out.
        while (SlugElements.Count < NumberOfSlugsToGenerate)
        {
            //generate an Element
            if (SlugInfos.Length > startingIndex)
            {
                SlugStoreItem element = Create(SlugInfos[startingIndex]);
                // Spreads items evenly across rows. With 3 rows and 8 items, item k goes to row
                // floor(3k/8): items 0–2 go to row 0, items 3–5 to row 1, and items 6–7 to row 2.
                int index = Mathf.FloorToInt(1.0f * ItemRows.Length * SlugElements.Count / NumberOfSlugsToGenerate);
                element.transform.SetParent(ItemRows[index].transform);
                // Reparenting keeps world placement, so scale is reset to unit size under the row.
                element.transform.localScale = new Vector3(1, 1, 1);
                startingIndex++;
                totalSlugsGenerated++;

                SlugElements.Add(element);
            }
            else
            {
                break;
            }
        }
    }

    void FullSceneRefresh(bool sortSlugs = true)
    {
        int workingIndex = ConvertGroupIndexToStartingElementIndex(CurrentGroupIndex);

        SetupSlugElements(workingIndex);
        UpdateCurrentGroupText();
        UpdatePrevAndNextButtons();
    }


    public void NextPage() {
        CurrentGroupIndex++;
        if(CurrentGroupIndex >= GetMaxNumberOfPages()) {
            CurrentGroupIndex = GetMaxNumberOfPages() - 1;
        }
        FullSceneRefresh(false);
    }

    public void PreviousPage() {
        CurrentGroupIndex--;
        if (CurrentGroupIndex < 0)
        {
            CurrentGroupIndex = 0;
        }
        FullSceneRefresh(false);
    }

    private int ConvertGroupIndexToStartingElementIndex(int groupIndex) {
        // Page size times page index. For example, page index 2 starts at element 16.
        return (groupIndex) * FilteredNumberOfSlugsOnScreenChoice;
    }

    private int GetMaxNumberOfPages() {
        return Mathf.CeilToInt(1.0f * SlugInfos.Length / FilteredNumberOfSlugsOnScreenChoice);
    }

    private void UpdateCurrentGroupText() {
        PageNumberText.text = ((1+CurrentGroupIndex) + "/" + GetMaxNumberOfPages());
    }

    private void UpdatePrevAndNextButtons(){
        if(CurrentGroupIndex == 0) {
            PrevButton.gameObject.SetActive(false);
        } else {
            PrevButton.gameObject.SetActive(true);
        }

        // Hides Next on the last page, since NextPage would only clamp there.
        if(CurrentGroupIndex >= GetMaxNumberOfPages()-1) {
            NextButton.gameObject.SetActive(false);
        } else {
            NextButton.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Loads the item prefab from Resources on every call. Assigning SlugStoreInfo is what fills in
    /// the visuals and text.
    /// </summary>
    private SlugStoreItem Create(SlugStoreInfo info)
    {
        SlugStoreItem item = Instantiate<SlugStoreItem>(Resources.Load<SlugStoreItem>("ProgrammerPrefabs/Store/SlugStoreItem"));
        item.SlugStoreInfo = info;
        return item;
    }
}
