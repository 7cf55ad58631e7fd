using System;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>
    /// Constant shake layer.
    /// </summary>
    [Serializable]
    public struct ConstantShakeLayer
    {
        /// <summary>
        /// Frequency holds a range, with x as the lower bound and y as the upper. The slider's
        /// 0.001 floor keeps both values above zero in the inspector.
        /// </summary>
        [MinMaxSlider(0.001f, 10f)]
        public Vector2 Frequency;           // Speed at which the position changes

        /// <summary>
        /// The Range attributes below clamp only inspector edits. Values set from code are not
        /// limited to 0..100.
        /// </summary>
        [Range(0f, 100f)]
        public float AmplitudeHorizontal;   // Maximum value of horizontal movement calculated by the script

        [Range(0f, 100f)]
        public float AmplitudeVertical;     // Maximum value of vertical movement calculated by the script

        [Range(0f, 100f)]
        public float AmplitudeDepth;
    }
}
