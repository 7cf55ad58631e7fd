/*
 * Shows a bubble holding the negated requested count and flies it from a given start point to the
 * basket's subtraction sign, as an action driven by StartAction and then one Update_LL call per
 * frame. StartAction finds the bubble under the BkBasket2 singleton and sets its text, size,
 * colour and position, then records the start time. Each Update_LL re-reads the target, moves the
 * bubble along x linearly and along y with a sine ease-in, and grows then shrinks it. The bubble
 * is hidden when the duration ends, on Abort, on EndAction or through HideBubble.
 */
using UnityEngine;

using VALROVIA.Core.Math;


namespace VALROVIA.Basket
{
    public class BkActionBubbleGoToBasket : ActionBase
    {
        private int m_NbAsked = 0;
        /// <summary>
        /// Total flight time in seconds; the position and scale curves in Update_LL are all scaled
        /// to it.
        /// </summary>
        private float m_Duration = 1.5f;
        private Color m_Color = Color.white;
        private Vector3 m_StartingPos = Vector3.zero;
        private Vector3 m_EndingPos = Vector3.zero;


        /// <summary>
        /// Set by StartAction; Update_LL measures elapsed time from it.
        /// </summary>
        private float m_StartTime = 0f;

        ActionInterpolate m_ActionX = null;
        ActionInterpolate m_ActionY = null;
        ActionInterpolate m_ActionZ = null;

        GameObject m_GOBubble = null;

        /// <summary>
        /// Show a substract bubble from the basket (showning in the counter)
        /// </summary>
        /// <param name="_NbAsked"></param>
        /// <param name="_color"></param>
        /// <param name="_Counter"></param>
        /// <param name="_StartingPos"></param>
        public BkActionBubbleGoToBasket(int _NbAsked, Color _color, BkCounter _Counter, Vector3 _StartingPos)
        {
            m_NbAsked = _NbAsked;
            m_Color = _color;
            m_StartingPos = _StartingPos;

            
        }

        public override void StartAction()
        {
            if (m_GOBubble == null)
            {
                // Looked up only on the first start and kept afterwards, so a later StartAction
                // reuses the same bubble object.
                m_GOBubble = BkBasket2.Inst.transform.Find("Bubble").gameObject;
            }

            // Setting the Minus value
            TextMesh oTextMesh = m_GOBubble.transform.GetComponentInChildren<TextMesh>();
            // The count is shown negated, so asking for 12 displays "-12".
            oTextMesh.text = (-m_NbAsked).ToString();
            
            // Considering the size of the sign in nb of character to set the character size and have a correct display
            int TextSize = Mathf.FloorToInt(Mathf.Log10(m_NbAsked)) + 1;

            // The digit count is floor(log10(n)) + 1 for positive n; from three digits on, each
            // extra digit shrinks the font by 0.02, e.g. 250 gives 3 digits and a size of 0.13,
            // 1000 gives 0.11.
            if(TextSize >= 3)
            {
                oTextMesh.characterSize = 0.15f - 0.02f * (TextSize - 2);
            }
            else
            {
                oTextMesh.characterSize = 0.15f;
            }

            oTextMesh.color = m_Color;
            m_GOBubble.transform.position = m_StartingPos;
            m_GOBubble.SetActive(true);
            // Update_LL's elapsed time starts here, so StartAction must run before the first
            // update.
            m_StartTime = Time.time;
        }
        

        public override bool Update_LL()
        {
            if (m_GOBubble == null)
            {
                // Without a bubble (StartAction never ran) the action ends at once.
                return false;
            }

            // Get the final destination ( counter)
            m_EndingPos = BkBasket2.Inst.m_SignNegSubstract.transform.position;
            // The target was fetched just before this, on every frame, so the bubble follows the
            // sign if it moves during the flight.
            float deltaTime = Time.time - m_StartTime;
            
            Vector3 vPos;
            float deltaX = m_EndingPos.x - m_StartingPos.x;
            vPos.x = m_StartingPos.x + Interpolation.Interpolate(0, 0 + deltaX, deltaTime, m_Duration, Ease.Linear);
            
            float deltaY = m_EndingPos.y - m_StartingPos.y;
            vPos.y = m_StartingPos.y + Interpolation.Interpolate(0, 0 + deltaY, deltaTime, m_Duration, Ease.SineIn);
            // Depth is pinned to -15 whatever the start and target depths are.
            vPos.z = -15f;
            m_GOBubble.transform.position = vPos;
            
            float fScaleMaxi = 1.4f;
            
            float fScaleFactor = fScaleMaxi;
            // With the default 1.5 s, the first 0.375 s grows the scale linearly from 0 to 1.4,
            // e.g. 0.7 at 0.1875 s.
            if (deltaTime < m_Duration / 4f )
            {
                fScaleFactor = fScaleMaxi*deltaTime*4/m_Duration;
            }

            // From 1.125 s the progress runs from 0 to 1 at 1.5 s, taking the scale from 1.4 down
            // to 0.8, e.g. 1.1 at 1.3125 s.
            if (deltaTime > m_Duration*3/4f )
            {
                float shrinkProgress = (deltaTime - m_Duration * 3 / 4f)*4/m_Duration;
                fScaleFactor = fScaleMaxi - (fScaleMaxi-0.8f)*shrinkProgress;
            }

            m_GOBubble.transform.localScale = new Vector3(fScaleFactor, fScaleFactor, 1f);

            // End condition

            if (Time.time >= m_StartTime + m_Duration)
            {
                m_GOBubble.SetActive(false);
                // Returning false tells the caller the action is finished.
                return false;
            }

            return true;
        }

        public override void Abort()
        {
            // Hides the bubble before the base class handles the abort.
            EndAction();
            base.Abort();
        }

        public override void EndAction()
        {
            if (m_GOBubble != null)
            {
                m_GOBubble.SetActive(false);
            }
        }

        public void HideBubble()
        {
            if (m_GOBubble != null)
            {
                m_GOBubble.SetActive(false);
            }
        }
    }
}
