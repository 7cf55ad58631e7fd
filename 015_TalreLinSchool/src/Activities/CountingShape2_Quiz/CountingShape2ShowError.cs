/*
 * Plays the correction sequence for a counting answer using five number boxes found under a
 * resolution object. After StartStateShowBar, the sequence moves through the states in order:
 * ShowBar slides boxes 0 and 1 up; ShowGoodAnswer flies a card carrying the correct number onto
 * box 1 and fills boxes 0 and 1; ShowBar2 slides boxes 2 to 4 up; ShowChildAnswer moves each
 * counted object into boxes 2 to 4; Comparison holds for 2 s. It then returns to Invisible. Each
 * state waits for the ActionMgr queue to empty, or for a timer, before the next one starts. The
 * caller must call Update every frame and polls IsFinished.
 */
using TalreLin.School.Activities.CountingShape_Quiz;
using TalreLin.School.Core.Tools.NumBox;
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape2_Quiz
{
    public class CountingShape2ShowError
    {
        private enum State
        {
            Invisible,
            ShowBar,
            ShowChildAnswer,
            ShowBar2,
            ShowGoodAnswer,
            Comparison,
            Ending,
        };

        /// <summary>
        /// Box slots 0 and 1 hold the correct answer. Slots 2, 3 and 4 hold the child's answer in
        /// groups of ten.
        /// </summary>
        readonly private GameObject[] m_ABoite = new GameObject[5];

        private State m_State;

        readonly private ActionMgr m_ActionMgr = new ActionMgr();

        private int m_ChildAnswer;
        private int m_GoodAnswer;
        private float m_StartTime;
        private int m_NbBar;
        private int m_NbBarChild;

        private GameObject m_TheCard;
        private Vector3 m_CardStartPos;
        private Vector3 m_CardEndPos;
        private Vector3 m_CardStartScale;
        private Vector3 m_CardEndScale;

        private bool m_HasDoneSoundPuuu;

        private readonly float targetOffsetY = -5.0f;

        private CountingShape2Game m_CountingShape2Game;

        /// <summary>
        /// The resolution object must have children named NumBoxSgl0 to NumBoxSgl4. Transform.Find
        /// returns null for a missing child, and the .gameObject access then throws.
        /// </summary>
        public void Init(CountingShape2Game _CountingShapeGame, GameObject _ReslutionObject)
        {
            m_CountingShape2Game = _CountingShapeGame;

            for (int i = 0; i < 5; ++i)
            {
                m_ABoite[i] = _ReslutionObject.transform.Find("NumBoxSgl" + i.ToString()).gameObject;
                m_ABoite[i].gameObject.DestroyAll<BoxCollider>();
            }

            HideAllBoite();
            m_ActionMgr.Start();
        }

        private void HideAllBoite()
        {
            for (int i = 0; i < m_ABoite.Length; i++)
            {
                Vector3 l_Pos = m_ABoite[i].transform.position;
                l_Pos.y = -22.0f;
                m_ABoite[i].transform.position = l_Pos;
            }
        }

        public void Update()
        {
            // The queued actions are advanced before the state checks. Because the checks are
            // separate ifs in order, ShowBar can hand over to ShowGoodAnswer and that state's
            // update can run in the same frame. ShowBar2 comes after ShowChildAnswer in the
            // checks, so its hand-over to ShowChildAnswer waits one frame.
            m_ActionMgr.Update();

            // Error Gestion
            if (m_State == State.ShowBar)
            {
                UpdateStateShowBar();
            }
            
            if (m_State == State.ShowChildAnswer)
            {
                UpdateShowChildAnswer();
            }

            if (m_State == State.ShowBar2)
            {
                UpdateStateShowBar2();
            }

            if (m_State == State.ShowGoodAnswer)
            {
                UpdateShowGoodAnswer();
            }

            if (m_State == State.Comparison)
            {
                UpdateComparison();
            }
        }

        private void StartState( State _State )
        {
            m_State = _State;
            m_StartTime = Time.time;
        }

        /// <summary>
        /// Invisible is the enum's first value and therefore the default, so this returns true
        /// before any sequence has started.
        /// </summary>
        public bool IsFinished()
        {
            return m_State == State.Invisible;
        }

        /// <summary>
        /// Example: a child answer of 23 against a correct answer of 12 gives m_NbBar 2 (since 23
        /// &gt; 10) and m_NbBarChild 3, so all five boxes are active. Answers of 5 and 8 give 1 bar
        /// each, so only boxes 1 and 2 are active.
        /// </summary>
        public void StartStateShowBar( int ChildAnswer, int GoodAnswer)
        {
            m_ChildAnswer = ChildAnswer;
            m_GoodAnswer = GoodAnswer;

            StartState(State.ShowBar);

            if( Mathf.Max(m_ChildAnswer, m_GoodAnswer) > 10 )
            {
                m_NbBar = 2;
            }
            else
            {
                m_NbBar = 1;
            }
            m_NbBarChild = m_NbBar;
            if (m_ChildAnswer > 20)
            {
                m_NbBarChild = 3;
            }

            // All boxes are dropped to local y = -22 and cleared before any of them moves. Boxes 0
            // and 3 appear only for two bars, box 4 only for three child bars, and boxes 1 and 2
            // always appear.
            for (int i = 0; i < m_ABoite.Length; i++)
            {
                Vector3 pos = m_ABoite[i].transform.localPosition;
                pos.y = -22.0f;
                m_ABoite[i].transform.localPosition = pos;
                if ( i == 4)
                {
                    m_ABoite[i].SetActive(m_NbBarChild == 3);
                }
                if( i == 0 || i == 3)
                {
                    m_ABoite[i].SetActive(m_NbBar == 2);
                }
                if (i == 1 || i == 2)
                {
                    m_ABoite[i].SetActive(true);
                }

                m_ABoite[i].GetComponent<NumBox>().SetValue(0,-1);
            }

            // Only boxes 0 and 1 rise here, each after 0.3 s and over 0.6 s. The rest wait for
            // ShowBar2.
            for (int i = 0; i < 2; ++i)
            {
                Vector3 l_Pos = m_ABoite[i].transform.position;
                l_Pos.y = targetOffsetY;
                ActionSerie as1 = new ActionSerie();
                if (i < 2)
                {
                    as1.AddAction(new ActionWait(0.3f));
                }
                as1.AddAction(new ActionMoveGameObject(m_ABoite[i], VALROVIA.Core.Math.Ease.CubicInOut, l_Pos, 0.6f));
                m_ActionMgr.Add(as1);
            }
        }

        /// <summary>
        /// An empty action queue means both slides are done, which leads into the card animation.
        /// </summary>
        public void UpdateStateShowBar()
        {
            if( m_ActionMgr.GetNbAction() == 0 )
            {
                StartStateShowGoodAnswer();
                return;
            }
        }

        public void StartStateShowBar2()
        {
            StartState(State.ShowBar2);

            // Boxes 2 to 4 rise to the same y whether or not they are active; inactive boxes stay
            // hidden.
            for (int i = 2; i < m_ABoite.Length; ++i)
            {
                Vector3 l_Pos = m_ABoite[i].transform.position;
                l_Pos.y = targetOffsetY;

                ActionSerie as1 = new ActionSerie();
                if (i < 2)
                {
                    as1.AddAction(new ActionWait(0.3f));
                }
                as1.AddAction(new ActionMoveGameObject(m_ABoite[i], VALROVIA.Core.Math.Ease.CubicInOut, l_Pos, 0.6f));
                m_ActionMgr.Add(as1);
            }
        }

        public void UpdateStateShowBar2()
        {
            if (m_ActionMgr.GetNbAction() == 0)
            {
                StartStateShowChildAnswer();
                return;
            }
        }

        /// <summary>
        /// A fresh copy of the game's number prefab serves as the card, so the original stays in
        /// place. The copy is destroyed at the end of Comparison.
        /// </summary>
        void StartStateShowGoodAnswer()
        {
            StartState(State.ShowGoodAnswer);

            GameObject l_NumberPrefab = m_CountingShape2Game.m_NumberToCount.gameObject;
            m_TheCard = m_CountingShape2Game.instantiator.InstantiatePrefab(l_NumberPrefab);
            // A fraction question leaves the number to count hidden and unset.
            m_TheCard.SetActive(true);
            m_TheCard.GetComponent<CountingShapeShowNum>().SetNumber(m_GoodAnswer);

            m_TheCard.transform.position = l_NumberPrefab.transform.position;
            m_CardStartPos = l_NumberPrefab.transform.position + new Vector3(0.0f, 0.0f, -0.1f);
            // The card ends slightly right of and below box 1, slightly closer on z, and at half
            // the prefab's scale.
            m_CardEndPos = m_ABoite[1].transform.position + new Vector3(1.0f, -0.5f, -0.2f);
            m_CardStartScale = l_NumberPrefab.transform.localScale;
            m_CardEndScale = m_CardStartScale * 0.50f;
        }

        /// <summary>
        /// Animates the card over 1 s using Time.time against the state's start time rather than
        /// the action queue.
        /// </summary>
        void UpdateShowGoodAnswer()
        {
            float l_Elapsed = Time.time - m_StartTime;
            float l_MvtDuration = 1.0f;

            if (l_Elapsed < l_MvtDuration)
            {
                float l_Elapsed01 = l_Elapsed / l_MvtDuration;

                Vector3 l_MvtPos = m_CardStartPos;

                float l_MvtX = m_CardEndPos.x - m_CardStartPos.x;
                l_MvtPos.x = VALROVIA.Core.Math.Easing.CubicInOut(l_Elapsed01, m_CardStartPos.x, l_MvtX, l_MvtDuration);

                float l_MvtX2 = m_CardEndPos.x - m_CardStartPos.x;
                float l_MvtY = m_CardEndPos.y - m_CardStartPos.y;
                // y follows a straight line plus a triangular arc that peaks at the halfway point
                // at half the horizontal distance. Moving from x = 0 to x = 4 lifts the card 2
                // units at t = 0.5, and the arc returns to 0 at t = 0 and t = 1.
                l_MvtPos.y = VALROVIA.Core.Math.Easing.Linear(l_Elapsed01, m_CardStartPos.y, l_MvtY, l_MvtDuration) +
                            l_MvtX2 * 0.5f * (1.0f - Mathf.Abs(l_Elapsed01 - (l_MvtDuration * 0.5f)) / (l_MvtDuration * 0.5f));

                m_TheCard.transform.position = l_MvtPos;

                m_TheCard.transform.localScale = (1-l_Elapsed01) * m_CardStartScale + l_Elapsed01 * m_CardEndScale;
                return;
            }

            m_TheCard.transform.position = m_CardEndPos;
            m_TheCard.transform.localScale = m_CardEndScale;
            // The correct answer is split into a ten and a remainder: 13 puts 10 in box 1 and 3 in
            // box 0, while 7 puts 7 in box 1 and 0 in box 0.
            m_ABoite[1].GetComponent<NumBox>().SetValue(m_GoodAnswer > 10 ? 10 : m_GoodAnswer, -1);
            m_ABoite[0].GetComponent<NumBox>().SetValue(m_GoodAnswer > 10 ? m_GoodAnswer-10 : 0, -1);

            NbrSoundMgr.PlayNumber(m_GoodAnswer);
            StartStateShowBar2();
        }

        /// <summary>
        /// Queues one action series for each counted object. Each series waits in proportion to the
        /// object's group, moves the object into its box, and may show a running number or play a
        /// sound.
        /// </summary>
        void StartStateShowChildAnswer()
        {
            float l_DelayBeforePutInBoite = 0.6f;

            StartState(State.ShowChildAnswer);

            GameObject l_TargetBoite = m_ABoite[2];
            for (int i = 0; i < m_ChildAnswer; ++i)
            {
                GameObject lObject = m_CountingShape2Game.FindGameObject(i, true);
                if (m_ChildAnswer > 20)
                {
                    // With more than 20 objects, objects 0–9 go to box 4, 10–19 to box 3 and the
                    // rest to box 2. For 23 that puts 3 objects in box 2. With 11 to 20 objects,
                    // the first ten go to box 3 and the rest to box 2.
                    l_TargetBoite = m_ABoite[i >= 20 ? 2 : i >= 10 ? 3 : 4];
                } else if(m_ChildAnswer > 10 )
                {
                    l_TargetBoite = m_ABoite[i >= 10 ? 2 : 3];
                } else
                {
                    l_TargetBoite = m_ABoite[2];
                }
                
                ActionSerie lAction = new ActionSerie();
                // The delay grows with CountingShapeShowError.WhichGroup of the 1-based count, so
                // later groups start 0.6 s per group later.
                lAction.AddAction(new ActionWait(l_DelayBeforePutInBoite * CountingShapeShowError.WhichGroup(i + 1)));
                
                // A number card is shown at the end of each group and on the last object, for
                // example at 10, 20 and 23 when 23 objects are counted.
                bool lHasANumberCard = CountingShapeShowError.IsAEndOfGroup(i + 1) || i + 1 == m_ChildAnswer;
                CountingShapeGoToBoite lGoToBoite = new CountingShapeGoToBoite(lObject, l_TargetBoite, i + 1, l_DelayBeforePutInBoite, lHasANumberCard);
                lAction.AddAction(lGoToBoite);

                if (lHasANumberCard)
                {
                    int NumberToWrite = i + 1;
                    ActionDelegate Act1 = new ActionDelegate();

                    Act1.StartActionEvent += () =>
                    {
                        m_CountingShape2Game.m_ShowNumError.gameObject.SetActive(true);
                        // NumberToWrite is copied inside the loop so that each lambda keeps its
                        // own count.
                        m_CountingShape2Game.m_ShowNumError.SetNumber(NumberToWrite);
                    };

                    lAction.AddAction(Act1);
                }

                // Only a wrong answer adds the sound, and only to the last object's series.
                if (m_GoodAnswer!= m_ChildAnswer && i == m_ChildAnswer-1)
                {
                    lAction.AddAction(new ActionPlaySound("Sounds/puuu", 0.5f, 0.15f));
                }

                m_ActionMgr.Add(lAction);
            }
        }

        void UpdateShowChildAnswer()
        {
            if (m_ActionMgr.GetNbAction() == 0)
            {
                // m_HasDoneSoundPuuu is reset here, when Comparison starts, and set one second
                // into it.
                StartState(State.Comparison);
                m_HasDoneSoundPuuu = false;
            }
        }

        void UpdateComparison()
        {
            if (!m_HasDoneSoundPuuu && Time.time > m_StartTime + 1.0f)
            {
                m_HasDoneSoundPuuu = true;
            }
            
            // After 2 s the boxes drop back down, the card is destroyed and IsFinished starts
            // returning true.
            if (Time.time > m_StartTime + 2.00f)
            {
                HideAllBoite();
                StartState(State.Invisible);
                Object.Destroy(m_TheCard);
            }

        }

    }
}
