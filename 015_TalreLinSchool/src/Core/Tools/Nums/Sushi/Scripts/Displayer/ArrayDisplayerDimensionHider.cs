/*
 * Hides every ArrayDimensionInfoBase in the list when a rotation starts and shows them all again
 * when it completes, through the two SushiArrayContextualRotator.IRotationActionNotifier
 * callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class ArrayDisplayerDimensionHider : MonoBehaviour, SushiArrayContextualRotator.IRotationActionNotifier
    {
        [SerializeField]
        private List<ArrayDimensionInfoBase> arrayDimensionInfoBases;

        public void StartRotation()
        {
            foreach (var infoBase in arrayDimensionInfoBases)
            {
                infoBase.SetVisible(false);
            }
        }

        public void RotationComplete()
        {
            foreach (var infoBase in arrayDimensionInfoBases)
            {
                infoBase.SetVisible(true);
            }
        }
    }
}
