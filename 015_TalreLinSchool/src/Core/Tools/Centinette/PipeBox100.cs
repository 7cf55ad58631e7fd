/*
 * A pipe box that feeds a NumBox100. Plain mode defers to the base pipe box, and smart mode splits
 * an incoming value into tens and units. In smart mode, SetVlb checks the input and parents it,
 * then SmartAdd fills the box up to 100: existing units slide to a new ten-box, whole tens are
 * animated in, leftover units go through the base behaviour, and any excess is handed to
 * m_NextBox. m_IsFilingBox marks a fill in progress, and it blocks input both here and on any box
 * whose m_NextBox is this one.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities.Controller;
using Zenject;
using TalreLin.School.Core.Tools.NumBox;
using Math = VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.Centinette
{
    using Nums = TalreLin.School.Core.Tools.Nums.Scripts.Nums;
	public class PipeBox100 : PipeBox, IController
	{
		public event System.Action<IControllable, IController> onReleaseControllable;
		[Inject] private ValueableBk m_VlbBk;

		public bool m_SmartMode = false;

		public void SetsmartMode(bool _value) { m_SmartMode = _value; }

		public Nums m_N;
		public NumBox100 m_Box;
		public PipeBox100 m_NextBox;

		public override void SetVlb(ValuableBase _vlb)
		{
			//On verifie que la boite est libre
			if (m_Box.IsLocked == true)
			{
				Rejected();
				return;
			}

			// On fait le comportement classique
			if (m_SmartMode == false)
			{
				base.SetVlb(_vlb);
				return;
			}

			//Si l'element est eate alors rien ne se passe 
			NumsEateable Eate = _vlb.GetComponent<NumsEateable>();
			// An input that has already been eaten is dropped silently, with no rejection and no
			// change of state.
			if (Eate != null && Eate.HasBeenEated)
			{
				return;
			}

			// on verifie que les deux pipeBox ne font pas des actions
			bool bBloqueEntree = m_IsFilingBox;
			// Input goes to Rejected if this box or its next box is still filling.
			if (m_NextBox) bBloqueEntree |= m_NextBox.m_IsFilingBox;

			if (bBloqueEntree == false)
			{
                NotifyPipeables(_vlb);


				int Value = (int)_vlb.IntValue;
				m_CurrentInput = _vlb;
				m_IsFilingBox = true;

				if (m_EvtFill != null) m_EvtFill.Invoke(m_IsFilingBox);
				if (m_EvtFillIvt != null) m_EvtFillIvt.Invoke(!m_IsFilingBox);

				if (m_OnFill != null) m_OnFill.Invoke(m_IsFilingBox);

				m_CurrentInput.transform.parent = transform;

				// The RendererAnchor places the input above the box once (top, centred, 0.5
				// forward) and is destroyed right after Compute.
				RendererAnchor RA = instantiator.InstantiateComponent<RendererAnchor>(m_CurrentInput.gameObject);
				RA.m_AnchorH = RendererAnchor.AnchorTypeH.UP;
				RA.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
				RA.m_Auto = true;
				RA.m_AtRunTime = true;
				RA.m_Decal = new Vector3(0, 0, 0.5f);
				RA.Compute();
				GameObject.Destroy(RA);

				SmartAdd(Value);
				return;
			}

			Rejected();
		}

		protected override void SetPos()
		{
		}

		public override void AttachToNumBox(NumBoxBase _nBx)
		{
			return;
		}

		/// <summary>
		/// Builds the unit-by-unit fill: attach as controller, wait 0.25 s, then for each of _nbr
		/// units lower the input's shown value and insert one slot animation. It ends by releasing
		/// the box, clearing the filling state and sending the input on through Reject.
		/// </summary>
		protected override ActionBase ComputeAct_LL(int _nbr)
		{
			
			ActionSerie AS = new ActionSerie();
			AS.AddAction(() =>
			{
				m_Box.AttachController(this);
			});

			int Value = (int)m_CurrentInput.Value;
			m_LastValue = Value;

			// On se prevoie du temps
			AS.AddAction(new ActionWait(0.25f));
			// On recupere la valeur de la boite 1
			int iNb = m_NBx.GetCurrentBox().m_Value;
			// Nb is used only in the bDoEnd test. On a NumBox100 it is the rounded total value
			// rather than the current ten-box's value.
			int Nb = iNb;
			if (m_NBx is NumBox100)
			{
				Nb = Mathf.RoundToInt(m_NBx.Value);
			}

			m_SpeedToAddOne = 0.3f;

			for (int i = 0; i < _nbr; i++)
			{
				if (i == 10)
				{
					// From the eleventh unit on, a step lasts at most 1/_nbr s, so 20 units give
					// min(0.3, 0.05) = 0.05 s. The value is copied when each action is built, so
					// the first ten keep 0.3 s.
					m_SpeedToAddOne = Mathf.Min(0.3f, 1f / _nbr);
				}
				int j = i;
				AS.AddAction(() =>
				{
					int val = Value - (j + 1);
					SetPos();
					// A current ten-box value that is a multiple of ten shows the decomposition
					// animation; any other value just displays the decreased number.
					if (iNb % 10 == 0)
					{
						m_CurrentInput.SetDecompositionAnimationValue(_nbr, val);
					}
					else
					{
						m_CurrentInput.SetValue(val, 1000);
					}

					if (val <= 0)
					{
						if (m_CurrentInput != null)
						{
							GameObject.Destroy(m_CurrentInput.gameObject);
						}
					}
				});

				// bDoEnd is false when i + iNb ends in 9, unless i + Nb is 99. For example, iNb =
				// Nb = 3 and i = 6 gives 9, so that unit grows no prefab.
				bool bDoEnd = (i + iNb) % 10 != 9 || (i + Nb == 99);
				AS.AddAction(new ActionInsertActionArg<int, float, bool>(ActAddNum_LL2, iNb + j, m_SpeedToAddOne, bDoEnd));

				// A 0.6 s pause follows the fifth and the tenth filled slot, but never the final
				// unit.
				if (iNb + j + 1 == 5 && i < _nbr - 1)
				{
					AS.AddAction(new ActionWait(0.6f));
				}

				if (iNb + j + 1 == 10 && i < _nbr - 1)
				{
					AS.AddAction(new ActionWait(0.6f));
				}

			}


			ActionDelegate AD = new ActionDelegate();
			AD.StartActionEvent += () =>
			{
				ReleaseControllable(m_Box);


				SetPos();
				m_IsFilingBox = false;
				if (m_EvtFill != null) m_EvtFill.Invoke(m_IsFilingBox);
				if (m_EvtFillIvt != null) m_EvtFillIvt.Invoke(!m_IsFilingBox);

				if (m_OnFill != null) m_OnFill.Invoke(m_IsFilingBox);
				if (m_CurrentInput != null)
				{
					GameObject.Destroy(m_CurrentInput.gameObject.GetComponent<RendererAnchor>());
					Reject(m_CurrentInput.gameObject);
					m_CurrentInput.transform.parent = null;
				}
			};
			AS.AddAction(AD);


			return AS;

		}

		/// <summary>
		/// The box is incremented and slot _idx hidden as soon as this series is built. Only when
		/// _DoEnd is true does a one-unit prefab grow from zero at the slot over time seconds;
		/// after that the slot is shown again and the prefab is destroyed.
		/// </summary>
		protected ActionBase ActAddNum_LL2(int _idx, float time, bool _DoEnd)
		{

			ActionSerie AS = new ActionSerie();

			GameObject GoNum = null;
			int V = _idx;

			if (_DoEnd == true)
			{
				GoNum = instantiator.InstantiatePrefab(m_NumOne);
				GoNum.transform.parent = this.transform;
				GoNum.transform.localPosition = Vector3.zero;
				GoNum.transform.localScale = Vector3.one;
				GoNum.GetComponent<Renderer>().GetMat().mainTexture = m_TagIcoBk.GetElement(m_UnitName);
			}

			m_NBx.Add(1);
			m_NBx.GetCurrentBox().GetSlot(V).SetActive(false);
			Vector3 NextVPos = m_NBx.GetCurrentBox().GetSlot(V).transform.position;



			AS.AddAction(() =>
			{
				SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.15f);
			});

			ActionInterpolate ActInt = null;

			if (GoNum != null)
			{
				GoNum.transform.position = NextVPos;
				GoNum.transform.localScale = Vector3.zero;

				ActInt = new ActionInterpolate(Math.Ease.SineIn, 0, 1, time);
				ActInt.m_UpdateValue += () =>
				{
					GoNum.transform.localScale = Vector3.one * ActInt.GetValue();
				};

				AS.AddAction(ActInt);

				AS.AddAction(() =>
				{
					m_NBx.GetCurrentBox().GetSlot(V).SetActive(true);
				});
			}

			AS.AddAction(() =>
			{
				if (GoNum != null)
				{
					Object.Destroy(GoNum);
				}

				if (m_IsHide)
				{
					m_ActMgr.Clear();
				}
			});


			return AS;
		}

		/// <summary>
		/// Worked case: the box is at 37 and the input is 85. This gives valToFull = min(63, 85) =
		/// 63, Rest = 22, UnitToAdd = 3, DizaineToAdd = 60 and NbDziane = 6. The input then shows
		/// 25, BF is the box for 31, LBx adds the boxes for 41 to 81, and NextBx is the box for 97.
		/// </summary>
		void SmartAdd(int _toAdd)
		{
			// Etape 1 : je remplis ma box jusqu'a 100
			int valToFull = 100 - m_Box.GetInternalValue() ;
			// A full box passes the whole input to m_NextBox, or pops it out, and ends the filling
			// state.
			if (valToFull == 0)
			{
				RejectSmart(m_CurrentInput.gameObject, true);
				m_IsFilingBox = false;
				if (m_EvtFill != null) m_EvtFill.Invoke(m_IsFilingBox);
				if (m_EvtFillIvt != null) m_EvtFillIvt.Invoke(!m_IsFilingBox);

				if (m_OnFill != null) m_OnFill.Invoke(m_IsFilingBox);
				return;
			}


			valToFull = Mathf.Min(valToFull, _toAdd);

			// Etape 2 : j'enleve de mon entrée tout ce qui a ete ajoute dans la Box
			int Rest = _toAdd - valToFull;

			// Etape 3 : on organise les actions 
			// a. Nombre d'unitée a ajoute
			int UnitToAdd = valToFull % 10;
			// b. Nombre de dizaine a ajoute
			int DizaineToAdd = valToFull - UnitToAdd;
			int NbDziane = DizaineToAdd / 10;



			// On Recupere la box a laquel on veut aller
			int CurVal = m_Box.GetInternalValue();
			int VUnit = CurVal % 10;

			// Premiere Action on deplace tout ce qui la place

			if (Rest > 0)
			{
				m_CurrentInput.SetValue(Rest + UnitToAdd, 1000);
			}
			else
			{
				m_CurrentInput.SetValue(UnitToAdd, 1000);
			}
			Box BF = m_Box.GetBxFromValue(CurVal - VUnit + 1);
			BF.GetFilledSpot();

			List<Box> LBx = new List<Box>();
			LBx.Add(BF);

			for (int i = 1; i < NbDziane; i++)
			{
				LBx.Add(m_Box.GetBxFromValue(CurVal - VUnit + i * 10 + 1));
			}

			Box NextBx = m_Box.GetBxFromValue(CurVal + DizaineToAdd);

			ActionSerie AS = new ActionSerie();
			AS.AddAction(() =>
			{
				m_Box.AttachController(this);
			});
			// With fewer than ten to add, no units move and no tens are animated; only the closing
			// step runs.
			if (NbDziane > 0)
			{
				AS.AddAction(MoveUnits(BF, NextBx));
				AS.AddAction(ActAddTen(LBx));
			}

			ActionDelegate AD = new ActionDelegate();
			// Sets the box to CurVal + DizaineToAdd. Leftover units go to base.SetVlb, which
			// returns before the Rest check. With no units, the box is released, and the input is
			// forwarded if Rest > 0 or destroyed otherwise.
			AD.StartActionEvent += () =>
			{
				if (m_CurrentInput != null)
				{
					m_CurrentInput.transform.parent = null;
					m_Box.SetValue(CurVal + DizaineToAdd);
					m_IsFilingBox = false;
					if (UnitToAdd > 0)
					{
						base.SetVlb(m_CurrentInput);
						return;
					}
					else
					{
						ReleaseControllable(m_Box);
						m_IsFilingBox = false;
						if (m_EvtFill != null) m_EvtFill.Invoke(m_IsFilingBox);
						if (m_EvtFillIvt != null) m_EvtFillIvt.Invoke(!m_IsFilingBox);

						if (m_OnFill != null) m_OnFill.Invoke(m_IsFilingBox);
					}

					if (m_CurrentInput != null)
					{
						if (Rest > 0)
						{
							RejectSmart(m_CurrentInput.gameObject, true);
						}
						else
						{
							GameObject.Destroy(m_CurrentInput.gameObject);
						}
					}
				}
			};
			AS.AddAction(AD);

			m_ActMgr.Add(AS);
		}

		/// <summary>
		/// Hides the filled spots of _bx1, gives _bx2 the same count and hides those too. On play,
		/// the spots of _bx2 reappear at the positions of _bx1 and slide home in parallel over 1.25
		/// s. _bx2 must yield at least as many spots as _bx1.
		/// </summary>
		ActionBase MoveUnits(Box _bx1, Box _bx2)
		{
			ActionSerie AS = new ActionSerie();


			List<GameObject> LGO1 = _bx1.GetFilledSpot();
			LGO1.ForEach((GameObject GO) =>
			{
				GO.SetActive(false);
			});
			_bx2.SetValue(LGO1.Count);
			List<GameObject> LGO2 = _bx2.GetFilledSpot();
			LGO2.ForEach((GameObject GO) =>
			{
				GO.SetActive(false);
			});

			ActionParallel AP = new ActionParallel();

			ActionDelegate AD = new ActionDelegate();
			AD.StartActionEvent += () =>
			{
				if (LGO2.Count > 0)
				{
					SoundMgr.PlaySoundOnCam("Sounds/SlideEffect");
				}
				LGO2.ForEach((GameObject GO) =>
				{
					GO.SetActive(true);
				});

				for (int j = 0; j < LGO1.Count; j++)
				{
					GameObject GO = LGO1[j];
					LGO2[j].transform.position = GO.transform.position;
				}
			};

			AP.AddAction(AD);
			for (int j = 0; j < LGO1.Count; j++)
			{
				GameObject GO1 = LGO1[j];

				GameObject GO2 = LGO2[j];

				Vector3 pos1 = GO1.transform.position;
				// pos2 is read here, before the start step moves the spot, so it is the spot's own
				// place.
				Vector3 pos2 = GO2.transform.position;

				ActionInterpolateVec3 ActIntV = new ActionInterpolateVec3(Math.Ease.SineOut, pos1, pos2, 1.25f);
				ActIntV.m_UpdateValue += () =>
				{
					GO2.transform.position = ActIntV.GetValue();
				};

				AP.AddAction(ActIntV);
			}

			AS.AddAction(AP);

			return AS;

		}

		ActionBase ActAddTen(List<Box> _lbx)
		{
			ActionParallel AP = new ActionParallel();

			for (int i = 0; i < _lbx.Count; i++)
			{
				ActionSerie AS = new ActionSerie();
				Box BfCurr = _lbx[i];
				AS.AddAction(new ActionInsertActionArg<Box>(ActAddTen, BfCurr));
				AS.AddAction(new ActionWait(0.25f));
				AP.AddAction(AS);
			}

			return AP;
		}

		/// <summary>
		/// Spawns a Nums showing 10 beside the box, grows it over 0.75 s and waits 0.5 s. It then
		/// counts the box from 1 to 10 in 0.05 s steps, and finally destroys the ten and sets the
		/// box to 10.
		/// </summary>
		ActionBase ActAddTen(Box _bx)
		{
			ActionSerie AS = new ActionSerie();
			Nums N = instantiator.InstantiatePrefabForComponent<Nums>(m_N);
			N.SetValue(10);
			GameObject GO = N.gameObject;
			ActionDelegate AD = new ActionDelegate();
			AD.StartActionEvent += () =>
			{
				SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.5f);
			};
			GO.transform.position = _bx.transform.position + new Vector3(0.5f, 0f, 0.05f);
			GO.transform.localScale = Vector3.zero;
			GO.transform.parent = this.transform;

			ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Math.Ease.SineIn, Vector3.zero, Vector3.one, 0.75f);
			ActInt.m_UpdateValue += () =>
			{
				GO.transform.localScale = ActInt.GetValue();
			};


			ActionSerie AS2 = new ActionSerie();
			for (int j = 0; j < 10; j++)
			{
				// val copies j + 1 so that each closure keeps its own count.
				int val = j + 1;
				ActionDelegate ADB = new ActionDelegate();
				ADB.StartActionEvent += () =>
				{
					_bx.SetValue(val);
					SoundMgr.PlaySoundOnCam("Sounds/blok2");
				};
				AS2.AddAction(ADB);
				AS2.AddAction(new ActionWait(0.05f));
			}

			ActionDelegate AD3 = new ActionDelegate();
			AD3.StartActionEvent += () =>
			{
				GO.SetActive(false);
				_bx.SetValue(10);
				GameObject.Destroy(GO);
			};


			AS.AddAction(AD);
			AS.AddAction(ActInt);
			AS.AddAction(new ActionWait(0.5f));
			AS.AddAction(AS2);
			AS.AddAction(AD3);

			return AS;
		}

		/// <summary>
		/// With CanGoOnNextBox set and a next box present, the current input (not _go) is
		/// forwarded. Otherwise _go is anchored 4 up and 2 left, unparented, and a sound plays.
		/// </summary>
		void RejectSmart(GameObject _go, bool CanGoOnNextBox)
		{
			if (CanGoOnNextBox == true && m_NextBox != null)
			{
				m_NextBox.SetVlb(m_CurrentInput);
			}
			else
			{
				RendererAnchor RA = _go.GetComponent<RendererAnchor>();
				if (RA == null)
				{
					RA = instantiator.InstantiateComponent<RendererAnchor>(_go);
				}
				RA.m_AnchorH = RendererAnchor.AnchorTypeH.UP;
				RA.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
				RA.m_Decal.y = 4;
				RA.m_Decal.x = -2;
				RA.Compute();

				_go.transform.parent = null;
				SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.2f);
				GameObject.Destroy(RA);
			}
		}

		/// <summary>
		/// Does nothing when no touch is active; otherwise the touched root is popped out without
		/// forwarding.
		/// </summary>
		public override void Rejected()
		{
			if (m_CurrentTch == null)
			{
				return;
			}

			RejectSmart(m_CurrentTch.GetRoot().gameObject, false);
		}


		/// <summary>
		/// Unlike RejectSmart, this always tries m_NextBox first, and it pops an object out 2 up
		/// with no sideways offset.
		/// </summary>
		protected override void Reject(GameObject _go)
		{
			if (m_NextBox != null)
			{
				m_NextBox.SetVlb(m_CurrentInput);
			}
			else
			{
				RendererAnchor RA = _go.GetComponent<RendererAnchor>();
				if (RA == null)
				{
					RA = instantiator.InstantiateComponent<RendererAnchor>(_go);
				}
				RA.m_AnchorH = RendererAnchor.AnchorTypeH.UP;
				RA.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
				RA.m_Decal.y = 2;
				RA.m_Decal.x = 0;
				RA.Compute();

				_go.transform.parent = null;
				SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.2f);
				GameObject.Destroy(RA);
			}
		}

		public void ReleaseControllable(IControllable controllable)
		{
			onReleaseControllable?.Invoke(controllable, this);
		}
	}
}
