/*
 * Places one or more RectTransform covers over a span of characters in a Text and forwards
 * fraction values to a FractionView. SetCoverIndex chooses the span, and CoverText measures it and
 * moves and sizes every cover to match. Update repeats CoverText each frame while coverAtRuntime
 * is true. Numerator, Denominator and SetFraction all pass straight through to the FractionView.
 */
using TalreLin.School.Core.Tools.Fraction;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.FractionTool;
using VALROVIA.UIUtils;

namespace TalreLin.School.Activities.FractionShape_Quiz
{
    public class FractionTextCover : MonoBehaviour, IFractionable
    {
        public int Numerator { get { return fractionView.Numerator; } }
        public int Denominator { get { return fractionView.Denominator; } }

        [SerializeField]
        private List<RectTransform> rectTransformCovers = new List<RectTransform>();

        [SerializeField]
        private Text textSource = null;

        [SerializeField]
        private int startCharacterIndex = 0;

        [SerializeField]
        private int endCharacterIndex = 0;

        [SerializeField]
        private float sizeFactor = 1f;

        [SerializeField]
        private FractionView fractionView = null;

        /// <summary>
        /// When true, the covers follow the text every frame, which keeps them aligned if the text
        /// layout changes.
        /// </summary>
        public bool coverAtRuntime = false;

        public event System.Action<int, int> onFractionChange;

        private void Start()
        {
            // This adds the handlers attached to onFractionChange at the moment Start runs;
            // handlers added afterwards are not passed on to the FractionView's event.
            fractionView.onFractionChange += onFractionChange;
        }

        public void SetFraction(int _numerator, int _denominator, bool _event = true)
        {
            fractionView.SetFraction(_numerator, _denominator, _event);
        }

        /// <summary>
        /// Both indices are inclusive character positions in textSource's text, matching how
        /// FractionShape_Quiz computes them.
        /// </summary>
        public void SetCoverIndex(int _startIndex, int _endIndex)
        {
            startCharacterIndex = _startIndex;
            endCharacterIndex = _endIndex;
        }

        public void CoverText()
        {
            Rect rect = textSource.GetSubTextLocalRect(startCharacterIndex, endCharacterIndex);
            rectTransformCovers.ForEach(x =>
                {
                    x.localPosition = rect.center;
                    // Each cover is centered on the span and scaled by sizeFactor; a factor of 1.2
                    // on a 40 by 20 span gives 48 by 24.
                    x.sizeDelta = rect.size * sizeFactor;
                });
        }

        private void Update()
        {
            if (coverAtRuntime)
            {
                CoverText();
            }
        }
    }
}
