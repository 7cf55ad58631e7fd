/*
 * Animates and performs the merge of another fence into this component's NoomFence. It adds when
 * both values share a strict sign and subtracts otherwise. Merge is the entry coroutine: it raises
 * mergeStarts on both components and locks merging, dragging and avoidance. It then splits each
 * value into a remainder modulo NumberBase and hands off to MergeAddition or MergeSubtraction,
 * which chain the Animate*, Split* and Move coroutines. The split helpers clone fences through the
 * injected IInstantiator and shift value between clone and original, so the pieces on screen carry
 * parts of the total while they move; clones are removed with RemoveFromScene once their step
 * ends. Except for a zero subtraction result, which removes both fences, the result is finally
 * written to this component's NoomFence.
 */
using System;
using System.Collections;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Utilities;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    /// <summary>
    /// Per-fence merge state: whether it may merge, the merger assigned through SetMerger, and the
    /// events other components listen to while a merge runs.
    /// </summary>
    public class NoomFenceMergeable : MonoBehaviour
    {
        // ********************************
        // exposed parameters for designer
        // ********************************
        [SerializeField] private bool mergeEnable = true;

        // ********************************
        // dependencies and references
        // ********************************
        [Inject] IInstantiator factory;
        /// <summary>
        /// The fence whose Value this component rewrites; a merge started on another component
        /// reaches into it directly through addedFenceMergableComponent.noomFence.
        /// </summary>
        [SerializeField] protected NoomFence noomFence;
        [SerializeField] protected NoomFenceMerger merger;
        /// <summary>
        /// Disabled for the length of a merge and re-enabled afterwards; the absorbed fence's
        /// Dragable is disabled too, with its drag axis zeroed.
        /// </summary>
        [SerializeField] protected Dragable dragable;

        // ********************************
        // events
        // ********************************
        public event Action <NoomFenceMergeable, NoomFenceMergeable> mergeStarts;
        /// <summary>
        /// Raised at the end of Merge, and for a zero subtraction result also from inside
        /// MergeSubtraction before both fences are removed.
        /// </summary>
        public event Action <NoomFenceMergeable> mergeComplete;
        public event Action <NoomFence, NoomFenceMergeable> startsTouchingOtherNoomfence;
        public event Action <NoomFence, NoomFenceMergeable> stopsTouchingOtherNoomfence;
        /// <summary>
        /// Fired through BeforeManualMerge, which the merge coroutines call on split-off pieces and
        /// on negative fences just before their units are eaten or lasered.
        /// </summary>
        public event Action beforeManualMerge;

        // ********************************
        // properties
        // ********************************
        public NoomFenceMerger Merger { get { return merger; } }
        /// <summary>
        /// Merge writes this on both components, so neither is marked mergeable while the animation
        /// runs.
        /// </summary>
        public bool MergeEnable
        {
            get { return mergeEnable; }
            set { mergeEnable = value; }
        }

        // ********************************
        // constants
        // ********************************
        //durations of various carousels and timers during subtraction merge
        private const float subtractionPauseAfterAligningLength = 0.3f;
        private const float subtractionPauseAfterOverspillMovedLength = 0.2f;
        /// <summary>
        /// Wait after cueing lasers on the negative fence, before the positive fence's value drops.
        /// </summary>
        private const float subtractionLasersDestroyingNoomsLength = 0.65f;

        // ********************************
        // methods
        // ********************************
        public void SetMerger(NoomFenceMerger _merger)
        {
            merger = _merger;
        }

        /// <summary>
        /// Clears the reference only when the caller is the merger currently held, so a release
        /// from a different merger leaves a newer assignment in place.
        /// </summary>
        public void ReleaseMerger(NoomFenceMerger _merger)
        {
            if (merger == _merger) merger = null;
        }

        /// <summary>
        /// Only relays to subscribers; nothing happens when none are attached.
        /// </summary>
        public void BeforeManualMerge()
        {
            if (beforeManualMerge != null)
            {
                beforeManualMerge();
            }
        }

        /// <summary>
        /// Relays the touch notification with the other fence and its mergeable component; the
        /// component keeps no touch state of its own.
        /// </summary>
        public void StartTouchingOtherNoomfence(NoomFence otherNoomfence, NoomFenceMergeable otherNoomfenceMergeableComponent)
        {
            if (startsTouchingOtherNoomfence != null)
            {
                startsTouchingOtherNoomfence(otherNoomfence, otherNoomfenceMergeableComponent);
            }
        }

        public void StopTouchingOtherNoomfence(NoomFence otherNoomfence, NoomFenceMergeable otherNoomfenceMergeableComponent)
        {
            if (stopsTouchingOtherNoomfence != null)
            {
                stopsTouchingOtherNoomfence(otherNoomfence, otherNoomfenceMergeableComponent);
            }
        }

        /// <summary>
        /// Splits this fence's remainder off into a new fence cloned from the added fence, leaving
        /// only whole groups in noomFence. With NumberBase 10, 23 merging with 15 leaves noomFence
        /// at 20 and a clone of 3. When the added fence also has a remainder and the jump-and-eat
        /// animation runs, a second clone holding that remainder, 5, is made. Both clones are
        /// parented to the added fence so they travel with it.
        /// </summary>
        private void SeparateDigitsAndTens(ref NoomFence thisFenceSplitDigits, ref NoomFence addedFenceSplitDigits, int thisFenceDigits, int addFenceDigits, NoomFence addedFence, Transform addedFenceTransform, bool useDigitJumpAndEatAnimation)
        {
            thisFenceSplitDigits = factory.InstantiatePrefabForComponent<NoomFence>(addedFence);
            if (addFenceDigits > 0 && useDigitJumpAndEatAnimation)
                addedFenceSplitDigits = factory.InstantiatePrefabForComponent<NoomFence>(addedFence);
            thisFenceSplitDigits.transform.SetParent(addedFenceTransform);
            thisFenceSplitDigits.SetValue(thisFenceDigits);
            // Taking the remainder out here keeps the total on screen unchanged: noomFence plus
            // the clone still equals the old value.
            noomFence.SetValue(noomFence.Value - thisFenceDigits);
            // Places the clone in world space directly right of this fence, at its base row.
            StickRods(thisFenceSplitDigits);
            if (addedFenceSplitDigits != null)
            {
                addedFenceSplitDigits.transform.SetParent(addedFenceTransform);
                addedFenceSplitDigits.SetValue(addFenceDigits);
                addedFenceSplitDigits.transform.localPosition = new Vector3(addedFence.GetSize().x - 1, 0, 0);
            }
        }

        /// <summary>
        /// Moves this fence's remainder clone to the added fence's right side, one unit further
        /// left when the added fence has a remainder. In the jump-and-eat case the added fence
        /// first hands its remainder to the clone from SeparateDigitsAndTens, and that clone is
        /// lifted by thisFenceDigits to clear space below it. Without jump-and-eat nothing is
        /// tweened: the added fence is raised by thisFenceDigits and the remainder clone is set
        /// that far below it, back on this fence's base row.
        /// </summary>
        private IEnumerator AnimateDigitsMovingToTheRightAndOnTopOfEachOther(NoomFence thisFenceSplitDigits, NoomFence addedFenceSplitDigits, int thisFenceDigits, int addFenceDigits, NoomFence addedFence, Transform addedFenceTransform, bool useDigitJumpAndEatAnimation)
        {
            // Place noomFence above other one in its new place.
            Vector3 thisFenceDigitsStartPos = thisFenceSplitDigits.transform.localPosition;
            // World-space target. Because the clone is a child of the added fence and its start is
            // local, the target is converted into the added fence's local space before the move.
            Vector3 thisFenceDigitsEndPos = addedFenceTransform.position;
            thisFenceDigitsEndPos.x += addedFence.GetSize().x;

            if (addFenceDigits > 0)
            {
                thisFenceDigitsEndPos += new Vector3(-1.0f, 0.0f, 0.0f);
                if (useDigitJumpAndEatAnimation)
                {
                    // The added fence drops its remainder because the clone now shows it; with 15
                    // and NumberBase 10 it keeps 10.
                    addedFence.SetValue(addedFence.Value - addFenceDigits);
                    yield return Move(addedFenceSplitDigits.transform, addedFenceSplitDigits.transform.localPosition, addedFenceSplitDigits.transform.localPosition + Vector3.up * thisFenceDigits);
                }
            }

            if (useDigitJumpAndEatAnimation)
            {
                // NornFence becomes child of added.
                thisFenceDigitsEndPos = addedFenceTransform.InverseTransformPoint(thisFenceDigitsEndPos);
                yield return Move(thisFenceSplitDigits.transform, thisFenceDigitsStartPos, thisFenceDigitsEndPos);
                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                addedFence.transform.localPosition = new Vector3(noomFence.GetSize().x, 0, 0) + Vector3.up * thisFenceDigits;
                thisFenceSplitDigits.transform.localPosition = new Vector3(0, -thisFenceDigits, 0);
            }
        }

        /// <summary>
        /// Runs when this fence still has whole groups after splitting. The added fence slides one
        /// unit left, the added remainder clone is dropped, and the added fence is relabelled as
        /// that remainder. All whole groups are then collected into noomFence, and both remainders
        /// are stacked at its right edge, this one at the base and the added one on top. Tracing 23
        /// + 15 with NumberBase 10: noomFence becomes 38 - 5 - 3 = 30, the bottom piece shows 3 and
        /// the added fence shows 5 at height 3.
        /// </summary>
        private IEnumerator AnimateClosingGapBetweenTens(NoomFence thisFenceSplitDigits, NoomFence addedFenceSplitDigits, Transform addedFenceTransform, NoomFence addedFence, int finalValue, int thisFenceDigits, int addFenceDigits)
        {
            // Move the remainder tens back with the others.
            Vector3 addedFenceStartPos = addedFenceTransform.localPosition; 
            Vector3 addedFenceEndPos = addedFenceStartPos + new Vector3(-1, 0, 0);
            yield return Move(addedFence.transform, addedFenceStartPos, addedFenceEndPos);
            if (addedFenceSplitDigits != null)
                addedFenceSplitDigits.RemoveFromScene();
            // Only this coroutine's parameter is rebound; the caller's variable still refers to
            // the removed clone.
            addedFenceSplitDigits = addedFence;

            // Ends early when noomFence no longer exists after the move, before any value is
            // written.
            if (noomFence == null) yield break;
            noomFence.SetValue(finalValue - addFenceDigits - thisFenceDigits);
            addedFenceSplitDigits.SetValue(addFenceDigits);
            thisFenceSplitDigits.SetValue(thisFenceDigits);

            // Both pieces are detached from their parents, so later moves of the added fence or
            // this fence do not carry them along.
            thisFenceSplitDigits.transform.SetParent(null);
            addedFenceSplitDigits.transform.SetParent(null);
            thisFenceSplitDigits.transform.position = transform.position + new Vector3(noomFence.GetSize().x, 0, 0);
            addedFenceSplitDigits.transform.position = transform.position + new Vector3(noomFence.GetSize().x, thisFenceDigits, 0);
            yield return new WaitForSeconds(0.25f);
        }

        /// <summary>
        /// Resolves the two stacked remainders into one column. If this fence was only a remainder
        /// (value 0 after splitting) while the added fence held whole groups, it first does the
        /// regrouping that AnimateClosingGapBetweenTens would have done and moves noomFence to the
        /// added fence's spot. It then cues the bottom piece's listeners, removes that piece and
        /// folds min(sum, NumberBase) into noomFence. Any carry stays in the added fence, which is
        /// lifted one NumberBase above the base; with a carry it then moves one unit right and down
        /// to noomFence's row.
        /// </summary>
        private IEnumerator AnimateBottomDigitsEatingTopDigits(NoomFence thisFenceSplitDigits, NoomFence addedFenceSplitDigits, NoomFence addedFence, bool useDigitJumpAndEatAnimation, int finalValue, int thisFenceDigits, int addFenceDigits)
        {
            // If thisFence is zero, ignore splitDigits.
            if (noomFence.Value == 0 && addedFence.Value >= noomFence.NumberBase)
            {
                noomFence.SetValue(finalValue - addFenceDigits - thisFenceDigits);
                noomFence.transform.position = addedFence.transform.position;
                addedFence.SetValue(addFenceDigits);
                thisFenceSplitDigits.SetValue(thisFenceDigits);
                addedFence.transform.localPosition = new Vector3(noomFence.GetSize().x, thisFenceDigits, 0);
                thisFenceSplitDigits.transform.localPosition = new Vector3(0, -thisFenceDigits, 0);
            }

            // Drops the added remainder clone made for jump-and-eat, if there is one.
            if (addedFenceSplitDigits != null && addedFenceSplitDigits != addedFence)
            {
                addedFenceSplitDigits.RemoveFromScene();
            }

            // Listeners on the bottom remainder piece are notified before it is consumed; its own
            // mergeable component is found with GetComponentRecu.
            thisFenceSplitDigits.gameObject.GetComponentRecu<NoomFenceMergeable>().BeforeManualMerge();
            yield return new WaitForSeconds(0.45f);

            // Worked example with NumberBase 10: remainders 7 and 6 give 13, so 10 goes into
            // noomFence and 3 stays in the added fence as carry; remainders 3 and 5 give 8 and no
            // carry.
            int mergedDigits = thisFenceDigits + addFenceDigits;
            thisFenceDigits = Mathf.Min(mergedDigits, noomFence.NumberBase);
            // This is zero when the merged digits stay under NumberBase, and the move below runs
            // only for a positive carry.
            addFenceDigits = Mathf.Max(0, mergedDigits - noomFence.NumberBase);

            if (thisFenceSplitDigits != null)
            {
                thisFenceSplitDigits.RemoveFromScene();
            }
            if (noomFence == null) yield break;
            noomFence.SetValue(noomFence.Value + thisFenceDigits);
            addedFence.SetValue(addFenceDigits);

            addedFence.transform.SetParent(null);
            // Keeps the added fence's x and sets its height one full NumberBase above noomFence's
            // base, so a carry starts from that height.
            addedFence.transform.position = new Vector3(addedFence.transform.position.x, noomFence.transform.position.y + noomFence.NumberBase, 0);
            yield return new WaitForSeconds(0.55f);
            if (addFenceDigits > 0)
            {
                if (addedFence == null) yield break;
                Vector3 addedFenceStartPosition = addedFence.transform.localPosition;
                // The added fence has no parent now, so its local position equals its world
                // position; the end point is one unit right, on noomFence's row.
                Vector3 addedFenceEndPosition = new Vector3(addedFenceStartPosition.x + 1.0f, noomFence.transform.position.y, 0.0f);
                yield return Move(addedFence.transform, addedFenceStartPosition, addedFenceEndPosition);
            }
        }

        /// <summary>
        /// Lets the absorbing component raise this component's mergeStarts with the same argument
        /// order it uses itself, absorbing fence first.
        /// </summary>
        public void StartMergeForMergedInFence(NoomFenceMergeable otherFence)
        {
            if (mergeStarts != null)
                mergeStarts(otherFence, this);
        }

        /// <summary>
        /// Puts a fence flush against this fence's right side at the same height, using this
        /// fence's width from GetSize.
        /// </summary>
        private void StickRods(NoomFence _numsHorizontal)
        {
            var thisFenceSize = noomFence.GetSize();
            _numsHorizontal.transform.position = transform.position + new Vector3(thisFenceSize.x, 0, 0);
        }

        /// <summary>
        /// Entry point run as a coroutine; the added component's fence is merged into this one.
        /// Signs choose the path: both strictly positive or both strictly negative adds, and
        /// anything else subtracts, including a zero on either side.
        /// </summary>
        public virtual IEnumerator Merge(NoomFenceMergeable addedFenceMergableComponent)
        {
            // Both components announce the start with this component's fence as the first
            // argument.
            if (mergeStarts != null)
                mergeStarts(this, addedFenceMergableComponent);
            addedFenceMergableComponent.StartMergeForMergedInFence(this);

            var addedFence = addedFenceMergableComponent.noomFence;
            var addedFenceTransform = addedFenceMergableComponent.transform;

            //disable avoidance to let use drag them apart again if merge goes wrong
            GoAvoidance thisFenceAvoidance = noomFence.gameObject.GetComponentRecu<GoAvoidance>();
            GoAvoidance otherFenceAvoidance = addedFence.gameObject.GetComponentRecu<GoAvoidance>();
            if (thisFenceAvoidance != null) thisFenceAvoidance.m_IsActive = false;
            if (otherFenceAvoidance != null) otherFenceAvoidance.m_IsActive = false;

            // Both components stop being mergeable here, but only this component is switched back
            // on when the merge ends.
            mergeEnable = false;
            dragable.enabled = false;
            addedFenceMergableComponent.mergeEnable = false;

            if (addedFenceMergableComponent.dragable != null)
            {
                addedFenceMergableComponent.dragable.m_DragAxis = Vector3.zero;
                addedFenceMergableComponent.dragable.enabled = false;
            }

            // Get correct sub-values
            int finalValue = noomFence.Value + addedFence.Value;
            int thisFenceDigits = Mathf.Abs(noomFence.Value) % noomFence.NumberBase;
            int addFenceDigits = Mathf.Abs(addedFence.Value) % noomFence.NumberBase;

            if (((addedFence.Value > 0 && noomFence.Value > 0) || (addedFence.Value < 0 && noomFence.Value < 0)))
            {
                yield return MergeAddition(finalValue, addedFence, addedFenceTransform, thisFenceDigits, addFenceDigits);
            }
            else
            {
                yield return MergeSubtraction(finalValue, addedFence, addedFenceTransform, thisFenceDigits, addFenceDigits);
            }
            
            // Only this fence's avoidance is restored below; the added fence's avoidance stays
            // off.
            mergeEnable = true;
            // Unity's implicit bool check, so a missing or destroyed Dragable is skipped here.
            if (dragable) { dragable.enabled = true; }


            //resume avoidance to let use drag them apart again
            if (thisFenceAvoidance != null) thisFenceAvoidance.m_IsActive = true;
            
            // Raised after the arithmetic coroutine returns, including after the zero-result
            // subtraction path that has already raised it.
            if (mergeComplete != null) mergeComplete(this);
        }

        /// <summary>
        /// Only sums above NumberBase are animated as regrouping. Any other sum, including every
        /// all-negative sum because finalValue is then negative, and a sum exactly equal to
        /// NumberBase, only has its value written at the end.
        /// </summary>
        private IEnumerator MergeAddition(int finalValue, NoomFence addedFence, Transform addedFenceTransform, int thisFenceDigits, int addFenceDigits)
        {
            if (finalValue > noomFence.NumberBase)
            {
                yield return AnimateAligningFencesForAddition(addedFence, noomFence, thisFenceDigits);
                addedFenceTransform.SetParent(transform);
                StickRods(addedFence);
                // True when the added fence holds at least one full group (Value >= NumberBase);
                // it chooses tweened moves over instant placement for the remainders.
                bool useDigitJumpAndEatAnimation = addedFence.Value > (noomFence.NumberBase - 1);
                NoomFence thisFenceSplitDigits = null, addedFenceSplitDigits = null;

                // With no remainder on this fence nothing is split off, and only the alignment and
                // the final SetValue happen.
                if (thisFenceDigits > 0)
                {
                    SeparateDigitsAndTens(ref thisFenceSplitDigits, ref addedFenceSplitDigits, thisFenceDigits, addFenceDigits, addedFence, addedFenceTransform, useDigitJumpAndEatAnimation);
                    yield return AnimateDigitsMovingToTheRightAndOnTopOfEachOther(thisFenceSplitDigits, addedFenceSplitDigits, thisFenceDigits, addFenceDigits, addedFence, addedFenceTransform, useDigitJumpAndEatAnimation);
                }
                // Needs whole groups still left in noomFence; when it holds only a remainder
                // (value 0 now), AnimateBottomDigitsEatingTopDigits does the regrouping instead.
                if (thisFenceSplitDigits != null && noomFence.Value > 0 && useDigitJumpAndEatAnimation)
                {
                    yield return AnimateClosingGapBetweenTens(thisFenceSplitDigits, addedFenceSplitDigits, addedFenceTransform, addedFence, finalValue, thisFenceDigits, addFenceDigits);
                }
                if (thisFenceSplitDigits != null && thisFenceDigits > 0 && addFenceDigits > 0)
                {
                    yield return AnimateBottomDigitsEatingTopDigits(thisFenceSplitDigits, addedFenceSplitDigits, addedFence, useDigitJumpAndEatAnimation, finalValue, thisFenceDigits, addFenceDigits);
                }

                if (thisFenceSplitDigits != null) thisFenceSplitDigits.RemoveFromScene();
                // Reached with value 0 when this fence was only a remainder and the added fence
                // had none, for example 3 + 20 with NumberBase 10; the fence shifts one unit right
                // before the sum is written.
                if (noomFence != null && noomFence.Value == 0)
                {
                    noomFence.transform.position += new Vector3(1, 0, 0);
                }
            }
            // Every path through this method ends here, so plain sums that skipped the animation
            // also get their value written.
            if (noomFence != null && noomFence.gameObject != null)
            {
                noomFence.SetValue(finalValue);
            }
        }

        /// <summary>
        /// Cancels a positive fence against a negative one. Terms are reordered so the positive and
        /// negative names match the signs whichever side this fence was on; in the initial
        /// alignment the subtracted fence is always the one that moves. Negative, zero and positive
        /// results each take their own path. Afterwards noomFence gets the result, and its
        /// displayer is set to LASER when the result is negative or back to the positive fence's
        /// earlier displayer when it is positive.
        /// </summary>
        private IEnumerator MergeSubtraction(int finalValue, NoomFence subtractedFence, Transform subtractedFenceTransform, int thisFenceDigits, int subtractedFenceDigits)
        {
            //swap positive and negative terms for easier math operations later on
            bool swappedTerms = noomFence.Value < 0;
            
            NoomFence positiveFence = swappedTerms ? subtractedFence : noomFence;
            NoomFence negativeFence = swappedTerms ? noomFence : subtractedFence;
            Transform negativeFenceTransform = swappedTerms ? noomFence.transform : subtractedFence.transform;
            int positiveFenceDigits = swappedTerms ? subtractedFenceDigits : thisFenceDigits;
            int negativeFenceDigits = swappedTerms ? thisFenceDigits : subtractedFenceDigits;
            // Captured before any value changes, so a positive result can restore it on noomFence
            // even when noomFence was the negative term.
            NoomFenceDisplayerType positiveFenceDisplayerType = positiveFence.gameObject.GetComponentInChildren<NoomFenceDisplayerManager>().CurrentDisplayer.DisplayerType;

            //if the result is negative, don't let numbers aligned to tens by default as it would overspill, and handle it later explicitly
            if (finalValue < 0)
            {
                yield return AnimateSubtractionWithNegativeResult(swappedTerms, finalValue, positiveFenceDigits, negativeFenceDigits, positiveFence, negativeFence, negativeFenceTransform);
            }
            else
            {
                //decide how to align the negative number to the positive number
                bool alignLeft = (Mathf.Abs(negativeFence.Value) < positiveFence.Value && negativeFenceDigits == 0);
                // Examples with NumberBase 10: 30 - 20 aligns left (20 < 30 and no negative
                // remainder); 27 - 5 aligns top (5 < 10 and 7 > 5); 43 - 15 does neither, since 15
                // is not below NumberBase and 3 < 5.
                bool alignTop = (Mathf.Abs(negativeFence.Value) < noomFence.NumberBase && (positiveFenceDigits == 0 || positiveFenceDigits > negativeFenceDigits));

                // In both branches the subtracted fence moves and noomFence is the target; only
                // the order in which the positive and negative roles are passed changes.
                if (swappedTerms)
                {
                    yield return AnimateAligningFencesForSubtraction(positiveFence, negativeFence, positiveFenceDigits, negativeFenceDigits, alignLeft, alignTop);
                }
                else
                {
                    yield return AnimateAligningFencesForSubtraction(negativeFence, positiveFence, positiveFenceDigits, negativeFenceDigits, alignLeft, alignTop);
                }


                //if the result is zero we can skip ahead with destroying the fences
                if (finalValue == 0)
                {
                    // Lasers are cued on the negative fence and the positive fence is set to 0,
                    // then both fences are removed; mergeComplete fires here first and again when
                    // Merge resumes.
                    yield return AnimatedDestruction(finalValue, positiveFence, negativeFence, null, null, null);

                    if (mergeComplete != null) mergeComplete(this);
                    if (negativeFence != null) negativeFence.RemoveFromScene();
                    if (positiveFence != null) positiveFence.RemoveFromScene();
                    yield break;
                }
                //if the result is positive split the resulting fences into parts that need removal and ones that just leave space, and then destroy those and align them appropriately
                yield return AnimateSubtractionWithPositiveResult(finalValue, positiveFenceDigits, negativeFenceDigits, positiveFence, negativeFence, negativeFenceTransform, alignLeft, alignTop);
            }

            // When this fence was the negative term, the result so far was built in the positive
            // fence, so noomFence is moved onto it before the final value is written.
            if (swappedTerms && negativeFence != null && positiveFence != null) negativeFence.transform.position = positiveFence.transform.position;
            if (noomFence != null && noomFence.Value != finalValue) noomFence.SetValue(finalValue);
            
            if (noomFence != null && finalValue != 0)
            {
                if (finalValue < 0)
                {
                    noomFence.gameObject.GetComponentInChildren<NoomFenceDisplayerManager>().SetDisplayer(NoomFenceDisplayerType.LASER);
                }
                else
                {
                    noomFence.gameObject.GetComponentInChildren<NoomFenceDisplayerManager>().SetDisplayer(positiveFenceDisplayerType);
                }
            }
        }

        /// <summary>
        /// Chooses how the negative fence's remainder lines up against the positive one. Equal
        /// remainders or top alignment need no split. Left alignment splits the matched groups off
        /// the positive fence. A positive remainder that is zero or larger than a nonzero negative
        /// remainder splits off the overspilling units and drops them in after the lasers. Any
        /// other case splits the negative fence's overspill and lifts it beside the previous group
        /// first.
        /// </summary>
        private IEnumerator AnimateSubtractionWithPositiveResult(int finalValue, int positiveFenceDigits, int negativeFenceDigits, NoomFence positiveFence, NoomFence negativeFence, Transform negativeFenceTransform, bool alignLeft, bool alignTop)
        {
            if (positiveFenceDigits == negativeFenceDigits || alignTop)
            {
                // Worked example with NumberBase 10: 27 - 5 is top aligned, so lasers play over
                // the 5 and the positive fence is set straight to 22.
                yield return AnimatedDestruction(finalValue, positiveFence, negativeFence, null, null, null);
            }
            else if (alignLeft)
            {
                // Example 35 - 20: the clone takes 35 - 15 = 20, the positive fence drops to 15
                // and shifts right by the clone's width, and AnimatedDestruction removes the clone
                // as the matched part.
                NoomFence partOverlappingLasers = null;
                SplitPartOverlappingLasers(finalValue, negativeFenceDigits, positiveFenceDigits, ref partOverlappingLasers, positiveFence);
                yield return AnimatedDestruction(finalValue, positiveFence, negativeFence, null, null, partOverlappingLasers);
            }
            else if (positiveFenceDigits == 0 || positiveFenceDigits > negativeFenceDigits && negativeFenceDigits != 0)
            {
                NoomFence positiveFenceOverspillingDigits = null;
                // Example 47 - 15 with NumberBase 10: the clone holds 7 - 5 = 2 and stays hidden
                // while the positive fence is set to 32 - 2 = 30; it is then shown, lowered to the
                // negative fence's base and joined as the fence becomes 32. For 40 - 15 the empty
                // remainder counts as 10, giving an overspill of 5.
                SplitDigitsOverspill(positiveFenceDigits, negativeFenceDigits, ref positiveFenceOverspillingDigits, positiveFence, negativeFence, negativeFenceTransform);
                positiveFenceOverspillingDigits.gameObject.SetActive(false);
                yield return AnimatedDestruction(finalValue - positiveFenceOverspillingDigits.Value, positiveFence, negativeFence, null, positiveFenceOverspillingDigits, null);
                yield return OverspillingDigitFallsAndJoins(finalValue, positiveFenceDigits, negativeFenceDigits, positiveFence, positiveFenceOverspillingDigits, negativeFenceTransform);
            }
            else
            {
                NoomFence negativeFenceOverspillingDigits = null;
                // Example 43 - 15 with NumberBase 10: the clone holds 3 - 5 = -2 and the negative
                // fence becomes -13; the clone is lifted to one unit left of the negative fence
                // and 10 - 2 = 8 up, then lasered with it while the positive fence becomes 28.
                SplitSubtractedDigitsOverspill(positiveFenceDigits, negativeFenceDigits, ref negativeFenceOverspillingDigits, negativeFence, negativeFenceTransform);
                yield return OverspillingDigitTopAlignWithPreviousTen(positiveFenceDigits, negativeFenceDigits, negativeFenceOverspillingDigits, negativeFenceTransform);
                yield return AnimatedDestruction(finalValue, positiveFence, negativeFence, negativeFenceOverspillingDigits, null, null);
            }
        }

        /// <summary>
        /// Handles results below zero. The moving fence is aligned to the other one, right-aligned
        /// only when the remainders match. The negative fence is then split so that the part
        /// matching the positive fence stands apart and the rest, the result, is shifted. For a
        /// deep result a further piece of NumberBase minus the positive remainder is split off the
        /// result and moved onto it after the lasers. Finally the positive fence takes the negative
        /// fence's value and position.
        /// </summary>
        private IEnumerator AnimateSubtractionWithNegativeResult(bool swappedTerms, int finalValue, int positiveFenceDigits, int negativeFenceDigits, NoomFence positiveFence, NoomFence negativeFence, Transform negativeFenceTransform)
        {
            if(swappedTerms) yield return MoveFenceAlignNegativeRemainder(positiveFenceDigits, negativeFenceDigits, positiveFence, negativeFence);
            else yield return MoveFenceAlignNegativeRemainder(positiveFenceDigits, negativeFenceDigits, negativeFence, positiveFence);

            yield return new WaitForSeconds(subtractionPauseAfterAligningLength);
            NoomFence lasersOverPositiveFence = null, resultAboveLaserDigits = null;
            // Example 23 - 45 with NumberBase 10: the clone takes -45 - (-22) = -23 and the
            // negative fence keeps -22, which moves right by the clone's width minus one and up by
            // 3.
            SplitPartOverlappingLasers(finalValue, positiveFenceDigits, negativeFenceDigits, ref lasersOverPositiveFence, negativeFence);

            // For 23 - 45 this is 3 + 22 = 25, above NumberBase 10, so the result is split again.
            var deepNegativeResultCheck = positiveFenceDigits + -finalValue;
            if (positiveFenceDigits != negativeFenceDigits && deepNegativeResultCheck > noomFence.NumberBase && positiveFenceDigits != 0)
            {
                // Continuing the example: a clone of -(10 - 3) = -7 is taken off the result, which
                // becomes -15 and moves one unit right and 3 down.
                SplitNegativeResult(positiveFenceDigits, ref negativeFence, ref resultAboveLaserDigits);
            }

            // The split-off matching part is passed in the negative slot, so lasers are cued on it
            // while the positive fence is set to the negative final value.
            yield return AnimatedDestruction(finalValue, positiveFence, lasersOverPositiveFence, null, null, null);
            if (resultAboveLaserDigits != null)
            {
                if (negativeFence != null)
                {
                    // The -7 piece goes to the result's width minus one, at the height of the
                    // result's remainder, 15 mod 10 = 5, before it is removed.
                    var resultNegativeTens = Mathf.Abs(negativeFence.Value) % noomFence.NumberBase;
                    Vector3 resultAboveStart = resultAboveLaserDigits.transform.position;
                    Vector3 resultAboveEnd = negativeFence.transform.position + new Vector3(negativeFence.GetSize().x - 1.0f, resultNegativeTens, 0.0f);
                    yield return Move(resultAboveLaserDigits.transform, resultAboveStart, resultAboveEnd, true);
                    yield return new WaitForSeconds(subtractionPauseAfterOverspillMovedLength);
                }
                resultAboveLaserDigits.RemoveFromScene();
            }

            if (positiveFence != null)
            {
                // The positive fence takes the result's current value and position;
                // MergeSubtraction later writes the final value to noomFence.
                positiveFence.SetValue(negativeFence.Value);
                positiveFence.transform.position = negativeFenceTransform.position;
            }

            if (lasersOverPositiveFence != null)
            {
                lasersOverPositiveFence.RemoveFromScene();
            }
        }

        /// <summary>
        /// Shared ending for subtraction. It cues lasers on the negative fence and an optional
        /// negative split piece, then writes the positive fence's value, reveals a hidden positive
        /// split piece and removes the part matching the lasers. After a further second it removes
        /// the negative split piece. Every fence argument may be null.
        /// </summary>
        private IEnumerator AnimatedDestruction(int noomFenceValueAfterDestruction, NoomFence positiveFence, NoomFence negativeFence, NoomFence negativeFenceSplitDigits, NoomFence positiveFenceSplitDigits, NoomFence tensMatchingLasers)
        {
            yield return AnimateLasersDestroyingNooms(negativeFence, negativeFenceSplitDigits);

            if (positiveFence != null) positiveFence.SetValue(noomFenceValueAfterDestruction);
            if (positiveFenceSplitDigits != null) positiveFenceSplitDigits.gameObject.SetActive(true);

            if (tensMatchingLasers != null) tensMatchingLasers.RemoveFromScene();

            yield return new WaitForSeconds(1f);
            if (negativeFenceSplitDigits) negativeFenceSplitDigits.RemoveFromScene();
        }

        /// <summary>
        /// Only notifies the mergeable components of the given fences and waits; any visible laser
        /// effect comes from the BeforeManualMerge subscribers.
        /// </summary>
        private IEnumerator AnimateLasersDestroyingNooms(NoomFence negativeFence, NoomFence negativeFenceSplitDigits)
        {
            if (negativeFence != null) negativeFence.gameObject.GetComponentRecu<NoomFenceMergeable>().BeforeManualMerge();
            if (negativeFenceSplitDigits != null) negativeFenceSplitDigits.gameObject.GetComponentRecu<NoomFenceMergeable>().BeforeManualMerge();
            yield return new WaitForSeconds(subtractionLasersDestroyingNoomsLength);
        }

        /// <summary>
        /// Moves the added fence beside this one. When both values are under NumberBase, it lands
        /// on top of this fence's remainder (7 + 6 with NumberBase 10 goes 7 units up). Otherwise
        /// it goes to this fence's right edge. If this fence has a remainder whose sum with the
        /// moving value stays within 2 * (NumberBase - 1), it steps back one unit and rises by that
        /// remainder, for example 23 + 5: 3 + 5 = 8 &lt;= 18.
        /// </summary>
        private IEnumerator AnimateAligningFencesForAddition(NoomFence fenceToMove, NoomFence fenceToAlignTo, int fenceToAlignToDigits)
        {
            Vector3 moveStartLocation = fenceToMove.transform.position;
            Vector3 moveEndLocation = fenceToAlignTo.transform.position;


            //add one to existing digits with new fence going above tens
            if (fenceToMove.Value < noomFence.NumberBase && fenceToAlignTo.Value < noomFence.NumberBase)
            {
                moveEndLocation += Vector3.up * fenceToAlignToDigits;
            }
            //align to the whole fence - both non-digits, and non-tens cas
            else
            {
                moveEndLocation += Vector3.right * fenceToAlignTo.GetSize().x;
                //if the resulting fence has tens, use a special padding and move thr gold tiles to the hundreds
                if (fenceToAlignToDigits > 0 && fenceToAlignToDigits + fenceToMove.Value <= (noomFence.NumberBase - 1) * 2)
                {
                    moveEndLocation.x -= 1.0f;
                    moveEndLocation += Vector3.up * fenceToAlignToDigits;
                }
            }


            yield return Move(fenceToMove.transform, moveStartLocation, moveEndLocation, true);
            
            yield return new WaitForSeconds(subtractionPauseAfterAligningLength);
        }

        /// <summary>
        /// Right-aligns the moving fence by default by adding the width difference; alignLeft keeps
        /// the two origins together. For alignTop a zero positive remainder counts as a full
        /// NumberBase. The moving fence then goes up when it is the negative one and down when it
        /// is the positive one, by the remainder difference: for 27 - 5 the 5 goes 2 units up.
        /// </summary>
        private IEnumerator AnimateAligningFencesForSubtraction(NoomFence fenceToMove, NoomFence fenceToAlignTo, int positiveFenceDigits, int negativeFenceDigits, bool alignLeft, bool alignTop)
        {
            Vector3 moveStartLocation = fenceToMove.transform.position;
            Vector3 moveEndLocation = fenceToAlignTo.transform.position;
            
            if (!alignLeft)
            {
                moveEndLocation += Vector3.right * (fenceToAlignTo.GetSize().x - fenceToMove.GetSize().x);
            }
            if (alignTop)
            {
                if (positiveFenceDigits == 0) { positiveFenceDigits = noomFence.NumberBase; }
                if (fenceToMove.Value < 0) { moveEndLocation += Vector3.up * (positiveFenceDigits - negativeFenceDigits); }
                else { moveEndLocation += Vector3.down * (positiveFenceDigits - negativeFenceDigits); }
            }

            yield return Move(fenceToMove.transform, moveStartLocation, moveEndLocation, true);
            yield return new WaitForSeconds(subtractionPauseAfterAligningLength);
        }

        //used when no special alignment needed
        private IEnumerator MoveFenceAligningLeft(NoomFence fenceToMove, NoomFence fenceToAlignTo)
        {
            Vector3 moveStartLocation = fenceToMove.transform.position;
            Vector3 moveEndLocation = fenceToAlignTo.transform.position;
            yield return Move(fenceToMove.transform, moveStartLocation, moveEndLocation, true);
            yield return new WaitForSeconds(subtractionPauseAfterAligningLength);
        }

        //in cases where the resutlt is below zero align the negative remainder to the positive one so that the laser line up accordingly
        private IEnumerator MoveFenceAlignNegativeRemainder(int positiveFenceDigits, int negativeFenceDigits, NoomFence fenceToMove, NoomFence fenceToAlignTo)
        {
            Vector3 moveStartLocation = fenceToMove.transform.position;
            Vector3 moveEndLocation = fenceToAlignTo.transform.position;
            if (positiveFenceDigits == negativeFenceDigits)
            {
                moveEndLocation.x += (fenceToAlignTo.GetSize().x - fenceToMove.GetSize().x);
            }
            yield return Move(fenceToMove.transform, moveStartLocation, moveEndLocation, true);
        }

        /// <summary>
        /// Clones remainderFence and moves everything beyond finalValue into the clone, so the
        /// clone holds the part the lasers cancel and remainderFence keeps the result. With equal
        /// remainder counts the clone is pushed aside by the remainder's width. Otherwise the
        /// remainder itself moves right by the clone's width and up by digitsNotOverlappingLasers,
        /// one unit less to the right when that count is positive.
        /// </summary>
        private void SplitPartOverlappingLasers(int finalValue, int digitsNotOverlappingLasers, int digitsOverlappingLasers, ref NoomFence partOverlappingLasers, NoomFence remainderFence)
        {
            partOverlappingLasers = factory.InstantiatePrefabForComponent<NoomFence>(remainderFence);
            partOverlappingLasers.SetValue(remainderFence.Value - finalValue);
            partOverlappingLasers.name = "PartOverlappingLasers_" + partOverlappingLasers.Value;
            remainderFence.SetValue(finalValue);

            //if the part of the fence overlapping with the lasers have the same number of digits - just move them aside
            if (digitsNotOverlappingLasers == digitsOverlappingLasers)
            {
                partOverlappingLasers.transform.position = partOverlappingLasers.transform.position + new Vector3(remainderFence.GetSize().x, 0, 0);
            }
            else
            {
                var remainderFenceEndpoint = remainderFence.transform.position + new Vector3(partOverlappingLasers.GetSize().x, digitsNotOverlappingLasers, 0);
                if (digitsNotOverlappingLasers > 0)
                {
                    remainderFenceEndpoint.x -= 1;
                }
                remainderFence.transform.position = remainderFenceEndpoint;
            }
        }

        /// <summary>
        /// Moves NumberBase minus the positive remainder, negated, off a negative result into a
        /// clone, then shifts the result one unit right and down by the positive remainder.
        /// </summary>
        private void SplitNegativeResult(int positiveFenceDigits, ref NoomFence negativeFence, ref NoomFence resultAboveLaserDigits)
        {
            resultAboveLaserDigits = factory.InstantiatePrefabForComponent<NoomFence>(negativeFence);

            resultAboveLaserDigits.SetValue(-(noomFence.NumberBase - positiveFenceDigits));
            resultAboveLaserDigits.name = "ResultAboveLaserDigits_" + resultAboveLaserDigits.Value;
            negativeFence.SetValue(negativeFence.Value - resultAboveLaserDigits.Value);
            negativeFence.transform.position = negativeFence.transform.position + new Vector3(1, -positiveFenceDigits, 0);
        }

        /// <summary>
        /// Moves the difference of the remainders out of the negative fence into a clone; a zero
        /// negative remainder counts as a full NumberBase. With a smaller positive remainder the
        /// difference is negative, so the clone is negative and the fence loses that much
        /// magnitude. The clone starts at the negative fence's width minus one, at height
        /// positiveFenceDigits.
        /// </summary>
        private void SplitSubtractedDigitsOverspill(int positiveFenceDigits, int negativeFenceDigits, ref NoomFence negativeFenceOverspillingDigits, NoomFence negativeFence, Transform negativeFenceTransform)
        {
            negativeFenceOverspillingDigits = factory.InstantiatePrefabForComponent<NoomFence>(negativeFence);
            if (negativeFenceDigits == 0) { negativeFenceDigits = noomFence.NumberBase; }

            int overspillDigits = positiveFenceDigits - negativeFenceDigits;
            negativeFence.SetValue(negativeFence.Value - overspillDigits);
            negativeFenceOverspillingDigits.SetValue(overspillDigits);
            negativeFenceOverspillingDigits.transform.position = negativeFenceTransform.position + new Vector3(negativeFence.GetSize().x - 1.0f, positiveFenceDigits, 0);
        }

        /// <summary>
        /// Builds a clone holding the positive remainder's excess over the negative one, a zero
        /// positive remainder counting as a full NumberBase, placed above the negative remainder at
        /// the negative fence's width minus one. The positive fence is not reduced here;
        /// AnimatedDestruction sets it to the value without the overspill.
        /// </summary>
        private void SplitDigitsOverspill(int positiveFenceDigits, int negativeFenceDigits, ref NoomFence positiveFenceOverspillingDigits, NoomFence positiveFence, NoomFence negativeFence, Transform negativeFenceTransform)
        {
            positiveFenceOverspillingDigits = factory.InstantiatePrefabForComponent<NoomFence>(positiveFence);
            if (positiveFenceDigits == 0) { positiveFenceDigits = noomFence.NumberBase; }

            int overspillDigits = positiveFenceDigits - negativeFenceDigits;
            positiveFenceOverspillingDigits.SetValue(overspillDigits);
            positiveFenceOverspillingDigits.gameObject.name = "PositiveFenceOverspillingDigits_" + positiveFenceOverspillingDigits.Value;
            positiveFenceOverspillingDigits.transform.position = negativeFenceTransform.position + new Vector3(negativeFence.GetSize().x - 1.0f, negativeFenceDigits, 0);
        }

        /// <summary>
        /// Lifts the negative overspill to one unit left of the negative fence, with its top at
        /// NumberBase height: a clone of -2 with NumberBase 10 rises to 8.
        /// </summary>
        private IEnumerator OverspillingDigitTopAlignWithPreviousTen(int positiveFenceDigits, int negativeFenceDigits, NoomFence negativeFenceOverspillingDigits, Transform negativeFenceTransform)
        {
            Vector3 overspillDigitStart = negativeFenceOverspillingDigits.transform.position;
            Vector3 overspillDigitEnd = negativeFenceTransform.position;

            overspillDigitEnd.x--;
            overspillDigitEnd.y += noomFence.NumberBase - Mathf.Abs(negativeFenceOverspillingDigits.Value);
            yield return Move(negativeFenceOverspillingDigits.transform, overspillDigitStart, overspillDigitEnd, true);
            
            yield return new WaitForSeconds(subtractionPauseAfterOverspillMovedLength);
        }

        /// <summary>
        /// Receives the positive overspill from SplitDigitsOverspill. It lowers that clone to the
        /// negative fence's base row and, for a positive clone, slides it onto the negative fence's
        /// origin; the positive fence then takes the full result and the clone is removed.
        /// </summary>
        private IEnumerator OverspillingDigitFallsAndJoins(int finalValue, int positiveFenceDigits, int negativeFenceDigits, NoomFence positiveFence, NoomFence negativeFenceOverspillingDigits, Transform negativeFenceTransform)
        {
            Vector3 overspillDigitStart = negativeFenceOverspillingDigits.transform.position;
            Vector3 overspillDigitEnd = overspillDigitStart;
            overspillDigitEnd.y = negativeFenceTransform.position.y;
            yield return Move(negativeFenceOverspillingDigits.transform, negativeFenceOverspillingDigits.transform.position, overspillDigitEnd, true);

            if (negativeFenceOverspillingDigits.Value > 0)
            {
                overspillDigitStart = negativeFenceTransform.position;
                yield return Move(negativeFenceOverspillingDigits.transform, negativeFenceOverspillingDigits.transform.position, overspillDigitStart, true);
            }

            positiveFence.SetValue(finalValue);
            negativeFenceOverspillingDigits.RemoveFromScene();
        }

        /// <summary>
        /// Tween length scales with planar distance at 11 units per second, clamped to 0.4 to 0.8
        /// seconds: 2 units gives 0.4, 6.6 gives 0.6, and 11 or more gives 0.8. Vector2.Distance
        /// ignores z, and the transform parameter hides the component's own transform.
        /// </summary>
        public IEnumerator Move(Transform transform, Vector3 from, Vector3 to, bool global = false)
        {
            float moveDuration = Vector2.Distance(from, to) / 11.0f;
            moveDuration = Mathf.Clamp(moveDuration, 0.4f, 0.8f); 

            yield return AnimationUtils.Move(transform, from, to, moveDuration, Ease.SineInOut, global);
        }
        
        /// <summary>
        /// Removes the fence this component drives; does nothing when none is assigned.
        /// </summary>
        public void RemoveFromScene()
        {
            if (noomFence != null) { noomFence.RemoveFromScene(); }
        }
    }
}
