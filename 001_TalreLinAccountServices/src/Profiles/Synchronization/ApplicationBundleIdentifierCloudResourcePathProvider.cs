/*
 * Builds a profile's cloud path by joining the value BuildEnv holds under BUILD_BUNDLE_ID, a slash
 * and the resource name; the profile argument is not used.
 */
using UnityEngine;
using Zenject;
using Ralvania.Profiles;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    public class ApplicationBundleIdentifierCloudResourcePathProvider : IProfileCloudResourcePathProvider
    {
        public string GetRemoteResourcePath(IProfile profile, string resource)
        {
            return BuildEnv.instance.GetPref("BUILD_BUNDLE_ID") + "/" + resource;
        }
    }
}
