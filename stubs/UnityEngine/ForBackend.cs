// Stands in for Unity's Application.deepLinkActivated (the app opened through a deep link, e.g. the OAuth redirect),
// written for this project from its callers (013 DeepLinkListener); UnityEngine.StandIn.DeepLink is the stand-in's way
// for the host and the tests to deliver such a link, as the operating system would.
using System;

namespace UnityEngine
{
    public static partial class Application
    {
        public static event Action<string> deepLinkActivated;

        internal static void RaiseDeepLinkActivated(string url) => deepLinkActivated?.Invoke(url);
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>Not part of Unity's API: the operating system opening the app with a deep link.</summary>
    public static class DeepLink
    {
        public static void Open(string url) => Application.RaiseDeepLinkActivated(url);
    }
}
