using System;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    /// <summary>
    /// One published release of the app, with the oldest version that may still run next to it.
    /// </summary>
    [Serializable]
    public class AppReleaseInfo
    {
        public string bundleId;
        public string platform;
        public string version;
        public string minimalVersion;
    }
}
