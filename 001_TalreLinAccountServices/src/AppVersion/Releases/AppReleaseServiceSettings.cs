using System;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    /// <summary>
    /// Where the release list is read from; useStub keeps the app offline (no release, never outdated).
    /// </summary>
    [Serializable]
    public class AppReleaseServiceSettings
    {
        public bool useStub = true;
        public string endpoint;
    }
}
