/*
 * Turns pointer gestures on the atoms of numbers into place-value moves: moving an atom onto a
 * matching digit of another number, splitting it into ten atoms of the next lower place, fusing
 * ten atoms into one of the next higher place, or pulling it out as a new number. The system hooks
 * the atom drag and click events of each number as it enters the model. The drop handler picks one
 * outcome by overlap tests on digit colliders. Fusion, fission and error feedback run as
 * coroutines that switch OsmoBlobSystem off while they animate and back on at the end.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using TalreLin.School.Utilities;
using System.Collections;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.Osmose_Sandbox.Systems
{
    public class OsmoAtomTransferSystem : EntitySystem
    {
        /// <summary>
        /// Depth given to an atom while it is dragged; on drop the atom is also set back to this
        /// depth before any overlap test.
        /// </summary>
        [SerializeField] float atomDragZ = -2;
        /// <summary>
        /// When true, an atom dropped over no blob-mode digit leaves its digit as a new number;
        /// when false it stays in its digit.
        /// </summary>
        [SerializeField] bool singleAtomDropOutEnabled = true;

        [Enject] EntityModel<OsmoNumber> numbers;
        [Inject] IInstantiator instantiator;

        [SerializeField] OsmoNumber numberPrefab;
        [SerializeField] AudioClip atomTransferErrorSound;
        [SerializeField] AudioClip atomTransferSuccessSound;
        [SerializeField] AudioClip atomExcisionSound;
        [SerializeField] AudioClip atomFisionSound;
        [SerializeField] AudioClip atomFusionSound;

        /// <summary>
        /// Handle of the running fusion; OnAtomClick starts a new one only while this is null.
        /// </summary>
        Coroutine atomFusion;
        Coroutine atomFision;
        Coroutine atomError;

        OsmoAtom dragging;

        public override void Start()
        {
            base.Start();
            // Numbers added later also get their atom handlers, and removed ones are unhooked so
            // their events stop reaching this system.
            numbers.OnEntityAdded += OnNumberAdded;
            numbers.OnEntityRemoved += OnNumberRemoved;
        }

        void OnNumberAdded(OsmoNumber number)
        {
            number.AtomDragStart += OnAtomDragStart;
            number.AtomDragEnd += OnAtomDragEnd;
            number.AtomClick += OnAtomClick;
        }

        void OnNumberRemoved(OsmoNumber number)
        {
            number.AtomDragStart -= OnAtomDragStart;
            number.AtomDragEnd -= OnAtomDragEnd;
            number.AtomClick -= OnAtomClick;
        }

        void OnAtomClick(OsmoNumber n, OsmoDigit d, OsmoAtom a)
        {
            // A click fuses only a digit holding exactly ten atoms, and only when no fusion is
            // running, so clicks during the animation are ignored.
            if (d.AtomCount == 10 && atomFusion == null)
                atomFusion = StartCoroutine(AtomFusion(n ,d));
        }

        void OnAtomDragStart(OsmoNumber n, OsmoDigit d, OsmoAtom a)
        {
            // Checked because the event subscriptions stay active while the component is disabled.
            if (enabled)
            {
                foreach (var number in numbers)
                {
                    foreach (var digit in number.Digits)
                    {
                        // Freezes every other atom in every number so only the grabbed one moves;
                        // OnAtomDragEnd turns them back on.
                        foreach (Transform atom in digit.Atoms.transform)
                        {
                            if (atom.transform != a.transform)
                                atom.GetComponent<Dragable>().enabled = false;
                        }
                    }
                }

                // Frees the grabbed atom on all three axes and lifts it to atomDragZ.
                a.GetComponent<Dragable>().m_DragAxis = Vector3.one;
                a.GetComponent<Dragable>().m_Z = atomDragZ;

                // Taking one atom out of a full digit clears that digit's pulsion flag for the
                // drag.
                if (d.AtomCount == 10)
                    d.pulsion = false;
            }
        }

        void OnAtomDragEnd(OsmoNumber sourceNumber, OsmoDigit sourceDigit, OsmoAtom a)
        {
            if (enabled)
            {
                foreach (var number in numbers)
                {
                    foreach (var digit in number.Digits)
                    {
                        foreach (Transform atom in digit.Atoms.transform)
                        {
                            if (atom.transform != a.transform)
                                atom.GetComponent<Dragable>().enabled = true;
                        }
                    }
                }

                // The atom bounds and each digit's bounds are flattened to z = 0, so the overlap
                // test compares only x and y, whatever depth the atom was dragged at.
                var atomBounds = a.GetComponent<Collider>().bounds;
                atomBounds.center = new Vector3 (atomBounds.center.x, atomBounds.center.y, 0);
                a.transform.SetZ(atomDragZ);

                // Set once the atom lands on any blob-mode digit, including its own; it stops the
                // scan, and if it is still false at the end the atom is excised.
                var a0Detected = false;

                foreach (OsmoNumber number in numbers)
                {
                    if (a0Detected)
                        break;

                    // Numbers not in blob mode are skipped, so their digits never receive or
                    // reject atoms.
                    if (number != sourceNumber && number.BlobMode)
                    {
                        foreach (OsmoDigit digit in number.Digits)
                        {
                            var digitBounds = digit.Collider.bounds;
                            digitBounds.center = new Vector3(digitBounds.center.x, digitBounds.center.y, 0);
                            if (digitBounds.Intersects(atomBounds))
                            {
                                a0Detected = true;
                                // A move to another number needs the same place and room, e.g. a
                                // tens atom dropped on a tens digit holding 7 moves there, making
                                // 8; dropped on a digit holding 10, or on a units digit, it shakes
                                // instead.
                                if (digit.Digit == sourceDigit.Digit && digit.Value < 10)
                                {
                                    sourceDigit.RemoveAtom(a, true);
                                    digit.AddAtom(a, true);
                                    digit.Atoms.ZSyncDisabledElement = a.GetComponent<Dragable>();

                                    // Both digits recompute pulsion, so the target starts pulsing
                                    // on reaching ten and the source stops once below ten.
                                    digit.pulsion = digit.AtomCount == 10;
                                    sourceDigit.pulsion = sourceDigit.AtomCount == 10;

                                    if (atomTransferSuccessSound)
                                        SoundMgr.PlaySoundOnCam(atomTransferSuccessSound, 0.4f, false);
                                }
                                else
                                {
                                    StartCoroutine(AtomError(sourceNumber, sourceDigit, a));
                                }

                                // Only the first overlapping digit is handled.
                                break;
                            }
                        }
                    }
                    else if (number == sourceNumber && number.BlobMode)
                    {
                        foreach (OsmoDigit digit in sourceNumber.Digits)
                        {
                            var digitBounds = digit.Collider.bounds;
                            digitBounds.center = new Vector3(digitBounds.center.x, digitBounds.center.y, 0);

                            if (digit != sourceDigit)
                            {
                                if (digitBounds.Intersects(atomBounds))
                                {
                                    a0Detected = true;
                                    // Within its own number an atom can only break down into the
                                    // next lower place, and only into an empty digit: a tens atom
                                    // dropped on a units digit of value 0 moves there, and
                                    // AtomFision adds nine more to make ten units.
                                    if (digit.Digit == sourceDigit.Digit - 1 && digit.Value == 0)
                                    {
                                        sourceDigit.RemoveAtom(a, true);
                                        digit.AddAtom(a, true);
                                        digit.Atoms.ZSyncDisabledElement = a.GetComponent<Dragable>();

                                        digit.pulsion = digit.AtomCount == 10;
                                        sourceDigit.pulsion = sourceDigit.AtomCount == 10;

                                        // A split still running is left to finish; atomFision
                                        // refers to the latest one.
                                        atomFision = StartCoroutine(AtomFision(sourceNumber, digit, a));
                                    }
                                    else
                                    {
                                        StartCoroutine(AtomError(sourceNumber, sourceDigit, a));
                                    }

                                    break;
                                }
                            }
                            else
                            {
                                // Dropping back on its own digit counts as detected, so nothing
                                // moves and no excision follows; the digit only recomputes
                                // pulsion.
                                a0Detected = digitBounds.Intersects(atomBounds);
                                digit.pulsion = digit.AtomCount == 10;
                            }
                        }
                    }
                }

                if (!a0Detected)
                {
                    // StartCoroutine runs AtomExcision up to its first yield at once, so the atom
                    // is already removed when pulsion is recomputed on the next line.
                    if (singleAtomDropOutEnabled)
                        StartCoroutine(AtomExcision(sourceNumber, sourceDigit, a));
                    sourceDigit.pulsion = sourceDigit.AtomCount == 10;
                }
            }
        }

        /// <summary>
        /// Rejects a drop: plays the error sound and shakes the atom with the blob system off; the
        /// atom is its digit's Atoms.Ignore only for the shake.
        /// </summary>
        IEnumerator AtomError(OsmoNumber n, OsmoDigit d, OsmoAtom a)
        {
            if (atomTransferErrorSound)
                SoundMgr.PlaySoundOnCam(atomTransferErrorSound, 0.4f, false);

            DisableUnblob();

            d.Atoms.Ignore = a.GetComponent<Dragable>();
            yield return StartCoroutine(AnimationUtils.Shake(a.transform, 0.4f, 0.05f, false, false));
            d.Atoms.Ignore = null;

            EnableUnblob();
        }

        /// <summary>
        /// Fuses the ten atoms of d into one atom of the next place. If the next digit is also
        /// full, that digit is fused first and awaited, so a carry runs top down: with units and
        /// tens both at ten, the tens become a hundred before the units become a ten.
        /// </summary>
        IEnumerator AtomFusion(OsmoNumber n, OsmoDigit d)
        {
            DisableUnblob();

            var current = d;
            var next = n.GetDigit(current.Digit + 1);

            if (next && next.AtomCount == 10)
            {
                var atomFusionNext = StartCoroutine(AtomFusion(n, next));
                yield return atomFusionNext;
                atomFusion = atomFusionNext;
            }

            var colorSystem = GetSystem<OsmoColorSystem>();

            var currentColor = colorSystem.GetColor(d.Digit);
            var nextColor = colorSystem.GetColor(d.Digit + 1);

            // Clears pulsion and waits until the digit has stopped pulsing before the colour
            // change starts.
            current.pulsion = false;

            yield return new WaitWhile(() => { return current.Pulsing; });

            var dist = current.Atoms.SegmentDistance;

            // SegmentDistance is held at 0 for the animation and restored from dist at the end.
            current.Atoms.SegmentDistance = 0;

            var elapsed = 0f;
            var duration = 1f;

            var currentAtoms = current.GetComponentsInChildren<OsmoAtom>().ToList();

            // Over one second every atom of the digit fades from its place colour to the next
            // place's colour; elapsed is clamped so the last frame uses exactly the next colour.
            while (elapsed < duration)
            {
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0, duration);
                var color = Color.Lerp(currentColor, nextColor, Mathf.Clamp(elapsed / duration, 0, 1));

                currentAtoms.ForEach(a => a.SetColor(color));

                yield return null;
            }

            if (atomFusionSound)
                SoundMgr.PlaySoundOnCam(atomFusionSound, 0.4f, false);

            // With no higher digit yet, one is created for the next place and made the first
            // sibling in the hierarchy.
            if (!next)
            {
                next = n.CreateDigit(1, n.BlobMode, current.Digit + 1, false);
                next.transform.SetAsFirstSibling();
            }

            // The carried atom is built at the digit's position at depth -5 in the next place's
            // colour; SetValue(0) then clears the ten atoms before the new atom joins next.
            var newAtom = current.CreateAtom();
            newAtom.transform.position = current.transform.position;
            newAtom.transform.SetZ(-5);
            newAtom.transform.localScale = Vector3.one;
            newAtom.SetColor(nextColor);

            yield return new WaitForSeconds(0.4f);

            current.SetValue(0, true);

            next.AddAtom(newAtom, true);
            next.Atoms.ZSyncDisabledElement = newAtom.GetComponent<Dragable>();

            yield return new WaitForSeconds(0.5f);

            current.Atoms.SegmentDistance = dist;

            // Starts the higher digit pulsing if this carry filled it to ten.
            if (next.AtomCount == 10)
                next.pulsion = true;

            // Cleared so a later click can start another fusion.
            atomFusion = null;

            EnableUnblob();
        }

        /// <summary>
        /// Completes a split: the dropped atom fades from the higher place's colour to d's colour
        /// over one second, then nine new atoms in d's colour join d so it holds ten, and d is set
        /// pulsing.
        /// </summary>
        IEnumerator AtomFision(OsmoNumber n, OsmoDigit d, OsmoAtom a)
        {
            DisableUnblob();

            var current = d;

            d.AddAtom(a, true);
            d.Atoms.ZSyncDisabledElement = a.GetComponent<Dragable>();

            var colorSystem = GetSystem<OsmoColorSystem>();

            var currentColor = colorSystem.GetColor(d.Digit);
            var previousColor = colorSystem.GetColor(d.Digit + 1);

            var elapsed = 0f;
            var duration = 1f;

            var dist = d.Atoms.SegmentDistance;

            d.Atoms.SegmentDistance = 0;

            yield return null;

            while (elapsed < duration)
            {
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0, duration);
                var color = Color.Lerp(previousColor, currentColor, Mathf.Clamp(elapsed / duration, 0, 1));
                a.SetColor(color);
                yield return null;
            }

            if (atomFisionSound)
                SoundMgr.PlaySoundOnCam(atomFisionSound, 0.4f, false);

            var newAtoms = new System.Collections.Generic.List<OsmoAtom>();

            for (int i = 0; i < 9; i++)
            {
                var newAtom = d.CreateAtom();
                newAtom.transform.position = d.transform.position;
                newAtom.transform.SetZ(-5);
                newAtom.transform.localScale = Vector3.one;
                newAtom.SetColor(currentColor);
                d.AddAtom(newAtom, true);
                newAtoms.Add(newAtom);
            }

            d.Atoms.SegmentDistance = dist;

            current.pulsion = true;
            atomFision = null;

            EnableUnblob();
        }

        /// <summary>
        /// Removes and destroys atom a, then after the end of the frame creates a number at the
        /// pointer's world position worth 10 to the power of d's place, in the source's blob mode:
        /// an atom from place 2 becomes a number worth 100.
        /// </summary>
        IEnumerator AtomExcision(OsmoNumber n, OsmoDigit d, OsmoAtom a)
        {
            d.RemoveAtom(a, true);
            a.gameObject.SetActive(false);
            Destroy(a.gameObject);

            yield return new WaitForEndOfFrame();

            var pos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var newNumber = instantiator.InstantiatePrefabForComponent<OsmoNumber>(numberPrefab);
            newNumber.SetValue(Mathf.Pow(10, d.Digit), true);
            newNumber.SetPosition(pos, d.Digit);
            newNumber.SetBlobMode(n.BlobMode, false, false);

            if (atomExcisionSound)
                SoundMgr.PlaySoundOnCam(atomExcisionSound, 0.4f, false);
        }

        /// <summary>
        /// These switch the whole OsmoBlobSystem component, so its Update and tap toggling stop
        /// while an animation here runs.
        /// </summary>
        void EnableUnblob()
        {
            GetSystem<OsmoBlobSystem>().enabled = true;
        }

        void DisableUnblob()
        {
            GetSystem<OsmoBlobSystem>().enabled = false;
        }
    }
}
