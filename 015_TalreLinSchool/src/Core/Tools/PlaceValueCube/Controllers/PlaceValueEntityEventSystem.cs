/*
 * Relays pointer and drag events from place-value cubes to every component under this object that
 * implements one of the nested handler interfaces. Awake collects those listeners once. Each pool
 * passed to OnPlaceValueEntityPoolCreated then has its cube events wired to private forwarders. A
 * forwarder calls each collected listener of the matching kind, in the order Unity returned them.
 * Awake must run before the first cube event, because a forwarder iterating a still-null array
 * throws.
 */
using TalreLin.School.Core.Tools.EntitySystem;
using TalreLin.School.Core.Tools.EntitySystem.Spawner;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public class PlaceValueEntityEventSystem : MonoBehaviour, IPlaceValueEntityPoolHandler
    {
        /// <summary>
        /// Each interface mirrors the Unity event of the same name and also passes the cube that
        /// raised it.
        /// </summary>
        public interface IPointerDownHandler { void OnPointerDown(Entity.PlaceValueCube entity, PointerEventData data); }
        public interface IPointerUpHandler { void OnPointerUp(Entity.PlaceValueCube entity, PointerEventData data); }
        public interface IBeginDragHandler { void OnBeginDrag(Entity.PlaceValueCube entity, PointerEventData data); }
        public interface IDragHandler { void OnDrag(Entity.PlaceValueCube entity, PointerEventData data); }
        public interface IEndDragHandler { void OnEndDrag(Entity.PlaceValueCube entity, PointerEventData data); }
        public interface IPointerClickHandler { void OnPointerClick(Entity.PlaceValueCube entity, PointerEventData data); }

        private IBeginDragHandler[] beginDragHandlers;
        private IDragHandler[] dragHandlers;
        private IEndDragHandler[] endDragHandlers;
        private IPointerClickHandler[] clickHandlers;
        private IPointerDownHandler[] downHandlers;
        private IPointerUpHandler[] upHandlers;

        private void Awake()
        {
            // GetComponentsInChildren includes this GameObject and by default skips inactive
            // children. Listeners added or activated after Awake are never called, because these
            // arrays are not rebuilt. A component implementing several interfaces lands in several
            // arrays.
            beginDragHandlers = GetComponentsInChildren<IBeginDragHandler>();
            dragHandlers = GetComponentsInChildren<IDragHandler>();
            endDragHandlers = GetComponentsInChildren<IEndDragHandler>();
            clickHandlers = GetComponentsInChildren<IPointerClickHandler>();
            downHandlers = GetComponentsInChildren<IPointerDownHandler>();
            upHandlers = GetComponentsInChildren<IPointerUpHandler>();
        }

        /// <summary>
        /// Each call adds one more subscription per cube, and none is removed here. A cube passed
        /// in twice therefore forwards every event to each listener twice. An empty array
        /// subscribes nothing.
        /// </summary>
        public void OnPlaceValueEntityPoolCreated(
            Entity.PlaceValueCube[] instances)
        {
            foreach (Entity.PlaceValueCube c in instances)
            {
                c.onBeginDrag += OnBeginDrag;
                c.onDrag += OnDrag;
                c.onEndDrag += OnEndDrag;
                c.onClick += OnClick;
                c.onDown += OnPointerDown;
                c.onUp += OnPointerUp;
            }
        }

        private void OnPointerUp(Entity.PlaceValueCube cube, PointerEventData eventData)
        {
            // Listeners run in array order. An exception from one skips the remaining listeners
            // for that event.
            foreach (IPointerUpHandler handler in upHandlers) { handler.OnPointerUp(cube, eventData); }

        }

        private void OnPointerDown(Entity.PlaceValueCube cube, PointerEventData eventData)
        {
            foreach (IPointerDownHandler handler in downHandlers) { handler.OnPointerDown(cube, eventData); }
        }

        private void OnClick(Entity.PlaceValueCube cube, PointerEventData eventData)
        {
            foreach (IPointerClickHandler handler in clickHandlers) { handler.OnPointerClick(cube, eventData); }
        }

        private void OnBeginDrag(Entity.PlaceValueCube cube, PointerEventData eventData)
        {
            foreach (IBeginDragHandler handler in beginDragHandlers) { handler.OnBeginDrag(cube, eventData); }
        }

        private void OnDrag(Entity.PlaceValueCube cube, PointerEventData eventData)
        {
            foreach (IDragHandler handler in dragHandlers) { handler.OnDrag(cube, eventData); }
        }

        private void OnEndDrag(Entity.PlaceValueCube cube, PointerEventData eventData)
        {
            foreach (IEndDragHandler handler in endDragHandlers) { handler.OnEndDrag(cube, eventData); }
        }
    }
}
