/*
 * Whenever a piece enters the spot, schedules a flip of its orientation between horizontal and
 * vertical and applies it at the end of the frame; a piece with any other orientation is set to
 * the orientation it already has.
 */
using System.Collections;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors
{
    public class SushiRotator : MonoBehaviour
    {
        [SerializeField]
        protected SushiSpot m_NSpot;

        [SerializeField] private GameObject arrow;

        private void Start()
        {
            m_NSpot.m_OnEnter += Enter;

        }

        protected virtual void Enter(SushiMergeableBase _merger)
        {
            // Cancels a flip still pending from an earlier entry so only the most recent piece is
            // rotated.
            StopAllCoroutines();

            SushiMergeableOrientation orientation = _merger.Orientation;
            if (orientation == SushiMergeableOrientation.HORIZONTAL)
                orientation = SushiMergeableOrientation.VERTICAL;
            else if(orientation == SushiMergeableOrientation.VERTICAL)
                orientation = SushiMergeableOrientation.HORIZONTAL;

            StartCoroutine(Rotate(_merger, orientation));
        }

        private IEnumerator Rotate(SushiMergeableBase _merger, SushiMergeableOrientation _orientation)
        {
            yield return new WaitForEndOfFrame();
            _merger.SetOrientation(_orientation);
        }
    }
}
