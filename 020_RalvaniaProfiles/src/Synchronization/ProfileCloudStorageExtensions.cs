/*
 * Builds a profile's cloud path as id/application identifier/resource; id "5" and resource "save"
 * give "5/<identifier>/save".
 */
using UnityEngine;

namespace Ralvania.Profiles.Synchronization
{
    public static class ProfileCloudStorageExtensions
    {
        public static string GetCloudResourcePath(this IProfile profile, string resource) 
            => $"{profile.Id}/{Application.identifier}/{resource}";
    }
}
