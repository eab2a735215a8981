using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerInventory : IPersistent
{
    public const int STARTING_COIN_BALANCE = 0;
    public const int MAX_POWERS = 5;
    public const int MAX_POWER_RATING = 10;
    public const int MAX_INSTANCES_OF_SAME_POWER_IN_ONE_SLUG_INSTANCE = 2;
    public const int SLUG_POWER_COST_FACTOR = 100;

    private SlugSet slugSet;
    private SlugInstanceSet slugInstanceSet;
    private int coinBalance;
    private SlugDropTable SlugDrops;
    private SlugInfoDatabase Database;

    public PlayerInventory(SlugInfoDatabase database)
    {
        Database = database;
        slugSet = Resources.Load("Data/Slugs/SlugSet/StartingSlugs") as SlugSet;
        slugInstanceSet = Resources.Load("Data/Slugs/SlugInstanceSet/StartingSlugs") as SlugInstanceSet;
        SlugDrops = Resources.Load("Data/Economy/SlugTierDrops") as SlugDropTable;
        MaxSlugs = 4;
        coinBalance = STARTING_COIN_BALANCE;
        EquippedSlugInstances = new List<SlugObject>();
        OwnedSlugInstances = new List<SlugObject>();

        // Saved data is loaded first. The starting slugs are granted only when the starting set is
        // non-empty and no owned-slugs key exists yet.
        LoadData();

        if (slugInstanceSet.SlugInstances.Count > 0 && !ES2.Exists(PersistentDataManager.FileName + PersistentDataManager.SaveTagOwnedSlugs))
        {
            FirstTimeSetup();
        }

        PersistentDataManager.Instance.Add(this);
        // Saving right away writes the owned-slugs key, so later constructions skip first-time
        // setup.
        PersistentSave();
    }

    public int CoinBalance { get { return coinBalance; } }
    public int MaxSlugs { get; private set; }
    public List<SlugObject> OwnedSlugInstances { get; private set; }
    public List<SlugObject> EquippedSlugInstances { get; private set; }

    /// <summary>
    /// Every starting slug is owned, but equipping stops at MaxSlugs (4). Any further starting
    /// slugs stay owned but unequipped.
    /// </summary>
    private void FirstTimeSetup()
    {
        foreach (SlugDefinition slug in slugInstanceSet.SlugInstances)
        {
            SlugObject slInstance = new SlugObject(slug);

            OwnedSlugInstances.Add(slInstance);
            AddEquipSlug(slInstance);
        }
    }


    public void PersistentSave()
    {
        SaveInventory();
        // Any inventory save also triggers a save of every passive persistent.
        PersistentDataManager.Instance.SavePassives();
    }

    private void SaveInventory()
    {
        // ownedSlugInstances
        List<SlugInstanceSaveData> dataList = new List<SlugInstanceSaveData>();
        
        foreach(SlugObject slugObj in OwnedSlugInstances)
        {
            SlugInstanceSaveData data = new SlugInstanceSaveData();
            data.Setup(slugObj);
            dataList.Add(data);
        }

        //equippedSlugInstances

        List<int> equippedIntegers = new List<int>();
        // Equipped slugs are stored as indices into the owned list, matched with ==. An equipped
        // slug that is not owned gets no index and is left out of the save.
        foreach (SlugObject slugObj in EquippedSlugInstances)
        {
            int index = 0;
            foreach (SlugObject ownedSlug in OwnedSlugInstances)
            {
                if (slugObj == ownedSlug)
                {
                    equippedIntegers.Add(index);
                    break;
                }
                index++;
            }
        }
        
        ES2.Save(equippedIntegers, PersistentDataManager.FileName + PersistentDataManager.SaveTagEquippedSlugs);
        ES2.Save(dataList,PersistentDataManager.FileName + PersistentDataManager.SaveTagOwnedSlugs);
        ES2.Save(coinBalance, PersistentDataManager.FileName + PersistentDataManager.SaveTagCoins);
    }

    public void LoadData()
    {
        if (ES2.Exists(PersistentDataManager.FileName + PersistentDataManager.SaveTagCoins))
        {
            coinBalance = ES2.Load<int>(PersistentDataManager.FileName + PersistentDataManager.SaveTagCoins);
        }

        if (ES2.Exists(PersistentDataManager.FileName + PersistentDataManager.SaveTagOwnedSlugs))
        {
            List<SlugInstanceSaveData> dataList = ES2.LoadList<SlugInstanceSaveData>(PersistentDataManager.FileName + PersistentDataManager.SaveTagOwnedSlugs);

            foreach (SlugInstanceSaveData data in dataList)
            {
                // Entries with an empty SlugId get a null placeholder so the saved equipped
                // indices still line up with their positions.
                if (data.SlugId != string.Empty)
                {
                    SlugObject slugInstance = GenerateSlugInstance(data);

                    OwnedSlugInstances.Add(slugInstance);
                }
                else
                {
                    OwnedSlugInstances.Add(null); // holds the entry's place for the saved equipped indices
                }
            }
        }

        if (ES2.Exists(PersistentDataManager.FileName + PersistentDataManager.SaveTagEquippedSlugs))
        {
            List<int> equipped = ES2.LoadList<int>(PersistentDataManager.FileName + PersistentDataManager.SaveTagEquippedSlugs);
            
            foreach(int index in equipped)
            {
                // Indices refer to positions in the saved owned list, placeholders included.
                if (OwnedSlugInstances[index] != null)
                {
                    EquippedSlugInstances.Add(OwnedSlugInstances[index]);
                }
            }
        }
        // Placeholders are removed only after the equipped indices are resolved. Removing them
        // earlier would shift every later index.
        OwnedSlugInstances.RemoveAll(slug => slug == null);
    }


    /// <summary>
    /// Only the inventory keys are rewritten here. Passive persistents are not saved.
    /// </summary>
    public void ResetData()
    {
        coinBalance = STARTING_COIN_BALANCE;
        OwnedSlugInstances.Clear();
        EquippedSlugInstances.Clear();
        FirstTimeSetup();
        SaveInventory();
    }

    public void AddSlugToInventory(SlugObject slugInstance)
    {
        OwnedSlugInstances.Add (slugInstance);

        PersistentSave();
    }

    public void IdentifySlug(SlugObject slugInstance)
    {
        if (OwnedSlugInstances.Contains(slugInstance) && !slugInstance.Identified)
        {
            slugInstance.Identified = true;
            PersistentSave();
        }
    }

    public void RemoveSlugFromInventory(SlugObject slugInstance)
    {
        OwnedSlugInstances.Remove(slugInstance);

        PersistentSave();
    }

    private int RollNSidedDice(int diceSize)
    {
        // The int overload of Random.Range excludes its maximum, so this returns 1 to diceSize
        // inclusive.
        return Random.Range(1, diceSize + 1);
    }

    /// <summary>
    /// Weighted pick among tiers at or below the cap, with DropRate as the weight. Example: drop
    /// rates 60, 30, 10 give a 1–100 roll, where 1–60 picks the first tier, 61–90 the second and
    /// 91–100 the third. If no tier qualifies the loop never runs and 0 is returned.
    /// </summary>
    private int DeterminePowerRating(int maxPowerRating)
    {
        //Cap the value in case there is a problem, scales on that table is 10 though so who knows.
        if (maxPowerRating > MAX_POWER_RATING)
        {
            maxPowerRating = MAX_POWER_RATING;
        }

        List<SlugTier> tierOptions = SlugDrops.SlugTiers
            .Where(tier => tier.PowerRating <= maxPowerRating)
            .OrderByDescending(tier => tier.DropRate)
            .ToList();
        int diceSize = tierOptions.Sum(tier => tier.DropRate);
        int diceRoll = RollNSidedDice(diceSize);

        //The odd forloop is so that we can add the items in the list sequentially to the roll.
        //if the dice roll is less than the next number in the sum of droprates then that is the rating we selected.
        //we can't just use the linq aggregate because we need to know which tier we chose not just the ammount.
        for (int currentBin = 0; currentBin < tierOptions.Count(); currentBin++)
        {
            int nextbin;
            if (currentBin == 0)
            {
                nextbin = tierOptions[currentBin].DropRate;
            }
            else
            {
                // Running total of drop rates up to and including this tier, which is the upper
                // edge of its bin.
                nextbin = tierOptions.Take(currentBin + 1).Sum(tier => tier.DropRate);
            }

            if (diceRoll <= nextbin)
            {
                return tierOptions[currentBin].PowerRating;
            }
        }

        //I don't think this should ever happen but we should return something just in case...
        return 0;
    }

    public SlugObject AddRandomSlugToInventory(int powerRating, Rarity rarity)
    {
        //we want to filter out any slugs that do not have powers to choose from at this rating
        IEnumerable<Slug> allActivePowerSlugs = slugSet.Slugs.Where(s => Database.PowersForSlug(s).Count(p => p.BaseManaCost <= powerRating) > 0);

        SlugObject slugInstance = GenerateSlugInstance(allActivePowerSlugs.ElementAt(Random.Range(0, allActivePowerSlugs.Count())), powerRating, rarity);

        if (slugInstance.Powers.Count > 0)
        {
            AddSlugToInventory(slugInstance);
        }
        else
        {
            // A slug that came out with no powers is discarded and another random pick is made at
            // the same rating.
            return AddRandomSlugToInventory(powerRating, rarity);
        }

        return slugInstance;
    }

    //Note: This function is kinda obsolete now. We are generating power ratings for loot boxes off of the cost of the Loot box.
    //It was was not outdated since it provided a very oddly distributed roll though that I felt needed to be saved.
    public SlugObject AddRandomSlugToInventoryWithMaxPower(int maxPowerRating, Rarity rarity)
    {
        // Unlike AddRandomSlugToInventory, the slug is drawn from all slugs without filtering. A
        // result with no powers falls back to the filtered picker at the same rating.
        int powerRating = DeterminePowerRating(maxPowerRating);

        SlugObject slugInstance = GenerateSlugInstance(slugSet.Slugs[Random.Range(0, slugSet.Slugs.Count)], powerRating, rarity);

        if (slugInstance.Powers.Count > 0)
        {
            AddSlugToInventory(slugInstance);
        }
        else
        {
            return AddRandomSlugToInventory(powerRating, rarity);
        }

        return slugInstance;
    }

    public SlugObject GenerateSlugInstance(SlugInstanceSaveData data)
    {
        // This placeholder is used when no slug in slugSet has a name equal to the saved SlugId.
        Slug slug = ScriptableObject.CreateInstance<Slug>();

        foreach(Slug s in slugSet.Slugs)
        {
            if (data.SlugId.Equals(s.name))
            {
                slug = s;
                break;
            }
        }

        List<SlugPower> powers = new List<SlugPower>();
        IEnumerable<SlugPower> powerOptions = Database.PowersForSlug(slug);

        //ugly but... I mean... a loop is okay?
        //Besdies we should never have more than 4 powers per slug so its n^2 where n is fourish at best
        foreach(string powerID in data.PowerIds)
        {
            // Saved power ids are matched by name against this slug's powers. Ids with no match
            // are dropped, and a repeated id adds that power again.
            foreach(SlugPower power in powerOptions)
            {
                if (power.name.Equals(powerID))
                {
                    powers.Add(power);
                    break;
                }
            }
        }

        return new SlugObject(slug, powers, data.TeirName, data.Value, data.Identified, data.Rarity);

    }

    public SlugObject GenerateSlugInstance(Slug slug, int rating, Rarity rarity)
    {
        IEnumerable<SlugPower> powerOptions = Database.PowersForSlug(slug);

        // Build the power list
        List<SlugPower> powerList = new List<SlugPower>();
        powerList = RecursiveListBuild(slug, rating, powerList, powerOptions);

        // The rating must match some tier's PowerRating, otherwise FirstOrDefault yields null and
        // reading TierDescription throws.
        string tierName = SlugDrops.SlugTiers.Where(tier => tier.PowerRating == rating)
            .FirstOrDefault().TierDescription;

        return new SlugObject(
            slug,
            powerList,
            tierName,
            1000,
            false,
            rarity
        );
    }

    //Note: This function actually does kill itself
    //The operative conditions are the
    // 1) rating can only ever go down so that will bottom out eventually.
    // 2) The power count list also will never be more than the total powers.
    private List<SlugPower> RecursiveListBuild(Slug slug, int powerRating, List<SlugPower> powerList, IEnumerable<SlugPower> fullList)
    {
        // The passed list is filled in place and returned. Each step picks a power that fits the
        // remaining rating and appears fewer than 2 times. Example: rating 5, pick cost 2 leaves
        // 3, pick cost 3 leaves 0 and stops.
        IEnumerable<SlugPower> availablePowers = fullList.Where
            (sp => sp.BaseManaCost <= powerRating &&
            powerList.Where(p => p == sp).Count() < MAX_INSTANCES_OF_SAME_POWER_IN_ONE_SLUG_INSTANCE);

        //no powers to add then kill itself
        if (availablePowers.Count() == 0)
        {
            return powerList;
        }

        //get a random power out of the set
        SlugPower powerToAdd = availablePowers.ElementAt(Random.Range(0, availablePowers.Count()));

        powerList.Add(powerToAdd);

        //currently we are capping this at 5.
        if (powerList.Count >= MAX_POWERS)
        {
            return powerList;
        }

        // Zero-cost powers still use up 1 point, so the rating always falls and the recursion
        // ends.
        int newRating = powerRating - ((powerToAdd.BaseManaCost != 0) ? powerToAdd.BaseManaCost : 1);

        if (newRating > 0)
        {
            powerList = RecursiveListBuild(slug, newRating, powerList, fullList);
        }

        return powerList;
    }

    /// <summary>
    /// The main logic for processing the loot from a loot box is here.
    /// </summary>
    /// <param name="loot">The lootbox prefab that is opening.</param>
    /// <returns>A storage object for the acquired loot.</returns>
    public Loot ProcessLoot(LootBox loot)
    {
        //some error checking
        if (loot == null || loot.MinValue > loot.MaxValue)
        {
            return null;
        }
        else
        {
            Loot lootContents = new Loot();

            //first we get the total loot gold value via random
            int totalGoldValue = Random.Range(loot.MinValue, loot.MaxValue + 1);
            Debug.Log("Total loot value: " + totalGoldValue);

            if (loot.lootTable.Count > 0)
            {
                //then we process the chance based loot table
                foreach(LootChance lt in loot.lootTable)
                {
                    //100 - random 1 to 100 will give us a random value up to an absolute max of 99.
                    //For example the chance of getting a slug that is exactly SLUG_POWER_COST_FACTOR is 
                    //(SLUG_POWER_COST_FACTOR - 1) / SLUG_POWER_COST_FACTOR (on 100 SLUG_POWER_COST_FACTOR this is 99%).
                    //therefore a SLUG_POWER_COST_FACTOR chance means a slug will always drop
                    if (lt.chance < SLUG_POWER_COST_FACTOR - Random.Range(1, SLUG_POWER_COST_FACTOR + 1))
                    {
                        continue;
                    }

                    switch(lt.type)
                    {
                        case LootType.Slug:
                            // The returned cost never exceeds the pool passed in, so the pool
                            // cannot go negative here.
                            totalGoldValue -= ProcessSlugDrop(totalGoldValue, lootContents);
                            break;
                        case LootType.Consumable:
                            break;
                    }
                }
            }

            //if we have any coins left from the gold total from the chance table then we assign it if not then we skip assignment
            if (totalGoldValue > 0)
            {
                ModifyCoinBalance(totalGoldValue);
                lootContents.coinLoot += totalGoldValue;
                Debug.Log("Coin loot amount is: " + totalGoldValue);
            }

            if (loot.specifiedSlugs.Count > 0)
            {
                //Then we process the specific slugs.  Specific slugs are generated at definition time so we just need to process them.
                foreach (SlugDefinition slug in loot.specifiedSlugs)
                {
                    // Specified slugs and coins come on top of the rolled value and do not draw
                    // from the pool.
                    ProcessSlugDrop(slug, lootContents);
                }
            }

            if (loot.specifiedCoinDrop > 0)
            {
                ModifyCoinBalance(loot.specifiedCoinDrop);
                lootContents.coinLoot += loot.specifiedCoinDrop;
            }

            return lootContents;
        }
    }

    /// <summary>
    /// Prossesses a slug drop based on the max loot value.
    /// </summary>
    /// <param name="maxLootValue">The highest value a slug can have based on the remaining loot value from the gold roll.</param>
    /// <param name="lootContents">Pass this in so we can import the loot into a contents
    /// list for after.  This list is also saved so that if it isn't all opened then you
    /// still get your stuff after dying or something equally stupid</param>
    /// <returns>The value of the slug dropped (based on the cost of the powers)</returns>
    private int ProcessSlugDrop(int maxLootValue, Loot lootContents)
    {
        //some variables that will get set
        int remainingLoot = 0;
        int maxRating = 0;

        //end some preamble with the max rating the slug could be.
        for(int rating = MAX_POWER_RATING; rating > 0; rating -=2)
        {
            //see if this is under the cap
            if (rating * rating * SLUG_POWER_COST_FACTOR <= maxLootValue)
            {
                maxRating = rating;
                break;
            }
        }

        //could happen if your loot drop is really low, using <= 0 will give us a slug when we don't want one
        if (maxRating > 0)
        {
            int powerRating = DeterminePowerRating(maxRating);
            Debug.Log("Determined Power Rating is: " + powerRating);
            Rarity rarity = GlobalSettings.GetRarityFromPowerRating(powerRating);
            SlugObject slugInstance = AddRandomSlugToInventory(powerRating, rarity);
            lootContents.slugLoot.Add(slugInstance);

            // The cost uses the rating actually rolled, not the cap. Example: rating 3 costs 900.
            remainingLoot = (int)(Mathf.Pow(powerRating, 2) * SLUG_POWER_COST_FACTOR);
        }

        return remainingLoot;
    }

    /// <summary>
    /// This process a specified slug passed from the loot drop definition.
    /// </summary>
    /// <param name="slugInstance">The slug definition for the generated slug.</param>
    /// <param name="lootContents">The Loot object containing the players loot information for callback.</param>
    private void ProcessSlugDrop(SlugDefinition slugInstance, Loot lootContents)
    {
        SlugObject slug = new SlugObject(slugInstance);

        AddSlugToInventory(slug);

        lootContents.slugLoot.Add(slug);
    }

    /// <summary>
    /// A negative change spends coins. Every change is saved immediately.
    /// </summary>
    public void ModifyCoinBalance(int change)
    {
        coinBalance += change;

        PersistentSave();
    }

    /// <summary>
    /// Returns false and leaves the list unchanged once MaxSlugs slugs are equipped.
    /// </summary>
    public bool AddEquipSlug(SlugObject slug)
    {
        if (CanEquipSlugInstance())
        {
            EquippedSlugInstances.Add(slug);
            PersistentSave();
            return true;
        }

        return false;
    }

    public void RemoveEquipSlug(SlugObject slug)
    {
        EquippedSlugInstances.Remove(slug);
        PersistentSave();
    }

    public bool IsEquippedSlug(SlugObject slug)
    {
        return EquippedSlugInstances.Contains(slug);
    }

    public bool CanEquipSlugInstance()
    {
        if (EquippedSlugInstances.Count < MaxSlugs)
        {
            return true;
        }

        return false;
    }

    public int NumberOfUnidentifiedSlugs()
    {
        int count = 0;
        foreach (SlugObject obj in OwnedSlugInstances)
        {
            if (!obj.Identified)
            {
                count++;
            }
        }
        return count;
    }

    public ISlugPowerSet GetSlugPowers()
    {
        List<SlugPower> powerlist = new List<SlugPower>();

        foreach (SlugObject slugInstance in EquippedSlugInstances)
        {
            foreach (SlugPower power in slugInstance.Powers)
            {
                // Null power entries are left out of the combined set.
                if (power != null)
                {
                    powerlist.Add(power);
                }
            }
        }

        return new SlugPowerSet(powerlist);
    }
}
