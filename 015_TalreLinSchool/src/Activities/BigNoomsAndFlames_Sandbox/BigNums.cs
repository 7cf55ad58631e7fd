/*
 * Draws a number as a single block of adjustable size, with its written value and a white rounded
 * backing. SetSize and SetValue both rebuild through Compute_LL, which clears the model, adds one
 * block when the value is positive and lays it out with ComputePos. It then places the text on the
 * block and sizes the backing to the block length along the layout axis. Change callbacks fire
 * only when SetValue receives a different value.
 */
using UnityEngine;
using UnityEngine.Events;

using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.BigNoomsAndFlames_Sandbox
{
    public class BigNums : ModelNums
    {
        /// <summary>
        /// Block length, used for layout and for the backing size.
        /// </summary>
        int m_NumSize = 6;
        [SerializeField]
        protected TextMesh m_TextWrittenValue = null;
        [SerializeField]
        protected SpriteRenderer m_RoundCornerWhite = null;

        public void SetSize(int _size)
        {
            m_NumSize = _size;
            Compute_LL();
        }

        public override void SetValue(float _value, float _valueMax = 1000f)
        {
            // Compared before storing, so callbacks fire only on a real change; setting the same
            // value still rebuilds and renames.
            bool bChanged = _value != m_Value;
            m_Value = _value;
            Compute_LL();
            gameObject.name = "Num_" + m_Value;

            if (bChanged)
            {
                // The callback receives the block size, not the value.
                if (m_OnValueChange != null) m_OnValueChange(m_NumSize);
                if (m_OnValueChangeVlb != null) m_OnValueChangeVlb(this);
            }
        }

        /// <summary>
        /// A value of zero or less adds no block, so the written text then stays at the origin.
        /// </summary>
        protected override void Compute_LL()
        {
            Clear();

            float fRest = m_Value;
            if (fRest > 0f)
            {
                // The cast truncates, so 7.9 is stored as 7.
                m_LSubValue.Add((int)fRest);
                m_LGO.Add(CreateNums_LL(m_NumSize, true));
            }

            float fLength = ComputePos();

            ComputeCol(fLength);
            ComputePlus();
            m_LChild.Add(gameObject);

            m_TextWrittenValue.text = "" + m_Value;
            Vector3 newpos = Vector3.zero;
            if (m_LGO.Count > 0)
                newpos = m_LGO[0].transform.localPosition;
            newpos.z = m_TextWrittenValue.transform.localPosition.z;
            m_TextWrittenValue.transform.localPosition = newpos;

            // With size 6 horizontal the backing is 6 by 1; vertical gives 1 by 6.
            Vector2 sizeWhite = new Vector2(1, 1);
            if (IsVertical)
                sizeWhite.y = m_NumSize;
            else
                sizeWhite.x = m_NumSize;

            m_RoundCornerWhite.size = sizeWhite;
        }

        /// <summary>
        /// Places each block at its midpoint by adding half the size before positioning and half
        /// after; one horizontal block of size 6 sits at x=3, and the method returns 6.
        /// </summary>
        protected override float ComputePos()
        {
            float sum = 0;
            for (int i = 0; i < m_LGO.Count; ++i)
            {
                if (m_IsVertival)
                {
                    sum += m_NumSize * 0.5f;

                    m_LGO[i].transform.localPosition = new Vector3(0, sum, 0);

                    sum += m_LGO[i].transform.localScale.y * 0.5f;
                }
                else
                {
                    sum += m_NumSize * 0.5f;

                    m_LGO[i].transform.localPosition = new Vector3(sum, 0, 0);

                    sum += m_NumSize * 0.5f;
                }
            }

            return sum;
        }

        /// <summary>
        /// Empty override, so the base per-value renderer update does nothing for this model.
        /// </summary>
        protected override void UpdateRenderer(GameObject Rslt, int _value)
        {
        }
    }
}
