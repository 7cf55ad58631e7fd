/*
 * Runs a quiz round in which the learner builds a model for an addition or subtraction, then drops
 * the right number into the model's answer slot. ComputeConfig clears the scene, spawns two
 * falling operand numbers and writes the main equation with the unknown literal. The model manager
 * reports new or destroyed models to AddModel and RemoveModel, which show or hide the OK button.
 * ValidModel checks the current model, turns it into an answer slot and spawns answer numbers.
 * OnNewAnswer then either finishes the round and shows Next, or tracks an error and respawns the
 * numbers.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Activities.NoomModelIntro_Quiz.Scripts;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Soustracteur;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.NoomModelIntro2_Quiz
{
    public class ModelIntroGame2 : ActivityQuizController<ModelIntro2QuizConfig>
    {
        /// <summary>
        /// Objects spawned for the current round: operands, models and the answer slot. They are
        /// cleared through AppUtils.ClearGOList when the next round is configured.
        /// </summary>
        private List<GameObject> m_LGoModel = new List<GameObject>();
        /// <summary>
        /// Answer numbers spawned after a valid model, plus any added through RegisterGO; this list
        /// is cleared and refilled each time the answers are respawned.
        /// </summary>
        private List<GameObject> m_LGoInput = new List<GameObject>();
        
        /// <summary>
        /// Y coordinate at which operand and answer numbers are placed.
        /// </summary>
        private float m_NumsGround = -5;

        [SerializeField] private ModelMgrIntro m_MdlMgr = null;
        [SerializeField] private GameObject m_RootTools = null;
        [SerializeField] private Soustracter m_ToolS = null;
        [SerializeField] private Core.Tools.Additionneur.Additionneur m_ToolA = null;
        [SerializeField] private Touchable m_BTOk = null;
        [SerializeField] private Touchable m_BTNext = null;
			
        /// <summary>
        /// Answer slot returned by the model manager once a model is validated; OnNewAnswer
        /// compares dropped values with its Value.
        /// </summary>
        private SlotPointi m_CurrentSlot = null;
        /// <summary>
        /// After ComputeConfig, m_CurrentValue1 holds the larger operand and m_CurrentValue2 the
        /// smaller one.
        /// </summary>
        private int m_CurrentValue1 = 0;
        private int m_CurrentValue2 = 0;
        
        /// <summary>
        /// When set, this box becomes m_BornBox on each Dragable that this class spawns or
        /// registers.
        /// </summary>
        public BoxCollider m_BornBox = null;

        [SerializeField] private TextMesh m_EqtDsl = null;
        /// <summary>
        /// Label of the most recently added model; it gets the answer written in on a right answer
        /// and is pulsed when a model is wrong.
        /// </summary>
        private TextMesh m_CurrentEqtDsp = null;
        [SerializeField] private TextMesh m_MainEqtDsp = null;

        private bool m_IsAddition;
        public MoneyBlitz_Quiz.NumsYeahAnim m_EndAnim = null;

        /// <summary>
        /// Buttons and model-manager events are subscribed before base.StartInternal runs.
        /// </summary>
        protected override void StartInternal()
        {
            m_BTOk.m_TouchDown += ValidModel;
            m_BTNext.m_TouchDown += Next;
            m_MdlMgr.m_OnNewModel += AddModel;
            m_MdlMgr.m_OnModelDestroyed += RemoveModel;
            base.StartInternal();
        }
        
        /// <summary>
        /// The label text is the model's ToString with each ? swapped for the unknown literal. It
        /// is parented to the model 0.15 units below the model position, tagged DoNotBounds, and
        /// becomes m_CurrentEqtDsp.
        /// </summary>
        private void AddEqtDsp(ModelBase _model)
        {
            string l_str = _model.ToString();
            var l_txt = instantiator.InstantiatePrefabForComponent<TextMesh>(m_EqtDsl);
            l_txt.text = l_str.Replace("?", EquationQuizUtility.UnknownVariableLiteral);
            l_txt.transform.parent = _model.transform;
            l_txt.transform.position = _model.GetMdlPos() + new Vector3(0f, -0.15f, 0);
            l_txt.gameObject.tag = "DoNotBounds";
            m_CurrentEqtDsp = l_txt;
        }
        
        public override void ComputeConfig(ModelIntro2QuizConfig config)
        {
            base.ComputeConfig(config);            
            
            ClearScene();
            // l_isLst is true only when the range yields more than one candidate. Each template
            // gets its own draw: for example, ValueX "x" with a drawn 5 becomes "5".
            List<int> l_lst = AppUtils.CreateIntList(config.RangeMin, config.RangeMax);
            
            bool l_isLst = l_lst.Count > 1;
            string l_val = config.ValueX.Replace("x", AppUtils.GetElt(l_lst, l_isLst).ToString());
            string l_val2 = config.ValueY.Replace("y", AppUtils.GetElt(l_lst, l_isLst).ToString());

            // After substitution, both templates must be integer text, or int.Parse throws.
            int l_Int1 = int.Parse(l_val);
            int l_Int2 = int.Parse(l_val2);

            // CreateNums must return a ModelNums here; with as, any other type gives null and the
            // property reads below would fail.
            ModelNums l_npi1 = NumsFactory.CreateNums(instantiator, l_Int1) as ModelNums;
            ModelNums l_npi2 = NumsFactory.CreateNums(instantiator, l_Int2) as ModelNums;

            if (l_npi1.m_Tch != null && l_npi1.m_Tch is Dragable && m_BornBox != null)
            {
                (l_npi1.m_Tch as Dragable).m_BornBox = m_BornBox;
            }
            if (l_npi2.m_Tch != null && l_npi2.m_Tch is Dragable && m_BornBox != null)
            {
                (l_npi2.m_Tch as Dragable).m_BornBox = m_BornBox;
            }

            // Operands start 2.5 units to the left and right of centre, and each then gets a
            // one-second BackOut fall action.
            l_npi1.transform.position = new Vector3(-2.5F, m_NumsGround, 0F);
            l_npi2.transform.position = new Vector3(2.5F, m_NumsGround, 0F);

            m_MdlMgr.RegisterVlb(l_npi1.gameObject);
            m_MdlMgr.RegisterVlb(l_npi2.gameObject);
            // Tracking them in m_LGoModel lets the next ClearScene remove them.
            m_LGoModel.Add(l_npi1.gameObject);
            m_LGoModel.Add(l_npi2.gameObject);

            // For example, drawn values 3 and 8 give Value1 8 and Value2 3, so a subtraction is
            // shown as 8 - 3 and never as 3 - 8.
            m_CurrentValue1 = Mathf.Max(l_Int1, l_Int2);
            m_CurrentValue2 = Mathf.Min(l_Int1, l_Int2);
          
            for (int iMod = 0; iMod < m_LGoModel.Count; iMod++)
            {
                actionManager.Add(ActionUtils.ActGOFall(m_LGoModel[iMod], 
                    m_LGoModel[iMod].transform.position, 1, Ease.BackOut));
            }

            // Force can add & Can remove
            m_MdlMgr.m_Addition = true;
            m_MdlMgr.m_Soustraction = true;
            
            // This builds, for example, "8 + 3 = " followed by the unknown literal and a space.
            // OnRightAnswer later replaces that literal with the answer.
            string l_strValue = "";
            l_strValue += m_CurrentValue1.ToString();

            if (config.IsAddition)
            {
                m_IsAddition = true;
                l_strValue += " + ";
            }
            else
            {
                m_IsAddition = false;
                l_strValue += " - ";
            }

            l_strValue += m_CurrentValue2.ToString();
            l_strValue += " = " + EquationQuizUtility.UnknownVariableLiteral + " ";
            m_MainEqtDsp.text = l_strValue;
        }

        /// <summary>
        /// Clears both object lists, hides the tools and resets the adder and subtracter, so each
        /// round starts from an empty scene.
        /// </summary>
        private void ClearScene()
        {
            AppUtils.ClearGOList(m_LGoModel);
            AppUtils.ClearGOList(m_LGoInput);

            m_RootTools.SetActive(false);
            m_ToolA.Reset();
            m_ToolS.Reset();
        }

        /// <summary>
        /// A new model enables OK, joins the round's objects and gets its own equation label.
        /// </summary>
        private void AddModel(ModelBase _md)
        {
            m_BTOk.gameObject.SetActive(true);
            m_LGoModel.Add(_md.gameObject);
            AddEqtDsp(_md);
        }
        
        /// <summary>
        /// Removing a model hides OK again; its label is parented to the model, so it is not
        /// tracked here.
        /// </summary>
        private void RemoveModel(ModelBase _md)
        {
            m_BTOk.gameObject.SetActive(false);
            m_LGoModel.Remove(_md.gameObject);
        }
        
		/// <summary>
		/// For addition, the list for index 0 must hold exactly the two operands in either order,
		/// such as [8,3] or [3,8]. For subtraction, the lists for index 0 and index 1 must each
		/// hold one value and together match the operands either way round, such as [8] and [3].
		/// Any other count fails.
		/// </summary>
		private bool CheckResult(ModelBase _mdl, int _val1, int _val2, bool _isAddition)	
		{
			bool l_Res = false;
			List<int> l_val1 = _mdl.GetLVal_LL(0);
			
			List<int> l_val2 = _mdl.GetLVal_LL(1);

			if (_isAddition)
			{
				if (l_val1.Count == 2 && ((l_val1[0] == _val1 && l_val1[1] == _val2) ||
				                          (l_val1[0] == _val2 && l_val1[1] == _val1)))
				{
					l_Res = true;
				}
			}
			else
			{
				if (l_val1.Count == 1 && l_val2.Count == 1)
				{
					if ((l_val1[0] == _val1 && l_val2[0] == _val2) || 
					    (l_val1[0] == _val2 && l_val2[0] == _val1))
					{
						l_Res = true;
					}
				}				
			}
			
			return l_Res;
		}
		
        public void ValidModel()
        {
            ModelBase l_mdlBase = m_MdlMgr.m_CurrentModel;
            // On success, this plays a sound, hides OK, takes the answer slot from the model
            // manager, and moves the model to the position computed by a centred RendererAnchor.
            if (CheckResult(l_mdlBase, m_CurrentValue1, m_CurrentValue2, m_IsAddition))
            {
                SoundMgr.PlaySoundOnCam("Sounds/ting3");
                m_BTOk.gameObject.SetActive(false);
                m_CurrentSlot = m_MdlMgr.ValidModel();

                RendererAnchor l_anchor = instantiator.InstantiateComponent<RendererAnchor>(l_mdlBase.gameObject);
                l_anchor.m_AnchorH = RendererAnchor.AnchorTypeH.MIDDLE;
                l_anchor.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
                
                Vector3 l_SlotPos = l_anchor.CalculPos();
                // Only y is rounded, so a y of 1.6 becomes 2 while x and z are kept.
                l_SlotPos.y = Mathf.RoundToInt(l_SlotPos.y);

                actionManager.Add(new ActionGoTo(l_mdlBase.gameObject, l_SlotPos, 1, Ease.Linear));

                // The slot's answer event drives OnNewAnswer, and adding the slot to m_LGoModel
                // lets ClearScene remove it next round.
                m_CurrentSlot.m_OnNewAnswerVlb += OnNewAnswer;
                m_LGoModel.Add(m_CurrentSlot.gameObject);

                // When the model's number spot computes, the resulting Nums is set as the slot's
                // answer. m_CurrentSlot is read when the delegate fires, not when it is
                // subscribed.
                l_mdlBase.m_NSpot.m_OnCompute += delegate(Nums Ns)
                {
                    m_CurrentSlot.SetAnswer(Ns);
                };


                PlopAnswer_LL();
                l_mdlBase.ComputeBoxCol();
            }
            else
            {
                // A wrong model plays a sound and pulses both the main equation and the model's
                // label; the model stays, so it can be corrected.
                SoundMgr.PlaySoundOnCam("Sounds/puuu");
                actionManager.Add(ZoomText(m_MainEqtDsp.gameObject));
                actionManager.Add(ZoomText(m_CurrentEqtDsp.gameObject));
            }
        }

        /// <summary>
        /// Shows the tools and spawns answer numbers. A model with two keys gets one number, the
        /// larger operand, on the left. Any other model gets one number per operand, the smaller on
        /// the left and the larger on the right.
        /// </summary>
        private void PlopAnswer_LL()
        {
            m_RootTools.SetActive(true);
            if (m_MdlMgr.m_CurrentModel.LKeys.Count == 2)
            {
                Nums l_Nsp = PlopAnswer_LL(Mathf.Max(m_CurrentValue1, m_CurrentValue2), new Vector3(-4.5f, m_NumsGround, 0f));
                m_LGoInput.Add(l_Nsp.gameObject);
            }
            else
            {
                Nums l_Nsp1 = PlopAnswer_LL(m_CurrentValue2, new Vector3(-4.5f, m_NumsGround, 0f), "Prefab/NumsEat");
                Nums l_Nsp2 = PlopAnswer_LL(m_CurrentValue1, new Vector3(4.5f, m_NumsGround, 0f), "Prefab/NumsEat");

                m_LGoInput.Add(l_Nsp1.gameObject);
                m_LGoInput.Add(l_Nsp2.gameObject);
            }
            
            // Every object in m_LGoInput gets a fall action, including any added through
            // RegisterGO.
            for (int iInput = 0; iInput < m_LGoInput.Count; iInput++)
            {
                actionManager.Add(ActionUtils.ActGOFall(m_LGoInput[iInput], 
                    m_LGoInput[iInput].transform.position, 1, Ease.Linear));
            }
        }

        /// <summary>
        /// Adds an outside object to the inputs only once; a duplicate is ignored. The Dragable
        /// returned by GetComponentRecu gets the box when both exist.
        /// </summary>
        public void RegisterGO(GameObject _go)
        {
            if (!m_LGoInput.Contains(_go))
            {
                m_LGoInput.Add(_go);
                Dragable l_Dgg = _go.GetComponentRecu<Dragable>();

                if (l_Dgg != null && m_BornBox != null)
                {
                    l_Dgg.m_BornBox = m_BornBox;
                }
            }
        }
        
		/// <summary>
		/// Respawns the answers: resets both tools, clears the current inputs, then spawns fresh
		/// ones for the current model.
		/// </summary>
		public void PlopAnswer()
		{
			m_ToolA.Reset();
			m_ToolS.Reset();
			
			AppUtils.ClearGOList(m_LGoInput);
			PlopAnswer_LL();
		}
		
        /// <summary>
        /// Creates a Nums for the value at the given position and gives its Dragable the box when
        /// both exist.
        /// </summary>
        private Nums PlopAnswer_LL(int _value, Vector3 _pos, string _prefab = "Prefab/Nums")
        {
	        Nums l_Nsp = NumsFactory.CreateNums(instantiator, _value);
		        
	        l_Nsp.transform.position = _pos;
	        if (l_Nsp.m_Tch != null && l_Nsp.m_Tch is Dragable && m_BornBox != null)
	        {
		        (l_Nsp.m_Tch as Dragable).m_BornBox = m_BornBox;
	        }
				
	        return l_Nsp;
        }
        
         /// <summary>
         /// For example, with a slot Value of 11, a dropped 11 is right and a dropped 5 is wrong.
         /// </summary>
         private void OnNewAnswer(ValuableBase _vlb)
         {
             if (_vlb.Value == m_CurrentSlot.Value)
             {
                 OnRightAnswer(_vlb);
                 return;
             }
             
             OnWrongAnswer(_vlb);
         }

        /// <summary>
        /// Replaces the unknown literal in both equation labels with the answer, plays the end
        /// animation, shows Next, and then hides and resets the tools.
        /// </summary>
        private void OnRightAnswer(ValuableBase _vlb)
        {
            m_CurrentEqtDsp.text = m_CurrentEqtDsp.text.Replace(EquationQuizUtility.UnknownVariableLiteral, _vlb.IntValue.ToString());
            m_MainEqtDsp.text = m_MainEqtDsp.text.Replace(EquationQuizUtility.UnknownVariableLiteral, _vlb.IntValue.ToString());
            m_EndAnim.Anim();
            m_BTNext.gameObject.SetActive(true);
            
            m_RootTools.SetActive(false);
            m_ToolA.Reset();
            m_ToolS.Reset();
        }
        
        /// <summary>
        /// Records the error, destroys the dropped object and respawns the inputs, so the learner
        /// can try again.
        /// </summary>
        private void OnWrongAnswer(ValuableBase _vlb)
        {
            TrackError();
            Destroy(_vlb.gameObject);
            SoundMgr.PlaySoundOnCam("Sounds/puuu");
            PlopAnswer();
        }

        public void Next()
        {
            SoundMgr.PlaySoundOnCam("Sounds/ting3");
            m_BTNext.gameObject.SetActive(false);
			// Only correct rounds reach Next; the step is counted at once.
			progressionController.AddStep(m_NextStep, true);
        }

        private void OnLaserDestroy(Nums _vlb)
        {
            if (_vlb == null)
            {   
                PlopAnswer();
            }
        }

        /// <summary>
        /// Pulses the object: it scales from 1 to 2 over 0.5 s with BackOut, then back to 1 over
        /// 0.3 s linearly, one step after the other.
        /// </summary>
        private ActionBase ZoomText(GameObject _go)
         {
             ActionSerie l_asr = new ActionSerie();

             Vector3 l_v1 = Vector3.one;
             Vector3 l_v2 = Vector3.one * 2;
             var ActInt = new ActionInterpolateVec3(Ease.BackOut, l_v1, l_v2, 0.5f);
             ActInt.m_UpdateValue += delegate
             {
                 _go.transform.localScale = ActInt.GetValue();
             };
             
             var ActInt2 = new ActionInterpolateVec3(Ease.Linear, l_v2, l_v1, 0.3f);
             ActInt2.m_UpdateValue += delegate
             {
                 _go.transform.localScale = ActInt2.GetValue();
             };
             
             l_asr.AddAction(ActInt);
             l_asr.AddAction(ActInt2);
             
             return l_asr;
         }

    } 
}
