/*
 * Runs one number-bond quiz question. Two groups of valuables are shown, and the learner types the
 * missing left part, right part or sum into a bond display. ComputeConfig queues the creation of
 * both groups, chooses which display is unknown from the sign of X, fills and locks the other
 * displays and sets the curtains. StartInternal lays out the ground line and the link and
 * subscribes to the displays and the shared numeric input. Selecting the unlocked display asks for
 * a value; an answer that is not cancelled reveals everything and queues feedback, a pause and the
 * next progression step.
 */
using System.Collections.Generic;
using TalreLin.NumericalInput;
using TalreLin.School.Activities.NumberBond2_Sandbox.Scripts;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace TalreLin.School.Activities.NumberBond4_Quiz
{
    public class NbrBond4Quiz : ActivityQuizController<NumberBond4QuizConfig>
    {
        [Inject] private NumericalInputMultiplexer inputMultiplexer;
        [Inject] private ValueableBk m_VlbBk;

        [SerializeField] private Renderer m_Line;
        [SerializeField] [FormerlySerializedAs("m_TextLeft")]
        private KeybordableBondDsp bondDspLeft;
        [SerializeField] [FormerlySerializedAs("m_TextRight")]
        private KeybordableBondDsp bondDspRight;
        [SerializeField] [FormerlySerializedAs("m_TextMain")]
        private KeybordableBondDsp bondDspCenter;
        /// <summary>
        /// The display that receives typed digits. ComputeConfig sets it to the unknown, and
        /// OnSelectBond changes it.
        /// </summary>
        private INumberBondKeyboardController currentKeybordableBond;

        [SerializeField] private Renderer m_Link3;

        [SerializeField] private BondCurtains m_CurtainLeft;
        [SerializeField] private BondCurtains m_CurtainRight;

        [SerializeField] private GameObject m_RootLeft;
        [SerializeField] private GameObject m_RootRight;

        [SerializeField] private Core.Menus.SuccessfulFeedback.FeedbackPlayer m_AnimEnd;
        [SerializeField] private SoundBlitz_Quiz.WaitNext.ObjectWaitNext m_WaitNext;

        /// <summary>
        /// The expected answer, set in ComputeConfig from the chosen unknown.
        /// </summary>
        private int correctValue;
        private NumericalInputBase<uint> currentInput;

        protected override void StartInternal()
        {
            // The as cast gives null if the input has another type, and then the next line throws.
            currentInput = inputMultiplexer.GetInput<uint>(null) as NumericalInputBase<uint>;
            currentInput.onValueChanged += InputValueChanged;

            //Line
            float DisTotal = Camera.main.orthographicSize * 2;
            // The width equals the camera's full view height. With orthographic size 5 the line is
            // 10 units wide and its texture repeats 5 times, once every 2 units.
            Vector3 TmpScl = new Vector3(DisTotal, 0.5f, 1);
            m_Line.transform.localScale = TmpScl;
            RendererExtension.GetMat(m_Line).mainTextureScale = new Vector2(DisTotal * 0.5f, 1);

            //Link 3 for bond
            ComputeLink(m_Link3, bondDspLeft.transform, bondDspRight.transform);

            // All three displays are subscribed; OnSelectBond drops the locked ones.
            bondDspCenter.OnSelected += OnSelectBond;
            bondDspLeft.OnSelected += OnSelectBond;
            bondDspRight.OnSelected += OnSelectBond;

            base.StartInternal();
        }

        private void InputValueChanged(uint val)
        {
            // Typed digits appear on the current display as they change.
            if (currentKeybordableBond != null)
                currentKeybordableBond.SetValue((int) val);
        }

        private void OnSelectBond(INumberBondKeyboardController _key)
        {
            // SetupBond locks every display except the unknown, so only that one can open the
            // keyboard.
            if (_key == null || _key.IsLocked) return;

            currentKeybordableBond = _key;

            OpenInputAndRequest();
        }

        private async void OpenInputAndRequest()
        {
            // If the keyboard is already showing, a request is already pending, so a second tap
            // starts nothing new.
            if (currentInput.Visible)
                return;

            // Item1 of the response is the cancel flag and Item2 is the typed value.
            var response = await inputMultiplexer.RequestInput<uint>((TalreLin.NumericalInput.InputType.NumericalInputType) null);
            bool cancel = response.Item1;
            uint val = response.Item2;

            if (cancel)
                return;

            // Comparing a uint with an int widens both to long, so a value of 7 matches a
            // correctValue of 7.
            bool correct = val == correctValue;

            // All bonds are shown and both curtains get Close before any feedback, whether the
            // answer is right or wrong.
            OpenAll();

            // The order is right or wrong feedback, then a 1.5 s wait through m_WaitNext, then the
            // progression step.
            ActionSerie PopAct = new ActionSerie();

            PopAct.AddAction(correct ? ActRight() : ActWrong(currentKeybordableBond));

            PopAct.AddAction(m_WaitNext.CreateActionWaitNext(1.5f));

            PopAct.AddAction(() => { progressionController.ComputeStep(); });

            actionManager.Add(PopAct);
        }

        /// <summary>
        /// Plays WrongAnswer, waits 0.5 s, then shows the error notifier and the display's error
        /// state.
        /// </summary>
        private ActionBase ActWrong(NumberBond3_Sandbox.IKeyboardable _key)
        {
            ActionSerie tmpAct = new ActionSerie();

            ActionDelegate TmpWar = new ActionDelegate();
            TmpWar.StartActionEvent += WrongAnswer;

            ActionDelegate TmpShowErr = new ActionDelegate();
            TmpShowErr.StartActionEvent += () =>
            {
                errorNotifier.DisplayError();
                _key.ShowErrorState();
            };

            tmpAct.AddAction(TmpWar);
            tmpAct.AddAction(new ActionWait(0.5f));
            tmpAct.AddAction(TmpShowErr);

            return tmpAct;
        }

        /// <summary>
        /// Waits 2.5 s, plays the end animation, waits 1.5 s, then adds m_NextStep. With the later
        /// wait, a correct answer takes 5.5 s before ComputeStep.
        /// </summary>
        private ActionBase ActRight()
        {
            ActionSerie tmpAct = new ActionSerie();

            ActionDelegate TmpAnim = new ActionDelegate();
            TmpAnim.StartActionEvent += () => { m_AnimEnd.Play(); };

            ActionDelegate TmpStp = new ActionDelegate();
            TmpStp.StartActionEvent += () => { progressionController.AddStep(m_NextStep); };

            tmpAct.AddAction(new ActionWait(2.5f));
            tmpAct.AddAction(TmpAnim);

            tmpAct.AddAction(new ActionWait(1.5f));
            tmpAct.AddAction(TmpStp);

            return tmpAct;
        }

        /// <summary>
        /// Puts the link halfway between two points at z = -3, stretches it to their distance with
        /// the texture repeating every 2 units, and turns it to face the second point. For points
        /// (0,0) and (4,3): position (2,1.5), length 5, 2.5 repeats, about 36.87 degrees.
        /// </summary>
        private void ComputeLink(Renderer _link, Transform _go1, Transform _go2)
        {
            Vector3 PosDsp = (_go1.position + _go2.position) * 0.5f;
            PosDsp.z = -3;
            _link.transform.position = PosDsp;

            float Dis = Vector3.Distance(_go1.position, _go2.position);
            _link.transform.localScale = new Vector3(Dis, 0.75f, 1);
            RendererExtension.GetMat(_link).mainTextureScale = new Vector2(Dis * 0.5f, 1);

            Vector2 TmpDir = _go2.position - _go1.position;
            float Ang = Mathf.Atan2(TmpDir.y, TmpDir.x);

            _link.gameObject.SetZRot(Ang * Mathf.Rad2Deg, true);
        }

        public override void ComputeConfig(NumberBond4QuizConfig config)
        {
            base.ComputeConfig(config);

            // Clears actions still pending from the previous question before new ones are queued.
            actionManager.Clear();

            int VSum = config.SumValue;
            int VLeft = config.LeftValue;
            int VRigth = config.RightValue;

            List<int> LLeftGp = AppUtils.Split(config.LeftGroup, int.Parse, separators);
            List<int> LRightGp = AppUtils.Split(config.RightGroup, int.Parse, separators);

            // A group whose entries do not add up to its value is replaced by that single value.
            // Left group 2,3 with a left value of 6 becomes just 6.
            Verify(ref LLeftGp, VLeft);
            Verify(ref LRightGp, VRigth);

            ValuableBase VlbPrefab = m_VlbBk.GetVlb(config.Rep);

            ActionSerie TmpAct = new ActionSerie();

            // The groups are built one second after this series starts, inside the queued action.
            TmpAct.AddAction(new ActionWait(1f));

            ActionDelegate TmpDel = new ActionDelegate();
            TmpDel.StartActionEvent += () =>
            {
                CreateGroup(LLeftGp, VlbPrefab, m_RootLeft);
                CreateGroup(LRightGp, VlbPrefab, m_RootRight);
            };

            TmpAct.AddAction(TmpDel);

            actionManager.Add(TmpAct);

            // Only the sign of X matters: negative asks for the left part, positive for the right
            // part and zero for the sum. An X of 5 picks the right part.
            int X = Mathf.Clamp(config.X, -1, 1);

            if (X < 0)
            {
                correctValue = VLeft;
                currentKeybordableBond = bondDspLeft;
            }
            else if (X > 0)
            {
                correctValue = VRigth;
                currentKeybordableBond = bondDspRight;
            }
            else
            {
                correctValue = VSum;
                currentKeybordableBond = bondDspCenter;
            }

            // These calls must come after the unknown is chosen, because SetupBond compares each
            // display with currentKeybordableBond.
            SetupBond(bondDspCenter, VSum.ToString(), config.ShowSum);
            SetupBond(bondDspLeft, VLeft.ToString(), config.ShowLeft);
            SetupBond(bondDspRight, VRigth.ToString(), config.ShowRight);

            // A false flag calls Close and a true flag calls Open.
            if (!config.CurtainLeft)
                m_CurtainLeft.Close();
            else m_CurtainLeft.Open();
            if (!config.CurtainRight)
                m_CurtainRight.Close();
            else m_CurtainRight.Open();

            bondDspLeft.ClearErrorState();
            bondDspRight.ClearErrorState();
            bondDspCenter.ClearErrorState();
        }

        /// <summary>
        /// Returns whether the sum matched. An empty list sums to 0, so with a target of 4 it
        /// becomes the single entry 4.
        /// </summary>
        private bool Verify(ref List<int> LVal, int DesiredSum)
        {
            int sum = 0;

            for (int i = 0; i < LVal.Count; i++)
                sum += LVal[i];

            if (sum != DesiredSum)
            {
                LVal.Clear();
                LVal.Add(DesiredSum);
                return false;
            }
            else return true;
        }

        private void CreateGroup(List<int> _lVal, ValuableBase _prefab, GameObject _root)
        {
            // Old children are removed first so that groups from a previous question do not pile
            // up.
            _root.ClearAllChild();

            for (int i = 0; i < _lVal.Count; i++)
            {
                // One valuable is made per entry and placed at the root's origin; the Packer then
                // lays out all the root's children.
                ValuableBase vlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(_prefab);
                vlb.transform.SetParent(_root.transform);
                vlb.transform.localPosition = Vector3.zero;
                vlb.m_PrePack = true;
                vlb.SetValue(_lVal[i], 1000);
            }

            new Packer() {m_FitScale = false, m_SclCol = 1.3f}.Pack_LL(_root.GetChilds());
        }

        private void OpenAll()
        {
            m_CurtainLeft.Close();
            m_CurtainRight.Close();

            bondDspCenter.Bond.Show();
            bondDspLeft.Bond.Show();
            bondDspRight.Bond.Show();
        }

        private void SetupBond(INumberBondKeyboardController _key, string _value, bool _show)
        {
            // The unknown shows the placeholder literal, and every other display shows its number.
            _key.Bond.SetValue(ReferenceEquals(_key, currentKeybordableBond)
                ? EquationQuizUtility.UnknownVariableLiteral
                : _value);

            if (!_show)
                _key.Bond.Hide();
            else _key.Bond.Show();

            // Every display except the unknown is locked against selection.
            _key.IsLocked = !ReferenceEquals(_key, currentKeybordableBond);
        }
    }
}
