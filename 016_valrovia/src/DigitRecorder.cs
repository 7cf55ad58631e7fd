/*
 * Records pen or mouse strokes inside an optional screen rectangle while writing is enabled,
 * stores each stroke as a list of screen points, and draws them on the GUI in the inverse of the
 * camera background colour. Update reads the touch state each frame. ClickDown opens a stroke,
 * Drag/Stationnary and ClickUp append points, and each of them calls ResetTimer. ResetTimer
 * restarts a one-second coroutine; if no input arrives for that second, the coroutine stops
 * writing and raises EndDrawEvent with the strokes and per-stroke timings. Reset clears the data
 * and turns writing on, which Awake leaves off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DigitRecorder : MonoBehaviour
{

    #region Attributes

    //Component Attached
    [Inject]
    MultiTouchMgr m_TouchMgr;

    //Local Attribute
    public RectTransform areaToWrite;
    bool m_isWritting;
    bool m_firstStrokeDone;
    public float minDistUp = 5.0f;
    public float minDistContinuous = 20.0f;
    public delegate void EndDrawingEventType(List<List<Vector2>> _LLP, List<long> _timeDrawingStrokeInTicks, List<long> _timeBetweenStrokeInTicks, Text _displayText);
    public event EndDrawingEventType EndDrawEvent;
    List<List<Vector2>> m_LLPUnsaved;
    List<long> m_LTimeBetweenStrokeInTicks;
    List<long> m_LTimeDrawingStrokeInTicks;
    public Text displayText;
    Coroutine EndWriteMode;
    Stopwatch m_timerUp;
    Stopwatch m_timerDown;
    Color m_color;

    #endregion

    #region Methods

    void Awake()
    {
        m_LLPUnsaved = new List<List<Vector2>>();
        m_LTimeBetweenStrokeInTicks = new List<long>();
        m_LTimeDrawingStrokeInTicks = new List<long>();
        m_isWritting = false;
        m_firstStrokeDone = false;
        m_timerUp = new Stopwatch();
        m_timerDown = new Stopwatch();
        Color bkColor = Camera.main.backgroundColor;
        // Inverting each channel keeps strokes visible against the background, e.g. a black
        // background (0,0,0) gives white lines.
        m_color = new Color(1.0f - bkColor.r, 1.0f - bkColor.g, 1.0f - bkColor.b, 1.0f);
    }

    void Start()
    {
        useGUILayout = false;
    }

    public void Reset()
    {
        m_LLPUnsaved.Clear();
        m_LTimeBetweenStrokeInTicks.Clear();
        m_LTimeDrawingStrokeInTicks.Clear();
        m_timerUp.Reset();
        m_timerDown.Reset();
        // Writing starts here and stops at the end of CallEndDrawEventIn, so recording resumes
        // only after another Reset.
        m_isWritting = true;
        m_firstStrokeDone = false;
        displayText.text = "";
    }

    void Update()
    {
        if (m_isWritting)
        {
            Vector2 newPnt = Input.mousePosition;
            if (areaToWrite != null && !RectTransformUtility.RectangleContainsScreenPoint(areaToWrite, newPnt))
            {
                // Frames outside the area are skipped entirely, including ClickUp, so such a
                // release neither adds a point nor restarts the timer.
                return;
            }

            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown)
            {
                m_LLPUnsaved.Add(new List<Vector2>());
                m_LLPUnsaved[m_LLPUnsaved.Count - 1].Add(newPnt);
                ResetTimer(true);
                m_firstStrokeDone = true;
            }
            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag || m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Stationnary)
            {
                if (m_LLPUnsaved.Count > 0)
                {
                    var LPnt = m_LLPUnsaved[m_LLPUnsaved.Count - 1];
                    Vector2 lastPnt = LPnt[LPnt.Count - 1];
                    // Points within minDistContinuous (20 by default) of the previous point are
                    // dropped, which thins the stroke.
                    if (Vector2.Distance(newPnt, lastPnt) > minDistContinuous)
                    {
                        m_LLPUnsaved[m_LLPUnsaved.Count - 1].Add(newPnt);
                    }
                }
                // Called on every drag or stationary frame, so the end-of-writing countdown cannot
                // expire while the pen is down.
                ResetTimer(false);
            }
            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp)
            {
                if (m_LLPUnsaved.Count > 0)
                {
                    var LPnt = m_LLPUnsaved[m_LLPUnsaved.Count - 1];
                    if (LPnt.Count > 0)
                    {
                        Vector2 lastPnt = LPnt[LPnt.Count - 1];
                        if (Vector2.Distance(newPnt, lastPnt) > minDistUp)
                        {
                            m_LLPUnsaved[m_LLPUnsaved.Count - 1].Add(newPnt);
                        }
                    }
                }
                ResetTimer(false);
            }
        }
    }

    void ResetTimer(bool newStroke)
    {
        if (EndWriteMode != null)
        {
            StopCoroutine(EndWriteMode);
            m_timerUp.Stop();
            // m_timerUp has run since the last input, so it gives the pause before this stroke,
            // and m_timerDown minus that pause gives the previous stroke's duration. The first
            // ClickDown is excluded because m_firstStrokeDone is set only after this call.
            if (newStroke && m_firstStrokeDone)
            {
                m_LTimeBetweenStrokeInTicks.Add(m_timerUp.ElapsedTicks);
                m_LTimeDrawingStrokeInTicks.Add(m_timerDown.ElapsedTicks - m_timerUp.ElapsedTicks);
                m_timerDown.Reset();
            }
            m_timerUp.Reset();
        }
        EndWriteMode = StartCoroutine(CallEndDrawEventIn(1.0f));
    }

    IEnumerator CallEndDrawEventIn(float time)
    {
        if (!m_timerDown.IsRunning)
        {
            m_timerDown.Start();
        }
        m_timerUp.Start();
        yield return new WaitForSeconds(time);
        m_timerDown.Stop();
        m_isWritting = false;
        // The final stroke's time subtracts time × 10,000,000, which is 10,000,000 for the 1.0
        // call made by ResetTimer, to account for the wait before this line.
        m_LTimeDrawingStrokeInTicks.Add(m_timerDown.ElapsedTicks - (long)(10000000.0f * time));
        // The handler receives the recorder's own lists rather than copies, so a later Reset
        // clears what it received.
        EndDrawEvent(m_LLPUnsaved, m_LTimeDrawingStrokeInTicks, m_LTimeBetweenStrokeInTicks, displayText);
    }

    public List<List<Vector2>> LLP { get { return m_LLPUnsaved; } }

    void OnGUI()
    {
        for (int i = 0; i < m_LLPUnsaved.Count; i++)
        {
            for (int j = 0; j < m_LLPUnsaved[i].Count - 1; j++)
            {
                Vector2 pnt1 = m_LLPUnsaved[i][j];
                Vector2 pnt2 = m_LLPUnsaved[i][j + 1];
                // GUI coordinates run down from the top while Input.mousePosition runs up from the
                // bottom, hence the flip; a one-point stroke draws no segment.
                pnt1.y = Screen.height - pnt1.y;
                pnt2.y = Screen.height - pnt2.y;
                NbrRecoGUIDraw.DrawLine(pnt1, pnt2, 5.0f, m_color);
            }
        }
    }

    #endregion
}
