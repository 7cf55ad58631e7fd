/*
 * Drives one letter-tracing exercise as a small state machine (Empty, PreTutor, Tutor, Finger,
 * Explosion) that ManualUpdate and the touch callbacks advance. StartTutor animates a head along
 * the letter's strokes over time and leaves particle trail objects behind. On the first Tutor
 * frame the finger head is placed at the letter's first spline point. From then on, touch samples
 * push an index along the spline while the tutor animation keeps running. Reaching the last point,
 * or lifting the touch near it, starts the explosion; half a second later the manager reports
 * completion and returns to Empty. SetLetter must run before StartTutor or StartPreTutor, because
 * both read m_CurrentLetter.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;

public class NbrDrawMgr : Touchable
{
    /// <summary>
    /// Used only to add the hint-hand component to this object, so that component's injected fields
    /// are filled.
    /// </summary>
    [Zenject.Inject] private Zenject.IInstantiator instantiator = null;

    /// <summary>
    /// Tutor trail instances in the order they were spawned; GetLPnt turns them into the path the
    /// hint hand follows.
    /// </summary>
    private List<GameObject> m_LGOTutorTrail = new List<GameObject>();
    private List<GameObject> m_LGOFingerTrail = new List<GameObject>();

    /// <summary>
    /// Scales how fast the tutor moves along a stroke; the index maths in UpdateTutor_Stroke
    /// multiplies elapsed time by it.
    /// </summary>
    public float m_Tutor_Speed = 1f;
    [SerializeField]
    private GameObject GOTutorTrail;
    [SerializeField]
    private GameObject GOTutorHead;
    [SerializeField]
    private GameObject GOSubTutorHead;
    [SerializeField]
    private GameObject GOFingerTrail;
    [SerializeField]
    private GameObject GOFingerHead;
    [SerializeField]
    private GameObject GOExplosion;
    [SerializeField]
    private GameObject GODirectory;

    /// <summary>
    /// True until UpdateTutor has stamped the stroke start time. ManualUpdate reads it to run
    /// StartFinger once per tutor run, and the Finger and Explosion branches set it back to true so
    /// the next StartTutor starts timing again.
    /// </summary>
    private bool m_boolFirstFrame = true;

    private const float percentageOfBackwardInAnisoDist = 0.33f;
    [SerializeField]
    private GameObject m_HandTuto;
    [SerializeField]
    private GameObject m_BackGround;

    /// <summary>
    /// The touch tolerance as a fraction of screen height; OnDragFinger multiplies it by
    /// Screen.height, so at 1080 px the tolerance is 108 px.
    /// </summary>
    private float m_DistToFingerInScreenPercent = 0.1f;

    // Sound mgmt
    private AudioSource m_SoundPen;

    /// <summary>
    /// Empty is idle or finished, PreTutor is set up but frozen, Tutor animates the guide while
    /// accepting touch, Finger accepts touch only, and Explosion is the short end phase.
    /// </summary>
    public enum State
    {
        Empty,
        PreTutor,
        Tutor,
        Finger,
        Explosion
    }

    //####################################################################
    //####################################################################
    public State GetState()
    {
        // Polled every frame by NbrDrawTutoHand to decide whether to show or remove the hint.
        return m_State;
    }

    /// <summary>
    /// Returns world positions of every tutor trail instance, so the list grows as the tutor
    /// animation spawns trail points.
    /// </summary>
    public List<Vector3> GetLPnt()
    {
        List<Vector3> lPnt = new List<Vector3>();

        for (int i = 0; i < m_LGOTutorTrail.Count; i++)
        {
            lPnt.Add(m_LGOTutorTrail[i].transform.position);
        }

        return lPnt;
    }

    //####################################################################
    //####################################################################
    private NbrDrawLetter m_CurrentLetter = null;

    private float m_TimeStart = -1;

    private bool m_AnimTutorIsFinished = false;
    private int m_Tutor_CurrentStroke = 0;
    private float m_Tutor_TimeStartStroke = 0;
    private bool m_Tutor_BetweenStroke = false;

    private bool m_DoFinger = false;
    private int m_Finger_CurrentPoint = -1;

    /// <summary>
    /// int.MaxValue means there is no number to pronounce; the start action of the explosion series
    /// checks for it.
    /// </summary>
    private int m_ValueToPronounce = int.MaxValue;


    private ActionMgr m_ActMgr = new ActionMgr();
    private Vector3 m_LastMousePos;

    private Color m_Color = Color.red;

    private State m_State = State.Empty;
    private bool m_IsComplete = false;
    private float m_Tutor_LastTimeInStroke = 0f;

    List<Vector3> m_LPointMouse = new List<Vector3>();


    //####################################################################
    //####################################################################
    public bool IsComplete()
    {
        // Becomes true only when the explosion phase ends; SetLetter resets it to false.
        return m_IsComplete;
    }

    /// <summary>
    /// Hides the head and trail objects because they act as templates: their instances are copied
    /// from them and then switched on one by one.
    /// </summary>
    private void Start()
    {
        m_ActMgr.Start();
        ShowParticleTutor(false);
        GOTutorHead.SetActive(false);
        GOTutorTrail.SetActive(false);
        ShowParticleFinger(false);
        GOFingerHead.SetActive(false);
        GOFingerTrail.SetActive(false);
        ShowParticleExplosion(false);

        GameObject fingerTrail = Instantiate(GOFingerTrail);
        fingerTrail.transform.parent = GODirectory.transform;
        fingerTrail.SetActive(false);

        GameObject tutorTrail = Instantiate(GOTutorTrail);
        tutorTrail.transform.parent = GODirectory.transform;
        tutorTrail.SetActive(false);
    }

    /// <summary>
    /// Advances the state machine by one frame, then steps the queued actions, such as the
    /// end-of-drawing series, after the state logic.
    /// </summary>
    public override void ManualUpdate()
    {
        base.ManualUpdate();

        if (m_State == State.PreTutor)
        {

        }
        else if (m_State == State.Tutor)
        {
            // Captured before UpdateTutor clears m_boolFirstFrame, so the finger can be started on
            // exactly the first Tutor frame.
            bool saveFirstFrame = m_boolFirstFrame;

            if (!UpdateTutor())
                EndTutor();

            // Touch tracking starts alongside the tutor animation rather than after it, so the
            // player may trace while the guide is still drawing.
            if (saveFirstFrame)
            {
                GOTutorHead.SetActive(false);
                StartFinger();
            }
            UpdateFinger();
        }
        else if (m_State == State.Finger)
        {
            UpdateFinger();
            // Keeps the flag set so a later StartTutor goes through the first-frame initialisation
            // again.
            m_boolFirstFrame = true;

           
        } 
        else if (m_State == State.Explosion)
        {
            // The Explosion state lasts 0.5 s from StartExplosion's timestamp before completion is
            // reported.
            if(Time.time > m_TimeStart + .5f)
            {
                m_IsComplete = true;
                EndExplosion();
            }
                
   

            m_boolFirstFrame = true;
        }

        m_ActMgr.Update();
    }

    /// <summary>
    /// Touch input is ignored in PreTutor, Empty and Explosion. Seeding the last position first
    /// makes the first swept segment start where the touch went down.
    /// </summary>
    public override void OnTouchDown()
    {
        base.OnTouchDown();

        if (m_State == State.Finger || m_State == State.Tutor)
        {
            m_LastMousePos = GetMyTouchPosition();
            OnEvtFinger();
        }
    }

    public override void OnDrag()
    {
        base.OnDrag();

        if (m_State == State.Finger || m_State == State.Tutor)
        {
            // Starts the looping pen sound only once per drag, since it is skipped while a sound
            // is already held.
            if(m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag && m_SoundPen == null)
            {
                m_SoundPen = SoundMgr.PlaySoundOnCam("Sound/INGAME_Loop_finger", 1f, true);
            }
            OnEvtFinger();
        }



        // Stops the pen sound when a drag sample has just finished the letter.
        if (PlayerHasFinishedDrawing() && m_SoundPen != null)
        {
            Destroy(m_SoundPen.gameObject);

        }

    }
    public override void OnStationnary()
    {
        base.OnStationnary();

        // The pen sound plays only while the finger is moving; it is removed as soon as the touch
        // rests.
        if(m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Stationnary && m_SoundPen != null)
        {
            Destroy(m_SoundPen.gameObject);
        }
    }

    public override void OnTouchUp()
    {
        base.OnTouchUp();

        if(m_SoundPen != null)
        {
            Destroy(m_SoundPen.gameObject);
        }

        // Lifting the touch counts as finished when it is within 4 points of the end. With 60
        // spline points, index 56 or more starts the explosion.
        if (m_State == State.Finger && m_Finger_CurrentPoint >= m_CurrentLetter.GetNbSplinePnt()-4)
            StartExplosion();
    }

    /// <summary>
    /// Any sample that reaches the final spline point makes OnDragFinger return false and ends the
    /// drawing, in Tutor as well as Finger state.
    /// </summary>
    private void OnEvtFinger()
    {
        Vector3 newPos = GetMyTouchPosition();
        m_DoFinger = OnDragFinger(newPos);
        m_LastMousePos = newPos;
        if (!m_DoFinger)
            StartExplosion();
    }

    /// <summary>
    /// Call before StartTutor, StartPreTutor or StartFinger; the sizes are only passed on to
    /// SetColor.
    /// </summary>
    public void SetLetter(NbrDrawLetter _Letter, Color _col, int _valueToPronounce = int.MaxValue, float _tutorSize = 0, float _fingerSize = 0)
    {
        m_CurrentLetter = _Letter;
        m_ValueToPronounce = _valueToPronounce;
        SetColor(_col, _tutorSize, _fingerSize);

        m_IsComplete = false;
    }

    /// <summary>
    /// Tints the template particle systems, so every trail instance copied from them afterwards
    /// starts in the new colour, then gives the same colour to the letter's strokes and tutor.
    /// </summary>
    private void SetColor(Color _col, float _tutorSize, float _fingerSize)
    {
        m_Color = _col;
        var temp = GOFingerHead.GetComponent<ParticleSystem>().main;
        temp.startColor = m_Color;

        var tempt = GOTutorHead.GetComponent<ParticleSystem>().main;
        tempt.startColor = m_Color;

        var tempst = GOSubTutorHead.GetComponent<ParticleSystem>().main;
        tempst.startColor = m_Color;

        var temptt = GOTutorTrail.GetComponent<ParticleSystem>().main;
        temptt.startColor = m_Color;

        var tempft = GOFingerTrail.GetComponent<ParticleSystem>().main;
        tempft.startColor = m_Color;


        m_CurrentLetter.SetAllStrokeColor(_col);
        m_CurrentLetter.SetAllTutorColor(_col);
    }

    private void ShowParticleTutor(bool _B)
    {
    }

    private void ClearParticleTutor()
    {
        GOTutorHead.GetComponent<ParticleSystem>().Clear();

        for (int i = 0; i < m_LGOTutorTrail.Count; i++)
        {
            Destroy(m_LGOTutorTrail[i]);
        }
        m_LGOTutorTrail.Clear();
    }

    /// <summary>
    /// Trail instances are parented to GODirectory and placed in its local space, so they move with
    /// that container.
    /// </summary>
    private void AddParticleTutorTrail(Vector3 _Where, Color _col)
    {
        GameObject newPart = Instantiate<GameObject>(GOTutorTrail);
        newPart.transform.SetParent(GODirectory.transform);
        newPart.transform.localPosition = _Where;
        newPart.SetActive(true);
        m_LGOTutorTrail.Add(newPart);
    }

    private void ShowParticleFinger(bool _B)
    {
    }

    private void ClearParticleFinger()
    {
        GOFingerHead.GetComponent<ParticleSystem>().Clear();

        for (int i = 0; i < m_LGOFingerTrail.Count; i++)
        {
            Destroy(m_LGOFingerTrail[i]);
        }
        m_LGOFingerTrail.Clear();
    }

    private void AddParticleFingerTrail(Vector3 _Where, Color _Col)
    {
        GameObject newPart = Instantiate<GameObject>(GOFingerTrail);
        newPart.transform.SetParent(GODirectory.transform);
        newPart.transform.localPosition = _Where;
        newPart.SetActive(true);
        m_LGOFingerTrail.Add(newPart);
    }

    private void ShowParticleExplosion(bool _B)
    {
        if (GOExplosion != null)
            GOExplosion.SetActive(_B);
    }

    /// <summary>
    /// Lifts a 2D letter point to z = -1; callers subtract further (trails and the finger head
    /// reach -3) to layer them in depth.
    /// </summary>
    private Vector3 SetZ(Vector2 _P)
    {
        return (Vector3)_P + Vector3.back;
    }

    //####################################################################
    //####################################################################
    public void StartPreTutor()
    {
        // Does the full tutor setup, hand included, and then parks the state in PreTutor, so
        // ManualUpdate does nothing until StartTutor is called again.
        StartTutor();
        m_State = State.PreTutor;

    }

    public void StartTutor()
    {
        // 1) Setup the head to the right position
        Color firstCol = Color.white;
        // The head starts at the first tutor point, while trails are spawned from spline points.
        GOTutorHead.transform.localPosition = SetZ(m_CurrentLetter.GetFirstTutorPnt(ref firstCol));

        GOTutorHead.SetActive(true);

        // 2) Add the first trail
        Vector3 fistPosTrail = SetZ(m_CurrentLetter.GetFirstSplinePnt(ref firstCol));
        AddParticleTutorTrail(fistPosTrail, firstCol);

        m_State = State.Tutor;
        m_AnimTutorIsFinished = false;
        m_TimeStart = Time.time;
        ShowParticleTutor(false);

        ClearParticleTutor();
        ShowParticleFinger(false);
        ClearParticleFinger();

        // Restarts the animation from stroke 0 and not in a pause.
        m_Tutor_CurrentStroke = 0;
        m_Tutor_BetweenStroke = false;

        ShowParticleExplosion(false);

        if (m_HandTuto != null)
        {
            // Attaches a new hint-hand component to this object on each call while a hand object
            // is assigned.
            var tutoHand = instantiator.InstantiateComponent<NbrDrawTutoHand>(gameObject);

            tutoHand.m_KLAD = this;
            tutoHand.m_Hand = m_HandTuto;

        }
    }

    /// <summary>
    /// Clamp(-3, 0, 9) gives 0 and Clamp(12, 0, 9) gives 9.
    /// </summary>
    private int Clamp(int value, int min, int max)
    {
        return Mathf.Min(Mathf.Max(value, min), max);
    }

    /// <summary>
    /// Maps time in the stroke to a point index as round(t * count * speed * strokeCount). With 50
    /// points, speed 1 and 2 strokes, t = 0.25 s gives index 25, so each stroke lasts
    /// 1/(speed*strokeCount) s. Returns true while the tutor-point index has not reached its last
    /// point.
    /// </summary>
    private bool UpdateTutor_Stroke(int NumInLStroke, float TimeInStroke, float LastTimeInStroke)
    {
        float DeltaTime = (TimeInStroke - LastTimeInStroke);

        if (DeltaTime > 0.05f)
        {
            // 1) Compute for 1/2 step

            int NbStep = Mathf.FloorToInt(DeltaTime / 0.05f);
            // Frames longer than 0.05 s are split so the trail has no gaps. For a 0.12 s delta,
            // NbStep is 2 and NewStep is 0.04, so trails are tested at last+0.04 and last+0.08.
            float CurrentTime = LastTimeInStroke;
            float NewStep = DeltaTime / (NbStep + 1);
            for (int i = 0; i < NbStep; i++)
            {
                CurrentTime += NewStep;
                int NbSplinePnt = m_CurrentLetter.GetNbSplinePntInStroke(NumInLStroke);
                int NewSplinePnt = Mathf.RoundToInt(CurrentTime * NbSplinePnt * m_Tutor_Speed * m_CurrentLetter.GetNbStroke());
                int LastSplinePnt = Mathf.RoundToInt(LastTimeInStroke * NbSplinePnt * m_Tutor_Speed * m_CurrentLetter.GetNbStroke());

                NewSplinePnt = Clamp(NewSplinePnt, 0, NbSplinePnt - 1);
                LastSplinePnt = Clamp(LastSplinePnt, 0, NbSplinePnt - 1);

                if (NewSplinePnt != LastSplinePnt)
                {
                    Vector3 NewPos = m_CurrentLetter.GetSplinePntInStroke(NumInLStroke, NewSplinePnt);
                    Vector3 LastPos = m_CurrentLetter.GetSplinePntInStroke(NumInLStroke, LastSplinePnt);
                    float distPoints = Vector2.Distance(NewPos, LastPos);
                    // A trail is only spawned once the head has moved at least the letter's
                    // spacing. LastTimeInStroke moves only then, so short moves build up until
                    // they cross it.
                    if (distPoints >= m_CurrentLetter.LengthBetweenPointsTutor)
                    {
                        // 1) Tutor Head position
                        GOTutorHead.transform.localPosition = SetZ(NewPos);

                        // 2) Tutor Trail + color
                        Vector3 halfNewPos = SetZ(m_CurrentLetter.GetSplinePntInStroke(NumInLStroke, NewSplinePnt));
                        Color colTrail = m_CurrentLetter.GetStrokeColor(NumInLStroke);
                        halfNewPos += Vector3.back * 2;
                        AddParticleTutorTrail(halfNewPos, colTrail);

                        // 3) Tutor Head color
                        ParticleSystem.MainModule temp = GOTutorHead.GetComponent<ParticleSystem>().main;
                        temp.startColor = colTrail;

                        ParticleSystem.MainModule tempS = GOSubTutorHead.GetComponent<ParticleSystem>().main;
                        tempS.startColor = colTrail;

                        LastTimeInStroke = CurrentTime;
                    }
                }
            }
        }


        {
            // This last step uses the tutor-point list, not the spline list, to set the head at
            // the frame's actual time. Its index count also decides when the stroke is over.
            int NbSplinePnt = m_CurrentLetter.GetNbTutorPntInStroke(NumInLStroke);
            int NewSplinePnt = Mathf.RoundToInt(TimeInStroke * NbSplinePnt * m_Tutor_Speed * m_CurrentLetter.GetNbStroke());
            int LastSplinePnt = Mathf.RoundToInt(LastTimeInStroke * NbSplinePnt * m_Tutor_Speed * m_CurrentLetter.GetNbStroke());

            NewSplinePnt = Clamp(NewSplinePnt, 0, NbSplinePnt - 1);
            LastSplinePnt = Clamp(LastSplinePnt, 0, NbSplinePnt - 1);

            if (NewSplinePnt != LastSplinePnt)
            {
                // 1) Tutor Head position
                Vector3 newPos = SetZ(m_CurrentLetter.GetTutorPntInStroke(NumInLStroke, NewSplinePnt));
                GOTutorHead.transform.localPosition = newPos;

                // 2) Tutor Trail + color
                Color col = m_CurrentLetter.GetTutorColor(NumInLStroke);
                newPos += Vector3.back * 2;
                AddParticleTutorTrail(newPos, col);
            }

            return NewSplinePnt < NbSplinePnt - 1;
        }
    }

    private bool UpdateTutor()
    {
        // 1) Init
        if (m_boolFirstFrame)
        {
            m_Tutor_TimeStartStroke = Time.time;
            m_boolFirstFrame = false;
        }

        // 2) At first, wait a little and continue
        float currentTime = Time.time - m_Tutor_TimeStartStroke;
        // After a stroke ends, the head pauses for 0.1 s before the next stroke's clock restarts.
        if (m_Tutor_BetweenStroke)
        {
            if (currentTime > 0.1f)
            {
                m_Tutor_TimeStartStroke = Time.time;
                m_Tutor_BetweenStroke = false;
            }
        }
        else
        {

            // 2) Move over the strokes
            if (!UpdateTutor_Stroke(m_Tutor_CurrentStroke, currentTime, m_Tutor_LastTimeInStroke))
            {
                // End of the stroke

                ShowParticleTutor(false);
                // When the last stroke finishes, UpdateTutor returns false and ManualUpdate calls
                // EndTutor.
                m_Tutor_CurrentStroke++;
                if (m_Tutor_CurrentStroke >= m_CurrentLetter.GetNbStroke())
                {
                    return false;
                }

                // We begin the next one
                m_Tutor_TimeStartStroke = Time.time;
                m_Tutor_BetweenStroke = true;
            }
            else
            {
                // just animate it a bit.
                if (Time.time > m_Tutor_TimeStartStroke + 0.05f)
                {
                    ShowParticleTutor(true);
                }
            }
        }

        // The time is stored each frame so the next UpdateTutor_Stroke call can measure its delta
        // from it.
        m_Tutor_LastTimeInStroke = currentTime;

        return true;
    }

    /// <summary>
    /// Leaves touch tracking running; the finger head and its progress are kept, and only the tutor
    /// stops.
    /// </summary>
    private void EndTutor()
    {
        m_AnimTutorIsFinished = true;
        ShowParticleTutor(false);
        m_Tutor_LastTimeInStroke = 0f;
        m_State = State.Finger;
    }

    public bool IsAnimTutorFinished()
    {
        return m_AnimTutorIsFinished;
    }

    //####################################################################
    //####################################################################
    public void StartFinger()
    {
        // Puts the finger head on the first spline point at z = -3 and resets progress to index 0.
        Color firstCol = Color.black;
        Vector2 firstPnt = m_CurrentLetter.GetFirstSplinePnt(ref firstCol);
        GOFingerHead.transform.localPosition = new Vector3(firstPnt.x, firstPnt.y, -3);
        GOFingerHead.SetActive(true);
        AddParticleFingerTrail(SetZ(firstPnt), firstCol);

        m_Finger_CurrentPoint = 0;
        m_TimeStart = Time.time;

        ComputeFingerHeadOrientation(m_Finger_CurrentPoint, firstPnt, ref firstCol);
    }

    /// <summary>
    /// A frame where no time has passed since m_TimeStart does nothing.
    /// </summary>
    private void UpdateFinger()
    {
        float currentTime = Time.time - m_TimeStart;

        // This avoid to waste too much stuffs.
        if (currentTime == 0)
            return;

        ShowParticleFinger(true);
    }

    private float FindDistanceToSegment2D(Vector2 pt, Vector2 p1, Vector2 p2, out Vector2 closest)
    {

        // Projects pt onto the segment and clamps the parameter to 0..1. For p1 (0,0), p2 (10,0)
        // and pt (4,3), t is 0.4, so closest is (4,0) and the distance is 3.
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        if ((dx == 0f) && (dy == 0f))
        {
            // It's a point not a line segment.
            closest = p1;
            return Vector2.Distance(pt, p1);
        }

        // Calculate the t that minimizes the distance.
        float t = ((pt.x - p1.x) * dx + (pt.y - p1.y) * dy) / (dx * dx + dy * dy);

        // See if this represents one of the segment's
        // end points or a point in the middle.
        if (t < 0)
        {
            closest = p1;
        }
        else if (t > 1)
        {
            closest = p2;
        }
        else
        {
            closest = new Vector2(p1.x + t * dx, p1.y + t * dy);
        }

        return Vector2.Distance(pt, closest);
    }

    /// <summary>
    /// Reports a turn of 90 degrees or sharper at any of the next _NbInFront points. A straight run
    /// gives a negative dot, while a right angle gives 0 and a reversal a positive dot.
    /// </summary>
    private bool IsACornerInFront(int _Finger_CurrentPoint, int _NbInFront)
    {
        Color colPlaceHolder1 = Color.black;

        for (int i = _Finger_CurrentPoint; i < _Finger_CurrentPoint + _NbInFront; i++)
        {
            Vector2 previousP = m_CurrentLetter.GetSplinePnt(i - 1, ref colPlaceHolder1);
            Vector2 currentP = m_CurrentLetter.GetSplinePnt(i, ref colPlaceHolder1);
            Vector2 nextP = m_CurrentLetter.GetSplinePnt(i + 1, ref colPlaceHolder1);


            if (Vector2.Dot(currentP - previousP, currentP - nextP) >= 0f)
                return true;
        }

        return false;
    }


    /// <summary>
    /// Compares the swept touch segment with the next target point in screen space. It loops so one
    /// fast sample can pass several points, and returns false only when the last point is reached.
    /// </summary>
    private bool OnDragFinger(Vector3 _Where)
    {
        bool advanced = true;
        //////////////////
        //////////////////
        Vector3 start = m_LastMousePos;
        Vector3 end = _Where;

        // Only the 20 most recent samples are kept; OnDrawGizmos draws them.
        m_LPointMouse.Add(_Where);


        if (m_LPointMouse.Count > 20)
        {
            m_LPointMouse.RemoveAt(0);
        }

        while (advanced)
        {
            advanced = false;

            Color placeHolder = Color.black;
            Vector3 a1 = SetZ(m_CurrentLetter.GetSplinePnt(m_Finger_CurrentPoint, ref placeHolder));

            // The target spline point is converted from local space to world space and then to
            // screen space so it can be compared with touch positions.
            Vector3 wp = transform.TransformPoint(a1);
            Vector3 wpMouse = Camera.main.WorldToScreenPoint(wp);

            end.z = start.z;
            float distTH = m_DistToFingerInScreenPercent * Screen.height;

            wpMouse.z = start.z;

            bool goodDistance = false;
            if (m_Finger_CurrentPoint == 0)
            {
                // The first point only needs the swept segment to pass within the tolerance.
                goodDistance = GeometryUtil.DistPntSegment((Vector2)wpMouse, (Vector2)start, (Vector2)end) < distTH;
            }
            else
            {
                Vector2 projected;
                if (FindDistanceToSegment2D(wpMouse, start, end, out projected) < distTH)
                {
                    // When a sharp turn is within the next 10 points, closeness alone is enough.
                    if (IsACornerInFront(m_Finger_CurrentPoint, 10))
                    {
                        goodDistance = true;
                    }
                    else
                    {
                        //Back track
                        Vector3 a0 = SetZ(m_CurrentLetter.GetSplinePnt(m_Finger_CurrentPoint - 1, ref placeHolder));

                        // Otherwise the touch must move the right way: measured from the previous
                        // point, its projection on the segment to the target must cover at least
                        // 10% of that segment's length, which stops backward strokes from
                        // advancing.
                        Vector3 wp0 = transform.TransformPoint(a0);
                        Vector3 wpMouse0 = Camera.main.WorldToScreenPoint(wp0);

                        Vector2 dirMouse = (Vector2)(end - wpMouse0);
                        Vector2 dirFinger2 = (Vector2)(wpMouse - wpMouse0);

                        goodDistance = Vector2.Dot(dirMouse, dirFinger2) >= dirFinger2.magnitude * dirFinger2.magnitude * 0.1f;
                    }

                    // Later checks in this sample measure from the closest point already reached,
                    // not from the previous touch position.
                    start = projected;
                }
                else
                {
                    goodDistance = false;
                }
            }

            if (goodDistance)
            {
                m_Finger_CurrentPoint++;
                if (m_Finger_CurrentPoint >= m_CurrentLetter.GetNbSplinePnt())
                {
                    m_Finger_CurrentPoint = m_CurrentLetter.GetNbSplinePnt() - 1;
                }

                Vector2 newPntHead = m_CurrentLetter.GetSplinePnt(m_Finger_CurrentPoint, ref placeHolder);
                Vector3 newPosHead = SetZ(newPntHead);
                // The finger head sits 2 units further back than SetZ, at z = -3.
                newPosHead.z -= 2;
                GOFingerHead.transform.localPosition = newPosHead;

                ComputeFingerHeadOrientation(m_Finger_CurrentPoint, newPntHead, ref placeHolder);

                AddParticleFingerTrail(newPosHead, placeHolder);

                // The head and trail are updated before returning false, so the caller's
                // StartExplosion follows the final point.
                if (m_Finger_CurrentPoint >= m_CurrentLetter.GetNbSplinePnt() - 1)
                {
                    return false;
                }
                else
                {
                    advanced = true;
                }

            }

        }


        return true;
    }

    private void ComputeFingerHeadOrientation(int _finger_CurrentPoint, Vector2 _currentPnt, ref Color _colPnt)
    {
        Vector2 dirPntOrientation = m_CurrentLetter.GetSplinePntOrientation(_finger_CurrentPoint);
        // atan2(-x, y) makes the head's local up axis follow the path direction: (0,1) gives 0
        // degrees and (1,0) gives -90 degrees.
        float fAngle = Mathf.Atan2(-dirPntOrientation.x, dirPntOrientation.y) * Mathf.Rad2Deg;
        GOFingerHead.transform.rotation = Quaternion.AngleAxis(fAngle, Vector3.forward);
        return;
    }

    public bool PlayerHasFinishedDrawing()
    {
        return m_State == State.Explosion || m_State == State.Empty;
    }

    private void StartExplosion()
    {
        // m_TimeStart is reused here as the start of the 0.5 s end phase checked in ManualUpdate.
        m_TimeStart = Time.time;
        m_State = State.Explosion;

        GOFingerHead.SetActive(false);
        // Without an explosion prefab, the phase ends at once and completion is reported right
        // away.
        bool hasExplosion = GOExplosion != null;
        if (hasExplosion)
        {

            GameObject GOExpl = Instantiate<GameObject>(GOExplosion);
            GOExpl.transform.parent = GODirectory.transform;
            GOExpl.transform.localPosition = SetZ(Vector2.zero);

            ParticleSystem.MainModule temp = GOExpl.GetComponent<ParticleSystem>().main;
            temp.startColor = m_Color;

            GOExpl.SetActive(true);
            GOExpl.GetComponent<TimedAutodestroy>().enabled = true;
        }
        else
        {
            EndExplosion();
            m_IsComplete = true;
        }




        // Queued so the number is spoken first, then a 0.15 s wait when there is an explosion, and
        // then the trails are removed.
        ActionSerie newSerie = new ActionSerie();

        ActionDelegate newAD = new ActionDelegate();
        newAD.StartActionEvent += () => { if (m_ValueToPronounce != int.MaxValue) NbrSoundMgr.PlayNumber(m_ValueToPronounce, NbrSoundMgr.Option.WIN); };
        newSerie.AddAction(newAD);



        if (hasExplosion) newSerie.AddAction(new ActionWait(0.15f));

        newSerie.AddAction(ComputEndAction());

        m_ActMgr.Add(newSerie);
    }

    //################################
    private void EndExplosion()
    {
        // Moves to Empty, which PlayerHasFinishedDrawing also treats as finished.
        ShowParticleExplosion(false);
        m_TimeStart = Time.time;
        m_State = State.Empty;
    }

    private ActionBase ComputEndAction()
    {
        // Destroys the trail instances when the queued action starts; the lists themselves are
        // left as they are.
        ActionDelegate effect = new ActionDelegate();
        effect.StartActionEvent += () =>
        {
            GOTutorHead.SetActive(false);
            for (int i = 0; i < m_LGOTutorTrail.Count; i++)
            {
                Destroy(m_LGOTutorTrail[i]);
            }
            for (int i = 0; i < m_LGOFingerTrail.Count; i++)
            {
                Destroy(m_LGOFingerTrail[i]);
            }
        };

        return effect;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Touch samples are treated as screen positions and converted to world space to be drawn.
        foreach(Vector3 p in m_LPointMouse)
        {
            Gizmos.DrawSphere(Camera.main.ScreenToWorldPoint(p), 0.1f);
        }
    }
}
