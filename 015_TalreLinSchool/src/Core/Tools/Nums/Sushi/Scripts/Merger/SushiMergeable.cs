/*
 * Mergeable behaviour of a sushi block, whose value is a multiplier by multiplicand pair mirrored
 * from the Sushi component on the same object. A merger calls Merge on the dragged piece with its
 * own piece as argument: that receiving piece gets the combined values and may move to the dragged
 * piece's position, and the dragged piece is then destroyed. Events report the merge before and
 * after the values change, then the destruction; value, orientation and division-mode changes on
 * the Sushi flow back into the base fields through handlers registered in Awake.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger
{
    [RequireComponent(typeof(Sushi))]
    public class SushiMergeable : SushiMergeableBase, ISushiDestructor
    {
        public Sushi Sushi => sushi;
        private Sushi sushi;

        [SerializeField] protected Dragable dragable;

        public event System.Action<Sushi> OnSushiMerged;
        public event System.Action<Sushi, Sushi, MergerOrientation> BeforeSushiMerged;
        public event System.Action<Sushi, Sushi, MergerOrientation> AfterSushiMerged;
        public event System.Action<Sushi> OnSushiDestroyed;

        public override SushiMergeableOrientation Orientation
        {
            get
            {
                return sushi.IsVertical ? SushiMergeableOrientation.VERTICAL : SushiMergeableOrientation.HORIZONTAL;
            }
        }

        public override void SetOrientation(SushiMergeableOrientation _orientation)
        {
            base.SetOrientation(_orientation);

            // The Orientation property only ever reports vertical or horizontal, so NONE falls
            // back to vertical before the Sushi component is updated.
            if (mergeableOrientation == SushiMergeableOrientation.NONE)
            {
                mergeableOrientation = SushiMergeableOrientation.VERTICAL;
            }
            sushi.SetIsVertical(mergeableOrientation == SushiMergeableOrientation.VERTICAL);
        }

        private void Awake()
        {
            sushi = GetComponent<Sushi>();
            sushi.OnValueChange += OnValueChanged;
            sushi.OnOrientationChange += RefreshOrientation;
            sushi.onDivisionModeSwitch += RefreshDivisionMode;

            if (dragable)
                dragable.m_DraggedStart += DragStart;
        }

        private void Start()
        {
            // Syncs the base orientation field with the Sushi component once every Awake has run.
            RefreshOrientation(sushi);
        }

        private void RefreshOrientation(Sushi _sushi)
        {
            SetOrientation(sushi.IsVertical ? SushiMergeableOrientation.VERTICAL : SushiMergeableOrientation.HORIZONTAL);
        }

        private void RefreshDivisionMode(Sushi _sushi)
        {
            isDivision = _sushi.DivisionMode;
        }

        private void DragStart()
        {

            sushi.GetComponents<BoxCollider>().ToList().ForEach(x =>
            {
                x.enabled = false;
                x.enabled = true;
            });
        }

        private void OnValueChanged(int _multipier, int _multiplicand)
        {
            m_Multiplier = _multipier;
            m_Multiplicand = _multiplicand;
        }

        public override IEnumerator Merge(SushiMergeableBase _mergeable, MergerOrientation _mergerOrientation)
        {
            GetCenter();
            _mergeable.GetCenter();
            // Disables every BoxCollider under this object so the piece being consumed takes no
            // further part in contacts during the merge.
            gameObject.GetComponentsRecu<BoxCollider>().ForEach(x => x.enabled = false);

            OnSushiMerged?.Invoke(sushi);

            if (_mergeable is SushiMergeable)
                BeforeSushiMerged?.Invoke((_mergeable as SushiMergeable).sushi, sushi, _mergerOrientation);

            // Same orientation on both pieces adds values along the merge direction; different
            // orientations multiply.
            if (mergeableOrientation == _mergeable.Orientation && mergeableOrientation == SushiMergeableOrientation.VERTICAL)
            {
                MergeVerticals(_mergeable, _mergerOrientation);
            }      
            else if (mergeableOrientation == _mergeable.Orientation && mergeableOrientation == SushiMergeableOrientation.HORIZONTAL)
            {
                MergeHorizontals(_mergeable, _mergerOrientation);
            }
            else
            {
                MergeMultiplication(_mergeable);
            }

            if (_mergeable is SushiMergeable)
                AfterSushiMerged?.Invoke((_mergeable as SushiMergeable).sushi, sushi, _mergerOrientation);

            OnSushiDestroyed?.Invoke(sushi);
            Destroy(gameObject);
            yield return null;
        }

        private void MergeVerticals(SushiMergeableBase _mergeable, MergerOrientation _mergerOrientation)
        {
            Vector3 currentCenter = GetCenter();
            Vector3 otherCenter = _mergeable.GetCenter();
            Vector3 currentPos = sushi.transform.position;

            if (_mergerOrientation == MergerOrientation.VERTICAL)
            {
                // Vertical pieces joined by a vertical merger have equal multipliers, so
                // multiplicands add: 3 by 2 plus 3 by 1 gives 3 by 3.
                _mergeable.SetValues(_mergeable.Multiplier, _mergeable.Multiplicand + sushi.Multiplicand);

                // Moves the combined piece to this piece's position when this one lies further
                // left, so the result starts at the leftmost of the two.
                if (currentCenter.x < otherCenter.x)
                    _mergeable.transform.position = currentPos;
            }
            else
            {
                // Joined by a horizontal merger the multiplicands match and the multipliers add,
                // and the lower piece's position is kept.
                _mergeable.SetValues(_mergeable.Multiplier + sushi.Multiplier, _mergeable.Multiplicand);

                if (currentCenter.y < otherCenter.y)
                    _mergeable.transform.position = currentPos;
            }
        }

        private void MergeHorizontals(SushiMergeableBase _mergeable, MergerOrientation _mergerOrientation)
        {
            Vector3 currentCenter = GetCenter();
            Vector3 otherCenter = _mergeable.GetCenter();
            Vector3 currentPos = sushi.transform.position;

            if (_mergerOrientation == MergerOrientation.VERTICAL)
            {
                // Horizontal pieces swap the axes: with a vertical merger the multipliers add,
                // with a horizontal one the multiplicands add.
                _mergeable.SetValues(_mergeable.Multiplier + sushi.Multiplier, _mergeable.Multiplicand);

                if (currentCenter.x < otherCenter.x)
                    _mergeable.transform.position = currentPos;
            }
            else
            {
                _mergeable.SetValues(_mergeable.Multiplier, _mergeable.Multiplicand + sushi.Multiplicand);

                if (currentCenter.y < otherCenter.y)
                    _mergeable.transform.position = currentPos;
            }
        }

        private void MergeMultiplication(SushiMergeableBase _mergeable)
        {
            // The receiving piece's multiplicand is scaled by this piece's multiplier: 4 by 1
            // meeting a piece with multiplier 3 becomes 4 by 3.
            _mergeable.SetValues(_mergeable.Multiplier, _mergeable.Multiplicand * sushi.Multiplier);
        }

        public override Vector3 GetCenter()
        {
            // World-space center of the block, offset from its position; a vertical 3 by 2 block
            // offsets by (0.5, 1.5), the same offset SushiMerger uses for its trigger center, and
            // horizontal blocks swap the two factors.
            Vector3 center = transform.position;

            if (mergeableOrientation == SushiMergeableOrientation.VERTICAL)
            {
                center += new Vector3((m_Multiplicand * 0.5f) - 0.5f, m_Multiplier * 0.5f, 0);
            }
            else
            {
                center += new Vector3((m_Multiplier * 0.5f) - 0.5f, m_Multiplicand * 0.5f, 0);
            }

            return center;
        }

        public override void SetValues(int _multiplier, int _multiplicand)
        {
            base.SetValues(_multiplier, _multiplicand);

            // Detaches the handler while writing to the Sushi so its change notification doesn't
            // call back into this component during the update.
            sushi.OnValueChange -= OnValueChanged;
            sushi.SetValues(_multiplier, _multiplicand);
            sushi.OnValueChange += OnValueChanged;

        }

        public void AnimateMultiplier(int _multiplier, int _multiplicand, float animateTime = 0.5f)
        {
            // Sets the base values at once and leaves the Sushi to animate toward them, so merge
            // checks read the final numbers while the animation runs.
            base.SetValues(_multiplier, _multiplicand);
            sushi.AnimateMulitiplier( _multiplier,  _multiplicand, animateTime, true);
        }
        public void AnimateMultiplicand(int _multiplicand, float animateTime = 0.5f)
        {
            base.SetValues(sushi.Multiplier, _multiplicand);
            sushi.AnimateMultiplicand(_multiplicand, animateTime, true);
        }

        public void OnDestroy()
        {
            sushi.OnValueChange -= OnValueChanged;
            sushi.OnOrientationChange -= RefreshOrientation;
            sushi.onDivisionModeSwitch -= RefreshDivisionMode;
            // Clears all subscribers so outside handlers are not held by a destroyed piece.
            OnSushiDestroyed = null;
            OnSushiMerged = null;
            BeforeSushiMerged = null;
            AfterSushiMerged = null;
        }
    }
}
