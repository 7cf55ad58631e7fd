using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Draws a number line from graduation points within a value range.
    /// </summary>
    public interface INumberLineView
    {
        /// <summary>
        /// Raised after RefreshView, with the view that was redrawn.
        /// </summary>
        System.Action<INumberLineView> OnViewRefreshed { get; set; }
        /// <summary>
        /// Initialize the view with the given number line
        /// </summary>
        /// <param name="_numberLine"></param>
        void            InitializeView( INumberLineParametersGetters  _numberLine );
        /// <summary>
        /// Display the view
        /// </summary>
        /// <param name="_graduations"></param>
        /// <param name="_valueMin"></param>
        /// <param name="_valueMax"></param>
        void            RefreshView( List<NumberLinePoint> _graduations, double _valueMin, double _valueMax );
        /// <summary>
        /// Position of the view's centre, in Unity world space.
        /// </summary>
        UnityEngine.Vector3 GetCenterPosition();
    }
}
