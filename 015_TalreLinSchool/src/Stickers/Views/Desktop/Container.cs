using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Stickers.Views.Desktop
{
    /// <summary>
    /// Holds elements as children: a desktop page of a MultiDesktop, or the inside of an element
    /// (a collection album), which makes it a nested container. Elements dragged over it roll in
    /// and out, and an element dropped on it is added to it, unless the element's own container
    /// prevents removal.
    /// </summary>
    public class Container : MonoBehaviour
    {
        public event Action<Container, Element> onElementAdded;
        public event Action<Container, Element> onElementRemoved;
        public event Action<Container, Element, Vector3> onElementRollIn;
        public event Action<Container, Element, Vector3> onElementRollOut;
        public event Action<Container, Element, Vector3> onElementMoveBegin;
        public event Action<Container, Element, Vector3> onElementMoveEnd;

        [SerializeField] private float elementScale = 1f;
        [SerializeField] private bool preventElementRemove;
        [SerializeField] private Image backgroundImage;

        private readonly List<Element> elements = new List<Element>();

        internal MultiDesktop multiDesktop;

        public IEnumerable<Element> Elements => elements;

        /// <summary>The area that catches dropped elements; null means this container's own rect.</summary>
        public RectTransform WidthProvider { get; set; }

        /// <summary>The container holding the element this container belongs to (null for a desktop).</summary>
        public Container Parent
        {
            get
            {
                var element = GetComponent<Element>();
                return element ? element.Parent : null;
            }
        }

        /// <summary>The desktop at the top of the nesting; null when this container is itself that desktop.</summary>
        public Container Root => Parent ? (Parent.Root ? Parent.Root : Parent) : null;

        public MultiDesktop MultiDesktop => Root ? Root.multiDesktop : multiDesktop;

        public void Add(Element element, bool worldPositionStays = true, bool applyScale = true)
        {
            if (element.Parent && element.Parent != this)
            {
                element.Parent.Remove(element);
            }
            element.transform.SetParent(transform, worldPositionStays);
            if (applyScale)
            {
                element.transform.localScale = new Vector3(elementScale, elementScale, elementScale);
            }
            if (!elements.Contains(element))
            {
                elements.Add(element);
            }
            element.Parent = this;

            onElementAdded?.Invoke(this, element);
            if (MultiDesktop) MultiDesktop.OnElementAdded(this, element);
        }

        public void Remove(Element element)
        {
            if (elements.Remove(element))
            {
                element.Parent = null;
                onElementRemoved?.Invoke(this, element);
            }
        }

        public float GetElementScale()
        {
            return elementScale;
        }

        public void SetElementScale(float scale)
        {
            elementScale = scale;
        }

        public void SetPreventElementRemove(bool preventElementRemove)
        {
            this.preventElementRemove = preventElementRemove;
        }

        public void SetBackgroundImage(Sprite sprite)
        {
            if (backgroundImage)
            {
                backgroundImage.sprite = sprite;
            }
        }

        /// <summary>Index in the MultiDesktop of the desktop this container sits in (-1 outside any).</summary>
        public int GetRootContainerIndex()
        {
            var desktop = Root ? Root : this;
            return desktop.multiDesktop ? desktop.multiDesktop.Desktops.IndexOf(desktop) : -1;
        }

        /// <summary>Whether a world point falls inside the drop area.</summary>
        public bool Contains(Vector3 position)
        {
            var area = WidthProvider ? WidthProvider : transform as RectTransform;
            return area && area.rect.Contains((Vector2)area.InverseTransformPoint(position));
        }

        internal void OnElementMoveBegin(Element element, Vector3 position)
        {
            onElementMoveBegin?.Invoke(this, element, position);
            if (MultiDesktop) MultiDesktop.OnElementMoveBegin(this, element, position);
        }

        internal void OnElementMove(Element element, Vector3 position)
        {
            if (MultiDesktop) MultiDesktop.OnElementMove(element, position);
        }

        internal void OnElementMoveEnd(Element element, Vector3 position)
        {
            // The drop: an element released over another container moves into it, unless this one
            // keeps its elements.
            var target = MultiDesktop ? MultiDesktop.OnElementDrop(element, position) : null;
            var container = this;
            if (target && target != this && !preventElementRemove)
            {
                target.Add(element, true, true);
                container = target;
            }
            container.onElementMoveEnd?.Invoke(container, element, position);
            if (MultiDesktop) MultiDesktop.OnElementMoveEnd(container, element, position);
        }

        internal void RollIn(Element element, Vector3 position) => onElementRollIn?.Invoke(this, element, position);

        internal void RollOut(Element element, Vector3 position) => onElementRollOut?.Invoke(this, element, position);
    }
}
