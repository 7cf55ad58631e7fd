/*
 * IBrowser that passes each call, with its arguments unchanged, to the matching static
 * SFSafariView method. It keeps no state of its own.
 */
namespace Ralvania.Browser
{
    public class SFSafariViewBrowser : IBrowser
    {
        public void OpenURL(string url, bool autoClose, bool fullscreen)
        {
            SFSafariView.LaunchUrl(url, autoClose, fullscreen);
        }

        public void Dismiss()
        {
            SFSafariView.Dismiss();
        }

        public void ClearBrowsingData()
        {
            SFSafariView.ClearBrowsingData();
        }
    }
}
