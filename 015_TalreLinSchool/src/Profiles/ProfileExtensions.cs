/*
 * Flags a profile as a debug one when its lowercased nickname contains either of two fixed words.
 */
using Ralvania.Profiles;

namespace TalreLin.School.Profiles
{
    public static class ProfileExtensions
    {
        public static bool IsDebugProfile(this IProfile profile)
        {
            return profile.Nickname.ToLower().Contains("valrovia") || profile.Nickname.ToLower().Contains("applause");
        }
    }
}
