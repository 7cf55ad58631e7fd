/*
 * Describes one sticker pack: its candidate stickers and tags read from data, the stickers
 * actually picked for it, and two flags, glimpsed and recollected. Changing a flag raises the
 * matching event only when asked to and only on a real change. A listener therefore reacts to live
 * changes, while restores can pass update=false to stay silent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Stickers.Packs
{
    public class StickerPack
    {
        public event StickerPackEvent onRecollected;
        public event StickerPackEvent onGlimpsed;
        
        public readonly List<Sticker> stickers = new List<Sticker>();
        public List<string> stickerTags = new List<string>();
        public readonly List<Sticker> stickersForced = new List<Sticker>();

        public List<Sticker> StickersPopulated
        {
            get { return stickersPopulated; }
            set { stickersPopulated = value; }
        }

        /// <summary>
        /// Null until a pick is made. An empty list still counts as populated, so IsPopulated only
        /// tells whether picking has happened.
        /// </summary>
        private List<Sticker> stickersPopulated;

        public string name;
        public int unlockThreshold;

        private bool recollected = false;
        private bool glimpsed = false;

        /// <summary>
        /// Set recollected state
        /// </summary>
        /// <param name="update">Should trigger event</param>
        public void SetRecollected(bool recollected, bool update = true)
        {
            // Computed before the field is overwritten, because the comparison needs the old
            // value. The new value is stored even when no event fires.
            var shouldTrigger = update && onRecollected != null && recollected != this.recollected;
            this.recollected = recollected;
            if (shouldTrigger)
            {
                onRecollected.Invoke(this);
            }
        }

        public bool GetRecollected()
        {
            return recollected;
        }

        /// <summary>
        /// Has Stickers
        /// </summary>
        public bool IsPopulated()
        {
            return stickersPopulated != null;
        }

        /// <summary>
        /// Set if sticker has been glimpsed, CAN TRIGGER UPDATE
        /// </summary>
        /// <param name="update">Should trigger event</param>
        public void SetGlimpsed(bool glimpsed, bool update = true)
        {
            var shouldTrigger = update && onGlimpsed != null && glimpsed != this.glimpsed;
            this.glimpsed = glimpsed;
            if (shouldTrigger)
            {
                onGlimpsed.Invoke(this);
            }
        }

        /// <summary>
        /// Has sticker been glimpsed (include being recollected)
        /// </summary>
        public bool GetGlimpsed()
        {
            return glimpsed;
        }

        public Sticker GetRandomSticker()
        {
            // Random.Range with int bounds excludes the maximum, so indices run from 0 to Count-1.
            // An empty list yields index 0, and the lookup throws.
            return stickers[UnityEngine.Random.Range(0, stickers.Count)];
        }

        public delegate void StickerPackEvent(StickerPack stickerPack);
    }
}
