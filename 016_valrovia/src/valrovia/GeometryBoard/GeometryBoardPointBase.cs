/*
 * Base for board point visuals. Awake caches the RectTransform and the image's starting colour,
 * and OnTouchAnimaiton tweens the image to yellow when touched or back to defaultColor.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    public class GeometryBoardPointBase : MonoBehaviour
    {
        [SerializeField]
        protected Image imgPoint;
        protected Color defaultColor;

        public RectTransform RectTransform
        {
            get;
            protected set;
        }
        [SerializeField]
        protected float changeColorDuration = 0.2f;

        protected virtual void Awake()
        {
            RectTransform = GetComponent<RectTransform>();
            defaultColor = imgPoint.color;
        }

        public virtual void OnTouchAnimaiton(bool b)
        {
            Color targetColor = b ? Color.yellow : defaultColor;
            // Cancels a running colour tween, so a quick touch and release ends on the right
            // colour.
            imgPoint.DOKill();
            imgPoint.DOColor(targetColor, changeColorDuration);
        }
    }
}
