/*
 * Only on standalone desktop players, this leaves full screen unless told not to and waits a
 * frame. It then resizes the window to resizeFactor of the monitor's resolution in the configured
 * mode.
 */
using System.Collections;
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public class DesktopScreenResizer : MonoBehaviour
    {
        [SerializeField] private float resizeFactor = 0.9f;
        [SerializeField] private FullScreenMode mode = FullScreenMode.Windowed;
        [SerializeField] private bool ForceExitFullScreen = true;

        IEnumerator Start()
        {
            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                yield return SetNewScreenResolution();
            }
        }

        IEnumerator SetNewScreenResolution()
        {
            if (Screen.fullScreen && !ForceExitFullScreen)
            {
                Debug.Log("Not resizing window as resolution is full screen and we don't force exiting it");
                yield break;
            }

            Screen.fullScreen = false;

            // Waiting until end of frame lets the full-screen change apply before
            // Screen.fullScreen and currentResolution are read.
            yield return new WaitForEndOfFrame();

            Resolution current = Screen.currentResolution;
            Resolution reSolution = current;
            if (!Screen.fullScreen)
            {
                // With resizeFactor 0.9 on a 1920x1080 display this gives 1728x972; if the player
                // is still full screen, the full resolution is kept.
                reSolution.width = (int)Mathf.Round(current.width * resizeFactor);
                reSolution.height = (int)Mathf.Round(current.height * resizeFactor);
            }

            Debug.LogFormat("Force resolution {0:#}% of screen resolution from {1} to {2} ", resizeFactor * 100,
                current, reSolution);
            Screen.SetResolution(reSolution.width, reSolution.height, mode);
        }
    }
}
