using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Stickers.Views.Desktop
{
    /// <summary>
    /// Pages of desktop containers laid side by side; one is shown at a time. A swipe or the
    /// navigation bar changes the page, and the events of every element on the pages (nested
    /// containers included) are raised here as well. Taps and swipes are ignored while not
    /// interactable.
    /// </summary>
    public class MultiDesktop : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        public event Action<Container, Element> onElementAdded;
        public event Action<Container, Element, Vector3> onElementMoveBegin;
        public event Action<Container, Element, Vector3> onElementMoveEnd;
        public event Action<Container> onDesktopTap;
        public event Action<Container> onSwipeBegin;
        public event Action<Container> onDesktopChange;

        [SerializeField] private List<Container> desktops = new List<Container>();
        [SerializeField] private NavigationBar navigationBar;
        [Tooltip("Parent of the desktops, moved to show the current one")]
        [SerializeField] private Transform content;
        [SerializeField] private float desktopWidth = 20f;
        [SerializeField] private float desktopChangeSpeed = 10f;
        [Tooltip("Horizontal pointer distance, in pixels, that turns a drag into a page change")]
        [SerializeField] private float swipeThreshold = 100f;
        [SerializeField] private bool interactable = true;

        private int currentDesktopIndex;
        private Vector3 contentTarget;
        private readonly Dictionary<Element, Container> hovered = new Dictionary<Element, Container>();

        public List<Container> Desktops => desktops;
        public NavigationBar NavigationBar => navigationBar;
        private Transform Content => content ? content : transform;

        private void Awake()
        {
            desktops.ForEach(d => d.multiDesktop = this);
            contentTarget = Content.localPosition;
        }

        private void Start()
        {
            if (navigationBar)
            {
                navigationBar.SetNavigationItemCount(desktops.Count);
                navigationBar.SetNavigationItemIndex(currentDesktopIndex);
                navigationBar.Selection += index => GoToDesktop(index);
            }
        }

        private void Update()
        {
            Content.localPosition = Vector3.Lerp(Content.localPosition, contentTarget, Mathf.Clamp01(desktopChangeSpeed * Time.deltaTime));
        }

        public Container GetDesktop(int index)
        {
            return desktops[Mathf.Clamp(index, 0, desktops.Count - 1)];
        }

        public Container GetCurrentDesktop()
        {
            return GetDesktop(currentDesktopIndex);
        }

        public int GetCurrentDesktopIndex()
        {
            return currentDesktopIndex;
        }

        /// <summary>Appends a page; without worldPositionStays it is put in its slot after the last one.</summary>
        public void Add(Container desktop, bool worldPositionStays)
        {
            desktops.Add(desktop);
            desktop.multiDesktop = this;
            desktop.transform.SetParent(Content, worldPositionStays);
            if (!worldPositionStays)
            {
                desktop.transform.localPosition = new Vector3((desktops.Count - 1) * desktopWidth, 0f, 0f);
            }
            if (navigationBar)
            {
                navigationBar.SetNavigationItemCount(desktops.Count);
            }
        }

        public void GoToDesktop(int index, bool animate = true)
        {
            index = Mathf.Clamp(index, 0, desktops.Count - 1);
            var changed = index != currentDesktopIndex;
            currentDesktopIndex = index;
            contentTarget = new Vector3(-index * desktopWidth, contentTarget.y, contentTarget.z);
            if (!animate)
            {
                Content.localPosition = contentTarget;
            }
            if (navigationBar)
            {
                navigationBar.SetNavigationItemIndex(index);
            }
            if (changed)
            {
                onDesktopChange?.Invoke(GetCurrentDesktop());
            }
        }

        public void SetInteractable(bool interactable)
        {
            this.interactable = interactable;
        }

        public bool GetInteractable()
        {
            return interactable;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (interactable)
            {
                onSwipeBegin?.Invoke(GetCurrentDesktop());
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The page changes only when the swipe ends.
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            var delta = eventData.position.x - eventData.pressPosition.x;
            if (interactable && Mathf.Abs(delta) >= swipeThreshold)
            {
                // Swiping to the left brings the next page.
                GoToDesktop(currentDesktopIndex + (delta < 0 ? 1 : -1));
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                onDesktopTap?.Invoke(GetCurrentDesktop());
            }
        }

        internal void OnElementAdded(Container container, Element element)
        {
            onElementAdded?.Invoke(container, element);
        }

        internal void OnElementMoveBegin(Container container, Element element, Vector3 position)
        {
            hovered.Remove(element);
            onElementMoveBegin?.Invoke(container, element, position);
        }

        internal void OnElementMoveEnd(Container container, Element element, Vector3 position)
        {
            onElementMoveEnd?.Invoke(container, element, position);
        }

        /// <summary>Rolls the element out of the container it was over and into the one it is over now.</summary>
        internal void OnElementMove(Element element, Vector3 position)
        {
            hovered.TryGetValue(element, out var previous);
            var over = GetContainerAt(element, position);
            if (over != previous)
            {
                if (previous) previous.RollOut(element, position);
                hovered[element] = over;
                if (over) over.RollIn(element, position);
            }
        }

        /// <summary>Ends the hovering of a released element and gives the container it was dropped on.</summary>
        internal Container OnElementDrop(Element element, Vector3 position)
        {
            if (hovered.TryGetValue(element, out var previous) && previous)
            {
                previous.RollOut(element, position);
            }
            hovered.Remove(element);
            return GetContainerAt(element, position);
        }

        /// <summary>
        /// The container of the current page under a point: the last (topmost) nested container
        /// whose area holds it, else the page itself. Containers inside the element are skipped.
        /// </summary>
        private Container GetContainerAt(Element element, Vector3 position)
        {
            var desktop = GetCurrentDesktop();
            Container found = desktop;
            foreach (var container in desktop.GetComponentsInChildren<Container>())
            {
                if (container != desktop && !container.transform.IsChildOf(element.transform) && container.Contains(position))
                {
                    found = container;
                }
            }
            return found;
        }
    }
}
