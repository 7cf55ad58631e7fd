/*
 * Sets out the common shape of a sushi displayer: a type tag, overridable Compute and Clear
 * methods, and callbacks that subclasses can raise after a redraw or a clear.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class SushiDisplayer : MonoBehaviour
    {
        public SushiDisplayerType DisplayerType { get { return displayerType; } }

        [SerializeField] protected SushiDisplayerType displayerType;

        /// <summary>
        /// The arguments passed along with the displayer are the two factors, which
        /// SushiDisplayersBinder forwards to Compute.
        /// </summary>
        public Action<SushiDisplayer, int, int> onViewRefreshed;
        public Action<SushiDisplayer> onViewCleared;

        public virtual void Compute(int _multiplier, int _multiplicand) { }
        public virtual void Clear() { }
    }
}
