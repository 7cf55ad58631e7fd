using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.PhotoMemory
{
    [Serializable]
    public class PhotoMemoryChapter
    {
        public string name;
        public Sprite image = null;
        public string title;
        public string text;

        public List<PhotoMemory> memories;

        // global page number of first page in this chapter
        private int startPage;

        public int StartPage
        {
            get { return startPage; }
            set { this.startPage = value; }
        }

        /// <summary>
        /// The cover page holds two memories and each later page holds four, e.g. 0 memories give 1
        /// page, 3 give 2 pages, 7 give 3 pages.
        /// </summary>
        public int GetNumberPages()
        {
            return Mathf.CeilToInt((float) (this.memories.Count + 2) / 4.0f);
        }

        /**
         * Exception: subPage counts on order the PhotoMemories appear.
         * The starting and ending dates of each chapter are managed by the PhotoMemory Unity serialized fields
         */
        public void GetLeftPhotoMemories(int subPage, List<PhotoMemory> photos)
        {
            photos.Clear();

            if (subPage == 0)
            {
                // no photo memories on left side of cover page
                return;
            }

            // Memories 2 and 3 go on the left side of page 1 and memories 6 and 7 on page 2; the
            // indices follow the order in the list.
            if (memories.Count > 2 + (subPage - 1) * 4)
            {
                photos.Add(memories[0 + 2 + (subPage - 1) * 4]);
            }

            if (memories.Count > 2 + (subPage - 1) * 4 + 1)
            {
                photos.Add(memories[1 + 2 + (subPage - 1) * 4]);
            }
        }

        public void GetRightPhotoMemories(int subPage, List<PhotoMemory> photos)
        {
            photos.Clear();

            if (subPage == 0)
            {
                // right side of cover page
                if (memories.Count > 0)
                {
                    photos.Add(memories[0]);
                }

                if (memories.Count > 1)
                {
                    photos.Add(memories[1]);
                }
                return;
            }

            // On the right side of page 1 are memories 4 and 5, then memories 8 and 9 on page 2.
            if (memories.Count > 4 + (subPage - 1) * 4)
            {
                photos.Add(memories[0 + 4 + (subPage - 1) * 4]);
            }

            if (memories.Count > 4 + (subPage - 1) * 4 + 1)
            {
                photos.Add(memories[1 + 4 + (subPage - 1) * 4]);
            }
        }
    }
}
