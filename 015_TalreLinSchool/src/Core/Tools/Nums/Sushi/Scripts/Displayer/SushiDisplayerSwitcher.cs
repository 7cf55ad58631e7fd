/*
 * Cycles the sushi's displayer on a double tap. Two taps less than 0.3 seconds apart call
 * NextDisplayer, and a slower second tap starts a new pair.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class SushiDisplayerSwitcher : MonoBehaviour
    {
        [SerializeField] private SushiDisplayerManager sushi;
        [SerializeField] private Touchable touchable;

        private float treshold=0.3f;
        public int clickCount=0;
        float timeStamp;

        void Start()
        {
            touchable.m_ClickedUp += ClickUp;
        }

        private void ClickUp()
        {
            // For example, taps at 0 and 0.2 seconds give a count of 1 and then 2, which switches
            // the displayer and resets the count. If the second tap comes at 0.5 seconds, the else
            // branch sets the count to 1 and waits for a third tap.
            if (clickCount == 0 || Time.time - timeStamp < treshold)
            {
                clickCount++;
                if (clickCount >= 2)
                {
                    sushi.NextDisplayer();
                    clickCount = 0;
                }
            }
            else
            {
                clickCount = 1;//The first tap of the double has been done
            }
            timeStamp = Time.time;
        }
    }
}
