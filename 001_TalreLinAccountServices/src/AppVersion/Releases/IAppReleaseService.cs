/*
 * Asynchronously looks up app release information by bundle id, optionally narrowed to a platform,
 * or fetches a single release by platform and version.
 */
using Cysharp.Threading.Tasks;
using VALROVIA.Diagnostics;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    public interface IAppReleaseService
    {
        UniTask<AppReleaseInfo[]> GetReleases(string bundleId);
        UniTask<AppReleaseInfo[]> GetReleases(string bundleId, string platform);
        UniTask<AppReleaseInfo> GetRelease(string bundleId, string platform, string version);
    }
}
