/*
 * Draws an immediate-mode button that starts or stops the assigned cinematics and, while they
 * play, a second button that skips to the next target.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D.Platformer
{
    public class ToggleCinematics : MonoBehaviour
    {
        public ProCamera2DCinematics Cinematics;

        void OnGUI()
        {
            if (GUI.Button(new Rect(5, 5, 180, 30), (Cinematics.IsPlaying ? "Stop" : "Start") + " Cinematics"))
            {
                if (Cinematics.IsPlaying)
                    Cinematics.Stop();
                else
                    Cinematics.Play();
            }

            // The && short-circuits, so the ">" button is only drawn and clickable while playing.
            if (Cinematics.IsPlaying && GUI.Button(new Rect(195, 5, 40, 30), ">"))
            {
                Cinematics.GoToNextTarget();
            }
        }
    }
}
