/*
 * Runs a two-sided comparison sandbox. Valuables dropped or created in the left and right zones
 * are kept in two lists, their values are summed, and a sign widget between the zones shows
 * greater, less or equal. Tools created from the control panel are placed alternately in each
 * zone. They then go through the same add path used for drops, which registers them with that
 * side's Trash and clamps their dragging to the zone. Each frame UpValue refreshes the sums and
 * then UpdateSign compares them, animating the sign only when the comparison changes. An optional
 * text per side shows the values as a sum or a decomposition, chosen by SetTextMode, and
 * ComputeConfig decides which valuable pipes feed each side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using Zenject;

using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.SignGLE;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.Sign_Sandbox
{
    public class SandBoxGLE : TalreLin.School.Core.Activities.Sandbox.ActivitySandboxController<SignSandboxConfig>
    {
        /// <summary>
        /// Injected source of pipe prefabs; ComputeConfig fetches the coin pipe from it by name.
        /// </summary>
        [Inject] private PipeVlbBk m_PipeBk;
        //Gle Sign
        public GLESignBase m_GLESign;
        /// <summary>
        /// Last computed sum of each side; ComputeStyle compares these two.
        /// </summary>
        private int m_ValueLeft;
        private int m_ValueRight;
        /// <summary>
        /// Sign last applied; UpdateSign acts only when a new comparison differs from it.
        /// </summary>
        private GLESignTypes currentSign;
        //Zone
        public GameObject m_GoZoneLeft;
        public GameObject m_GoZoneRight;
        /// <summary>
        /// Zone bounds read from the renderers; each add re-reads them with the width narrowed by
        /// 1.5.
        /// </summary>
        private Bounds m_LeftBd;
        private Bounds m_RightBd;
        //Trash
        [SerializeField]
        private Trash m_TrashLeft;
        [SerializeField]
        private Trash m_TrashRight;
        [SerializeField] private TextMesh m_TextL;
        [SerializeField] private TextMesh m_TextR;
        [SerializeField] private TextMesh m_TextSign;
        [SerializeField] private BoxCollider m_ZontTL;
        [SerializeField] private BoxCollider m_ZontTR;
        [SerializeField] private GameObject m_Pano;
        /// <summary>
        /// Formats a side's ordered int values into its text; null (mode 0) blanks all three texts.
        /// </summary>
        private System.Func<List<int>,string> m_FuncText = null;

        private List<ValuableBase> m_LLeftVlb = new List<ValuableBase>();
        private List<ValuableBase> m_LRightVlb = new List<ValuableBase>();

        /// <summary>
        /// Counts seen at the last sum, so UpValue recomputes a side only when its list size
        /// changes or a recompute is forced.
        /// </summary>
        private int m_NbrLeft = 0;
        private int m_NbrRight = 0;

        /// <summary>
        /// When set, the sign is shown only while both sums are equal.
        /// </summary>
        private bool m_EqualOnly = false;

        private bool m_DisplayEqt=true;

        [SerializeField] private MultiPipeBase m_PipeLeft;
        [SerializeField] private MultiPipeBase m_PipeRight;
        [SerializeField] private PipeVlb m_PipePrefab;

        [SerializeField] ValuableContainer m_ValuableContainer;

        protected override void StartInternal()
        {
            base.StartInternal();
            //placer les panneaux
            Initzone();
            // Zones are sized first, so their bounds exist before RegisterValuableTool places any
            // created tool.
            controlPanelManager.GetComponent<Core.Menus.ControlPanel.ControlPanelCreateController>().OnCreateValuableTool += RegisterValuableTool;
        }

        private void OnDestroy()
        {
            // Unity's null check is also false for a manager already destroyed during teardown, so
            // the unsubscribe is skipped then.
            if (controlPanelManager)
            {
                controlPanelManager.GetComponent<Core.Menus.ControlPanel.ControlPanelCreateController>().OnCreateValuableTool -= RegisterValuableTool;
            }
        }

        // initialiser la taille des zones
        private void Initzone()
        {
            Vector3 vTaille = Vector3.zero;
            // Width scale is three quarters of half the visible width, and height scale is three
            // quarters of the full visible height; with orthographicSize 5 and aspect 16:9 this
            // gives x ≈ 6.67 and y = 7.5.
            vTaille.x = Camera.main.orthographicSize * Camera.main.aspect * 0.75f;
            vTaille.y = Camera.main.orthographicSize * 2 * 0.75f;
            vTaille.z = 1f;
            m_GoZoneLeft.transform.localScale = vTaille;
            m_GoZoneRight.transform.localScale = vTaille;

            m_LeftBd = m_GoZoneLeft.BoundsRender(true);
            m_RightBd = m_GoZoneRight.BoundsRender(true);

            // The text colliders take the zone's x scale, so each side's text is packed to its
            // zone's width.
            m_ZontTL.transform.localScale = new Vector3(m_GoZoneLeft.transform.localScale.x,1,1);
            m_ZontTR.transform.localScale = new Vector3(m_GoZoneRight.transform.localScale.x, 1, 1);

            ComputeText();
        }

        /// <summary>
        /// Starts false, so the first created tool goes to the right zone, the next to the left,
        /// and so on alternately.
        /// </summary>
        private bool lastCreatedToolRight = false;

        //Quand un outil est crée
        private void RegisterValuableTool(ValuableBase valuableTool)
        {
            //on lui assigne une position de création
            Bounds bd = lastCreatedToolRight ? m_LeftBd : m_RightBd;
            // The tool is centred in the chosen zone on x and y, keeping its z.
            Vector3 v = valuableTool.transform.localPosition;
            v.x = bd.center.x;
            v.y = bd.center.y;
            valuableTool.transform.localPosition = v;

            if(lastCreatedToolRight) AddToLeft_LL(valuableTool);
            else AddToRight_LL(valuableTool);
            lastCreatedToolRight = !lastCreatedToolRight;

            // A value change keeps the list size the same, so without this forced recompute the
            // sums would not update.
            valuableTool.m_OnValueChange += ForceUpValue;
        }

        private void ForceUpValue(int _value)
        {
            UpValue(true);
        }

        public override void ComputeConfig(SignSandboxConfig config)
        {
            base.ComputeConfig(config);

            m_EqualOnly = config.EqualOnly;
            m_DisplayEqt = config.Equation;
            m_TextL.gameObject.SetActive(m_DisplayEqt);
            m_TextR.gameObject.SetActive(m_DisplayEqt);
            m_TextSign.gameObject.SetActive(m_DisplayEqt);

            // Pipe names follow the config flags in this fixed order, and Dice selects the dominos
            // pipe; both sides get the same list.
            List<string> LPipeNames = new List<string>();
            if (config.Nums) LPipeNames.Add("Pipe_Nums");
            if (config.NumsModel) LPipeNames.Add("Pipe_NumsModel");
            if (config.Number) LPipeNames.Add("Pipe_Number");
            if (config.Dice) LPipeNames.Add("Pipe_Dominos");
            if (config.Number10) LPipeNames.Add("Pipe_Number10");
            if (config.Present) LPipeNames.Add("Pipe_Present");

            MultiPipeBase.MajPipes(m_PipeLeft, LPipeNames);
            MultiPipeBase.MajPipes(m_PipeRight, LPipeNames);

            if (config.Coins)
            {
                // Coin pipes are added to each side after MajPipes; the last PipeList entry is
                // taken as the new coin pipe and given the shared valuable container.
                var vlbPipe = m_PipeBk.GetElement("RealCoins");
                ConfiurePipe_LL(ref m_PipeLeft, vlbPipe);
                m_PipeLeft.PipeList[m_PipeLeft.PipeList.Count - 1].VlbCtn = m_ValuableContainer;
            
                ConfiurePipe_LL(ref m_PipeRight, vlbPipe);
                m_PipeRight.PipeList[m_PipeRight.PipeList.Count - 1].VlbCtn = m_ValuableContainer;
            }

            // MaxValue is passed unchanged to both pipes; the config's default is -1.
            m_PipeLeft.SetMaxValue(config.MaxValue);
            m_PipeRight.SetMaxValue(config.MaxValue);
        }

        /// <summary>
        /// Placera les objets Nums dans les listes et les zones
        /// </summary>
        /// <param name="_v"></param>
        public void AddToLeft(GameObject _v)
        {
            // Needs a ValuableBase on the object itself.
            AddToLeft_LL(_v.GetComponent<ValuableBase>());
        }

        public void AddToLeft_LL(ValuableBase _v)
        {
            m_TrashLeft.RegisterCpt(_v);
            // Bounds are re-read from the renderer and narrowed by 1.5 in width around the same
            // centre (0.75 per side), so a 10-wide zone gives drag limits 8.5 wide.
            m_LeftBd = m_GoZoneLeft.BoundsRender(true);

            Vector3 vSize = m_LeftBd.size;
            vSize.x -= 1.5f;
            m_LeftBd.size = vSize;

            AddToSide_LLL(_v, m_LeftBd, ref m_LLeftVlb);

            // Text is refreshed right away, while the sums wait for the next UpValue.
            ComputeText();
        }

        public void AddToRight(GameObject _v)
        {
            AddToRight_LL(_v.GetComponent<ValuableBase>());
        }

        public void AddToRight_LL(ValuableBase _v)
        {
            m_TrashRight.RegisterCpt(_v);
            // Same steps as the left side, against the right zone, Trash and list.
            m_RightBd = m_GoZoneRight.BoundsRender(true);
            Vector3 vSize = m_RightBd.size;
            vSize.x -= 1.5f;
            m_RightBd.size = vSize;

            AddToSide_LLL(_v, m_RightBd, ref m_LRightVlb);
            ComputeText();
        }

        private void AddToSide_LLL(ValuableBase _v, Bounds _bd, ref List<ValuableBase> _lv)
        {
            _lv.Clean();
            // A valuable already in the list is left as is, so its drag limits are not reset; the
            // caller's Trash registration still runs.
            if (_lv.Contains(_v)==false)
            {
                _lv.Add(_v);

                Dragable f = _v.gameObject.GetComponentRecu<Dragable>();
                // Drag limits are set as absolute x/y corners of the zone bounds, with z 0.
                f.m_BornIsLocal = false;
                f.m_Born = new Vector3(1, 1, 0);
                f.m_BornMin = new Vector3(_bd.min.x, _bd.min.y, 0);
                f.m_BornMax = new Vector3(_bd.max.x, _bd.max.y, 0);
            }
        }

        public void RemoveNums(Nums _n)
        {
            // Removes from both lists, so it works whichever side holds the Nums; List.Remove
            // ignores absent entries.
            m_LLeftVlb.Remove(_n);
            m_LRightVlb.Remove(_n);
        }

        public void AddNums(Nums _n)
        {
            // Sides split at world x = 0: positive x goes right, and zero or negative goes left.
            if (_n.transform.position.x > 0) AddToRight_LL(_n);
            else AddToLeft_LL(_n);
        }

        /// <summary>
        /// Update pour mettre a jour les calcul des signes
        /// </summary>
        protected override void UpdateInternal()
        {
            base.UpdateInternal();
            // Sums are refreshed before the comparison, so the sign reflects this frame's lists.
            UpValue();
            UpdateSign();
            
        }

        private void UpdateSign()
        {
            GLESignTypes newSign = ComputeStyle();
            // Nothing happens while the comparison is unchanged, so the animation is queued once
            // per change.
            if (newSign != currentSign)
            {
                currentSign = newSign;
                if (m_EqualOnly == false)
                {
                    m_GLESign.gameObject.SetActive(true);
                    // The queued sequence passes through Equals before showing the new sign.
                    actionManager.Add(ComputeAct(currentSign));
                }
                else
                {
                    // In equals-only mode the widget is hidden for Greater or Less, and set to
                    // Equals with zero duration.
                    m_GLESign.gameObject.SetActive(newSign == GLESignTypes.Equals);
                    if (newSign == GLESignTypes.Equals) m_GLESign.ComputeStyle(GLESignTypes.Equals, 0f);
                }
            }
        }

        private ActionBase ComputeAct(GLESignTypes _newSign)
        {
            // Sequence: switch to Equals over 0.25, wait 0.15, then switch to the target sign over
            // 0.25; the lambda keeps the sign passed in.
            ActionSerie actSer = new ActionSerie();
            actSer.AddAction(() => { m_GLESign.ComputeStyle(GLESignTypes.Equals, 0.25f); });
            actSer.AddAction(new ActionWait(0.15f));
            actSer.AddAction(() => { m_GLESign.ComputeStyle(_newSign, 0.25f); });

            return actSer;
        }

        private GLESignTypes ComputeStyle()
        {
            // Example: left 7 and right 4 give Greater; 3 and 3 give Equals.
            GLESignTypes newSign = GLESignTypes.Equals;
            if (m_ValueLeft > m_ValueRight) newSign = GLESignTypes.Greater;
            else if (m_ValueLeft < m_ValueRight) newSign = GLESignTypes.Less;
            return newSign;
        }

        //Vérifie les listes de nums present pour les coter
        private void UpValue(bool force = false)
        {
            m_LLeftVlb.Clean();
            m_LRightVlb.Clean();
            // Text is rebuilt on every call, so mode changes and moved valuables show without
            // waiting for a count change; the sums are not.
            ComputeText();
            //left
            if (force || m_NbrLeft != m_LLeftVlb.Count)
            {
                m_ValueLeft=SumLVlb(m_LLeftVlb);
                m_NbrLeft = m_LLeftVlb.Count;
                // Text is refitted only when that side's sum is recomputed.
                PackText_LL(m_ZontTL, m_TextL);
            }

            //Right
            if (force || m_NbrRight != m_LRightVlb.Count)
            {
                m_ValueRight = SumLVlb(m_LRightVlb);
                m_NbrRight = m_LRightVlb.Count;
                PackText_LL(m_ZontTR, m_TextR);
            }
        }

        //additionne la valeur des Vlb
        private int SumLVlb(List<ValuableBase> _lVlb)
        {
            int iValue = 0;
            _lVlb.Clean();
            for (int i = 0; i < _lVlb.Count; ++i)
            {
                // Each Value is cast to int before adding; an empty list gives 0.
                iValue += (int)_lVlb[i].Value;
            }
            return iValue;
        }


        #region ComputeText

        private void ComputeText()
        {
            if (m_FuncText!=null)
            {
                m_TextL.text=ComputeText_LL(m_LLeftVlb, m_FuncText);
                m_TextR.text=ComputeText_LL(m_LRightVlb, m_FuncText);
                // Like the sign widget, equals-only mode shows no sign between unequal totals.
                m_TextSign.text = m_EqualOnly && currentSign != GLESignTypes.Equals ? "" : m_GLESign.CurrentSign.ToSymbol();
            }
            else
            {
                m_TextL.text = "";
                m_TextR.text = "";
                m_TextSign.text = "";
            }
        }

        private string ComputeText_LL(List<ValuableBase> _lVlb, Func<List<int>, string> _func)
        {

            // Works on a copy, so sorting leaves the side's list order untouched.
            var ListVlbSorted = new List<ValuableBase>();
            ListVlbSorted.AddRange(_lVlb);

            // Values are read left to right by world x.
            ListVlbSorted.Sort((V1, V2) => {return V1.transform.position.x.CompareTo(V2.transform.position.x); });

            for (int i = 0; i < ListVlbSorted.Count - 1; ++i)
            {
                // Entries tied on x are swapped so the smaller y comes first, and the scan
                // restarts after each swap.
                if (ListVlbSorted[i].transform.position.x == ListVlbSorted[i + 1].transform.position.x &&
                   ListVlbSorted[i].transform.position.y > ListVlbSorted[i + 1].transform.position.y)
                {

                    var vlbTmp = ListVlbSorted[i];
                    var vlbTmp2 = ListVlbSorted[i + 1];
                    ListVlbSorted[i] = vlbTmp2;
                    ListVlbSorted[i + 1] = vlbTmp;
                    i = 0;
                }
            }

            List<int> LVInt = new List<int>();
            // The IntValue of each valuable, in that order, is passed to the formatter.
            ListVlbSorted.ApplyFunc( v => LVInt.Add(v.IntValue));

            return _func.Invoke(LVInt);
        }



        private string SumValues(List<int> _lV)
        {
            // Example: [3, 5, 2] gives "10"; an empty list gives "0".
            return _lV.Sum().ToString();
        }

        private string DecomposeValues(List<int> _lV)
        {
            // Example: [3, 5, 2] gives "3 + 5 + 2"; a single value gives just that value, and an
            // empty list gives "0".
            string final = "";
            for (int i = 0; i < _lV.Count; ++i)
            {
                final += _lV[i].ToString();
                if (i < _lV.Count - 1) final += " + ";
            }

            if (_lV.Count == 0) final = "0";

            return final;
        }

        #endregion

        /// <summary>
        /// Reduit le texte si il sort de la zone de score
        /// </summary>
        /// <param name="_col"></param>
        /// <param name="_text"></param>
        private void PackText_LL(BoxCollider _col, TextMesh _text)
        {
            // Scale is reset to one before packing, so each fit starts from the text's unscaled
            // size.
            _text.transform.localScale = Vector3.one;
            new Packer(_col) {m_AllowFill=false}.Pack_LL(_text.gameObject);
        }

        public void CleanList()
        {
            m_LLeftVlb.Clean();
            m_LRightVlb.Clean();
        }

        public void Reset()
        {
            m_LLeftVlb.Clean();
            // Destroys every tracked valuable's object on both sides, then empties the lists;
            // Unity carries out Destroy at the end of the frame.
            m_LLeftVlb.ApplyFunc(v => Destroy(v.gameObject));

            m_LRightVlb.Clean();
            m_LRightVlb.ApplyFunc(v => Destroy(v.gameObject));

            m_LLeftVlb.Clear();
            m_LRightVlb.Clear();
        }

        public void SetTextMode(int _i)
        {
            // Ignored entirely when the config turns the equation text off.
            if (m_DisplayEqt)
            {
                // 0 hides the texts, 1 lists the values as a decomposition and 2 shows their
                // total; any other value keeps the current mode but still bumps the panel and
                // raises the event.
                if (_i == 0)
                {
                    m_FuncText = null;
                }
                else if (_i == 1)
                {
                    m_FuncText = DecomposeValues;
                }
                else if (_i == 2)
                {
                    m_FuncText = SumValues;
                }
                BumpPano();
                if (m_EvtTextPresentationHasChanged != null) m_EvtTextPresentationHasChanged.Invoke();
            }
        }
        public void BumpPano()
        {
            actionManager.Add(ActBumpPano());
        }

        private ActionBase ActBumpPano()
        {
            ActionSerie actS = new ActionSerie();

            // The panel shrinks to 0.8 scale with an elastic-in ease over 0.2, then returns to 1
            // with elastic-out over 0.2, played in series.
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.ElasticIn, Vector3.one, Vector3.one * 0.8f, 0.2f);
            ActInt.m_UpdateValue += () => m_Pano.transform.localScale = ActInt.GetValue();

            ActionInterpolateVec3 ActIntB = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.ElasticOut, Vector3.one * 0.8f, Vector3.one, 0.2f);
            ActIntB.m_UpdateValue += () => m_Pano.transform.localScale = ActIntB.GetValue();

            actS.AddAction(ActInt);
            actS.AddAction(ActIntB);

            return actS;
        }



        public List<ValuableBase> GetLeftValues(){
            // Returns the live list, not a copy, so changes by the caller affect the sums and
            // text.
            return m_LLeftVlb;
        }

        public List<ValuableBase> GetRightValues(){
            return m_LRightVlb;
        }
        private void ConfiurePipe_LL(ref MultiPipeBase _mPipe, PipeVlb _pipePrefab)
        {
            // The prefab is instantiated through the injector, so its own injections are filled
            // before it joins the pipe.
            var newPipe = instantiator.InstantiatePrefabForComponent<PipeVlb>(_pipePrefab);
            _mPipe.AddPipe(newPipe);
        }
        public void AddPipeListener(UnityAction<ValuableBase> _FuncL,UnityAction<ValuableBase> _FuncR)
        {
            // Each side's eject event gets its own listener.
            m_PipeLeft.m_EvtEjectVlb.AddListener(_FuncL);
            m_PipeRight.m_EvtEjectVlb.AddListener(_FuncR);
        }

        public void AddSwitchListener(UnityAction _FuncDetectSwitch)
        {
            // One listener serves the switch touches of both pipes.
            m_PipeLeft.m_EvtSwitchTouch.AddListener(_FuncDetectSwitch);
            m_PipeRight.m_EvtSwitchTouch.AddListener(_FuncDetectSwitch);
        }

        public void AddTextPresentationHasChangedListener(UnityAction _FuncDetecCentralButton)
        {
            m_EvtTextPresentationHasChanged.AddListener(_FuncDetecCentralButton);
        }

        public void GetPipesPosition(ref Vector3 _PosLeft,ref Vector3 _PosRight)
        {
            // World positions of both pipes are written into the caller's variables.
            _PosLeft = m_PipeLeft.transform.position;
            _PosRight = m_PipeRight.transform.position;
        }
        
        public bool WheelsAreVisibleOnLeftPipe()
        {
            // Only the left pipe is checked.
            return m_PipeLeft.SwitcherIsVisible();
        }

        /// <summary>
        /// Raised by SetTextMode after the text mode is applied.
        /// </summary>
        public UnityEvent m_EvtTextPresentationHasChanged;
    }
}
