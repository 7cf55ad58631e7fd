/*
 * Splits graduation points into three tiers by value: multiples of 10, multiples of 5, and the
 * rest. Each tier is sent to its own displayer. A fourth transition displayer fades in extra
 * graduations while the line zoom is positive; at zero or negative zoom it is hidden and the third
 * tier's text is scaled by the zoom instead. After each refresh the view raises OnViewRefreshed
 * and compares the line's ten power with the last one seen, starting text size and alpha
 * animations when it changes. GetCenterPosition reads the tier 1 and 2 lists left by the latest
 * RefreshView.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Math = VALROVIA.Core.Math;

namespace VALROVIA.NumberLine
{
    public class NumberLineView : MonoBehaviour, INumberLineView
    {
        #region serializable fields
        [Inject]
        private INumberLine numberLine;

        [Inject]
        private INumberLineController numberlineController;

        [SerializeField]
        private GraduationsDisplayer graduationsDisplayer1;
        [SerializeField]
        private GraduationsDisplayer graduationsDisplayer2;
        [SerializeField]
        private GraduationsDisplayer graduationsDisplayer3;

        [SerializeField]
        private GraduationsDisplayer transitionDisplayer;
        #endregion

        #region private fields
        private List<NumberLinePoint> graduationsInfoPool1 = new List<NumberLinePoint>();
        private List<NumberLinePoint> graduationsInfoPool2 = new List<NumberLinePoint>();
        private List<NumberLinePoint> graduationsInfoPool3 = new List<NumberLinePoint>();

        private List<NumberLinePoint> transitionInfoPool = new List<NumberLinePoint>();

        /// <summary>
        /// Coroutine handles are kept so a new animation on the same displayer can stop the one
        /// still running.
        /// </summary>
        private Coroutine coroutineTextSizeGrad3, coroutineTextAlphaGrad3;
        private Coroutine coroutineTextSizeGradTransition, coroutineTextAlphaGradTrasition;
        private int lastTenPower;
        #endregion

        #region public events
        /// <summary>
        /// The event is exposed as a settable delegate property, so a caller can replace every
        /// subscriber at once by assigning it.
        /// </summary>
        private event System.Action<INumberLineView> onViewRefreshed = null; 
        public System.Action<INumberLineView> OnViewRefreshed 
        { 
            get => onViewRefreshed; 
            set => onViewRefreshed = value; 
        }
        #endregion

        public void InitializeView(INumberLineParametersGetters _numberLine)
        {
            // Seeding lastTenPower from the start ten power means the first refresh animates only
            // if the line already sits at a different power.
            lastTenPower = numberlineController.NumberLineBornParameters.StartTenPower;
        }

        public void RefreshView(List<NumberLinePoint> _graduations, double _valueMin, double _valueMax)
        {           
            graduationsInfoPool1.Clear();
            graduationsInfoPool2.Clear();
            graduationsInfoPool3.Clear();
            for (int i = 0; i < _graduations.Count; i++)
            {
                NumberLinePoint ginfo = _graduations[i];

                // Example: value 20 goes to tier 1, 15 to tier 2, and 7 to tier 3. Because 10 is
                // checked first, multiples of 10 never reach tier 2.
                if (ginfo.Value % 10 == 0)
                {
                    graduationsInfoPool1.Add(ginfo);
                }
                else if (ginfo.Value % 5 == 0)
                {
                    graduationsInfoPool2.Add(ginfo);
                }
                else
                {
                    graduationsInfoPool3.Add(ginfo);
                }
            }

            graduationsDisplayer1.DisplayGraduation(graduationsInfoPool1);
            graduationsDisplayer2.DisplayGraduation(graduationsInfoPool2);
            graduationsDisplayer3.DisplayGraduation(graduationsInfoPool3);

            // A positive zoom shows the transition tier and restores tier 3 to its initial text
            // size.
            if(numberLine.LineParametersGetters.LineZoom > 0)
            {
                graduationsDisplayer3.SetGraduationsTextSize(graduationsDisplayer3.InitialParameters.GraduationsTextSize);
                DisplayTransitionGraduations(_graduations, numberLine.LineParametersGetters.LineZoom, _valueMin, _valueMax);
            }
            else
            {
                transitionDisplayer.HideGraduations();

                if(coroutineTextSizeGrad3 != null)
                {
                    // The running size animation is stopped so it cannot overwrite the zoom-based
                    // size set just below.
                    StopCoroutine(coroutineTextSizeGrad3);
                    coroutineTextSizeGrad3 = null;
                }

                // Example: an initial size of 20 at zoom −0.5 gives 20 × 0.5 = 10, and zoom 0
                // keeps 20.
                float textTargetSize = graduationsDisplayer3.InitialParameters.GraduationsTextSize * (1 + (float)numberLine.LineParametersGetters.LineZoom);
                graduationsDisplayer3.SetGraduationsTextSize(textTargetSize);
            }

            onViewRefreshed?.Invoke(this);

            // This runs after the event, so listeners see the new graduations before any ten-power
            // animation starts.
            TenPowerTransition(numberLine.LineParametersGetters.GradutationTenPower);
        }

        private void DisplayTransitionGraduations(List<NumberLinePoint> _graduations, double _lineZoom, double _valueMin, double _valueMax)
        {
            transitionInfoPool.Clear();
            GraduationsUtils.GetIntervalGraduations(_graduations, ref transitionInfoPool);
            GraduationsUtils.BornGraduations(_valueMin, _valueMax, ref transitionInfoPool);

            // Zoom is mapped to 0–1 over the range 0–5. Example: zoom 2.5 gives 0.5, so alpha,
            // height and thickness are all half their initial values; zoom 5 or more gives full
            // values.
            float zoom = (float)_lineZoom / 5;
            IGraduationDisplayerParametersGetters initialValues = graduationsDisplayer3.InitialParameters;

            float transitionAlpha = Mathf.Clamp(zoom, 0, 1);
            float transitionHeight = Mathf.Clamp(zoom * initialValues.GraduationsHeight, 0, initialValues.GraduationsHeight);
            float transitionTickness = Mathf.Clamp(zoom * initialValues.GraduationsThickness, 0, initialValues.GraduationsThickness);

            transitionDisplayer.DisplayGraduation(transitionInfoPool);
            transitionDisplayer.SetGraduationsAlpha(transitionAlpha);
            transitionDisplayer.SetGraduationsHeight(transitionHeight);
            transitionDisplayer.SetGraduationsThickness(transitionTickness);
        }

        private void TenPowerTransition(int _tenPower)
        {
            if (_tenPower != lastTenPower)
            {
                // On zoom out, the transition tier is hidden and tier 3 text grows from size 0 to
                // half its initial size while fading in. On zoom in, the transition tier's text
                // shrinks and fades out.
                if (_tenPower < lastTenPower) // zoom out
                {
                    transitionDisplayer.HideGraduations();
                    AppearsGraduation(graduationsDisplayer3, 0, 1, ref coroutineTextSizeGrad3, ref coroutineTextAlphaGrad3);
                }
                else // zoom in
                {
                    AppearsGraduation(transitionDisplayer, 1, 0, ref coroutineTextSizeGradTransition, ref coroutineTextAlphaGradTrasition);
                }
            }

            // This updates even when nothing changed, so the next refresh compares against the
            // current power.
            lastTenPower = _tenPower;
        }

        private void AppearsGraduation(GraduationsDisplayer _displayer, float _from, float _to, ref Coroutine _size, ref Coroutine _alpha)
        {
            if (_size != null)
            {
                StopCoroutine(_size);
            }
            // Size runs between _from and _to times half the initial text size. Example: an
            // initial size of 30 with from 0 and to 1 animates from 0 to 15.
            _size = StartCoroutine(LerpAsyncCoroutine(_displayer, _from * _displayer.InitialParameters.GraduationsTextSize * 0.5f, _to * _displayer.InitialParameters.GraduationsTextSize * 0.5f, 0.5f, _displayer.SetGraduationsTextSize, _size));

            if(_alpha != null)
            {
                StopCoroutine(_alpha);
            }
            _alpha = StartCoroutine(LerpAsyncCoroutine(_displayer, _from, _to, 0.5f, _displayer.SetGraduationsTextAlpha, _alpha));
        }

        /// <summary>
        /// Yields to NumberLineAnimationUtils.Lerp for the given duration with a quadratic
        /// ease-out, passing each value to _func.
        /// </summary>
        private IEnumerator LerpAsyncCoroutine(GraduationsDisplayer _displayer, float _from, float _to, float _duration, System.Action<float> _func, Coroutine _coroutine)
        {
            yield return NumberLineAnimationUtils.Lerp(_from, _to, _duration, Math.Ease.QuadOut, _func);
        }

        /// <summary>
        /// Return the position of the displaying graduation the closest to the Zero.
        /// </summary>
        public Vector3 GetCenterPosition()
        {
            // Only tiers 1 and 2 are candidates; tier 3 graduations are never chosen as the
            // center.
            List<NumberLinePoint> displayingGraduations = new List<NumberLinePoint>();
            displayingGraduations.AddRange(graduationsInfoPool1);
            displayingGraduations.AddRange(graduationsInfoPool2);

            if (displayingGraduations.Count < 1)
            {
                // Returns Vector3.zero when no tier 1 or 2 graduations were displayed by the last
                // refresh.
                return Vector3.zero;
            }
            else
            {
                NumberLinePoint center = displayingGraduations[0];

                if (displayingGraduations.Count > 1)
                {
                    // This picks the graduation whose world x is nearest 0. Example: x values of
                    // −2, 1 and 3 select 1. Because the comparison is strict, a tie keeps the
                    // earlier graduation.
                    float distMin = float.MaxValue;
                    foreach (NumberLinePoint graduationInfo in displayingGraduations)
                    {
                        Vector3 pos = numberLine.GetPointPosition(graduationInfo);
                        if (Mathf.Abs(pos.x) < distMin)
                        {
                            distMin = Mathf.Abs(pos.x);
                            center = graduationInfo;
                        }
                    }
                }

                return numberLine.GetPointPosition(center);
            }
        }
    }
}
