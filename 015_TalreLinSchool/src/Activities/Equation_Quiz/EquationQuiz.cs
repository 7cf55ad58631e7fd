/*
 * Runs one equation quiz round. It fills a templated equation from the config with random
 * parameter values, solves it for x, and builds operator and value visuals with a quiz slot in
 * place of x. ComputeConfig drives each round: it clears the previous round and calls ParseEqt,
 * which stores the result in correctAnswer and in the config. After a short coroutine delay it
 * sets up the chosen input (card deck, pipe or keyboard), and LateUpdate centres the built
 * operation once. Each input hands its answer to the current ValuableQuiz through SetAnswer, whose
 * right and wrong events lead either to the end feedback or to an error sequence that shows the
 * solution; both paths end by showing the Next button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALRETRA.Math.Equation;
using DG.Tweening;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine.UI;
using TalreLin.School.Core.Utilities;
using TalreLin.NumericalInput.InputType;
using TalreLin.NumericalInput;
using TalreLin.School.Core.Tools.Card.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using Zenject;
using TalreLin.School.Core.Menus.SuccessfulFeedback;

namespace TalreLin.School.Activities.Equation_Quiz
{
    public class EquationQuiz : ActivityQuizController<EquationQuizConfig>
    {
        [Inject] private NumericalInputMultiplexer inputMultiplexer;
        
        /// <summary>
        /// When this feedback ends, the Next button is shown; Right subscribes that handler and
        /// OnDestroy removes it.
        /// </summary>
        [Inject] private FeedbackPlayer endFeedback;
        public ValuableOperatorBase m_VlbOpe;
        public ValuableOperatorBase m_VlbOpeMin;
        public SlotPointi m_Sl;
        public NumBox m_NmBx;
        public GameObject m_RootOperator;
        public RendererAnchor m_RA;
        [Inject] ValueableBk m_VlBk;
        /// <summary>
        /// Root of the operation built for the current round; ComputeConfig destroys it before
        /// building the next one.
        /// </summary>
        private GameObject m_CurrentOpe;
        /// <summary>
        /// Quiz slot standing for x. CreateXSlot hooks its right and wrong events and
        /// ClearCurrentQuzAction unhooks them.
        /// </summary>
        private ValuableQuiz m_CurrentQuiz;
        /// <summary>
        /// Objects ejected by the pipe during this round, kept so ClearPiped can destroy them.
        /// </summary>
        private List<GameObject> m_LNumPiped = new List<GameObject>();
        [SerializeField]private PipeVlb m_Pipe;
        [SerializeField]private CardDeck m_CdK;
        [SerializeField]private BoxCollider m_BxC;
        [SerializeField]private Touchable m_BtNext;
        public Color m_NextCol = Color.green;
        /// <summary>
        /// Operator layouts keyed by name; ParseEqt takes its top-level layout from the Equal,
        /// NoEqual or EqualMinus entry.
        /// </summary>
        Dictionary<string, OperationConfig> m_DConf = new Dictionary<string, OperationConfig>();
        /// <summary>
        /// Set by ComputeConfig so that LateUpdate centres the new operation once and then clears
        /// the flag.
        /// </summary>
        bool m_CenterOpe;

        /// <summary>
        /// Solved value of x, used by ShowSolution to place the right answer.
        /// </summary>
        private int correctAnswer;

        /// <summary>
        /// The last two drawn parameter values, kept so the next draw can avoid repeating them;
        /// m_LastAnswer2 holds -1 when the equation has no second parameter.
        /// </summary>
        public int m_LastAnswer1;
        public int m_LastAnswer2;

        [SerializeField]
        private ValuableContainer m_VlbCtn;

        [SerializeField]
        private BoxCollider m_BxPack;

        /// <summary>
        /// Solution visual built next to the x slot and passed to the operation; ParseEqt destroys
        /// it once the operation is computed.
        /// </summary>
        private GameObject goWhichFillsTheSlot;
        /// <summary>
        /// Representation names split from LInputRep. Index 0 is the answer prefab for keyboard,
        /// deck solution and pipe; index 1 is the optional pipe output.
        /// </summary>
        private List<string> currentInputRepList;

        protected override void StartInternal()
        {
            var opInf = CreateOpConf(true, false, true, "+", false);
            var opMin = CreateOpConf(false, false, true, "-", false);
            var opInfD = CreateOpConf(false, true, true, "+", true, 1.25f);
            var opEqDef = CreateOpConf(false, false, false, "=", false);
            var opEqD = CreateOpConf(false, true, true, "=", false, 3);
            var opEqMinDef = CreateOpConf(false, false, false, "=", false);


            m_DConf.Add("AddPointi", opInf);
            m_DConf.Add("AddPointi2", opInfD);
            m_DConf.Add("MinPointi", opMin);
            m_DConf.Add("NoEqual", opEqDef);
            m_DConf.Add("Equal", opEqD);
            m_DConf.Add("EqualMinus", opEqMinDef);

            // Every object the pipe ejects is recorded so it can be removed on the next round or
            // when Next appears.
            m_Pipe.m_OnEject += RegisterGoPiped;

            var size = m_BxPack.size;
            // Orthographic size is half the visible height, so size*2*aspect gives the visible
            // width, and the card area takes 90% of it. For example, size 5 and aspect 1.6 give
            // 5*2*1.6*0.9 = 14.4 units.
            size.x = Camera.main.orthographicSize*2*Camera.main.aspect*0.9f;
            m_BxPack.size = size;

            base.StartInternal();
        }
        
        protected override void OnDestroy()
        {
            // Unhooks the feedback and the quiz slot events so neither calls back into this
            // destroyed controller.
            endFeedback.End -= ActiveNextButton;
            ClearCurrentQuzAction();
        }

        void ClearCurrentQuzAction()
        {
            // There is nothing to unhook before the first x slot exists.
            if (m_CurrentQuiz == null) return;
            m_CurrentQuiz.m_OnRightAnswer -= Right;
            m_CurrentQuiz.m_OnWrongAnswer -= WrongAnswer;
        }

        public override void ComputeConfig(EquationQuizConfig config)
        {
            base.ComputeConfig(config);
            
            // Clears the previous round's pipe output and cards before the new equation is built.
            ClearPiped();
            m_CdK.Clear();

            if (m_CurrentOpe != null)
                Destroy(m_CurrentOpe);
            EquationQuizConfig.InputType type = config.CurrentInputType;
            // Only the input matching the config stays active; with Keyboard, both the pipe and
            // the deck are hidden.
            m_Pipe.gameObject.SetActive(type == EquationQuizConfig.InputType.Pipe);
            m_CdK.gameObject.SetActive(type == EquationQuizConfig.InputType.Deck);

            // Precalculate rslt :
            int rslt;
            // ParseEqt writes the solved value to the config, correctAnswer and rslt; the input
            // coroutine needs rslt to choose card values.
            m_CurrentOpe = ParseEqt(config, out rslt);

            StartCoroutine(ComputeInputCoroutine(config, rslt));

            // Next stays hidden until the feedback ends or the solution is shown, and its colour
            // is reset from the red a wrong answer leaves.
            m_BtNext.gameObject.SetActive(false);
            m_CenterOpe = true;
            m_BtNext.gameObject.GetComponent<Renderer>().material.color = m_NextCol;
        }

        void RegisterGoPiped(GameObject _go, Vector3 _Pos)
        {
            m_LNumPiped.Add(_go);
        }

        void ClearPiped()
        {
            for(int i = 0; i < m_LNumPiped.Count; i++)
            {
                if(m_LNumPiped[i]!=null)
                    Destroy(m_LNumPiped[i]);
            }
            m_LNumPiped.Clear();
        }

        IEnumerator ComputeInputCoroutine(EquationQuizConfig _conf, int _rslt)
        {
            // we wait a little bit for the view to compute in ActivityQuizController in order to know how much space we have
            yield return new WaitForSeconds(0.05f);
            // Splits the representation names once per round; the deck, pipe, keyboard and
            // solution paths all read from this list.
            currentInputRepList = AppUtils.SplitText(_conf.LInputRep, separators);

            switch (_conf.CurrentInputType)
            {
                case EquationQuizConfig.InputType.Deck:
                    inputMultiplexer.Hide<uint>();
                    m_CdK.m_LRep = currentInputRepList;
                    // Without an explicit range, the cards span the result ±6, with the lower
                    // bound held at 1 or more. For result 3: min = max(1, -3) = 1, max = 9, amount
                    // = min(5, 8) = 5.
                    var minValue = _conf.DRangeMin == -1 ? Mathf.Max(1, _rslt -6) : _conf.DRangeMin;
                    var maxValue = _conf.DRangeMax == -1 ? _rslt + 6 : _conf.DRangeMax;
                    int amount = Mathf.Min(5, maxValue - minValue);
                    var nb = EquationQuizUtility.CreateRandomIntListIncludingValue(_rslt, amount, minValue, maxValue);
                    m_CdK.m_Root.transform.localScale = Vector3.one;
                    m_CdK.Compute(nb);
                    m_CdK.AddTouchMethod<CardVlb>(CardClicked);

                    // Lays the cards out inside the pack box whose width StartInternal sets.
                    new Packer(m_BxPack).Pack_LL(m_CdK.m_Root);
                    break;
                case EquationQuizConfig.InputType.Pipe:
                    inputMultiplexer.Hide<uint>();
                    // The first name gives the prefab the pipe produces; a second name, when
                    // present, sets its output prefab.
                    m_Pipe.m_RepPrefab = m_VlBk.GetElement(currentInputRepList[0]);

                    if (currentInputRepList.Count > 1)
                        m_Pipe.m_OutPutPrefab = m_VlBk.GetElement(currentInputRepList[1]);
                    break;
                case EquationQuizConfig.InputType.Keyboard:
                {
                    // Keyboard answers arrive asynchronously through OpenInputAndRequest.
                    OpenInputAndRequest();
                } break;
            }
        }

        private void CardClicked(CardVlb _cd)
        {
            // Clicks are ignored once the slot holds an answer; after a valid click the deck is
            // disabled and the card's value is wrapped in a container as the answer.
            if (m_CurrentQuiz.VlbAnswer != null) return;

            m_CdK.SetActive(false);
            var valuable = instantiator.InstantiatePrefabForComponent<ValuableBase>(_cd.GetVlb());
            valuable.SetValue(_cd.IntValue);
            var container = CreateAnswer(valuable, _cd.IntValue);
            m_CurrentQuiz.SetAnswer(container);
        }

        /// <summary>
        /// Open console and wait for input
        /// </summary>
        private async void OpenInputAndRequest() {
            // Returns at once if the slot is already answered. After the await, a true first item
            // in the response ends without giving an answer.
            if (m_CurrentQuiz.VlbAnswer != null) return;
            var response = await inputMultiplexer.RequestInput<uint>();
            if (response.Item1) return;
            var uinput = response.Item2;
           // The unsigned input is cast to int and shown with the first input representation.
           var valuable = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlBk.GetElement(currentInputRepList[0]).GetComponent<ValuableBase>());
            var container = CreateAnswer(valuable, (int) uinput);
            m_CurrentQuiz.SetAnswer(container);
        }

        private ValuableContainer CreateAnswer(ValuableBase valuableBase, int value)
        {
            var container = instantiator.InstantiatePrefabForComponent<ValuableContainer>(m_VlbCtn);
            container.SetValuable(valuableBase);
            // Turns off every Touchable in the container so the placed answer can't be interacted
            // with.
            container.gameObject.ApplyAll<Touchable>(t => t.enabled = false);
            container.SetValue(value, 1000);
            return container;
        }

        OperationConfig CreateOpConf(bool _isVertical, bool _decal, bool _showSign, string _ope, bool _showEqual, float _decalF = 1)
        {
            return new OperationConfig
            {
                m_IsVertical = _isVertical,
                m_Decal = _decal,
                m_ShowEqual = _showEqual,
                m_ShowSign = _showSign,
                m_operator = _ope,
                m_DecalFactor = _decalF
            };
        }

        /// <summary>
        /// Next button handler. It forwards to the base RightAnswer whatever the outcome; a wrong
        /// answer has already pointed m_NextStep at the Back step.
        /// </summary>
        public void Next()
        {
            RightAnswer();
        }

        void CenterOperation(GameObject _go)
        {
            // Empties the operator root and places the new operation at its origin with unit scale
            // before the anchor is recomputed.
            m_RootOperator.transform.localPosition = Vector3.zero;
            m_RootOperator.ClearAllChild();
            _go.transform.parent = m_RootOperator.transform;
            _go.transform.localPosition = Vector3.zero;
            _go.transform.localScale = Vector3.one * 1;
            m_RA.Compute();
        }

        ValuableOperatorBase CreateOperation_LLL(GameObject _Go1, GameObject _Go2, ValuableOperatorBase _vlb, GameObject _GoWhichFillsTheSlot = null, bool isRight = false)
        {
            ValuableOperatorBase operation = instantiator.InstantiatePrefabForComponent<ValuableOperatorBase>(_vlb);
            // Vertical and no offset are only initial values; ConfigOperator later overwrites them
            // from the chosen layout.
            operation.m_Vertical = true;
            operation.m_Decal = false;
            if (_GoWhichFillsTheSlot != null)
                operation.SetGO(_Go1, _Go2, _GoWhichFillsTheSlot,isRight);
            else operation.SetGO(_Go1, _Go2);
            return operation;
        }

        ValuableOperatorBase ConfigOperator(ValuableOperatorBase _vO, OperationConfig _conf)
        {
            _vO.m_Vertical = _conf.m_IsVertical;
            _vO.m_Decal = _conf.m_Decal;
            _vO.m_DecalFactor = _conf.m_DecalFactor;
            _vO.SetSign(_conf.m_operator);
            // Compute applies the layout, so it comes after every field and the sign have been
            // set.
            _vO.Compute();
            return _vO;
        }

        GameObject ParseEqt(EquationQuizConfig _conf, out int _rslt)
        {
            MthEquation eqt = MthEquation.Parse(_conf.Eqt);

            // compute innverse equation if needed.
            bool sameEqMemb = !_conf.Eqt.Contains("-");

            // A template containing a minus forces the sign to be shown; ParseEqt later copies
            // that flag to the operators. A template without a minus starts out treated as a
            // same-member form.
            if (!sameEqMemb)
            {
                _conf.ShowSign = true;
            }

            //check form of equation
            if (sameEqMemb)
            {
                List<MthTermeBase> lt = new List<MthTermeBase>();
                // It stays a same-member form only when exactly one x term is found across both
                // members and the group holding it contains nothing else.
                MthTermesUtils.GetTermes(true, ref lt, eqt.LeftMember, "x");
                MthTermesUtils.GetTermes(true, ref lt, eqt.RightMember, "x");
                if (lt.Count == 1)
                    // Ax + B = Cx + D
                    sameEqMemb = lt[0].Parent.LTerm.Count == 1;
                else sameEqMemb = false;
            }

           
            List<MthTermeStr> lTemp = new List<MthTermeStr>();
            MthTermesUtils.GetTermes<MthTermeStr>(true, ref lTemp, eqt.LeftMember);
            MthTermesUtils.GetTermes<MthTermeStr>(true, ref lTemp, eqt.RightMember);
            // Number terms are dropped, leaving the named terms such as a, b and x; more than two
            // named terms means b is in use.
            lTemp.RemoveAll(t => t is MthTermeNum);

            int nbParams = lTemp.Count;

            // Random.Range with int bounds excludes the upper bound, so Max + 1 lets Max itself be
            // drawn.
            int a = Random.Range(_conf.Min, _conf.Max + 1);
            int b = Random.Range(_conf.Min, _conf.Max + 1);

            // When Min and Max are more than one apart, a is redrawn until it differs from both
            // previous answers.
            if(Mathf.Abs(_conf.Max - _conf.Min) > 1)
            {
                while (a == m_LastAnswer1 || a == m_LastAnswer2)
                    a = Random.Range(_conf.Min, _conf.Max + 1);
            }
            // Without a second parameter, b becomes -1, and that value is also stored as the last
            // second answer.
            if(nbParams > 2)
            {
                if (Mathf.Abs(_conf.Max - _conf.Min) > 1 && _conf.Max > _conf.Min)
                {
                    // The ternary binds loosest, so same-member forms never redraw b. Other forms
                    // redraw until b differs from a and from the previous b; for example, a = 4
                    // and b = 4 force another draw.
                    while (sameEqMemb ? false : a == b || b == m_LastAnswer2)
                        b = Random.Range(_conf.Min, _conf.Max + 1);
                }
            }
            else b = -1;
            m_LastAnswer1 = a;
            m_LastAnswer2 = b;
            string eqtCmp = _conf.Eqt;
            // Forms that are not same-member put the larger value in a and the smaller in b, so
            // draws a = 3, b = 7 give a = 7, b = 3. Replace substitutes every 'a' and 'b'
            // character in the template.
            if (!sameEqMemb)
            {
                eqtCmp = eqtCmp.Replace("a", Mathf.Max(a, b).ToString());
                eqtCmp = eqtCmp.Replace("b", Mathf.Min(a, b).ToString());
            }
            else
            {
                eqtCmp = eqtCmp.Replace("a", a.ToString());
                eqtCmp = eqtCmp.Replace("b", b.ToString());
            }
                


            eqt = MthEquation.Parse(eqtCmp);
            List<string> lRep = new List<string>();
            lRep.Add(_conf.RepVar1);
            lRep.Add(_conf.RepVar2);


            // The substituted equation is printed and parsed again before solving for x. The
            // result is wrapped in an addition group and simplified so that its first term is a
            // number.
            MthEquationSolver solver = new MthEquationSolver(MthEquation.Parse(eqt.Print(-1, true)), "x");

            MthTermeGpAdd newTerm = new MthTermeGpAdd(solver.Solve());
            MthEquationSimplifier.SimplifyTerm(newTerm);
            float rslt = ((MthTermeNum)newTerm.LTerm[0]).NumValue;

            // The int cast truncates the float toward zero; the config, the out value and
            // correctAnswer all receive the same integer.
            _conf.Rslt = (int)(rslt);
            _rslt = (int)(rslt) ;
            correctAnswer = (int)rslt;

            // Only the first term of each member becomes a visual. Each number takes the next
            // entry of lRep, which holds two entries, so at most two numbers can be shown.
            GameObject goL = CreateFromMthTerm(eqt.LeftMember.LTerm[0], _conf, ref lRep);
            GameObject goR = CreateFromMthTerm(eqt.RightMember.LTerm[0], _conf, ref lRep);

            ValuableOperatorBase op = CreateOperation_LLL(goL, goR, m_VlbOpe);
            string opConf = _conf.ShowEqual ? "Equal" : "NoEqual";

            // EqualMinus replaces NoEqual for forms that are not same-member.
            bool equAndMin = !sameEqMemb && !_conf.ShowEqual;
            if (equAndMin)
            {
                opConf = "EqualMinus";
            }

            // OperationConfig is a struct, so this is a copy, and changing its flags leaves the
            // stored layout as it was.
            OperationConfig ope = m_DConf[opConf];
            ope.m_ShowSign = _conf.ShowSign;
            ope.m_ShowEqual = _conf.ShowEqual;
            ConfigOperator(op, ope);
            if(equAndMin)
            {
                // This layout is centred horizontally and forced to a left offset.
                op.m_HAnchor = RendererAnchor.AnchorTypeH.MIDDLE;
                op.m_ForceDecalL = new Vector3(-1,0,0);
            }

            // Computed again after the anchor and offset changes.
            op.Compute();

            // The solution visual was only needed while building the operation, so it is destroyed
            // here.
            if (goWhichFillsTheSlot != null) {
                Destroy(goWhichFillsTheSlot);
            }
            return op.gameObject;
        }

        ValuableBase GetRep(string _rep)
        {
            GameObject element = m_VlBk.GetElement(_rep);
            if (element == null)
            {
                // An unknown name is logged and replaced by the Interro element.
                Debug.Log(_rep);
                element = m_VlBk.GetElement("Interro");
            }
            return element.GetComponent<ValuableBase>();
        }

        ValuableOperatorBase GetVlbOpe(OperationConfig _opC)
        {
            ValuableOperatorBase _res = null;
            // The minus operator prefab is used only for subtraction with the equal sign hidden.
            if (_opC.m_operator == "-" && !_opC.m_ShowEqual)
                _res = m_VlbOpeMin;
            else _res = m_VlbOpe;

            return _res;
        }

        GameObject CreateFromMthTerm(MthTermeBase _mth, EquationQuizConfig _conf, ref List<string> _Lrep)
        {
            GameObject go = null;
            // For a group such as a+b-c, each number becomes a value visual using the next
            // representation. The named term becomes the x slot plus a solution visual held in
            // goWhichFillsTheSlot.
            if (_mth is MthTermeGpBase) // This is a term e.g. a+b-c
            {
                //==> Compute left and right term
                MthTermeGpBase _mthg = _mth as MthTermeGpBase;
                List<GameObject> LGO = new List<GameObject>();
                for (int i = 0; i < _mthg.LTerm.Count; i++)
                {
                    if (_mthg.LTerm[i] is MthTermeNum)
                    {
                        LGO.Add(CreateFromMthTerm_LL((int)(((MthTermeNum)_mthg.LTerm[i]).NumSignedValue), GetRep(_Lrep[0])));
                        _Lrep.RemoveAt(0);
                    }
                    else //MthTermeStr
                    {
                        // The solution visual looks up the whole LInputRep string as a single
                        // name.
                        goWhichFillsTheSlot = CreateFromMthTerm_LL(_conf.Rslt, GetRep(_conf.LInputRep));
                        LGO.Add(CreateXSlot(_conf.Rslt, GetRep(_conf.RepX)));
                    }
                }

                // The group type decides the sign; a group that is none of the four types keeps
                // '-'.
                string sign = _mthg is MthTermeGpAdd ? "+" : "-";
                sign = _mthg is MthTermeGpSub ? "-" : sign;
                sign = _mthg is MthTermeGpMult ? "*" : sign;
                sign = _mthg is MthTermeGpDiv ? "/" : sign;
                // The offset is on when the config is not appended, using factor 1.5.
                OperationConfig _conf2 = CreateOpConf(_conf.IsVert, !_conf.IsAppended, true, sign, _conf.ShowEqual, 1.5f);
                ValuableOperatorBase vlbOpe = GetVlbOpe(_conf2);

                // isRight is true when a solution visual exists and the group starts with a
                // number. Only the first two visuals are joined, so the group needs at least two
                // terms.
                bool isRight = goWhichFillsTheSlot != null && _mthg.LTerm[0] is MthTermeNum; 
                //==> CreateOperation
                go = CreateOperation_LLL(LGO[0], LGO[1], vlbOpe, goWhichFillsTheSlot, isRight ).gameObject;

                //==> ConfigOperator
                _conf2.m_ShowSign = _conf.ShowSign;
                _conf2.m_ShowEqual = _conf.ShowEqual;

                ConfigOperator(go.GetComponent<ValuableOperatorBase>(), _conf2);
            }
            else if (_mth is MthTermeNum) // This is a value e.g. 15
            {
                // A lone number uses the next representation, which is then removed from the list.
                go = CreateFromMthTerm_LL((int)((MthTermeNum)_mth).NumSignedValue, GetRep(_Lrep[0]));
                _Lrep.RemoveAt(0);
            }
            else
            {
                // Any other term is taken as x and becomes the quiz slot.
                go = CreateXSlot(_conf.Rslt, GetRep(_conf.RepX));
            }
            return go;
        }

        GameObject CreateXSlot(int _value, ValuableBase _rep)
        {
            // The slot shows the result in the RepX prefab, and its ValuableQuiz becomes the
            // current quiz; building another slot would replace it.
            GameObject result = CreateFromMthTerm_LL(_value, _rep);
            //==> Handle result !
            m_CurrentQuiz = result.GetComponent<ValuableQuiz>() ;
            m_CurrentQuiz.m_OnRightAnswer += Right;
            m_CurrentQuiz.m_OnWrongAnswer += WrongAnswer;
            
            return result;
        }

        void Right()
        {
            ClearCurrentQuzAction();

            // The handler is removed before being added so repeated right answers don't stack
            // handlers.
            endFeedback.End -= ActiveNextButton;
            endFeedback.End += ActiveNextButton;
            endFeedback.Play();
        }

        void ActiveNextButton()
        {
            // Hides both inputs and clears the pipe output and the cards so no further answer can
            // be given.
            m_BtNext.gameObject.SetActive(true);

            m_Pipe.gameObject.SetActive(false);
            m_CdK.gameObject.SetActive(false);

            ClearPiped();
            m_CdK.Clear();
        }

        protected override void WrongAnswer()
        {
            ClearCurrentQuzAction();
            TrackError();
            // Progression moves to the Back step of the current config instead.
            m_NextStep = progressionController.CurrentConfig.Back;
            m_BtNext.gameObject.GetComponent<Renderer>().material.color = Color.red;
            m_CdK.gameObject.SetActive(false);
            m_Pipe.gameObject.SetActive(false);

            // The sequence shows the error, waits 0.75 s, resets the slot, waits 0.25 s, then
            // places the solution.
            var seq = new ActionSerie();
            seq.AddAction(() => errorNotifier.DisplayError());
            seq.AddAction(new ActionWait(0.75f));
            seq.AddAction(m_CurrentQuiz.Reset);
            seq.AddAction(new ActionWait(0.25f));
            seq.AddAction(ShowSolution);

            actionManager.Add(seq);
        }

        private void ShowSolution()
        {
            ValuableBase solutionValueable = null;
            // Deck and keyboard rebuild a container the same way a player answer is built; the
            // pipe creates its own object carrying the value.
            switch (progressionController.CurrentConfig.CurrentInputType)
            {
                case EquationQuizConfig.InputType.Deck:
                case EquationQuizConfig.InputType.Keyboard:
                    var valuable = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlBk.GetElement(currentInputRepList[0]).GetComponent<ValuableBase>());
                    solutionValueable = CreateAnswer(valuable, correctAnswer);
                    break;
                case EquationQuizConfig.InputType.Pipe:
                    solutionValueable = m_Pipe.CreateT(correctAnswer);
                    break;
            }

            m_CurrentQuiz.SetAnswer(solutionValueable);
            // Next is shown right away, still red from WrongAnswer.
            ActiveNextButton();
        }

        GameObject CreateFromMthTerm_LL(int _Value, ValuableBase _rep)
        {
            GameObject go = null;
         
                ValuableBase valuable = instantiator.InstantiatePrefabForComponent<ValuableBase>(_rep);
                valuable.SetValue(_Value);
                go = valuable.gameObject;

                // Children are packed into m_BxC without scaling, the collider is fitted to the
                // renderers, and dragging is turned off so equation pieces stay fixed.
                Pack(valuable.LChild);
                if (go.GetComponent<BoxCollider>() != null)
                    go.GetComponent<BoxCollider>().FitWithRenderer();
                Dragable drg = go.GetComponentRecu<Dragable>();
                if (drg != null)
                    drg.enabled = false;

            return go;
        }

        void Pack(List<GameObject> _LGo)
        {
            Packer pck = new Packer(m_BxC);
            pck.m_Recenter = true;
            pck.m_FitScale = false;
            pck.m_SclCol = 1;
            pck.m_IterationNbr = 10;
            pck.Pack(_LGo);
        }

        void LateUpdate()
        {
            // The flag makes centring happen once, in the LateUpdate after ComputeConfig.
            if (m_CenterOpe)
            {
                CenterOperation(m_CurrentOpe);
                m_CenterOpe = false;
            }
        }

        /// <summary>
        /// Layout parameters for one operator; as a struct, each assignment or argument passes a
        /// copy.
        /// </summary>
        private struct OperationConfig
        {
            public bool m_IsVertical;
            public bool m_Decal;
            public bool m_ShowEqual;
            public bool m_ShowSign;
            public string m_operator;
            public float m_DecalFactor;
        }
    }
}
