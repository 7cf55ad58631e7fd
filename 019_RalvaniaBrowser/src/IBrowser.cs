namespace Ralvania.Browser
{
    /// <summary>
    /// Interface for opening a URL.
    /// </summary>
    public interface IBrowser
    {
        /// <summary>
        /// autoClose and fullscreen default to false; an implementation may ignore them.
        /// </summary>
        void OpenURL(string url, bool autoClose = false, bool fullscreen = false);

        void Dismiss();

        void ClearBrowsingData();
    }
}
