/*
 * Maps a profile and a resource name to the remote cloud path of that resource.
 */
using TalreLin.AccountServices.Profiles.Synchronization;
using Ralvania.Profiles;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    public interface IProfileCloudResourcePathProvider
    {
        string GetRemoteResourcePath(IProfile profile, string resource);
    }
}
