/*
 * Serializable description of one rod wave: the rods to spawn, in order, and the layout that
 * places them.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem
{
    [System.Serializable]
	public class RodWaveData
	{
        [SerializeField] private string label;
	    [SerializeField] public List<RodData> rods;
        [SerializeField] public Layout layout;
        /// <summary>
        /// RodWave.Launch picks a LayoutSystem generator from this value. The Vertical values also
        /// rotate each rod by -90 degrees.
        /// </summary>
        public enum Layout
        {
            HorizontalCentered,
            VerticalCentered,
            HorizontalScattered,
            VerticalScattered,
            HorizontalBottomAligned,
            HorizontalTopAligned,
            VerticalLeftAligned,
            VerticalRightAligned
        }
    }
}
