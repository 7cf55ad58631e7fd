// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): the PostEffectsBase base class and
// the VignetteAndChromaticAberration effect. Written for this project from its callers (015 Fader, ImageEffectManager,
// PhotoCameraViewManager). Nothing is rendered: an effect keeps its settings, and support checks answer as a player
// without image-effect support does (unsupported, so the effect turns itself off).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public partial class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;

        public virtual bool CheckResources() => isSupported;

        /// <summary>No rendering device: image effects are not supported.</summary>
        protected bool CheckSupport(bool needDepth)
        {
            isSupported = false;
            return isSupported;
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
            enabled = false;
        }
    }

    [RequireComponent(typeof(Camera))]
    public partial class VignetteAndChromaticAberration : PostEffectsBase
    {
        public float intensity = 0.036f;
        public float chromaticAberration = 0.2f;
    }
}
