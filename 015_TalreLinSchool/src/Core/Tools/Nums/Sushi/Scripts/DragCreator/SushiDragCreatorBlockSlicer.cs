/*
 * Deactivates the SushiSlicer's GameObject while a SushiDragCreator drag is in progress and
 * reactivates it when the drag ends, so the slicer's Update does not run during the drag. The
 * handlers are attached in Awake and detached in OnDestroy, and they do nothing when no slicer is
 * assigned.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator
{
    public class SushiDragCreatorBlockSlicer : MonoBehaviour
    {

        [SerializeField]
        private SushiDragCreator sushiDragCreator;
        [SerializeField]
        private SushiSlicer numsBlockSlicer;

        private void Awake()
        {
            sushiDragCreator.OnDragStart += this.LockSlicer;
            sushiDragCreator.OnDragEnd += this.UnLockSlicer;
        }

        private void LockSlicer(SushiDragCreator _sushiDragCreator)
        {
            if (null != numsBlockSlicer)
                this.numsBlockSlicer.gameObject.SetActive(false);
        }

        private void UnLockSlicer(SushiDragCreator _sushiDragCreator)
        {
            if (null != numsBlockSlicer)
                this.numsBlockSlicer.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            if (null != sushiDragCreator)
            {
                sushiDragCreator.OnDragStart -= this.LockSlicer;
                sushiDragCreator.OnDragEnd -= this.UnLockSlicer;
            }
        }
    }
}
