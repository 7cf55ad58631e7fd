/*
 * Full-screen post effect that draws the camera image through a material and exposes its four
 * shader switches (curve, vignette, convergence, scan lines) as properties. Each setter writes 1
 * or 0 to the matching float on the material. Start resolves the property IDs and stores the
 * material's colour offset, which ErrorAnimation then tweens to make a glitch. The component runs
 * in edit mode, so inspector changes show without entering play mode.
 */
using DG.Tweening;
using UnityEngine;

namespace TalreLin.School.Activities.Priority_Quiz.ExpressionHack.View
{
    /// <summary>
    /// With ExecuteInEditMode, Start and OnRenderImage also run in the editor, so the material
    /// changes can be seen while editing.
    /// </summary>
    [ExecuteInEditMode]
    public class HackMonitor : MonoBehaviour
    {
        [SerializeField]
        private float errorDuration = 1;
        [SerializeField]
        private int errorLoops = 2;
        [SerializeField]
        private Ease errorEase = Ease.Linear;
        [SerializeField]
        private float errorIntensity = 100;

        [SerializeField]
        private Material material;
        [SerializeField]
        private bool useCurve;
        [SerializeField]
        private bool useVignette;
        [SerializeField]
        private bool useConvergence;
        [SerializeField]
        private bool useScanLines;

        public bool errorDebug;

        /// <summary>
        /// Shader property IDs assigned in Start; the property setters and ApplyParameters write
        /// through these IDs.
        /// </summary>
        int useCurveId;
        int useVignetteId;
        int useConvergenceId;
        int useScanLinesId;

        int colorOffsetId;

        /// <summary>
        /// The setters write the flag and push it to the shared material at once, so every renderer
        /// using that material changes too.
        /// </summary>
        public bool UseCurve { get => useCurve; set { useCurve = value; material.SetFloat(useCurveId, useCurve ? 1 : 0); } }
        public bool UseVignette { get => useVignette; set { useVignette = value; material.SetFloat(useVignetteId, useVignette ? 1 : 0); } }
        public bool UseConvergence { get => useConvergence; set { useConvergence = value; material.SetFloat(useConvergenceId, useConvergence ? 1 : 0); } }
        public bool UseScanLines { get => useScanLines; set { useScanLines = value; material.SetFloat(useScanLinesId, useScanLines ? 1 : 0); } }

        Sequence error;


        Vector4 colorOffset;

        void Start()
        {
            useCurveId = Shader.PropertyToID("_UseCurve");
            useVignetteId = Shader.PropertyToID("_UseVignette");
            useConvergenceId = Shader.PropertyToID("_UseConvergence");
            useScanLinesId = Shader.PropertyToID("_UseScanLines");
            colorOffsetId = Shader.PropertyToID("_ColourOffset");

            // Colour offset stored at Start; later glitches take their y, z and w from this stored
            // value.
            colorOffset = material.GetVector(colorOffsetId);

            ApplyParameters();
        }

        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            // Copies the camera's source image to the destination through the material, which
            // applies the effect to the whole frame.
            Graphics.Blit(src, dest, material);
        }

        #region Unity Editor
        /// <summary>
        /// Re-applies the four switches on each inspector edit; errorDebug works as a one-shot
        /// button that plays the glitch.
        /// </summary>
        void OnValidate()
        {
            ApplyParameters();
            if (errorDebug)
            {
                errorDebug = false;
                ErrorAnimation();
            }
        }

        void ApplyParameters()
        {
            material.SetFloat(useCurveId, useCurve ? 1 : 0);
            material.SetFloat(useVignetteId, useVignette ? 1 : 0);
            material.SetFloat(useConvergenceId, useConvergence ? 1 : 0);
            material.SetFloat(useScanLinesId, useScanLines ? 1 : 0);
        }
        #endregion



        /// <summary>
        /// Returns one reusable sequence: an existing one is restarted from the start, otherwise a
        /// new one is built.
        /// </summary>
        public Sequence ErrorAnimation()
        {
            if (error != null)
            {
                error.Restart();
            }
            else
            {

                // Only the x component is raised to errorIntensity; with Yoyo loops it goes up and
                // comes back, so errorLoops 2 means one rise and one return.
                Vector4 to = new Vector4(errorIntensity, colorOffset.y, colorOffset.z, colorOffset.w);

                error = DOTween.Sequence()
                    .Append(
                        DOTween.To(GetColor, SetColor, to, errorDuration)
                            .SetLoops(errorLoops, LoopType.Yoyo)
                            .SetEase(errorEase)
                        )
                        .OnKill(() =>
                        {
                            // Drops the cached reference once the sequence is killed, so the next
                            // call builds a new sequence.
                            error = null;
                        });
            }

            return error;
        }

        /// <summary>
        /// Getter and setter for DOTween: the tween reads and writes the material's colour offset
        /// directly.
        /// </summary>
        void SetColor(Vector4 c)
        {
            material.SetVector(colorOffsetId, c);
        }
        Vector4 GetColor()
        {
            return material.GetVector(colorOffsetId);
        }
    }
}
