/*
 * A point that belongs to one elastic shape. Init links it to its GeometryBoardElastic, tints its
 * child Image and the fxExplose start colour, and caches the Animator. Init must run before
 * SetSelected or PlayAnimation, because myAnimator is only assigned there. SetSelected fires an
 * animator trigger and, while main.showGeoInfo is on, fades the coordinate and angle labels.
 * SetShowGeoInfo and SetAngle follow the same fade rules, and a "0°" angle label is never faded
 * in.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    public class ElasticPoint : GeometryBoardGeoPoint
    {
        [SerializeField]
        Text textAngle;

        public GeometryBoardElastic CurrentElastic
        {
            get;
            private set;
        }

        
        protected Animator myAnimator;

        public void Init(GeometryBoardElastic _elastic, Color color)
        {
            myAnimator = GetComponent<Animator>();
            CurrentElastic = _elastic;

            GetComponentInChildren<Image>().color = color;

            var main = fxExplose.main;
            main.startColor = color;
        }


        public override void SetDragging(bool b)
        {
            base.SetDragging(b);
        }

        public override void SetShowGeoInfo()
        {
            // With geo info on, only a selected point shows its labels, so an unselected point
            // returns here. With it off, both labels fade to alpha 0 whatever the selection.
            bool show = main.showGeoInfo;
            if(show && !isSelected)
            {
                return;
            }
            Color targetColor = textCoordinate.color;
            targetColor.a = show ? 1 : 0;
            textCoordinate.DOColor(targetColor, 0.1f);
            if (show && textAngle.text == "0°")
            {
                return;
            }
            textAngle.DOColor(targetColor, 0.1f);
        }

        public override void SetSelected(bool b)
        {
            base.SetSelected(b);
            // "selected" and "noselected" must match trigger names in the attached Animator
            // controller.
            string trigger = b ? "selected" : "noselected";
            PlayAnimation(trigger);

            // With geo info off, the labels are left as they are and only the animation changes.
            if (!main.showGeoInfo)
                return;
            Color targetColor = textCoordinate.color;
            targetColor.a = b ? 1 : 0;
            
            // DOKill stops a fade still running from an earlier call, so the two tweens cannot
            // fight over the alpha.
            textCoordinate.DOKill();
            textCoordinate.DOColor(targetColor, 0.1f);
            // The angle label is only touched when its alpha differs from the target. A label
            // reading "0°" makes the method return before any fade.
            if(textAngle.color.a != targetColor.a)
            {
                if (textAngle.text == "0°")
                {
                    return;
                }
                textAngle.DOKill();
                textAngle.DOColor(targetColor, 0.1f);
            }
        }


        public void PlayAnimation(string trigger)
        {
            myAnimator.SetTrigger(trigger);
        }

        
        /// <summary>
        /// Formats the angle with a degree sign: 90 becomes "90°". An unchanged text returns early,
        /// so repeated calls start no tweens. With geo info on, a 0 angle fades the label to alpha
        /// 0 and any other value fades it to 1.
        /// </summary>
        public void SetAngle(int angle)
        {
            string text = angle.ToString() + "°";
            if(textAngle.text == text)
            {
                return;
            }
            textAngle.text = text;
            if (!main.showGeoInfo)
                return;
            Color targetColor = textAngle.color;
            targetColor.a = angle == 0 ? 0 : 1;
            if (textAngle.color.a != targetColor.a)
            {
                textAngle.DOColor(targetColor, 0.1f);
            }
        }
        

        public override void DestroyPoint()
        {
            base.DestroyPoint();
            // Disabling the angle text hides it even if a fade is still running on it.
            textAngle.enabled = false;
        }

        public bool HasSameParent(DraggableObject point)
        {
            // Only another ElasticPoint can match, and it matches only when it references the same
            // CurrentElastic; any other DraggableObject gives false.
            if (!(point is ElasticPoint)) { return false; }

            return (point as ElasticPoint).CurrentElastic == this.CurrentElastic;
        }
    }
}
