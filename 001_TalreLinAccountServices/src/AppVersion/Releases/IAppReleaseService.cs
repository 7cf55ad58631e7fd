using Cysharp.Threading.Tasks;
using TalreLin.Backend;
using VALROVIA.Backend.LoginAccess;
using VALROVIA.Future;
using VALROVIA.Result;
using uniumlib.Optional;
using VALROVIA.Diagnostics;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    /// <summary>
    /// Looks up published release info by bundle id, optionally narrowed by platform and version.
    /// </summary>
    public interface IAppReleaseService
    {
        UniTask<AppReleaseInfo[]> GetReleases(string bundleId);
        UniTask<AppReleaseInfo[]> GetReleases(string bundleId, string platform);
        UniTask<AppReleaseInfo> GetRelease(string bundleId, string platform, string version);
    }
}
