/*
 * Builds the local file path for a profile's JSON data, with one folder per product under Unity's
 * persistent data directory.
 */
using System.IO;
using Ralvania.Profiles;
using UnityEngine;


namespace TalreLin.AccountServices.Profiles.Storage
{
    public static class ProfileStorageUtility
    {
        public static string ProfileStoragePath(IProfile profile, string product)
        {
            // For example, product "game" and profile Id 7 give
            // persistentDataPath/game/profile_7.json.
            return Path.Combine(Application.persistentDataPath, product, $"profile_{profile.Id}.json");
        }
    }
}
