/*
 * Forwards drag events from groupable entities to the handler components found under this object
 * when it wakes. When an entity is added, its DragStart, Drag and DragEnd events are wired to
 * three private relays, and removal unwires the same three. Each relay passes the entity to every
 * cached handler of the matching nested interface. Awake must run before any entity raises a drag
 * event, because the handler arrays are null until then.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class GroupableEntityEventSystem : MonoBehaviour, IGroupableEntityHandler,
        IGroupableEntityAdditionHandler, IGroupableEntityRemovalHandler
    {
        /// <summary>
        /// Filled once in Awake, so handler components added to the hierarchy later are never
        /// called.
        /// </summary>
        private IBeginDragHandler[] beginDragHandlers;
        private IDragHandler[] dragHandlers;
        private IEndDragHandler[] endDragHandlers;
        private IPointerClickHandler[] clickHandlers;

        private void Awake()
        {
            beginDragHandlers = GetComponentsInChildren<IBeginDragHandler>();
            dragHandlers = GetComponentsInChildren<IDragHandler>();
            endDragHandlers = GetComponentsInChildren<IEndDragHandler>();
        }

        #region GroupableEntityAdditionRemovalHandler implementation

        public void OnEntityAdded(GroupableEntity entity)
        {
            AddListeners(entity);
        }

        public void OnEntityRemoved(GroupableEntity entity)
        {
            RemoveListeners(entity);
        }

        #endregion

        #region GroupableEntityHandler implementation

        /// <summary>
        /// The relays take the entity as their event argument, so one set of method groups serves
        /// every entity, and RemoveListeners can remove exactly the same delegates.
        /// </summary>
        private void AddListeners(GroupableEntity entity)
        {
            entity.DragStart.AddListener(OnBeginDragEntity);
            entity.Drag.AddListener(OnDragEntity);
            entity.DragEnd.AddListener(OnEndDragEntity);
        }

        private void RemoveListeners(GroupableEntity entity)
        {
            entity.DragStart.RemoveListener(OnBeginDragEntity);
            entity.Drag.RemoveListener(OnDragEntity);
            entity.DragEnd.RemoveListener(OnEndDragEntity);
        }

        private void OnBeginDragEntity(GroupableEntity entity)
        {
            // Handlers run in the order GetComponentsInChildren returned them, each receiving the
            // entity that raised the event.
            foreach (IBeginDragHandler handler in beginDragHandlers)
            {
                handler.OnBeginDragEntity(entity);
            }
        }

        private void OnDragEntity(GroupableEntity entity)
        {
            foreach (IDragHandler handler in dragHandlers)
            {
                handler.OnDragEntity(entity);
            }
        }

        private void OnEndDragEntity(GroupableEntity entity)
        {
            foreach (IEndDragHandler handler in endDragHandlers)
            {
                handler.OnEndDragEntity(entity);
            }
        }

        #endregion


        #region EventSystem

        public interface IBeginDragHandler
        {
            void OnBeginDragEntity(GroupableEntity entity);
        }

        public interface IDragHandler
        {
            void OnDragEntity(GroupableEntity entity);
        }

        public interface IEndDragHandler
        {
            void OnEndDragEntity(GroupableEntity entity);
        }

        public interface IPointerClickHandler
        {
            void OnPointerClickEntity(GroupableEntity entity);
        }

        #endregion
    }
}
