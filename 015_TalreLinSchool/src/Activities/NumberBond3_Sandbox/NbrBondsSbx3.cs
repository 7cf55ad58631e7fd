/*
 * Runs a number-bond sandbox. For each new model from the model manager it builds a touch handle
 * per valuable. ComputeDico then ties the model's whole and its two parts to the main, left and
 * right disks and to the equations that must be answered about them. A ghost drag or a pick calls
 * SelectNums, which marks the chosen disk with "?" and may open the sign panel. ChooseSign checks
 * the sign and starts the first unsolved equation linked to that valuable. OnEqtComplete chains to
 * linked equations and restores the disk numbers, and ComputeDico writes to the disk texts that
 * ComputeConfig chose.
 */
using System.Collections.Generic;
using TalreLin.School.Activities.NumberBond2_Sandbox.Scripts;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace TalreLin.School.Activities.NumberBond3_Sandbox
{
    public class NbrBondsSbx3 : ActivitySandboxController<NumberBond3SandboxConfig>
    {
        [Inject]
        private ControlPanelInputPipeController pipeController;

        [Inject]
        private ErrorNotifier errorNotifier;

        [SerializeField]
        private ModelMgrBase m_MdlMgr;

        [SerializeField]
        private ModelBase m_CurrentModel; //Le model affiché à l'écran à un instant T
        [SerializeField]
        private Trash m_Trash; //la poubelle
        [SerializeField]
        private ModelTouch m_MdlTchPrefab; //ModelTouch Prefab pour avoir les touch control

        [SerializeField]
        private MultiPipeBase m_MPipe; // Store the "bonds view" representation with vertical layout
        [SerializeField]
        private MultiPipeBase m_MPipeH; // Store the "bonds view" representation with horizontal layout
        
        /// <summary>
        /// Sign panel: SelectNums opens it, ChooseSign and UnSelect hide it, the wrong-sign
        /// animation scales it, and ComputeConfig moves its GUIAnchor in horizontal layout.
        /// </summary>
        [SerializeField]
        private GameObject m_RootBTPM;
        [SerializeField]
        private GameObject m_Ghost;

        /// <summary>
        /// Needs at least four entries, since ComputeDico and ComputeConfig index them directly.
        /// Indices 0 and 1 are the main-disk equations, 2 is the left part and 3 is the right part.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("m_LEqt")]
        private List<NbrBondEqt> numberBondEqts = new List<NbrBondEqt>();

        [SerializeField]
        private BondLayout m_BondUp;
        [SerializeField]
        private BondLayout m_BondLeft;

        /// <summary>
        /// Rebuilt by OnNewModel with one touch per valuable of the current model; XGhost scans it
        /// to find the valuable nearest the ghost.
        /// </summary>
        public List<ModelTouch> m_LMTouch = new List<ModelTouch>(); //Stock la liste des ModelTouch
        
        /// <summary>
        /// These point at the disk texts of m_BondLeft or m_BondUp, as chosen by ComputeConfig from
        /// the layout.
        /// </summary>
        public BondDsp TextLeft {get; private set;}
        public BondDsp TextRight {get; private set;}
        public BondDsp TextMain {get; private set;}

        /// <summary>
        /// True when the two parts are equal, as in 6 = 3 + 3. Only equations 0 and 2 are then
        /// used, and two correct equations finish the bond instead of four.
        /// </summary>
        private bool m_EquationIsADouble;

        /// <summary>
        /// Valuable picked by SelectNums and read by ChooseSign; it goes back to null in UnSelect
        /// or once all its equations are correct.
        /// </summary>
        private ValuableBase currentValuableBase;

        /// <summary>
        /// Equation currently being answered; EqtOnSelected and the completion chain in
        /// OnEqtComplete move it.
        /// </summary>
        private NbrBondEqt currentBondEqt;

        /// <summary>
        /// Maps each valuable of the current model to the equations about it; ComputeDico rebuilds
        /// it for every new model.
        /// </summary>
        private Dictionary<ValuableBase, List<NbrBondEqt>> m_DVlbEqt = new Dictionary<ValuableBase, List<NbrBondEqt>>();

        /// <summary>
        /// Valuables whose values show on the main, left and right disks; ComputeDico sets them,
        /// and they stay null until the first model arrives.
        /// </summary>
        private ValuableBase vlbLinkedToLeft;
        private ValuableBase vlbLinkedToRight;
        private ValuableBase vlbLinkedToMain;

        /// <summary>
        /// Copy of config.ShowGhost, read at every point where the ghost is brought back.
        /// </summary>
        private bool showGhost;

        /// <summary>
        /// Equations start hidden and only appear once a sign is chosen. OnDestroy removes these
        /// handlers so the manager and the equations stop calling into this object after it is
        /// gone.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            m_MdlMgr.m_OnNewModel += OnNewModel;

            foreach (NbrBondEqt eqt in numberBondEqts)
            {
                eqt.SetActive(false);
                
                eqt.onSelected += EqtOnSelected;
                eqt.onComplete += OnEqtComplete;
            }
        }

        private void OnDestroy()
        {
            m_MdlMgr.m_OnNewModel -= OnNewModel;

            foreach (NbrBondEqt eqt in numberBondEqts)
            {
                eqt.onSelected -= EqtOnSelected;
                eqt.onComplete -= OnEqtComplete;
            }
        }
        
        /// <summary>
        /// Re-selecting the current equation is ignored; otherwise the previous one is unselected
        /// with false before the new one becomes current.
        /// </summary>
        private void EqtOnSelected(NbrBondEqt eqt)
        {
            if (currentBondEqt == eqt)
            {
                return;
            }
            
            if (currentBondEqt != null)
            {
                currentBondEqt.UnSelect(false);
            }
            currentBondEqt = eqt;
        }

        /// <summary>
        /// The old touches were parented to the old model, so destroying its GameObject removes
        /// them as well; clearing the list drops the stale references.
        /// </summary>
        private void OnNewModel(ModelBase _mdl)
        {
            //on Detruit le précedent Model
            if (m_CurrentModel != null)
            {
                Destroy(m_CurrentModel.gameObject);
            }

            m_LMTouch.Clear();

            m_CurrentModel = _mdl; //on affecte le nouveau Model
            m_MdlMgr.LockModel(m_CurrentModel); //On bloque le nouveau Model
            m_CurrentModel.transform.position = Vector3.zero; //on lui affecte une position

            instantiator.InstantiateComponent<RendererAnchor>(m_CurrentModel.gameObject).Compute();
            //on Effectue les differentes action pour le nouveau Model

            m_Trash.RegisterGO(m_CurrentModel.gameObject); //on enregistre l'object dans la poubelle

            List<ValuableBase> lVbl = m_CurrentModel.LVbl; //on enregistre la liste des ValuableBase du model

            // One touch per valuable, given the model's orientation and parented to the model so
            // it goes away with it.
            for (int i = 0; i < lVbl.Count; i++)
            {
                var mTch =
                    instantiator.InstantiatePrefabForComponent<ModelTouch>(m_MdlTchPrefab); //on instantie les modelTouch

                mTch.Init(lVbl[i]); //on les initialise

                mTch.SetVertical(_mdl.m_IsVertical);
                mTch.transform.SetParent(m_CurrentModel.transform); //on les met en tant que enfant de l'object
                m_LMTouch.Add(mTch);
            }

            m_MPipe.HidePipe();

            // Rebuilds the valuable-to-equation map and writes the new values on the disks.
            ComputeDico(); 
            m_Ghost.SetActive(showGhost);
        }

        /// <summary>
        /// A wrong answer restarts the current equation. A right one is marked correct, and the
        /// first linked equation not yet correct is started. Outside a double, equations 0 and 1
        /// are linked to each other, so solving one main equation moves straight to the other. With
        /// nothing left, the selection ends and the ghost returns. The disks are refreshed last to
        /// replace the "?" left by the selection.
        /// </summary>
        private void OnEqtComplete(NbrBondEqt _eqt, bool _isRight)
        {
            if (_isRight == false)
            {
                errorNotifier.DisplayError();
                currentBondEqt.StartEqt();
                return;
            }

            SoundMgr.PlaySoundOnCam("Sounds/yeah");
            _eqt.IsCorrect = true;
            _eqt.SetActive(false);

            bool assigned = false;

            foreach (NbrBondEqt linkedEqt in currentBondEqt.LinkedEqtList)
            {
                if (!linkedEqt.IsCorrect)
                {
                    currentBondEqt = linkedEqt;
                    currentBondEqt.SetActive(true);
                    currentBondEqt.StartEqt();
                    assigned = true;
                    break;
                }
            }

            if (!assigned)
            {
                UnSelect();
                m_Ghost.SetActive(showGhost);
            }

            UpdateDisksValue();
        }

        /// <summary>
        /// Example: for 6 = 3 + 3 only equations 0 and 2 are mapped, so both must be correct; for 5
        /// = 3 + 2 all four must be.
        /// </summary>
        public bool AllEquationsAreComplete()
        {
            int nrCorrectEquations = 0;
            for (int i = 0; i < numberBondEqts.Count; i++)
            {
                if (numberBondEqts[i].IsCorrect)
                {
                    nrCorrectEquations++;
                }
            }

            if (m_EquationIsADouble)
            {
                return nrCorrectEquations >= 2;
            }
            else
            {
                return nrCorrectEquations >= 4;
            }
        }

        public List<int> GetLValue()
        {
            return m_MdlMgr.GetLValue();
        }

        /*
         * On genere un dico pour lier les ValuableBase de l'objet en cour
         * avec la liste des Equation concernant.
         */
        private void ComputeDico()
        {
            m_DVlbEqt.Clear();

            List<ValuableBase> lCorrectPaths = new List<ValuableBase>(); //listes des ValuableBase correspondants au parsage
            List<ValuableBase> lWrongPaths = new List<ValuableBase>(); //listes des ValuableBase des mauvais parsage

            // DCol holds two lists, keyed by LKeys[0] and LKeys[1]. One list holds the whole and
            // the other holds the two parts; the count check further down decides which is which.
            lCorrectPaths = m_CurrentModel.DCol[m_CurrentModel.LKeys[0]];

            lWrongPaths = m_CurrentModel.DCol[m_CurrentModel.LKeys[1]];

            m_EquationIsADouble = false;
            // A double is detected in whichever list has two valuables with the same IntValue.
            if (lCorrectPaths.Count == 2 && lCorrectPaths[0].IntValue == lCorrectPaths[1].IntValue)
            {
                m_EquationIsADouble = true;
            }
            if (lWrongPaths.Count == 2 && lWrongPaths[0].IntValue == lWrongPaths[1].IntValue)
            {
                m_EquationIsADouble = true;
            }

            // Equation 0 is always a main equation; equation 1 is added only when the parts
            // differ, so a double asks a single main equation.
            List<NbrBondEqt> lMainEqt = new List<NbrBondEqt>();
            lMainEqt.Add(numberBondEqts[0]);
            if (!m_EquationIsADouble)
            {
                lMainEqt.Add(numberBondEqts[1]);
            }

            List<NbrBondEqt> lLeftEqt = new List<NbrBondEqt>();
            lLeftEqt.Add(numberBondEqts[2]);

            List<NbrBondEqt> lRightEqt = new List<NbrBondEqt>();
            lRightEqt.Add(numberBondEqts[3]);

            // Example: lists [5] and [3, 2] give main 5, left 3 and right 2. Then 5 maps to
            // equations 0 and 1, 3 to equation 2, and 2 to equation 3. Any other count in the
            // first list treats that list as the two parts and takes the whole from the second
            // list.
            if (lCorrectPaths.Count == 1)
            {
                vlbLinkedToMain = lCorrectPaths[0];
                vlbLinkedToLeft = lWrongPaths[0];
                vlbLinkedToRight = lWrongPaths[1];

                m_DVlbEqt.Add(lCorrectPaths[0], lMainEqt);
                m_DVlbEqt.Add(lWrongPaths[0], lLeftEqt);
                // In a double the second part shares the left-disk list, so both equal parts lead
                // to the same equation.
                m_DVlbEqt.Add(lWrongPaths[1], m_EquationIsADouble ? lLeftEqt : lRightEqt);

                // Both main equations get the same answer list, built from the whole. In a double
                // the right equation gets none, because no valuable maps to it.
                lMainEqt[0].SetLAnswer(m_CurrentModel.ComputeLSzEqt(lCorrectPaths[0]));
                if (!m_EquationIsADouble)
                {
                    lMainEqt[1].SetLAnswer(m_CurrentModel.ComputeLSzEqt(lCorrectPaths[0]));
                }

                lLeftEqt[0].SetLAnswer(m_CurrentModel.ComputeLSzEqt(lWrongPaths[0]));
                if (!m_EquationIsADouble)
                {
                    lRightEqt[0].SetLAnswer(m_CurrentModel.ComputeLSzEqt(lWrongPaths[1]));
                }
            }
            else
            {
                // Same mapping with the lists swapped, for example [3, 2] and [5].
                vlbLinkedToMain = lWrongPaths[0];
                vlbLinkedToLeft = lCorrectPaths[0];
                vlbLinkedToRight = lCorrectPaths[1];

                m_DVlbEqt.Add(lWrongPaths[0], lMainEqt);
                m_DVlbEqt.Add(lCorrectPaths[0], lLeftEqt);
                m_DVlbEqt.Add(lCorrectPaths[1], m_EquationIsADouble ? lLeftEqt : lRightEqt);

                lMainEqt[0].SetLAnswer(m_CurrentModel.ComputeLSzEqt(lWrongPaths[0]));
                if (!m_EquationIsADouble)
                {
                    lMainEqt[1].SetLAnswer(m_CurrentModel.ComputeLSzEqt(lWrongPaths[0]));
                }

                lLeftEqt[0].SetLAnswer(m_CurrentModel.ComputeLSzEqt(lCorrectPaths[0]));
                if (!m_EquationIsADouble)
                {
                    lRightEqt[0].SetLAnswer(m_CurrentModel.ComputeLSzEqt(lCorrectPaths[1]));
                }
            }

            // Linking the two main equations lets OnEqtComplete chain from one to the other; in a
            // double, equation 0 stands alone, so its links are cleared.
            if (!m_EquationIsADouble)
            {
                lMainEqt[0].AddLinkedEqt(lMainEqt[1]);
                lMainEqt[1].AddLinkedEqt(lMainEqt[0]);
            }
            else
            {
                lMainEqt[0].ClearLinkedEqt();
            }

            // The disks show plain values until a selection swaps one for "?".
            TextMain.SetValue(vlbLinkedToMain.Value.ToString());
            TextLeft.SetValue(vlbLinkedToLeft.Value.ToString());
            TextRight.SetValue(vlbLinkedToRight.Value.ToString());
        }

        public override void ComputeConfig(NumberBond3SandboxConfig config)
        {
            base.ComputeConfig(config);

            m_MdlMgr.SetVertical(config.IsVertical);
            
            // Only the pipe that matches the orientation stays active.
            m_MPipeH.gameObject.SetActive(!config.IsVertical);
            m_MPipe.gameObject.SetActive(config.IsVertical);

            showGhost = config.ShowGhost;
            // Disks appear only when ShowDisks is set: the left-side bond in vertical layout, the
            // upper bond in horizontal layout.
            m_BondLeft.gameObject.SetActive(config.IsVertical && config.ShowDisks);
            m_BondUp.gameObject.SetActive(!config.IsVertical && config.ShowDisks);

            // The texts default to the left-side bond and are switched to the upper bond below
            // when horizontal, so they follow the layout even when the disks are hidden.
            TextLeft = m_BondLeft.m_TextLeft;
            TextRight = m_BondLeft.m_TextRight;
            TextMain = m_BondLeft.m_TextMain;

            // Horizontal layout places the four equations in a two-by-two grid, keeping their
            // depth. Main equations 0 and 1 go in the left column, part equations 2 and 3 in the
            // right.
            if (!config.IsVertical)
            {
                float xLeft = -5.5f;
                float xRight = 5.5f;
                float yUp = -4f;
                float yDown = -6f;
                float z = numberBondEqts[0].transform.localPosition.z;

                numberBondEqts[0].transform.localPosition = new Vector3(xLeft, yUp, z);
                numberBondEqts[1].transform.localPosition = new Vector3(xLeft, yDown, z);
                numberBondEqts[2].transform.localPosition = new Vector3(xRight, yUp, z);
                numberBondEqts[3].transform.localPosition = new Vector3(xRight, yDown, z);

                // Moves the sign panel's anchor to 0.1 of the viewport height.
                GUIAnchor guiAnchor = m_RootBTPM.GetComponent<GUIAnchor>();
                guiAnchor.m_ViewportPosition.y = 0.1f;

                TextLeft = m_BondUp.m_TextLeft;
                TextRight = m_BondUp.m_TextRight;
                TextMain = m_BondUp.m_TextMain;
            }
        }

        /// <summary>
        /// Requires that SelectNums has set currentValuableBase to a key of m_DVlbEqt. The sign is
        /// accepted when the first string from ComputeLSzEqt for that valuable contains it.
        /// Otherwise only the wrong-sign animation runs.
        /// </summary>
        public void ChooseSign(string _sign)
        {
            if (m_CurrentModel.ComputeLSzEqt(currentValuableBase, true, true)[0].Contains(_sign) == false)
            {
                actionManager.Add(ActWrongSign());
                return;
            }

            // Pipe input stays blocked until Reset clears it.
            pipeController.BlockPipe = true;

            if (currentBondEqt != null)
            {
                currentBondEqt.UnSelect(true);
            }
            
            m_RootBTPM.SetActive(false);

            List<NbrBondEqt> lNbrBondEqt = m_DVlbEqt[currentValuableBase];
            
            // Every equation of the valuable becomes visible, but only the first one not yet
            // correct is activated and started. In a double both parts map to equation 2, so
            // picking either part asks that same equation.
            foreach (NbrBondEqt eqt in lNbrBondEqt)
            {
                eqt.gameObject.SetActive(true);
            }

            foreach (NbrBondEqt eqt in lNbrBondEqt)
            {
                if (!eqt.IsCorrect)
                {
                    eqt.SetActive(true);
                    currentBondEqt = eqt;
                    currentBondEqt.StartEqt();
                    break;
                }
            }
        }

        /// <summary>
        /// Runs in order: error sound, then the panel grows from 1 to 2 over 0.5 s with an elastic
        /// ease and shrinks from 2 to 0 over 0.25 s. Last, the ghost returns and UnSelect hides the
        /// panel and resets its scale to 1, so the next opening starts at normal size.
        /// </summary>
        private ActionBase ActWrongSign()
        {
            ActionSerie ActWrongSign = new ActionSerie();

            ActionDelegate ActSound = new ActionDelegate();
            ActSound.StartActionEvent += delegate { SoundMgr.PlaySoundOnCam("Sounds/puuu"); };

            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.ElasticOut, Vector3.one,
                Vector3.one * 2, 0.5f);

            ActInt.m_UpdateValue += delegate
            {
                m_RootBTPM.transform.localScale = ActInt.GetValue();
            };

            ActionInterpolateVec3 ActInt2 = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadIn, Vector3.one * 2,
                Vector3.zero, 0.25f);

            ActInt2.m_UpdateValue += delegate
            {
                m_RootBTPM.transform.localScale = ActInt2.GetValue();
            };

            ActionDelegate ActUnSelect = new ActionDelegate();
            ActUnSelect.StartActionEvent += delegate
            {
                m_Ghost.SetActive(showGhost);
                UnSelect();
            };

            ActWrongSign.AddAction(ActSound);
            ActWrongSign.AddAction(ActInt);
            ActWrongSign.AddAction(ActInt2);
            ActWrongSign.AddAction(ActUnSelect);

            return ActWrongSign;
        }

        /// <summary>
        /// Marks the valuable's disk with "?", clears unfinished equations and opens the sign panel
        /// only if the matching touch reports IsX. When every equation mapped to the valuable is
        /// already correct, those equations pulse together and the selection is dropped. The
        /// valuable must be a key of m_DVlbEqt, or the lookup throws.
        /// </summary>
        public void SelectNums(ValuableBase _vlb)
        {
            ShowQuestionMarkOnCorrespondingDisk(_vlb);

            m_Ghost.SetActive(false);

            if (currentBondEqt!= null)
            {
                currentBondEqt.UnSelect(true);
            }

            bool show = false;

            // Unfinished equations are reset and hidden; solved ones stay visible but inactive.
            for (int i = 0; i < numberBondEqts.Count; ++i)
            {
                if (!numberBondEqts[i].IsCorrect)
                {
                    numberBondEqts[i].Reset();
                    numberBondEqts[i].gameObject.SetActive(false);
                }
                numberBondEqts[i].SetActive(false);
            }

            // Every other touch leaves pointer mode; the picked touch's IsX decides whether the
            // sign panel opens.
            for (int i = 0; i < m_LMTouch.Count; i++)
            {
                if (m_LMTouch[i].m_Vlb != _vlb)
                {
                    m_LMTouch[i].SetPointiMode(false);
                }
                else
                {
                    show = m_LMTouch[i].IsX;
                }
            }

            currentValuableBase = _vlb;

            m_RootBTPM.SetActive(show);

            bool fullEquationIsCorrect = true;
            for (int i = 0; i < m_DVlbEqt[currentValuableBase].Count; ++i)
            {
                if (!m_DVlbEqt[currentValuableBase][i].IsCorrect)
                {
                    fullEquationIsCorrect = false;
                    break;
                }
            }

            // Example: in 6 = 3 + 3 both parts map to equation 2, so once it is solved, picking
            // either 3 pulses it instead of asking again.
            if (fullEquationIsCorrect)
            {
                m_Ghost.SetActive(showGhost);
                show = false;
                
                ActionParallel actionParallel = new ActionParallel();
                
                for (int i = 0; i < m_DVlbEqt[currentValuableBase].Count; ++i)
                {
                    if (m_DVlbEqt[currentValuableBase][i].IsCorrect)
                    {
                        actionParallel.AddAction(ActEqtCompleted(m_DVlbEqt[currentValuableBase][i].gameObject));
                    }
                }

                currentValuableBase = null;
                actionManager.Add(actionParallel);
            }
            
            // With no panel there is no pending choice, so the selection is cleared; this also
            // turns off the picked touch.
            if (!show)
            {
                UnSelect();
            }
        }

        /// <summary>
        /// Pulse for a solved equation: scale goes from 1 to 1.5 over 0.75 s with an elastic ease,
        /// then back to 1 over 0.25 s.
        /// </summary>
        private ActionBase ActEqtCompleted(GameObject _go)
        {
            ActionSerie as1 = new ActionSerie();

            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.ElasticOut, Vector3.one,
                Vector3.one * 1.5f, 0.75f);

            ActInt.m_UpdateValue += delegate { _go.transform.localScale = ActInt.GetValue(); };

            ActionInterpolateVec3 ActInt2 =
                new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadIn, Vector3.one * 1.5f, Vector3.one, 0.25f);

            ActInt2.m_UpdateValue += delegate { _go.transform.localScale = ActInt2.GetValue(); };

            as1.AddAction(ActInt);
            as1.AddAction(ActInt2);

            return as1;
        }

        /// <summary>
        /// Clears every touch highlight, the chosen valuable, every equation's active state and the
        /// sign panel. The scale reset undoes the wrong-sign shrink to zero.
        /// </summary>
        private void UnSelect()
        {
            for (int i = 0; i < m_LMTouch.Count; i++)
            {
                m_LMTouch[i].SetPointiMode(false);
            }

            currentValuableBase = null;
            for (int i = 0; i < numberBondEqts.Count; ++i)
            {
                numberBondEqts[i].SetActive(false);
            }

            m_RootBTPM.SetActive(false);
            m_RootBTPM.transform.localScale = Vector3.one;
        }

        //show a question mark on the disk linked to the given valuable
        public void ShowQuestionMarkOnCorrespondingDisk(ValuableBase _vlb)
        {
            // Each disk is checked on its own; UpdateDisksValue puts the numbers back.
            if (_vlb == vlbLinkedToMain)
            {
                TextMain.SetValue("?");
            }

            if (_vlb == vlbLinkedToLeft)
            {
                TextLeft.SetValue("?");
            }

            if (_vlb == vlbLinkedToRight)
            {
                TextRight.SetValue("?");
            }
        }

        /// <summary>
        /// Does nothing until ComputeDico has linked all three disks, that is, before the first
        /// model.
        /// </summary>
        public void UpdateDisksValue()
        {
            if (vlbLinkedToMain != null && vlbLinkedToLeft != null && vlbLinkedToRight != null)
            {
                TextMain.SetValue(vlbLinkedToMain.Value.ToString());
                TextLeft.SetValue(vlbLinkedToLeft.Value.ToString());
                TextRight.SetValue(vlbLinkedToRight.Value.ToString());
            }
        }

        /// <summary>
        /// Maps a disk text back to the touch of its linked valuable. Returns null if the disk is
        /// none of the three or no touch holds that valuable.
        /// </summary>
        public ModelTouch GetModelLinkToDisk(BondDsp _WhichDisk)
        {
            for (int i = 0; i < m_LMTouch.Count; i++)
            {
                if (_WhichDisk == TextLeft && m_LMTouch[i].m_Vlb == vlbLinkedToLeft)
                {
                    return m_LMTouch[i];
                }
                else if (_WhichDisk == TextRight && m_LMTouch[i].m_Vlb == vlbLinkedToRight)
                {
                    return m_LMTouch[i];
                }
                else if (_WhichDisk == TextMain && m_LMTouch[i].m_Vlb == vlbLinkedToMain)
                {
                    return m_LMTouch[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the view to its empty state: no current model, pipe shown, equations reset and
        /// hidden, disks at 0. Pipe input is unblocked again after ChooseSign blocked it.
        /// </summary>
        public void Reset()
        {
            // Reset the main view
            m_Ghost.SetActive(false);
            m_MPipe.ShowPipe();
            m_CurrentModel = null;

            if (currentBondEqt != null)
            {
                currentBondEqt.UnSelect(true);
            }
            numberBondEqts.ForEach((eqt) =>
            {
                eqt.Reset();
                eqt.SetActive(false);
                eqt.gameObject.SetActive(false);
            });
            m_RootBTPM.SetActive(false);

            TextMain.SetValue("0");
            TextLeft.SetValue("0");
            TextRight.SetValue("0");

            pipeController.BlockPipe = false;
        }

        // Cancel current selection et move the ghost
        public void Cancel()
        {
            // Unlike SelectNums, this leaves solved equations as they are; the disks get their
            // numbers back in place of any "?".
            UnSelect();
            m_Ghost.SetActive(showGhost);

            if (currentBondEqt != null)
            {
                currentBondEqt.UnSelect(true);
            }

            for (int i = 0; i < numberBondEqts.Count; ++i)
            {
                NbrBondEqt eqt = numberBondEqts[i];
                if (!eqt.IsCorrect)
                {
                    eqt.Reset();
                    eqt.gameObject.SetActive(false);
                }
            }

            UpdateDisksValue();
        }
    }
}
