/*
 * Handles the equal button. A click asks the fast launcher to open the basket. If the launcher
 * refuses, the button shakes, a bubble shows the launcher's reason, a negative sound plays and the
 * time is stored. Update hides the bubble once three seconds have passed since that time.
 */
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Basket;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript
{
    public class BLButtonEqual : MonoBehaviour
    {
        /// <summary>
        /// Starts at -100, so Time.time &gt; -97 holds from the first frame and the bubble stays
        /// hidden until a refused click.
        /// </summary>
        private float m_StartTime = -100;
        [SerializeField] private BasketFastLauncher m_BasketFastLauncher;
        [SerializeField] private BkAutoBounce m_Bubble;
        [SerializeField] private Text m_Bubbletext;
        public void OnButtonClic()
        {
            string CannotOpenReason = "";
            // The launcher fills CannotOpenReason through the ref argument; it is shown only when
            // the call returns false.
            if (!m_BasketFastLauncher.OnOpenBasketButtonCliked(ref CannotOpenReason))
            {
                gameObject.GetComponent<BkAutoBounce>().StartNoNo();
                m_Bubble.gameObject.SetActive(true);
                m_Bubbletext.text = CannotOpenReason;
                m_Bubble.StartBounce();
                m_StartTime = Time.time;
                SoundMgr.PlaySoundOnCam("Sound/SubtractionNegativ", 0.4f);
            }
        }
       
        void Update()
        {
            if (Time.time > m_StartTime + 3)
            {
                m_Bubble.gameObject.SetActive(false);
            }
        }
    }
}
