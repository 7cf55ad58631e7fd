/*
 * One side of a sushi that accepts merges along a single direction, paired with an opposite merger
 * on the same sushi, with a trigger collider sized from the sushi's values and orientation. When a
 * compatible piece enters or stays while unclaimed, this merger claims it and switches its partner
 * off; on compute it runs the piece's Merge coroutine against this sushi's mergeable, then
 * restores its trigger and partner; on exit the partner returns and the claim is dropped.
 */
using System.Collections;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger
{
    public class SushiMerger : SushiMergerBase
    {
        [SerializeField]
        private Sushi sushi;

        [SerializeField]
        private SushiMerger otherMerger;

        [SerializeField] private BoxCollider boxCollider;

        [SerializeField] private MergerOrientation mergerOrientation;
        public MergerOrientation Orientation => mergerOrientation;

        private void Awake()
        {
            var comp = m_sushiMergeable.GetComponent<BoxCollider>();
            if (comp != null)
            {
                // Keeps the trigger from reacting to the collider of the sushi's own mergeable.
                Physics.IgnoreCollision(comp, boxCollider);
            }

            Init();
            sushi.OnSushiValueChange += RefreshCollider;
            sushi.OnOrientationChange += RefreshCollider;
        }

        private void OnDestroy()
        {
            sushi.OnSushiValueChange -= RefreshCollider;
            sushi.OnOrientationChange -= RefreshCollider;
        }

        private void Start()
        {
            RefreshCollider(sushi);
        }

        private void RefreshCollider(Sushi _sushi)
        {
            // One axis of the trigger grows by 1.25, reaching 0.625 past each end, and the other
            // is cut to three quarters, which axis depending on both orientations. Example: a
            // vertical 3 by 2 sushi with a vertical merger gives size (3.25, 2.25, 1) and center
            // (0.5, 1.5, 0).
            float colliderReductor = 0.75f;
            Vector3 size = Vector3.zero;
            Vector3 center = Vector3.zero;
            if (_sushi.IsVertical)
            {
                if (mergerOrientation == MergerOrientation.VERTICAL)
                    size = new Vector3(_sushi.Multiplicand + 1.25f, _sushi.Multiplier * colliderReductor, 1);
                else
                    size = new Vector3(_sushi.Multiplicand * colliderReductor, _sushi.Multiplier + 1.25f, 1);

                center = new Vector3(_sushi.Multiplicand * 0.5f - 0.5f, _sushi.Multiplier * 0.5f, 0);
            }
            else
            {
                if (mergerOrientation == MergerOrientation.VERTICAL)
                    size = new Vector3(_sushi.Multiplier + 1.25f, _sushi.Multiplicand * colliderReductor, 1);
                else
                    size = new Vector3(_sushi.Multiplier * colliderReductor, _sushi.Multiplicand + 1.25f, 1);


                center = new Vector3(_sushi.Multiplier * 0.5f - 0.5f, _sushi.Multiplicand * 0.5f, 0);
            }

            boxCollider.size = size;
            boxCollider.center = center;
        }

        protected override void Exit(SushiMergeableBase _mergeable)
        {
            otherMerger.gameObject.SetActive(true);

            // Drops the claim only if this merger holds it, so leaving one side can't release a
            // claim held by the partner.
            if (gameObject.activeInHierarchy && _mergeable.CurrentSpot == gameObject)
            {
                _mergeable.SetCurrentSpot(null);
            }

            DispatchEventOnExit(_mergeable);
        }

        protected override void Stay(SushiMergeableBase _mergeable)
        {
            // Only an unclaimed piece is considered, so once one side has claimed it the other
            // can't take it over.
            if (gameObject.activeInHierarchy && _mergeable.CurrentSpot == null)
            {
                InitMerge(_mergeable);
            }

            DispatchEventOnStay(_mergeable);
        }

        protected override void Enter(SushiMergeableBase _mergeable)
        {
            if (gameObject.activeInHierarchy && _mergeable.CurrentSpot == null)
            {
                InitMerge(_mergeable);
            }
        }

        private void InitMerge(SushiMergeableBase _mergeable)
        {
            if (AreMergeable(_mergeable, m_sushiMergeable))
            {
                _mergeable.SetCurrentSpot(gameObject);
                // Switches the partner off and clears its spot so the piece is handled by one side
                // only.
                otherMerger.gameObject.SetActive(false);
                otherMerger.m_NSpot.Clear();

                DispatchEventOnEnter(_mergeable);
            }
        }


        protected override void Merge(SushiMergeableBase _mergeable)
        {
            // A merge runs only for a piece this merger claimed and that is still compatible at
            // compute time.
            if (gameObject.activeInHierarchy && _mergeable.CurrentSpot == gameObject && AreMergeable(_mergeable, m_sushiMergeable))
            {
                StartCoroutine(MergeAsync(_mergeable));
            }
        }

        IEnumerator MergeAsync(SushiMergeableBase _mergeable)
        {
            // The trigger stays off until the nested Merge coroutine, which Unity runs to
            // completion before resuming here, has finished and onMerge has fired.
            boxCollider.enabled = false;
            yield return _mergeable.Merge(m_sushiMergeable, mergerOrientation);
            DispatchEventOnMerge(_mergeable);
            boxCollider.enabled = true;
            otherMerger.gameObject.SetActive(true);
        }

        protected override bool AreMergeable(SushiMergeableBase _m1, SushiMergeableBase _m2)
        {
            bool areMergeable = false;

            // Pieces must share division mode.
            if (_m1.IsDivision != _m2.IsDivision)
                return false;

            // A NONE piece, such as a belt mergeable, combines only when both multiplicands are 1.
            if (_m1.Orientation == SushiMergeableOrientation.NONE || _m2.Orientation == SushiMergeableOrientation.NONE)
            {
                areMergeable = _m1.Multiplicand == 1 && _m2.Multiplicand == 1;
            }

            else if (_m1.Orientation == _m2.Orientation && _m1.Orientation == SushiMergeableOrientation.VERTICAL)
            {
                // Vertical pieces need equal multipliers across a vertical merger and equal
                // multiplicands across a horizontal one; horizontal pieces use the opposite
                // pairing, and a vertical piece never merges with a horizontal one here.
                if (mergerOrientation == MergerOrientation.VERTICAL)
                {
                    areMergeable = _m1.Multiplier == _m2.Multiplier;
                }
                else
                {
                    areMergeable = _m1.Multiplicand == _m2.Multiplicand;
                }
            }
            else if (_m1.Orientation == _m2.Orientation && _m1.Orientation == SushiMergeableOrientation.HORIZONTAL)
            {
                if (mergerOrientation == MergerOrientation.VERTICAL)
                {
                    areMergeable = _m1.Multiplicand == _m2.Multiplicand;
                }
                else
                {
                    areMergeable = _m1.Multiplier == _m2.Multiplier;
                }
            }

            return areMergeable;
        }
    }
}
