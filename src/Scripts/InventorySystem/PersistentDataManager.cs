/*
 * Keeps one lazily created registry of IPersistent objects and the ES2 key tags that are appended
 * to FileName. Objects register through Add, optionally as passive. Passive objects go into both
 * lists, so SaveAll still saves them unless they are excluded. SavePassives saves only the passive
 * ones. Reset deletes the save file through ES2 and leaves the registrations untouched.
 */
using System.Collections.Generic;

public class PersistentDataManager
{
    public const string FileName = "Data.txt";

    /// <summary>
    /// Each tag is appended to FileName to form a key, so FileName plus SaveTagCoins gives
    /// "Data.txt?tag=Coins".
    /// </summary>
    public const string SaveTagOneOffMessager = "?tag=OneOffMessager";
    public const string SaveTagSpawnPointManager = "?tag=SpawnPointManager";
    public const string SaveTagActiveQuests = "?tag=ActiveQuests";
    public const string SaveTagCompleteQuests = "?tag=CompleteQuests";
    public const string SaveTagQuestData = "?tag=QuestData";
    public const string SaveTagQuestGroupState = "?tag=QuestGroupState";
    public const string SaveTagCurrentPlayerLocale = "?tag=CurrentPlayerLocale";
    public const string SaveTagStoryGraphState = "?tag=StoryState";
    public const string SaveTagNumStoryCompletions = "?tag=NumStoryCompletions";
    public const string SaveTagActorManager = "?tag=ActorManager";
    public const string SaveTagEquippedSlugs = "?tag=EquippedSlugs";
    public const string SaveTagOwnedSlugs = "?tag=OwnedSlugs";
    public const string SaveTagCoins = "?tag=Coins";

    private static PersistentDataManager instance;
    private List<IPersistent> Persistents;
    private List<IPersistent> PassivePersistents;

    /// <summary>
    /// The constructor is private, so Instance is the only way to get a manager.
    /// </summary>
    private PersistentDataManager()
    {
        Persistents = new List<IPersistent>();
        PassivePersistents = new List<IPersistent>();
    }

    public static PersistentDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PersistentDataManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// A repeated Add adds the object again, so SaveAll would then save it twice.
    /// </summary>
    public void Add(IPersistent persistent, bool isPassive = false)
    {
        Persistents.Add(persistent);

        if (isPassive)
        {
            PassivePersistents.Add(persistent);
        }
    }

    public void Remove(IPersistent persistent)
    {
        Persistents.Remove(persistent);
        // List.Remove removes only the first match and simply returns false for an object that was
        // never passive.
        PassivePersistents.Remove(persistent);
    }

    public void Reset()
    {
        ES2.Delete(PersistentDataManager.FileName);
    }

    public void SaveAll(List<IPersistent> excludes = null)
    {
        // If a PersistentSave call adds or removes registrations during this loop, the enumerator
        // throws InvalidOperationException.
        foreach (IPersistent persistent in Persistents)
        {
            if (excludes == null || !excludes.Contains(persistent))
            {
                persistent.PersistentSave();
            }
        }
    }

    public void SavePassives()
    {
        // PlayerInventory.PersistentSave calls this after saving its own data.
        foreach (IPersistent persistent in PassivePersistents)
        {
            persistent.PersistentSave();
        }
    }
}
