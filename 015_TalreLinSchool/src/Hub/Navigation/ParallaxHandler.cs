using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Hub.Navigation
{
    public class ParallaxHandler : MonoBehaviour
    {
        public enum ScrollingDirection
        {
            Vertical,
            Horizontal
        }

        [Tooltip("Choose weither we need horizontal or vertical scrolling")]
        [SerializeField]
        private ScrollingDirection scrollDirection;

        [Tooltip("The ScrollRect that is used for the scrolling")]
        [SerializeField]
        private ScrollRect scroller;

        [Tooltip("The reference ground (speed factor is 1 which means it is the one defined in the Scroller)")]
        [SerializeField]
        private RectTransform referenceGround;

        [Tooltip(
             "The nearest ground (speed factor multiply the speed of the reference plane).\nMust be non empty.")]
        [SerializeField]
        private List<RectTransform> otherGrounds;

        [Tooltip(
            "Speed factor for each ground (multiplying reference plane speed)\nBetween 0 and 1 means lower speed thus farther.\nBetween 1 and 4 means higher speed thus nearer.\nMust be non empty.")]
        [SerializeField]
        [Range(-2,2)]
        private List<float> otherGroundSpeeds;

        /// <summary>
        /// Anchored position of each other ground when the scroll position is 0; each frame's
        /// offset is added to this, so it is derived back from the scroll position at capture time.
        /// </summary>
        private List<Vector2> posAt0ForGrounds;
        /// <summary>
        /// Pixels each other ground moves per unit of normalized scroll: reference height (width when horizontal) times its
        /// speed. Example: height 2000 and speed 0.5 give 1000.
        /// </summary>
        private List<float> mobilityFactors;

        private float lastScrollPos;


        private float lastEditorScroll;

        private Vector2 GetAxis()
        {
            return scrollDirection == ScrollingDirection.Vertical ? Vector2.up : Vector2.right;
        }

        private float GetScrollPosition()
        {
            return scrollDirection == ScrollingDirection.Vertical
                ? scroller.verticalNormalizedPosition
                : scroller.horizontalNormalizedPosition;
        }

        //Initialization
        void Start()
        {
            Init();
        }

        /// <summary>
        /// Public so the cached positions can be retaken after the grounds are moved or resized;
        /// otherwise the next scroll snaps them back to the old base.
        /// </summary>
        public void Init()
        {
            posAt0ForGrounds = new List<Vector2>(otherGrounds.Count);
            mobilityFactors = new List<float>(otherGrounds.Count);

            //We create arrays remebering the reference position and the offset speed of each RectTransforms
            var sizeAlongScroll = scrollDirection == ScrollingDirection.Vertical ? referenceGround.rect.height : referenceGround.rect.width; //Size along the scroll axis
            var scrollPos = GetScrollPosition();
            // Indexes otherGroundSpeeds with the same i, so that list needs at least as many
            // entries as otherGrounds or this throws.
            for (int i = 0; i < otherGrounds.Count; i++)
            {
                mobilityFactors.Add(sizeAlongScroll * otherGroundSpeeds[i]);
                posAt0ForGrounds.Add(otherGrounds[i].anchoredPosition - scrollPos * mobilityFactors[i] * GetAxis());
            }

            // Starting from the current position keeps Update from repositioning grounds until the
            // ScrollRect actually moves.
            lastScrollPos = GetScrollPosition();
        }

        //Function called every frame to detect any change
        void Update()
        {
            var scrollPos = GetScrollPosition();
            // Exact float comparison on purpose: any change at all, however small, triggers a
            // reposition, and a still frame costs nothing.
            if (scrollPos != lastScrollPos)
                ChangeValue(scrollPos);
        }

        //Function called everytime the values change
        public void ChangeValue(float scrollingPosition)
        {
            lastScrollPos = scrollingPosition;
            //We update the position
            for (int i = 0; i < mobilityFactors.Count; i++)
            {
                // Position is recomputed from the base each time instead of adding deltas, so
                // rounding errors never pile up. Example: scroll 0.25 with factor 1000 on vertical
                // shifts the ground 250 up.
                otherGrounds[i].anchoredPosition = posAt0ForGrounds[i] +
                                                   scrollingPosition * mobilityFactors[i] * GetAxis();
            }
        }
    }
}
