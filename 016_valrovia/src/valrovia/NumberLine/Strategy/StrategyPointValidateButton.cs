/*
 * Shows or hides the button's GameObject and sets its label. SetText is skipped while the object
 * is inactive, so text sent while hidden is lost.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyPointValidateButton : MonoBehaviour
	{
        [SerializeField]
        protected Text text;
        public virtual void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void SetText(string txt)
        {
            if (gameObject.activeSelf)
            {
                text.text = txt;
            }
        }
    }
}
