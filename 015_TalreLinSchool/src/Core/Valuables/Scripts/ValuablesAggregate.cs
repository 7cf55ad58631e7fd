/*
 * Merges draggable valuables of the same unit into one stack and splits them again. While this
 * object's Dragable is being dragged, a trigger contact with another aggregate calls Aggregate.
 * Aggregate absorbs the other object, first splitting it and re-absorbing its members, then
 * switches off its colliders and dragging and sets the stack value from SumValue. Each frame,
 * Update advances queued animations and pulls every absorbed object toward the one before it,
 * forming a trailing column. The Dragable's m_ClickedUp event fires Explose, which detaches every
 * member, restores its components and plays a pop-in on its avoidance object.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 649

using TalreLin.School.Core.Tools.Nums.Scripts;

using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace TalreLin.School.Core.Valuables.Scripts {


    public class ValuablesAggregate : MonoBehaviour {

        [SerializeField]
        private Valuable m_Valuable;
        public Valuable ValuableObj { get { return m_Valuable; } }
        [SerializeField]
        private Dragable m_Dgbl;
        [SerializeField]
        private BoxCollider m_BxCol;
        [SerializeField]
        protected TextMesh m_TextValue;
        [SerializeField]
        private RendererAnchor m_RA;
        [SerializeField]
        private BoxCollider m_BxColV;
        /// <summary>
        /// Absorbed valuables, kept in step with the next list: Aggregate adds to both and
        /// DetachObject removes from both, and a member's component is found in the second list by
        /// matching its m_Valuable.
        /// </summary>
        protected List<Valuable> m_LSubObjects = new List<Valuable>();
        private List<ValuablesAggregate> m_LSubObjectsAggregateComponents = new List<ValuablesAggregate>();

        /// <summary>
        /// Multiplier applied only to the displayed number; with a factor of 10, a three-object
        /// stack shows 30.
        /// </summary>
        public float m_Factor = 1;
        [SerializeField]
        private GoAvoidance m_Avoidance;

        private ActionMgr m_ActMgr = new ActionMgr();

        /// <summary>
        /// Group size for the test in Aggregate; zero or below, as with the default -1, skips that
        /// test.
        /// </summary>
        public int m_ValueGroupSize = -1;

        public ValuablesAggregationEvent exploseEvent = new ValuablesAggregationEvent();
        public ValuablesAggregationEvent aggregateEvent = new ValuablesAggregationEvent();

        public class ValuablesAggregationEvent : UnityEvent<ValuablesAggregate, List<Valuable>> { }

        void Awake() {
            // Started here so the pop-in actions queued by Detached run through the per-frame
            // m_ActMgr.Update.
            m_ActMgr.Start();
            m_Valuable.m_OnComputed += HandleComputed;
            // Without an assigned Dragable, the nearest one from the parent upward is used; one
            // must exist, since the subscription below dereferences it.
            if (!m_Dgbl) {
                m_Dgbl = transform.parent.GetComponentInParent<Dragable>();
            }
            m_Dgbl.m_ClickedUp += Explose;
        }

        /// <summary>
        /// Runs on each m_OnComputed of the valuable, so the box collider follows the size of what
        /// is drawn under its root.
        /// </summary>
        public void HandleComputed()
            {
                m_BxCol.FitWithRenderer(m_Valuable.m_Root.gameObject);
            }

        public void Disconnect() {
            // The double negation uses Unity's object-to-bool test, so the unsubscribe is skipped
            // when the Dragable is missing or destroyed.
            if (!!m_Dgbl) {
                m_Dgbl.m_ClickedUp -= Explose;
            }
        }

        /// <summary>
        /// Counts this object plus every absorbed one, so a lone object gives 1.
        /// </summary>
        public int AggregateObjectsCount() {
            return m_LSubObjects.Count + 1;
        }

        /// <summary>
        /// Returns false when CanAggregate rejects the object or the group test fails; _TestGroup
        /// turns that test on.
        /// </summary>
        bool Aggregate(ValuablesAggregate objectToAggregate, bool _TestGroup) {
            bool reussite = false;
            if (CanAggregate(objectToAggregate)) {
                // check with ValueGroupSize to know if in subgroup mode or not (units counted or not)
                bool computedAsGroup = false;

                if (_TestGroup) {
                    if (m_ValueGroupSize > 0) {
                        // With m_ValueGroupSize 10: values 7 and 3 give 10, a whole group; 4 and 3
                        // give 7, allowed as a partial group; 7 and 5 give 12, over 10 and not a
                        // multiple, so the merge is refused.
                        int objectNumberTotal = Mathf.RoundToInt(m_Valuable.Value + objectToAggregate.m_Valuable.Value);
                        computedAsGroup = (objectNumberTotal % m_ValueGroupSize == 0);
                        if (objectNumberTotal > m_ValueGroupSize) {
                            if (!computedAsGroup) {
                                return false;
                            }
                        }
                    }
                }
                // Si objet à agréger est agrégateur, exploser avant

                if (objectToAggregate.m_LSubObjectsAggregateComponents.Count > 0) {
                    // The member list is copied first because Explose empties it; each former
                    // member is then absorbed one by one, with the group test dropped once the
                    // total already forms whole groups.
                    List<ValuablesAggregate> lInList = new List<ValuablesAggregate>();
                    lInList.AddRange(objectToAggregate.m_LSubObjectsAggregateComponents);
                    objectToAggregate.Explose();
                    bool recursiveTestGroup = (!computedAsGroup) && _TestGroup;
                    foreach (var vl in lInList)
                    {
                        Aggregate(vl, recursiveTestGroup);
                    }
                }
                m_LSubObjects.Add(objectToAggregate.m_Valuable);
                m_LSubObjectsAggregateComponents.Add(objectToAggregate);
                // The absorbed object's colliders and dragging are switched off so it can neither
                // trigger merges nor be grabbed while stacked.
                ToggleComponents(objectToAggregate.m_Valuable.gameObject, false);
                OnAggregate(objectToAggregate);
                // The stored value is replaced by SumValue, which by default is the object count,
                // so a stack of two absorbing a lone object becomes 3.
                m_Valuable.ForceValue(SumValue());
                RefreshValue();
                reussite = true;
                if (null != aggregateEvent)
                {
                    aggregateEvent.Invoke(this, m_LSubObjects);
                }
            }
           
            return reussite;
        }

        /// <summary>
        /// Subclasses override this to weigh members differently; the default counts every object
        /// as one.
        /// </summary>
        protected virtual float SumValue() {
            return AggregateObjectsCount();
        }

        public void EnableAggregate(bool value) {
            ToggleComponents(gameObject, value);
        }

        /// <summary>
        /// Sets enabled on the BoxCollider and Dragable components that ApplyAll reaches from
        /// target.
        /// </summary>
        void ToggleComponents(GameObject target, bool value) {
            target.ApplyAll<BoxCollider>((_bxC) => {
                _bxC.enabled = value;
            });

            target.ApplyAll<Dragable>((draggableComponent) => {
                draggableComponent.enabled = value;
            });
        }

        protected virtual void OnAggregate(ValuablesAggregate otherObject) { }

        protected virtual bool CanAggregate(ValuablesAggregate otherObject) {
            // Requires a different object with the same unit whose valuable is not already a
            // member.
            return otherObject != this && otherObject.ValuableObj.GetUnit() == ValuableObj.GetUnit()
                    && !m_LSubObjects.Contains(otherObject.m_Valuable);     // Check if not already aggregated
        }

        protected virtual void RefreshValue() {
            RefreshValueText();
            RefreshSignVisibility();
        }

        /// <summary>
        /// A valuable holding several individual objects shows its own IntValue; otherwise the
        /// stack count is shown. Both are scaled by m_Factor.
        /// </summary>
        private void RefreshValueText() {
            if (m_Valuable.IndividualObjects.Count > 1) {
                m_TextValue.text = ((m_Valuable.IntValue) * m_Factor).ToString();
            }
            else {
                m_TextValue.text = ((AggregateObjectsCount()) * m_Factor).ToString();
            }
        }

        /// <summary>
        /// The RendererAnchor object is shown for a multi-object valuable with a positive value, or
        /// when anything has been absorbed; otherwise it is hidden.
        /// </summary>
        private void RefreshSignVisibility() {
            if (m_Valuable.IndividualObjects.Count > 1 && m_Valuable.IntValue > 0) {
                m_RA.gameObject.SetActive(true);
                return;
            }

            if (m_LSubObjects.Count > 0) {
                m_RA.gameObject.SetActive(true);
            }
            else {
                m_RA.gameObject.SetActive(false);
            }
        }

        void Update() {
            m_ActMgr.Update();
            ComputeLPos();
        }

        /// <summary>
        /// Each member follows its predecessor, the first one following this object, aiming 0.06
        /// below it. The follow speed is 0.25 times the square root of count+1, capped at 0.9:
        /// three members give 0.5, fifteen give 1.0, clamped to 0.9. Depth is then set from the
        /// index, 0.05 per step, overriding the target's z.
        /// </summary>
        void ComputeLPos() {
            GameObject LPrev = gameObject;
            for (int i = 0; i < m_LSubObjects.Count; i++) {
                float ValObjScale = 1;

                GameObject GC = m_LSubObjects[i].gameObject;
                float offsetY = 0.06f;

                Vector3 parentPos = LPrev.transform.position + new Vector3(0, -offsetY, 0.01f);
                Vector3 childPos = GC.transform.position;
                float interpolationSpeed = ValObjScale * (0.25f / (1 / Mathf.Sqrt(m_LSubObjects.Count + 1)));
                interpolationSpeed = Mathf.Min(interpolationSpeed, 0.9f);
                Vector3 diffPos = parentPos - childPos;
                childPos += VALROVIA.Core.Math.Interpolation.Interpolate(Vector3.zero, Vector3.zero + diffPos, interpolationSpeed, ValObjScale, VALROVIA.Core.Math.Ease.Linear);
                childPos.z = 0.05f * (i + 1);
                GC.transform.position = childPos;
                LPrev = GC;
            }
        }

        /// <summary>
        /// Removes one unit. It first lowers the valuable's own value when it holds several
        /// objects; otherwise it destroys the last absorbed member and recounts; a lone valuable is
        /// decremented.
        /// </summary>
        public void LoseOne() {
            if (m_Valuable.IndividualObjects.Count > 1) {
                m_Valuable.m_SubGroup = false;
                m_Valuable.SetValue(m_Valuable.IntValue - 1);
                RefreshValue();
            }
            else {
                if (AggregateObjectsCount() > 1) {
                    Valuable valuableToRemove = m_LSubObjects[m_LSubObjects.Count - 1];
                    m_LSubObjects.Remove(valuableToRemove);
                    Destroy(valuableToRemove.gameObject);
                    m_Valuable.ForceValue(SumValue());
                    RefreshValueText();
                }
                else {
                    m_Valuable.SetValue(m_Valuable.IntValue - 1);
                    RefreshValue();
                }
            }
        }

        /// <summary>
        /// Frees a member: unparents it at z 0, subtracts its IntValue from this value, plays its
        /// pop-in, drops it from both lists and re-enables its colliders and dragging. Objects that
        /// are not members are ignored.
        /// </summary>
        protected virtual void DetachObject(Valuable obj) {
            if (m_LSubObjects.Contains(obj)) {
                obj.transform.parent = null;
                Vector3 gOPos = obj.transform.position;
                gOPos.z = 0;
                obj.transform.position = gOPos;
                m_Valuable.ForceValue(m_Valuable.IntValue - obj.IntValue);

                GetAggregateComponent(obj).Detached();
                m_LSubObjects.Remove(obj);
                RemoveAggregateComponent(obj);
                ToggleComponents(obj.gameObject, true);
                RefreshValue();
            }
        }

        /// <summary>
        /// Grows the avoidance object from zero to full scale with a BackOut ease, driven each
        /// frame by m_ActMgr; nothing happens when there is no avoidance object.
        /// </summary>
        void Detached() {
            if (m_Avoidance != null) {
                m_Avoidance.transform.localScale = Vector3.zero;
                ActionInterpolateVec3 ActIntCol = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.BackOut, Vector3.zero, Vector3.one, 1);
                ActIntCol.m_UpdateValue += () => {
                    m_Avoidance.transform.localScale = ActIntCol.GetValue();
                };
                m_ActMgr.Add(ActIntCol);
            }
        }

        void OnTriggerEnter(Collider otherCollider) {
            // Only the object being dragged absorbs, so when two stacks touch, the dragged one
            // takes in the other.
            if (!!m_Dgbl && m_Dgbl.IsDraged && otherCollider.gameObject.IsTypeOf<ValuablesAggregate>()) {
                ValuablesAggregate aggregateComponent = otherCollider.gameObject.GetComponent<ValuablesAggregate>();
                Aggregate(aggregateComponent, true);
            }
        }

        /// <summary>
        /// Iterates a copy because DetachObject removes entries from m_LSubObjects; the lists are
        /// cleared afterwards, and the event receives the freed valuables.
        /// </summary>
        void Explose() {
            m_LSubObjects.Clean();
            m_LSubObjectsAggregateComponents.Clean();
            List<Valuable> lValToSend = new List<Valuable>();
            lValToSend.AddRange(m_LSubObjects);
            Detached();
            for (int i = 0; i < lValToSend.Count; i++) {
                DetachObject(lValToSend[i]);
            }
            m_LSubObjects.Clear();
            m_LSubObjectsAggregateComponents.Clear();
            RefreshValue();
            if (null != exploseEvent) {
                exploseEvent.Invoke(this, lValToSend);
            }
        }

        ValuablesAggregate GetAggregateComponent(Valuable valuable) {
            ValuablesAggregate valuablesAggregateComponent = null;
            m_LSubObjectsAggregateComponents.Clean();
            for (int i = 0; i < m_LSubObjectsAggregateComponents.Count; i++) {
                if (m_LSubObjectsAggregateComponents[i].m_Valuable == valuable) {
                    valuablesAggregateComponent = m_LSubObjectsAggregateComponents[i];
                    break;
                }
            }
            return valuablesAggregateComponent;
        }

        void RemoveAggregateComponent(Valuable valuable) {
            ValuablesAggregate valuableResult = GetAggregateComponent(valuable);
            if (null != valuableResult) {
                m_LSubObjectsAggregateComponents.Remove(valuableResult);
            }
        }

        void OnDestroy() {
            // The handlers added in Awake are removed before the members are destroyed along with
            // this stack.
            Disconnect();
            m_Valuable.m_OnComputed -= HandleComputed;
            m_LSubObjects.Clean();
            for (int i = 0; i < m_LSubObjects.Count; i++) {
                Destroy(m_LSubObjects[i].gameObject);
            }
        }
        
    }

}
