using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// Sits next to the OAuthManager and hands it the deep links the app is opened with, except the
    /// ones other features claim through IgnoreUrl.
    /// </summary>
    public class DeepLinkListener : MonoBehaviour
    {
        private readonly List<string> ignoredUrls = new List<string>();

        public void IgnoreUrl(string url)
        {
            ignoredUrls.Add(url);
        }

        private void OnEnable()
        {
            Application.deepLinkActivated += OnDeepLinkActivated;
        }

        private void OnDisable()
        {
            Application.deepLinkActivated -= OnDeepLinkActivated;
        }

        private void OnDeepLinkActivated(string url)
        {
            if (ignoredUrls.Any(url.StartsWith))
            {
                return;
            }
            GetComponent<OAuthManager>().OnRedirect(url);
        }
    }
}
