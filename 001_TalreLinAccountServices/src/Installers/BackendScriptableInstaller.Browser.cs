using VALROVIA.Backend.OAuth;

namespace TalreLin.AccountServices.Installers
{
    public partial class BackendScriptableInstaller
    {
        /// <summary>
        /// Applies the browser overrides to the OAuth settings; Default keeps the serialized value.
        /// The override values line up with the OAuth enums (0 external browser, 1 in-app full screen).
        /// </summary>
        void OverrideBrowserSettings()
        {
            if (iosBrowserSettings != IOSBrowserOverrideSettings.Default)
                settings.oauthSettings.iOSBrowserSettings = (OAuthSettings.IOSBrowserSettings)iosBrowserSettings;
            if (androidBrowserSettings != AndroidBrowserOverrideSettings.Default)
                settings.oauthSettings.androidBrowserSettings = (OAuthSettings.AndroidBrowserSettings)androidBrowserSettings;
        }
    }
}
