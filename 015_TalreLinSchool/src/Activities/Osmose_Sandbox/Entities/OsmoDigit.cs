/*
 * OsmoDigit shows one decimal digit, either as text or, in blob mode, as a ring of draggable atoms
 * laid over ten fixed slots. The inspector-editable fields value, blobMode, color and
 * colorBackground each have an "Old" shadow copy. Update compares each pair and calls the matching
 * setter when they differ, and every setter writes the shadow copy so a change is applied only
 * once. SetValue rewrites the text, can rebuild the atom children and raises ValueChange, while
 * UpdateValueFromAtoms goes the other way, counting atoms and handing a carry to the next digit.
 * Blob transitions and pulsion are coroutines that animate the layouts' SegmentDistance, and a
 * running blob transition stops pulsion and blocks it from restarting.
 */
using UnityEngine;
using VALROVIA.Core.Math;
using System;
using System.Collections;
using TalreLin.School.Core.Layouts;
using TalreLin.Entities.Attributes;
using Zenject;

/// <summary>
/// Unity component containing data for osmos displayed
/// </summary>
namespace TalreLin.School.Activities.Osmose_Sandbox.Entities
{

    public class OsmoDigit : TalreLin.Entities.EntityProperty
    {
        /// <summary>
        /// Handlers for these three atom events are attached to each atom's Dragable in AddAtom and
        /// detached in RemoveAtom.
        /// </summary>
        public Action<OsmoDigit, OsmoAtom> AtomDragStart;
        public Action<OsmoDigit, OsmoAtom> AtomDragEnd;
        public Action<OsmoDigit, OsmoAtom> AtomClick;
        /// <summary>
        /// Raised only from SetValue, after the text and the atoms are updated.
        /// UpdateValueFromAtoms does not raise it.
        /// </summary>
        public Action<OsmoDigit> ValueChange;

        /// <summary>
        /// Atoms and slots are created through Zenject's instantiator so that their own
        /// dependencies are injected.
        /// </summary>
        [Inject]
        IInstantiator instantiator;

        #region Fields
        /// <summary>
        /// Dependencies
        /// </summary>
        [Header("Dependencies")]
        [SerializeField] OsmoAtom atomPrefab;
        [SerializeField] OsmoAtomSlot slotPrefab;
        [SerializeField] Transform container;
        [SerializeField] FreeHandLayout atoms;
        [SerializeField] FreeHandLayout slots;
        [SerializeField] SpriteRenderer sprite;
        [SerializeField] Touchable touchable;
        [SerializeField] Dragable draggable;
        [SerializeField] TextMesh text;
        [SerializeField] Collider collider;

        [SerializeField] Color color;
        /// <summary>
        /// Compared with color every frame. An inspector edit to color differs from it and triggers
        /// SetTextColor.
        /// </summary>
        Color colorOld;

        [SerializeField] Color colorBackground;
        Color colorBackgroundOld;

        /// <summary>
        /// Values
        /// </summary>
        [Header("Values")]
        [SerializeField, Tooltip("This value is only configurable at Start. After, it gets controlled by OsmoNumber")] int value;
        /// <summary>
        /// SetValue and UpdateValueFromAtoms keep this equal to value, so UpdateAtomsFromValue
        /// reacts only to changes made some other way, such as an inspector edit.
        /// </summary>
        int valueOld;
        /// <summary>
        /// Assigned only in Initialize.
        /// </summary>
        [SerializeField, ReadOnlyInInspector] int digit;

        /// <summary>
        /// Pulsion
        /// </summary>
        [Header("Pulsion")]
        [Tooltip("Controls the pulsion")]
        public bool pulsion;
        [SerializeField] float pulseInterval;
        [SerializeField] Ease pulseEase = Ease.CircOut;
        [SerializeField] bool pulseSlots;
        [SerializeField] bool pulseAtoms;
        /// <summary>
        /// Non-null while the Pulsion coroutine runs, which is what Pulsing reports.
        /// </summary>
        Coroutine pulsionAnimation;

        [Header("Blob Mode")]
        public bool blobMode;
        bool blobModeOld;
        /// <summary>
        /// Non-null while a blob-mode transition runs. UpdatePulsion will not start pulsion while
        /// it is set.
        /// </summary>
        Coroutine blobCoroutine;
        /// <summary>
        /// Captured in Awake. Entering blob mode and ending pulsion restore this spacing, and
        /// pulsion animates between it and zero.
        /// </summary>
        float originalDecaHexagonSegmentDistance;
        /// <summary>
        /// While this is true, leaving blob mode also snaps the atom and slot layouts with
        /// ForceElementPositions(0).
        /// </summary>
        bool blobModeFirst = true;

        #endregion

        #region Accessors

        public int Digit { get { return digit; } }

        public int Value { get { return value; } }

        /// <summary>
        /// Counts every child of the atoms layout, whether or not it has an OsmoAtom component.
        /// </summary>
        public int AtomCount => atoms.transform.childCount;

        /// <summary>
        /// Half the width of the background sprite's world-space bounds.
        /// </summary>
        public float Radius => sprite.bounds.extents.x;

        public Dragable Draggable { get { return draggable; } }

        public Collider Collider { get { return collider; } }

        public FreeHandLayout Atoms { get { return atoms; } }

        public Transform Container { get { return container; } }

        public bool Pulsing => pulsionAnimation != null;

        #endregion


        #region Methods

        public override void Awake()
        {
            base.Awake();
            // Read in Awake, before any pulse or blob transition changes SegmentDistance, so the
            // inspector spacing is kept.
            originalDecaHexagonSegmentDistance = atoms.SegmentDistance;
        }

        /// <summary>
        /// Unity event
        /// </summary>
        void Start()
        {
            atoms.InitializeTargets();
            // The slot layout is initialized from the atom layout, so the atom targets must exist
            // first.
            slots.InitializeTargetsFromSource(atoms);

            // Random.Range with int arguments excludes the upper bound, so the sprite gets a
            // rotation of 0 to 359 whole degrees.
            sprite.transform.Rotate(new Vector3(0f, 0f, UnityEngine.Random.Range(0, 360)));

            UpdateText(); 
            UpdateAtomSlots();

            // Called even when blobMode is unchanged, so the initial text, atom and slot
            // visibility is applied through the transition coroutine.
            SetBlobMode(blobMode);
            SetTextColor(color);
        }

        /// <summary>
        /// Unity event
        /// </summary>
        void Update()
        {
            UpdateAtomsFromValue();
            UpdateBlobMode();
            UpdatePulsion();
            UpdateTextColor();
            UpdateBackgroundColor();
        }

        /// <summary>
        /// Updater for the Value property
        /// Update visibility of atoms based on the number displayed
        /// Update text based on the value
        /// </summary>
        public void UpdateAtomsFromValue()
        {
            if (value != valueOld)
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Updater for the Value property
        /// Updates the property Value whenever atoms are added or removed from atoms
        /// </summary>
        public void UpdateValueFromAtoms(out int outValue, ref int carry)
        {
            // The value is the atom count plus the incoming carry, folded into a single digit. For
            // example, 7 atoms plus carry 5 gives 12, so carry becomes 1 and value becomes 2. The
            // atoms themselves are not rebuilt here.
            value = AtomCount + carry;
            if (value > 9)
            {
                carry = (value / 10);
                value -= carry * 10;
            }
            else
                carry = 0;

            // Without this, the next Update would see value differ from valueOld and call SetValue
            // with updateAtoms true, which destroys atoms down to the folded value.
            valueOld = value;
            outValue = value;

            UpdateText();
        }

        /// <summary>
        /// Updater for the blob mode
        /// </summary>
        void UpdateBlobMode()
        {
            if (blobMode != blobModeOld)
            {
                SetBlobMode(blobMode);
            }
        }

        /// <summary>
        /// Updates the text based on the value
        /// </summary>
        void UpdateText()
        {
            text.text = value.ToString();
        }

        /// <summary>
        /// Updates atoms
        /// </summary>
        void UpdateAtoms()
        {
            // Creates a new atom through AddAtom, without changing the value, for each index up to
            // value where the child is missing or has no OsmoAtom.
            for (int i = 0; i < value; ++i)
            {
                OsmoAtom atom = i < atoms.transform.childCount ? atoms.transform.GetChild(i).GetComponent<OsmoAtom>() : null;
                
                if (atom == null)
                {
                    atom = CreateAtom();
                    AddAtom(atom, false);
                }
            }
            // Children at or beyond value are destroyed. Destroy takes effect at the end of the
            // frame, so childCount and AtomCount still include them until then.
            for (int i = value; i < atoms.transform.childCount; ++i)
            {
                Transform child = atoms.transform.GetChild(i);
                if (child != null && child.gameObject != null)
                    Destroy(child.gameObject);
            }
        }

        void UpdateTextColor()
        {
            if (color != colorOld)
            {
                SetTextColor(color);
            }
        }

        void UpdateAtomSlots()
        {
            // Makes sure ten slots exist. Each new slot has its Dragable and Collider disabled so
            // it cannot be picked or dragged.
            for (int i = 0; i < 10; ++i)
            {
                OsmoAtomSlot osmoAtomSlot = i < slots.transform.childCount ? slots.transform.GetChild(i).GetComponent<OsmoAtomSlot>() : null;

                if (osmoAtomSlot == null)
                {
                    OsmoAtomSlot atomSlot = instantiator.InstantiatePrefabForComponent<OsmoAtomSlot>(slotPrefab);
                    atomSlot.transform.SetParent(slots.transform);
                    atomSlot.transform.localScale = Vector3.one;
                    atomSlot.transform.localPosition = Vector3.zero;
					atomSlot.GetComponent<Dragable>().enabled = false;
					atomSlot.GetComponent<Collider>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Updates the digit's pulsion
        /// </summary>
        private void UpdatePulsion()
        {
            // Once started, the coroutine keeps running until pulsion turns false or a blob
            // transition stops it.
            if(pulsion && pulsionAnimation == null && blobCoroutine == null) 
                pulsionAnimation = StartCoroutine(Pulsion());
        }

        /// <summary>
        /// Creates an atom
        /// </summary>
        public OsmoAtom CreateAtom()
        {
            // The atom is returned unparented. AddAtom places it under the atom layout.
            OsmoAtom atom = instantiator.InstantiatePrefabForComponent<OsmoAtom>(atomPrefab);
            atom.transform.localScale = Vector3.one;
            atom.transform.localPosition = Vector3.zero;
            return atom;
        }

        /// <summary>
        /// Adds an atom
        /// </summary>
        /// <param name="atom"></param>
        /// <param name="updateValue"></param>
        public void AddAtom(OsmoAtom atom, bool updateValue = true)
        {
            // The check keeps an atom that is already in the layout from getting its drag and
            // click handlers subscribed a second time.
            if (!atom.transform.IsChildOf(atoms.transform))
            {
                atom.transform.SetParent(atoms.transform);
                atom.transform.localScale = Vector3.one;

                // A Dragable is stored as a Touchable, so the three events come from the Touchable
                // base.
                Touchable touchable = atom.GetComponent<Dragable>();
                touchable.m_DraggedStartTch += OnDragAtomStart;
                touchable.m_DraggedEndTch += OnDragAtomEnd;
                touchable.m_ClickedUpTch += OnClickAtom;
            }

            // When updateValue is true, the value becomes the new child count without rebuilding
            // atoms. Otherwise the atom is only moved to the layout's local origin.
            if (updateValue)
                SetValue(atoms.transform.childCount, false);
            else
                atom.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Removes an atom
        /// </summary>
        /// <param name="atom"></param>
        /// <param name="updateValue"></param>
        public void RemoveAtom(OsmoAtom atom, bool updateValue = true)
        {
            if (atom.transform.IsChildOf(atoms.transform))
            {
                // Detaching right away lowers childCount, so the SetValue call below counts
                // without this atom.
                atom.transform.SetParent(null);

                Touchable touchable = atom.GetComponent<Dragable>();
                touchable.m_DraggedStartTch -= OnDragAtomStart;
                touchable.m_DraggedEndTch -= OnDragAtomEnd;
                touchable.m_ClickedUpTch -= OnClickAtom;
            }

            if (updateValue)
                SetValue(atoms.transform.childCount, false);
        }

        /// <summary>
        /// Initializes the digit
        /// </summary>
        /// <param name="parent">The parent transform</param>
        /// <param name="value">The value displayed</param>
        /// <param name="blobMode">Whether the digit will be in blob mode or not</param>
        /// <param name="digit">The digit corresponding</param>
        /// <param name="updateAtoms">Whether the atoms are updated from the value</param>
        public void Initialize(Transform parent, int value, bool blobMode, int digit, bool updateAtoms = true)
        {
            // ValueChange fires here, before digit is assigned below, so a handler reading Digit
            // during initialization sees the previous digit.
            SetValue(value, updateAtoms);
            SetBlobMode(blobMode);

            transform.SetParent(parent);
            this.digit = digit;
        }

        /// <summary>
        /// Setter for the Value from which the number is calculated directly.
        /// The text is updated immediately
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(int value, bool updateAtoms = true)
        {
            this.value = value;
            UpdateText();

            if (updateAtoms)
                UpdateAtoms();

            if (ValueChange != null)
                ValueChange(this);

            // Set last so the next Update does not apply the same value again.
            valueOld = value;
        }

        /// <summary>
        /// Setter for blob mode
        /// </summary>
        /// <param name="blobMode">Whether the digit is in blob mode or not</param>
        public void SetBlobMode(bool blobMode)
        {
            this.blobMode = blobMode;
            // The running transition is stopped first so that at most one blob coroutine runs at a
            // time.
            StopBlobAnimation();

            StartBlobAnimation();


            blobModeOld = blobMode;
        }

        /// <summary>
        /// Setter for text color
        /// </summary>
        /// <param name="color"></param>
        public void SetTextColor(Color color)
        {
            this.color = color;
            text.color = color;
            colorOld = color;
        }

        /// <summary>
        /// Starts the blob mode animation coroutine task
        /// </summary>
        void StartBlobAnimation()
        {
            blobCoroutine = StartCoroutine(SetBlobAnimation());
        }

        /// <summary>
        /// Stops the blob mode animation couroutine task
        /// </summary>
        void StopBlobAnimation()
        {
            if (blobCoroutine != null)
            {
                StopCoroutine(blobCoroutine);
                blobCoroutine = null;
            }
        }

        /// <summary>
        /// Coroutine for blob mode animation
        /// </summary>
        /// <returns>A coroutine function to start</returns>
        IEnumerator SetBlobAnimation()
        {
            // Pulsion is stopped first because both coroutines write SegmentDistance.
            float s = originalDecaHexagonSegmentDistance;
            StopPulsionAnimation();
            // Entering blob mode waits 0.3 s, then shows the atoms and slots and restores their
            // spacing. Leaving it sets spacing to zero at once, waits 0.3 s, then hides them and
            // shows the text.
            if (blobMode)
            {
                yield return new WaitForSeconds(0.3f);
                text.gameObject.SetActive(false);
                atoms.gameObject.SetActive(true);
                slots.gameObject.SetActive(true);
                atoms.SegmentDistance = s;
                slots.SegmentDistance = s;
            }
            else
            {
                atoms.SegmentDistance = 0;
                slots.SegmentDistance = 0;

                yield return new WaitForSeconds(0.3f);
                text.gameObject.SetActive(true);
                atoms.gameObject.SetActive(false);
                slots.gameObject.SetActive(false);
            }
            if (blobModeFirst && !blobMode) 
            {
                atoms.ForceElementPositions(0f);
                slots.ForceElementPositions(0f);
            }
            // Clears blobCoroutine when the transition finishes, which lets UpdatePulsion start
            // pulsion again.
            StopBlobAnimation();
        }

        /// <summary>
        /// Stops the pulsion task
        /// </summary>
        void StopPulsionAnimation()
        {
            if (pulsionAnimation != null)
            {
                StopCoroutine(pulsionAnimation);
                pulsionAnimation = null;
            }
        }

        /// <summary>
        /// Pulsion coroutine function
        /// </summary>
        /// <returns></returns>
        IEnumerator Pulsion()
        {
            float elapsed = 0f;
            float source = originalDecaHexagonSegmentDistance;
            float target = 0f;

            while (pulsion)
            {
                // If the atom spacing equals the original spacing, this cycle runs from 0 up to
                // the original. Otherwise it runs from the original down to 0. For example, with
                // an original of 1.5 and atoms at 1.5, from is 0 and to is 1.5.
                var from = atoms.SegmentDistance == source ? target : source;
                var to = from == target ? source : target;
                elapsed = 0f;
                while (pulsion && elapsed < pulseInterval)
                {
                    // Clamping the frame time means one long frame overshoots the interval by at
                    // most one interval. If pulseInterval is 0, the inner loop never runs and the
                    // outer loop only yields once per frame.
                    elapsed += Mathf.Clamp(Time.deltaTime, 0f, pulseInterval);
                    if (pulseAtoms) {
                        var segmentDistance = to - from;
                        atoms.SegmentDistance = Interpolation.Interpolate(from, from + segmentDistance, elapsed, pulseInterval, pulseEase);
                    }
                    if (pulseSlots) {
                        var segmentDistance = to - from;
                        slots.SegmentDistance = Interpolation.Interpolate(from, from + segmentDistance, elapsed, pulseInterval, pulseEase);
                    }
                    yield return null;
                }
                yield return null;
            }
            // When pulsion is turned off, both layouts return to the original spacing before the
            // coroutine clears its own handle.
            if (atoms.SegmentDistance != originalDecaHexagonSegmentDistance || slots.SegmentDistance != originalDecaHexagonSegmentDistance)
            {
                atoms.SegmentDistance = originalDecaHexagonSegmentDistance;
                slots.SegmentDistance = originalDecaHexagonSegmentDistance;
            }
            StopPulsionAnimation();
        }

        /// <summary>
        /// The Touchable passed in is the atom's Dragable, so GetComponent finds the OsmoAtom on
        /// the same object.
        /// </summary>
        void OnClickAtom(Touchable t)
        {
            if (AtomClick != null)
            {
                AtomClick(this, t.GetComponent<OsmoAtom>());
            }
        }

        /// <summary>
        /// Forwards the drag start with this digit, so listeners know which digit the atom is
        /// leaving.
        /// </summary>
        void OnDragAtomStart(Touchable t)
        {
            if (AtomDragStart != null)
            {
                AtomDragStart(this, t.GetComponent<OsmoAtom>());
            }
        }

        void OnDragAtomEnd(Touchable t)
        {
            if (AtomDragEnd != null)
            {
                AtomDragEnd(this, t.GetComponent<OsmoAtom>());
            }
        }

        /// <summary>
        /// Updates the background sprite color
        /// </summary>
        void UpdateBackgroundColor()
        {
            // Same shadow-copy polling as the text color, applied to the background sprite.
            if (colorBackgroundOld != colorBackground)
            {
                SetBackgroundColor(colorBackground);
            }
        }

        /// <summary>
        /// Sets the color of the sprite renderer
        /// </summary>
        /// <param name="color"></param>
        public void SetBackgroundColor(Color color)
        {
            // Both fields are written so UpdateBackgroundColor sees no difference on the next
            // frame.
            colorBackground = color;
            colorBackgroundOld = color;
            sprite.color = color;
        }

        #endregion
    }
}
