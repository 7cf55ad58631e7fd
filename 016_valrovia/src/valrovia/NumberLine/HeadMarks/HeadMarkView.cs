/*
 * Base for a mark view: it holds the point the view stands for, its visibility flag and the
 * default and selected colors, and declares the operations each concrete view implements.
 * Subclasses set isVisible themselves and call the protected helpers. Those helpers raise
 * onVisibleStateChanged or onSelected with this view when there are subscribers.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine.HeadMarks
{
    public abstract class HeadMarkView : MonoBehaviour, IHeadMarkView
    {
        public NumberLinePoint NumberLinePoint {
            get { return point; }
            set { point = value; }
        }

        public event Action<IHeadMarkView> onVisibleStateChanged = null;
        public event Action<HeadMarkView> onSelected = null;

        public bool Visible { get { return isVisible; } }

        [SerializeField]
        protected Color defaultColor = Color.white;
        [SerializeField]
        protected Color selectedColor = Color.white;

        protected NumberLinePoint point;
        /// <summary>
        /// Read through Visible; only subclasses can change it.
        /// </summary>
        protected bool isVisible;

        public abstract void DisplayValue();
        public abstract void Reset();
        public abstract void SetAsCurrentPoint(bool show);
        public abstract void SetSelected(bool selected);
        public abstract void SetPosition(Vector3 _position);
        public abstract void SetVisible(bool _value);
        protected abstract void Lock(bool _lock);
        public abstract void Destroy();

        protected void OnVisibleStateChanged()
        {
            if (onVisibleStateChanged != null)
            {
                onVisibleStateChanged(this);
            }
        }

        protected void OnSelected()
        {
            if (onSelected != null)
            {
                onSelected(this);
            }
        }
    }
}
