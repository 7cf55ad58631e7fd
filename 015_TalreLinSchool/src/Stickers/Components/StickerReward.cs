/*
 * Holds a list of stickers and a list of tag strings. Their add and remove methods check
 * membership first and throw ArgumentException on a duplicate add or a missing remove, so these
 * methods never insert the same entry twice. Each list is created on first access if its
 * serialized field is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.School.Stickers.Components
{
    public class StickerReward : StickerComponent
    {
        /// <summary>
        /// FormerlySerializedAs lets data saved under the old field names rewards and rewardTags
        /// load into these fields.
        /// </summary>
        [FormerlySerializedAs("rewards")]
        [SerializeField]
        private List<Sticker> stickers;
        
        [FormerlySerializedAs("rewardTags")]
        [SerializeField]
        private List<string> stickerTags;

        public List<Sticker> Stickers => stickers ?? (stickers = new List<Sticker>());
        
        public List<string> StickerTags => stickerTags ?? (stickerTags = new List<string>());

        public void AddSticker(Sticker sticker)
        {
            if(ContainsSticker(sticker))
            {
                throw new ArgumentException("Sticker " + sticker.name + " is already contained");
            }

            Stickers.Add(sticker);
        }
        
        public void RemoveSticker(Sticker sticker)
        {
            if(!ContainsSticker(sticker))
            {
                throw new ArgumentException("Sticker " + sticker.name + " is not contained");
            }
            
            // List.Remove drops the first equal entry, which is the only one when all entries came
            // through AddSticker.
            Stickers.Remove(sticker);
        }

        public bool ContainsSticker(Sticker sticker)
        {
            return Stickers.Contains(sticker);
        }

        public void AddStickerTag(string tag)
        {
            if(ContainsStickerTag(tag))
            {
                throw new ArgumentException("Tag " + tag + " is already contained");
            }

            StickerTags.Add(tag);
        }

        public void RemoveStickerTag(string tag)
        {
            if(!ContainsStickerTag(tag))
            {
                throw new ArgumentException("Tag " + tag + " is not contained");
            }

            StickerTags.Remove(tag);
        }

        public bool ContainsStickerTag(string tag)
        {
            return StickerTags.Contains(tag);
        }
    }
}
