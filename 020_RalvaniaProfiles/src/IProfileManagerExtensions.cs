/*
 * Adds the profile, then selects it; with ProfileManager, selecting first would throw because
 * Current requires membership.
 */
namespace Ralvania.Profiles
{
    public static class IProfileManagerExtensions
    {
        public static void AddAndSelect(this IProfileManager manager, IProfile profile)
        {
            manager.Add(profile);

            manager.Current = profile;
        }
    }
}
