/*
 * A number box with two optional levers and a scaling door. When both levers are assigned, their
 * visibility follows the value: the close lever from 10, the concatenate lever from 20. Plugging
 * into a pipe stops that tracking and hides both levers.
 */
using UnityEngine;
using DG.Tweening;

using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.NumBox
{
    public class NumBox : NumBoxBase
    {
        [SerializeField]
        private TalreLin.School.Core.Tools.Levier.Levier levierClose;
        [SerializeField]
        private TalreLin.School.Core.Tools.Levier.Levier levierConcatenate;
        [SerializeField]
        private Transform doorTransform;

        protected override void Init()
        {
            base.Init();

            if (levierClose != null
                && levierConcatenate != null)
            {
                // m_ForcedValue defaults to -1, so unless it was set both levers start hidden.
                ComputeLevers(m_ForcedValue);
                m_OnValueChange += ComputeLevers;
            }
        }

        private void ComputeLevers(int value)
        {
            if (levierClose != null)
            {
                levierClose.gameObject.SetActive(value >= 10);
            }
            if(levierConcatenate != null)
            {
                levierConcatenate.gameObject.SetActive(value >= 20);
            }
        }

        public override void SetCloseDoor(bool _value)
        {
            base.SetCloseDoor(_value);
            // The door grows to full size when closing and shrinks to nothing when opening, over
            // 0.3 seconds.
            doorTransform.DOScale(_value ? Vector3.one : Vector3.zero, 0.3f);
        }

        public override void PlugInPipe()
        {
            base.PlugInPipe();

            // Remove levers events. 
            m_OnValueChange -= ComputeLevers;
            levierClose?.gameObject.SetActive(false);
            levierConcatenate?.gameObject.SetActive(false);
        }
    }
}
