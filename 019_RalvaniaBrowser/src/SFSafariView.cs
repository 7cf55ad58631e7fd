/*
 * Static methods that mirror the three IBrowser operations. SFSafariViewBrowser forwards its calls
 * to them.
 */
namespace Ralvania.Browser
{
    public static class SFSafariView
    {
        public static void LaunchUrl(string url, bool autoClose, bool fullscreen)
        {

        }

        public static void Dismiss()
        {
            
        }

        public static void ClearBrowsingData()
        {

        }
    }
}
