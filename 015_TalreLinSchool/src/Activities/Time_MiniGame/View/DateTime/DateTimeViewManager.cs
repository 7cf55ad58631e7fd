/*
 * Coordinates the time view and the date view. It keeps both showing DateTimeManager's current
 * value and sends user edits back to the manager. It also slides the two panels so that one is
 * open at the camera's center while the other sits closed near a screen edge. Clicking a panel's
 * button runs a coroutine that closes one view, moves both and then opens the other. Hide and
 * Unhide are reference counted, so nested callers can tuck both panels away, and the last Unhide
 * restores whichever panel was open before.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core.Math;
using TalreLin.School.Utilities;
using Zenject;
using VALROVIA.Glocalization;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    public class DateTimeViewManager : MonoBehaviour
    {
        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private Activities.Time_MiniGame.DateTime.DateTimeManager dateTimeManager;

        [SerializeField]
        private TimeView time;
        
        [SerializeField]
        private DateView date;

        [SerializeField]
        private float dateOffsetX = 2.8f;

        [SerializeField]
        private float timeOffsetX = 2.8f;

        [SerializeField]
        private Ease closeEase = Ease.QuadIn;

        [SerializeField]
        private Ease openEase = Ease.QuadOut;

        private MonoBehaviour openViewWhenHidden;

        private int hideCount;
        private Camera canvasCamera;

        public void Start()
        {
            CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();

            // When the scaler matches height, the offsets are divided by the camera aspect here
            // and multiplied by it again in the close-position methods, which gives a fixed world
            // distance from the edge. For example, 2.8 at aspect 1.78 becomes about 1.57, and 1.57
            // × 1.78 is 2.8 again.
            if(canvasScaler.screenMatchMode == CanvasScaler.ScreenMatchMode.MatchWidthOrHeight &&
                canvasScaler.matchWidthOrHeight == 1)
            {
                dateOffsetX *= 1.0f / Camera.main.aspect;
                timeOffsetX *= 1.0f / Camera.main.aspect;
            }
            
            canvasCamera = canvas.worldCamera;

            time.DateTimeChange += OnDateTimeChange;
            date.DateTimeChange += OnDateTimeChange;

            time.Button.onClick.AddListener(() => { SwitchToTime(); });
            date.Button.onClick.AddListener(() => { SwitchToDate(); });


            // The date view starts closed and parked at its side position, which leaves the time
            // view as the open one.
            date.Close();
            date.SetLabelProperties();
            date.transform.position = GetDateClosePosition();

            date.GetComponentInChildren<Mask>().GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        public void Update()
        {
            // While the manager is paused or frozen, the views are not overwritten, so a value
            // being dragged is not reset by the running clock.
            if (!dateTimeManager.Paused && !dateTimeManager.IsFreezed())
            {
                time.SetDateTime(dateTimeManager.GetDateTime());
                date.SetDateTime(dateTimeManager.GetDateTime());
            }

            if (openViewWhenHidden)
            {
                date.Button.interactable = false;
                time.Button.interactable = false;
            }
        }

        public void LateUpdate()
        {
            // Repeating the disable after every Update keeps both buttons off for the rest of the
            // frame while hidden, even if another component's Update enabled them.
            if (openViewWhenHidden)
            {
                date.Button.interactable = false;
                time.Button.interactable = false;
            }
        }

        /// <summary>
        /// An edit from either view goes to the manager and to both views, so the two panels stay
        /// in step.
        /// </summary>
        private void OnDateTimeChange(System.DateTime dt)
        {
            dateTimeManager.SetDateTime(dt);
            time.SetDateTime(dt);
            date.SetDateTime(dt);
        }

        public void SwitchToDate()
        {
            StopAllCoroutines();
            StartCoroutine(SwitchToDateAnimation());
        }

        public void SwitchToTime()
        {
            StopAllCoroutines();
            StartCoroutine(SwitchToTimeAnimation());
        }

        /// <summary>
        /// Only the first of nested Hide calls animates; later calls just raise the count.
        /// </summary>
        public void Hide()
        {
            if (hideCount == 0)
            {
                StopAllCoroutines();

                // Remembers the open panel so that Unhide can reopen the same one.
                openViewWhenHidden = date.IsOpened() ? date : time;

                time.Close();
                date.Close();

                time.Button.interactable = false;
                date.Button.interactable = false;

                StartCoroutine(
                    AnimationUtils.Move(date.transform, date.transform.position, GetDateClosePosition(), 0.25f, closeEase, closeEase, true)
                    );

                StartCoroutine(
                    AnimationUtils.Move(time.transform, time.transform.position, GetTimeClosePosition(), 0.25f, closeEase, closeEase, true)
                    );
            }
            hideCount++;
        }

        /// <summary>
        /// Example: two Hide calls followed by two Unhide calls reopen only on the second Unhide.
        /// An Unhide with no Hide drops the count to -1, skips the reopen and is clamped back to 0.
        /// </summary>
        public void Unhide()
        {
            hideCount--;
            if (hideCount == 0)
            {
                if(openViewWhenHidden == date)
                {
                    SwitchToDate();
                }
                else
                {
                    SwitchToTime();
                }

                date.Button.interactable = true;
                time.Button.interactable = true;

                openViewWhenHidden = null;
            }

            hideCount = hideCount < 0 ? 0 : hideCount;
        }

        private Vector3 GetTimeClosePosition()
        {
            Vector3 closePosition = time.transform.position;

            // Example: camera x 0, orthographic size 5, aspect 2 and offset 1.4 give 0 + 10 - 2.8
            // = 7.2, just inside the right edge; the date position mirrors this from the left
            // edge.
            closePosition.x = canvasCamera.transform.position.x + canvasCamera.orthographicSize * canvasCamera.aspect - timeOffsetX * canvasCamera.aspect;

            return closePosition;
        }

        private Vector3 GetDateClosePosition()
        {
            Vector3 closePosition = date.transform.position;

            closePosition.x = canvasCamera.transform.position.x - canvasCamera.orthographicSize * canvasCamera.aspect + dateOffsetX * canvasCamera.aspect;

            return closePosition;
        }

        private Vector3 GetTimeOpenPosition()
        {
            Vector3 openPosition = time.transform.position;

            openPosition.x = canvasCamera.transform.position.x;

            return openPosition;
        }

        private Vector3 GetDateOpenPosition()
        {
            Vector3 openPosition = date.transform.position;

            openPosition.x = canvasCamera.transform.position.x;

            return openPosition;
        }
        /// <summary>
        /// The callers' StopAllCoroutines also stops Move coroutines left over from an earlier
        /// switch or Hide, so two moves do not fight over one transform. The 0.15 s wait lets the
        /// date close before sliding, and the time view opens 0.05 s into its 0.25 s move.
        /// </summary>
        IEnumerator SwitchToTimeAnimation()
        {
            date.Close();

            yield return new WaitForSeconds(0.15f);

            StartCoroutine(
                AnimationUtils.Move(date.transform, date.transform.position, GetDateClosePosition(), 0.25f, closeEase, closeEase, true)
                );

            StartCoroutine(
                AnimationUtils.Move(time.transform, time.transform.position, GetTimeOpenPosition(), 0.25f, openEase, openEase, true)
                );

            yield return new WaitForSeconds(0.05f);

            time.Open();
        }

        IEnumerator SwitchToDateAnimation()
        {

            time.Close();

            yield return new WaitForSeconds(0.15f);

            StartCoroutine(
                AnimationUtils.Move(time.transform, time.transform.position, GetTimeClosePosition(), 0.25f, closeEase, closeEase, true)
                );

            StartCoroutine(
                AnimationUtils.Move(date.transform, date.transform.position, GetDateOpenPosition(), 0.25f, openEase, openEase, true)
                );

            yield return new WaitForSeconds(0.05f);

            date.Open();
        }
    }
}
