/*
 * Opens URLs on Android, either through Application.OpenURL or, when fullscreen is requested, in a
 * web view run by a Java plugin class reached through JNI. OpenURL records the fullscreen choice.
 * Dismiss and ClearBrowsingData reach the plugin only when the most recent OpenURL asked for
 * fullscreen.
 */
using UnityEngine;

namespace Ralvania.Browser
{
    public class AndroidBrowser : IBrowser
    {
        private const string pluginName = "valrovia.backend.browser.AndroidEmbeddedBrowser";
        /// <summary>
        /// Holds the fullscreen flag from the last OpenURL call. It is false until OpenURL first
        /// runs, so Dismiss and ClearBrowsingData do nothing before then.
        /// </summary>
        private bool usingFullscreen = false;

        public void OpenURL(string url, bool autoClose, bool fullscreen)
        {
            usingFullscreen = fullscreen;
            if (usingFullscreen)
            {
                CallPluginMethod("showWebView", new object[] { url, autoClose });
            }
            else
            {
                Application.OpenURL(url);
            }
        }

        public void Dismiss()
        {
            if (usingFullscreen)
            {
                CallPluginMethod("closeWebView");
            }
        }

        public void ClearBrowsingData()
        {
            if (usingFullscreen)
            {
                CallPluginMethod("clearBrowsingData");
            }
        }

        /// <summary>
        /// On every call, this passes UnityPlayer's current activity into the plugin's static
        /// mainActivity before fetching the plugin instance. The using blocks release each JNI
        /// reference afterwards.
        /// </summary>
        public void CallPluginMethod(string methodName, params object[] args)
        {
            // Find the target Android plugin class.
            using(AndroidJavaClass pluginClass = new AndroidJavaClass(pluginName))
            using(AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using(AndroidJavaObject mainActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Set the main activity in the target plugin, using the value from UnityPlayer.
                pluginClass.SetStatic<AndroidJavaObject>("mainActivity", mainActivity);

                using(AndroidJavaObject browserInstance = pluginClass.CallStatic<AndroidJavaObject>("getInstance"))
                {
                    // Call the method on the plugin.
                    browserInstance.Call(methodName, args);
                }
            }
        }
    }
}
