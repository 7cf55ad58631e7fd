/*
 * ScriptableObject asset that lays out chapters of photo memories as one flat sequence of pages
 * and can replace their texts with localized ones. Page counts come from each chapter's
 * GetNumberPages. Initialize stores running start pages, while GetChapter and GetPageNumber walk
 * the chapters again and sum pages as they go. Localization keys are built from the asset name,
 * the chapter index and the memory index, so DumpLocalizationEntries and Localize agree only while
 * the chapter and memory order stays unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Activities.Time_MiniGame.PhotoMemory
{
    [CreateAssetMenu(fileName = "PhotoMemoryAlbum", menuName = "TalreLin/School/Time Game/PhotoMemoryAlbum", order = 1)]
    public class PhotoMemoryAlbum : ScriptableObject
    {
        public List<PhotoMemoryChapter> chapters;
        public bool extractLocalizedFields = false;

        /// <summary>
        /// Scratch list reused by GetPageNumber to receive each page side's memories, so the search
        /// allocates no list per page; the chapter methods clear and refill it on each call.
        /// </summary>
        private readonly List<PhotoMemory> photosTemp = new List<PhotoMemory>();

        public void Initialize()
        {
            int page = 0;
            foreach (PhotoMemoryChapter chapter in chapters)
            {
                // Example: chapters of 3 and 5 pages get start pages 0 and 3.
                chapter.StartPage = page;
                page += chapter.GetNumberPages();
            }
        }

        public PhotoMemoryChapter GetChapter(int page)
        {
            int first = 0;
            int span = 0;
            foreach (PhotoMemoryChapter chapter in chapters)
            {
                span = chapter.GetNumberPages();
                // A chapter covers pages first to first+span-1. With spans 3 and 5, page 4 falls
                // in the second chapter. A negative page or one past the end returns null.
                if (first <= page && first + span - 1 >= page)
                {
                    return chapter;
                }
                first += chapter.GetNumberPages();
            }

            return null;
        }

        public int GetNumberPages()
        {
            int total = 0;
            foreach (PhotoMemoryChapter chapter in chapters)
            {
                total += chapter.GetNumberPages();
            }

            return total;
        }

        /// <summary>
        /// Checks the left side, then the right side, of every page in order and returns the global
        /// page of the first match, or -1. Matching is by reference, since PhotoMemory does not
        /// override Equals.
        /// </summary>
        public int GetPageNumber(PhotoMemory photo)
        {
            int first = 0;
            int span = 0;
            foreach (PhotoMemoryChapter chapter in chapters)
            {
                span = chapter.GetNumberPages();
                for (int pageNumber = 0; pageNumber < span; pageNumber++)
                {
                    chapter.GetLeftPhotoMemories(pageNumber, this.photosTemp);
                    if (this.photosTemp.Contains(photo))
                    {
                        return first + pageNumber;
                    }

                    chapter.GetRightPhotoMemories(pageNumber, this.photosTemp);
                    if (this.photosTemp.Contains(photo))
                    {
                        return first + pageNumber;
                    }
                }

                first += chapter.GetNumberPages();
            }

            return -1;
        }

        public void OnEnable()
        {
        }

        /** This can be used to fill Localization content excel sheet*/
        public void DumpLocalizationEntries()
        {
            string localization = "";

            for (int i = 0; i < this.chapters.Count; i++)
            {
                PhotoMemoryChapter chapter = this.chapters[i];

                // Keys are this prefix plus a field name, for example ending in Chapter_1.title or
                // Chapter_1.memory_0.description.
                string prefix = "Gym.Activity.TimeMiniGame." + this.name + ".Chapter_" + i + ".";
                localization += prefix + "title=" + chapter.title + "\n";
                localization += prefix + "text=" + chapter.text + "\n";
                for (int j = 0; j < chapter.memories.Count; j++)
                {
                    PhotoMemory memory = chapter.memories[j];
                    string prefix2 = "memory_" + j + ".";
                    localization += prefix + prefix2 + "description=" + memory.description + "\n";
                    localization += prefix + prefix2 + "unveiledDescription=" + memory.unveiledDescription + "\n";
                }
            }

            // Output goes only to the Unity log, as one key=value line per field.
            Debug.Log("Dump: \n" + localization);
        }

        public void Localize()
        {
            for (int i = 0; i < this.chapters.Count; i++)
            {
                PhotoMemoryChapter chapter = this.chapters[i];

                string prefix = "Gym.Activity.TimeMiniGame." + this.name + ".Chapter_" + i + ".";
                // Overwrites the serialized strings on this asset's chapters and memories with
                // whatever LegacyLocalizationManager.Get returns for each key.
                chapter.title = LegacyLocalizationManager.Get(prefix + "title");
                chapter.text = LegacyLocalizationManager.Get(prefix + "text");
                for (int j = 0; j < chapter.memories.Count; j++)
                {
                    PhotoMemory memory = chapter.memories[j];
                    string prefix2 = "memory_" + j + ".";
                    memory.description = LegacyLocalizationManager.Get(prefix + prefix2 + "description");
                    memory.unveiledDescription = LegacyLocalizationManager.Get(prefix + prefix2 + "unveiledDescription");
                }
            }
        }
    }
}
