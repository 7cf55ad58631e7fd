/*
 * Fetches release lists over HTTP with UnityWebRequest. Each GetReleases overload builds a URL
 * from the injected endpoint and hands it to Get, which either throws or parses the body as a JSON
 * array. The stub answers with no request at all: empty arrays and a null release.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine.Networking;
using Zenject;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    /// <summary>
    /// Reads the releases as a JSON array from {endpoint}/{bundleId}[/{platform}].
    /// </summary>
    public class AppReleaseService : IAppReleaseService
    {
        [Inject] private AppReleaseServiceSettings settings;

        public async UniTask<AppReleaseInfo[]> GetReleases(string bundleId)
        {
            return await Get($"{settings.endpoint}/{bundleId}");
        }

        public async UniTask<AppReleaseInfo[]> GetReleases(string bundleId, string platform)
        {
            return await Get($"{settings.endpoint}/{bundleId}/{platform}");
        }

        public async UniTask<AppReleaseInfo> GetRelease(string bundleId, string platform, string version)
        {
            // The version match is an exact string comparison, so "1.2" does not match "1.2.0".
            // The result is null when nothing matches, and a failed request throws rather than
            // returning null.
            return (await GetReleases(bundleId, platform)).FirstOrDefault(release => release.version == version);
        }

        private static async UniTask<AppReleaseInfo[]> Get(string url)
        {
            using (var request = UnityWebRequest.Get(url))
            {
                await request.SendWebRequest().ToUniTask();
                // Any non-success result becomes an exception carrying the URL and the error text.
                // AppVersionManager.RefreshMinimalVersionAsync catches it, logs a warning and
                // keeps its known minimal version.
                if (request.result != UnityWebRequest.Result.Success)
                    throw new Exception($"{url}: {request.error}");
                // A null parse result becomes an empty array, so callers such as AppVersionManager
                // can run LINQ on it without a null check.
                return JsonArrayUtility.JsonArrayUtility.FromJsonArray<AppReleaseInfo>(request.downloadHandler.text) ?? new AppReleaseInfo[0];
            }
        }
    }

    /// <summary>
    /// Offline release service: no release is known, so no minimal version is ever set.
    /// </summary>
    public class AppReleaseServiceStub : IAppReleaseService
    {
        public UniTask<AppReleaseInfo[]> GetReleases(string bundleId) => UniTask.FromResult(new AppReleaseInfo[0]);

        /// <summary>
        /// The platform is ignored, so both overloads give the same empty array.
        /// </summary>
        public UniTask<AppReleaseInfo[]> GetReleases(string bundleId, string platform) => GetReleases(bundleId);

        public UniTask<AppReleaseInfo> GetRelease(string bundleId, string platform, string version) => UniTask.FromResult<AppReleaseInfo>(null);
    }
}
