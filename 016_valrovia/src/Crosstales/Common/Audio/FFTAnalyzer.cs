using UnityEngine;

namespace Crosstales.Common.Audio
{
    /// <summary>
    /// Uses the FFT-algorithm on the AudioSource or AudioListener to extract the frequency spectrum.
    /// Based on https://unity3d.com/de/learn/tutorials/topics/audio/visualizing-sound-using-spectrum-data .
    /// </summary>
    [DisallowMultipleComponent]
    public class FFTAnalyzer : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Unity's spectrum call needs a power-of-two length from 64 to 8192, so resize this only
        /// to such values.
        /// </summary>
        [Tooltip("Array for the samples. More samples mean better accuracy but it also needs more performance (default: 256)")] 
        public float[] Samples = new float[256];
        [Tooltip("Analyzed channel (0 = right, 1 = left, default: 0).")] [Range(0, 1)]
        public int Channel;
        [Tooltip("FFT-algorithm to analyze the audio (default: BlackmanHarris).")]
        public FFTWindow FFTMode = FFTWindow.BlackmanHarris;
        #endregion


        #region MonoBehaviour methods
        // Update is called once per frame
        private void Update()
        {
            // This reads the mixed output of the listener, not one source, and overwrites Samples
            // in place every frame.
            AudioListener.GetSpectrumData(Samples, Channel, FFTMode);
        }
        #endregion
    }
}
