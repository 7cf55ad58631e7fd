/*
 * Fallback IBrowser that hands every URL to Application.OpenURL and ignores both flags. Dismiss
 * and ClearBrowsingData do nothing.
 */
using UnityEngine;

namespace Ralvania.Browser
{
    public class DefaultBrowser : IBrowser
    {
        public void OpenURL(string url, bool autoClose = false, bool fullscreen = false)
        {
            Application.OpenURL(url);
        }

        public void Dismiss()
        {

        }

        public void ClearBrowsingData()
        {
            
        }
    }
}
