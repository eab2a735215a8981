/*
 * Keeps every story's progress in memory and persists it with ES2. Load reads a completion-count
 * dictionary and a dictionary of per-story JSON into a fresh MutableStory. After that, any change
 * calls MakeDirty, which runs Save and then Clean. A MutableStory holds the completion counts and
 * the WGStory list, and each WGStory holds its completed element ids and per-element key/value
 * data. Callers change stories through handles (a writable data copy, a deferred completer) whose
 * Dispose applies the change, so state is updated first and then fully saved; readable data and
 * snapshots are detached copies.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using DALRARA.SwitchBlade.Util.Lenses;

public class WGStoryManager : IWGReadableStoryProvider
{
    /// <summary>
    /// The initial value is discarded: the constructor's Load builds a new instance and assigns it
    /// here.
    /// </summary>
    MutableStory MutableStoryInstance = new MutableStory();

    public WGStoryManager()
    {
        Load();
    }
        
    /// <summary>
    /// Hands out the live instance, the same object ObservableStory returns, so a reader keeping
    /// this reference sees later changes.
    /// </summary>
    IWGReadableStory IWGReadableStoryProvider.Observer
    {
        get { return MutableStoryInstance; }
    }

    /// <summary>
    /// Builds the state in a local instance that has no OnDirty handler, so the many MakeDirty
    /// calls made while loading trigger no save. Missing tags, null dictionaries and fields of the
    /// wrong type are skipped rather than failing.
    /// </summary>
    void Load()
    {
        MutableStory mutableStoryInstance = new MutableStory();
        if (ES2.Exists("Data.txt?tag=NumStoryCompletions"))
        {
            var numCompletions = ES2.LoadDictionary<string, int>("Data.txt?tag=NumStoryCompletions");
            if (numCompletions != null)
            {
                foreach (var entry in numCompletions)
                {
                    // IncrementNumCompletions ignores counts of zero or less, so such saved
                    // entries are dropped and do not reappear in the next save.
                    mutableStoryInstance.IncrementNumCompletions(entry.Key, entry.Value);
                }
            }
        }

        if (ES2.Exists("Data.txt?tag=StoryState"))
        {
            var stories = ES2.LoadDictionary<string, string>("Data.txt?tag=StoryState");
            if (stories != null)
            {
                foreach (var entry in stories)
                {
                    // Each value must decode to a JSON object; a value that does not leaves that
                    // story out entirely, so it is also missing from the next save.
                    var jsonDecoded = DALRARA.SwitchBlade.MiniJSON.Json.Deserialize(entry.Value) as Dictionary<string, System.Object>;
                    if (jsonDecoded != null)
                    {
                        // RecreateStory creates an empty, incomplete story under this id; the
                        // fields below then restore its flag, completed elements and element data.
                        mutableStoryInstance.RecreateStory(entry.Key);
                        var story = mutableStoryInstance.TryGetStory(entry.Key);
                        System.Object obj;
                        if (jsonDecoded.TryGetValue("IsComplete", out obj) && obj is bool && (bool)obj)
                        {
                            story.CompleteStory();
                            // CompleteStory adds one to the count, so this undoes it. Example:
                            // saved count 3 and IsComplete true gives 3 from the loop above, 4
                            // after CompleteStory, and back to 3 here. With no saved count the
                            // entry ends at 0.
                            mutableStoryInstance.NumStoryCompletions[entry.Key]--; // already counted in the saved NumStoryCompletions
                        }
                        if (jsonDecoded.TryGetValue("CompletedElements", out obj) && obj is IEnumerable<System.Object>)
                        {
                            var completedElements = (IEnumerable<System.Object>)obj;
                            foreach (var element in completedElements)
                            {
                                var elementString = element as string;
                                if (elementString != null)
                                {
                                    story.CompleteStoryElement(elementString);
                                }
                            }
                        }

                        // Decoded JSON objects come back as string-keyed dictionaries, so
                        // ElementData and each element's value are enumerated as key/value pairs;
                        // an element whose value is not an object is skipped.
                        if (jsonDecoded.TryGetValue("ElementData", out obj) && obj is IEnumerable<KeyValuePair<string, System.Object>> )
                        {
                            var elementData = (IEnumerable<KeyValuePair<string, System.Object>>)obj;
                            foreach (var entryElementData in elementData)
                            {
                                var elementEntries = entryElementData.Value as IEnumerable<KeyValuePair<string, System.Object>>;
                                if( elementEntries != null )
                                {
                                    var data = new WGStory.NonserializedStoryData();
                                    foreach( var entryData in elementEntries) {
                                        // Integers are expected as Int64 from the decoder and
                                        // narrowed to int, which keeps only the low 32 bits
                                        // outside a checked context; values of any other type,
                                        // such as floating-point or bool, are dropped.
                                        if( entryData.Value is Int64 ) {
                                            var value = (Int64)entryData.Value;
                                            data.WriteInt( entryData.Key, (int)value );
                                        }
                                        else if( entryData.Value is string )
                                        {
                                            data.WriteString( entryData.Key, (string)entryData.Value );
                                        }
                                    }
                                    story.WriteStoryData( entryElementData.Key, data );
                                }
                            }
                        }
                    }
                }
            }
        }

        MutableStoryInstance = mutableStoryInstance;
        // Order matters: the loading calls left IsDirty true, and MakeDirty only fires on a
        // clean-to-dirty change, so Clean must run before OnDirty is attached or no later change
        // would ever save. Attaching OnDirty earlier would have saved during loading.
        MutableStoryInstance.Clean();
        MutableStoryInstance.OnDirty = Save;
    }

    /// <summary>
    /// Writes the whole state every time, not just the changed story: the count dictionary first,
    /// then one JSON string per story under its Id. As the OnDirty handler it runs inside
    /// MakeDirty, after the mutation has already been applied.
    /// </summary>
    void Save()
    {
        Dictionary<string, int> numCompletions = MutableStoryInstance.NumStoryCompletions.ToDictionary(o => o.Key, o => o.Value);
        ES2.Save(numCompletions, "Data.txt?tag=NumStoryCompletions");

        var stories = new Dictionary<string, string>();
        foreach (var story in MutableStoryInstance.AllStories)
        {
            // The JSON mirrors what Load reads back: IsComplete as a bool, CompletedElements as a
            // string list, and ElementData as an object of objects holding the int and string
            // values.
            var jsonRoot = new Dictionary<string, System.Object>();
            jsonRoot.Add("IsComplete", story.IsComplete);

            var completedElements = new List<string>();
            foreach (var element in story.CompletedStoryElements)
            {
                completedElements.Add(element);
            }
            jsonRoot.Add("CompletedElements", completedElements);

            var allData = new Dictionary<string, System.Object>();
            foreach (var data in story.ElementData) {
                var dataDictionary = new Dictionary<string, System.Object>();
                foreach (var entry in data.Value.Data) {
                    dataDictionary.Add( entry.Key, entry.Value);
                }
                allData.Add( data.Key, dataDictionary );
            }
            jsonRoot.Add( "ElementData", allData );


            var json = DALRARA.SwitchBlade.MiniJSON.Json.Serialize(jsonRoot);
            stories.Add(story.Id, json);
        }
        ES2.Save(stories, "Data.txt?tag=StoryState");

        // Resetting IsDirty re-arms MakeDirty, so the next change triggers another save.
        MutableStoryInstance.Clean();
    }

    /// <summary>
    /// Replaces any existing story with this id by an empty one and saves. The completion count is
    /// kept, so GetTotalStoryCompletions still includes earlier runs.
    /// </summary>
    public void RecreateStory(string storyId)
    {
        MutableStoryInstance.RecreateStory(storyId);
    }

    /// <summary>
    /// Returns null when the story does not exist. The returned data is a detached copy with no
    /// parent, so writes to it and disposing it never reach the story.
    /// </summary>
    public IWGStoryReadableData GetReadableStoryElement(string storyId, string storyElementId)
    {
        var story = MutableStoryInstance.TryGetStory(storyId);
        if (story != null)
        {
            return story.ReadStoryElement(storyElementId);
        }
        return null;
    }
    /// <summary>
    /// The returned writer starts as a copy of the element's current values. Edits take effect and
    /// save only when it is disposed, and only if the contents differ. Returns null when the story
    /// does not exist.
    /// </summary>
    public IWGStoryWritableData GetWritableStoryElement(string storyId, string storyElementId)
    {
        var story = MutableStoryInstance.TryGetStory(storyId);
        if (story != null)
        {
            return story.WriteStoryElement(storyElementId);
        }
        return null;
    }

    /// <summary>
    /// Both completable getters return handles that defer the completion until Dispose; each
    /// returns null when the story does not exist.
    /// </summary>
    public IWGStoryElementCompletable GetCompletableStoryElement(string storyId, string storyElementId)
    {
        var story = MutableStoryInstance.TryGetStory(storyId);
        if (story != null)
        {
            return story.GetCompletableStoryElement(storyElementId);
        }
        return null;
    }
    public IWGCompletableStory GetCompletableStory(string storyId)
    {
        var story = MutableStoryInstance.TryGetStory(storyId);
        if (story != null)
        {
            return story.GetCompletableStory();
        }
        return null;
    }

    public IWGReadableStory ObservableStory
    {
        get { return MutableStoryInstance; }
    }
    /// <summary>
    /// Copies the counts, stories, completed elements and element data into a new MutableStory with
    /// no OnDirty handler. Its WGStory copies point at the snapshot, so it neither tracks nor saves
    /// the live state.
    /// </summary>
    public IWGReadableStory CreateSnapshot()
    {
        return new MutableStory(MutableStoryInstance);
    }

    /// <summary>
    /// Holds all story state. AllStories is kept sorted by Id and holds one story per Id, because
    /// RecreateStory removes the old story before adding.
    /// </summary>
    class MutableStory : IWGReadableStory
    {
        public Dictionary<string, int> NumStoryCompletions = new Dictionary<string, int>();
        public List<WGStory> AllStories = new List<WGStory>();
        /// <summary>
        /// Called by MakeDirty. Load sets it to Save on the live instance; snapshots leave it null.
        /// </summary>
        public Action OnDirty;
        bool IsDirty = false;

        public MutableStory(MutableStory toCopy = null)
        {
            if (toCopy != null)
            {
                foreach (var entry in toCopy.NumStoryCompletions)
                {
                    NumStoryCompletions.Add(entry.Key, entry.Value);
                }
                foreach( var story in toCopy.AllStories) {
                    AllStories.Add( new WGStory( this, story ));
                }
            }
        }


        /// <summary>
        /// Fires OnDirty only when going from clean to dirty; repeated calls before Clean do
        /// nothing.
        /// </summary>
        public void MakeDirty()
        {
            if (!IsDirty)
            {
                IsDirty = true;
                if (OnDirty != null)
                {
                    OnDirty();
                }
            }
        }

        /// <summary>
        /// Adds to the running count for storyId, creating the entry on first use; counts of zero
        /// or less change nothing and do not mark dirty. Example: a count of 2 plus 1 gives 3.
        /// </summary>
        public void IncrementNumCompletions(string storyId, int numCompletions)
        {
            if (numCompletions > 0)
            {
                if (NumStoryCompletions.ContainsKey(storyId))
                {
                    NumStoryCompletions[storyId] = NumStoryCompletions[storyId] + numCompletions;
                }
                else
                {
                    NumStoryCompletions.Add(storyId, numCompletions);
                }
                MakeDirty();
            }
        }

        public void RecreateStory(string storyId)
        {
            var index = AllStories.FindIndex(o => o.Id == storyId);
            if (index >= 0)
            {
                AllStories.RemoveAt(index);
            }
            var newStory = new WGStory(this, storyId);
            AllStories.Add(newStory);
            // Re-sorting after each add keeps AllStories ordered by Id, which is also the order in
            // which Save writes the stories.
            AllStories.Sort((o1, o2) => o1.Id.CompareTo(o2.Id));
            MakeDirty();
        }

        /// <summary>
        /// Returns 0 for an id that was never completed.
        /// </summary>
        public int GetTotalStoryCompletions(string storyId)
        {
            int result;
            return NumStoryCompletions.TryGetValue(storyId, out result)
                ? result
                : 0;
        }


        /// <summary>
        /// A story that exists but is not complete counts as InProgress even if none of its
        /// elements are done; a missing story is NotStarted.
        /// </summary>
        public WGStoryState GetStoryState(string storyId)
        {
            var entry = TryGetStory(storyId);
            if (entry != null)
            {
                if (entry.IsComplete)
                {
                    return WGStoryState.Completed;
                }
                else
                {
                    return WGStoryState.InProgress;
                }
            }
            return WGStoryState.NotStarted;
        }
        public bool GetStoryElementIsComplete(string storyId, string storyElementId)
        {
            var entry = TryGetStory(storyId);
            return entry != null
                ? entry.GetStoryElementIsComplete(storyElementId)
                : false;
        }

        /// <summary>
        /// Linear search from the end; returns null when absent, which the manager's getters check
        /// before use.
        /// </summary>
        public WGStory TryGetStory(string storyId)
        {
            for( int i = AllStories.Count-1; i >= 0; i-- ) {
                if( AllStories[i].Id == storyId) {
                    return AllStories[i];
                }
            }
            return null;
        }

        public void Clean()
        {
            IsDirty = false;
        }
    }
    /// <summary>
    /// Holds one story's progress. It keeps a back-reference to its MutableStory so each change can
    /// call MakeDirty on the owner, which is why copies are built with the new owner passed in.
    /// </summary>
    class WGStory
    {
        public HashSet<string> CompletedStoryElements = new HashSet<string>();
        public Dictionary<string, NonserializedStoryData> ElementData = new Dictionary<string, NonserializedStoryData>();
        MutableStory Story;

        public WGStory(MutableStory story, WGStory toCopy)
        {
            Story = story;
            IsComplete = toCopy.IsComplete;
            Id = toCopy.Id;
            foreach( var element in toCopy.CompletedStoryElements) {
                CompletedStoryElements.Add(element);
            }
            foreach( var data in toCopy.ElementData) {
                ElementData.Add(data.Key, new NonserializedStoryData(data.Value));
            }
        }

        public WGStory(MutableStory story, string id)
        {
            Story = story;
            Id = id;
        }

        /// <summary>
        /// Set to true only by CompleteStory or copied from another story; replacing the story
        /// through RecreateStory is what clears it.
        /// </summary>
        public bool IsComplete { get; private set; }
        public string Id { get; private set; }

        /// <summary>
        /// Always returns a fresh copy, empty if the element has no data, so callers cannot change
        /// the stored values through it.
        /// </summary>
        public IWGStoryReadableData ReadStoryElement(string storyElementId)
        {
            NonserializedStoryData data;
            if (ElementData.TryGetValue(storyElementId, out data))
            {
                return new NonserializedStoryData(data);
            }
            return new NonserializedStoryData();
        }

        /// <summary>
        /// The writer carries the element id and this story so its Dispose can write back through
        /// WriteStoryData.
        /// </summary>
        public IWGStoryWritableData WriteStoryElement(string storyElementId)
        {
            var writer = new NonserializedStoryData(storyElementId, this);
            NonserializedStoryData data;
            if (ElementData.TryGetValue(storyElementId, out data))
            {
                writer.CopyFrom(data);
            }
            return writer;
        }
        public IWGCompletableStory GetCompletableStory()
        {
            return new CompletableStory(this);
        }
        public IWGStoryElementCompletable GetCompletableStoryElement(string storyElementId)
        {
            return new CompletableStoryData(this, storyElementId);
        }
        /// <summary>
        /// Defers completion: CompleteStory only sets a flag, and Dispose applies it to the parent.
        /// A handle that is never disposed changes nothing; using or disposing it again after
        /// Dispose throws ObjectDisposedException.
        /// </summary>
        class CompletableStory : IDisposable, IWGCompletableStory
        {
            WGStory ParentStory;
            bool IsDisposed = false;
            bool DoComplete = false;
            public CompletableStory(WGStory parent)
            {
                ParentStory = parent;
            }

            public void CompleteStory()
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Story already dispoased");
                }
                DoComplete = true;
            }

            public void Dispose()
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Story already dispoased");
                }
                IsDisposed = true;
                if (DoComplete)
                {
                    ParentStory.CompleteStory();
                }
            }
        }
        /// <summary>
        /// Uses the same deferral as CompletableStory, applied to a single element id.
        /// </summary>
        class CompletableStoryData : IDisposable, IWGStoryElementCompletable
        {
            WGStory ParentStory;
            string ElementId;
            bool IsDisposed = false;
            bool DoComplete = false;

            public CompletableStoryData(WGStory parent, string element)
            {
                ParentStory = parent;
                ElementId = element;
            }
            public void CompleteStoryElement()
            {
                if (IsDisposed)
                { 
                    throw new ObjectDisposedException("Story data already dispoased");
                }
                DoComplete = true;
            }
            public void Dispose()
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Story data already dispoased");
                }
                IsDisposed = true;
                if (DoComplete)
                {
                    ParentStory.CompleteStoryElement(ElementId);
                }
            }
        }

        public bool GetStoryElementIsComplete(string storyElementId)
        {
            return CompletedStoryElements.Contains(storyElementId);
        }

        /// <summary>
        /// Creates an empty entry for a new element before copying. CopyFrom reports whether the
        /// contents changed, so writing identical values triggers no save; writing an empty set to
        /// a new element adds the empty entry without marking dirty.
        /// </summary>
        public void WriteStoryData(string elementId, NonserializedStoryData newData)
        {
            NonserializedStoryData data;
            if (!ElementData.TryGetValue(elementId, out data))
            {
                data = new NonserializedStoryData();
                ElementData.Add(elementId, data);
            }
            if (data.CopyFrom(newData))
            {
                Story.MakeDirty();
            }
        }

        /// <summary>
        /// Sets the flag before incrementing, so the save triggered by the increment already
        /// records the story as complete. Completing an already complete story does nothing.
        /// </summary>
        public void CompleteStory()
        {
            if (!IsComplete)
            {
                IsComplete = true;
                Story.IncrementNumCompletions(Id, 1);
            }
        }
        /// <summary>
        /// HashSet.Add returns false for an id already present, so duplicates neither change state
        /// nor save.
        /// </summary>
        public void CompleteStoryElement(string storyElementId)
        {
            if (CompletedStoryElements.Add(storyElementId))
            {
                Story.MakeDirty();
            }
        }

        /// <summary>
        /// Holds a key/value bag of ints and strings. Built with a parent and element id, it acts
        /// as a writer whose Dispose commits. Built from a copy or empty, it is detached and
        /// Dispose only blocks further use.
        /// </summary>
        public class NonserializedStoryData : IDisposable, IWGStoryReadableData, IWGStoryWritableData
        {
            public Dictionary<string, System.Object> Data = new Dictionary<string, System.Object>();
            bool IsDisposed = false;

            WGStory ParentStory;
            string ElementId;

            public NonserializedStoryData(NonserializedStoryData toCopy = null)
            { 
                if( toCopy != null ){
                    CopyFrom( toCopy );
                }
            }
            public NonserializedStoryData(string elementId, WGStory parentStory)
            { 
                ParentStory = parentStory;
                ElementId = elementId;
            }

            public bool CopyFrom(NonserializedStoryData toCopy)
            {
                // Compares both dictionaries as key-sorted pair sequences, so insertion order is
                // ignored; values compare with Equals, so a boxed int matches an equal int. The
                // copy below happens whether or not they differ.
                var result = !toCopy.Data.OrderBy(o => o.Key).SequenceEqual( Data.OrderBy(o => o.Key) );
                Data.Clear();
                foreach (var entry in toCopy.Data)
                {
                    var value = entry.Value;
                    // Strings are cloned through ICloneable; values that do not implement it, such
                    // as boxed ints, are added as they are.
                    var cloneableValue = value as ICloneable;
                    if( cloneableValue != null ) {
                        value = cloneableValue.Clone();
                    }
                    Data.Add(entry.Key, value);
                }
                return result;
            }

            /// <summary>
            /// A stored value of another type reads as missing and yields false with the default
            /// value; for example, a string stored under id makes TryReadInt fail.
            /// </summary>
            bool TryReadData<T>(string id, out T result)
                where T: ICloneable
            {
                object data;
                if (Data.TryGetValue(id, out data) && data is T)
                {
                    result = (T)data;
                    return true;
                }
                result = default(T);
                return false;
            }
            bool TryReadValueType<T>(string id, out T result)
                where T:struct
            {
                object data;
                if (Data.TryGetValue(id, out data) && data is T)
                {
                    result = (T)data;
                    return true;
                }
                result = default(T);
                return false;
            }
            /// <summary>
            /// Overwrites whatever is stored under id, whatever its type.
            /// </summary>
            void WriteData<T>(string id, T data)
                where T: ICloneable
            {
                if (Data.ContainsKey(id))
                {
                    Data[id] = data;
                }
                else
                {
                    Data.Add(id, data);
                }
            }
            void WriteValueType<T>(string id, T data)
                where T:struct
            {
                if (Data.ContainsKey(id))
                {
                    Data[id] = data;
                }
                else
                {
                    Data.Add(id, data);
                }
            }
            public bool TryReadInt(string id, out int result)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Story data already dispoased");
                }
                return TryReadValueType(id, out result);
            }
            public bool TryReadString(string id, out string result)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Story data already dispoased");
                }
                return TryReadData(id, out result);
            }

            public void WriteInt(string id, int value)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Story data already dispoased");
                }
                WriteValueType(id, value);
            }
            public void WriteString(string id, string value)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Story data already dispoased");
                }
                WriteData(id, value);
            }

            public void Dispose()
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Story data already dispoased");
                }
                IsDisposed = true;
                // Writes back only for writers made by WriteStoryElement, the only ones with both
                // a parent and an element id; a second Dispose throws.
                if (ParentStory != null && ElementId != null)
                {
                    ParentStory.WriteStoryData(ElementId, this);
                }

            }
        }
    }

}
