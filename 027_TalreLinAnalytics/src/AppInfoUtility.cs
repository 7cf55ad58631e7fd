/*
 * Reports app and platform details. Bundle id and versions are read from a lazily cached BuildEnv
 * instance. The runtime platform is mapped to a short lowercase name. Launch parameters are read
 * from the page URL query or, on Android, from the launching intent's extras.
 */
using UnityEngine;
using System;

namespace TalreLin.Analytics
{
    public static class AppInfoUtility
    {
        private static BuildEnv buildEnv;
        /// <summary>
        /// BuildEnv.instance is fetched on first use and kept; it is fetched again only while the
        /// cached value is null.
        /// </summary>
        private static BuildEnv BuildEnv => buildEnv ?? (buildEnv = BuildEnv.instance);
            
        public static string GetBundleId()
        {
            return BuildEnv.GetPref("BUILD_BUNDLE_ID");
        }

        public static string GetVersion()
        {
            return BuildEnv.GetBuildVersion();
        }

        public static string GetFullVersion()
        {
            return BuildEnv.GetFullVersionNumber();
        }

        public static int GetVersionMajor()
        {
            // System.Version parses the version string, so "2.5.1" yields 2, while a string it
            // cannot parse, such as "2", throws.
            return new Version(GetVersion()).Major;
        }

        public static string GetPlatformName()
        {
            return GetPlatformName(Application.platform);
        }

        public static string GetBuildVersion()
        {
            return BuildEnv.GetBuildVersion();
        }

        public static string GetPlatformName(RuntimePlatform runtimePlatform)
        {
            switch (runtimePlatform)
            {
                case RuntimePlatform.Android:
                    return "android";
                // tvOS is grouped with iPhone under "ios". Editor and player variants share a
                // name, and any other platform, such as WebGLPlayer, throws.
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.tvOS:
                    return "ios";
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    return "linux";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return "mac";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return "windows";
                default:
                    throw new NotSupportedException(runtimePlatform+" is not a platform supported by the AppUpdateService");
            }
        }
        
        
        public static string ExtractLaunchParameter(string parameterName)
        {
            if (!string.IsNullOrEmpty(Application.absoluteURL))
            {
                // The search is case-insensitive on the name plus '=', for example "lang=" in
                // "?mode=dev&lang=en".
                int parameterIndex = Application.absoluteURL.IndexOf(parameterName + "=", StringComparison.OrdinalIgnoreCase);
                if (parameterIndex != -1)
                {
                    // From the match onward the text is split on '=', '?' and '&', so "lang=en"
                    // gives ["lang", "en"] and element 1 is the value.
                    return Application.absoluteURL.Substring(parameterIndex).Split('=', '?', '&')[1];
                }
            }
            // Android intent extras are checked whenever the URL gave no match, including when a
            // URL exists; null is returned if neither source has the parameter.
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity"))
                using (AndroidJavaObject intent = ca.Call<AndroidJavaObject>("getIntent"))
                {
                    if (intent.Call<bool>("hasExtra", parameterName))
                    {
                        var parameterValue = intent.Call<AndroidJavaObject>("getExtras").Call<string>("getString", parameterName);
                        Debug.Log($"ExtractLaunchParameter try getting extra {parameterName} value:{parameterValue}");
                        return parameterValue;
                    }
                    Debug.Log($"ExtractLaunchParameter no {parameterName}");
                }
            }
            return null;
        }

        public static bool IsLaunchParameterPresent(string parameterName)
        {
            // Unlike ExtractLaunchParameter, only the URL is checked, so an Android intent extra
            // alone gives false.
            if (string.IsNullOrEmpty(Application.absoluteURL))
            {
                return false;
            }
            return !(Application.absoluteURL.IndexOf(parameterName + "=", StringComparison.OrdinalIgnoreCase) == -1);
        }
    }
}
