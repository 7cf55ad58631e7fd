/*
 * Serializable set of four edge values, top, bottom, left and right, that Unity can store on a
 * component and that are set all at once through the constructor.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Stickers.Views.Desktop
{
    [Serializable]
    public class BoundsPercentage
    {
        public float top = 0;
        public float bottom = 0;
        public float left = 0;
        public float right = 0;

        /// <summary>
        /// Each call returns a new instance, so callers can change it freely; top and right take
        /// float.MaxValue while bottom and left take float.MinValue, the extremes of float.
        /// </summary>
        public static BoundsPercentage Unbounded
        {
            get { return new BoundsPercentage(float.MaxValue, float.MinValue, float.MinValue, float.MaxValue); }
        }

        public BoundsPercentage(float top, float bottom, float left, float right)
        {
            this.top = top;
            this.bottom = bottom;
            this.left = left;
            this.right = right;
        }
    }
}
