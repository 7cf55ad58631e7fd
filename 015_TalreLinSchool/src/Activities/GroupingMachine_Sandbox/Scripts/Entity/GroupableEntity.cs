/*
 * Defines draggable items that can sit on a grouping platform and add a numeric value to it. The
 * abstract base exposes three drag events and keeps its platform link in step with the platform
 * model through AddToPlatform and RemoveFromPlatform. One subclass turns Movable callbacks on a
 * place value cube into those events, and the other does the same for Dragable touch callbacks on
 * a valuable. Init must run before Value, Update or Overlaps are used. OnAddedToScene must precede
 * OnRemovedFromScene, because unsubscribing uses the component that OnAddedToScene looked up. When
 * a place value cube joins a platform, it can also bring the other cubes in its magnetized group
 * along, guarded by a static authorization flag.
 */
using System;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Stickers.Views.Movable;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity
{
    /// <summary>
    /// A concrete subclass of the generic UnityEvent whose argument is the entity that raised it.
    /// </summary>
    public class GroupableEntityEvent : UnityEvent<GroupableEntity>
    {
    }

    public abstract class GroupableEntity : MonoBehaviour
    {
        /// <summary>
        /// Subclasses invoke these from their input callbacks, always passing themselves.
        /// </summary>
        public GroupableEntityEvent DragStart = new GroupableEntityEvent();
        public GroupableEntityEvent Drag = new GroupableEntityEvent();
        public GroupableEntityEvent DragEnd = new GroupableEntityEvent();

        /// <summary>
        /// The Platform setter changes only this link and leaves the platform model's entity list
        /// alone; AddToPlatform updates both.
        /// </summary>
        private GroupingPlatform platform;

        public GroupingPlatform Platform
        {
            get { return platform; }
            set { platform = value; }
        }

        protected bool isDragged;

        public virtual bool IsDragged
        {
            get { return isDragged; }
            set { isDragged = value; }
        }

        /// <summary>
        /// Both subclasses set this in TravelToPlatform and clear it in AddToPlatform.
        /// </summary>
        protected bool isTravelingTowardsPlaform;

        public bool IsTravelingTowardsPlaform
        {
            get { return isTravelingTowardsPlaform; }
        }


        public abstract int Value { get; }
        public abstract void Init();
        public abstract void OnAddedToScene();
        public abstract void OnRemovedFromScene();
        public abstract bool Overlaps(Rect bounds);
        public abstract void TravelToPlatform(GroupingPlatform platform);


        /// <summary>
        /// Offset from the transform down to the entity's bottom edge; it stays zero unless a
        /// subclass's Init sets it.
        /// </summary>
        protected Vector3 bottomAnchorOffset = Vector3.zero;

        public Vector3 BottomAnchorOffset
        {
            get { return bottomAnchorOffset; }
            set { bottomAnchorOffset = value; }
        }

        /// <summary>
        /// The entity leaves the old model before joining the new one, so the old platform's value
        /// is recalculated first. Re-adding to the same platform raises EntityRemoved and then
        /// EntityAdded on that model. newPlatform must not be null.
        /// </summary>
        public virtual void AddToPlatform(GroupingPlatform newPlatform)
        {
            if (platform != null)
            {
                platform.Model.RemoveEntity(this);
            }

            platform = newPlatform;
            newPlatform.Model.AddEntity(this);
        }

        public virtual void RemoveFromPlatform()
        {
            // Unity's bool conversion treats a destroyed platform as absent, so in that case the
            // model is not touched and the link is kept.
            if (platform)
            {
                platform.Model.RemoveEntity(this);
                platform = null;
            }
        }
    }


    public class GroupableEntityPlaceValueCube : GroupableEntity
    {
        private Movable movable;
        private PlaceValueCube placevalueCube;
        private BoxCollider boxCollider;

        private float zOriginal;

        public float ZOriginal
        {
            get { return zOriginal; }
            set
            {
                zOriginal = value;
            }
        }

        public override int Value
        {
            get { return PlaceValueUtility.GetPow10(placevalueCube.Place); }
        }

        public override bool IsDragged
        {
            get { return isDragged; }
        }

        public PlaceValueCube PlacevalueCube
        {
            get { return placevalueCube; }
        }

        #region Init

        /// <summary>
        /// Cubes with Place above zero get an anchor half their height below the transform, for
        /// example size.y 2 gives (0, -1, 0); a Place 0 cube keeps a zero offset.
        /// </summary>
        public override void Init()
        {
            placevalueCube = GetComponent<PlaceValueCube>();
            boxCollider = GetComponent<BoxCollider>();

            if (placevalueCube.Place > 0)
            {
                bottomAnchorOffset = new Vector3(0f, -placevalueCube.size.y / 2, 0f);
            }
        }

        #endregion

        #region Update

        private void Update()
        {
            // While the cube is heading to a platform, targetting is forced off every frame until
            // AddToPlatform clears the flag.
            if (isTravelingTowardsPlaform)
            {
                placevalueCube.animation.targetting = false;
            }

            UpdatePlaceValueMagnetDrag();
        }

        /// <summary>
        /// Runs only for a cube that is on a platform and belongs to a non-empty group. The group's
        /// first member decides the outcome: if that leader has a platform, this cube stays put
        /// with targetting off; otherwise this cube leaves its platform and turns targetting back
        /// on to follow the group.
        /// </summary>
        private void UpdatePlaceValueMagnetDrag()
        {
            if (Platform != null && placevalueCube.group != null && placevalueCube.group.count > 0)
            {
                if (placevalueCube.group.members[0].GetComponent<GroupableEntity>().Platform != null)
                {
                    placevalueCube.animation.targetting = false;
                }
                else
                {
                    RemoveFromPlatform();
                    placevalueCube.animation.targetting = true;
                }
            }
        }

        #endregion

        private void OnDragStart(Movable movable, Vector3 position)
        {
            isDragged = true;
            // Each new drag re-authorizes group propagation, so the first AddToPlatform after this
            // drag can bring the magnetized cubes along.
            GroupablePlaceValueInteractionWithDownScale.AuthorizeNextMagnetizedCubesAdditionToPlatform();
            DragStart.Invoke(this);
        }

        private void OnDrag(Movable movable, Vector3 position)
        {
            Drag.Invoke(this);
        }

        private void OnDragEnd(Movable movable, Vector3 position)
        {
            isDragged = false;
            DragEnd.Invoke(this);
        }

        public override void OnAddedToScene()
        {
            // The Movable found here is kept and reused by OnRemovedFromScene to remove the same
            // handlers.
            movable = GetComponentInChildren<Movable>();
            movable.MoveBegin += OnDragStart;
            movable.Move += OnDrag;
            movable.MoveEnd += OnDragEnd;
        }

        public override void OnRemovedFromScene()
        {
            movable.MoveBegin -= OnDragStart;
            movable.Move -= OnDrag;
            movable.MoveEnd -= OnDragEnd;
        }

        public override void AddToPlatform(GroupingPlatform newPlatform)
        {
            base.AddToPlatform(newPlatform);
            // Clearing the flag after the base call stops Update from forcing targetting off now
            // that the cube has arrived.
            isTravelingTowardsPlaform = false;

// This prevents an infinite loop where magnetized cubes are infinitely added to platforms, removed from platforms, added again, etc.
            if (GroupablePlaceValueInteractionWithDownScale.IsMagnetizedCubesAdditionToPlatformPrevented())
            {
                // When additions are flagged as prevented, this call re-authorizes them and the
                // cube joins the platform alone, without moving its group.
                GroupablePlaceValueInteractionWithDownScale.AuthorizeNextMagnetizedCubesAdditionToPlatform();
            }
            else
            {
                AddMagnetizedCubesToPlatform(newPlatform);
            }
        }

        // This allows for a smooth move of a block that is magnetically attracted to other blocks.
        private void AddMagnetizedCubesToPlatform(GroupingPlatform newPlatform)
        {
            // Only the group's first member propagates. Each member it adds runs AddToPlatform
            // too, but stops here because it is not members[0], and members already on newPlatform
            // are skipped.
            if (placevalueCube.group != null && placevalueCube.group.count > 0 &&
                placevalueCube.group.members[0] == placevalueCube)
            {
                foreach (PlaceValueCube cube in placevalueCube.group.members)
                {
                    if (cube != null && cube != placevalueCube)
                    {
                        // Every member cube must carry a GroupableEntity component.
                        GroupableEntity entity = cube.GetComponent<GroupableEntity>();
                        if (entity.Platform != newPlatform)
                        {
                            entity.AddToPlatform(newPlatform);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only marks the cube as travelling and stops targetting; the actual placement happens
        /// later through AddToPlatform.
        /// </summary>
        public override void TravelToPlatform(GroupingPlatform platform)
        {
            isTravelingTowardsPlaform = true;
            placevalueCube.animation.targetting = false;
        }

        public override bool Overlaps(Rect bounds)
        {
            // Builds a 2D rect from the collider's world bounds and drops z. For example, min (1,
            // 2) and size (2, 2) covers x 1 to 3 and y 2 to 4.
            return bounds.Overlaps(new Rect(boxCollider.bounds.min, boxCollider.bounds.size));
        }
    }

    public class GroupableEntityValuable : GroupableEntity
    {
        private Dragable dragable;
        private ValuableBase valuableBase;
        private ValuableType valuableType;

        public override int Value
        {
            get { return valuableBase.IntValue; }
        }


        #region Init

        /// <summary>
        /// The kind is chosen by layer: objects on the "Nums" layer are Noom and anything else is
        /// Apple. Only apples get a bottom offset of -0.65.
        /// </summary>
        public override void Init()
        {
            valuableBase = GetComponent<ValuableBase>();

            if (gameObject.layer == LayerMask.NameToLayer("Nums"))
            {
                valuableType = ValuableType.Noom;
            }
            else
            {
                valuableType = ValuableType.Apple;
            }

            if (valuableType == ValuableType.Apple)
            {
                bottomAnchorOffset = new Vector3(0f, -.65f, 0f);
            }
        }

        #endregion


        private void OnDragStart(Touchable dragable)
        {
            isDragged = true;
            DragStart.Invoke(this);
        }

        private void OnDrag(Touchable dragable)
        {
            Drag.Invoke(this);
        }

        private void OnDragEnd(Touchable dragable)
        {
            isDragged = false;
            DragEnd.Invoke(this);
        }

        public override void OnAddedToScene()
        {
            // The Dragable found here is reused by OnRemovedFromScene, so this must run first.
            dragable = GetComponentInChildren<Dragable>();
            dragable.m_DraggedStartTch += OnDragStart;
            dragable.m_DraggedTch += OnDrag;
            dragable.m_DraggedEndTch += OnDragEnd;
        }

        public override void OnRemovedFromScene()
        {
            dragable.m_DraggedStartTch -= OnDragStart;
            dragable.m_DraggedTch -= OnDrag;
            dragable.m_DraggedEndTch -= OnDragEnd;
        }

        public override void AddToPlatform(GroupingPlatform newPlatform)
        {
            base.AddToPlatform(newPlatform);
            isTravelingTowardsPlaform = false;

            // While on a platform, a Noom turns off its NumsAvoidance and BoxCollider, and an
            // apple deactivates its GoAvoidance. RemoveFromPlatform restores them.
            if (valuableType == ValuableType.Noom)
            {
                gameObject.GetComponent<NumsAvoidance>().enabled = false;
                gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                gameObject.GetComponentInChildren<GoAvoidance>().m_IsActive = false;
            }
        }

        public override void RemoveFromPlatform()
        {
            // The base call only touches the model when a live platform is set, but avoidance is
            // re-enabled either way.
            base.RemoveFromPlatform();

            if (valuableType == ValuableType.Noom)
            {
                gameObject.GetComponent<NumsAvoidance>().enabled = true;
                gameObject.GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                gameObject.GetComponentInChildren<GoAvoidance>().m_IsActive = true;
            }
        }

        public override void TravelToPlatform(GroupingPlatform platform)
        {
            isTravelingTowardsPlaform = true;
        }

        public override bool Overlaps(Rect bounds)
        {
            if (valuableType == ValuableType.Apple)
            {
                // An apple is a 1 by 1 square centred on its position.
                return bounds.Overlaps(new Rect(transform.position.x - 0.5f, transform.position.y - 0.5f, 1, 1));
            }

            // A Noom is one unit wide and extends upward from its position by valuableBase.Value.
            // For example, Value 3 at (0, 0) covers x -0.5 to 0.5 and y 0 to 3.
            return bounds.Overlaps(new Rect(transform.position.x - .5f, transform.position.y, 1, valuableBase.Value));
        }

        public enum ValuableType
        {
            Noom,
            Apple
        }
    }
}
