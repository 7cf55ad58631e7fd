/*
 * On start, if the main camera is narrower than 3:2 (aspect below 1.5; 4:3 gives 1.33), shrinks
 * this button to 50 by 50 and moves its anchored x to -5.
 */
using UnityEngine;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript
{
    public class BLButtonPlusResize : MonoBehaviour {
        private void Start() {
            if (Camera.main.aspect < 1.5f) {
                RectTransform Rect = gameObject.GetComponent<RectTransform>();
                Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 50);
                Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 50);
                Vector3 Pos = Rect.anchoredPosition;
                Pos.x = -5;
                Rect.anchoredPosition = Pos;
            }
        }
    }
}
