/*
 * Gives laser (negative) numbers a small random push each time the slicer reports a slice.
 * Positive numbers and pieces without IntegerNums are left still.
 */
using DG.Tweening;
using UnityEngine;
using TalreLin.School.Core.Tools.Nums.Scripts;

namespace TalreLin.School.Core.Tools.Nums.IntegerNums.Scripts
{
    public class LaserSliceFeedback : MonoBehaviour
    {
        [SerializeField]
        private NumsSlicer numsSlicer;

        [SerializeField]
        private float sliceStrength = 0.3f;
        [SerializeField]
        private float sliceRepulsionDuration = 0.2f;

        private void Awake()
        {
            numsSlicer.m_EvtSlice.AddListener(SliceRepulsion);
        }

        private void SliceRepulsion(Tools.Nums.Scripts.Nums nums)
        {
            IntegerNums integerNums = nums.GetComponent<IntegerNums>();
            if (integerNums != null && !integerNums.IsPositive)
            {
                // insideUnitCircle is 2D, so the push moves only in x and y, by up to
                // sliceStrength units over sliceRepulsionDuration.
                nums.transform.DOMove(nums.transform.position + (Vector3)Random.insideUnitCircle * sliceStrength, sliceRepulsionDuration);
            }
        }
    }
}
