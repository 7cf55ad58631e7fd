/*
 * Runs a number-line sandbox where dragged valuables are added to or removed from a graduated line
 * through pipes. ComputeConfig picks which valuable pipes the multi-pipe offers, rounds the line's
 * range and sets zoom limits; StartInternal wires the filling callbacks, which raise
 * m_NbrLine.m_IsFilling and disable the mode button while any pipe fills. Each frame,
 * UpdateInternal tracks the dragged valuable and shows the sandbox pipe in mode 0 or the two
 * removal pipes in mode 1, hiding them once the drag ends. A fill from Pipe1 marks the line
 * unstable, and the next touch on the line queues an animated shift back to the start. In laser
 * mode a negative integer switches to mode 1 on its own, and a short tap on the barrow flips it.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Tools.NbrLineD;
using TalreLin.School.Core.Tools.Nums.IntegerNums.Scripts;
using TalreLin.School.Core.Tools.Nums.NoomFence.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities.Zoom;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NumberLineD_Sandbox
{
    public class NbrLineDSbx : ActivitySandboxController<NumberLineDSandboxConfig>
    {
        public PipeNbrLineD_Remove m_Pipe1;
        public PipeNbrLineD_Remove m_Pipe2;
        public PipeNbrLineD_Sbx m_PipeSbx;
        /// <summary>
        /// Cleared when Pipe1 starts filling. While false, UpdateInternal shows no pipes, and only
        /// then does ResetNbrLine run its shift animation.
        /// </summary>
        private bool m_NbrLineIsStable = true;
        [Inject] MultiTouchMgr m_TchMgr;
        /// <summary>
        /// The injection is optional, so this may be null; UpdateInternal treats null the same as
        /// an inactive rubber.
        /// </summary>
        [Inject(Optional = true)] private Rubber rubber;

        public NbrLine m_NbrLine;

        /// <summary>
        /// The valuable being dragged, captured in UpdateInternal. It stays set after the drag
        /// until HidePipes or Reset clears it.
        /// </summary>
        ValuableBase m_CurrentVlb;

        public TouchZoom m_CamZoomer;

        [SerializeField] MultiPipeBase m_MPipe;

        [SerializeField] MultiPipeBase m_MLaserPipe;

        [SerializeField] Trash m_Trash;

        public Touchable m_BTSwitch;
        /// <summary>
        /// 0 shows the sandbox pipe and 1 shows the two removal pipes. Outside laser mode it also
        /// picks the barrow orientation.
        /// </summary>
        public int m_Mode = 0;

        /// <summary>
        /// Rebuilt on each ComputeConfig from the config flags, then handed to
        /// MultiPipeBase.ConfigureMPipe.
        /// </summary>
        List<string> m_ListPipeName;

        /// <summary>
        /// Wait added before each one-slot shift in ActResetNbrLine, so the total reset time grows
        /// with the number of free slots.
        /// </summary>
        public float m_ResetSpeed = 0.1f;

        [SerializeField] GameObject m_JojoRoot;
        [SerializeField] GameObject m_JojoBarrow;
        [SerializeField] GameObject m_JojoBarrowBox;

        [SerializeField] ZoomGOKB m_ZoomKB;

        [SerializeField] TouchZoomGO m_ZoomTouch;

        [SerializeField] GameObject m_ButtonSubtraction;

        [SerializeField] AudioClip trashSound;

        [SerializeField] ToggleSliderSnap hideReperSwitch;
        [SerializeField] ToggleSliderSnap hideNumberLineSwitch;

        [SerializeField] private GameObject m_BTSwitchIcon;
        /// <summary>
        /// Longest gap between touch down and touch up on the barrow that still counts as a tap
        /// rather than a drag.
        /// </summary>
        [SerializeField] private float jojoClickDuration = 0.2f;

        private bool isLaserModeActivated;
        private bool isJojoBarrowLeftOriented = true;
        private float jojoBarrowDragTime;

        /// <summary>
        /// Ignored while a pipe is filling, so the mode cannot change under a running fill. All
        /// three pipes are hidden so the next DisplayPipes call shows only the set for the new
        /// mode.
        /// </summary>
        public void SwitchMode(int _mode)
        {
            if (m_NbrLine.m_IsFilling)
                return;

            m_Mode = _mode;
            m_Pipe1.Hide(true);
            m_Pipe2.Hide(true);
            m_PipeSbx.Hide(true);

            if (!isLaserModeActivated)
            {
                JojoBarrowOrientation();
            }
        }

        private void SwitchJojoBarrowOrientation(bool isLeftOriented)
        {
            // The barrow and the barrow box are shown one at a time; if no barrow is assigned,
            // neither is touched.
            if (m_JojoBarrow != null)
            {
                m_JojoBarrow.SetActive(isLeftOriented);
                m_JojoBarrowBox.SetActive(!isLeftOriented);
            }
        }

        private void JojoBarrowOrientation()
        {
            SwitchJojoBarrowOrientation(m_Mode == 0);
        }

        private void JojoBarrowTouchDown()
        {
            jojoBarrowDragTime = Time.time;
        }

        private void JojoBarrowTouchUp()
        {
            // With the default 0.2, a release 0.15 after touch down flips the barrow, while a
            // release 0.3 after counts as a drag and leaves it as it is.
            if (Time.time - jojoBarrowDragTime < jojoClickDuration)
            {
                isJojoBarrowLeftOriented = !isJojoBarrowLeftOriented;
                SwitchJojoBarrowOrientation(isJojoBarrowLeftOriented);
            }
        }

        private void DisplayLaserMode(bool display)
        {
            // True only hides the switch icon, and false only deactivates the laser multi-pipe.
            if (display)
            {
                m_BTSwitchIcon.SetActive(false);
            }
            else
            {
                m_MLaserPipe.gameObject.SetActive(false);
            }
        }

        public void HideNumberline(bool _value)
        {
            // Closing also hides each box's reper, but reopening does not show it again; that is
            // left to the reper switch.
            if (_value)
            {
                for (int i = 0; i < m_NbrLine.m_LBox.Count; i++)
                {
                    m_NbrLine.m_LBox[i].CloseDoor2();
                    m_NbrLine.m_LBox[i].ShowReper(false);
                }
            }
            else
            {
                for (int i = 0; i < m_NbrLine.m_LBox.Count; i++)
                {
                    m_NbrLine.m_LBox[i].OpenDoor2();
                }
            }
        }

        public void HideReper(bool _value)
        {
            if (_value)
            {
                for (int i = 0; i < m_NbrLine.m_LBox.Count; i++)
                {
                    m_NbrLine.m_LBox[i].CloseDoor();
                }
            }
            else
            {
                for (int i = 0; i < m_NbrLine.m_LBox.Count; i++)
                {
                    m_NbrLine.m_LBox[i].OpenDoor();
                }
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            HidePipes();

            // Pipe1 and Pipe2 each hide the other when they start, so only one removal pipe fills
            // at a time.
            m_Pipe1.m_OnStartFilling += () =>
            {
                m_NbrLine.m_IsFilling = true;
                m_Pipe2.Hide(true);
                // The line is regraduated as soon as Pipe1 starts, before its fill ends.
                m_NbrLine.Graduate();
                m_BTSwitch.enabled = false;
            };

            m_Pipe1.m_OnEndFilling += () =>
            {
                m_NbrLine.m_IsFilling = false;
                m_BTSwitch.enabled = true;
            };

            m_Pipe2.m_OnStartFilling += () =>
            {
                m_BTSwitch.enabled = false;
                m_NbrLine.m_IsFilling = true;
                m_Pipe1.Hide(true);
            };

            m_Pipe2.m_OnEndFilling += () =>
            {
                m_NbrLine.m_IsFilling = false;
                m_BTSwitch.enabled = true;
            };

            // A second handler on the same event, which runs alongside the one above; it marks the
            // line as needing the shift animation.
            m_Pipe1.m_OnStartFilling += () =>
            {
                m_NbrLineIsStable = false;
            };

            // Touching anywhere under the line's hierarchy calls ResetNbrLine, which does nothing
            // unless the line was marked unstable.
            m_NbrLine.gameObject.GetComponentRecu<Touchable>().m_TouchDown += ResetNbrLine;

            m_PipeSbx.m_OnStartFilling += () =>
            {
                m_NbrLine.m_IsFilling = true;
                m_BTSwitch.enabled = false;
            };

            m_PipeSbx.m_OnEndFilling += () =>
            {
                m_NbrLine.m_IsFilling = false;
                m_BTSwitch.enabled = true;
            };

           hideReperSwitch.OnToggle.AddListener(HideReper);
           hideNumberLineSwitch.OnToggle.AddListener(HideNumberline);
        }

        private void HidePipeSbx()
        {
            m_PipeSbx.Hide(true);
        }

        private void ShowPipeSbx()
        {
            m_PipeSbx.Hide(false);
        }

        void DisplayPipes()
        {
            // Mode 1 needs a dragged valuable no larger than the line's CurrentValue, and with the
            // line's unit unless laser mode is on.
            if (m_Mode == 1 && !m_NbrLine.m_IsFilling)
            {
                if (m_CurrentVlb.IntValue <= m_NbrLine.CurrentValue)
                {
                    if (m_CurrentVlb.GetUnit() == m_NbrLine.m_UnitName || isLaserModeActivated)
                    {
                        float t_Speed = 0.05f;
                        float t_Speed2 = 0.5f;

                        m_Pipe1.SetPosition(0);
                        // Pipe1 sits at the first slot and Pipe2 at slot IntValue - 1; for a line
                        // holding 7, Pipe2 goes to slot 6.
                        m_Pipe2.SetPosition(m_NbrLine.IntValue - 1);

                        // When the valuable equals the line's whole CurrentValue, only Pipe2 is
                        // offered.
                        if (m_CurrentVlb.IntValue != m_NbrLine.CurrentValue)
                        {
                            m_Pipe1.Hide(false);
                        }

                        m_Pipe2.Hide(false);

                        m_Pipe1.m_Speed = t_Speed;
                        m_Pipe2.m_Speed = t_Speed2;

                        m_PipeSbx.Hide(true);
                    }
                }
            }
            else if (m_Mode == 0 && !m_NbrLine.m_IsFilling)
            {
                // In mode 0 the sandbox pipe's sign is hidden while the line is empty.
                if (m_NbrLine.IntValue == 0)
                {
                    m_PipeSbx.m_Sign.SetActive(false);
                }
                else
                {
                    m_PipeSbx.m_Sign.SetActive(true);
                }

                m_PipeSbx.RefreshPos();
                m_PipeSbx.Hide(false);
                m_Pipe1.Hide(true);
                m_Pipe2.Hide(true);
            }
        }

        public override void ComputeConfig(NumberLineDSandboxConfig config)
        {
            base.ComputeConfig(config);
            isLaserModeActivated = config.ActivateLaserMode;
            DisplayLaserMode(isLaserModeActivated);
            m_Pipe1.m_LaserMode = isLaserModeActivated;
            m_Pipe2.m_LaserMode = isLaserModeActivated;
            m_ListPipeName = new List<string>();
            // Barrow tap handlers are attached only in laser mode. Each ComputeConfig call in
            // laser mode adds another pair.
            if (isLaserModeActivated)
            {
                var jojoView = m_JojoRoot.GetComponent<Touchable>();
                jojoView.m_TouchDown += JojoBarrowTouchDown;
                jojoView.m_TouchUp += JojoBarrowTouchUp;
            }
            
            if (config.Nums)
            {
                var t_ListueForPip = AppUtils.SplitText(config.LNums, '|');

                // An empty LNums list still yields the single-unit pipe, so enabling Nums without
                // a list gives at least one pipe.
                if (t_ListueForPip.Count == 0 || t_ListueForPip.Contains("1"))
                    m_ListPipeName.Add("Pipe_Nums");

                if (t_ListueForPip.Contains("5"))
                    m_ListPipeName.Add("Pipe_Nums5");

                if (t_ListueForPip.Contains("10"))
                    m_ListPipeName.Add("Pipe_Nums10");
            }

            if (config.Pommes)
            {
                m_ListPipeName.Add("Pipe_Pommes");
            }

            if (config.Number)
            {
                m_ListPipeName.Add("Pipe_Number1");
            }

            MultiPipeBase.ConfigureMPipe(m_MPipe, m_ListPipeName);

            if (config.Pommes)
            {
                // Takes the first configured pipe whose output prefab name contains "Pomme".
                var pomme = m_MPipe.PipeList.FirstOrDefault(p => p.m_OutPutPrefab.name.Contains("Pomme"));
                if (pomme != null)
                {
                    pomme.useGUILayout = false;
                    pomme.AllowExplode = true;
                }
            }

            m_MPipe.SetMaxValue(config.MaxValue);
            m_MPipe.SetMaxAtOnceValue(config.MaxAtOnce);
            m_PipeSbx.m_AnimWaitAtTen = config.AnimWaitAtTen;

            m_Pipe1.gameObject.SetActive(config.PipeL);
            m_Pipe2.gameObject.SetActive(config.PipeR);

            int t_TmpSup;

            // Rounds MaxLine up to a multiple of 10: 23 gives (22 / 10 + 1) * 10 = 30, and 30
            // stays 30.
            t_TmpSup = ((config.MaxLine - 1) / 10 + 1) * 10;

            // Zero or negative MaxLine falls back to a range of 100.
            if (config.MaxLine <= 0)
                t_TmpSup = 100;

            m_NbrLine.SetRange(new Vector2(0, t_TmpSup));

            if (m_JojoRoot != null)
            {
                m_JojoRoot.SetActive(config.ShowJojo);
                // The mark at one is shown only when Jojo is hidden.
                m_NbrLine.ShowMarkOne(!config.ShowJojo);
            }

            JojoBarrowOrientation();

            m_MLaserPipe.SetMaxAtOnceValue(config.MaxAtOnce);
            m_MLaserPipe.SetMaxValue(config.MaxValue);

            ShowTenText(config.ShowTens);
            m_ButtonSubtraction.SetActive(config.ShowSubtraction);

            if (m_ZoomKB != null || m_ZoomTouch != null)
            {
                float maxSizeUsed = config.SizeMaxForZoom;

                // Float division: a zoom size of 28 gives 3 / (30 / 10) = 1, and 58 gives 3 / 6 =
                // 0.5, so larger lines allow zooming further out.
                float t_ScaleMin = 3 / ((maxSizeUsed + 2) / 10);

                if (m_ZoomKB != null)
                    m_ZoomKB.SetScaleMin(t_ScaleMin);

                if (m_ZoomTouch != null)
                    m_ZoomTouch.SetScaleMin(t_ScaleMin);
            }
        }

        protected override void UpdateInternal()
        {
            base.UpdateInternal();

            // While a touchable is being dragged and its root holds a ValuableBase somewhere in
            // its hierarchy, the root's own ValuableBase becomes the current valuable.
            if (m_TchMgr.CurrentState == MultiTouchMgr.TouchState.Drag && m_TchMgr.CurrentTouchable != null &&
                m_TchMgr.CurrentTouchable.GetRoot().gameObject.GetComponentRecu<ValuableBase>() != null)
            {
                m_CurrentVlb = m_TchMgr.CurrentTouchable.GetRoot().gameObject
                    .GetComponent<ValuableBase>();
            }

            if (m_NbrLineIsStable && m_TchMgr.CurrentTouchable != null && m_CurrentVlb != null)
            {
                // Pipes are not shown while the rubber is active.
                if (rubber == null || !rubber.IsActive)
                {
                    IntegerNums t_IntNums = null;
                    if (m_CurrentVlb != null)
                    {
                        t_IntNums = m_CurrentVlb.GetComponent<IntegerNums>();
                    }
                    
                    // In laser mode the sign chooses the mode: a non-positive IntegerNums switches
                    // to removal mode 1, and anything else returns to mode 0.
                    if (isLaserModeActivated)
                    {
                        if (t_IntNums != null && !t_IntNums.IsPositive)
                        {
                            if (m_Mode == 0)
                            {
                                SwitchMode(1);
                            }
                        }
                        else if (m_Mode == 1)
                        {
                            SwitchMode(0);
                        }
                    }

                    DisplayPipes();
                }
            }

            // Once the touch is released or no valuable was captured, the pipes are hidden, unless
            // a fill is still running.
            if (m_CurrentVlb == null || m_TchMgr.CurrentTouchable == null)
            {
                if (!m_NbrLine.m_IsFilling)
                {
                    HidePipes();
                }
            }
        }

        private void HidePipes()
        {
            // A removal pipe that already holds the current valuable stays visible. The current
            // valuable is cleared last, so the next frame starts fresh.
            if (m_CurrentVlb == null)
            {
                m_PipeSbx.Hide(true);
            }

            if (m_CurrentVlb == null || m_Pipe1.CurrentVlb != m_CurrentVlb)
            {
                m_Pipe1.Hide(true);
            }

            if (m_CurrentVlb == null || m_Pipe2.CurrentVlb != m_CurrentVlb)
            {
                m_Pipe2.Hide(true);
            }

            m_CurrentVlb = null;
        }

        public void Reset()
        {
            m_NbrLineIsStable = true;
            m_CurrentVlb = null;
            m_PipeSbx.RefreshPos();
            m_PipeSbx.Hide(true);
        }

        /// <summary>
        /// The line is marked stable before the animation is queued, so further touches during the
        /// animation do not queue it again.
        /// </summary>
        private void ResetNbrLine()
        {
            if (!m_NbrLineIsStable)
            {
                m_NbrLine.Graduate();
                m_NbrLineIsStable = true;
                actionManager.Add(ActResetNbrLine());
            }
        }

        /// <summary>
        /// The count and value are read when the action starts, not when it is built. With 3 free
        /// slots from 0 and a value of 10, the boxes are cleared and the range becomes 2 to 9.
        /// </summary>
        ActionBase DecalOne()
        {
            var t_Action = new ActionSerie();

            var t_ActCls = new ActionDelegate();

            t_ActCls.StartActionEvent += () =>
            {
                int t_Min;

                t_Min = m_NbrLine.CountFreeSlot(0);

                int t_Val;

                t_Val = m_NbrLine.IntValue;

                m_NbrLine.ClearBoxs();
                m_NbrLine.SetValueRange(t_Min - 1, t_Val - 1);
            };

            t_Action.AddAction(t_ActCls);

            return t_Action;
        }

        ActionBase ActResetNbrLine()
        {
            var t_Action = new ActionSerie();
            int t_Top;

            // The number of shifts is fixed when the series is built. With 3 free slots it runs
            // wait, shift three times over, then Reset and relabelling.
            t_Top = m_NbrLine.CountFreeSlot(0);

            for (int i = 0; i < t_Top; i++)
            {
                t_Action.AddAction(new ActionWait(m_ResetSpeed));
                t_Action.AddAction(DecalOne());
            }

            var t_ActCls = new ActionDelegate();

            t_ActCls.StartActionEvent += () =>
            {
                Reset();

                // Relabels the tick at the final IntValue in black.
                Graduate_LL(m_NbrLine.IntValue);
            };

            t_Action.AddAction(t_ActCls);

            return t_Action;
        }

        public void ResetLine()
        {
            // Clears the pipes, the line, its boxes and everything in the trash, then hides every
            // pipe.
            m_PipeSbx.Clear();
            m_Pipe1.Clear();
            m_Pipe2.Clear();

            m_NbrLine.Reset();
            m_NbrLine.ClearBoxs();
            m_Trash.DestroyAll();

            m_PipeSbx.RefreshPos();
            m_PipeSbx.Hide(true);
            m_Pipe1.Hide(true);
            m_Pipe2.Hide(true);
        }

        void Graduate_LL(int _value)
        {
            var t_TxMsh = m_NbrLine.GetTxMesh(_value);

            t_TxMsh.text = _value.ToString();

            t_TxMsh.color = Color.black;

            t_TxMsh.characterSize = 0.05f;
        }

        public void ShowTenText(bool _value)
        {
            for (int i = 0; i < m_NbrLine.m_LBox.Count; i++)
            {
                m_NbrLine.m_LBox[i].ShowTenText(_value);
            }
        }

        public void EmptyLine()
        {
            m_NbrLine.EmptyLine();

            // The trash sound plays only when emptying leaves the line at zero.
            if (m_NbrLine.Value == 0)
            {
                SoundMgr.PlaySoundOnCam(trashSound);
            }
        }
    }
}
