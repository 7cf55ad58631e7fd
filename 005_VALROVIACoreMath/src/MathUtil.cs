using System;

namespace VALROVIA.Core.Math
{
	public class MathUtil
	{
        [Obsolete("Use Mathf.Clamp01() instead")]
        /// <summary>
        /// Restrict a given <see cref="_Val"/> to be between [0..1]
        /// </summary>
        public static float AsPercent(float _Val)
        {
            // The ends themselves are mapped back to the limits, so the result is the same as a
            // plain clamp.
            return Within(_Val, 0.0f, 1.0f);
        }

        [Obsolete("Use Mathf.Clamp() instead")]
        /// <summary>
        /// Restrict a given <see cref="_Val"/> to be beetween <see cref="_Min"/> and <see cref="_Max"/> [<see cref="_Min"/>..<see cref="_Max"/>]
        /// </summary>
        public static float Within(float _Val, float _Min, float _Max)
        {
            if (_Val <= _Min) _Val = _Min;
            if (_Val >= _Max) _Val = _Max;
            return _Val;
        }

        [Obsolete("Use Mathf.Clamp() with integers parameters instead")]
        public static int Within(int _Val, int _Min, int _Max)
        {
            if (_Val <= _Min) _Val = _Min;
            if (_Val >= _Max) _Val = _Max;
            return _Val;
        }
    }
}
