/*
 * Holds an ordered list of avatar sprites as a Unity asset and answers lookups on it by position,
 * by sprite, by name or at random; a sprite's position in the list is the index that other views
 * step through.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Views
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Profiles/Create ProfileAvatarBundle", fileName = "ProfileAvatarBundle")]
    public class ProfileAvatarBundle : ScriptableObject
    {
        [SerializeField]
        public List<Sprite> avatarSprites;

        public IEnumerable<Sprite> Avatars => avatarSprites;

        /// <summary>
        /// First throws when the list is empty.
        /// </summary>
        public Sprite AvatarDefault => avatarSprites.First();

        public Sprite GetRandomAvatar()
        {
            // The int overload of Random.Range excludes its upper bound, so the result is a valid
            // index for any non-empty list.
            return avatarSprites[Random.Range(0, avatarSprites.Count)];
        }

        public Sprite GetAvatarAt(int index)
        {
            return avatarSprites[index];
        }

        public int GetAvatarIndex(Sprite avatar)
        {
            for (int i = 0; i < avatarSprites.Count; i++)
            {
                if (avatarSprites[i] == avatar)
                {
                    return i;
                }
            }
            // No match returns 0, so a miss falls back to the first sprite.
            return 0;
        }

        public int GetAvatarIndex(string avatar)
        {
            for (int i = 0; i < avatarSprites.Count; i++)
            {
                if (avatarSprites[i].name == avatar)
                {
                    return i;
                }
            }
            return 0;
        }

        public Sprite GetAvatar(string avatar)
        {
            // Unlike GetAvatarIndex, a missing name gives null here instead of the first sprite.
            return avatarSprites.FirstOrDefault(a => a.name == avatar);
        }   
    }
}
