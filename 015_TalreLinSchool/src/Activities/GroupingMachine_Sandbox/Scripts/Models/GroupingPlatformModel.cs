/*
 * Holds one platform's entities and their summed value, and coordinates a chain of attached
 * platforms through the root platform's model. Every model keeps a reference to the root and a
 * list of attached platforms. The root's list is the chain, and methods without the Root prefix
 * mostly forward to attachedPlatformsRoot.Model. Adding or removing an entity recalculates this
 * platform's value. If the value changed, the root recomputes the total, broadcasts it to each
 * attached model, and refreshes every model's equalized flag. SetAsRoot must run before the value
 * changes, since RecalculateValue dereferences the root.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models
{
    public class GroupingPlatformModel : MonoBehaviour
    {
        public class GroupingPlatformValueEvent : UnityEvent<int>
        {
        }

        public class GroupingPlatformEntityEvent : UnityEvent<GroupableEntity>
        {
        }


        /// <summary>
        /// Listeners get the new sum only when it actually changes, plus once at Start.
        /// </summary>
        public GroupingPlatformValueEvent IndividualPlatformValueChanged = new GroupingPlatformValueEvent();
        public GroupingPlatformValueEvent TotalAttachedPlatformsValueChanged = new GroupingPlatformValueEvent();
        public GroupingPlatformEntityEvent EntityAdded = new GroupingPlatformEntityEvent();
        public GroupingPlatformEntityEvent EntityRemoved = new GroupingPlatformEntityEvent();
        public UnityEvent EqualizedStatusChanged = new UnityEvent();
        public UnityEvent ValueVisibilityChanged = new UnityEvent();
        public UnityEvent TotalValueVisibilityChanged = new UnityEvent();

        /// <summary>
        /// Gates only the Root toggle methods; the Root set methods and direct setters ignore it.
        /// </summary>
        private bool enableBlindsToggle = true;

        public bool EnableBlindsToggle
        {
            set { enableBlindsToggle = value; }
        }


        private GroupingPlatform attachedPlatformsRoot;

        private bool isAttachedPlatformsRoot = true;

        public bool IsAttachedPlatformsRoot
        {
            get { return isAttachedPlatformsRoot; }
        }

        public GroupingPlatform AttachedPlatformsRoot
        {
            get { return attachedPlatformsRoot; }
        }

        /// <summary>
        /// On the root this is the ordered chain, with GetRightmostAttachedPlatform returning the
        /// last entry. Right after SetAsRoot, it holds only the root platform.
        /// </summary>
        private List<GroupingPlatform> attachedPlatforms = new List<GroupingPlatform>();

        public List<GroupingPlatform> AttachedPlatforms
        {
            get { return attachedPlatforms; }
        }

        public int AttachedPlatformsCount
        {
            get { return attachedPlatforms.Count; }
        }

        private bool valueEqualizedWithOtherPlatforms = true;

        public bool ValueEqualizedWithOtherPlatforms
        {
            get { return valueEqualizedWithOtherPlatforms; }
        }

        private bool valueVisible = true;

        public bool ValueVisible
        {
            get { return valueVisible; }
        }

        private bool totalValueVisible = true;

        public bool TotalValueVisible
        {
            get { return totalValueVisible; }
        }


        private int value = 0;

        public int Value
        {
            get { return value; }
        }

        private int totalAttachedPlatformsValue;

        public int TotalAttachedPlatformsValue
        {
            get { return totalAttachedPlatformsValue; }
        }

        private List<GroupableEntity> entities = new List<GroupableEntity>();

        public List<GroupableEntity> Entities
        {
            get { return entities; }
        }


        private void Start()
        {
            // Broadcasts the initial value and equalized state so views show them before any
            // entity arrives.
            IndividualPlatformValueChanged.Invoke(value);
            EqualizedStatusChanged.Invoke();
        }

        /// <summary>
        /// Resets the list to just the root. For the root itself, the list then contains its own
        /// platform, so its value counts in the total and in equality checks.
        /// </summary>
        public void SetAsRoot(bool isRoot, GroupingPlatformModel rootModel, GroupingPlatform root)
        {
            attachedPlatformsRoot = root;
            isAttachedPlatformsRoot = isRoot;
            attachedPlatforms.Clear();
            attachedPlatforms.Add(root);

            if (isRoot)
            {
                gameObject.name = "RootPlatform";
            }

            RootUpdateAttachedPlatformsTotalValue();
        }


        /// <summary>
        /// There is no duplicate check, so adding the same entity twice counts its value twice.
        /// </summary>
        public void AddEntity(GroupableEntity newEntity)
        {
            entities.Add(newEntity);
            RecalculateValue();
            EntityAdded.Invoke(newEntity);
        }

        /// <summary>
        /// Sums entity values, for example 10 + 1 + 1 = 12. The event and the root update fire only
        /// when the sum differs, so a zero-value entity raises no value event.
        /// </summary>
        private void RecalculateValue()
        {
            int newValue = 0;

            foreach (GroupableEntity entity in entities)
            {
                newValue += entity.Value;
            }

            if (newValue != value)
            {
                value = newValue;
                IndividualPlatformValueChanged.Invoke(newValue);
                attachedPlatformsRoot.Model.RootUpdateAttachedPlatformsTotalValue();
            }
        }

        /// <summary>
        /// Splits the chain around splitPoint and leaves splitPoint in neither part. For example,
        /// [A, B, C, D] split at C keeps [A, B] and returns [D]. If splitPoint is absent,
        /// everything is kept and the result is empty. Totals are not recomputed here.
        /// </summary>
        public List<GroupingPlatform> SplitAt(GroupingPlatform splitPoint)
        {
            List<GroupingPlatform> splitPlatforms = new List<GroupingPlatform>();


            List<GroupingPlatform> oldPlatforms = new List<GroupingPlatform>();

            bool split = false;

            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                if (platform == splitPoint)
                {
                    split = true;
                }
                else if (!split)
                {
                    oldPlatforms.Add(platform);
                }
                else
                {
                    splitPlatforms.Add(platform);
                }
            }

            attachedPlatforms = oldPlatforms;
            return splitPlatforms;
        }

        public GroupingPlatform GetRightmostAttachedPlatform()
        {
            int count = attachedPlatforms.Count;
            // Requires at least one attached platform; an empty list throws.
            return attachedPlatforms[count - 1];
        }

        public int RootCalculateTotalAttachedPlatformsValue()
        {
            int newValue = 0;

            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                newValue += platform.Model.Value;
            }

            return newValue;
        }

        /// <summary>
        /// Uses this model's own list, so calling it on the root is what reaches the whole chain.
        /// </summary>
        public void RootUpdateAttachedPlatformsTotalValue()
        {
            totalAttachedPlatformsValue = RootCalculateTotalAttachedPlatformsValue();

            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                platform.Model.TotalAttachedPlatformsValueChanged.Invoke(totalAttachedPlatformsValue);
            }


            UpdateEqualizedStatus();
        }

        private void UpdateEqualizedStatus()
        {
            // Equality is always judged by the root, then applied here and to each listed model; a
            // repeated update is a no-op.
            bool equalized = attachedPlatformsRoot.Model.RootIsValueEqualizedAcrossPlatforms();

            UpdateValueEqualized(equalized);


            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                platform.Model.UpdateValueEqualized(equalized);
            }
        }

        public void UpdateValueEqualized(bool newValue)
        {
            // The event fires only on an actual change.
            if (newValue != valueEqualizedWithOtherPlatforms)
            {
                valueEqualizedWithOtherPlatforms = newValue;
                EqualizedStatusChanged.Invoke();
            }
        }


        public bool IsValueEqualizedAcrossPlatforms()
        {
            return attachedPlatformsRoot.Model.RootIsValueEqualizedAcrossPlatforms();
        }

        /// <summary>
        /// Compares each attached platform with this model's value. Values 3, 3, 4 give false, and
        /// an empty list gives true.
        /// </summary>
        public bool RootIsValueEqualizedAcrossPlatforms()
        {
            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                if (platform.Model.Value != value)
                    return false;
            }

            return true;
        }

        public bool RootAttachedPlatformsOverlapRect(Rect rect)
        {
            // True when any attached platform's base or drop area overlaps the rect.
            return attachedPlatforms
                .Where(x => x.BaseRect.Overlaps(rect) || x.DropAreaRect.Overlaps(rect)).Any();
        }

        public void RemoveEntity(GroupableEntity entity)
        {
            // Removing an entity that is not present still recalculates and raises EntityRemoved.
            entities.Remove(entity);
            RecalculateValue();
            EntityRemoved.Invoke(entity);
        }

        public void AddToAttachedPlatforms(GroupingPlatform newPlatform)
        {
            attachedPlatforms.Add(newPlatform);
            // The name is the new index: after SetAsRoot the list holds one platform, so the first
            // added becomes "platform1". The newcomer also inherits the current visibility flags.
            newPlatform.name = "platform" + (attachedPlatforms.Count - 1).ToString();
            RootUpdateAttachedPlatformsTotalValue();
            newPlatform.Model.SetValueVisibility(valueVisible);
            newPlatform.Model.SetTotalValueVisibility(totalValueVisible);
        }

        public void ToggleValueVisibility()
        {
            attachedPlatformsRoot.Model.RootToggleValueVisibilityAllPlatforms();
        }

        public void ToggleTotalValueVisibility()
        {
            attachedPlatformsRoot.Model.RootToggleTotalValueVisibilityAllPlatforms();
        }

        public int CountPlatformsAttachedBefore(GroupingPlatform platform)
        {
            return attachedPlatformsRoot.Model.CountPlatformsBefore(platform);
        }

        /// <summary>
        /// Returns the index of splitPoint in the root's list, or the list's count when it is
        /// absent.
        /// </summary>
        private int CountPlatformsBefore(GroupingPlatform splitPoint)
        {
            int amount = 0;
            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                if (platform == splitPoint)
                {
                    return amount;
                }

                amount++;
            }

            return amount;
        }

        public void RootToggleValueVisibilityAllPlatforms()
        {
            // Flips the root's own flag and pushes it to every attached model, including the root
            // itself.
            if (enableBlindsToggle)
                RootSetValueVisibilityAllPlatforms(!valueVisible);
        }

        public void RootSetValueVisibilityAllPlatforms(bool newStatus)
        {
            valueVisible = newStatus;
            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                platform.Model.SetValueVisibility(valueVisible);
            }
        }

        public void RootToggleTotalValueVisibilityAllPlatforms()
        {
            if (enableBlindsToggle)
                RootSetTotalValueVisibilityAllPlatforms(!totalValueVisible);
        }

        public void RootSetTotalValueVisibilityAllPlatforms(bool newStatus)
        {
            totalValueVisible = newStatus;
            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                platform.Model.SetTotalValueVisibility(totalValueVisible);
            }
        }

        public int RootGetLargestValueInAttachedPlatforms()
        {
            // Starts from the root's own value, so the result is at least that.
            int largestValue = value;

            foreach (GroupingPlatform platform in attachedPlatforms)
            {
                if (platform.Model.Value > largestValue)
                {
                    largestValue = platform.Model.Value;
                }
            }

            return largestValue;
        }

        public void SetValueVisibility(bool newValue)
        {
            // Always raises the event, even when the value is unchanged.
            valueVisible = newValue;
            ValueVisibilityChanged.Invoke();
        }

        public void SetTotalValueVisibility(bool newValue)
        {
            totalValueVisible = newValue;
            TotalValueVisibilityChanged.Invoke();
        }
    }
}
