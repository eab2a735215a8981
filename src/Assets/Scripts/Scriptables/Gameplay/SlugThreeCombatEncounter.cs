/*
 * Combat encounter asset that picks a battle from a pool of scenes and a list of weighted team
 * options. GenerateRandomizedCombatEncounter chooses a scene uniformly and an option by weight. It
 * then passes both indices to GenerateCombatEncounter, which builds a CombatEncounterInfo from
 * them plus the asset's name and any soundtrack override. Null entries in either collection are
 * skipped throughout, and every index here counts only non-null entries, so the selectors and the
 * builder agree. TestRandomDistribution samples the weighted selector and logs the resulting
 * spread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALRARA.SwitchBlade.Util.SceneInfo;
using FullInspector;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(menuName = "Slug Three/Combat Encounter")]
public class SlugThreeCombatEncounter : BaseScriptableObject
{
    [Serializable]
    public class CombatEncounterOption
    {
        public FriendlyTeam FriendlyTeam;
        public EnemyTeam EnemyTeam;
        public LootBox lootBox;
        public DifficultyTier Tier;
        public float Weight = 1f;
    }
    [SerializeField]
    private SlugThreeCombatScene[] ScenePool = new SlugThreeCombatScene[0];

    [SerializeField]
    private List<CombatEncounterOption> Options = new List<CombatEncounterOption>();

    [SerializeField]
    private SlugThreeSoundtrack SoundtrackOverride;

    public CombatEncounterInfo GenerateRandomizedCombatEncounter()
    {
        var encounterOptionIndex = SelectEncounterOption();
        var sceneIndex = SelectCombatScene();

        // A negative index means there are no non-null scenes or no non-null options, so no
        // encounter can be made.
        if (encounterOptionIndex < 0 || sceneIndex < 0)
        {
            return null;
        }

        return GenerateCombatEncounter(sceneIndex, encounterOptionIndex);
    }

    public CombatEncounterInfo GenerateCombatEncounter(int sceneIndex, int optionIndex)
    {
        // Both indices are positions among non-null entries only, e.g. with ScenePool [A, null,
        // B], index 1 means B and index 2 throws.
        if (sceneIndex < 0 || sceneIndex >= ScenePool.Count(o=> o != null))
        {
            throw new ArgumentOutOfRangeException("sceneIndex", sceneIndex, string.Format("Invalid scene index in SlugThreeCombatEncounter '{0}'", name));
        }

        if (optionIndex < 0 || optionIndex >= Options.Count(o=>o!=null))
        {
            throw new ArgumentOutOfRangeException("optionIndex", optionIndex, string.Format("Invalid option index in SlugThreeCombatEncounter '{0}'", name));
        }

        var encounterOption = Options.Where(o => o != null).ElementAt(optionIndex);
        var scene = ScenePool.Where(o=>o!=null).ElementAt(sceneIndex);

        if (encounterOption != null && scene != null)
        {
            return new CombatEncounterInfo(name, encounterOption.FriendlyTeam, encounterOption.EnemyTeam, scene.ScreenInfo, encounterOption.lootBox, encounterOption.Tier, SoundtrackOverride);
        }

        return null;
    }

    public int SelectCombatScene()
    {
        var sceneCount = ScenePool.Count(o => o != null);

        if (sceneCount <= 0)
        {
            return -1;
        }

        // Uniform pick among non-null scenes; the int overload of Random.Range excludes the upper
        // bound.
        return Random.Range(0, sceneCount);
    }

    public int SelectEncounterOption()
    {
        if (Options.Count(o => o != null) == 0)
        {
            return -1;
        }

        var workingList = Options.Where(o=>o != null).ToList();

        var totalWeight = 0f;

        foreach (var option in workingList)
        {
            totalWeight += option.Weight;
        }

        // With no positive total weight, fall back to a uniform pick among the non-null options.
        if (totalWeight <= 0f)
        {
	        return Random.Range(0, workingList.Count);
        }

        var weightLeft = totalWeight;

        var choice = Random.Range(0.0f, totalWeight);

        var optionIndex = 0;

        // Walks from the last option down, subtracting each weight from what is left; the first
        // option whose remaining lower bound the choice reaches wins, and option 0 takes whatever
        // falls through. Example: weights 1, 2, 1 give a total of 4; choice 3.5 stops at i = 2
        // (left 3), choice 1.5 stops at i = 1 (left 1), and choice 0.5 falls through to 0.
        for (var i = workingList.Count-1; i >= 1; --i)
        {
            weightLeft -= workingList[i].Weight;

            if (choice >= weightLeft)
            {
                optionIndex = i;
                break;
            }
        }

        return optionIndex;
    }

    public void TestRandomDistribution(int numSamples = 1000)
    {
        // Counts how often each enemy team is drawn, e.g. 250 hits in 1000 samples is logged as 25
        // %; samples with no option are skipped but still count toward the percentage base.
        var dict = new Dictionary<EnemyTeam, int>();

        for (var i = 0; i < numSamples; i++)
        {
            var randIndex = SelectEncounterOption();

            if (randIndex < 0)
            {
                continue;
            }

            var enemyTeam = Options.Where(o=>o!=null).ElementAt(randIndex).EnemyTeam;

            if (dict.ContainsKey(enemyTeam))
            {
                dict[enemyTeam]++;
            }
            else
            {
                dict.Add(enemyTeam,1);
            }
        }

        var sb = new StringBuilder();

        sb.Append("Results: ");
        foreach (var kvp in dict)
        {
            sb.AppendFormat("{0} {1} ({2} %), ", kvp.Key.name, kvp.Value, ((float)kvp.Value/numSamples)*100d);
        }

        if (dict.Count > 0)
        {
            // Drops the trailing comma and space left after the last entry.
            sb.Remove(sb.Length - 2, 2);
        }

        Debug.Log(sb.ToString());
    }
}
