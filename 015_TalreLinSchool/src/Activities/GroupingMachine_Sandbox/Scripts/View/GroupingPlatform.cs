/*
 * Runs one platform of the grouping machine and the groups it forms with others. Each group has a
 * root, found through GetAttachedPlatformsRoot. Root-prefixed methods are called on that root, and
 * the other methods delegate to it. Attaching reparents a platform under the root's childPlatforms
 * at fixed spacing and points its Dragables at the root. It also leaves the add, duplicate and
 * counter UI only on the rightmost member, and Split cuts a group at this platform. The platform
 * also gives each entity added to its model a GroupableEntityHover, lays entities out in rows of
 * three and grows the drop area to fit.
 */
namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers;
    using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
    using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
    using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using global::Zenject;

    public class GroupingPlatform : MonoBehaviour
    {
        [Inject] private GroupingPlatformManager platformManager;

        [SerializeField] private GameObject attachedPlatformsValueCounter;
        [SerializeField] private DragableEventButton addPlatformButton;
        [SerializeField] private DragableEventButton duplicatePlatformButton;
        [SerializeField] private GameObject addPlatformButtonBlinds;
        [SerializeField] private Transform childPlatforms;
        [SerializeField] private Transform hoverLowerLimit;
        [SerializeField] private BoxCollider dropArea;
        [SerializeField] private BoxCollider sliceArea;
        [SerializeField] private BoxCollider baseArea;
        [SerializeField] private Dragable mainDragable;
        [SerializeField] private List<Dragable> dragables;
        [SerializeField] private GroupingPlatformModel model;

        /// <summary>
        /// Kept in the same order as model.Entities, because RecalculateHoverOffsets pairs the two
        /// by index.
        /// </summary>
        private List<GroupableEntityHover> hoverComponents = new List<GroupableEntityHover>();
        private GroupableEntityDuplicator groupableEntityDuplicator;

        public Dragable MainDragable
        {
            get
            {
                return mainDragable;
            }
        }

        public List<Dragable> Dragables
        {
            get
            {
                return dragables;
            }
        }
        public Rect DropAreaRect
        {
            get
            {
                // The 3D bounds convert to Vector2, so the Rect keeps only x and y.
                return new Rect(dropArea.bounds.min, dropArea.bounds.size);
            }
        }

        public Rect BaseRect
        {
            get
            {
                return new Rect(baseArea.bounds.min, baseArea.bounds.size);
            }
        }

        public GroupingPlatformModel Model
        {
            get
            {
                return model;
            }
        }
        public bool IsDragged
        {
            get
            {
                // Asked of the root, so dragging any member counts as dragging the whole group.
                return GetAttachedPlatformsRoot().RootIsDragged();
            }
        }

        public Vector3 AddButtonPosition
        {
            get
            {
                return addPlatformButton.transform.position;
            }
        }

        public List<GroupingPlatform> AttachedPlatforms
        {
            get { return model.AttachedPlatforms; }
        }

        public Transform HoverLowerLimit
        {
            get
            {
                return hoverLowerLimit;
            }
        }

        private void Awake()
        {
            // Every platform starts as the root of its own group; SetRoot later passes false when
            // it joins another.
            model.SetAsRoot(true, model, this);
            addPlatformButton.Clicked.AddListener(OnAddPlatformClicked);
            duplicatePlatformButton.Clicked.AddListener(OnDuplicatePlatformClicked);
            model.EntityAdded.AddListener(OnEntityAdded);
            model.EntityRemoved.AddListener(OnEntityRemoved);
        }

        private void Start()
        {
            platformManager.PlatformAdded(this);
        }

        public GroupingPlatform GetRightmostAttachedPlatform()
        {
            return model.GetRightmostAttachedPlatform();
        }

        /// <summary>
        /// The root's model returns the platforms that leave with this one. This platform becomes
        /// their new root and they are reattached under it. The old group's rightmost platform gets
        /// its UI back and the old group's total is recomputed.
        /// </summary>
        public void Split()
        {
            GroupingPlatform attachedPlatformsRoot = GetAttachedPlatformsRoot();
            List<GroupingPlatform> splittedPlatforms = attachedPlatformsRoot.Model.SplitAt(this);
            // Must come before the reattach loop, since RootAttachSinglePlatform reads this
            // model's rightmost platform and platform count.
            model.SetAsRoot(true, model, this);

            foreach (var dra in dragables)
            {
                dra.SetRoot(gameObject);
            }

            foreach (var platform in splittedPlatforms)
            {
                RootAttachSinglePlatform(platform);
            }

            // small up-right offset, only as tactile feedback
            transform.position += Vector3.right * 2f;
            // Leaves the old root's childPlatforms so the old group no longer carries it.
            transform.SetParent(null);
            GroupingPlatform rightmostPlatform = attachedPlatformsRoot.GetRightmostAttachedPlatform();
            rightmostPlatform.ToggleCounterUI(true);
            rightmostPlatform.ToggleAddButton(true);
            rightmostPlatform.ToggleDuplicateButton(true);
            attachedPlatformsRoot.Model.RootUpdateAttachedPlatformsTotalValue();
        }

        private void OnEntityAdded(GroupableEntity entity)
        {
            // An entity arriving from elsewhere may still carry a hover component; it is replaced
            // so the new one points at this platform.
            GroupableEntityHover hoverComponent = entity.gameObject.GetComponent<GroupableEntityHover>();
            if (hoverComponent != null)
            {
                Destroy(hoverComponent);
            }
            hoverComponent = entity.gameObject.AddComponent<GroupableEntityHover>();
            hoverComponent.Platform = this;
            hoverComponent.Entity = entity;
            hoverComponents.Add(hoverComponent);
            // Every offset is recomputed, because one more entity can change how the last row is
            // spread.
            RecalculateHoverOffsets();
            ResizeDropArea();
        }

        private void ResizeDropArea()
        {
            Vector3 dropAreaSize = dropArea.size;
            // +150 amount as offset (starter) as base height of droparea, +25 each time we add a row (three objects in one row)
            dropAreaSize.y = 150 + (model.Entities.Count / 3) * 25;
            dropArea.size = dropAreaSize;
            Vector3 dropAreaCenter = dropArea.center;
            // Keeps the bottom edge at 15: 7 entities give 7 / 3 = 2 extra rows, height 200 and
            // centre 115; no entities give 150 and 90.
            dropAreaCenter.y = 15 + dropArea.size.y / 2;
            dropArea.center = dropAreaCenter;
        }

        private void RecalculateHoverOffsets()
        {
            // Columns are a 3.6th of the drop area width apart; rows stack a quarter of that same
            // width apart.
            float horizontalOffset = dropArea.bounds.size.x / 3.6f;
            float verticalOffset = dropArea.bounds.size.x / 4;
            int entitiesOnFullRow = (model.Entities.Count / 3) * 3;
            int entitiesOnUnfilledRow = model.Entities.Count - entitiesOnFullRow;
            for (int entityIndex = 0; entityIndex < model.Entities.Count; ++entityIndex)
            {
                float horizontalFormationOffset = ((entityIndex % 3) - 1) * horizontalOffset;
                // Last-row example: with 5 entities, entities 3 and 4 take the left and centre
                // columns shifted right by width / 7; with 4 entities, the lone entity 3 is
                // centred at 0.
                if (entityIndex >= entitiesOnFullRow)
                {
                    if (entitiesOnUnfilledRow == 1)
                    {
                        horizontalFormationOffset = 0;
                    }
                    else
                    {
                        horizontalFormationOffset += dropArea.bounds.size.x / 7;
                    }
                }
                // Every slot, the centred one too, moves left by a thirtieth of the width.
                horizontalFormationOffset -= dropArea.bounds.size.x / 30;

                // Row 0 starts at the hover lower limit, measured from the platform position that
                // GroupableEntityHover adds this offset to.
                float vertialFormationOffset = hoverLowerLimit.position.y - transform.position.y;
                vertialFormationOffset += Mathf.FloorToInt(entityIndex / 3) * verticalOffset;

                // Needs a hoverComponents entry for every index of model.Entities.
                hoverComponents[entityIndex].GridFormationOffset = new Vector2(horizontalFormationOffset, vertialFormationOffset);
            }
        }

        public void RemoveEntityHover(GroupableEntity entity)
        {
            GroupableEntityHover hoverComponent = entity.GetComponent<GroupableEntityHover>();
            hoverComponents.Remove(hoverComponent);
            Destroy(hoverComponent);
        }

        private void OnEntityRemoved(GroupableEntity entity)
        {
            RemoveEntityHover(entity);
            RecalculateHoverOffsets();
            ResizeDropArea();
        }

        private void OnAddPlatformClicked()
        {
            // New platforms attach through the root, so they join the group's right end.
            GroupingPlatform newPlatform = platformManager.SpawnPlatform();
            GetAttachedPlatformsRoot().RootAttachSinglePlatform(newPlatform);
        }

        private void OnDuplicatePlatformClicked()
        {
            // The duplicator is looked up in the scene on the first click and cached; with none
            // present the click throws.
            if (groupableEntityDuplicator == null)
            {
                groupableEntityDuplicator = FindObjectOfType<GroupableEntityDuplicator>();
                if (groupableEntityDuplicator == null)
                {
                    throw new Exception("Must add a GroupableEntityDuplicator to the scene to use the duplicate button");
                }
            }
            // Only GroupableEntityDuplicatorException is caught and ends the click quietly; any
            // other exception propagates.
            try
            {
                IEnumerable<GroupableEntity> entities = groupableEntityDuplicator.Duplicate(model.Entities, this.transform.position);
                GroupingPlatform newPlatform = platformManager.SpawnPlatform();
                foreach (GroupableEntity entity in entities)
                {
                    entity.AddToPlatform(newPlatform);
                }
                GetAttachedPlatformsRoot().RootAttachSinglePlatform(newPlatform);
            }
            catch (GroupableEntityDuplicatorException)
            {
            }
        }

        public GroupingPlatform GetAttachedPlatformsRoot()
        {
            return model.IsAttachedPlatformsRoot ? this : model.AttachedPlatformsRoot;
        }

        /// <summary>
        /// Makes this platform a member of rootPlatform's group and points its Dragables at the
        /// root's GameObject.
        /// </summary>
        public void SetRoot(GroupingPlatform rootPlatform)
        {
            model.SetAsRoot(false, rootPlatform.Model, rootPlatform);
            foreach (var dragable in dragables)
            {
                dragable.SetRoot(rootPlatform.gameObject);
            }
        }

        /// <summary>
        /// Meant for a root: scans the Dragables of every attached platform and returns true at the
        /// first one being dragged.
        /// </summary>
        public bool RootIsDragged()
        {
            foreach (GroupingPlatform platform in model.AttachedPlatforms)
            {
                foreach (Dragable dragable in platform.Dragables)
                {
                    if (dragable.IsDraged)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void RootAttachSinglePlatform(GroupingPlatform addedPlatform)
        {
            // UI is hidden on the rightmost platform before the new one is added, while that
            // platform is still the rightmost.
            HideAddButtonsAndCounterUI(GetRightmostAttachedPlatform());
            addedPlatform.SetRoot(this);
            model.AddToAttachedPlatforms(addedPlatform);
            addedPlatform.transform.SetParent(childPlatforms);
            addedPlatform.transform.localScale = Vector3.one;
            // Members sit 169 local units apart, so the third attached platform (count 3) goes to
            // x = 338; unit local scale makes it follow the parent's scale.
            addedPlatform.transform.localPosition = new Vector3(169f * (model.AttachedPlatformsCount - 1), 0f, 0f);
        }

        public void RootHideRightmostAddButtons()
        {
            GetRightmostAttachedPlatform().ToggleAddButton(false);
            GetRightmostAttachedPlatform().ToggleDuplicateButton(false);
        }

        private void HideAddButtonsAndCounterUI(GroupingPlatform platform)
        {
            platform.ToggleCounterUI(false);
            platform.ToggleAddButton(false);
            platform.ToggleDuplicateButton(false);
        }

        public void AppendGroupOfAttachedPlatforms(GroupingPlatform otherGroupRoot)
        {
            HideAddButtonsAndCounterUI(GetRightmostAttachedPlatform());
            GetAttachedPlatformsRoot().RootAppendGroupOfAttachedPlatforms(otherGroupRoot);
        }

        public void RootAppendGroupOfAttachedPlatforms(GroupingPlatform rootOfGroupToAppend)
        {
            // Iterates a ToArray copy, so changes to the other group's list during reattachment do
            // not disturb the loop.
            foreach (GroupingPlatform platform in rootOfGroupToAppend.Model.AttachedPlatforms.ToArray())
            {
                RootAttachSinglePlatform(platform);
            }
            model.RootUpdateAttachedPlatformsTotalValue();
        }

        public void ToggleCounterUI(bool value)
        {
            attachedPlatformsValueCounter.gameObject.SetActive(value);
        }

        public void ToggleAddButton(bool value)
        {
            addPlatformButton.gameObject.SetActive(value);
            // The blinds take the add button's place whenever it is hidden.
            addPlatformButtonBlinds.gameObject.SetActive(!value);
        }

        public void ToggleDuplicateButton(bool value)
        {
            duplicatePlatformButton.gameObject.SetActive(value);
        }

        public bool DropAreaContainsPoint(Vector3 point)
        {
            // Setting z to the collider's centre makes the test depend on x and y only.
            point.z = dropArea.bounds.center.z;
            return dropArea.bounds.Contains(point);
        }

        public bool IsPointInsideSliceArea(Vector3 point)
        {
            point.z = sliceArea.bounds.center.z;
            return sliceArea.bounds.Contains(point);
        }

        public bool PlatformAttachmentPointsOverlap(GroupingPlatform draggedPlatform)
        {
            // Reports an overlap when the dragged platform's add button lies inside this
            // platform's slice area.
            return IsPointInsideSliceArea(draggedPlatform.AddButtonPosition);
        }

        public bool AttachedPlatformsOverlapRect(Rect rect)
        {
            return GetAttachedPlatformsRoot().Model.RootAttachedPlatformsOverlapRect(rect);
        }

        public bool BelongsToSameGroup(GroupingPlatform otherPlatform)
        {
            return GetAttachedPlatformsRoot().RootBelongsToSameGroup(otherPlatform);
        }

        public bool RootBelongsToSameGroup(GroupingPlatform otherPlatform)
        {
            // Must be called on a root; membership is the root's AttachedPlatforms list.
            return model.AttachedPlatforms.Contains(otherPlatform);
        }

        private void OnDestroy()
        {
            addPlatformButton.Clicked.RemoveListener(OnAddPlatformClicked);
            duplicatePlatformButton.Clicked.RemoveListener(OnDuplicatePlatformClicked);
            model.EntityAdded.RemoveListener(OnEntityAdded);
            model.EntityRemoved.RemoveListener(OnEntityRemoved);
        }
    }
}
