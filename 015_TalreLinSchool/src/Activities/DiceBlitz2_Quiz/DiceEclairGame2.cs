/*
 * Runs a dice addition quiz. Two values are drawn and each is shown as a block of up to 5 plus a
 * block holding the remainder; the curtains open for a set time, and the player then builds the
 * sum with deck cards that feed a counter. StartInternal wires the deck and counter, ComputeConfig
 * draws the values and queues the reveal series, and validating the deck calls Next, which queues
 * CheckAnswer. CheckAnswer compares the counter with m_ValL + m_ValR, animates the dice into line,
 * and moves progression forward or back through m_NextStep. All of these steps run in order
 * through actionManager.
 */
using UnityEngine;

using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.NumBox;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;

namespace TalreLin.School.Activities.DiceBlitz2_Quiz {
	public class DiceBlitz2QuizConfig : ActivityQuizConfig {

		public int ValueMin { get; set; }
		public int ValueMax { get; set; }
		public int Value1 { get; set; }
		public int Value2 { get; set; }
		public float TimeDsp { get; set; }
		public bool DspDice { get; set; }
		public bool DspDice1 { get; set; }
		public bool DspDice2 { get; set; }
		public bool DspEqt { get; set; }

		/// <summary>
		/// ValueMin and ValueMax both default to at least 5, so ComputeConfig replaces Value1 and
		/// Value2 with random draws. Value1 and Value2 therefore only matter when either bound is
		/// below 5.
		/// </summary>
		public DiceBlitz2QuizConfig () : base()  {
			DspDice1 = false;
			DspDice2 = false;
			DspDice = false;
			DspEqt = true;
			Value1 = 6;
			Value2 = 9;
			ValueMin = 6;
			ValueMax = 10;
			TimeDsp = 1f;
		}
	}

	public class DiceEclairGame2 : ActivityQuizController<DiceBlitz2QuizConfig> {

		[SerializeField]
		private Curtains m_CtnMgr;
		[SerializeField]
		private DeckMontessori m_Deck;
		[SerializeField]
		private FeedbackPlayer m_AnimEnd;
		[SerializeField]
		private ValuableBase m_VlbPrefab;
		[SerializeField]
		private GameObject m_RootDice;
		[SerializeField]
		private RendererAnchor m_RALeft;
		[SerializeField]
		private RendererAnchor m_RARight;

		[SerializeField]
		private CartonCompteur m_CrtCpt;
		[SerializeField]
		private CompteurCartonSpot m_CtCptSpot;

		[SerializeField]
		private ValuableQuiz m_VlbQuizPrefab;
		[SerializeField]
		private GameObject m_RootVlbQuiz;
		[SerializeField]
		private GameObject m_RootVlbAnswer;
		[SerializeField]
		private ValuableBase m_VlbA;

		[SerializeField]
		private TextMesh m_Eqt1;
		[SerializeField]
		private TextMesh m_EqtSign;
		[SerializeField]
		private TextMesh m_Eqt2;
		[SerializeField]
		private TextMesh m_EqtA;
		[SerializeField]
		private TextMesh m_EqtEqual;

		[SerializeField]
		private ObjectWaitNext m_WaitNext;

		/// <summary>
		/// These hold the blocks ComputeDice_LL builds for each side: the capped 5-part and the
		/// remainder part. The remainder references stay null when a side's value is 5 or less,
		/// which turns off the merge in AnimVerif.
		/// </summary>
		private ValuableBase m_Dice5L;
		private ValuableBase m_DiceXL;
		private ValuableBase m_Dice5R;
		private ValuableBase m_DiceXR;

		private bool m_DisplayDice1;
		private bool m_DisplayDice2;

		private int m_ValL;
		private int m_ValR;

		private float m_TimeDsp = 1f;

		private ValuableQuiz m_VlbVerif;

		[SerializeField]
		private GameObject m_RootRot;
		[SerializeField]
		private RendererAnchor m_RADice;
		[SerializeField]
		private RendererAnchor m_RootVlb1;
		[SerializeField]
		private RendererAnchor m_RootVlb2;

		protected override void StartInternal () {
			m_Deck.GenerateDefaultDeck ();
			// Clicking a card hands it to the counter spot, validating queues the answer check,
			// and cancelling clears the counter.
			m_Deck.AddOnClickCarton<ValuableBase> (m_CtCptSpot.SetVlb);
			m_Deck.AddOnValidate (Next);
			m_Deck.AddOnCancel (ResetCompteur);
			m_Deck.LimitDeck (20);

			// Every counter change redraws the answer block m_VlbA.
			m_CrtCpt.m_OnValueChange += SetDiceVerifValue;
			m_CtnMgr.Init ();
			base.StartInternal ();
		}

		void SetDiceVerifValue (int _val) {
			m_VlbA.SetValue (_val);

			float decalage = 0;
			if (_val % 10 == 10) {
				decalage = -2f;
			} else if (_val < 10) {
				decalage = 2f;
			}

			// Children are laid out two per column, 2.25 units apart: index 0 at (0,0), 1 at
			// (0,2.25), 2 at (2.25,0) and 3 at (2.25,2.25). The whole grid is then shifted by
			// decalage, which is 2 for values under 10.
			for (int i = 0; i < m_VlbA.LChild.Count; i++) {
				Vector3 vec = Vector3.zero;
				vec.y = (i % 2) * 2.25f;
				vec.x = Mathf.FloorToInt (i / 2f) * 2.25f;
				vec.x += decalage;
				m_VlbA.LChild [i].transform.localPosition = vec;
			}
		}

		void SetEqt_LL (string _eqt1, string _eqtSign, string _eqt2, string _eqtA, string _equal = "=")
		{
			m_Eqt1.text = _eqt1;
			m_Eqt2.text = _eqt2;
			m_EqtSign.text = _eqtSign;
			m_EqtA.text = _eqtA;
			m_EqtEqual.text = _equal;
		}

		public override void ComputeConfig (DiceBlitz2QuizConfig config) {
			base.ComputeConfig (config);

			m_RootVlbAnswer.SetActive (false);
			m_CrtCpt.gameObject.SetActive (false);
			m_Deck.gameObject.SetActive (false);
			// Clearing the action manager drops any unfinished series from the previous question
			// before the new one is queued.
			actionManager.Clear ();
			m_ValL = config.Value1;
			m_ValR = config.Value2;
			if (config.ValueMin >= 5 && config.ValueMax >= 5) {
				// Unity's integer Random.Range excludes the upper bound, so with the defaults 6
				// and 10 each value falls between 6 and 9.
				m_ValL = Random.Range (config.ValueMin, config.ValueMax);
				m_ValR = Random.Range (config.ValueMin, config.ValueMax);
			}
			// The deck limit is the larger of the sum and ValueMax; for example, 7 + 8 with
			// ValueMax 10 gives 15.
			int max = m_ValR + m_ValL;
			if (config.ValueMax > max) {
				max = config.ValueMax;
			}
			m_Deck.LimitDeck (max);
			m_DisplayDice1 = config.DspDice1;
			m_DisplayDice2 = config.DspDice2;
			m_TimeDsp = config.TimeDsp;

			SetEqt_LL ("", "", "", "","");
			actionManager.Add (ComputeTest ());
		}

		void ComputeDices (int _val1, int _val2)
		{
			// Undoes the -90 degree turn and any scaling left by the previous question's check
			// before the new blocks are built.
			m_RootRot.transform.localRotation = Quaternion.identity;
			m_RootDice.transform.localScale = Vector3.one;
			ComputeDice_LL (_val1, m_RALeft.gameObject, ref m_Dice5L, ref m_DiceXL);
			ComputeDice_LL (_val2, m_RARight.gameObject, ref m_Dice5R, ref m_DiceXR);
			m_RALeft.Compute ();
			m_RARight.Compute ();
			m_RADice.Compute ();

			// Value roots for sides not flagged for display start at zero scale, and AnimVerif
			// grows exactly those during the check.
			m_RootVlb1.transform.localScale = Vector3.zero;
			m_RootVlb2.transform.localScale = Vector3.zero;
			if (m_DisplayDice1) {
				m_RootVlb1.transform.localScale = Vector3.one;
			}
			if (m_DisplayDice2) {
				m_RootVlb2.transform.localScale = Vector3.one;
			}
		}

		void ComputeDice_LL (int _val1, GameObject _root, ref ValuableBase _v5, ref ValuableBase _vX)
		{
			_root.ClearAllChild ();
			// Splits a value into a block capped at 5 and a remainder block placed 2.5 units above
			// it. For example, 8 gives 5 and 3, while 4 gives 4 alone and sets _vX to null.
			int val5 = _val1 > 5 ? 5 : _val1;
			int valsup = _val1 > 5 ? _val1 - 5 : 0;
			var v = instantiator.InstantiatePrefabForComponent<ValuableBase> (m_VlbPrefab);
			v.SetValue (val5);
			v.transform.SetParent (_root.transform);
			v.transform.localScale = Vector3.one;
			v.transform.localPosition = Vector3.zero;
			_v5 = v;
			if (valsup > 0) {
				var v1 = instantiator.InstantiatePrefabForComponent<ValuableBase> (m_VlbPrefab);
				v1.SetValue (valsup);
				v1.transform.SetParent (_root.transform);
				v1.transform.localScale = Vector3.one;
				v1.transform.localPosition = new Vector3 (0, 2.5f, 0);
				_vX = v1;
			} else {
				_vX = null;
			}
		}

		ActionBase ComputeTest ()
		{
			ActionSerie s = new ActionSerie ();

			ActionDelegate actDel = new ActionDelegate ();
			actDel.StartActionEvent += () => {};
			s.AddAction (actDel);

			// The curtains shut at once so the equation and dice are rebuilt out of view. The
			// series then opens them, hides the star bar, and closes them again using m_TimeDsp,
			// the configured display time.
			s.AddAction (m_CtnMgr.Close_LL (0f, false));

			ActionDelegate actDel2 = new ActionDelegate ();
			actDel2.StartActionEvent += () => {
				SetEqt_LL (m_ValL.ToString (), "+", m_ValR.ToString (), EquationQuizUtility.UnknownVariableLiteral,"=");
				m_RootVlbQuiz.ClearAllChild ();
				ComputeDices (m_ValL, m_ValR);
			};
			s.AddAction (actDel2);

			s.AddAction (m_CtnMgr.Open_LL());
			s.AddAction (ActionStarBarSetVisible (false));
			s.AddAction (m_CtnMgr.Close_LL (m_TimeDsp));

			ActionDelegate actDel3 = new ActionDelegate ();
			// Input is enabled only after the dice are hidden again, and the counter starts at 0.
			actDel3.StartActionEvent += () => {
				m_Deck.gameObject.SetActive (true);
				m_CrtCpt.gameObject.SetActive(true);
				m_RootVlbAnswer.SetActive (true);
				m_CrtCpt.SetValue (0);
			};
			s.AddAction (actDel3);

			return s;
		}

		void NewVlbQuiz ()
		{
			m_RootVlbQuiz.ClearAllChild ();
			m_VlbVerif = instantiator.InstantiatePrefabForComponent<ValuableQuiz> (m_VlbQuizPrefab);
			m_VlbVerif.transform.SetParent (m_RootVlbQuiz.transform);
			m_VlbVerif.transform.localPosition = Vector3.zero;
			// The verification quiz object is created at zero scale under a cleared root.
			m_VlbVerif.transform.localScale = Vector3.zero;
		}

		public void Next ()
		{
			actionManager.Add (CheckAnswer ());
		}

		public void ResetCompteur () {
			m_CrtCpt.SetValue (0);
		}

		ActionBase CheckAnswer ()
		{
			ActionSerie s = new ActionSerie ();

			ActionDelegate actDel = new ActionDelegate ();
			actDel.StartActionEvent += () => {
				m_Deck.gameObject.SetActive (false);
			};
			s.AddAction (actDel);

			s.AddAction (m_CtnMgr.Open_LL (false));
			s.AddAction (ActionStarBarSetVisible (true));

			s.AddAction (new ActionWait(1));
			ActionDelegate actDel2 = new ActionDelegate ();
			actDel2.StartActionEvent += () => {
				NewVlbQuiz ();
			};
			s.AddAction (actDel2);
			s.AddAction (new ActionInsertAction (AnimVerif));

			// This comparison runs when the series is built, which is the moment the deck is
			// validated, not when the queued actions later play.
			if (m_ValL + m_ValR == m_CrtCpt.CurrentValue) {
				s.AddAction (()=>{m_EqtA.text = m_CrtCpt.CurrentValue.ToString ();} );

				ActionDelegate actDel3 = new ActionDelegate ();
				actDel3.StartActionEvent += () => {
					// Success moves progression one step forward, while failure uses the
					// configured Back step.
					m_NextStep = 1;
				};

				s.AddAction (new ActionWait (0.5f));
				s.AddAction (actDel3);

				ActionDelegate actDel4 = new ActionDelegate ();
				actDel4.StartActionEvent += () => {
					m_AnimEnd.Play ();
				};
				// Returns true while the end feedback is still playing, which holds the series on
				// this action until it finishes.
				actDel4.DoActionEvent += () => {
					return !m_AnimEnd.HasFinished ();
				};
				s.AddAction (actDel4);
			} else {
				ActionDelegate actDel3 = new ActionDelegate ();
				actDel3.StartActionEvent += () => {
					TrackError();
					ErrorNotifier.Notify ();
					m_NextStep = progressionController.CurrentConfig.Back;
				};
				s.AddAction (actDel3);
				s.AddAction (m_WaitNext.CreateActionWaitNext ());
			}
			ActionDelegate actDel5 = new ActionDelegate ();
			actDel5.StartActionEvent += () => {
				// Runs after a further 1 second pause and uses whichever m_NextStep the chosen
				// branch set.
				progressionController.AddStep (m_NextStep,true);
			};
			s.AddAction (new ActionWait (1f));
			s.AddAction (actDel5);
			return s;
		}

		ActionBase AnimVerif ()
		{
			ActionSerie s = new ActionSerie ();

			// The counter is hidden as soon as this series is built, not as one of its steps.
			m_CrtCpt.gameObject.SetActive (false);

			ActionInterpolate ActInt3 = new ActionInterpolate (Ease.BackOut, 0f, 1f, 0.5f);
			ActInt3.m_UpdateValue += () => {

				if (!m_DisplayDice1) {
					m_RootVlb1.transform.localScale = Vector3.one * ActInt3.GetValue ();
				}
				if (!m_DisplayDice2) {
					m_RootVlb2.transform.localScale = Vector3.one * ActInt3.GetValue ();
				}
			};
			s.AddAction (ActInt3);

			s.AddAction (new ActionWait (1.5f));

			ActionInterpolate ActIntRot = new ActionInterpolate (Ease.SineIn, 0f, -90f, 0.75f);
			ActIntRot.m_UpdateValue += () => {
				m_RootRot.transform.localRotation = Quaternion.Euler (new Vector3(0, 0, ActIntRot.GetValue()));
			};

			// The left root is eased on its negated x and written back negated, so both roots end
			// 1.1 units from the centre: left at -1.1 and right at 1.1. This takes 0.75 s, in
			// parallel, before m_RootRot turns to -90 degrees.
			ActionInterpolate ActIntM = new ActionInterpolate (Ease.QuadInOut, -m_RootVlb1.transform.localPosition.x, 1.1f, 0.75f);
			ActIntM.m_UpdateValue += () => {
				Vector3 v = m_RootVlb1.transform.localPosition;
				v.x = -ActIntM.GetValue ();
				m_RootVlb1.transform.localPosition = v;
			};
			ActionInterpolate ActIntM2 = new ActionInterpolate (Ease.QuadInOut, m_RootVlb2.transform.localPosition.x, 1.1f, 0.75f);
			ActIntM2.m_UpdateValue += () => {
				Vector3 v = m_RootVlb2.transform.localPosition;
				v.x = ActIntM2.GetValue ();
				m_RootVlb2.transform.localPosition = v;
			};
			ActionParallel actPara = new ActionParallel ();
			actPara.AddAction (ActIntM);
			actPara.AddAction (ActIntM2);
			s.AddAction (actPara);
			s.AddAction (ActIntRot);
			// Upper blocks merge only when both values exceed 5; for example, 7 + 8 merges a 2 and
			// a 3.
			if (m_DiceXL != null && m_DiceXR != null) {
				s.AddAction (new ActionInsertAction (ActDiceAddition));
			}
			return s;
		}

		/// <summary>
		/// Moves the left upper block onto the right one and gives the right one the combined
		/// value. A total above 5 is split again: the right keeps 5, the left takes the
		/// total minus 5 and moves back. For example 3 + 4 gives 5 on the right and 2 on the left.
		/// </summary>
		ActionBase ActDiceAddition ()
		{
			ActionSerie serie = new ActionSerie ();
			// The sum and both start positions are read when this series is built, so the back
			// move returns the left block to where it started.
			int Val = m_DiceXL.IntValue + m_DiceXR.IntValue;
			ActionInterpolateVec3 ActIntAdd = new ActionInterpolateVec3 (Ease.QuadInOut, m_DiceXL.transform.position, m_DiceXR.transform.position, 0.5f);
			ActIntAdd.m_UpdateValue += () => {
				m_DiceXL.transform.position = ActIntAdd.GetValue ();
			};
			ActionDelegate actDel = new ActionDelegate ();
			actDel.StartActionEvent += () => {
				m_DiceXR.SetValue (Val > 5 ? 5 : Val);
			};
			serie.AddAction (ActIntAdd);
			serie.AddAction (actDel);
			// A total of 5 or less fits in the right block, so the left block is destroyed instead
			// of moving back.
			if (Val <= 5) {
				ActionDelegate actDel1 = new ActionDelegate ();
				actDel1.StartActionEvent += () => {
					Destroy (m_DiceXL.gameObject);
				};
				serie.AddAction (actDel1);
			} else {
				ActionDelegate actDel1 = new ActionDelegate ();
				actDel1.StartActionEvent += () => {
					m_DiceXL.SetValue (Val - 5);
				};
				ActionInterpolateVec3 ActIntBack = new ActionInterpolateVec3 (Ease.QuadInOut, m_DiceXR.transform.position, m_DiceXL.transform.position, 0.5f);
				ActIntBack.m_UpdateValue += () => {
					m_DiceXL.transform.position = ActIntBack.GetValue ();
				};
				serie.AddAction (actDel1);
				serie.AddAction (ActIntBack);
			}

			return serie;
		}

		ActionBase AnimVerif_LL (
			ValuableQuiz _vQuiz, ValuableBase _vlb, bool _anim = true, int _value = -1)
		{
			ActionSerie serie = new ActionSerie ();

			// The given block flies to 2 units above the PipeBox in 0.35 s and is detached. It is
			// then either handed over with SetAnswer or, when _anim is false, removed after a 0.5
			// s pause while _value is set directly. The last step holds while the PipeBox reports
			// IsFilling.
			var PB = _vQuiz.gameObject.GetComponentRecu<PipeBox> ();
			Vector3 posA = _vlb.transform.position;
			Vector3 posB = PB.transform.position;
			posB.y += 2;

			ActionInterpolateVec3 ActInt1 = new ActionInterpolateVec3 (Ease.QuadInOut, posA, posB, 0.35f);
			ActInt1.m_UpdateValue += () => {
				_vlb.transform.position = ActInt1.GetValue ();
			};

			ActionDelegate actDel = new ActionDelegate ();
			actDel.StartActionEvent += () => {
				_vlb.transform.SetParent (null);
				if(_anim)
					_vQuiz.SetAnswer (_vlb);
				else {
					_vQuiz.SetValue (_value);
					Destroy (_vlb.gameObject);
				}
			};

			ActionDelegate actDel2 = new ActionDelegate ();
			actDel2.DoActionEvent += () => {
				return PB.IsFilling;
			};

			serie.AddAction (ActInt1);
			if (!_anim)
				serie.AddAction (new ActionWait (0.5f));
			serie.AddAction (actDel);
			serie.AddAction (actDel2);

			return serie;
		}
	}
}
