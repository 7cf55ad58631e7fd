/*
 * Runs one round of a dice addition quiz. ComputeConfig picks two addends and queues a sequence
 * that shows them as dice blocks and an equation with an unknown answer. After a set time a
 * curtain hides the dice, and the player builds the sum with a card deck that feeds a counter.
 * Validating queues CheckAnswer, which compares the counter to the sum and moves the dice blocks
 * into a quiz container to show the total. A correct answer plays an end animation and advances
 * one step; a wrong one records an error and uses the config's Back value. Every stage runs as
 * chained actions on the shared actionManager.
 */
using System;
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using VALROVIA.Core.Math;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.DiceBlitz_Quiz
{
	public class DiceEclairGame : ActivityQuizController<DiceBlitzQuizConfig>
	{
		[SerializeField] private Curtains m_CtnMgr = null;
		[SerializeField] private DeckMontessori m_Deck = null;
		[SerializeField] private FeedbackPlayer m_AnimEnd = null;
		[SerializeField] private ValuableBase m_VlbPrefab = null;

		[SerializeField] private GameObject m_RootDice = null;

		[SerializeField] private RendererAnchor m_RALeft = null;
		[SerializeField] private RendererAnchor m_RARight = null;

		[SerializeField] private CartonCompteur	m_CrtCpt = null;
		[SerializeField] private CompteurCartonSpot m_CtCptSpot = null;

		[SerializeField] private ValuableQuiz m_VlbQuizPrefab = null;
		[SerializeField] private GameObject m_RootVlbQuiz = null;
		[SerializeField] private GameObject m_RootVlbAnswer = null;
		[SerializeField] private ValuableBase m_VlbA = null;
		
		
		[SerializeField] private TextMesh m_Eqt1 = null;
		[SerializeField] private TextMesh m_EqtSign = null;
		[SerializeField] private TextMesh m_Eqt2 = null;
		[SerializeField] private TextMesh m_EqtA = null;
		[SerializeField] private TextMesh m_EqtEqual = null;

		[SerializeField] private SoundBlitz_Quiz.WaitNext.ObjectWaitNext m_WaitNext = null;


		
		private ValuableBase m_Dice5L;
		private ValuableBase m_DiceXL;
		private ValuableBase m_Dice5R;
		private ValuableBase m_DiceXR;
		/// <summary>
		/// Copied from DspDice each round. When false, the dice are built but kept at zero scale
		/// until the check grows them back.
		/// </summary>
		private bool m_DisplayDice = false;

		private int m_ValL;
		private int m_ValR;
		/// <summary>
		/// Seconds the dice stay visible before the curtain closes over them, taken from TimeDsp.
		/// </summary>
		private float m_TimeDsp = 1f;

		/// <summary>
		/// The quiz container for the current check. It is recreated by NewVlbQuiz, and the dice
		/// blocks are moved into it.
		/// </summary>
		private ValuableQuiz m_VlbVerif;

		protected override void StartInternal()
		{
			m_Deck.GenerateDefaultDeck();
			// Clicking a card hands its valuable to the counter spot. Validating queues the answer
			// check, and cancelling puts the counter back to zero.
			m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
            m_Deck.AddOnValidate(Next);
			m_Deck.AddOnCancel(ResetCompteur);
			m_Deck.LimitDeck(20);
			
			// Mirrors each counter change onto the answer valuable shown next to the equation.
			m_CrtCpt.m_OnValueChange += (
				_val =>
				{
					m_VlbA.SetValue(_val);
				});
			
			m_CtnMgr.Init();
			
			
			base.StartInternal();
		}

		void SetEqt_LL(string _eqt1, string _eqtSign, string _eqt2, string _eqtA, string _equal = "=")
		{
			m_Eqt1.text = _eqt1;
			m_Eqt2.text = _eqt2;
			m_EqtSign.text = _eqtSign;
			m_EqtA.text = _eqtA;
			m_EqtEqual.text = _equal;
		}

		public override void ComputeConfig(DiceBlitzQuizConfig config)
		{
			base.ComputeConfig(config);
			
			// Answer tools are hidden and the action manager is cleared before the new round's
			// sequence is queued.
			m_RootVlbAnswer.SetActive(false);
			m_CrtCpt.gameObject.SetActive(false);
			m_Deck.gameObject.SetActive(false);
			actionManager.Clear();
			
			m_ValL = config.Value1;
			m_ValR = config.Value2;
			
			// The range is used only when both bounds are at least 5; otherwise Value1 and Value2
			// are used as given. Unity's integer Random.Range excludes the maximum, so bounds of 6
			// and 10 give addends from 6 to 9.
			if (config.ValueMin >= 5 && config.ValueMax >= 5)
			{
				m_ValL = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
				m_ValR = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
			}

			m_DisplayDice = config.DspDice;
			m_TimeDsp = config.TimeDsp;
			
			// Blanks all five equation texts, the equals sign included, until the prepare step
			// fills them.
			SetEqt_LL("" , "", "", "", "");
			actionManager.Add(ComputeTest());
		}

		private void ComputeDices(int _val1, int _val2)
		{
			// Scale is reset first so that a hidden previous round does not leave the new dice
			// invisible when they should show.
			m_RootDice.transform.localScale = Vector3.one;
			ComputeDice_LL(_val1, m_RALeft.gameObject, ref m_Dice5L, ref m_DiceXL);
			ComputeDice_LL(_val2, m_RARight.gameObject, ref m_Dice5R, ref m_DiceXR);
			
			m_RALeft.Compute();
			m_RARight.Compute();
			
			// Hidden dice still exist, so AnimVerif can scale the root back up and move the blocks
			// during the check.
			if (!m_DisplayDice)
				m_RootDice.transform.localScale = Vector3.zero;
		}

		/// <summary>
		/// Splits a value into a block of at most 5 and a remainder block placed 2.5 units above
		/// it. For example, 8 gives 5 and 3, while 4 gives a single 4 and sets _vX to null.
		/// Clearing the root first removes the previous round's blocks.
		/// </summary>
		private void ComputeDice_LL(int _val1, GameObject _root, ref ValuableBase _v5, ref ValuableBase _vX)
		{
			_root.ClearAllChild();
			int val5 = _val1 > 5 ? 5 : _val1;
			int valX = _val1 > 5 ? _val1 - 5 : 0;
			var dice = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
			dice.SetValue(val5);
			dice.transform.SetParent(_root.transform);
			dice.transform.localScale = Vector3.one;
			dice.transform.localPosition = Vector3.zero;
			_v5 = dice;

			if (valX > 0)
			{
				dice = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
				dice.SetValue(valX);
				dice.transform.SetParent(_root.transform);
				dice.transform.localScale = Vector3.one;
				dice.transform.localPosition = new Vector3(0f, 2.5f, 0f);
				_vX = dice;
			}
			else
			{
				_vX = null;
			}
		}

        ActionBase ComputeTest()
        {
            ActionSerie action = new ();

            ActionDelegate ActDelStart = new ActionDelegate();
            ActDelStart.StartActionEvent += () =>
            {
            };
            action.AddAction(ActDelStart);

            // Closes the curtain at once so the setup below happens out of view.
            action.AddAction(m_CtnMgr.Close_LL(0f, false, true));
            
            // Behind the closed curtain, writes L + R = unknown, empties the last check's quiz
            // container and rebuilds the dice.
            ActionDelegate ActPrepare = new ActionDelegate();
            ActPrepare.StartActionEvent += () =>
            {
	            // set equation
	            SetEqt_LL(m_ValL.ToString(), "+", m_ValR.ToString(), EquationQuizUtility.UnknownVariableLiteral);
	            
				// remove value
	            m_RootVlbQuiz.ClearAllChild();
	            
	            // put Dices
				ComputeDices(m_ValL, m_ValR);
                
            };
            action.AddAction(ActPrepare);

            action.AddAction(m_CtnMgr.Open_LL(true, true));

            action.AddAction(ActionStarBarSetVisible(false));
            
            // Closes again after m_TimeDsp, covering the dice before the deck and counter appear.
            action.AddAction(m_CtnMgr.Close_LL(m_TimeDsp, true, true));
            
            ActionDelegate ActChange = new ActionDelegate();
            ActChange.StartActionEvent += () =>
            {
                m_Deck.gameObject.SetActive(true);
                m_CrtCpt.gameObject.SetActive(true);
				m_RootVlbAnswer.SetActive(true);
				m_CrtCpt.SetValue(0);
				
            };
            action.AddAction(ActChange);

            return action;
        }

        void NewVlbQuiz()
        {
	        m_RootVlbQuiz.ClearAllChild();
	        m_VlbVerif = instantiator.InstantiatePrefabForComponent<ValuableQuiz>(m_VlbQuizPrefab);
	        m_VlbVerif.transform.SetParent(m_RootVlbQuiz.transform);
	        m_VlbVerif.transform.localPosition = Vector3.zero;
	        // Starts at zero scale; AnimVerif grows it to full size.
	        m_VlbVerif.transform.localScale = Vector3.zero;
        }

        public void Next()
        {
	        // The check is built when the deck is validated, so it compares the counter value
	        // present at that moment.
	        actionManager.Add(CheckAnswer());
        }

		public void ResetCompteur()
		{
			m_CrtCpt.SetValue(0);
		}
        

        ActionBase CheckAnswer()
		{
			ActionSerie action = new ();
			
            ActionDelegate ActDelStart = new ActionDelegate();
            ActDelStart.StartActionEvent += () =>
            {
	            m_Deck.gameObject.SetActive(false);
            };
            action.AddAction(ActDelStart);
            
            action.AddAction(m_CtnMgr.Open_LL(false, true));

            action.AddAction(ActionStarBarSetVisible(true));
            
            action.AddAction(new ActionWait(1f));

            ActionDelegate ActDelNewVlbQuiz = new ActionDelegate();
            ActDelNewVlbQuiz.StartActionEvent += () =>
            {
				NewVlbQuiz();
            };
            action.AddAction(ActDelNewVlbQuiz);

            // AnimVerif is passed as a method, not called here, because it reads m_VlbVerif, which
            // exists only after the previous step runs.
            action.AddAction(new ActionInsertAction(AnimVerif));

            // Evaluated while the series is being built, not when its steps run. For example, 8 +
            // 7 needs a counter of 15.
            if (m_ValL + m_ValR == m_CrtCpt.CurrentValue)
            {
	            action.AddAction(() =>
	            {
		            // Replaces the unknown in the equation with the confirmed total.
		            m_EqtA.text = m_CrtCpt.CurrentValue.ToString();
	            });
	            
	            // good Answer
	            ActionDelegate ActDelCheck = new ActionDelegate();
	            ActDelCheck.StartActionEvent += () =>
	            {
		            m_NextStep = 1;
	            };
	            action.AddAction(new ActionWait(0.5f));
	            action.AddAction(ActDelCheck);
	            
	            ActionDelegate ActDelAnimEnd = new ActionDelegate();
	            ActDelAnimEnd.StartActionEvent += () =>
	            {
		            m_AnimEnd.Play();
	            };
	            // Returning true keeps the step running, so the series waits until the end
	            // feedback has finished.
	            ActDelAnimEnd.DoActionEvent += () =>
	            {
		            return !m_AnimEnd.HasFinished();
	            };
	            action.AddAction(ActDelAnimEnd);
            }
            else
            {
	            ActionDelegate ActDelSetError = new ActionDelegate();
	            ActDelSetError.StartActionEvent += () =>
	            {
		            TrackError();
		            ErrorNotifier.Notify();
		            // On error the step change comes from the current progression config instead
		            // of the fixed 1.
		            m_NextStep = progressionController.CurrentConfig.Back;
	            };
	            action.AddAction(ActDelSetError);

	            // wait Next
	            action.AddAction(m_WaitNext.CreateActionWaitNext(1.5f));
            }
            
            // Applies the step chosen by whichever branch ran, after a 1 second pause.
            ActionDelegate ActDelAddStep = new ActionDelegate();
            ActDelAddStep.StartActionEvent += () =>
            {
				progressionController.AddStep(m_NextStep);   
            };
            
            action.AddAction(new ActionWait(1f));
            action.AddAction(ActDelAddStep);

            return action;
        }

        ActionBase AnimVerif()
        {
	        ActionSerie action = new ();

	        // Runs when AnimVerif is built, not as a queued step, so the counter disappears as the
	        // check animation starts.
	        m_CrtCpt.gameObject.SetActive(false);
            
	        ActionInterpolate ActInt2 = new ActionInterpolate(Ease.BackOut, 0f, 1f, 0.35f);
	        ActInt2.m_UpdateValue += () =>
	        {
		        m_VlbVerif.transform.localScale = Vector3.one * ActInt2.GetValue();
	        };
	        action.AddAction(ActInt2);

	        // When the dice were hidden, they are grown back in and left visible for 1.5 seconds
	        // before being moved.
	        if (!m_DisplayDice)
	        {
		        ActionInterpolate ActInt3val = new ActionInterpolate(Ease.ElasticOut, 0f, 1f, 0.5f);
		        ActInt3val.m_UpdateValue += () =>
		        {
			        m_RootDice.transform.localScale = Vector3.one * ActInt3val.GetValue();
		        };
		        action.AddAction(ActInt3val);

		        action.AddAction(new ActionWait(1.5f));
	        }
	        
	        // The two blocks of at most 5 are destroyed and replaced by set values on the quiz
	        // container (5 and 10 for 8 + 7, 3 and 7 for 3 + 4); the remainder blocks are then
	        // poured in with their own animation.
	        action.AddAction(new ActionInsertActionArg<ValuableQuiz, ValuableBase, bool, int>(AnimVerif_LL, m_VlbVerif, m_Dice5L, false, Mathf.Min(m_ValL, 5)));
	        action.AddAction(new ActionInsertActionArg<ValuableQuiz, ValuableBase, bool, int>(AnimVerif_LL, m_VlbVerif, m_Dice5R, false, Mathf.Min(m_ValL, 5) + Mathf.Min(m_ValR, 5)));
	        
	        // Remainder blocks exist only for addends above 5. They go in through SetAnswer's own
	        // filling animation instead of a set value.
	        if (m_DiceXL != null)
				action.AddAction(new ActionInsertActionArg<ValuableQuiz , ValuableBase, bool, int>(AnimVerif_LL, m_VlbVerif, m_DiceXL, true, -1));
	        if (m_DiceXR != null)
				action.AddAction(new ActionInsertActionArg<ValuableQuiz , ValuableBase, bool, int>(AnimVerif_LL, m_VlbVerif, m_DiceXR, true, -1));
	        
	        return action;
        }

        /// <summary>
        /// Moves a block to 2 units above the container's PipeBox. With _anim true it pours the
        /// block in through SetAnswer; otherwise, after a 0.5 second pause, it sets the container
        /// to _value and destroys the block.
        /// </summary>
        ActionBase AnimVerif_LL(ValuableQuiz _vQuiz, ValuableBase _vlb, bool _anim = true, int _value = -1)
        {
	        ActionSerie action = new ();
            
	        var PB = _vQuiz.gameObject.GetComponentRecu<PipeBox>();
	        
	        // The start position is read when this method runs, so the block must already be where
	        // the dice left it.
	        Vector3 from = _vlb.transform.position;
	        Vector3 to = PB.transform.position;
	        to.y += 2f;
	        
	        ActionInterpolateVec3 ActInt1 = new ActionInterpolateVec3(Ease.SineInOut, from, to, 0.35f);
	        ActInt1.m_UpdateValue += () =>
	        {
		        _vlb.transform.position = ActInt1.GetValue();
	        };
	        
	        ActionDelegate ActDel1 = new ActionDelegate();
	        ActDel1.StartActionEvent += () =>
	        {
		        _vlb.transform.SetParent(null);
		        
		        if (_anim)
		        {
			        _vQuiz.SetAnswer(_vlb);
		        }
		        else
		        {
			        _vQuiz.SetValue(_value);
			        // destroy
			        UnityEngine.Object.Destroy(_vlb.gameObject);
		        }
	        };
	        
	        ActionDelegate ActDel2 = new ActionDelegate();
	        // Holds the series while the pipe box is filling, so the next block does not move
	        // before the previous one has settled.
	        ActDel2.DoActionEvent += () =>
	        {
		        return PB.IsFilling;
	        };
	        
	        action.AddAction(ActInt1);

	        if (!_anim)
	        {
		        action.AddAction(new ActionWait(0.5f));
	        }
	        
	        action.AddAction(ActDel1);
	        action.AddAction(ActDel2);

	        return action;
        }

        
        
    }
}
