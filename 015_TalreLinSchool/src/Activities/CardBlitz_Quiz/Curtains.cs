/*
 * Drives a set of horizontal curtain rows that close down over the screen and open back up, plus a
 * counter, a question mark and a replay button that are scaled in and out with DOTween. Init
 * builds the rows from the camera height. Close_LL and Open_LL return action series, run by
 * callers or by the local ActionMgr, with optional callbacks after each. ActionOpenCurtain and
 * ActionCloseCurtain tween every row in parallel from positions read when they start. DicePacker
 * places objects in groups of up to five using pattern objects.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;
using TalreLin.AccountServices.TeacherAccess;
using TMPro;
using TalreLin.School.Utilities;

namespace TalreLin.School.Activities.CardBlitz_Quiz
{
    public class Curtains : MonoBehaviour
    {
        [Inject] private IInstantiator instantiator;
        [Inject] private TeacherMode mTeacherModeMgr;

        /// <summary>
        /// Runs the replay and editor-key sequences and is updated from Update.
        /// </summary>
        private readonly ActionMgr m_ActMgr = new ActionMgr();
        private readonly List<GameObject> m_LCurtains = new List<GameObject>();
        public GameObject m_CurtainLine;
        [SerializeField] GameObject m_RootCurtains;
        public float m_CurtainDuration = 1.5f;

        public Action m_OnClosed;
        public Action m_OnOpened;

        [SerializeField] private GameObject m_Counter1;
        [SerializeField] private GameObject m_QuestionMark;
        [SerializeField] private GameObject replayButton;
        [SerializeField] private GameObject[] replayHideObjects;
        [SerializeField] private float replayDuration = 1.5f;
        public ActionBase onReplayAction;

        public void Init()
        {
            // Must run before any close or open, since the curtain actions move the rows created
            // here.
            m_ActMgr.Start();
            m_RootCurtains.ClearAllChild();

            m_LCurtains.Clear();

            // One row per 2.5 units of screen height, plus one. With an orthographic size of 5,
            // that is ceil(10 / 2.5) + 1 = 5 rows. The 2.5 matches the row spacing used in
            // ActionCloseCurtain.
            int nb = Mathf.CeilToInt(Camera.main.orthographicSize * 2f / 2.5f) + 1;
            for (int i = 0; i < nb; ++i)
            {
                GameObject localClone = instantiator.InstantiatePrefab(m_CurtainLine);
                localClone.transform.parent = m_RootCurtains.transform;
                localClone.transform.position = Vector3.zero;
                // Rows start hidden; ActionCloseCurtain activates them.
                localClone.SetActive(false);
                m_LCurtains.Add(localClone);
            }

            Transform curCounter = m_Counter1.transform;
            // The chained assignment sets the question mark and the replay button to zero scale,
            // then the counter, so all three start hidden.
            var zero = m_QuestionMark.transform.localScale = replayButton.transform.localScale = Vector3.zero;
            curCounter.localScale = zero;
        }

        void Update()
        {
            m_ActMgr.Update();
            // Editor only: C closes with the interface shown and no m_OnClosed call, and O opens
            // with no counter or callback.
            if (Application.isEditor)
            {
                if (Input.GetKeyDown(KeyCode.C))
                {
                    Close();
                }
                if (Input.GetKeyDown(KeyCode.O))
                {
                    Open();
                }
            }
        }

        private ActionBase ActionShowOneCounter()
        {
            ActionSerie AS = new ActionSerie();
            ActionDelegate Act1 = new ActionDelegate();
            Act1.StartActionEvent += () =>
            {
                m_Counter1.transform.DOScale(1f, 0.15f);
                m_Counter1.transform.DOLocalJump(m_Counter1.transform.localPosition, 20, 4, 0.3f);
            };
            AS.AddAction(Act1);

            AS.AddAction(new ActionWait(0.5f));

            return AS;
        }

        private ActionBase ActionShowCounter()
        {
            ActionSerie AS = new ActionSerie();
            AS.AddAction(ActionShowOneCounter());

            AS.AddAction(new ActionCurtainWaitClick(0.3f));

            ActionDelegate Act2 = new ActionDelegate();
            Act2.StartActionEvent += () =>
            {
                m_Counter1.transform.DOScale(0f, 0.2f);
            };
            AS.AddAction(Act2);

            return AS;
        }

        public ActionBase Close_LL(float _TimeSlowStart = 0f, bool showInterface = false, bool playAction = true)
        {
            ActionSerie AS = new ActionSerie();
            // Tester mode shortens the curtain move to 0.1 s. The duration is read when the series
            // is built, not when it runs.
            var duration = mTeacherModeMgr.TesterMode ? 0.1f : m_CurtainDuration;
            AS.AddAction(new ActionCloseCurtain(m_LCurtains, duration, _TimeSlowStart));

            // m_OnClosed is added only if it is set at the time Close_LL is called.
            if (playAction && m_OnClosed != null)
            {
                AS.AddAction(m_OnClosed);
            }
            if (showInterface)
            {
                ActionDelegate showEndGameButtons = new ActionDelegate();
                showEndGameButtons.StartActionEvent += () =>
                {
                    m_QuestionMark.transform.DOScale(1f, 0.2f);
                    m_QuestionMark.transform.DORotate(new Vector3(0, 0, 360f), 0.8f, RotateMode.FastBeyond360).SetEase(Ease.OutQuad);
                    ToggleReplayButton(true);
                };
                AS.AddAction(showEndGameButtons);
            }
            return AS;
        }

        public void ToggleReplayButton(bool visible)
        {
            if (visible) { replayButton.transform.DOScale(1f, 0.2f); }
            else replayButton.transform.DOScale(0f, 0.2f);
        }
        private void Open()
        {
            m_ActMgr.Add(Open_LL(false, false));
        }

        private void Close()
        {
            m_ActMgr.Add(Close_LL(0f, true, false));
        }

        public void OnClickReplay()
        {
            // Replay hides the extra objects and opens the curtains. It then runs onReplayAction
            // or waits replayDuration, closes again with the end buttons, and shows the objects
            // back.
            ActionSerie AS = new ActionSerie();
            ActionDelegate hideReplaceObjects = new ActionDelegate();
            //setup replay level components
            hideReplaceObjects.StartActionEvent += () =>
            {
                if (replayHideObjects != null && replayHideObjects.Length > 0)
                {
                    foreach (var obj in replayHideObjects)
                    {
                        obj.transform.DOScale(0f, 0.2f);
                    }
                }
            };
            AS.AddAction(hideReplaceObjects);
            // Open_LL starts its question mark and button tweens when called. They therefore
            // shrink as soon as the replay click is handled, before the series reaches this step.
            AS.AddAction(Open_LL(false, false));
            if (onReplayAction != null)
            {
                AS.AddAction(onReplayAction);
            }
            else
            {
                AS.AddAction(new ActionWait(replayDuration));
            }
            AS.AddAction(Close_LL(0f, true, false));
            ActionDelegate showRHideObjects = new ActionDelegate();
            showRHideObjects.StartActionEvent += () =>
            {
                if (replayHideObjects != null && replayHideObjects.Length > 0)
                {
                    foreach (var obj in replayHideObjects)
                    {
                        obj.transform.DOScale(1f, 0.2f);
                    }
                }
            };

            AS.AddAction(showRHideObjects);

            m_ActMgr.Add(AS);
        }

        public ActionBase Open_LL(bool _ShowCounter = false, bool playAction = true)
        {
            // These tweens run when Open_LL is called, not when the returned series runs.
            m_QuestionMark.transform.DOScale(0f, 0.2f);
            m_QuestionMark.transform.DORotate(new Vector3(0, 0, -360f), 0.3f, RotateMode.FastBeyond360);
            ToggleReplayButton(false);

            ActionSerie AS = new ActionSerie();
            // The counter is skipped in tester mode even when it is asked for.
            if (_ShowCounter && !mTeacherModeMgr.TesterMode)
            {
                AS.AddAction(ActionShowCounter());
            }
            var duration = mTeacherModeMgr.TesterMode ? 0.1f : m_CurtainDuration;

            AS.AddAction(new ActionOpenCurtain(m_LCurtains, duration));

            if (playAction && m_OnOpened != null)
            {
                AS.AddAction(m_OnOpened);
            }

            return AS;
        }

        public void Reset()
        {
            // Clearing the action manager drops any pending sequence before the rows are hidden.
            m_ActMgr.Clear();

            for (int i = 0; i < m_LCurtains.Count; ++i)
            {
                m_LCurtains[i].SetActive(false);
            }
        }
    }


    public class ActionOpenCurtain : ActionBase
    {
        private ActionParallel AP;
        private readonly List<GameObject> m_LCurtains = new List<GameObject>();
        private readonly float m_CurtainDuration;

        public ActionOpenCurtain(List<GameObject> _LCurtains, float _CurtainDuration)
        {
            // The caller's list object is kept, not copied, so the rows Init rebuilds into that
            // same list are the ones moved.
            m_LCurtains = _LCurtains;
            m_CurtainDuration = _CurtainDuration;
        }

        public override void StartAction()
        {
            AP = new ActionParallel();

            // Rows are read when the action starts. Each slides from where it is to y =
            // orthographic size + 6, above the screen, with cubic ease-out, all in parallel.
            for (int i = m_LCurtains.Count - 1; i >= 0; --i)
            {
                GameObject Curt = m_LCurtains[i];

                Vector3 Start = Curt.transform.localPosition;
                Vector3 End = Start;
                End.y = Camera.main.orthographicSize + 6f;

                ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.CubicOut, Start, End, m_CurtainDuration, null);
                ActInt.m_UpdateValue += () =>
                {
                    Curt.transform.localPosition = ActInt.GetValue();
                };

                AP.AddAction(ActInt);
            }

            AP.StartAction();
            base.StartAction();
        }

        public override bool Update_LL()
        {
            return AP.Update_LL();
        }
    }
    public class ActionCloseCurtain : ActionBase
    {
        private ActionParallel AP;

        private readonly List<GameObject> m_LCurtains = new List<GameObject>();
        private readonly float m_CurtainDuration;
        private readonly float m_SlowStartDuration;

        public ActionCloseCurtain(List<GameObject> _LCurtains, float _CurtainDuration, float _SlowStartDuration)
        {
            m_LCurtains = _LCurtains;
            m_CurtainDuration = _CurtainDuration;
            m_SlowStartDuration = _SlowStartDuration;
        }

        public override void StartAction()
        {
            AP = new ActionParallel();

            for (int i = 0; i < m_LCurtains.Count; ++i)
            {
                GameObject Curt = m_LCurtains[i];

                // Row i starts at y = size + 3.1, with x alternating between 2.25 and 0 and z
                // growing by 0.2 per row. It ends 2.5 units lower per index: with size 5, row 0
                // ends at 8.1 and row 4 at 8.1 - 10 = -1.9. The optional slow start moves it only
                // 0.25 per index.
                Vector3 Start = new Vector3((i % 2 == 0) ? 2.25f : 0f, Camera.main.orthographicSize + 3.1f, (i + 1) * 0.2f);
                Vector3 Mid = Start;
                Mid.y = Camera.main.orthographicSize + 3.1f - i * 0.25f;
                Vector3 End = Start;
                End.y = Camera.main.orthographicSize + 3.1f - i * 2.5f;

                // Rows snap to the top before activation, so a close starts from above whatever
                // the last open left.
                Curt.transform.localPosition = Start;

                AP.AddAction(() =>
                {
                    Curt.SetActive(true);
                });

                ActionSerie AS = new ActionSerie();

                // A slow start of 0.01 s or less is dropped, and the main move then runs from Mid.
                if (m_SlowStartDuration > 0.01f)
                {
                    AS.AddAction(ActCurt_LL(Curt, Start, Mid, m_SlowStartDuration));
                }
                AS.AddAction(ActCurt_LL(Curt, Mid, End, m_CurtainDuration));

                AP.AddAction(AS);
            }

            AP.StartAction();
            base.StartAction();
        }

        ActionBase ActCurt_LL(GameObject _go, Vector3 _start, Vector3 _end, float _duration)
        {
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, _start, _end, _duration, null);
            ActInt.m_UpdateValue += () =>
            {
                _go.transform.localPosition = ActInt.GetValue();
            };

            return ActInt;
        }

        public override bool Update_LL()
        {
            return AP.Update_LL();
        }
    }


    /// <summary>
    /// Places objects in groups of up to five, one group per row or column. Each group is laid out
    /// from the pattern that matches its size.
    /// </summary>
    public class DicePacker : MonoBehaviour
    {
        [SerializeField] List<GameObject> m_LPatern = new List<GameObject>();

        public bool m_Verticale = true;
        public bool m_AutoComputeDstObj;

        public float m_DistanceObj = 1.5f;
        public float m_DecalObj = 5f;
        public float m_Scl = 1f;

        public void Compute(List<GameObject> _lGO)
        {
            // Auto mode uses the larger of the first object's rendered width and height times
            // m_Scl as the spacing, and 2.5 × that + 1 as the group offset. A 2 × 1 object at
            // scale 1 gives 2 and 6.
            if (m_AutoComputeDstObj && _lGO.Count > 0)
            {
                Bounds Sz = GameObjectExtension.BoundsRender(_lGO[0]);
                float Max = Mathf.Max(Sz.size.x * m_Scl, Sz.size.y * m_Scl);
                m_DistanceObj = Max;
                m_DecalObj = m_DistanceObj * 2.5f + 1f;
            }

            List<GameObject> lCopy = new List<GameObject>();
            lCopy.AddRange(_lGO);

            List<List<GameObject>> lLLGO = new List<List<GameObject>>();

            int Remaining = _lGO.Count;
            float NumF = Remaining / 5f;

            int GroupSize = 0;
            // Groups are filled five at a time, with the remainder last: 12 objects give 5, 5 and
            // 2.
            while (Remaining > 0)
            {
                if (Remaining / 5f >= 1)
                {
                    GroupSize = 5;
                }
                else
                {
                    GroupSize = Remaining % 5;//4 3 2 1
                }

                Remaining -= GroupSize;

                List<GameObject> lTmpLG = new List<GameObject>();
                for (int j = 0; j < GroupSize; ++j)
                {
                    lTmpLG.Add(lCopy[0]);
                    lCopy.RemoveAt(0);
                }

                lLLGO.Add(lTmpLG);
            }


            for (int i = 0; i < lLLGO.Count; ++i)
            {
                // Group i is shifted i × m_DecalObj up, or to the right when m_Verticale is false.
                Vector3 Decal = new Vector3(0f, i * m_DecalObj, 0f);
                if (!m_Verticale)
                {
                    Decal = new Vector3(i * m_DecalObj, 0f, 0f);
                }

                Compute_LL(lLLGO[i], Decal);
            }
        }

        void Compute_LL(List<GameObject> _lGO, Vector3 _decal)
        {
            // m_LPatern[n-1] is the layout for n objects, so the list needs at least five entries
            // for full groups.
            GameObject Pat = m_LPatern[_lGO.Count - 1];

            for (int i = 0; i < _lGO.Count; ++i)
            {
                // Only the direction of each pattern child is used: it is normalized, flattened to
                // z 0 and scaled to m_DistanceObj.
                Vector3 ResultPosition = Pat.transform.GetChild(i).localPosition;
                ResultPosition = ResultPosition.normalized;
                ResultPosition.z = 0f;
                ResultPosition *= m_DistanceObj;
                _lGO[i].transform.localPosition = ResultPosition + _decal;

                _lGO[i].transform.localScale = Vector3.one * m_Scl;
            }
        }
    }

}
