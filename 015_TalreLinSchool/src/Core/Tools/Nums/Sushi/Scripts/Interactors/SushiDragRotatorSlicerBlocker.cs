/*
 * Deactivates the slicer's GameObject while a rotation drag is under way and reactivates it when
 * the drag ends, by listening to the rotator's start and end events from Awake until destruction.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors
{
    public class SushiDragRotatorSlicerBlocker : MonoBehaviour
    {
        [SerializeField] private SushiSlicer numsBlockSlicer;
        [SerializeField] private SushiDragRotator sushiDragRotator;

        private void Awake()
        {
            sushiDragRotator.onDragStart += LockSlicer;
            sushiDragRotator.onDragEnd += UnlockSlicer;
        }

        private void LockSlicer(SushiDragRotator _sushiDragRotator)
        {
            numsBlockSlicer.gameObject.SetActive(false);
        }

        private void UnlockSlicer(SushiDragRotator _sushiDragRotator)
        {
            numsBlockSlicer.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            // The rotator may already be destroyed at teardown, so handlers are removed only while
            // it still exists.
            if (sushiDragRotator != null)
            {
                sushiDragRotator.onDragStart -= LockSlicer;
                sushiDragRotator.onDragEnd -= UnlockSlicer;
            }
        }
    }
}
