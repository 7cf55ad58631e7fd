/*
 * A number piece that is either positive or a negative "laser" number. It keeps a sign flag beside
 * the base value, shows the base renderer for positives and laser rods for negatives, and renames
 * its GameObject by sign and value each time the value is set. Freeze turns dragging and slicing
 * on or off together.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities;

namespace TalreLin.School.Core.Tools.Nums.IntegerNums.Scripts
{
    public class IntegerNums : Tools.Nums.Scripts.Nums
    {
        [SerializeField]
        private bool isPositive = true;

        [SerializeField]
        private DragableNums dragable;
        [SerializeField]
        public LaserDisplayer laserDisplayer;
        
        public bool IsPositive
        {
            get
            {
                return isPositive;
            }
        }

        public void Freeze(bool interactable)
        {
            dragable.enabled = interactable;
            m_Slicable = interactable;
        }

        public void SetValue(int _value, bool isPositive, int _valueMax = 1000)
        {
            this.isPositive = isPositive;
            this.SetValue(_value, _valueMax);
        }

        /// <summary>
        /// m_XRay follows the sign and is set before base.SetValue runs. The name is built from
        /// m_Value after the base has updated it, for example LaserNum_4.
        /// </summary>
        public override void SetValue(float _value, float _valueMax = 1000)
        {
            m_XRay = isPositive;
            base.SetValue(_value, _valueMax);

            if (isPositive)
            {
                gameObject.name = "PositiveNum_" + m_Value.ToString();
            }
            else
            {
                gameObject.name = "LaserNum_" + m_Value.ToString();
            }

        }

        /// <summary>
        /// Both branches call the base renderer first. For negatives, the root is then hidden, the
        /// drag sound is muted and _value rods are drawn.
        /// </summary>
        protected override void UpdateRenderer(GameObject Rslt, int _value)
        {
            if (isPositive)
            {
                base.UpdateRenderer(Rslt, _value);
                m_Root.SetActive(true);
                dragable.SwitchPlaySound(true);
            }
            else
            {
                base.UpdateRenderer(Rslt, _value);
                m_Root.SetActive(false);
                dragable.SwitchPlaySound(false);
                laserDisplayer.RefreshView(_value);
            }
        }
        
        /// <summary>
        /// RefreshView only ever appends rods, so they are cleared here before the base recomputes
        /// the display.
        /// </summary>
        protected override void Compute_LL()
        {
            laserDisplayer.Clear();
            base.Compute_LL();
        }


    }
}
