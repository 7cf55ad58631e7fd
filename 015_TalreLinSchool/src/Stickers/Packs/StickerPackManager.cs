/*
 * Loads sticker pack definitions from a five-column CSV, picks the stickers each pack offers, and
 * persists each pack's glimpsed and recollected flags under one storage key. Initialize loads the
 * definitions before the saved state, because SetState can only address packs that already exist.
 * Each added pack's events are routed to SaveState, so any flag change made with update enabled
 * writes the whole state back at once. StickerPackManagerState and StickerPackState are the
 * serialized form: a list of name-and-flags entries built by GetState and applied by SetState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Utilities;
using VALROVIA.Core;
using VALROVIA.Persistence;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Utilities;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace TalreLin.School.Stickers.Packs
{
    /// <summary>
    /// Packs is created lazily, so a deserialized state with a missing list still behaves as empty.
    /// Equality compares entries in order, so the same packs listed in another order are unequal.
    /// </summary>
    [Serializable]
    public class StickerPackManagerState : IEquatable<StickerPackManagerState>
    {
        [SerializeField]
        private List<StickerPackState> packs;

        [JsonIgnore]
        public List<StickerPackState> Packs => packs ?? (packs = new List<StickerPackState>());

        /// <summary>
        /// Counts entries flagged recollected; for example, three entries with two recollected give
        /// 2.
        /// </summary>
        [JsonIgnore]
        public int Progression => Packs.Count(state => state.recollected);

        public bool Equals(StickerPackManagerState other)
        {
            return Packs.SequenceEqual(other.Packs);
        }

        public override bool Equals(object obj)
        {
            var state = obj as StickerPackManagerState;
            return state != null && Equals(state);
        }

        public override int GetHashCode()
        {
            return Packs.GetHashCode();
        }
    }
    
    [Serializable]
    public struct StickerPackState : IEquatable<StickerPackState>
    {
        public string name;
        public bool glimpsed;
        public bool recollected;

        public bool Equals(StickerPackState other)
        {
            return name == other.name
                && glimpsed == other.glimpsed
                && recollected == other.recollected;
        }

        public override bool Equals(object obj)
        {
            return obj is StickerPackState state && Equals(state);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The 397 multiplier mixes the fields. unchecked lets the product wrap on overflow
                // rather than throw.
                return (((name != null ? name.GetHashCode() : 0) * 397) ^ glimpsed.GetHashCode()) * 397 ^ recollected.GetHashCode();
            }
        }
    }
    public class StickerPackManager : IInitializable, IStateable<StickerPackManagerState>
	{
		[System.Serializable]
		public class Settings
		{
			public TextAsset stickerPacks;
		}

		[Inject(Id = "Profile")]
		private IFullDataStorage dataStorage;

        [Inject]
        private readonly StickerManager stickerManager;

        [Inject]
        private Settings settings;

        /// <summary>
        /// The ordered list and the name map are kept in step by Add, Remove and Clear. The list
        /// keeps load order, which GetState and population follow.
        /// </summary>
        private readonly List<StickerPack> stickerPacks = new List<StickerPack>();

        public IEnumerable<StickerPack> StickerPacks
        {
            get { return stickerPacks; }
        }

        public Settings Setting
        {
            get { return settings; }
            set { settings = value; }
        }

        private readonly Dictionary<string, StickerPack> stickerPackMap = new Dictionary<string, StickerPack>();

        public const string StorageKey = "Stickers/Packs";

        /// <summary>
        /// Parameterless constructor for the container, which then fills the injected fields. The
        /// other constructor builds the manager by hand with a given StickerManager.
        /// </summary>
        [Inject]
        public StickerPackManager()
        {
        }

        public StickerPackManager(StickerManager stickerManager)
        {
            this.stickerManager = stickerManager;
        }

        public void Initialize()
        {
            LoadStickerPackBundle();
            LoadState();
        }
        
        public StickerPack GetStickerPack(string stickerPack)
        {
            // A plain dictionary lookup: an unknown name throws KeyNotFoundException, so callers
            // test ContainsStickerPack(string) first, as SetState does.
            return stickerPackMap[stickerPack];
        }

        public bool ContainsStickerPack(string stickerPack)
        {
            return stickerPackMap.ContainsKey(stickerPack);
        }

        public bool ContainsStickerPack(StickerPack stickerPack)
        {
            return stickerPacks.Contains(stickerPack);
        }

        public int GetStickerPackCount()
        {
            return stickerPacks.Count;
        }

        public void AddStickerPack(StickerPack stickerPack)
        {
            // The check is by instance in the list, not by name. Adding a different pack with an
            // existing name replaces the map entry while both packs stay in the list.
            if ( ContainsStickerPack(stickerPack) )
            {
                throw new ArgumentException("The sticker pack " + stickerPack + " is already contained");
            }

            stickerPackMap[stickerPack.name] = stickerPack;
            stickerPacks.Add(stickerPack);

            // Both events route to SaveState, so a flag change on any added pack writes the state
            // to storage.
            stickerPack.onRecollected += OnStickerPackChanged;
            stickerPack.onGlimpsed += OnStickerPackChanged;
        }

        public bool RemoveStickerPack( StickerPack stickerPack )
        {
            // Looks the pack up by name, but removes the given instance from the list and detaches
            // its save handlers.
            if (stickerPackMap.ContainsKey(stickerPack.name))
            {
                stickerPackMap.Remove(stickerPack.name);
                stickerPacks.Remove(stickerPack);
                stickerPack.onRecollected -= OnStickerPackChanged;
                stickerPack.onGlimpsed -= OnStickerPackChanged;
                return true;
            }

            return false;
        }

        public void ClearStickerPacks()
        {
            stickerPackMap.Clear();
            stickerPacks.Clear();
        }
        
        /// <summary>
        /// Returns the sticker packs which are unlocked by the specified threshold, have not been recollected yet
        /// and have sticker choices available.
        /// </summary>
        public IEnumerable<StickerPack> ObtainStickerPacksToRecollect(int threshold, IEnumerable<Sticker> exclusions = null)
        {
            // Concat is lazy, so when exclusions is given, the Where re-runs each time exclusions
            // is enumerated. Stickers picked for packs earlier in this loop are therefore excluded
            // from later packs too.
            exclusions = exclusions?.Concat(StickerPacks.Where(p => p.IsPopulated()).SelectMany(p => p.StickersPopulated));
            // As an iterator, this runs nothing until the caller enumerates. Packs are picked, and
            // empty ones flagged, one step at a time as results are pulled.
            foreach(var stickerPack in stickerPacks)
            {
                if(stickerPack.unlockThreshold <= threshold && !stickerPack.GetRecollected())
                {
                    // A pack is picked once and keeps that pick on later calls until
                    // StickersPopulated is replaced.
                    if(!stickerPack.IsPopulated())
                    {
                        PopulateStickerPack(stickerPack, exclusions);
                    }
                    //Should Return
                    if(stickerPack.StickersPopulated.Count > 0)
                    {
                        yield return stickerPack;
                    }
                    else
                    {
                        // A pack left with no stickers is marked glimpsed and recollected with
                        // events. If either flag changes, this triggers SaveState, and the pack no
                        // longer appears in later results.
                        Debug.Log("Empty sticker pack: " + stickerPack.name);
                        stickerPack.SetGlimpsed(true, true);
                        stickerPack.SetRecollected(true, true);
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the pick in three steps: one random sticker per tag; then each explicit sticker
        /// that is neither excluded nor tagged with an excluded tag; then every forced sticker,
        /// with no check. The result is stored on the pack and returned.
        /// </summary>
        private IEnumerable<Sticker> PopulateStickerPack(StickerPack stickerPack, IEnumerable<Sticker> exclusions = null, IEnumerable<string> exclusionTags = null)
        {
            var stickers = new List<Sticker>();

            //Check null parameters
            if(exclusions == null)
            {
                exclusions = Enumerable.Empty<Sticker>();
            }
            if(exclusionTags == null)
            {
                exclusionTags = Enumerable.Empty<string>();
            }

            //Fetch new stickers
            foreach(var tag in stickerPack.stickerTags)
            {
                // Passing exclusions plus the stickers chosen so far keeps two tags from yielding
                // the same sticker. A null result is skipped.
                var sticker = stickerManager.GetRandomSticker(tag, exclusions.Concat(stickers), exclusionTags);
                if(sticker != null)
                {
                    stickers.Add(sticker);
                }
            }
            foreach(var sticker in stickerPack.stickers)
            {        
                // Count() <= 0 means the sticker shares no tag with exclusionTags.
                if(!exclusions.Concat(stickers).Contains(sticker)
                && sticker.Tags.Intersect(exclusionTags).Count() <= 0)
                {
                    stickers.Add(sticker);
                }
            }

            //Add forced stickers to pack
            stickers.AddRange(stickerPack.stickersForced);

            stickerPack.StickersPopulated = stickers;
            return stickers;
        }

        public void LoadStickerPackBundle(bool ignoreIfUnexistingFile = false)
        {
            LoadStickerPackBundle(settings.stickerPacks, ignoreIfUnexistingFile);
        }

        public void LoadStickerPackBundle(TextAsset dataBaseFile, bool ignoreIfUnexistingFile)
        {
            // Replaces any previously loaded packs rather than merging with them.
            ClearStickerPacks();
            
            BugFix.ReportIf( settings == null,                "StickerPackManager.LoadStickerPackBundle, settings is null."     );
            BugFix.ReportIf( dataBaseFile == null,             "StickerPackManager.LoadStickerPackBundle, dataBaseFile is null."  );
            BugFix.ReportIf( stickerManager == null,  "StickerPackManager.LoadStickerPackBundle, stickerManager is null.");
            
            var readerCommon = new CSVReader(dataBaseFile.text, dataBaseFile.name);
            // The columns are: 0 name, 1 unlock threshold, 2 explicit sticker ids, 3 tags, 4
            // forced sticker ids. The lists in columns 2 to 4 are comma-separated.
            if (readerCommon.Columns != 5) // Require 5 columns for sticker packs
            {
                throw new ParsingException("Wrong number of column in " + dataBaseFile.name);
            }

            // Starts at 1 so the header line is skipped. Error messages add 1 to report a
            // one-based line number.
            for (int lineIndex = 1; lineIndex < readerCommon.Lines; ++lineIndex)
            {
                if (readerCommon.CheckEmptyCellInLine(lineIndex, new[] { 0, 1 }))
                {
                    throw new ParsingException("Wrong number of cells at line " + (lineIndex + 1) + " " +  dataBaseFile.name);
                }

                // int.Parse throws FormatException when the threshold cell is not an integer,
                // which aborts the load with only the earlier packs added.
                var stickerPack = new StickerPack 
                { 
                    name = readerCommon[lineIndex, 0],
                    unlockThreshold = int.Parse(readerCommon[lineIndex, 1])
                };

                BugFix.ReportIf( readerCommon[lineIndex, 2] == null,               "StickerPackManager.LoadStickerPackBundle, readerCommon[lineIndex, 2] is null.  lineIndex:" + lineIndex );
                var explicitStickers = readerCommon[lineIndex, 2].Split(',').ToList();
                // Splitting "a,,b" or an empty cell yields empty entries; removing them leaves
                // ["a","b"] or nothing.
                explicitStickers.RemoveAll(s => s.Length == 0); // Test for empty strings
                foreach (var explicitSticker in explicitStickers)
                {
                    // Ids unknown to StickerManager are logged and left out, so its stickers must
                    // already be loaded when this runs.
                    var stickerRef = stickerManager.GetSticker(explicitSticker);
                    if (stickerRef != null)
                    {
                        stickerPack.stickers.Add(stickerRef);
                    }
                    else
                    {
                        Debug.LogWarning("Sticker '" + explicitSticker + "' fo sticker pack '" + stickerPack.name + "' not found");
                    }
                }

                BugFix.ReportIf( readerCommon[lineIndex, 3] == null, "StickerPackManager.LoadStickerPackBundle, readerCommon[lineIndex, 3] is null. lineIndex:" + lineIndex );
                stickerPack.stickerTags = readerCommon[lineIndex, 3].Split(',').ToList(); 
                stickerPack.stickerTags.RemoveAll(s => s.Length == 0); // Test for empty strings

                BugFix.ReportIf( readerCommon[lineIndex, 4] == null, "StickerPackManager.LoadStickerPackBundle, readerCommon[lineIndex, 4] is null. lineIndex:" + lineIndex );
                var forcedStickers = readerCommon[lineIndex, 4].Split(',').ToList();
                forcedStickers.RemoveAll(s => s.Length == 0); // Test for empty strings
                foreach (var forcedSticker in forcedStickers)
                {
                    var stickerRef = stickerManager.GetSticker(forcedSticker);
                    if (stickerRef != null)
                    {
                        stickerPack.stickersForced.Add(stickerRef);
                    }
                    else
                    {
                        Debug.LogWarning("Sticker id forced '" + forcedSticker + "' fo sticker pack '" + stickerPack.name + "' not found");
                    }
                }

                // Registering also subscribes the save handlers, so flag changes from this point
                // on are persisted.
                AddStickerPack(stickerPack);
            }
        }
        
        public void SetState(StickerPackManagerState state)
        {
            // Flags are set with update=false, so restoring fires no events and does not write
            // back to storage. Packs with no entry keep their current flags.
            foreach(var packState in state.Packs)
            {
                if(!ContainsStickerPack(packState.name))
                {
                    Debug.LogWarning($"The state of the pack {packState.name} cannot be set because no sticker pack definition found with that name");
                    continue;
                }
                var stickerPack = GetStickerPack(packState.name);
                stickerPack.SetGlimpsed(packState.glimpsed, false);
                stickerPack.SetRecollected(packState.recollected, false);
            }
        }

        public StickerPackManagerState GetState()
        {
            // Builds a fresh snapshot in list order, one entry per loaded pack.
            var state = new StickerPackManagerState();
            foreach (var pack in StickerPacks)
            {
                state.Packs.Add(new StickerPackState
                {
                    name = pack.name,
                    glimpsed = pack.GetGlimpsed(),
                    recollected = pack.GetRecollected()
                });
            }

            return state;
        }

        public void LoadState()
        {
            // With no saved entry, the packs keep the flags they were loaded with.
            if( dataStorage.HasKey( StorageKey ) )
            {
                SetState(dataStorage.GetSafe<StickerPackManagerState>(StorageKey));
            }
        }

        public void SaveState()
        {
            dataStorage.Set(StorageKey, GetState());
        }

        public void ClearState()
        {
            // Resets flags without events, so storage still holds the old state until SaveState
            // runs.
            foreach(var pack in stickerPacks)
            {
                pack.SetGlimpsed(false, false);
                pack.SetRecollected(false, false);
            }
        }

        private void OnStickerPackChanged(StickerPack stickerPack)
        {
            SaveState();
        }
        
        /// <summary>
        /// A diagnostic pass that checks whether every sticker can be obtained. It populates every
        /// pack regardless of threshold or recollected flag, overwriting existing picks, then adds
        /// stickers reachable through reward components. It logs the lists and returns true when
        /// the obtained count equals the total.
        /// </summary>
        public bool CheckStickerPacksCompletion(IEnumerable<Sticker> collected = null)
        {
            if(collected == null)
            {
                collected = Enumerable.Empty<Sticker>();
            }

            // All package for count
            var finalMessage = "Empty Packages: ";
            foreach(var stickerPack in stickerPacks)
            {
                // Each pack excludes what earlier packs already took. collected grows as a lazy
                // Concat chain, so every later Contains walks the whole chain again.
                collected = collected.Concat(PopulateStickerPack(stickerPack, collected));
                if(stickerPack.StickersPopulated.Count == 0)
                finalMessage += stickerPack.name + ", ";
            }

            finalMessage += "\nEmpty Packages: " + stickerPacks.FindAll(p => p.IsPopulated() && p.StickersPopulated.Count == 0).Count;
            Debug.Log(finalMessage);

            //Find non unlockable stickers by looking for other ways to collect them
            var leftOvers = new List<Sticker>();
            foreach(var sticker in stickerManager.Stickers)
            {
                var collection = sticker.GetComponent<Components.StickerCollection>();
                var reward = sticker.GetComponent<Components.StickerReward>();
                // Only stickers that carry both a collection and a reward component are searched
                // for further stickers.
                if(collection && reward)
                {
                    //Look for rewards
                    foreach(var tag in reward.StickerTags)
                    {
                        // One random reward pick per tag, so the result can vary between runs.
                        var s = stickerManager.GetRandomSticker(tag, collected, null);
                        if( s && !collected.Concat(leftOvers).Contains(s))
                        {
                            leftOvers.Add(s);
                        }
                    }
                    foreach(var s in reward.Stickers)
                    {
                        if( s && !collected.Concat(leftOvers).Contains(s))
                        {
                            leftOvers.Add(s);
                        }
                    }
                }
            }

            collected = collected.Concat(leftOvers);
            // A lazy query, re-evaluated by each Count() and foreach below.
            var controlGroup = stickerManager.Stickers.Where(s => !collected.Contains(s));   
            
            finalMessage = $"Uncollected ({controlGroup.Count()}/{stickerManager.Stickers.Count()}): ";
            {
                foreach(var sticker in controlGroup)
                {
                    finalMessage += sticker.name + ",";
                }
                Debug.Log(finalMessage);
            }
            finalMessage = $"Collected ({collected.Count()}/{stickerManager.Stickers.Count()}): ";
            {
                foreach(var sticker in collected)
                {
                    finalMessage += sticker.name + ", ";
                }
                Debug.Log(finalMessage);
            }

            // Compares counts only; for example, 40 obtained of 40 stickers returns true.
            return collected.Count() == stickerManager.Stickers.Count();
        }
    }
}
