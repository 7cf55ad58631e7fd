/*
 * Contract for a marker view tied to a NumberLinePoint. It can be positioned, shown or hidden,
 * reset, selected, flagged as the current point, and destroyed. It raises events when its
 * visibility changes or when it is selected.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine.HeadMarks
{
    public interface IHeadMarkView
    {
        NumberLinePoint NumberLinePoint { get; set; }
        void SetPosition(Vector3 _position);
        void DisplayValue();
        void Reset();
        void SetVisible(bool _value);
        bool Visible { get; }
        event Action<IHeadMarkView> onVisibleStateChanged;
        /// <summary>
        /// Unlike onVisibleStateChanged, this event passes the concrete HeadMarkView rather than
        /// the interface.
        /// </summary>
        event Action<HeadMarkView> onSelected;
        void SetAsCurrentPoint(bool show);
        void SetSelected(bool selected);
        void Destroy();
    }
}
