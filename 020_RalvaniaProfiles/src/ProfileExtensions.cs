/*
 * Finds the first metadata of a type on a profile, returning default when none exists, or creates
 * one with T's parameterless constructor and appends it to the profile's metadata.
 */
using System.Linq;

namespace Ralvania.Profiles
{
    public static class ProfileExtensions
    {
        public static T Get<T>(this IProfile profile) where T : IProfileMetadata => profile.Metadata.OfType<T>().FirstOrDefault();

        public static T GetOrCreate<T>(this IProfile profile)
            where T : IProfileMetadata
        {
            var data = profile.Get<T>();

            if (data != null)
                return data;

            data = System.Activator.CreateInstance<T>();
            profile.Metadata.Add(data);

            return data;
        }
    }
}
