/*
 * Tracks which fence pieces overlap this piece's trigger box and pairs it with one partner only
 * when each is the other's nearest overlapping piece. It does not detect contacts itself: the
 * sibling spot's enter, stay, exit and compute events drive it, and it keeps the other piece's
 * merger's overlap list in step with its own. When a pair forms, this merger registers itself on
 * the partner's mergeable. A compute event then raises onMergeRequest, and the public ComputeMerge
 * coroutine does the merge, raises onMerge and removes the absorbed piece. The trigger box is
 * resized from the fence whenever its value changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    [RequireComponent(typeof(NoomFenceSpot))]
    public class NoomFenceMerger : MonoBehaviour
    {
        [SerializeField]
        NoomFence noomFence;
        [SerializeField]
        protected NoomFenceSpot noomFenceSpot;
        [SerializeField]
        protected NoomFenceMergeable numsMergeable;
        [SerializeField]
        private BoxCollider mergeableCollider;
        [SerializeField]
        private BoxCollider boxCollider;
        /// <summary>
        /// Pieces inside the trigger box, kept symmetric with the other piece's merger list;
        /// entries whose objects were destroyed compare equal to null and are dropped in
        /// FindClosestMerger.
        /// </summary>
        private List<NoomFenceMergeable> currentlyOverlapping = new List<NoomFenceMergeable>();
        /// <summary>
        /// Cached mutual partner and its merger; ExitClosest clears both, and a null merger makes
        /// Stay try to pair again.
        /// </summary>
        NoomFenceMergeable reciprocallyClosestMergeable = null;
        NoomFenceMerger reciprocallyClosestMerger=null;

        public event Action<NoomFenceMerger, NoomFenceMergeable> onEnter;
        public event Action<NoomFenceMerger, NoomFenceMergeable> onStay;
        public event Action<NoomFenceMerger, NoomFenceMergeable> onExit;
        public event Action<NoomFenceMerger, NoomFenceMergeable> onMerge;
        /// <summary>
        /// Raised from Merge instead of merging directly; the merge itself runs only when
        /// ComputeMerge is started.
        /// </summary>
        public event Action<NoomFenceMerger, NoomFenceMergeable> onMergeRequest;

        public NoomFenceMergeable Mergeable { get { return numsMergeable; } }

        private void Awake()
        {
            // Stops this piece's own solid collider from touching its own trigger box.
            Physics.IgnoreCollision(mergeableCollider, boxCollider);
            Init();
            noomFence.OnValueChange += OnValueChange;
            // Sizes the box for the value already set, because OnValueChange only reacts to later
            // changes.
            ComputeColliderSize(noomFence.Value);
        }

        private void OnValueChange(NoomFence _numsFence)
        {
            ComputeColliderSize(_numsFence.Value);
            gameObject.name = "Merger_" + _numsFence.Value.ToString();
        }

        private void ComputeColliderSize(int _value)
        {
            SetColliderSize(noomFence.ComputeColliderSize());
        }

        /// <summary>
        /// Example: a fence size of (3, 5) gives a box of (3.75, 5.75, 1) centred at (1, 2.5, 0.5).
        /// The 0.75 margin lets pieces that only touch at their edges still overlap.
        /// </summary>
        public void SetColliderSize(Vector2 size)
        {
            boxCollider.size = new Vector3(size.x, size.y, 1);
            boxCollider.size += new Vector3(.75f, .75f, 0);
            boxCollider.center = new Vector3(size.x / 2 - .5f, size.y / 2, .5f);
        }

        protected void EventOnEnter(NoomFenceMergeable _mergeable)
        {
            if (onEnter != null) onEnter(this, _mergeable);
        }

        protected void EventOnStay(NoomFenceMergeable _mergeable)
        {
            if (onStay != null) onStay(this, _mergeable);
        }

        protected void EventOnExit(NoomFenceMergeable _mergeable)
        {
            if (onExit != null) onExit(this, _mergeable);
        }

        protected void EventOnMerge(NoomFenceMergeable _mergeable)
        {
            if (onMerge != null) onMerge(this, _mergeable);
        }

        protected virtual void Init()
        {
            // OnDestroy removes these same four handlers.
            noomFenceSpot.m_OnCompute += Merge;
            noomFenceSpot.m_OnExit += Exit;
            noomFenceSpot.m_OnStay += Stay;
            noomFenceSpot.m_OnEnter += Enter;
        }

        protected virtual void Exit(NoomFenceMergeable _mergeable)
        {
            // Removes this piece from the other merger's list too, so both sides stop seeing each
            // other.
            _mergeable.GetComponentInChildren<NoomFenceMerger>().RemoveFromDraggedFenceOverlappingList(this.numsMergeable);
            currentlyOverlapping.Remove(_mergeable);
            ExitClosest(_mergeable);
        }

        public void ExitClosest(NoomFenceMergeable _mergeable)
        {
            // Only the merger registered on the mergeable releases it, so a stale exit cannot
            // clear another merger's claim.
            if (gameObject.activeInHierarchy && _mergeable.Merger == this) _mergeable.ReleaseMerger(this);
            EventOnExit(_mergeable);
            _mergeable.StopTouchingOtherNoomfence(noomFence, numsMergeable);
            reciprocallyClosestMerger = null;
            reciprocallyClosestMergeable = null;
        }

        protected virtual void Stay(NoomFenceMergeable _mergeable)
        {
            // A stay can arrive for a piece that was never entered, so it is treated as an entry
            // first.
            if (!currentlyOverlapping.Contains(_mergeable)) Enter(_mergeable);
            EventOnStay(_mergeable);
            // Without a partner, pairing is retried on every stay. With a partner, the pair is
            // dropped as soon as the partner no longer finds this piece nearest.
            if (reciprocallyClosestMerger == null)
            {
                CheckClosestChanged();
                return;
            }
            if (!reciprocallyClosestMerger.CheckReciprocallyClosestToEachOther(numsMergeable))
            {
                ExitClosest(reciprocallyClosestMerger.Mergeable);
            }
        }

        protected virtual void Enter(NoomFenceMergeable _mergeable)
        {
            if (!currentlyOverlapping.Contains(_mergeable))
            {
                currentlyOverlapping.Add(_mergeable);
                _mergeable.GetComponentInChildren<NoomFenceMerger>().AddToDraggedFenceOverlappingList(numsMergeable);
            }
            CheckClosestChanged();
        }

        private bool CheckClosestChanged()
        {
            // A piece that cannot merge never pairs. The method returns true only when a new pair
            // has just formed.
            if (!numsMergeable.MergeEnable) return false;
            NoomFenceMergeable closestMergeable = FindClosestMerger();
            if (reciprocallyClosestMergeable == closestMergeable) return false;
            if (closestMergeable == null)
            {
                reciprocallyClosestMergeable = null;
                reciprocallyClosestMerger = null;
                return false;
            }
            NoomFenceMerger otherMerger = closestMergeable.GetComponentInChildren<NoomFenceMerger>();
            // Example: A overlaps B and C, and B is nearest to A. If B's nearest is also A, they
            // pair. If B's nearest is C, A stays unpaired and tries again on its next Stay.
            if (otherMerger.CheckReciprocallyClosestToEachOther(numsMergeable))
            {
                reciprocallyClosestMergeable = closestMergeable;
                reciprocallyClosestMerger = otherMerger;
                EnterClosest(reciprocallyClosestMergeable);
                return true;
            }
            return false;
        }

        private bool CheckReciprocallyClosestToEachOther(NoomFenceMergeable otherMergeable)
        {
            // Compares the raw nearest with the asking piece without touching the cached partner.
            NoomFenceMergeable closest = FindClosestMerger();
            if (closest == null) return false;
            return closest == otherMergeable;
        }
        private void AddToDraggedFenceOverlappingList(NoomFenceMergeable otherMergeable)
        {
            if (!currentlyOverlapping.Contains(otherMergeable))
            {
                currentlyOverlapping.Add(otherMergeable);
            }
        }
        private void RemoveFromDraggedFenceOverlappingList(NoomFenceMergeable otherMergeable)
        {
            if (currentlyOverlapping.Contains(otherMergeable))
            {
                currentlyOverlapping.Remove(otherMergeable);
                // Refreshes the cached partner to the raw nearest piece without a reciprocity
                // check; the cached partner merger is left unchanged.
                reciprocallyClosestMergeable = FindClosestMerger();
            }
        }

        protected NoomFenceMergeable FindClosestMerger()
        {
            NoomFenceMergeable closest = null;
            float closestDistanceSqr = Mathf.Infinity;
            // Walks backwards so RemoveAt does not skip entries. Distance uses only x and y
            // because of the Vector2 cast, and on a tie the entry later in the list wins.
            for (int i = currentlyOverlapping.Count - 1; i >= 0; i--)
            {
                if (currentlyOverlapping[i] != null)
                {
                    float distanceSqr = ((Vector2)(currentlyOverlapping[i].transform.position - transform.position)).sqrMagnitude;
                    if (distanceSqr < closestDistanceSqr)
                    {
                        closestDistanceSqr = distanceSqr;
                        closest = currentlyOverlapping[i];
                    }
                }
                else
                {
                    currentlyOverlapping.RemoveAt(i);
                }
            }

            return closest;
        }

        protected virtual void EnterClosest(NoomFenceMergeable _mergeable)
        {
            InitMerge(_mergeable);
            EventOnEnter(_mergeable);
            _mergeable.StartTouchingOtherNoomfence(noomFence, numsMergeable);
        }

        private void InitMerge(NoomFenceMergeable _mergeable)
        {
            // Registers this merger only when both pieces can currently merge.
            if (AreMergeable(_mergeable, numsMergeable)) { _mergeable.SetMerger(this); }
        }


        protected virtual void Merge(NoomFenceMergeable _mergeable)
        {
            // Only an active merger that holds the registration asks for a merge, so a piece
            // overlapping several others produces one request.
            if (gameObject.activeInHierarchy && _mergeable.Merger == this && AreMergeable(_mergeable, numsMergeable))
            {
                onMergeRequest?.Invoke(this, _mergeable);
            }
        }

        public IEnumerator ComputeMerge(NoomFenceMergeable _mergeable)
        {
            // Yields whatever the mergeable's Merge returns before raising onMerge and removing
            // the absorbed piece.
            yield return numsMergeable.Merge(_mergeable);
            EventOnMerge(_mergeable);
            _mergeable.RemoveFromScene();
        }

        protected virtual bool AreMergeable(NoomFenceMergeable _m1, NoomFenceMergeable _m2)
        {
            return _m1.MergeEnable && _m2.MergeEnable;
        }

        void OnDestroy()
        {
            // These references can already be destroyed during scene teardown, hence the null
            // checks before unsubscribing.
            if (noomFenceSpot != null)
            {
                noomFenceSpot.m_OnCompute -= Merge;
                noomFenceSpot.m_OnExit -= Exit;
                noomFenceSpot.m_OnStay -= Stay;
                noomFenceSpot.m_OnEnter -= Enter;
            }
            if (noomFence != null) noomFence.OnValueChange -= OnValueChange;
        }
    }
}
