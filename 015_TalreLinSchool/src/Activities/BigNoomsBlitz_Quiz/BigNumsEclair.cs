/*
 * Runs a big-number addition or subtraction quiz round. ComputeConfig reads the step config, picks
 * the two operands and the display flags, then queues ComputeTest. ComputeTest shows the operands
 * as rods or boxes behind curtains and then hands the player a card deck and a counter. Deck
 * validation calls Next, which queues CheckAnswer: it compares the counter to the expected result,
 * plays an animation that merges the pieces for addition or removes them for subtraction, and
 * requests the next step. Every phase is an action series on actionManager, and its delegates read
 * shared fields such as m_BoxLeft, m_BoxRight, m_UnitLeft and m_UnitRight when they run, so the
 * order of actions matters. m_Rep, "Nums" or "Box", picks the prefabs and the animation branch.
 */
namespace TalreLin.School.Activities.BigNoomsBlitz_Quiz
{
	using System.Collections.Generic;
	using UnityEngine;
	using VALROVIA.Core.Math;
	using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
	using TalreLin.School.Core.Valuables.Scripts;
	using TalreLin.School.Core.Tools.NumBox;
	using TalreLin.School.Core.Menus.ErrorFeedback;
	using TalreLin.School.Core.Tools.Nums.Scripts;
	using System.Linq;
	using TalreLin.School.Core.Utilities;
	using TalreLin.School.Core.Menus.SuccessfulFeedback;
	using TalreLin.School.Core.Curriculum;
	using TalreLin.School.Activities.Square100Blitz_Quiz;
	using TalreLin.School.Activities.CardBlitz_Quiz;
	using TalreLin.School.Activities.OperationBlitz_Quiz;
	using TalreLin.School.Activities.MoneyBlitz_Quiz;

	public class BigNumsEclair : TalreLin.School.Core.Activities.Quiz.ActivityQuizController<BigNoomsBlitzQuizConfig>
	{
		//////////////////////PUBLIC
		[SerializeField] Curtains m_CtnMgr;
		/// <summary>
		/// Card deck the player answers with; StartInternal sends card clicks to m_CtCptSpot,
		/// validation to Next and cancel to ResetCompteur.
		/// </summary>
		[SerializeField] DeckMontessori m_Deck;

		/// <summary>
		/// Success animation; CheckAnswer holds the series until HasFinished reports true.
		/// </summary>
		[SerializeField] FeedbackPlayer m_AnimEnd;
		
		//Ecarts
		[SerializeField] ValuableBase m_VlbPrefab;
		/// <summary>
		/// Box prefab used instead of m_VlbPrefab when m_Rep is "Box"; AnimVerifAdditionBox also
		/// builds the standalone unit copies from it.
		/// </summary>
		[SerializeField] ValuableBase m_VlbPrefabBox;
		[SerializeField] GameObject m_RootEqt;
		/// <summary>
		/// Parents of the left and right operand pieces; ComputeDices resets their scale and x
		/// position every round.
		/// </summary>
		[SerializeField] RendererAnchor m_RALeft;
		[SerializeField] RendererAnchor m_RARight;
		/// <summary>
		/// Counter holding the player's answer; its change event mirrors the value onto the answer
		/// display, and CheckAnswer compares CurrentValue to the expected result.
		/// </summary>
		[SerializeField] CartonCompteur m_CrtCpt;
		[SerializeField] CompteurCartonSpot m_CtCptSpot;

		//Réponses
		[SerializeField] ValuableQuiz m_VlbQuizPrefab;
		[SerializeField] GameObject m_RootVlbQuiz;
		[SerializeField] GameObject m_RootVlbAnswer;
		/// <summary>
		/// Answer display for "Nums"; m_VlbABox is the "Box" counterpart, and only the one matching
		/// m_Rep is activated.
		/// </summary>
		[SerializeField] ValuableBase m_VlbA;

		//Réponses
		[SerializeField] ValuableBase m_VlbABox;

		[SerializeField] RendererAnchor m_RAA;
		/// <summary>
		/// Effect played over the removed boxes in AnimVerifSoustractionBox; its IsHighlighting
		/// flag is polled to wait for it.
		/// </summary>
		[SerializeField] VlbDisappear vlbDisappear;

		//equation
		[SerializeField] TextMesh m_Eqt1;
		[SerializeField] TextMesh m_EqtSign;
		[SerializeField] TextMesh m_Eqt2;
		[SerializeField] TextMesh m_EqtA;
		[SerializeField] TextMesh m_EqtEqual;

		/// <summary>
		/// Source of the wait action that follows a wrong answer.
		/// </summary>
		[SerializeField] TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext.ObjectWaitNext m_WaitNext;

		//////////////////////PRIVATE
		private bool m_DisplayEqt = true;
		/// <summary>
		/// Seconds the operands stay visible before the curtain closes by itself; zero or less
		/// switches to the manual curtain button.
		/// </summary>
		private float m_TimeDsp = 1.0f;
		/// <summary>
		/// Operand pieces built by ComputeDices, destroyed and rebuilt each round, then moved,
		/// scaled or split by the verification animations.
		/// </summary>
		private ValuableBase m_BoxLeft = null;
		private ValuableBase m_BoxRight = null;
		private string m_Sign = "+";
		/// <summary>
		/// When false, the matching operand is built at zero scale and the addition animations grow
		/// it back to full size.
		/// </summary>
		private bool m_DisplayBoxLeft = true;
		private bool m_DisplayBoxRight = true;
		/// <summary>
		/// Operands of the round; the expected answer is m_ValL + m_ValR for "+" and m_ValL -
		/// m_ValR for any other sign.
		/// </summary>
		private int m_ValL = 0;
		private int m_ValR = 0;
		/// <summary>
		/// The manual curtain wait in ComputeTest resets this to false and ends when it becomes
		/// true; nothing in this class sets it to true.
		/// </summary>
		public bool CurtainClicked { get; set; }

		/// <summary>
		/// Instance made by NewVlbQuiz at zero scale under m_RootVlbQuiz.
		/// </summary>
		private ValuableQuiz m_VlbVerif = null;

		/// <summary>
		/// Standalone unit box copies made by AnimVerifAdditionBox when both operands end in a unit
		/// box; they survive until the next ComputeConfig destroys them.
		/// </summary>
		private ValuableBase m_UnitLeft;
		private ValuableBase m_UnitRight;

		/// <summary>
		/// Representation from the config; a value other than "Nums" or "Box" shows neither answer
		/// display and gives an empty verification animation.
		/// </summary>
		private string m_Rep = "Nums";

		/// <summary>
		/// Pipe used by ActFillUnits to fill one unit box from the other.
		/// </summary>
		[SerializeField] PipeBox m_PipePrefab;

		/// <summary>
		/// One-time setup: deck wiring, deck limit, the counter handler and the curtains are all
		/// prepared before the base start runs.
		/// </summary>
		protected override void StartInternal()
		{
			m_Deck.GenerateDefaultDeck();
			m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
			m_Deck.AddOnValidate(Next);
			m_Deck.AddOnCancel(ResetCompteur);

			// Outside a session the deck is limited to 90; in a session the launched chapter's
			// pedagogy max replaces it.
			int maxValue = 90;
			if (statusManager.Status.InSession && pedagogyManager != null) {
				maxValue = pedagogyManager.GetPedagogyForChapter(statusManager.Status.LaunchedSession.Theme.Chapter.GetHumanIndex()).max;
			}
			m_Deck.LimitDeck(maxValue);

			// Keeps the visible answer in step with the counter; only the display that matches the
			// current m_Rep is updated before m_RAA.Compute runs.
			m_CrtCpt.m_OnValueChange += (_val) => 
			{ 
				if (m_Rep == "Nums") { m_VlbA.SetValue(_val); }
				else if(m_Rep == "Box") { m_VlbABox.SetValue(_val); }
				m_RAA.Compute();
			};

			// Colliders are removed from both answer displays, as ComputeDices also does for each
			// operand piece.
			m_VlbA.gameObject.DestroyAll<BoxCollider>();
			m_VlbABox.gameObject.DestroyAll<BoxCollider>();

			m_CtnMgr.Init();

			base.StartInternal();
		}

		/// <summary>
		/// Writes the five equation parts. ComputeConfig passes all empty strings to blank the
		/// equation between rounds, ComputeTest puts the unknown literal in the answer slot, and
		/// CheckAnswer overwrites that slot on success.
		/// </summary>
		private void SetEqt_LL(string _eqt1, string _eqtSign, string _eqt2, string _eqtA, string _equal = "=")
		{
			m_Eqt1.text = _eqt1;
			m_Eqt2.text = _eqt2;
			m_EqtSign.text = _eqtSign;
			m_EqtA.text = _eqtA;
			m_EqtEqual.text = _equal;
		}

		public override void ComputeConfig(BigNoomsBlitzQuizConfig config)
		{
			base.ComputeConfig(config);
			// The answer tools stay hidden until the last action of ComputeTest shows them after
			// the curtain closes.
			m_RootVlbAnswer.SetActive(false);
			m_CrtCpt.gameObject.SetActive(false);
			m_Deck.gameObject.SetActive(false);

			// Drops any still-queued actions from the previous round before the new test is added.
			actionManager.Clear();

			m_VlbA.SetValue(0);
			m_VlbABox.SetValue(0);
			m_VlbA.gameObject.SetActive(false);
			m_VlbABox.gameObject.SetActive(false);

			// Unit copies from a previous box addition are removed here rather than when their
			// animation ends.
			if (m_UnitLeft != null) { Destroy(m_UnitLeft.gameObject); }
			if (m_UnitRight != null) { Destroy(m_UnitRight.gameObject); }

			m_Rep = config.Rep;

			if (config.TimeDsp <= 0)
				m_ManualCurtain = true;
			else
				m_ManualCurtain = false;

			m_TimeDsp = config.TimeDsp;

			if (m_Rep == "Nums")
				m_VlbA.gameObject.SetActive(true);
			else if (m_Rep == "Box")
				m_VlbABox.gameObject.SetActive(true);

			// Value1 and Value2 are lists split on separators; GetElt(false) picks one entry from
			// each.
			List<int> lV1 = config.Value1.Split<int>(int.Parse, separators);
			List<int> lV2 = config.Value2.Split<int>(int.Parse, separators);

			m_ValL = lV1.GetElt(false);
			m_ValR = lV2.GetElt(false);

			// A picked 0 means random; the int overload of Random.Range includes ValueMin and
			// excludes ValueMax, so 10 and 50 give 10 to 49.
			m_ValL = m_ValL == 0 ? Random.Range(config.ValueMin, config.ValueMax) : m_ValL;
			m_ValR = m_ValR == 0 ? Random.Range(config.ValueMin, config.ValueMax) : m_ValR;

			m_DisplayBoxLeft = config.DspLeft;
			m_DisplayBoxRight = config.DspRight;
			m_DisplayEqt = config.DspEqt;
			m_Sign = config.Sign;

			// Any sign other than "+" is treated as subtraction here and in CheckAnswer and
			// AnimVerif.
			if(m_Sign != "+")
				m_DisplayEqt = true; //on affiche l'opération lors de la soustraction

			//Affichage de l'opération également pour l'additionQuand on enlève une des boites
			if (!m_DisplayBoxLeft || !m_DisplayBoxRight)
				m_DisplayEqt = true;
			
			// The equation starts blank and is filled inside ComputeTest while the curtain is
			// closed.
			SetEqt_LL("", "", "", "", "");
			actionManager.Add(ComputeTest());
		}

		/// <summary>
		/// Rebuilds both operand pieces. The anchors go back to unit scale at x -5 and 5, the old
		/// pieces are destroyed, and the new ones come from the rod or box prefab per m_Rep, take
		/// the operand values and sit at the anchor origins.
		/// </summary>
		private void ComputeDices(int _val1, int _val2)
		{
			m_RALeft.transform.localScale = Vector3.one;
			m_RARight.transform.localScale = Vector3.one;

			m_RALeft.transform.localPosition = new Vector3(-5.0f, 0.0f, 0.0f);

			//CHEAT FIRST VERSION
			if (_val1 >= 60 && Camera.main.aspect < 1.5f)
				m_RALeft.transform.localPosition = new Vector3(-3.0f, 0.0f, 0.0f);
			
			m_RARight.transform.localPosition = new Vector3(5.0f, 0.0f, 0.0f);

			if (m_BoxLeft != null) { Destroy(m_BoxLeft.gameObject); }
			if (m_BoxRight != null) { Destroy(m_BoxRight.gameObject); }

			ValuableBase _vlb = m_VlbPrefab;

			if (m_Rep == "Box")
				_vlb = m_VlbPrefabBox;

			m_BoxLeft = instantiator.InstantiatePrefabForComponent<ValuableBase>(_vlb);
			m_BoxLeft.SetValue(_val1);
			m_BoxLeft.transform.SetParent(m_RALeft.transform);
			m_BoxLeft.transform.localScale = Vector3.one;
			m_BoxLeft.transform.localPosition = Vector3.zero;

			m_BoxRight = instantiator.InstantiatePrefabForComponent<ValuableBase>(_vlb);
			m_BoxRight.SetValue(_val2);
			m_BoxRight.transform.SetParent(m_RARight.transform);
			m_BoxRight.transform.localScale = Vector3.one;
			m_BoxRight.transform.localPosition = Vector3.zero;

			m_BoxRight.gameObject.DestroyAll<BoxCollider>();
			m_BoxLeft.gameObject.DestroyAll<BoxCollider>();

			//Suppression des boites
			if (m_DisplayBoxLeft == false)
				m_BoxLeft.transform.localScale = Vector3.zero;
			
			if (m_DisplayBoxRight == false)
				m_BoxRight.transform.localScale = Vector3.zero;
		}

		/// <summary>
		/// Builds a 5 piece at the origin of the cleared _root and, when _val1 exceeds 5, a second
		/// piece of _val1 - 5 placed 2.5 above it. For 8 that gives a 5 and a 3; otherwise _vX is
		/// set to null.
		/// </summary>
		private void ComputeDice_LL(int _val1, GameObject _root, ref ValuableBase _v5, ref ValuableBase _vX)
		{
			_root.ClearAllChild();

			int _V5 = 5;
			int _VX = _val1 - 5;

			ValuableBase _vlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
			_vlb.SetValue(_V5);
			_vlb.transform.SetParent(_root.transform);
			_vlb.transform.localScale = Vector3.one;
			_vlb.transform.localPosition = Vector3.zero;

			_v5 = _vlb;

			if (_VX > 0)
			{
				ValuableBase _vlb1 = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
				_vlb1.SetValue(_VX);
				_vlb1.transform.SetParent(_root.transform);
				_vlb1.transform.localScale = Vector3.one;
				_vlb1.transform.localPosition = new Vector3(0.0f, 2.5f, 0.0f);

				_vX = _vlb1;
			}
			else
			{
				_vX = null;
			}
		}

		/// <summary>
		/// Display phase of a round: the curtain closes at once, the equation and pieces are set up
		/// behind it, and the curtain opens. It then closes again after m_TimeDsp seconds or after
		/// the curtain button is pressed, and finally the deck, counter and answer display appear
		/// with the counter at 0.
		/// </summary>
		private ActionBase ComputeTest()
		{
			ActionSerie _action = new ActionSerie();

			ActionDelegate _actDelInit = new ActionDelegate();
			_actDelInit.StartActionEvent += delegate ()
			{
			};
			_action.AddAction(_actDelInit);

			// Closing first lets the next delegate rebuild the board behind the curtain.
			_action.AddAction(m_CtnMgr.Close_LL(0.0f, false, true));

			ActionDelegate _actDel = new ActionDelegate();
			_actDel.StartActionEvent += delegate ()
			{
				SetEqt_LL(m_ValL.ToString(), m_Sign, m_ValR.ToString(), EquationQuizUtility.UnknownVariableLiteral, "=");

				// Removes the verification instance left by the previous check.
				m_RootVlbQuiz.ClearAllChild();

				ComputeDices(m_ValL, m_ValR);

				m_RootEqt.SetActive(m_DisplayEqt);
			};

			_action.AddAction(_actDel);

			_action.AddAction(m_CtnMgr.Open_LL(true, true));

			_action.AddAction(ActionStarBarSetVisible(false));

			// The manual branch shows m_BtCurtain and keeps running while DoActionEvent returns
			// true, that is until CurtainClicked is set. It then hides the button and closes the
			// curtain with no delay.
			if (m_ManualCurtain)
			{
				ActionDelegate _actDelCurtain = new ActionDelegate();
				_actDelCurtain.StartActionEvent += delegate ()
				{
					m_BtCurtain.SetActive(true);
					CurtainClicked = false;
				};

				_actDelCurtain.DoActionEvent += delegate ()
				{
					return !CurtainClicked;
				};

				_actDelCurtain.EndActionEvent += delegate ()
				{
					m_BtCurtain.SetActive(false);
				};

				_action.AddAction(_actDelCurtain);

				_action.AddAction(m_CtnMgr.Close_LL(0.0f, false, true));
			}
			else
			{
				_action.AddAction(m_CtnMgr.Close_LL(m_TimeDsp, true, true));
			}

			ActionDelegate _actDel2 = new ActionDelegate();
			_actDel2.StartActionEvent += delegate ()
			{
				m_Deck.gameObject.SetActive(true);
				m_CrtCpt.gameObject.SetActive(true);
				m_RootVlbAnswer.SetActive(true);
				m_VlbA.transform.localPosition = Vector3.zero;
				m_VlbABox.transform.localPosition = Vector3.zero;
				m_CrtCpt.SetValue(0);
			};

			_action.AddAction(_actDel2);

			return _action;
		}

		[SerializeField] GameObject m_BtCurtain;
		/// <summary>
		/// Set by ComputeConfig from the display time and read when ComputeTest builds its curtain
		/// steps.
		/// </summary>
		public bool m_ManualCurtain;

		/// <summary>
		/// Replaces any earlier verification instance with a new ValuableQuiz under m_RootVlbQuiz,
		/// made at zero scale.
		/// </summary>
		private void NewVlbQuiz()
		{
			m_RootVlbQuiz.ClearAllChild();

			m_VlbVerif = instantiator.InstantiatePrefabForComponent<ValuableQuiz>(m_VlbQuizPrefab);
			m_VlbVerif.transform.SetParent(m_RootVlbQuiz.transform);
			m_VlbVerif.transform.localPosition = Vector3.zero;
			m_VlbVerif.transform.localScale = Vector3.zero;
		}

		/// <summary>
		/// Deck validation handler; the check is queued behind any actions already waiting.
		/// </summary>
		public void Next()
		{
			actionManager.Add(CheckAnswer());
		}

		/// <summary>
		/// Deck cancel handler; puts the counter back to 0.
		/// </summary>
		public void ResetCompteur()
		{
			m_CrtCpt.SetValue(0);
		}

		/// <summary>
		/// Check phase: hide the deck, reopen the curtain, show the star bar, wait a second and run
		/// the verification animation. It then branches on the result and finally hands m_NextStep
		/// to the progression controller.
		/// </summary>
		private ActionBase CheckAnswer()
		{
			ActionSerie _action = new ActionSerie();

			ActionDelegate _actDelInit = new ActionDelegate();
			_actDelInit.StartActionEvent += delegate ()
			{
				m_Deck.gameObject.SetActive(false);
			};

			_action.AddAction(_actDelInit);

			_action.AddAction(m_CtnMgr.Open_LL(false, true));

			_action.AddAction(ActionStarBarSetVisible(true));

			_action.AddAction(new ActionWait(1.0f));

			ActionDelegate _actDel = new ActionDelegate();
			_actDel.StartActionEvent += delegate ()
			{
				NewVlbQuiz();
			};

			_action.AddAction(_actDel);

			_action.AddAction(new ActionInsertActionArg<string>(AnimVerif, m_Sign));

			// The comparison runs when Next builds this series, so it uses the counter value at
			// validation time. 23 + 15 needs 38 and 42 - 7 needs 35.
			if ((m_Sign == "+" ? m_ValL + m_ValR: m_ValL - m_ValR) == m_CrtCpt.CurrentValue)
			{
				// Swaps the unknown in the equation for the player's answer.
				_action.AddAction(delegate () { m_EqtA.text = m_CrtCpt.CurrentValue + ""; });

				ActionDelegate _actDel5 = new ActionDelegate();
				_actDel5.StartActionEvent += delegate () {
					m_NextStep = 1;
				};

				_action.AddAction(new ActionWait(0.5f));
				_action.AddAction(_actDel5);

				ActionDelegate _actDelFeedback = new ActionDelegate();

				_actDelFeedback.StartActionEvent += delegate ()
				{
					m_AnimEnd.Play();
				};

				// Holds the series until the end animation reports it has finished.
				_actDelFeedback.DoActionEvent += delegate ()
				{
					return !m_AnimEnd.HasFinished();
				};

				_action.AddAction(_actDelFeedback);
				_action.AddAction(new ActionWait(1f));
			}
			else
			{
				ActionDelegate _actDel2 = new ActionDelegate();
				_actDel2.StartActionEvent += delegate ()
				{
					TrackError();
					ErrorNotifier.Notify();

					// A wrong answer sends progression to the config's Back step, applied by the
					// same AddStep call used on success.
					m_NextStep = progressionController.CurrentConfig.Back;
				};

				_action.AddAction(_actDel2);

				_action.AddAction(m_WaitNext.CreateActionWaitNext(1.5f));
			}

			// m_NextStep is assigned by delegates that run earlier in this series, so this last
			// action always reads the value for the current branch.
			ActionDelegate _actDel6 = new ActionDelegate();
			_actDel6.StartActionEvent += delegate ()
			{
				progressionController.AddStep(m_NextStep, true);
			};

			_action.AddAction(_actDel6);

			return _action;
		}

		/// <summary>
		/// Picks the verification animation from the sign and m_Rep. For "Box" addition the left
		/// box first slides 2.5 units left, and AnimVerifAdditionBox is inserted through
		/// ActionInsertAction rather than built here. "Box" subtraction is inserted the same way.
		/// </summary>
		private ActionBase AnimVerif(string _sign)
		{
			ActionSerie _action = new ActionSerie();
			if (_sign == "+")
			{
				if (m_Rep == "Nums")
				{
					_action.AddAction(AnimVerifAdditionNums());
				}
				else if(m_Rep == "Box")
				{
					Vector3 _posLeft = m_BoxLeft.transform.position;

					ActionInterpolateVec3 _actInt5 = new ActionInterpolateVec3(Ease.CubicInOut, _posLeft, _posLeft + new Vector3(-2.5f, 0.0f, 0.0f), 0.5f);
					_actInt5.m_UpdateValue += delegate ()
					{
						m_BoxLeft.transform.position = _actInt5.GetValue();
					};

					_action.AddAction(_actInt5);

					_action.AddAction(new ActionWait(0.5f));

					_action.AddAction(new ActionInsertAction(AnimVerifAdditionBox));
				}
				
			}
			else
			{
				if (m_Rep == "Nums")
					_action.AddAction(AnimVerifSoustractionNums());
				else if(m_Rep == "Box")
					_action.AddAction(new ActionInsertAction(AnimVerifSoustractionBox));
			}
			

			return _action;
		}

		/// <summary>
		/// Rod addition: the right tens slide in after the left tens, and the right unit rod stacks
		/// on the left one, with anything past ten split off. For 27 + 15, the 7 moves one slot
		/// right and the right ten fills the gap. The 5 then goes on top of the 7, and since 12
		/// &gt; 10 it is split at 10 - 7 = 3; its second part moves to the slot after the filled
		/// ten.
		/// </summary>
		private ActionBase AnimVerifAdditionNums()
		{
			ActionSerie _action = new ActionSerie();

			List<Nums> _LNumsL = (m_BoxLeft as ValuableRod).LNums;
			List<Nums> _LNumsR = (m_BoxRight as ValuableRod).LNums;

			// Hidden operands grow from zero with a BackOut overshoot over 0.7 seconds; an operand
			// with an empty rod list stays hidden.
			if (!m_DisplayBoxLeft || !m_DisplayBoxRight)
			{
				ActionInterpolate _actInt3 = new ActionInterpolate(Ease.BackOut, 0.0f, 1.0f, 0.7f);
				_actInt3.m_UpdateValue += delegate ()
				{
					if (!m_DisplayBoxLeft && _LNumsL.Count > 0)
						m_BoxLeft.transform.localScale = (Vector3.one) * (_actInt3.GetValue());

					if (!m_DisplayBoxRight && _LNumsR.Count > 0)
						m_BoxRight.transform.localScale = (Vector3.one) * (_actInt3.GetValue());
				};

				_action.AddAction(_actInt3);

				_action.AddAction(new ActionWait(0.5f));
			}

			//CHEAT : pas de rod dans m_BoxLeft s'il y a un espace
			if (_LNumsL.Count == 0 || _LNumsR.Count == 0)
				return _action;

			// Rod slots are 1.1 apart on x, while the vertical offsets below use unit values
			// directly as distances.
			Vector3 _unityWidth = new Vector3(1.1f, 0, 0);

			Nums NumUnitLeft = _LNumsL[_LNumsL.Count - 1];
			int ValueUnitLeft = NumUnitLeft.IntValue;

			// The last rod is a unit rod when its value is below 10; otherwise every rod is a ten
			// and none stays behind.
			bool HasUnitPartLeft = ValueUnitLeft < 10;
			int IndexRodLeftToStop = HasUnitPartLeft ? 1 : 0;
			int NbRodLeftToMove = _LNumsL.Count - IndexRodLeftToStop;

			Nums NumUnitRight = _LNumsR[_LNumsR.Count - 1];
			int ValueUnitRight = NumUnitRight.IntValue;

			bool HasUnitPartRight = ValueUnitRight < 10;
			int IndexRodRightToStop = HasUnitPartRight ? 1 : 0;
			int NbRodRightToMove = _LNumsR.Count - IndexRodRightToStop;

			// The first rod's position is a plain sum of its grandparent's world position and two
			// local offsets, so scale or rotation on those parents is not applied.
			Vector3 posLNumsL0 = _LNumsL[0].transform.parent.parent.position + _LNumsL[0].transform.parent.localPosition + _LNumsL[0].transform.localPosition;
			// L1 is the last left slot, L2 that slot pushed right by the number of right tens, and
			// L3 the first slot after the left tens. R2 is the slot after the combined unit
			// column, where the overflow piece ends.
			Vector3 posLNumsL1 = posLNumsL0 + (_LNumsL.Count - 1) * _unityWidth;
			Vector3 posLNumsL2 = posLNumsL1 + NbRodRightToMove * _unityWidth;
			Vector3 posLNumsL3 = posLNumsL0 + NbRodLeftToMove * _unityWidth;

			Vector3 posLNumsR0 = _LNumsR[0].transform.parent.parent.position + _LNumsR[0].transform.parent.localPosition + _LNumsR[0].transform.localPosition;
			Vector3 posLNumsR1 = posLNumsR0 + (_LNumsR.Count - 1) * _unityWidth;
			Vector3 posLNumsR2 = posLNumsL1 + _LNumsR.Count * _unityWidth;

			//unité à gauche
			if (HasUnitPartLeft)
				AddActionMovement(_action, NumUnitLeft, posLNumsL1, posLNumsL2, false);

			//barres à gauche
			if (NbRodRightToMove > 0)
				AddActionMovement(_action, _LNumsR, NbRodRightToMove, posLNumsR0, posLNumsL3, _unityWidth, false);

			//unité à droite
			Vector3 posUnitVar = posLNumsL2 + new Vector3(0.0f, ValueUnitLeft, 0.0f);

			// A left operand whose last rod is a ten has nothing to stack on, so the right unit
			// rod goes one slot past L2 instead.
			if (ValueUnitLeft == 10)
				posUnitVar = posLNumsL2 + _unityWidth;

			if (HasUnitPartRight)
				AddActionMovement(_action, NumUnitRight, posLNumsR1, posUnitVar, false);

			Nums SecondPartUnitRight = null;

			//Partie qui dépasse
			if (HasUnitPartRight && HasUnitPartLeft)
			{
				//Fragmentation de l'unité qui dépasse
				if (ValueUnitRight + ValueUnitLeft > 10)
				{
					// SecondPartUnitRight is set only when this delegate runs, before _actInt4
					// reads it in its update.
					ActionDelegate actDelFrag = new ActionDelegate();
					actDelFrag.StartActionEvent += delegate ()
					{
						Nums[] _lNum = Nums.Split(NumUnitRight, 10 - ValueUnitLeft, instantiator);
						SecondPartUnitRight = _lNum[1];
					};

					_action.AddAction(new ActionWait(0.5f));
					_action.AddAction(actDelFrag);
				}

				//Animation du déplacement de la partie qui dépasse de l'unité
				if (ValueUnitRight + ValueUnitLeft > 10)
				{
					// The overflow piece starts 10 above the left unit slot, the top of the
					// completed ten.
					Vector3 _startPosShiftSecondPart = posLNumsL2 + new Vector3(0.0f, 10.0f, 0.0f);

					ActionInterpolateVec3 _actInt4 = new ActionInterpolateVec3(Ease.CubicInOut, _startPosShiftSecondPart, posLNumsR2, 0.5f);
					_actInt4.m_UpdateValue += delegate ()
					{
						SecondPartUnitRight.transform.position = _actInt4.GetValue();
					};

					_action.AddAction(new ActionWait(0.5f));

					_action.AddAction(_actInt4);
				}

				_action.AddAction(new ActionWait(0.5f));
			}
			
			return _action;
		}

		//helper, action movement
		private void AddActionMovement(ActionSerie actionSerie, MonoBehaviour monoBehavior, Vector3 startPos, Vector3 endPos, bool isLocal)
		{
			// Adds a 0.5 second pause and then a 0.5 second CubicInOut tween between the two
			// positions, written to localPosition or to world position per isLocal.
			ActionInterpolateVec3 _actInt3 = new ActionInterpolateVec3(Ease.CubicInOut, startPos, endPos, 0.5f);
			_actInt3.m_UpdateValue += delegate ()
			{
				if (isLocal)
					monoBehavior.transform.localPosition = _actInt3.GetValue();
				else
					monoBehavior.transform.position = _actInt3.GetValue();
			};

			actionSerie.AddAction(new ActionWait(0.5f));
			actionSerie.AddAction(_actInt3);
		}

		private void AddActionMovement(ActionSerie actionSerie, List<Nums> nums, int nbToMove, Vector3 startPos, Vector3 endPos, Vector3 numsWidth, bool isLocal)
		{
			// Moves the first nbToMove rods together, each with its own pause and tween offset by
			// numsWidth times its index; nbToMove must not exceed the list count.
			ActionParallel actionParallel = new ActionParallel();

			for (int i = 0; i < nbToMove; ++i)
			{
				ActionSerie actSerieRod = new ActionSerie();
				AddActionMovement(actSerieRod, nums[i], startPos + numsWidth * i, endPos + numsWidth * i, isLocal);
				actionParallel.AddAction(actSerieRod);
			}

			actionSerie.AddAction(actionParallel);
		}

		/// <summary>
		/// Box addition, worked for 23 + 15 with left boxes 10, 10, 3 and right boxes 10, 5. The 3
		/// moves (2 + 1) × 1.2 = 3.6 right, and initialCount drops to 2, so the right box lands 2.4
		/// right of the left box. The two unit copies are then combined by ActFillUnits, ending 3.6
		/// right of the left box.
		/// </summary>
		private ActionBase AnimVerifAdditionBox()
		{
			ActionSerie _action = new ActionSerie();

			(m_BoxLeft as NumBox).m_ComputePos = false;
			(m_BoxRight as NumBox).m_ComputePos = false;

			List<Box> _LBoxL = (m_BoxLeft as NumBox).m_lBox;
			List<Box> _LBoxR = (m_BoxRight as NumBox).m_lBox;

			// Ends as the number of left boxes the right box lines up after: all of them, or one
			// fewer when the left ends in a unit.
			int initialCount = _LBoxL.Count;
			//Débloquer le complément à dix
			if (_LBoxL[_LBoxL.Count - 1].m_Value < 10 && _LBoxR[_LBoxR.Count - 1].m_Value < 10)
			{
				// The copies are made only when both operands end in a unit box, and they stay
				// hidden until they replace those boxes. m_UnitRight is offset by (count - 1) ×
				// 1.2 on x from the right unit box.
				m_UnitRight = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefabBox);
				m_UnitRight.SetValue(_LBoxR[_LBoxR.Count - 1].m_Value);
				m_UnitRight.transform.position = _LBoxR[_LBoxR.Count - 1].transform.position + new Vector3((_LBoxR.Count - 1) * 1.2f, 0.0f, 0.0f);

				m_UnitRight.gameObject.SetActive(false);

				m_UnitLeft = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefabBox);
				m_UnitLeft.SetValue(_LBoxL[_LBoxL.Count - 1].m_Value);
				m_UnitLeft.gameObject.SetActive(false);
			}

			//Animation du remplacement des boites, s'occupe aussi de l'affichage des bars et de la box gauche pour des dés sans barre et boîte droite
			if (!m_DisplayBoxLeft || !m_DisplayBoxRight)
			{
				ActionInterpolate _actInt3 = new ActionInterpolate(Ease.BackOut, 0.0f, 1.0f, 0.7f);
				_actInt3.m_UpdateValue += delegate ()
				{
					if (!m_DisplayBoxLeft)
						m_BoxLeft.transform.localScale = (Vector3.one) * (_actInt3.GetValue());

					if (!m_DisplayBoxRight) 
						m_BoxRight.transform.localScale = (Vector3.one) * (_actInt3.GetValue());
				};

				_action.AddAction(_actInt3);

				// With copies present, the right copy is shown and the original right unit box
				// hidden once the grow ends.
				if (m_UnitRight != null)
				{
					_action.AddAction(delegate ()
					{
						m_UnitRight.gameObject.SetActive(true);
						_LBoxR[_LBoxR.Count - 1].gameObject.SetActive(false);
					});
				}

				_action.AddAction(new ActionWait(0.5f));
			}

			//Translation unité pour complément à dix
			if (_LBoxL[_LBoxL.Count - 1].m_Value < 10)
			{
				initialCount--;

				int padding = 0;

				// Padding reserves one more slot for the right unit box, so the left unit ends
				// after all right boxes plus that slot.
				if(_LBoxR[_LBoxR.Count - 1].m_Value < 10)
				{
					padding++;
				}

				Box _unitLeft = _LBoxL[_LBoxL.Count - 1];

				Vector3 _startPos = _unitLeft.transform.localPosition;
				Vector3 _endPos = _startPos + new Vector3((_LBoxR.Count + padding) * 1.2f, 0.0f, 0.0f);

				ActionInterpolateVec3 _actInt3 = new ActionInterpolateVec3(Ease.CubicInOut, _startPos, _endPos, 0.5f);
				_actInt3.m_UpdateValue += delegate ()
				{
					_unitLeft.transform.localPosition = _actInt3.GetValue();
				};

				_action.AddAction(_actInt3);

				_action.AddAction(new ActionWait(0.25f));
			}

			Vector3 _startPosBoxRight = m_BoxRight.transform.position;
			Vector3 _endPosBoxRight = m_BoxLeft.transform.position;
			_endPosBoxRight.x += (initialCount) * 1.2f;

			ActionInterpolateVec3 _actInt4 = new ActionInterpolateVec3(Ease.CubicInOut, _startPosBoxRight, _endPosBoxRight, 0.5f);
			_actInt4.m_UpdateValue += delegate ()
			{
				m_BoxRight.transform.position = _actInt4.GetValue();
			};

			_action.AddAction(new ActionWait(0.25f));
			_action.AddAction(_actInt4);

			//Remplirage unité
			if (_LBoxL[_LBoxL.Count - 1].m_Value < 10 && _LBoxR[_LBoxR.Count - 1].m_Value < 10)
			{
				ActionDelegate _showUnitLeft = new ActionDelegate();
				_showUnitLeft.StartActionEvent += delegate ()
				{
					m_UnitLeft.gameObject.SetActive(true);

					m_UnitLeft.transform.position = _LBoxL[_LBoxL.Count - 1].transform.position;
					_LBoxL[_LBoxL.Count - 1].gameObject.SetActive(false);
				};

				_action.AddAction(_showUnitLeft);

				_action.AddAction(new ActionWait(0.5f));

				_action.AddAction(new ActionInsertActionArg<Vector3>(ActFillUnits, m_BoxLeft.transform.position + new Vector3((_LBoxL.Count + _LBoxR.Count - 2) * 1.2f, 0.0f, 0.0f)));
			}

			return _action;
		}

		/// <summary>
		/// The pipe attaches to the larger copy, and the smaller one moves to the pipe over 1
		/// second. The pipe fills while IsFilling holds and is then hidden, after which the larger
		/// copy moves to _endPos. On equal values m_UnitLeft is the one filled.
		/// </summary>
		private ActionBase ActFillUnits(Vector3 _endPos)
		{
			ActionSerie _act = new ActionSerie();

			PipeBox Pipe = instantiator.InstantiatePrefabForComponent<PipeBox>(m_PipePrefab);

			NumBox NbxToFill = (m_UnitLeft.IntValue < m_UnitRight.IntValue ? m_UnitRight : m_UnitLeft) as NumBox;
			NumBox Nbx = (m_UnitLeft.IntValue < m_UnitRight.IntValue ? m_UnitLeft : m_UnitRight) as NumBox;

			Pipe.AttachToNumBox(NbxToFill);

			//Mouv d'Nbx au niveau du tuyau
			Vector3 _startPos = Nbx.transform.position;
			Vector3 _pipePos = Pipe.transform.position;

			ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(Ease.CubicInOut, _startPos, _pipePos, 1.0f);
			ActIntPos.m_UpdateValue += delegate ()
			{
				Nbx.transform.position = ActIntPos.GetValue();
			};

			_act.AddAction(ActIntPos);

			//Remplissage à l'aide du tuyau
			ActionDelegate _pipeAction = new ActionDelegate();
			_pipeAction.StartActionEvent += delegate ()
			{
				Pipe.SetVlb(Nbx);
			};

			_pipeAction.DoActionEvent += delegate ()
			{
				return Pipe.IsFilling;
			};

			_pipeAction.EndActionEvent += delegate ()
			{
				Pipe.Hide(true);
			};

			_act.AddAction(_pipeAction);

			//Mouv d'Nbx au niveau de d'NbxToFill
			Vector3 _startPos1 = NbxToFill.transform.position;
			Vector3 _endPos1 = _endPos;
			// The final move lasts 0.1 second per unit of distance, so 5 units takes 0.5 seconds.
			float duration = Vector3.Distance(_startPos1, _endPos1) * 0.1f;

			ActionInterpolateVec3 ActIntEnd = new ActionInterpolateVec3(Ease.CubicInOut, _startPos1, _endPos1, duration);
			ActIntEnd.m_UpdateValue += delegate ()
			{
				NbxToFill.transform.position = ActIntEnd.GetValue();
			};

			_act.AddAction(new ActionWait(0.5f));
			_act.AddAction(ActIntEnd);

			return _act;
		}

		/// <summary>
		/// Rod subtraction, done on the left operand only. For 47 - 23, two tens blink and vanish
		/// while the left box slides 2 units left. Then, since 7 &gt; 3, the 7 rod is split at 7 -
		/// 3 = 4 and its second part blinks and vanishes.
		/// </summary>
		private ActionBase AnimVerifSoustractionNums()
		{
			ActionSerie _action = new ActionSerie();

			//Agrandissement de la boite de gauche si elle était minimisée
			ActionDelegate _actBoxExpansion = new ActionDelegate();
			_actBoxExpansion.StartActionEvent += delegate ()
			{
				if(m_BoxLeft != null)
					m_BoxLeft.transform.localScale = Vector3.one;
			};

			_action.AddAction(_actBoxExpansion);

			List<Nums> numListLeft = (m_BoxLeft as ValuableRod).LNums;
			int remainderRight = m_BoxRight.IntValue % 10;
			int remainderLeft = m_BoxLeft.IntValue % 10;
			int decadesToRemove = m_BoxRight.IntValue / 10;

			// Disparition des numbars de dizaine
			if (decadesToRemove >= 1)
			{
				// Tens are taken from the start of the left rod list, copied into a separate list
				// for the blink effect.
				List<Nums> _lNum = numListLeft.GetRange(0, decadesToRemove).ToList();

				Vector3 _startPos = m_BoxLeft.transform.localPosition;
				Vector3 _endPos = _startPos - new Vector3(decadesToRemove, 0, 0);

				ActionInterpolateVec3 _actIntSh2 = new ActionInterpolateVec3(Ease.CubicInOut, _startPos, _endPos, 0.5f);
				_actIntSh2.m_UpdateValue += delegate ()
				{
					m_BoxLeft.transform.localPosition = _actIntSh2.GetValue();
				};

				_action.AddAction(ActFXNums(_lNum, 0.3f, 4, false));

				_action.AddAction(_actIntSh2);

				_action.AddAction(new ActionWait(0.8f));
			}

			// Disparitions d'unit
			if (remainderRight != 0)
			{
				// Starts empty and is filled by the delegates below when they run. ActFXNums reads
				// this same list at run time, so pieces added later still blink and vanish.
				List<Nums> disappearingUnits = new List<Nums>();

				// Même nombres d'unités restantes : la dernière unité disparaît
				if (remainderLeft == remainderRight)
				{
					// For 47 - 17 this is the whole 7 rod.
					disappearingUnits.Add(numListLeft[numListLeft.Count - 1]);
				}
				// Soustraction normale
				else if (remainderLeft > remainderRight)
				{
					ActionDelegate _subUnits = new ActionDelegate();
					_subUnits.StartActionEvent += delegate ()
					{
						Nums[] _lNum = Nums.Split(numListLeft[numListLeft.Count - 1], remainderLeft - remainderRight, instantiator);
						disappearingUnits.Add(_lNum[1]);
					};

					_action.AddAction(_subUnits);
				}
				// Soustraction spéciale (on enlève une décade + des unités)
				else if (remainderRight > remainderLeft)
				{
					ActionDelegate _subSpecialUnits = new ActionDelegate();
					// Borrowing case, e.g. 42 - 7: remainderLeft 2 < remainderRight 7, so the last
					// ten rod is split at 10 + 2 - 7 = 5, its second part vanishes with the 2
					// units, leaving 35. With no unit rod (e.g. 40 - 7) the last rod is that ten.
					_subSpecialUnits.StartActionEvent += delegate ()
					{
						Nums[] _lNum = Nums.Split(numListLeft[numListLeft.Count - (remainderLeft > 0 ? 2 : 1)], 10 + remainderLeft - remainderRight, instantiator);
						disappearingUnits.Add(_lNum[1]);
						if (remainderLeft > 0)
							disappearingUnits.Add(numListLeft[numListLeft.Count - 1]);
					};

					_action.AddAction(_subSpecialUnits);
				}

				_action.AddAction(ActFXNums(disappearingUnits, 0.3f, 4, false));
			}

			_action.AddAction(new ActionWait(0.5f));

			return _action;
		}

		/// <summary>
		/// Box subtraction. For 42 - 17, vlbDisappear plays over 10 units and is waited on, then
		/// the first box is hidden and the left box shifts 1.2 left. Next it plays over the 7
		/// units, and since 7 &gt; 2 the left box's last box is hidden 0.8 seconds later.
		/// </summary>
		private ActionBase AnimVerifSoustractionBox()
		{
			ActionSerie _action = new ActionSerie();

			//Agrandissement de la boite de gauche si elle était minimisée
			ActionDelegate _actBoxExpansion = new ActionDelegate();
			_actBoxExpansion.StartActionEvent += delegate ()
			{
				if (m_BoxLeft != null)
					m_BoxLeft.transform.localScale = Vector3.one;
			};

			_action.AddAction(_actBoxExpansion);

			(m_BoxLeft as NumBox).m_ComputePos = false;
			(m_BoxRight as NumBox).m_ComputePos = false;

			List<Box> boxListLeft = (m_BoxLeft as NumBox).m_lBox;
			int remainderRight = m_BoxRight.IntValue % 10;
			int remainderLeft = m_BoxLeft.IntValue % 10;
			int nbrDecadesToRemove = m_BoxRight.IntValue / 10;

			// Disparition des décades
			if(nbrDecadesToRemove >= 1)
			{
				ActionDelegate actDelBoxDecadesDisapp = new ActionDelegate();
				actDelBoxDecadesDisapp.StartActionEvent += delegate ()
				{
					vlbDisappear.Play(m_BoxLeft, nbrDecadesToRemove * 10, false, true);
				};

				ActionDelegate actDelBoxDecadesDisapp2 = new ActionDelegate();
				// An action with only DoActionEvent keeps the series waiting while
				// vlbDisappear.IsHighlighting is true.
				actDelBoxDecadesDisapp2.DoActionEvent += () => vlbDisappear.IsHighlighting;

				ActionDelegate actDelBoxDecadesDisapp3 = new ActionDelegate();
				actDelBoxDecadesDisapp3.StartActionEvent += delegate ()
				{
					for(int i = 0; i < nbrDecadesToRemove; ++i)
					{
						boxListLeft[i].gameObject.SetActive(false);
					}
				};

				Vector3 _startPos = m_BoxLeft.transform.localPosition;
				Vector3 _endPos = _startPos - new Vector3(nbrDecadesToRemove * 1.2f, 0, 0);

				ActionInterpolateVec3 shiftDecades = new ActionInterpolateVec3(Ease.CubicInOut, _startPos, _endPos, 0.5f);
				shiftDecades.m_UpdateValue += delegate ()
				{
					m_BoxLeft.transform.localPosition = shiftDecades.GetValue();
				};

				_action.AddAction(actDelBoxDecadesDisapp);
				_action.AddAction(actDelBoxDecadesDisapp2);
				_action.AddAction(actDelBoxDecadesDisapp3);

				_action.AddAction(shiftDecades);

				_action.AddAction(new ActionWait(0.8f));
			}

			if (remainderRight != 0)
			{
				ActionDelegate actDelBoxUnitsDisapp = new ActionDelegate();
				actDelBoxUnitsDisapp.StartActionEvent += delegate ()
				{
					vlbDisappear.Play(m_BoxLeft, remainderRight, false, false);
				};

				ActionDelegate actDelBoxUnitsDisapp2 = new ActionDelegate();
				actDelBoxUnitsDisapp2.DoActionEvent += () => vlbDisappear.IsHighlighting;

				_action.AddAction(actDelBoxUnitsDisapp);
				_action.AddAction(actDelBoxUnitsDisapp2);

				// Dans le cas où il en reste moins à droite qu'à gauche, il faut faire disparaître la dernière unité de la boite de gauche.
				if (remainderRight > remainderLeft)
				{
					_action.AddAction(new ActionWait(0.8f));

					ActionDelegate actDelBoxUnitDisapp = new ActionDelegate();
					actDelBoxUnitDisapp.StartActionEvent += delegate ()
					{
						boxListLeft[boxListLeft.Count - 1].gameObject.SetActive(false);
					};

					_action.AddAction(actDelBoxUnitDisapp);
				}
			}

			_action.AddAction(new ActionWait(0.5f));

			return _action;
		}

		//_duration [0.2f, 0.5f], _n : includ
		private ActionBase ActFXNums(List<Nums> _lN, float _duration, int _n, bool _visible)
		{
			// Each of the _n blinks hides the pieces, waits _duration, shows them and waits again,
			// so 4 blinks at 0.3 take 2.4 seconds. When _visible is false they are hidden for good
			// at the end. The list is read when each delegate runs.
			ActionSerie _action = new ActionSerie();
			for (int i = 0; i < _n; ++i)
			{
				ActionSerie _actS = new ActionSerie();
				
				ActionDelegate _actDel3 = new ActionDelegate();
				_actDel3.StartActionEvent += delegate ()
				{
					for (int j = 0; j < _lN.Count; ++j)
					{
						_lN[j].gameObject.SetActive(false);
					}
				};
				
				ActionDelegate _actDel4 = new ActionDelegate();
				_actDel4.StartActionEvent += delegate ()
				{
					for (int j = 0; j < _lN.Count; ++j)
					{
						_lN[j].gameObject.SetActive(true);
					}
				};

				_actS.AddAction(_actDel3);

				_actS.AddAction(new ActionWait(_duration));

				_actS.AddAction(_actDel4);

				_actS.AddAction(new ActionWait(_duration));

				_action.AddAction(_actS);
			}

			if (!_visible)
			{
				ActionDelegate _actDelEnd = new ActionDelegate();
				_actDelEnd.StartActionEvent += delegate ()
				{
					for (int j = 0; j < _lN.Count; ++j)
					{
						_lN[j].gameObject.SetActive(false);
					}
				};
				
				_action.AddAction(_actDelEnd);
			}

			return _action;
		}
	}
}
