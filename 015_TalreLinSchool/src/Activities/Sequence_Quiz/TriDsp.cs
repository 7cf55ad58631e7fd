/*
 * A number token for sort mode: a sprite with the value shown as text. SetAlpha fades the sprite
 * and the text together, and ChangeSizeForBigDigit widens the sprite so long numbers fit.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.Sequence_Quiz
{
    public class TriDsp : ValuableBase
    {
        [SerializeField]
        TextMesh m_Text = null;
        [SerializeField]
        SpriteRenderer m_SpriteRnd = null;

        public override void SetValue(float _value, float _valueMax = 1000.0f)
        {
            base.SetValue(_value, _valueMax);
            m_Text.text = _value.ToString();
        }

        public void SetAlpha(float _a)
        {
            Color col = m_SpriteRnd.color;
            col.a = _a;
            m_SpriteRnd.color = col;

            col = m_Text.color;
            col.a = _a;
            m_Text.color = col;
        }

        /// <summary>
        /// Grows the backing sprite by 0.2 per digit beyond three, e.g. 4 digits gives 0.95, up to
        /// 3 digits gives 0.75.
        /// </summary>
        public void ChangeSizeForBigDigit(int NbDigit)
        {
            float s = 0.75f;
            if (NbDigit >= 3)
            {
                // The formula meets 0.75 at three digits, so sizes rise without a jump; five
                // digits give 1.15.
                s = 0.55f + (0.2f * (NbDigit - 2));
            }
            m_SpriteRnd.transform.localScale = new Vector3(s, s, 1);
        }
    }
}
