/*
 * Records hand-drawn strokes from the pointer while writing mode is on, draws them as lines in the
 * GUI, and fires EndDrawEvent with all strokes once a second passes with no touch activity. Update
 * starts a stroke on ClickDown and adds points while the touch is active. It also restarts a
 * one-second coroutine through ResetTimer on each such frame. Two stopwatches shared by ResetTimer
 * and the coroutine measure pauses between strokes and drawing time. Writing mode starts off, so
 * Reset must be called before anything is recorded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class ScDigitRecorder : MonoBehaviour
    {
        private bool isWritting;
        private bool firstStrokeDone;

        /// <summary>
        /// Strokes in screen pixels with the origin at bottom-left, as read from
        /// Input.mousePosition; the same list instance is passed to EndDrawEvent, so a later Reset
        /// clears what listeners received.
        /// </summary>
        private readonly List<List<Vector2>> unsavedLLP = new List<List<Vector2>>();
        private readonly List<long> timeBetweenStrokeInTicks = new List<long>();
        private readonly List<long> timeDrawingStrokeInTicks = new List<long>();
        /// <summary>
        /// timerUp restarts on every touch frame, so it measures idle time since the last activity;
        /// timerDown keeps running across frames and is reset only when a new stroke begins.
        /// </summary>
        private readonly Stopwatch timerUp = new Stopwatch();
        private readonly Stopwatch timerDown = new Stopwatch();
        
        public float minDistUp = 1;
        public float minDistContinuous = 4;
        public float m_AudioMinDuration = 0.2f;
        
        
        public RectTransform areaToWrite;
        public bool m_UseAudio;

        [Inject] private MultiTouchMgr touchMgr;

        public delegate void EndDrawingEventType(List<List<Vector2>> LLP);

        public event EndDrawingEventType EndDrawEvent;

        private Coroutine EndWriteMode;

        private Color color;

        private AudioSource m_SoundPen;
        private float m_LastPenMoveTime;

        private void Awake()
        {
            var bgColor = Camera.main.backgroundColor;
            // Inverts the camera background so lines contrast with it; a black background gives
            // white lines.
            color = new Color(1 - bgColor.r, 1 - bgColor.g, 1 - bgColor.b);
        }

        private void Start()
        {
            useGUILayout = false;
        }

        void OnDestroy()
        {
            if (m_SoundPen != null)
                Destroy(m_SoundPen.gameObject);
        }

        public void Reset()
        {
            unsavedLLP.Clear();
            timeBetweenStrokeInTicks.Clear();
            timeDrawingStrokeInTicks.Clear();
            timerUp.Reset();
            timerDown.Reset();

            // Only Reset turns writing mode on; the coroutine turns it off again after the idle
            // second.
            isWritting = true;
            firstStrokeDone = false;
        }

        private void Update()
        {
            if (isWritting)
            {

                var pos = (Vector2)Input.mousePosition;
                

                // Check we are inside the area allowed for writting
                if (areaToWrite != null)
                {
                    // Expects areaToWrite's parent and grandparent to be RectTransforms. For
                    // example, a 1000x800 grandparent with anchorMin (0.5, 0) gives a corner of
                    // (500, 0), and an offsetMin of (10, 10) puts the minimum at (510, 10); these
                    // bounds are compared directly with pointer pixels.
                    var recognitionBox = areaToWrite.parent as RectTransform;
                    var parent = recognitionBox.parent as RectTransform;

                    var recognitionSize = recognitionBox.rect.size;
                    var parentWorldPos = new Vector2(parent.rect.size.x * recognitionBox.anchorMin.x,
                        parent.rect.size.y * recognitionBox.anchorMin.y);
                    var minWorldPos = areaToWrite.offsetMin + parentWorldPos;
                    var maxWorldPos = recognitionSize + areaToWrite.offsetMax + parentWorldPos;
                    if (!(minWorldPos.x < pos.x && pos.x < maxWorldPos.x &&
                          minWorldPos.y < pos.y && pos.y < maxWorldPos.y))
                    {
                        // Outside the area the pen sound stops and the frame is skipped, so no
                        // points are added and the idle countdown is not restarted.
                        if (m_SoundPen != null)
                            Destroy(m_SoundPen.gameObject);

                        return;
                    }
                }

                if (touchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown)
                {
                    unsavedLLP.Add(new List<Vector2>());
                    unsavedLLP.Last().Add(pos);
                    // Passing true makes ResetTimer log the gap and drawing time of the previous
                    // stroke.
                    ResetTimer(true);
                    firstStrokeDone = true;
                }

                // ClickDown also reaches this block, but its first point equals pos, so the
                // distance is zero and no duplicate is added.
                if (touchMgr.CurrentState != MultiTouchMgr.TouchState.None)
                {
                    if (unsavedLLP.Count > 0)
                    {
                        var lastPoint = unsavedLLP.Last().Last();

                        if (Vector2.Distance(pos, lastPoint) > minDistContinuous)
                        {
                            unsavedLLP.Last().Add(pos);
                            if (m_UseAudio)
                            {
                                if (m_SoundPen == null)
                                    m_SoundPen = SoundMgr.PlaySoundOnCam("Sound/INGAME_Loop_finger", 1f, true);
                                m_LastPenMoveTime = Time.time;
                            }
                        }
                        else if (m_SoundPen != null && Time.time - m_LastPenMoveTime >= m_AudioMinDuration)
                        {
                            Destroy(m_SoundPen.gameObject);
                        }
                    }

                    ResetTimer(false);
                }

                if (touchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp)
                {
                    if (unsavedLLP.Count > 0)
                    {
                        var pointList = unsavedLLP.Last();

                        if (pointList.Count > 0)
                        {
                            var lastPoint = pointList.Last();

                            // On release a final point is kept unless it lies within minDistUp of
                            // the last one.
                            if (Vector2.Distance(pos, lastPoint) > minDistUp)
                            {
                                unsavedLLP.Last().Add(pos);
                            }
                        }
                    }

                    if (m_SoundPen != null)
                        Destroy(m_SoundPen.gameObject);

                    ResetTimer(false);
                }
            }
        }

        /// <summary>
        /// Stops the pending countdown and restarts it. On a new stroke after the first, the
        /// timerUp time is stored as the gap. The stroke's drawing time is stored as timerDown
        /// minus that gap.
        /// </summary>
        private void ResetTimer(bool newStroke)
        {
            if (EndWriteMode != null)
            {
                StopCoroutine(EndWriteMode);
                timerUp.Stop();
                if (newStroke && firstStrokeDone)
                {
                    timeBetweenStrokeInTicks.Add(timerUp.ElapsedTicks);
                    timeDrawingStrokeInTicks.Add(timerDown.ElapsedTicks - timerUp.ElapsedTicks);
                    timerDown.Reset();
                }
                timerUp.Reset();
            }
            // On the first call EndWriteMode is null, so nothing is recorded and only the
            // countdown starts.
            EndWriteMode = StartCoroutine(CallEndDrawEventIn(1));
        }

        IEnumerator CallEndDrawEventIn(float time)
        {
            if (!timerDown.IsRunning)
            {
                timerDown.Start();
            }
            timerUp.Start();

            yield return new WaitForSeconds(time);
            
            timerDown.Stop();
            // Ends writing mode, so Update ignores input until Reset is called again.
            isWritting = false;
            
            // Subtracts the idle wait, scaled at 1e7 ticks per second, so the last entry covers
            // only the final stroke's drawing.
            timeDrawingStrokeInTicks.Add(timerDown.ElapsedTicks - (long) (1e7f * time));

            EndDrawEvent(unsavedLLP);
        }

        private void OnGUI()
        {
            for (var i = 0; i < unsavedLLP.Count; i++)
            for (var p = 0; p < unsavedLLP[i].Count - 1; p++)
            {
                var point1 = unsavedLLP[i][p];
                var point2 = unsavedLLP[i][p + 1];
                // GUI coordinates grow downward, so y is flipped from screen space before drawing.
                point1.y = Screen.height - point1.y;
                point2.y = Screen.height - point2.y;
                NbrRecoGUIDraw.DrawLine(point1, point2, 5f, color);
            }
        }
    }
}
