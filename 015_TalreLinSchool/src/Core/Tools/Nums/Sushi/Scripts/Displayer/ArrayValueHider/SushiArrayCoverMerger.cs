/*
 * Writes a split expression onto the covers when two sushi arrays merge. BeforeMerge checks both
 * sushis' cover states and sizes, and unless those rules stop it, subscribes a one-shot post-merge
 * handler. Multiplication and division use separate cover controllers and separate rules.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiArrayCoverMerger : MonoBehaviour
    {
        [SerializeField]
        private SushiMergeable mergeable;

        [SerializeField]
        private SushiArrayCoverController multiplicationCoverController;

        [SerializeField]
        private SushiArrayCoverController divisionCoverController;

        private void Awake()
        {
            mergeable.BeforeSushiMerged += BeforeMerge;
        }

        private void BeforeMerge(Sushi sushi, Sushi sushiMerged, MergerOrientation mergeOrientation)
        {
            // The first sushi's own merger holds the covers that the post-merge handlers write to;
            // if it has none, no handler is subscribed.
            SushiArrayCoverMerger sushiArrayCoverMerger = sushi.GetComponent<SushiArrayCoverMerger>();

            if (sushiArrayCoverMerger)
            {
                if (sushi.DivisionMode)
                    MergeDivision(sushiArrayCoverMerger, sushi, sushiMerged, mergeOrientation);
                else
                    MergeMultiplication(sushiArrayCoverMerger, sushi, sushiMerged, mergeOrientation);
            }
        }

        private void MergeMultiplication(SushiArrayCoverMerger coverMerger, Sushi sushi, Sushi sushiMerged, MergerOrientation mergeOrientation)
        {
            // A shown cover blocks the expression only when neither side of its sushi is 1: a
            // covered 3×4 blocks it, a covered 1×4 does not. The first check pairs the other
            // merger's cover with sushi, the second pairs this cover with sushiMerged.
            if (coverMerger.multiplicationCoverController.Cover && sushi.Multiplicand != 1 && sushi.Multiplier != 1)
                return;

            if (multiplicationCoverController.Cover && sushiMerged.Multiplicand != 1 && sushiMerged.Multiplier != 1)
                return;

            mergeable.AfterSushiMerged += PostMergeMultiplication;
        }

        private void MergeDivision(SushiArrayCoverMerger coverMerger, Sushi sushi, Sushi sushiMerged, MergerOrientation mergeOrientation)
        {
            bool cover = divisionCoverController.Cover;
            bool coverMerge = coverMerger.divisionCoverController.Cover;

            // Vertical merge
            if (mergeOrientation == MergerOrientation.VERTICAL)
            {
                if (coverMerge && cover)
                    return;
            }

            // Horizontal merge
            else if (mergeOrientation == MergerOrientation.LATERAL)
            {
                // Laterally, each shown cover blocks the merge unless the sushi it is paired with
                // has multiplicand 1; any other orientation never subscribes.
                if (coverMerge && sushi.Multiplicand != 1)
                    return;

                if (cover && sushiMerged.Multiplicand != 1)
                    return;
            }
            else
                return;

            mergeable.AfterSushiMerged += PostMergeDivision;
        }

        private void PostMergeDivision(Sushi sushi, Sushi sushiMerged, MergerOrientation mergeOrientation)
        {
            // Unsubscribing first keeps the handler one-shot, so it runs on a later merge only if
            // BeforeMerge subscribes it again.
            mergeable.AfterSushiMerged -= PostMergeDivision;

            SushiArrayCoverMerger sushiArrayCoverMerger = sushi.GetComponent<SushiArrayCoverMerger>();

            if (sushiArrayCoverMerger)
            {
                // Vertically the cover is removed, which inside SetCover also resets its text to
                // "?"; laterally the cover is shown with the split text.
                if (mergeOrientation == MergerOrientation.VERTICAL)
                    sushiArrayCoverMerger.divisionCoverController.SetCover(false);
                else if (mergeOrientation == MergerOrientation.LATERAL)
                {
                    sushiArrayCoverMerger.divisionCoverController.SetCover(true);
                    // If sushi has multiplicand 7 and sushiMerged has 3, the cover reads "4 + 3".
                    sushiArrayCoverMerger.divisionCoverController.SetCoverExpression(
                        string.Format("{0} + {1}", sushi.Multiplicand - sushiMerged.Multiplicand, sushiMerged.Multiplicand));
                }
            }

        }

        private void PostMergeMultiplication(Sushi sushi, Sushi sushiMerged, MergerOrientation mergeOrientation)
        {
            mergeable.AfterSushiMerged -= PostMergeMultiplication;

            SushiArrayCoverMerger sushiArrayCoverMerger = sushi.GetComponent<SushiArrayCoverMerger>();

            if (sushiArrayCoverMerger)
            {
                // Areas of both sushis: with sushi at 5×4 = 20 and sushiMerged at 5×1 = 5, the
                // text becomes "15 + 5". Only the text changes, not the visibility.
                int valueA = sushiMerged.Multiplicand * sushiMerged.Multiplier;
                int valueB = sushi.Multiplicand * sushi.Multiplier;

                sushiArrayCoverMerger.multiplicationCoverController.SetCoverExpression(
                    string.Format("{0} + {1}", valueB - valueA, valueA));
            }
        }

        private void OnDestroy()
        {
            // Also drops any post-merge handler that is still subscribed.
            if (mergeable)
            {
                mergeable.BeforeSushiMerged -= BeforeMerge;
                mergeable.AfterSushiMerged -= PostMergeMultiplication;
                mergeable.AfterSushiMerged -= PostMergeDivision;
            }
        }
    }
}
