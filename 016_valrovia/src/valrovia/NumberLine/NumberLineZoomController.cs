/*
 * Steps the number line zoom to the next or previous power of ten with an eased animation. Arrow
 * keys, a finished mouse scroll, a finished pinch or UI buttons can trigger it. Each trigger picks
 * an anchor on screen and starts a coroutine that drives the controller's zoom around it; while it
 * runs, an isZooming flag rejects new requests and the origin input controller stays locked. The
 * anchor is the draggable point if it is usable, else the current point view, else the line
 * center.
 */
using System.Collections;
using VALROVIA.Core.Math;
using UnityEngine;
using Zenject;
using VALROVIA.NumberLine.Strategy;

namespace VALROVIA.NumberLine
{
    public class NumberLineZoomController : MonoBehaviour
    {

        [SerializeField]
        float speedPinch=4f;

        [SerializeField]
        float speedScaleSwitch = 0.2f;
    

        [Inject]
        INumberLineView numberLineView;

        [Inject]
        INumberLineController numberLineController;

        [Inject]
        IPinchController touchPinch;


        [SerializeField]
        NumberLineInputOriginController originController;

        [SerializeField]
        MouseScrollController mouseScroll;

        [SerializeField]
        StrategyDragPoint dragPoint;

        [SerializeField]
        StrategyCreatorCurrentPointView currentPointView;

        [SerializeField]
        bool pinchEnabled;

        bool isZooming;


        private void Awake()
        {
            // pinchEnabled is read here and in OnDestroy, so it has to keep the same value between
            // them for the handler to be removed.
            mouseScroll.onScrollEnd += MouseScrollZoom;
            if (pinchEnabled) touchPinch.OnEndPinch += OnPinchEnd;
        }

        private void OnDestroy()
        {
            mouseScroll.onScrollEnd -= MouseScrollZoom;
            if (pinchEnabled) touchPinch.OnEndPinch -= OnPinchEnd;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                Vector3 pos = GetZoomPos();
                NextTenPower(pos);
                
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {

                Vector3 pos = GetZoomPos();
                PreviousTenPower(pos);
            }
        }

        
        void MouseScrollZoom()
        {
            float force = mouseScroll.Force;
            // Small scrolls are ignored: the total force must reach 3 in either direction. A
            // positive total goes to the next power and a negative one to the previous.
            if (Mathf.Abs(force) < 3f) return;
            Vector3 pos = GetZoomPos();
            if (force > 0)
            {
                NextTenPower(pos);
                return;
            }

            PreviousTenPower(pos);
        }

        void Zoom(float _increment, Vector3 _position)
        {
            if (isZooming)
            {
                return;
            }

            numberLineController.SetZoom( numberLineController.LineZoom + Time.deltaTime * _increment, _position);
            

        }


        void Zoom(float _increment, double _zoomTarget)
        {
            if (isZooming)
            {
                return;
            }
          
            numberLineController.SetZoom(numberLineController.LineZoom + Time.deltaTime * _increment*speedPinch, _zoomTarget);
       

        }
        public void NextTenPower(Vector3 _screenPos)
        {
            if (isZooming)
            {
                return;
            }
            // The origin controller is locked and its coroutines are stopped so it cannot move the
            // line during the zoom animation; isZooming and the lock are both released only when
            // the coroutine finishes.
            originController.isLocked = true;
            originController.StopAllCoroutines();
            StopAllCoroutines();
            
            StartCoroutine(NextTenPowerAnsyc(_screenPos));

            
        }

        IEnumerator NextTenPowerAnsyc(Vector3 _screenPos)
        {
            isZooming = true;
            double startZoom = numberLineController.LineZoom;
            double endZoom = numberLineController.NumberLineBornParameters.GetCurrentScaleMaximumZoom(numberLineController.GradutationTenPower);

            float duration = 0;
            // A negative zoom is first brought back to 0, taking |start| × 0.5 × speedScaleSwitch
            // seconds; -2 with the default 0.2 takes 0.2 s.
            if (startZoom < 0)
            {
                duration = Mathf.Abs((float)(startZoom) * 0.5f)*speedScaleSwitch;

                yield return ZoomAsync(0,_screenPos, duration);
                startZoom = 0;
            }

            // Going from 0 to a maximum of 5 with speedScaleSwitch 0.2 takes 0.2 s. After reaching
            // a positive maximum, the zoom eases back to 0 over the same duration.
            duration = Mathf.Abs((((float)endZoom - (float)startZoom) / 5)) * speedScaleSwitch;

            yield return ZoomAsync((float)endZoom,_screenPos, duration);

            if (endZoom > 0)
            {
                yield return ZoomAsync(0, _screenPos, duration);
            }

            isZooming = false;
            originController.isLocked = false;
        }


        public void PreviousTenPower(Vector3 _screenPos)
        {
            if (isZooming)
            {
                return;
            }

            originController.isLocked = true;
            originController.StopAllCoroutines();
            StopAllCoroutines();
            StartCoroutine(PreviousTenPowerAsync(_screenPos));
        }

        IEnumerator PreviousTenPowerAsync(Vector3 _screenPos)
        {
            isZooming = true;
            double startZoom = numberLineController.LineZoom;
            double endZoom = numberLineController.NumberLineBornParameters.GetCurrentScaleMininmumZoom(numberLineController.GradutationTenPower);

            float duration = 0;
            if (startZoom > 0)
            {
                // Mirrors the next-power path with the divisors swapped: a positive zoom returns
                // to 0 over start / 5 × speedScaleSwitch seconds.
                duration = ((float)(startZoom) / 5) *speedScaleSwitch;

                yield return ZoomAsync(0,_screenPos, duration);
                startZoom = 0;
            }

            // Going from 0 to a minimum of -0.5 with speedScaleSwitch 0.2 takes 0.5 / 0.5 × 0.2 =
            // 0.2 s. If the minimum is negative, the same time is spent going back to 0.
            duration = Mathf.Abs((((float)endZoom - (float)startZoom) / 0.5f)) * speedScaleSwitch;

            yield return ZoomAsync((float)endZoom, _screenPos, duration);

            if (endZoom < 0)
            {
                yield return ZoomAsync(0, _screenPos, duration);
            }

            isZooming = false;
            originController.isLocked = false;
        }

        IEnumerator ZoomAsync(float _zoomTo, Vector3 _screenPos, float _duration)
        {
            double start = numberLineController.LineZoom;
            // Each float step is applied through SetZoom at the same screen position, so the value
            // under the anchor stays in place for the whole animation; non-float steps are only
            // forwarded.
            IEnumerator zoomIterator = NumberLineAnimationUtils.Lerp(start, _zoomTo, _duration, Ease.QuadInOut, null);

            while (zoomIterator.MoveNext())
            {

                if (zoomIterator.Current != null && zoomIterator.Current is float)
                {
                    float current = (float)zoomIterator.Current;
                    numberLineController.SetZoom(current, _screenPos);
                }

                yield return zoomIterator.Current;
            }
        }

        public void OnClickNextTenPower()
        {
            Vector3 pos = GetZoomPos();
            NextTenPower(pos);
        }

        public void OnClickPreviousTenPower()
        {
            Vector3 pos = GetZoomPos();
            PreviousTenPower(pos);
        }

        private Vector3 GetZoomPos()
        {
            // Camera.main is used for every conversion, so the anchor follows the main camera's
            // view of the points.
            if (dragPoint.Interactable && dragPoint.IsInScreen)
            {
                return Camera.main.WorldToScreenPoint(dragPoint.transform.position);
            }
            else if (currentPointView.IsVisible && currentPointView.IsInScreen)
            {
                return Camera.main.WorldToScreenPoint(currentPointView.transform.position);
            }
            return Camera.main.WorldToScreenPoint(
                numberLineView.GetCenterPosition());
        }

        void OnPinchEnd(IPinchController _touchPinch)
        {
            float force = _touchPinch.Force;
            // A pinch needs a force of at least 50 in either direction; a positive force goes to
            // the next power and a negative one to the previous.
            if (Mathf.Abs(force) >= 50)
            {
                Vector3 pos = GetZoomPos();
                if (force > 0)
                {
                    NextTenPower(pos);
                    return;
                }

                PreviousTenPower(pos);
            }
        }


    }
}
