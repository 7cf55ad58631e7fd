/*
 * Builds count profiles with consecutive numeric ids from idFrom and nicknames prefix plus index;
 * (3, 5, "p") gives ids 5, 6, 7 and nicknames p0, p1, p2.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvania.Profiles
{
    public static class ProfileTestUtility
    {
        public static List<Profile> GenerateProfileSet(int count, int idFrom = 0, string nicknamePrefix = "")
        {
            return Enumerable.Range(0, count)
                .Select(i => new Profile((idFrom + i).ToString(), nicknamePrefix + i.ToString()))
                .ToList();
        }
    }
}
