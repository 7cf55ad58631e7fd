/*
 * Runs one step of an arithmetic quiz. Each config gives an addition or subtraction that is shown
 * for a while behind a curtain. The player then builds the result on a counter with a card deck
 * and validates it. ComputeConfig parses the equation, builds the question valuable and queues
 * ComputeTest. Counter changes reach OnPlayerSetValue, which mirrors the entry as a second
 * valuable. Validating calls Next, which queues CheckAnswer. CheckAnswer replays the operation
 * through the Verif* sequence chosen by sign and representation, then advances or steps back.
 * Every sequence reads the operand fields set in ComputeConfig.
 */
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using UnityEngine.Events;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.OperationBlitz_Quiz
{
	using UnityEngine;
	using global::Zenject;
	using GameObject = UnityEngine.GameObject;

	public class OperationEclairGame : ActivityQuizController<OperationBlitzQuizConfig>
	{
		#region Injection
		[Inject]
		private ValueableBk m_VlbBk = null;
		#endregion

		[SerializeField]
		private CardBlitz_Quiz.Curtains m_CtnMgr = null;
		[SerializeField]
		private RendererAnchor m_RA = null;
		[SerializeField]
		private RendererAnchor m_RA2 = null;
		[SerializeField]
		private ValuableBase m_VlbQ = null;
		[SerializeField]
		private ValuableBase m_VlbA = null;
		[SerializeField]
		private DeckMontessori m_Deck = null;
		[SerializeField]
		private CartonCompteur m_CrtCpt = null;
		[SerializeField]
		private CompteurCartonSpot m_CtCptSpot = null;
		[SerializeField]
		private FeedbackPlayer m_AnimEnd = null;
		[SerializeField]
		private VlbDisappear m_VlbC = null;
		[SerializeField]
		private TextMesh m_Eqt1 = null;
		[SerializeField]
		private TextMesh m_EqtSign = null;
		[SerializeField]
		private TextMesh m_Eqt2 = null;
		[SerializeField]
		private TextMesh m_EqtA = null;
		[SerializeField]
		private TextMesh m_EqtEqual = null;
		[SerializeField]
		private SoundBlitz_Quiz.WaitNext.ObjectWaitNext m_WaitNext = null;

		/// <summary>
		/// Expected result: the larger operand plus or minus the smaller one, so the order in which
		/// the equation is written never changes the result.
		/// </summary>
		private int m_CurrentAnswer;

		/// <summary>
		/// Operands in the order they appear in the equation text, used only for display.
		/// </summary>
		private int m_Val1LL;
		private int m_Val2LL;
		/// <summary>
		/// Larger and smaller operand. The question valuable always shows m_ValBig, and the
		/// verification sequences add or remove m_ValSmall.
		/// </summary>
		private int m_ValBig;
		private int m_ValSmall;

		/// <summary>
		/// True only for an addition whose first operand is smaller. The moving number then starts
		/// from the first equation text instead of the second.
		/// </summary>
		private bool m_MoveTheFirst = false;


		/// <summary>
		/// When true, ComputeTest waits for a button click before closing the curtain instead of
		/// closing it after m_TimeDsp. CheckAnswer sets it on a wrong answer and clears it once the
		/// progression step is added.
		/// </summary>
		public bool m_ManualCurtain = false;
		[SerializeField]
		private GameObject m_BtCurtain;
		/// <summary>
		/// ComputeTest's manual-curtain action clears this flag and keeps running until something
		/// sets it to true through CurtainClicked.
		/// </summary>
		private bool m_CurtainClicked = false;
		public bool CurtainClicked
		{
			get
			{
				return m_CurtainClicked;
			}
			set
			{
				m_CurtainClicked = value;
			}
		}

		/// <summary>
		/// Writes all five equation texts at once. Passing empty strings blanks the equation
		/// between questions.
		/// </summary>
		private void SetEqt_LL(string _eqt1, string _eqtSign, string _eqt2, string _eqtA, string _equal = "=")
		{
			m_Eqt1.text = _eqt1;
			m_Eqt2.text = _eqt2;

			m_EqtSign.text = _eqtSign;
			m_EqtA.text = _eqtA;

			m_EqtEqual.text = _equal;
		}

		protected override void StartInternal()
		{
			// Wires the deck: a clicked card goes to the counter spot, validate checks the answer
			// and cancel zeroes the counter.
			m_Deck.GenerateDefaultDeck();
			m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
			m_Deck.AddOnValidate(Next);
			m_Deck.AddOnCancel(ResetCompteur);

			// Every counter change is mirrored on screen by OnPlayerSetValue.
			m_CrtCpt.m_OnValueChange += OnPlayerSetValue;

			m_CtnMgr.Init();
			base.StartInternal();
		}

		/// <summary>
		/// Builds or updates the answer valuable under m_RA2, matching the question's scale so both
		/// read alike.
		/// </summary>
		private void OnPlayerSetValue(int _val)
		{
			// Unity's overloaded == treats a destroyed object as null, so after ComputeTest
			// destroys the previous answer, a fresh one is instantiated here.
			if (m_VlbA == null)
			{
				m_VlbA = GetVlb_LL(m_Rep, _val, m_RA2.transform);
			}
			else
			{
				m_VlbA.SetValue(_val, 1000);
			}

			m_VlbA.transform.localScale = m_VlbQ.transform.localScale;


			if (m_Sign == "-")
			{
				if (m_Rep == "NumsRod3")
				{
					m_VlbA.SetValue(_val, 1000);
				}
				else
				{
					// For subtraction with the same hiding rule VerifSoustraction_LL uses, the
					// answer is drawn as m_ValBig with its first items hidden. Example 9 − 6: 12 >
					// 9, so entering 3 shows 9 with the first 6 hidden. For 9 − 4 neither
					// condition holds and only the entered value is shown.
					int rest = m_ValBig - _val;

					if (m_ValSmall * 2 > m_ValBig | m_ValSmall % 10 == 0)
					{
						m_VlbA.SetValue(m_ValBig, 1000);

						// An entry of m_ValBig or more leaves nothing to hide, so the plain
						// entered value is shown instead.
						if (m_ValBig > _val)
						{
							Hide(m_VlbA, rest, true);
						}
						else
						{
							m_VlbA.SetValue(_val, 1000);
						}
					}

				}
			}


			m_RA2.Compute();
		}
		public override void ComputeConfig(OperationBlitzQuizConfig config)
		{
			base.ComputeConfig(config);

			// Counter and deck stay hidden until ComputeTest's last step reveals them.
			m_CrtCpt.gameObject.SetActive(false);
			m_Deck.gameObject.SetActive(false);

			// Each LimitDeck call applies the last limit given. DeckLimit defaults to -1, which
			// means no explicit limit. In a session, the chapter's pedagogy maximum replaces the
			// deck limit when it is lower or when no limit is set. An under-ten config keeps its
			// limit of 10 when no limit is set.
			m_Deck.LimitDeck(config.LessThanTen ? 10 : 100);
			if (config.DeckLimit != -1 || !config.LessThanTen)
			{
				m_Deck.LimitDeck(config.DeckLimit);
			}

			// Only inside a launched session is the chapter's pedagogy maximum consulted.
			if (statusManager.Status.InSession && pedagogyManager != null)
			{
				var chapter = statusManager.Status.LaunchedSession.Theme.Chapter;
				var pedagogy = pedagogyManager.GetPedagogyForChapter(chapter.GetHumanIndex());
				var pedagogyMax = pedagogy.max;

				if (pedagogyMax < config.DeckLimit || config.DeckLimit == -1)
				{
					m_Deck.LimitDeck(pedagogyMax);
				}
			}

			m_QuestionVisual = config.QuestionVisual;
			// Each question gets a newly built question valuable, so the previous one is destroyed
			// first.
			if (m_VlbQ != null)
			{
				GameObject.Destroy(m_VlbQ.gameObject);
			}

			// Any equation without '+' is treated as subtraction.
			if (config.Eqt.Contains("+"))
			{
				m_Sign = "+";
			}
			else
			{
				m_Sign = "-";
			}
			// Only these three representations are drawn by this activity. "Patti" maps to
			// ChildFinger and every other name falls back to NumsRod3.
			var allowedValuables = new[] { "ChildFinger", "NumBoxSglPiped0", "NumsRod3" };
			if (!allowedValuables.Contains(config.Rep))
			{
				if (config.Rep == "Patti")
				{
					m_Rep = "ChildFinger";
				}
				else
				{
					m_Rep = "NumsRod3";
				}
				Debug.Log("This Valuable (" + config.Rep + ") is not authorized in OperationEclair. Changed to " + m_Rep);
			}
			else
			{
				m_Rep = config.Rep;
			}

			// Splits on both signs, so "9 - 4" yields 9 and 4, and the sign itself comes only from
			// m_Sign.
			var Eqt = AppUtils.Split<int>(config.Eqt, int.Parse, new[] { '+', '-' });

			m_Val1LL = Eqt[0];
			m_Val2LL = Eqt[1];


			if (m_Sign == "+")
			{
				m_MoveTheFirst = Eqt[0] < Eqt[1];
			}
			else
			{
				m_MoveTheFirst = false;
			}

			m_ValBig = Mathf.Max(Eqt[0], Eqt[1]);
			m_ValSmall = Mathf.Min(Eqt[0], Eqt[1]);

			// Example "9 - 4": big 9, small 4, answer 5. "4 + 7": big 7, small 4, answer 11, and
			// m_MoveTheFirst is true.
			if (m_Sign == "+")
			{
				m_CurrentAnswer = m_ValBig + m_ValSmall;
			}
			else
			{
				m_CurrentAnswer = m_ValBig - m_ValSmall;
			}
			m_TimeDsp = config.TimeDsp;


			// The question valuable shows the larger operand, which the verification sequences
			// then grow or shrink.
			m_VlbQ = GetVlb_LL(m_Rep, m_ValBig, m_RA.transform);
			if (m_Rep == "ChildFinger")
			{
				m_VlbQ.transform.localScale = new Vector3(0.7f, 0.7f, 1);
			}
			else
			{
				m_VlbQ.transform.localScale = new Vector3(1, 1, 1);
			}

			// Horizontal offset of the question anchor. Moving-first additions use 2, reduced for
			// the piped box by its tens. For example, a big operand of 40 gives 40/10·0.35 = 1.4,
			// which rounds to 1, so the offset is 1. All other cases use −4.
			float decalal = 0;
			if (m_MoveTheFirst)
			{
				decalal += 2;

				if (m_Rep == "NumBoxSglPiped0")
				{
					decalal -= Mathf.RoundToInt(m_ValBig / 10f * 0.35f);
				}
			}
			else
			{
				decalal = -4;
			}
			m_RA.m_Decal.x = decalal;
			m_RA.Compute();

			// The question stays hidden and the equation blank until ComputeTest's setup step runs
			// behind the closed curtain.
			m_VlbQ.gameObject.SetActive(false);
			SetEqt_LL("", "", "", "", "");

			actionManager.Add(ComputeTest());
		}

		/// <summary>
		/// Instantiates the prefab that m_VlbBk returns for _rep through the injected instantiator,
		/// sets its value and centres it under _root.
		/// </summary>
		private ValuableBase GetVlb_LL(string _rep, int _val, Transform _root)
		{

			var mod = m_VlbBk.GetVlb(_rep);
			ValuableBase res = instantiator.InstantiatePrefabForComponent<ValuableBase>(mod);
			res.transform.SetParent(_root);
			res.SetValue(_val, 1000);
			res.transform.localPosition = Vector3.zero;
			return res;
		}

		/// <summary>
		/// Builds the presentation sequence. It clears the old answer, closes the curtain
		/// instantly, shows the question and equation, and opens the curtain. It then closes the
		/// curtain on a click or after m_TimeDsp, and finally shows the deck and a zeroed counter.
		/// </summary>
		private ActionBase ComputeTest()
		{
			ActionSerie serie = new ActionSerie();

			ActionDelegate dest_old = new ActionDelegate();
			dest_old.StartActionEvent += delegate ()
			{
				if (m_VlbA != null)
				{
					GameObject.Destroy(m_VlbA.gameObject);
				}
			};
			serie.AddAction(dest_old);

			serie.AddAction(m_CtnMgr.Close_LL(0f, false, true));

			ActionDelegate setupQuestion = new ActionDelegate();
			setupQuestion.StartActionEvent += delegate ()
			{
				m_CrtCpt.gameObject.SetActive(false);
				// Whether the question valuable is visible during the display phase depends on
				// QuestionVisual. CheckAnswer always shows it later.
				m_VlbQ.gameObject.SetActive(m_QuestionVisual);
				m_RA.Compute();
				m_VlbQ.transform.localPosition = Vector3.zero;

				SetEqt_LL(m_Val1LL.ToString(), " " + m_Sign + " ", m_Val2LL.ToString(), " " + EquationQuizUtility.UnknownVariableLiteral + " ", "=");
			};
			serie.AddAction(setupQuestion);

			serie.AddAction(m_CtnMgr.Open_LL());

			serie.AddAction(ActionStarBarSetVisible(false));

			// m_ManualCurtain is read here when the sequence is built, not when it runs.
			if (m_ManualCurtain)
			{
				ActionDelegate serCloseManu = new ActionDelegate();
				serCloseManu.StartActionEvent += delegate ()
				{
					m_BtCurtain.SetActive(true);
					m_CurtainClicked = false;
				};
				serCloseManu.DoActionEvent += delegate ()
				{
					// Keeps the action running until the curtain button sets CurtainClicked.
					return !m_CurtainClicked;
				};
				serCloseManu.EndActionEvent += delegate ()
				{
					m_BtCurtain.SetActive(false);
				};
				serie.AddAction(serCloseManu);
				serie.AddAction(m_CtnMgr.Close_LL(0f, false, true));
			}
			else
			{
				serie.AddAction(m_CtnMgr.Close_LL(m_TimeDsp, true, true));
			}

			ActionDelegate serCpt = new ActionDelegate();
			serCpt.StartActionEvent += delegate ()
			{
				m_Deck.gameObject.SetActive(true);
				m_CrtCpt.gameObject.SetActive(true);

				m_CrtCpt.SetValue(0);
			};
			serie.AddAction(serCpt);

			return serie;
		}

		public void Next()
		{
			actionManager.Add(CheckAnswer());
		}

		public void ResetCompteur()
		{
			m_CrtCpt.SetValue(0);
		}

		/// <summary>
		/// The correct or wrong branch is chosen from the counter value at the moment Next queues
		/// this sequence. Later counter changes don't switch branches.
		/// </summary>
		private ActionBase CheckAnswer()
		{
			ActionSerie serie = new ActionSerie();

			ActionDelegate hideDeck = new ActionDelegate();
			hideDeck.StartActionEvent += delegate ()
			{
				m_Deck.gameObject.SetActive(false);
			};
			serie.AddAction(hideDeck);

			serie.AddAction(m_CtnMgr.Open_LL(false));


			serie.AddAction(ActionStarBarSetVisible(true));

			serie.AddAction(new ActionWait(1));



			ActionDelegate showQuestion = new ActionDelegate();
			showQuestion.StartActionEvent += delegate ()
			{
				m_VlbQ.gameObject.SetActive(true);
				m_RA.Compute();

			};
			serie.AddAction(showQuestion);

			// A question already seen during display needs a shorter pause before verification.
			float def_time = (m_QuestionVisual) ? 0.5f : 1f;
			serie.AddAction(new ActionWait(def_time));

			if (m_Sign == "+")
			{
				serie.AddAction(new ActionInsertActionArg<int>(VerifAddition_LL, m_ValSmall));
			}
			else
			{
				serie.AddAction(new ActionInsertActionArg<int>(VerifSoustraction_LL, m_ValSmall));
			}

			// On success the next step is 1 and the end animation runs to completion. On failure
			// the error is tracked and notified, the step becomes the config's Back value, and the
			// next question uses the manual curtain.
			if (m_CurrentAnswer == m_CrtCpt.CurrentValue)
			{
				ActionDelegate nextStep = new ActionDelegate();
				nextStep.StartActionEvent += delegate ()
				{
					m_NextStep = 1;
					m_ManualCurtain = false;
				};
				serie.AddAction(nextStep);

				ActionDelegate seableAnim = new ActionDelegate();
				seableAnim.StartActionEvent += delegate ()
				{
					m_AnimEnd.Play();
				};
				seableAnim.DoActionEvent += delegate ()
				{
					return !m_AnimEnd.HasFinished();
				};
				serie.AddAction(seableAnim);
			}
			else
			{
				ActionDelegate errRes = new ActionDelegate();
				errRes.StartActionEvent += delegate ()
				{
					TrackError();
					ErrorNotifier.Notify();
					m_NextStep = progressionController.CurrentConfig.Back;
					m_ManualCurtain = true;
				};
				serie.AddAction(errRes);

				serie.AddAction(m_WaitNext.CreateActionWaitNext(1f));
			}

			ActionDelegate nextAct = new ActionDelegate();
			nextAct.StartActionEvent += delegate ()
			{
				progressionController.AddStep(m_NextStep, true);
				m_ManualCurtain = false;
			};
			serie.AddAction(new ActionWait(1f));
			serie.AddAction(nextAct);
			return serie;
		}

		/// <summary>
		/// Animates the subtraction on the question valuable, waits for the highlight to end, then
		/// removes the subtracted part and fills in the answer when it was correct.
		/// </summary>
		private ActionBase VerifSoustraction_LL(int _val)
		{
			ActionSerie serie = new ActionSerie();
			// Captured by both selectDel and valiAct. selectDel fills it when it runs, so it must
			// run before valiAct reads it.
			List<GameObject> m_lvlToHighlite = null;
			ActionDelegate selectDel = new ActionDelegate();
			selectDel.StartActionEvent += delegate ()
			{


				// For rods, the pieces under the first child are collected for highlighting: the
				// units to remove, a split part of a ten when borrowing, and the first
				// m_ValSmall/10 tens.
				if (m_Rep == "NumsRod3")
				{

					m_lvlToHighlite = new List<GameObject>();

					Transform tfr_NumsRod3 = m_VlbQ.gameObject.transform.GetChild(0);

					Transform NumsRod3_lastChild = tfr_NumsRod3.GetChild(tfr_NumsRod3.childCount - 1);

					int rest1 = m_ValBig % 10;
					int rest2 = m_ValSmall % 10;
					// Example 37 − 14: units 7 > 4, so the units rod is split with 3 and the last
					// piece returned is highlighted.
					if (rest1 > rest2)
					{
						m_lvlToHighlite.Add(Nums.Split(NumsRod3_lastChild.GetComponent<Nums>(), rest1 - rest2, instantiator).Last().gameObject);
					}
					else
					{
						// Borrowing case, for example 32 − 15. The whole units rod (2) is
						// highlighted, rest2 becomes 3, and the ten before it is split with 10 − 3
						// = 7. When the units digit is 0, the last child itself is that ten.
						int nbrChild = tfr_NumsRod3.childCount;
						if (rest1 > 0)
						{
							m_lvlToHighlite.Add(NumsRod3_lastChild.gameObject);

							nbrChild -= 2;
						}
						else
						{
							nbrChild -= 1;
						}

						if (rest1 < rest2)
						{
							rest2 = rest2 - rest1;
							m_lvlToHighlite.Add(Nums.Split(tfr_NumsRod3.GetChild(nbrChild).GetComponent<Nums>(), 10 - rest2, instantiator).Last().gameObject);
						}
					}

					int nbrTens = m_ValSmall / 10;
					for (int i = 0; i < nbrTens; i++)
					{
						m_lvlToHighlite.Add(tfr_NumsRod3.GetChild(i).gameObject);
					}

					m_VlbC.PlayList(
						m_lvlToHighlite,
						false,
						(m_CurrentAnswer == m_CrtCpt.CurrentValue) ? 3 : 1.5f,
						m_Eqt2.gameObject, m_EqtSign.gameObject
						);
					return;
				}
				// Remove from the front when the smaller operand is over half the larger or is
				// whole tens. Otherwise remove from the end.
				bool fi = m_ValSmall * 2 > m_ValBig;
				fi = fi || m_ValSmall % 10 == 0;
				var speed = (m_CurrentAnswer == m_CrtCpt.CurrentValue) ? 2f : 1.5f;
				m_VlbC.Play(m_VlbQ, _val, false, fi, speed, m_Eqt2.gameObject, m_EqtSign.gameObject);
			};

			ActionDelegate valiAct = new ActionDelegate();
			valiAct.StartActionEvent += delegate ()
			{


				if (m_Rep == "NumsRod3")
				{
					foreach (GameObject go in m_lvlToHighlite)
					{
						go.SetActive(false);
					}
					m_Eqt1.gameObject.SetActive(true);
					m_Eqt2.gameObject.SetActive(true);
					m_EqtSign.gameObject.SetActive(true);
				}
				else
				{
					// Resets the value first, so Hide works on a full set of sub-children before
					// taking m_ValSmall of them away.
					m_VlbQ.SetValue(m_ValBig, 1000);
					bool fi = m_ValSmall * 2 > m_ValBig;
					fi = fi || m_ValSmall % 10 == 0;
					Hide(m_VlbQ, m_ValSmall, fi);

				}

				if (m_CurrentAnswer == m_CrtCpt.CurrentValue)
				{
					m_EqtA.text = m_CurrentAnswer.ToString();
				}
			};

			ActionDelegate waitEndDel = new ActionDelegate();
			waitEndDel.DoActionEvent += delegate ()
			{
				return m_VlbC.IsHighlighting;
			};


			serie.AddAction(selectDel);
			serie.AddAction(waitEndDel);
			serie.AddAction(new ActionWait(1));
			serie.AddAction(valiAct);


			if (m_CurrentAnswer == m_CrtCpt.CurrentValue)
			{
				serie.AddAction(new ActionWait(1));
			}

			return serie;
		}

		/// <summary>
		/// Returns the position of the smaller addend's equation text. That is the first text when
		/// m_MoveTheFirst is true, otherwise the second.
		/// </summary>
		private Vector3 GetPosOfMovingNumber(bool _inverse = false)
		{
			Vector3 posNum = Vector3.zero;

			if (!m_MoveTheFirst)
			{
				posNum = m_Eqt2.transform.position;
			}
			else
			{
				posNum = m_Eqt1.transform.position;
			}

			return posNum;
		}

		private ActionBase VerifAddition_LL(int _val)
		{
			if (m_Rep == "ChildFinger" || m_Rep == "Patti")
			{
				return VerifAddition_Finger_LL(_val);
			}
			else if (m_Rep == "NumsRod3")
			{
				return VerifAddition_NumsRod3_LL(_val);
			}

			return VerifAddition_PipeBox_LL(_val);
		}

		/// <summary>
		/// Places Chiffre on the moving number's text with z at −5. It then eases to GO's position
		/// plus offset over 0.75 seconds, writing the position each update.
		/// </summary>
		private ActionBase ChiffreGoToObject(GameObject GO, GameObject Chiffre, Vector2 offset = default(Vector2))
		{
			// Faire bouger le chiffre de la reponse vers le [bon] objet de l'opération
			Vector3 ansPos = GetPosOfMovingNumber();
			ansPos.z = -5;
			Chiffre.transform.position = ansPos;
			var ActInt = new ActionInterpolateVec3(Ease.QuadOut, Chiffre.transform.position, GO.transform.position + (Vector3)offset, 0.75f);
			ActInt.m_UpdateValue += delegate ()
			{
				Chiffre.transform.position = ActInt.GetValue();
			};
			return ActInt;
		}

		/// <summary>
		/// Flies the smaller addend's digit onto the finger valuable, then sets the valuable to the
		/// sum and highlights the added part.
		/// </summary>
		private ActionBase VerifAddition_Finger_LL(int _val)
		{
			ActionSerie serie = new ActionSerie();

			ValuableBase Chiffre = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbBk.GetVlb("Chiffres"));
			Chiffre.SetValue(m_ValSmall, 1000);
			serie.AddAction(ChiffreGoToObject(m_VlbQ.gameObject, Chiffre.transform.gameObject, new Vector2()));

			ActionDelegate valiAct = new ActionDelegate();
			valiAct.StartActionEvent += delegate ()
			{
				m_VlbQ.SetValue(m_ValBig + m_ValSmall, 1000);
				m_RA.Compute();
				bool fi = false;
				// The leading false contributes nothing: the flag is true only when m_ValSmall is
				// whole tens.
				fi = fi || m_ValSmall % 10 == 0;
				TextMesh indic = (!m_MoveTheFirst) ? m_Eqt2 : m_Eqt1;
				m_VlbC.Play(m_VlbQ, m_ValSmall, true, fi, (m_CurrentAnswer == m_CrtCpt.CurrentValue) ? 2.5f : 1.25f, indic.gameObject, m_EqtSign.gameObject);

				GameObject.Destroy(Chiffre.gameObject);
			};

			ActionDelegate reply = new ActionDelegate();
			reply.StartActionEvent += delegate ()
			{
				if (m_CurrentAnswer == m_CrtCpt.CurrentValue)
				{
					m_EqtA.text = m_CurrentAnswer.ToString();
				}
			};

			ActionDelegate waitEndDel = new ActionDelegate();
			waitEndDel.DoActionEvent += delegate ()
			{
				return m_VlbC.IsHighlighting;
			};

			serie.AddAction(valiAct);
			serie.AddAction(waitEndDel);
			serie.AddAction(reply);

			if (m_CurrentAnswer != m_CrtCpt.CurrentValue)
			{
				serie.AddAction(new ActionWait(1));
			}
			return serie;
		}

		/// <summary>
		/// Requires the question valuable to be a ValuableQuiz with a PipeBox beneath it. The digit
		/// flies to one unit above the box, pours its tens into it, and waits while the box is
		/// filling.
		/// </summary>
		private ActionBase VerifAddition_PipeBox_LL(int _val)
		{
			ActionSerie serie = new ActionSerie();

			ValuableQuiz vlb = m_VlbQ as ValuableQuiz;
			PipeBox P = vlb.gameObject.GetComponentRecu<PipeBox>();

			ValuableBase Chiffre = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbBk.GetVlb("Chiffres"));
			Chiffre.SetValue(m_ValSmall, 1000);

			Vector3 ansPos = GetPosOfMovingNumber();
			ansPos.z = -5;
			Chiffre.transform.position = ansPos;
			var deplacement = new ActionInterpolateVec3(Ease.QuadOut, Chiffre.transform.position, P.transform.position + new Vector3(0, 1f), 0.75f);
			deplacement.m_UpdateValue += delegate ()
			{
				Chiffre.transform.position = deplacement.GetValue();
			};

			ActionBase filled = ActFillNoomBox(vlb, Chiffre, P);
			ActionDelegate next = new ActionDelegate();
			next.DoActionEvent += delegate ()
			{
				return P.IsFilling;
			};

			ActionDelegate good = new ActionDelegate();
			good.StartActionEvent += delegate ()
			{
				if (m_CurrentAnswer == m_CrtCpt.CurrentValue)
				{
					m_EqtA.text = m_CurrentAnswer.ToString();
				}
			};
			if (m_CurrentAnswer != m_CrtCpt.CurrentValue)
			{
				serie.AddAction(new ActionWait(0.5f));
			}

			serie.AddAction(deplacement);
			serie.AddAction(filled);
			serie.AddAction(next);
			serie.AddAction(good);
			if (m_CurrentAnswer != m_CrtCpt.CurrentValue)
			{
				serie.AddAction(new ActionWait(1));
			}

			return serie;
		}

		/// <summary>
		/// Transfers the answer's tens into _toFill one at a time with half-second pauses. For 23,
		/// two moves add 20 and leave 3, which is handed over through SetAnswer. A remainder of 0
		/// destroys the answer object instead.
		/// </summary>
		private ActionBase ActFillNoomBox(ValuableQuiz _toFill, ValuableBase _answer, PipeBox _pipe)
		{
			ActionSerie _serieDelete = new ActionSerie();

			// The loop count is fixed from the value when the sequence is built, not when it runs.
			int nbrTens = Mathf.FloorToInt(_answer.IntValue / 10f);
			for (int i = 0; i < nbrTens; i++)
			{
				_serieDelete.AddAction(new ActionWait(0.5f));

				ActionDelegate move = new ActionDelegate();
				move.StartActionEvent += delegate ()
				{
					_toFill.SetValue(_toFill.IntValue + 10, 1000);
					_answer.SetValue(_answer.IntValue - 10, 1000);
				};
				_serieDelete.AddAction(move);

				_serieDelete.AddAction(new ActionWait(0.5f));
			}

			ActionDelegate delDel = new ActionDelegate();
			delDel.StartActionEvent += delegate ()
			{
				if (_answer.IntValue > 0)
				{
					_toFill.SetAnswer(_answer);
				}
				else
				{
					GameObject.Destroy(_answer.gameObject);
				}
			};
			if (nbrTens > 0)
			{
				_serieDelete.AddAction(new ActionWait(1));
			}
			_serieDelete.AddAction(delDel);

			return _serieDelete;
		}

		/// <summary>
		/// Moves a new rod for the smaller addend onto the question rod. The units piece is lifted
		/// by the big operand's units, for example 34 + 12 gives offset (0, 4). Each ten lines up
		/// left of the first piece: two tens land at −2.2 and −1.1.
		/// </summary>
		private ActionBase VerifAddition_NumsRod3_LL(int _val)
		{
			ActionSerie serie = new ActionSerie();


			ActionParallel PARA = new ActionParallel();

			ValuableBase NumsRod = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbBk.GetVlb("NumsRod3"));
			NumsRod.SetValue(m_ValSmall, 1000);

			Vector2 offsetter = new Vector2(0, m_ValBig % 10);

			Transform tfr = m_VlbQ.gameObject.transform.GetChild(0);
			GameObject Nums3_DernierPart = tfr.GetChild(tfr.childCount - 1).gameObject;
			GameObject Nums3_PremierPart = tfr.GetChild(0).gameObject;

			tfr = NumsRod.transform.GetChild(0);
			GameObject Nums3_First = tfr.gameObject;
			// A rod with no pieces under its first child moves that first child itself.
			if (tfr.childCount > 0)
			{
				Nums3_First = tfr.GetChild(tfr.childCount - 1).gameObject;
			}

			if (m_ValSmall % 10 != 0)
			{
				PARA.AddAction(ChiffreGoToObject(Nums3_DernierPart, Nums3_First, offsetter));
			}

			int nbrTens = m_ValSmall / 10;
			for (int i = 0; i < nbrTens; i++)
			{
				Vector2 Decal = new Vector2((i - nbrTens) * 1.1f, 0);
				PARA.AddAction(ChiffreGoToObject(Nums3_PremierPart, tfr.GetChild(i).gameObject, Decal));
			}


			ActionDelegate valiAct = new ActionDelegate();
			valiAct.StartActionEvent += delegate ()
			{
				// Reparents the new rod into the question's rod container. valiAct sits in the
				// same ActionParallel as the moves.
				NumsRod.transform.SetParent(m_VlbQ.gameObject.transform.GetChild(0));


				TextMesh indic = (!m_MoveTheFirst) ? m_Eqt2 : m_Eqt1;
				m_VlbC.Play(NumsRod, m_ValSmall, true, true, (m_CurrentAnswer == m_CrtCpt.CurrentValue) ? 3 : 2.5f, indic.gameObject, m_EqtSign.gameObject); ;
			};

			ActionDelegate reply = new ActionDelegate();
			reply.StartActionEvent += delegate ()
			{
				// Stops the highlight explicitly before writing the answer.
				m_VlbC.Stop();
				if (m_CurrentAnswer == m_CrtCpt.CurrentValue)
				{
					m_EqtA.text = m_CurrentAnswer.ToString();
				}
			};

			ActionDelegate waitEndDel = new ActionDelegate();
			waitEndDel.DoActionEvent += delegate ()
			{
				return m_VlbC.IsHighlighting;
			};

			PARA.AddAction(valiAct);

			serie.AddAction(PARA);
			serie.AddAction(waitEndDel);
			serie.AddAction(reply);

			if (m_CurrentAnswer != m_CrtCpt.CurrentValue)
			{
				serie.AddAction(new ActionWait(1));
			}
			return serie;
		}

		/// <summary>
		/// Deactivates _nbr sub-children, from the front when _first is set and from the back
		/// otherwise. The count is clamped to 0 and the child count, so 7 on 5 children hides all
		/// 5.
		/// </summary>
		private void Hide(ValuableBase _vlb, int _nbr, bool _first)
		{
			List<GameObject> childsGO = _vlb.GetSubChilds();

			List<GameObject> toHide = new List<GameObject>();

			int sclmp = Mathf.Clamp(_nbr, 0, childsGO.Count);

			if (_first)
			{
				for (int i = 0; i < sclmp; i++)
				{
					toHide.Add(childsGO[i]);
				}
			}
			else
			{
				for (int i = childsGO.Count - 1; i >= childsGO.Count - sclmp; i--)
				{
					toHide.Add(childsGO[i]);
				}
			}

			for (int i = 0; i < toHide.Count; i++)
			{
				toHide[i].SetActive(false);
			}
		}

		#region Curriculum properties

		private bool m_QuestionVisual = true;

		private float m_TimeDsp = 1;

		private string m_Sign = "";
		private string m_Rep = "";

		#endregion
	}

	/// <summary>
	/// Per-step settings for this quiz. Rep names the valuable, Eqt is an "a + b" or "a - b"
	/// string, TimeDsp sets how long the question is shown, and DeckLimit −1 means no explicit
	/// limit.
	/// </summary>
	public class OperationBlitzQuizConfig : ActivityQuizConfig
	{
		public string Rep { get; set; }

		public string Eqt { get; set; }

		public float TimeDsp { get; set; }

		public bool LessThanTen { get; set; }
		public bool QuestionVisual { get; set; }
		public int DeckLimit { get; set; }

		public OperationBlitzQuizConfig()
		{
			Rep = "NumBoxSgl0";
			Eqt = "9 - 4";
			TimeDsp = 1;
			LessThanTen = false;
			QuestionVisual = true;
			DeckLimit = -1;
		}
	}
}
