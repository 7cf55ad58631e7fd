/*
 * Holds the shared IBrowser, which is a DefaultBrowser until other code assigns a
 * platform-specific one through PlatformBrowser.
 */
namespace Ralvania.Browser
{
    public static class BrowserUtils
    {
        private static IBrowser platformBrowser = new DefaultBrowser();

        public static IBrowser PlatformBrowser
        {
            get
            {
                return platformBrowser;
            }

            set
            {
                platformBrowser = value;
            }
        }
    }
}
