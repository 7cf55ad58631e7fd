// Stand-in for the Unity Standard Assets NoiseAndScratches image effect, written for this project from its caller
// (015 Time_MiniGame ImageEffectManager). Nothing is rendered: the effect keeps its grain setting.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public partial class NoiseAndScratches : PostEffectsBase
    {
        public float grainIntensityMax = 0.2f;
    }
}
