/*
 * Shows a float as a row of OsmoDigit objects, one per decimal power, kept in a list sorted from
 * highest to lowest power and laid out by the required Snake component. Each frame, Update
 * compares the serialized value, anchor digit and blob flag with their *Old copies. It reapplies
 * any change through SetValue, SetAnchorDigit or SetBlobMode, which bring the copies back in step.
 * Digits are built through the Zenject instantiator, and their click and drag events are passed on
 * through the public Action fields with this number added. In blob mode the digits are scaled up
 * around the anchor digit, and leaving blob mode can rebuild the value from atom counts.
 */
namespace TalreLin.School.Activities.Osmose_Sandbox.Entities
{
    using TalreLin.Entities;
    using TalreLin.School.Core.Layouts;
    using TalreLin.School.Core.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using VALROVIA.Core.Math;
    using global::Zenject;
    using Math = System.Math;

    [RequireComponent(typeof(Snake))]
    public class OsmoNumber : EntityProperty
    {
        [Header("Dependencies")]
        [Inject]
        private IInstantiator instantiator;

        /// <summary>
        /// Lays out and animates the digits; SetAnchorDigit keeps its anchor index in step with
        /// anchorDigit.
        /// </summary>
        [SerializeField]
        private Snake snake;
        public bool blockInteraction;

        [SerializeField]
        private OsmoDigit digitPrefab;

        [SerializeField]
        private float blobModeScale = 1.5f;

        [SerializeField]
        private float digitZOffset = 0.1f;

        [Header("Blob params")]
        [SerializeField]
        private bool blobMode = false;

        /// <summary>
        /// Last applied blob flag; UpdateBlobMode reacts only when blobMode differs from it, so
        /// inspector edits and OnDigitClicked take effect on the next Update.
        /// </summary>
        private bool blobModeOld;

        [SerializeField]
        private float blobAnimationDuration;

        [SerializeField]
        private Ease blobAnimationEase;

        /// <summary>
        /// Re-sorted by Digit, highest power first, on every CreateDigit; index 0 is the most
        /// significant digit, and SetValue reuses entries by this index.
        /// </summary>
        private List<OsmoDigit> digits = new List<OsmoDigit>();

        public Action<OsmoNumber, OsmoDigit, OsmoAtom> AtomClick;
        public Action<OsmoNumber, OsmoDigit, OsmoAtom> AtomDragStart;
        public Action<OsmoNumber, OsmoDigit, OsmoAtom> AtomDragEnd;

        public Action<OsmoNumber, OsmoDigit> DigitClick;
        public Action<OsmoNumber, OsmoDigit> DigitDragStart;
        public Action<OsmoNumber, OsmoDigit> DigitDragEnd;

        public Action<OsmoNumber> ValueChange;

        [Header("Comma params")]
        [SerializeField]
        private GameObject comma;

        [SerializeField]
        private Vector3 commaOffset;

        [Header("Number params")]
        [SerializeField]
        private float value = 0;
        /// <summary>
        /// Value last applied to the digits; SetValue and UpdateValueFromAtoms set it so that
        /// Update does not rebuild the digits a second time.
        /// </summary>
        private float valueOld;

        /// <summary>
        /// Decimal power of the digit that stays in place when the snake scales; SetAnchorDigit
        /// replaces it with the nearest power that exists.
        /// </summary>
        [SerializeField]
        private int anchorDigit = 0;
        private int anchorDigitOld;

        [Header("Debug")]
        [SerializeField]
        private bool gizmosEnabled = false;

        public OsmoDigit First
        {
            get
            {
                if (this.digits.Count > 0)
                {
                    return this.digits[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Null when no digit has exactly the anchor power, for example before any digit exists.
        /// </summary>
        public OsmoDigit AnchorDigit
        {
            get { return this.digits.Find(d => d.Digit == this.anchorDigit); }
        }

        public OsmoDigit Last
        {
            get
            {
                if (this.digits.Count > 0)
                {
                    return this.digits[this.digits.Count - 1];
                }
                return null;
            }
        }

        /// <summary>
        /// Looks up by decimal power, not list position; returns null if that power is not present.
        /// </summary>
        public OsmoDigit GetDigit(int digit)
        {
            return this.digits.Find(d => d.Digit == digit);
        }

        public OsmoDigit GetDigitByIndex(int index)
        {
            if (index < 0 || index >= this.digits.Count)
            {
                return null;
            }
            return this.digits[index];
        }

        public bool Animating
        {
            get { return this.snake.Animating; }
        }

        public float DigitSize
        {
            get { return this.snake.SegmentDistance; }
        }

        public float Value
        {
            get { return this.value; }
            // Only stores the field; the digits are rebuilt on the next Update, when
            // UpdateAtomsFromValue sees it differ from valueOld.
            set { this.value = value;}
        }

        /// <summary>
        /// Read-only here; changes go through SetBlobMode or through the serialized flag that
        /// Update picks up.
        /// </summary>
        public bool BlobMode
        {
            get
            {
                return this.blobMode;
            }
        }

        public List<OsmoDigit> Digits
        {
            get { return this.digits; }
        }

        public float BlobModeScale
        {
            get
            {
                return this.blobModeScale;
            }
            set
            {
                this.blobModeScale = value;
            }
        }

        void Start()
        {

        }

        void Update()
        {
            // Clamped every frame to 0.1–5 seconds, which bounds the blob scaling animation and
            // the delay before CleanEmptyDigits.
            this.blobAnimationDuration = Mathf.Clamp(this.blobAnimationDuration, .1f, 5);
            // The anchor is applied before the blob flag, so a click, which sets both, scales the
            // snake around the clicked digit.
            this.UpdateAnchorDigit();
            this.UpdateAtomsFromValue();
            this.UpdateBlobMode();
            // Drops entries for digits that have been destroyed before the comma and Z offset
            // steps read the list.
            this.CleanDigits();
            this.UpdateCommaView();
            this.UpdateDigitZOffsets();
        }

        private void UpdateAnchorDigit()
        {
            if (this.anchorDigit != this.anchorDigitOld)
            {
                this.SetAnchorDigit(this.anchorDigit);
            }
        }

        private void UpdateBlobMode()
        {
            if (this.blobMode != this.blobModeOld)
            {
                this.SetBlobMode(this.blobMode, true, false);
            }
        }

        private void UpdateAtomsFromValue()
        {
            if (this.value != this.valueOld)
            {
                this.SetValue(this.value);
            }
        }

        /// <summary>
        /// Walks from the lowest power upward so that countOverflow, passed by reference, can carry
        /// from each digit into the next; maxDigit ends as the power of digits[0], the highest. For
        /// powers 1 and 0 with counts 2 and 3, the sum is 2·10 + 3·1 = 23.
        /// </summary>
        public void UpdateValueFromAtoms()
        {
            this.value = 0;
            var countOverflow = 0;
            var maxDigit = 0;
            for (int i = this.digits.Count - 1; i >= 0; i--)
            {
                var digit = this.digits[i];
                maxDigit = digit.Digit;
                var digitCount = digit.AtomCount;
                digit.UpdateValueFromAtoms(out digitCount, ref countOverflow);
                this.value += (float)Math.Pow(10, digit.Digit) * digitCount;
            }
            // A carry left after the top digit gets a new digit one power higher holding 1; with a
            // top power of 1 that adds 10^2 = 100. SetAsFirstSibling puts it before the other
            // digits in the hierarchy.
            if (countOverflow > 0)
            {
                maxDigit++;
                var newDigit = this.CreateDigit(this.snake.Container, 1, this.blobMode, maxDigit, false);
                this.value += (float)Math.Pow(10, maxDigit);
                newDigit.transform.SetAsFirstSibling();
            }
            // Synced so the next Update does not feed this value back through SetValue.
            this.valueOld = this.value;
        }

        /// <summary>
        /// Runs only while the comma is active and places it relative to the digits of power 0 and
        /// -1.
        /// </summary>
        private void UpdateCommaView()
        {
            if (this.comma.activeInHierarchy)
            {
                var digit0 = this.GetDigit(0);
                var digitL = this.GetDigit(-1);

                var scale = digit0.transform.localScale;

                var digit0pos = digit0.transform.position;
                var digitLpos = digitL.transform.position;
                var digitsDir = (digit0pos - digitLpos).normalized;
                // Starts at the midpoint between the two digits and moves back along their
                // direction by commaOffset.x. It then moves sideways by commaOffset.y, and both
                // offsets are multiplied by digit 0's x scale so they grow with blob scaling.
                // Crossing the direction with Vector3.back gives a perpendicular in the XY plane.
                var pos = digitLpos + digitsDir * Vector3.Distance(digit0pos, digitLpos) * 0.5f;
                pos += digitsDir * (-this.commaOffset.x * scale.x);
                var normal = Vector3.Cross(digit0pos - digitLpos, Vector3.back).normalized * this.commaOffset.y * scale.x;
                this.comma.transform.position = pos + normal;
            }
        }

        private void UpdateCommaActive()
        {
            // Shown only when GetFloatIntValue returns something other than the value itself.
            this.comma.SetActive(NumberUtility.GetFloatIntValue(this.value) != this.value);
        }

        /// <summary>
        /// Spreads the digit containers in Z by digitZOffset in list order. With 3 digits and 0.1,
        /// the Z values are -0.3, -0.2 and -0.1, and the most significant digit gets the lowest.
        /// </summary>
        private void UpdateDigitZOffsets()
        {
            var od = 0;
            var offset = this.digits.Count * this.digitZOffset;
            foreach (var digit in this.digits)
            {
                var pos = digit.Container.localPosition;
                pos.z = -offset + od * this.digitZOffset;
                od++;
                digit.Container.localPosition = pos;
            }
        }

        /// <summary>
        /// With gizmos enabled this also moves the comma to the plain midpoint and copies digit 0's
        /// scale onto it, then draws the unit normal from there.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (this.gizmosEnabled)
            {
                if (this.comma.activeInHierarchy)
                {
                    var digit0 = this.GetDigit(0);
                    var digitL = this.GetDigit(-1);

                    var digit0pos = digit0.transform.position;
                    var digitLpos = digitL.transform.position;
                    var digitsDir = (digit0pos - digitLpos).normalized;
                    var pos = digitLpos + digitsDir * Vector3.Distance(digit0pos, digitLpos) * 0.5f;
                    var normal = Vector3.Cross(digit0pos - digitLpos, Vector3.back).normalized;

                    this.comma.transform.position = pos;
                    this.comma.transform.localScale = digit0.transform.localScale;

                    Gizmos.DrawLine(this.comma.transform.position, this.comma.transform.position + normal);
                }
            }
        }

        /// <summary>
        /// Only a change from blob to plain triggers the optional value rebuild and the trimming of
        /// zero digits. The trimming is delayed by blobAnimationDuration through Invoke by method
        /// name, so it runs after the shrink animation. The snake scales to blobModeScale or 1
        /// around the list index of the anchor digit, and each digit's own blobMode flag follows.
        /// </summary>
        public void SetBlobMode(bool blobMode, bool updateFromAtomsWhenUnblob = false, bool cleanEmptyDigitsWhenUnblob = false)
        {
            this.blobMode = blobMode;
            if (blobMode == false && this.blobModeOld == true)
            {
                if (updateFromAtomsWhenUnblob)
                {
                    this.UpdateValueFromAtoms();
                }
                if (cleanEmptyDigitsWhenUnblob)
                {
                    this.Invoke("CleanEmptyDigits", this.blobAnimationDuration);
                }
            }
            this.snake.Scale(
                blobMode ? this.blobModeScale : 1,
                this.blobAnimationDuration,
                this.digits.IndexOf(this.GetDigit(this.anchorDigit)),
                this.blobAnimationEase,
                true
            );
            this.digits.ForEach(d => { d.blobMode = blobMode; });
            this.blobModeOld = blobMode;
        }

        /// <summary>
        /// Picks the digit whose power equals anchorDigit, otherwise the one nearest to it,
        /// starting from Last; ties keep the earlier candidate. With powers 2, 1, 0 and a request
        /// of 5, Last (power 0, distance 5) is replaced by power 2 (distance 3), so the anchor
        /// becomes 2. Needs at least one digit, since Last is null on an empty list.
        /// </summary>
        public void SetAnchorDigit(int anchorDigit)
        {
            var newAnchorDigit = this.Last;
            foreach (var d in this.digits)
            {
                if (d.Digit == anchorDigit)
                {
                    newAnchorDigit = d;
                    break;
                }
                else if (Math.Abs(d.Digit - anchorDigit) < Math.Abs(newAnchorDigit.Digit - anchorDigit))
                {
                    newAnchorDigit = d;
                }
            }
            this.anchorDigit = newAnchorDigit.Digit;
            // Syncing the old value keeps UpdateAnchorDigit from applying the same anchor again on
            // the next frame.
            this.anchorDigitOld = this.anchorDigit;
            this.snake.SetAnchorIndex(this.digits.IndexOf(newAnchorDigit));
        }

        /// <summary>
        /// An atom click also counts as a click on its digit, so it can toggle blob mode just like
        /// a direct digit click.
        /// </summary>
        void OnAtomClicked(OsmoDigit d, OsmoAtom a)
        {
            this.OnDigitClicked(d.Draggable);
            if (this.DigitClick != null)
            {
                this.DigitClick(this, d);
            }
            if (this.AtomClick != null)
            {
                this.AtomClick(this, d, a);
            }
        }

        void OnAtomDragStart(OsmoDigit d, OsmoAtom a)
        {
            if (this.AtomDragStart != null)
            {
                this.AtomDragStart(this, d, a);
            }
        }

        void OnAtomDragEnd(OsmoDigit d, OsmoAtom a)
        {
            if (this.AtomDragEnd != null)
            {
                this.AtomDragEnd(this, d, a);
            }
        }

        /// <summary>
        /// Gets the digit from the clicked object's components.
        /// </summary>
        void OnDigitClicked(Touchable touchable)
        {
            var d = touchable.GetComponent<OsmoDigit>();
            if (this.DigitClick != null)
            {
                this.DigitClick(this, d);
            }
            if (this.snake.clickToScaleEnabled)
            {
                // The clicked digit's power becomes the anchor; the next Update resolves it
                // through SetAnchorDigit.
                this.anchorDigit = d.Digit;
                this.blobMode = !this.blobMode;
            }
        }

        void OnDigitDragStart(Touchable touchable)
        {
            if (this.DigitDragStart != null)
            {
                this.DigitDragStart(this, touchable.GetComponent<OsmoDigit>());
            }
        }

        void OnDigitDragEnd(Touchable touchable)
        {
            if (this.DigitDragEnd != null)
            {
                this.DigitDragEnd(this, touchable.GetComponent<OsmoDigit>());
            }
        }

        /// <summary>
        /// Rebuilds the digits from the highest power of value down to the lowest, reusing existing
        /// list entries by position and creating new ones only past the end. If GetMaxDigit and
        /// GetMinDigit give 1 and -1 for 12.5, the loop fills powers 1, 0 and -1 from indexes 0, 1
        /// and 2.
        /// </summary>
        public void SetValue(float value, bool initialize = false)
        {
            this.value = value;
            this.UpdateCommaActive();
            var minDigit = NumberUtility.GetMinDigit(value);
            var maxDigit = NumberUtility.GetMaxDigit(value);
            var od = 0;
            while (maxDigit >= minDigit)
            {
                var d = od < this.digits.Count ? this.digits[od] : null;
                if (!d)
                {
                    d = this.CreateDigit(
                        this.snake.Container,
                        NumberUtility.GetDigitValue(value, maxDigit),
                        this.blobMode,
                        maxDigit,
                        true
                    );
                }
                else
                {
                    d.Initialize(this.snake.Container, NumberUtility.GetDigitValue(value, maxDigit), this.blobMode, maxDigit, true);
                    // Reused digits are put back in list order in the hierarchy and reset to the
                    // current blob scale.
                    d.transform.SetSiblingIndex(od);
                    var scale = this.blobMode == true ? this.blobModeScale : 1;
                    d.transform.localScale = new Vector3(scale, scale, scale);
                }
                od++;
                maxDigit--;
            }
            // Digits left past the last filled index are destroyed; detaching their destroyer
            // first stops it from destroying this number along with them.
            for (int i = od; i < this.digits.Count; i++)
            {
                if (this.digits[i]  && this.digits[i].gameObject)
                {
                    DetachDestroyer(this.digits[i]);
                    Destroy(this.digits[i].gameObject);
                }
            }
            this.CleanDigits();
            this.valueOld = value;

            if (initialize)
            {
                this.snake.Start();
            }

            // Fires after the digits and valueOld are in place, so listeners read the new state.
            if (this.ValueChange != null)
            {
                this.ValueChange(this);
            }
        }

        /// <summary>
        /// Shortcut that places the digit under the snake's container.
        /// </summary>
        public OsmoDigit CreateDigit(int v, bool blobMode, int d, bool updateAtoms = true)
        {
            return CreateDigit(snake.Container, v, blobMode, d, updateAtoms);
        }

        /// <summary>
        /// Wires the new digit's drag, click and atom events to this number's handlers and adds the
        /// digit. The list is then re-sorted by descending power into a new List, so a list
        /// obtained from Digits before this call no longer follows it.
        /// </summary>
        public OsmoDigit CreateDigit(Transform container, int v, bool blobMode, int d, bool updateAtoms = true)
        {
            var digit = this.instantiator.InstantiatePrefabForComponent<OsmoDigit>(this.digitPrefab);
            digit.Draggable.m_DraggedStartTch += OnDigitDragStart;
            digit.Draggable.m_DraggedEndTch += OnDigitDragEnd;
            digit.Draggable.m_ClickedUpTch += OnDigitClicked;
            digit.AtomDragStart += OnAtomDragStart;
            digit.AtomDragEnd += OnAtomDragEnd;
            digit.AtomClick += OnAtomClicked;
            digit.Initialize(this.snake.Container, v, blobMode, d, updateAtoms);
            this.digits.Add(digit);
            this.digits = this.digits.OrderByDescending(dd => dd.Digit).ToList();
            var scale = blobMode == true ? this.blobModeScale : 1;
            digit.transform.localScale = new Vector3(scale, scale, scale);
            // Destroying any single digit from outside also destroys the whole number object.
            digit.gameObject.AddComponent<OsmoNumberDestroyer>().osmoNumber = this;
            return digit;
        }

        public Vector3 GetPosition(int digit)
        {
            return this.GetDigit(digit).transform.position;
        }

        /// <summary>
        /// Each positioning and scaling method first resolves the anchor power through
        /// SetAnchorDigit, which sets the snake's anchor index, and then passes -1 as the snake's
        /// index argument.
        /// </summary>
        public void SetPosition(Vector3 position, int anchorDigit = 0)
        {
            this.SetAnchorDigit(anchorDigit);
            this.snake.SetPosition(position, -1);
        }

        public void Translate(Vector3 translation, float duration, int anchorDigit = 0, Ease ease = Ease.Linear)
        {
            this.SetAnchorDigit(anchorDigit);
            this.snake.Translate(translation, duration, -1, ease);
        }

        public void TranslateTo(Vector3 position, float duration, int anchorDigit = 0, Ease ease = Ease.Linear)
        {
            this.SetAnchorDigit(anchorDigit);
            this.snake.TranslateTo(position, duration, -1, ease);
        }

        public void Scale(float scale, float duration, int anchorDigit = 0, Ease ease = Ease.Linear, bool segmentDistanceScaling = true)
        {
            this.SetAnchorDigit(anchorDigit);
            this.snake.Scale(scale, duration, -1, ease, segmentDistanceScaling);
        }

        public void Scale(float scale, int anchorDigit = 0)
        {
            this.SetAnchorDigit(anchorDigit);
            this.snake.Scale(scale);
        }

        public float LocalScale
        {
            get { return this.snake.AnchorScale; }
        }

        /// <summary>
        /// Adopts OsmoDigit children in hierarchy order, giving the first the highest power, and
        /// wires their events. Children with values 3, 4, 7 become powers 2, 1, 0 and sum to 300 +
        /// 40 + 7 = 347. With no children, it builds digits from the serialized value instead.
        /// </summary>
        private void StartDigits()
        {
            this.digits.Clear();
            this.digits = this.GetComponentsInChildren<OsmoDigit>().ToList();
            var value = 0;
            for (int i = this.digits.Count - 1; i >= 0; i--)
            {
                var d = this.digits[i];
                d.Draggable.enabled = true;
                d.Draggable.m_DraggedStartTch += OnDigitDragStart;
                d.Draggable.m_DraggedEndTch += OnDigitDragEnd;
                d.Draggable.m_ClickedUpTch += OnDigitClicked;
                d.AtomDragStart += OnAtomDragStart;
                d.AtomDragEnd += OnAtomDragEnd;
                d.AtomClick += OnAtomClicked;
                value += d.Value * (int)Mathf.Pow(10, this.digits.Count - 1 - i);
                d.Initialize(this.snake.Container, d.Value, this.blobMode, this.digits.Count - 1 - i, true);
            }
            if (this.digits.Count > 0)
            {
                this.value = value;
                this.valueOld = value;
            }
            else
            {
                this.SetValue(this.value);
            }
        }

        /// <summary>
        /// Relies on Unity's overloaded null check, which reports destroyed objects as null once
        /// destruction has taken place.
        /// </summary>
        private void CleanDigits()
        {
            this.digits.RemoveAll(d => d == null || d.gameObject == null);
        }

        private static void DetachDestroyer(OsmoDigit digit)
        {
            var destroyer = digit.GetComponent<OsmoNumberDestroyer>();
            if (destroyer != null)
            {
                destroyer.osmoNumber = null;
            }
        }

        /// <summary>
        /// Trims zero digits from both ends, stopping at the first nonzero digit from each side;
        /// power 0 is never removed. With powers 2 to -2 holding 0, 3, 0, 5, 0, powers -2 and 2 are
        /// removed and 3, 0, 5 remain. Needs at least one digit, since Min and Max throw on an
        /// empty list.
        /// </summary>
        private void CleanEmptyDigits()
        {
            var minDigit = this.digits.Min(d => d.Digit);
            var maxDigit = this.digits.Max(d => d.Digit);
            for (int d = minDigit; d < 0; d++)
            {
                var digit = this.GetDigit(d);
                if (digit.Value == 0)
                {
                    DetachDestroyer(digit);
                    Destroy(digit.gameObject);
                }
                else
                {
                    break;
                }
            }
            for (int d = maxDigit; d > 0; d--)
            {
                var digit = this.GetDigit(d);
                if (digit.Value == 0)
                {
                    DetachDestroyer(digit);
                    Destroy(digit.gameObject);
                }
                else
                {
                    break;
                }
            }
            this.UpdateCommaActive();
            this.CleanDigits();
        }
    }

    /// <summary>
    /// Links a digit to its OsmoNumber: when the digit's GameObject is destroyed, the number's
    /// GameObject is destroyed too, unless osmoNumber was set to null first.
    /// </summary>
    public class OsmoNumberDestroyer : MonoBehaviour
    {
        public OsmoNumber osmoNumber;

        private void OnDestroy()
        {
            if (this.osmoNumber != null)
            {
                Destroy(this.osmoNumber.gameObject);
            }
        }
    }
}
