/*
 * Tracks draggable number pieces across three screen areas, left, center and right, around a
 * machine image, and each frame derives a multiplicand and a product from the values in those
 * areas. Left pieces count as units of the multiplicand, while center and right pieces count
 * toward the product and are divided by the multiplier. Start must run before Update or any area
 * query, because it builds the area rectangles and the center, right, drag and avoidance helpers.
 * MultBoxMachineCenter splits the center into one compartment per multiplier step.
 * MultBoxMachineRight lays right-side pieces out in rows as long as the multiplier.
 * ReinitializeMultiplication converts pieces between sides when the multiplier changes.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.AccountServices;
using System.Linq;
using DG.Tweening;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.Poubelle;
using Zenject;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
	public class MultBoxMachine : MonoBehaviour
	{
		[Inject]
		private IInstantiator instantiator;

		/// <summary>
		/// The integer values matter, since CleanLMultBoxMovement multiplies the area by 100 to
		/// sort pieces: OnRight (0) sorts before OnCenter (1) and OnLeft (2). FindArea never
		/// returns Unknown.
		/// </summary>
		public enum Area { OnRight, OnCenter, OnLeft, Outside, Unknown };

		[SerializeField] private MultBoxImage m_Image = null;
		[SerializeField] private Trash m_RightTrash = null;
		[SerializeField] private Trash m_LeftTrash = null;
		/// <summary>
		/// The helper classes read this field directly, and ComputeValueInEachArea divides by it,
		/// so it must stay nonzero. SetMultiplier clamps it to 1..10, but a direct assignment skips
		/// both the clamp and the image update.
		/// </summary>
		public int m_Multiplier = 5;

		/// <summary>
		/// Selects which quantity the learner works out. When true the multiplicand is given and
		/// the result must be built; when false it is the other way round.
		/// </summary>
		private bool m_StartedWithMultiplication = false;
		private bool m_ResultIsFound = false;
		private bool m_MultiplicandIsFound = false;

		private int m_ValueOnLeftSide;
		private int m_ValueOnCenter;
		private int m_ValueOnRightSide;

		private int m_Multiplicand;
		private int m_Result;

		[SerializeField] private MultBoxShowEquation m_Equation = null;
		[SerializeField] private MultBoxResultDisplayer m_ResultDisplayer = null;

		public ParticleSystem m_ApparitionFx = null;
		public ParticleSystem m_TrailFx = null;
		public ParticleSystem m_DestructionFx = null;

		public MultBoxRotationAnim m_Roue1 = null;
		public MultBoxRotationAnim m_Roue2 = null;
		public MultBoxButton m_ButtonUp = null;
		public MultBoxButton m_ButtonDown = null;


		private Rect m_RectCenter;
		private Rect m_RectLeft;
		private Rect m_RectRight;

		public MultBoxMachineRight m_MachineRight = null;
		public MultBoxMachineCenter m_MachineCenter = null;

		[SerializeField] private List<MultBoxMovement> m_LMultBoxMovement = null;
		private MultBoxAvoidance m_MultBoxAvoidance;
		private MultBoxDrag m_MultBoxDrag;

		/// <summary>
		/// These two fields debounce arrangement: Update waits 0.1 s after the most recent
		/// AddMultBoxMovement, so a burst of new pieces triggers one ArrangeRightSide.
		/// </summary>
		private bool m_NewCreation = false;
		private float m_LastCreationTime = -1f;

		void Start()
		{
			m_RightTrash.m_EvtDestroyGo.AddListener(OnTrashMultiBoxMovement);
			m_LeftTrash.m_EvtDestroyGo.AddListener(OnTrashMultiBoxMovement);
			// The rectangles must exist before MultBoxMachineCenter is built, because Rect is a
			// struct and the helper keeps its own copy; later ComputeRect calls do not change that
			// copy.
			ComputeRect();
			m_MachineRight = new MultBoxMachineRight(this);
			m_MachineCenter = new MultBoxMachineCenter(this, m_RectCenter);
			m_MultBoxAvoidance = new MultBoxAvoidance(this);
			m_MultBoxDrag = new MultBoxDrag(this);
		}

		void Update()
		{
			// Worked example: a piece added at t = 2.00 is arranged on the first frame where
			// Time.time exceeds 2.10.
			if (m_NewCreation && Time.time > m_LastCreationTime + 0.1f)
			{
				ArrangeRightSide();
				m_NewCreation = false;
			}
			// Values are recomputed every frame before the equation is drawn, so the display
			// always matches the current area contents.
			ComputeValueInEachArea();
			m_Equation.ComputeText(m_Multiplicand, m_Multiplier, m_Result, m_ValueOnCenter, m_MultiplicandIsFound, m_ResultIsFound);

			string timesText = TalreLin.AccountServices.Localization.LegacyLocalizationManager.Get("Math.Times");
			// With a multiplier of 5 and a multiplicand of 3, this yields "5", the localized times
			// word and "3", joined by single spaces.
			string textToDisplay = string.Join(" ", m_Multiplier.ToString(), timesText, m_Multiplicand.ToString());
			
			m_ResultDisplayer.SetEquation(textToDisplay);
			m_ResultDisplayer.SetResult(m_Result.ToString());

			m_MultBoxDrag.Update();
			m_MultBoxAvoidance.Update();

		}

		public List<MultBoxMovement> GetLMultBoxMovement()
		{
			return m_LMultBoxMovement;
		}

		public void SetEquationStyle(string EquationStyle, bool _ShowEquationBy)
		{
			m_Equation.SetStyle(EquationStyle);
			// The second flag only toggles the result displayer's visibility; the style string
			// goes to the equation view.
			m_ResultDisplayer.gameObject.SetActive(_ShowEquationBy);
		}

		public bool PipeIsOnLeft()
		{
			// The left trash being active in the hierarchy is used as the sign that the pipe sits
			// on the left.
			return m_LeftTrash.gameObject.activeInHierarchy;
		}

		#region Gestion des Pieces

		public void AddMultBoxMovement(MultBoxMovement MBMovement)
		{
			m_LMultBoxMovement.Add(MBMovement);
			m_NewCreation = true;
			m_LastCreationTime = Time.time;
		}

		public void RemoveMultBoxMovement(MultBoxMovement MBMovement)
		{
			m_LMultBoxMovement.Remove(MBMovement);
		}

		/// <summary>
		/// First drops destroyed (null) entries, walking backwards so RemoveAt does not shift
		/// indices still to be visited. Then it sorts by a key of area × 100 + index, plus 1000 for
		/// pieces not in an arrangement. For example, an arranged center piece at index 3 gets 103;
		/// if unarranged it gets 1103. Arranged pieces therefore come first, grouped by area, in
		/// their previous order. Areas stay separated only while the list holds fewer than 100
		/// entries.
		/// </summary>
		public void CleanLMultBoxMovement()
		{
			for (int i = m_LMultBoxMovement.Count - 1; i >= 0; i--)
			{
				if (m_LMultBoxMovement[i] == null)
				{
					m_LMultBoxMovement.RemoveAt(i);
				}
			}
			for (int i = 0; i < m_LMultBoxMovement.Count; i++)
			{
				m_LMultBoxMovement[i].m_ArrangementOrder = ((int)m_LMultBoxMovement[i].m_CurrentArea) * 100 + i;
				if (!m_LMultBoxMovement[i].m_IsInArrangement)
				{
					m_LMultBoxMovement[i].m_ArrangementOrder += 1000;
				}
			}
			// The field is replaced by a new list, so a list returned earlier by
			// GetLMultBoxMovement no longer reflects later changes.
			m_LMultBoxMovement = (from o in m_LMultBoxMovement.OrderBy(o => o.m_ArrangementOrder) select o).ToList();
		}

		bool TestIfToBeArrangedOnRight(MultBoxMovement MBM)
		{
			// Only single-value pieces on the right that are not in a trash are laid out. The
			// piece must carry a ValuableBase component.
			if (MBM != null && MBM.m_CurrentArea == Area.OnRight && !MBM.IsInTrash() && MBM.gameObject.GetComponent<ValuableBase>().Value == 1) { return true; }
			return false;
		}

		/// <summary>
		/// Makes two passes over the cleaned list. The first counts eligible pieces to size the
		/// layout. The second gives each eligible piece the next consecutive slot j and marks it as
		/// arranged.
		/// </summary>
		public void ArrangeRightSide()
		{
			int j = 0;
			CleanLMultBoxMovement();
			for (int i = 0; i < m_LMultBoxMovement.Count; i++)
			{
				if (TestIfToBeArrangedOnRight(m_LMultBoxMovement[i])) { j++; }
			}
			m_MachineRight.UpdateSizeDice(j);
			j = 0;
			for (int i = 0; i < m_LMultBoxMovement.Count; i++)
			{
				if (TestIfToBeArrangedOnRight(m_LMultBoxMovement[i]))
				{
					// The slot count passed is the full list length, not the number of eligible
					// pieces.
					m_LMultBoxMovement[i].SetTargetPosition(m_MachineRight.PosOnRightSide(m_MachineRight.m_PosStartRight, j, m_LMultBoxMovement.Count), true);
					m_LMultBoxMovement[i].m_IsInArrangement = true;
					j++;
				}
			}

		}

		/// <summary>
		/// Scans the list from the end for other right-side pieces of the same value that are not
		/// in a trash. It returns as soon as it has multiplier − 1 of them, which together with MBM
		/// makes one full group; for multiplier 4 that means 3 partners. It returns null if too few
		/// exist.
		/// </summary>
		public List<MultBoxMovement> FindBrotherhoodOnRight(MultBoxMovement MBM)
		{
			List<MultBoxMovement> LMBM = new List<MultBoxMovement>();
			for (int i = m_LMultBoxMovement.Count - 1; i >= 0; i--)
			{
				if (m_LMultBoxMovement[i] != MBM && m_LMultBoxMovement[i].GetValue() == MBM.GetValue() && m_LMultBoxMovement[i].m_CurrentArea == Area.OnRight && !m_LMultBoxMovement[i].IsInTrash())
				{
					LMBM.Add(m_LMultBoxMovement[i]);
					if (LMBM.Count == (m_Multiplier - 1)) { return LMBM; }
				}
			}
			return null;
		}

		/// <summary>
		/// DistMin acts as a strict upper bound that shrinks with each closer hit. The result is
		/// the nearest piece in the same area that is not in a stack, or null if none is closer
		/// than the starting bound.
		/// </summary>
		public MultBoxMovement FindClosest(MultBoxMovement _MBM, float DistMin)
		{
			Vector2 RefPos = _MBM.transform.position;
			MultBoxMovement MBM_ToReturn = null;
			for (int i = 0; i < m_LMultBoxMovement.Count; i++)
			{
				if (!m_LMultBoxMovement[i].m_Stack.IsInStack() && m_LMultBoxMovement[i] != _MBM && m_LMultBoxMovement[i].m_CurrentArea == _MBM.m_CurrentArea)
				{
					Vector2 RefPosArray = m_LMultBoxMovement[i].transform.position;
					float newDist = Vector2.Distance(RefPos, RefPosArray);
					if (newDist < DistMin)
					{
						MBM_ToReturn = m_LMultBoxMovement[i];
						DistMin = Vector2.Distance(RefPos, RefPosArray);
					}
				}
			}
			return MBM_ToReturn;
		}

		#endregion


		#region Gestion Trash

		public void OnTrashMultiBoxMovement(GameObject _GO)
		{
			// Called through the trash event; any object without a MultBoxMovement is ignored.
			MultBoxMovement MBM = _GO.GetComponentRecu<MultBoxMovement>();
			if (MBM != null)
			{
				MBM.SetInTrash();
			}
		}

		/// <summary>
		/// Registers the object with every active trash, so it goes to both when both are active.
		/// </summary>
		public void DeclareGameObjectFortrash(GameObject _GO)
		{
			if (m_RightTrash.gameObject.activeInHierarchy)
			{
				m_RightTrash.RegisterGO(_GO);
			}
			if (m_LeftTrash.gameObject.activeInHierarchy)
			{
				m_LeftTrash.RegisterGO(_GO);
			}
		}

		public bool IsCloseToTrash(Vector2 Pos)
		{
			// The 1000 fallback means that with no active trash the test returns false. A position
			// counts as close when it is within 1.5 units of the nearer active trash.
			float DistMin = 1000f;
			if (m_RightTrash.gameObject.activeInHierarchy)
			{
				DistMin = m_RightTrash.DistanceToTrash(Pos);
			}
			if (m_LeftTrash.gameObject.activeInHierarchy)
			{
				DistMin = Mathf.Min(m_LeftTrash.DistanceToTrash(Pos), DistMin);
			}
			return DistMin < 1.5f;
		}

		#endregion

		#region Gestion Multiplier

		public void SetStartedWithMultiplication(bool _b)
		{
			m_StartedWithMultiplication = _b;
			if (_b)
			{
				// On narrower screens (a 4:3 aspect is about 1.33) the result displayer moves 0.5
				// units left. The shift is cumulative, so each call with true moves it again.
				if (UnityEngine.Camera.main.aspect < 1.5f)
				{
					Vector3 PosResultDisplayer = m_ResultDisplayer.transform.localPosition;
					PosResultDisplayer.x -= 0.5f;
					m_ResultDisplayer.transform.localPosition = PosResultDisplayer;
				}
			}
			else
			{
				m_ResultDisplayer.gameObject.SetActive(false);
			}
			
		}

		public void LockMultiplier(bool _b)
		{
			// Locking hides both wheels and both buttons, so the multiplier cannot be changed from
			// the machine.
			m_Roue1.gameObject.SetActive(!_b);
			m_Roue2.gameObject.SetActive(!_b);
			m_ButtonUp.gameObject.SetActive(!_b);
			m_ButtonDown.gameObject.SetActive(!_b);
		}

		/// <summary>
		/// Converts the current pieces into their equivalent on the opposite side, using the
		/// current multiplier. Destroyed entries are nulled inside the loops and removed by the
		/// final CleanLMultBoxMovement.
		/// </summary>
		public List<MultBoxMovement> ReinitializeMultiplication()
		{
			List<MultBoxMovement> LMBMtoReturn = new List<MultBoxMovement>();
			CleanLMultBoxMovement();
			if (m_StartedWithMultiplication)
			{
				MultBoxMovement MBMFirst = null;
				int valueTot = 0;
				for (int i = 0; i < m_LMultBoxMovement.Count; i++)
				{
					// Multiplication start: all center and right pieces are destroyed and their
					// total is turned into value / multiplier unit pieces on the left. For
					// example, with multiplier 5 and a total of 17, 3 clones are made and the
					// remainder of 2 is dropped. When nothing is found the count is 0, so the null
					// MBMFirst is never used.
					if (m_LMultBoxMovement[i].m_CurrentArea == Area.OnCenter || m_LMultBoxMovement[i].m_CurrentArea == Area.OnRight)
					{
						MBMFirst = m_LMultBoxMovement[i];
						valueTot += m_LMultBoxMovement[i].GetValue();
						m_LMultBoxMovement[i].StartDestruction();
						m_LMultBoxMovement[i] = null;
					}
				}
				int NbToCreate = valueTot / m_Multiplier;
				for (int j = 0; j < NbToCreate; j++)
				{
					// Each clone targets a random point about 3 units left of the center
					// rectangle, spread ±1 horizontally and ±3 vertically.
					Vector3 PosNew = new Vector3(m_RectCenter.min.x - 3f + Random.Range(-1f, 1f), 0f + Random.Range(-3f, 3f));
					MultBoxMovement MBMNew = MBMFirst.CreateClone(1, Area.OnLeft, MBMFirst.transform.position, MBMFirst.m_EmitingPipe);
					MBMNew.SetTargetPosition(PosNew, true);
					LMBMtoReturn.Add(MBMNew);
				}

			}
			else
			{
				MultBoxMovement MBMFirst = null;
				int valueTot = 0;

				for (int i = 0; i < m_LMultBoxMovement.Count; i++)
				{
					// Otherwise, left pieces are scaled by the multiplier and added to the center
					// values. Multiplier copies, each of value total / multiplier, are then made
					// on the right. For example, with multiplier 4, left pieces 2 and 1, and
					// center 4: 12 + 4 = 16, giving four clones of value 4.
					if (m_LMultBoxMovement[i].m_CurrentArea == Area.OnCenter || m_LMultBoxMovement[i].m_CurrentArea == Area.OnLeft)
					{
						MBMFirst = m_LMultBoxMovement[i];
						if (m_LMultBoxMovement[i].m_CurrentArea == Area.OnCenter)
						{
							valueTot += m_LMultBoxMovement[i].GetValue();
						}
						else
						{
							valueTot += m_LMultBoxMovement[i].GetValue() * m_Multiplier;
						}
						m_LMultBoxMovement[i].StartDestruction();
						m_LMultBoxMovement[i] = null;
					}
				}
				int NbToCreate = valueTot / m_Multiplier;
				if (NbToCreate != 0)
				{
					for (int j = 0; j < m_Multiplier; j++)
					{
						MultBoxMovement MBMNew = MBMFirst.CreateClone(NbToCreate, Area.OnRight, MBMFirst.transform.position, MBMFirst.m_EmitingPipe);
						LMBMtoReturn.Add(MBMNew);
					}
				}
				ArrangeRightSide();
			}
			CleanLMultBoxMovement();
			return LMBMtoReturn;
		}

		public List<MultBoxMovement> AddOneToMultiplier(bool _Up)
		{
			List<MultBoxMovement> LMBMtoReturn = new List<MultBoxMovement>();
			// Conversion runs before the multiplier changes, so pieces are regrouped under the old
			// factor.
			LMBMtoReturn = ReinitializeMultiplication();
			int newMultValue;
			if (_Up)
			{
				// Stepping is clamped to 2..10, which is narrower than SetMultiplier's 1..10. The
				// two wheels spin in opposite directions.
				newMultValue = m_Multiplier + 1 > 10 ? 10 : m_Multiplier + 1; 
			}
			else
			{
				newMultValue = m_Multiplier - 1 < 2 ? 2 : m_Multiplier - 1;
			}
			SetMultiplier(newMultValue);
			m_Roue1.StartMovement(_Up ? 1 : -1);
			m_Roue2.StartMovement(_Up ? -1 : 1);
			return LMBMtoReturn;
		}

		public void SetMultiplier(int _MultFactor)
		{
			// Nested clamp: 12 becomes 10 and 0 becomes 1.
			m_Multiplier = _MultFactor > 10 ? 10 : _MultFactor < 1 ? 1 : _MultFactor;
			m_Image.SetMultiplicator(m_Multiplier);
		}

		public int GetMultiplier()
		{
			return m_Multiplier;
		}
		#endregion

		/// <summary>
		/// Sums piece values per area, skipping nulls, and derives the equation terms with integer
		/// division. For example, with multiplier 5, left 2, center 5 and right 10: multiplicand =
		/// 2 + 15 / 5 = 5, and result = 10 + 15 = 25.
		/// </summary>
		private void ComputeValueInEachArea()
		{
			m_ValueOnLeftSide = 0;
			m_ValueOnCenter = 0;
			m_ValueOnRightSide = 0;
			for (int i = 0; i < m_LMultBoxMovement.Count; i++)
			{
				MultBoxMovement MBM = m_LMultBoxMovement[i];
				if (MBM != null)
				{
					if (MBM.m_CurrentArea == Area.OnLeft) { m_ValueOnLeftSide += MBM.GetValue(); }
					if (MBM.m_CurrentArea == Area.OnCenter) { m_ValueOnCenter += MBM.GetValue(); }
					if (MBM.m_CurrentArea == Area.OnRight) { m_ValueOnRightSide += MBM.GetValue(); }
				}
			}
			m_Multiplicand = m_ValueOnLeftSide + ((m_ValueOnCenter + m_ValueOnRightSide) / m_Multiplier);
			m_Result = (m_ValueOnLeftSide * m_Multiplier) + (m_ValueOnCenter + m_ValueOnRightSide);
			// When starting from multiplication, the result counts as found only once everything
			// sits on the right. Otherwise, the multiplicand counts as found only once everything
			// sits on the left.
			if (m_StartedWithMultiplication)
			{
				m_MultiplicandIsFound = true;
				if (m_ValueOnLeftSide + m_ValueOnCenter == 0 && m_ValueOnRightSide != 0) { m_ResultIsFound = true; }
				else { m_ResultIsFound = false; }

			}
			else
			{
				m_ResultIsFound = true;
				if (m_ValueOnCenter + m_ValueOnRightSide == 0 && m_ValueOnLeftSide != 0) { m_MultiplicandIsFound = true; }
				else { m_MultiplicandIsFound = false; }
			}
		}


		public int GetTotalValue()
		{
			ComputeValueInEachArea();
			return m_ValueOnLeftSide + m_ValueOnCenter + m_ValueOnRightSide;
		}

		public int GetTotalValueMult()
		{
			ComputeValueInEachArea();
			// Center and right are divided separately, so with multiplier 5, center 3 and right 3
			// this adds 0, not 1.
			return m_ValueOnLeftSide + m_ValueOnCenter / m_Multiplier + m_ValueOnRightSide / m_Multiplier;
		}

		// On divise à l'envers
		public int GetTotalValueDiv()
		{
			ComputeValueInEachArea();
			// This gives the same value as m_Result.
			return m_ValueOnLeftSide * m_Multiplier + m_ValueOnCenter + m_ValueOnRightSide;
		}

		public int GetValueOnArea(Area _Area)
		{
			ComputeValueInEachArea();
			if (_Area == Area.OnLeft) { return m_ValueOnLeftSide; }
			if (_Area == Area.OnCenter) { return m_ValueOnCenter; }
			// Any area other than left or center, including Outside, returns the right-side total.
			return m_ValueOnRightSide;
		}

		#region Gestion Position
		/// <summary>
		/// The center rectangle is centered on the image with the image's world scale as its size.
		/// The side rectangles run from the camera edges, inset by 0.5, to the center's left and
		/// right edges, assuming a camera centered on the origin. For example, with orthographic
		/// size 5 and aspect 1.6: half-width is 7.5 and half-height is 4.5.
		/// </summary>
		private void ComputeRect()
		{
			Transform TransformCenter = m_Image.transform;
			Vector3 ScaleCenter = TransformCenter.lossyScale;

			m_RectCenter.Set(TransformCenter.position.x - ScaleCenter.x * 0.5f,
					   TransformCenter.position.y - ScaleCenter.y * 0.5f,
					   ScaleCenter.x,
					   ScaleCenter.y
						);
			float probeCam = UnityEngine.Camera.main.orthographicSize * UnityEngine.Camera.main.aspect - 0.5f;
			float ProbeCamOrth = UnityEngine.Camera.main.orthographicSize - 0.5f;
			m_RectLeft = new Rect(-probeCam, -ProbeCamOrth, m_RectCenter.x + probeCam, 2 * ProbeCamOrth);
			m_RectRight = new Rect(m_RectCenter.x + m_RectCenter.width, -ProbeCamOrth, probeCam - (m_RectCenter.x + m_RectCenter.width), 2 * ProbeCamOrth);
		}

		public Rect GetRectArea(Area _area, int IDCompartment)
		{
			if (_area == Area.OnRight) { return m_RectRight; }
			if (_area == Area.OnLeft) { return m_RectLeft; }
			if (_area == Area.OnCenter)
			{
				// A compartment ID of −1 selects the whole center. Outside and Unknown fall
				// through to the full inset screen rectangle.
				if (IDCompartment == -1) { return m_RectCenter; }
				else { return m_MachineCenter.ComputeCompartmentRect(IDCompartment); }
			}
			float probeCam = UnityEngine.Camera.main.orthographicSize * UnityEngine.Camera.main.aspect - 0.5f;
			float ProbeCamOrth = UnityEngine.Camera.main.orthographicSize - 0.5f;
			return new Rect(-probeCam, -ProbeCamOrth, 2 * probeCam, 2 * ProbeCamOrth);
		}

		public Vector3 NearestPointInside(Vector3 Pos, Area _area, int IDCompartment)
		{
			Rect LocalRect = GetRectArea(_area, IDCompartment);
			// Clamps with a 0.5 margin. If the rectangle is narrower than 1 unit, the later max
			// clamp wins.
			float pix = 0.5f;
			if (Pos.x < LocalRect.xMin + pix) { Pos.x = LocalRect.xMin + pix; }
			if (Pos.x > LocalRect.xMax - pix) { Pos.x = LocalRect.xMax - pix; }
			if (Pos.y < LocalRect.yMin + pix) { Pos.y = LocalRect.yMin + pix; }
			if (Pos.y > LocalRect.yMax - pix) { Pos.y = LocalRect.yMax - pix; }
			return Pos;
		}

		public Area FindArea(Vector3 _Pos, bool _CanBeOutside)
		{
			ComputeRect();
			// The center is tested first. Outside is only possible when allowed and the point lies
			// within the center's horizontal span but above or below it. Everything else is split
			// at x = 0.
			if (m_MachineCenter.Contains(_Pos)) { return Area.OnCenter; }
			if (_CanBeOutside && m_MachineCenter.PosIsAboveOrUnder(_Pos))
			{
				return Area.Outside;
			}
			if (_Pos.x > 0) { return Area.OnRight; }
			return Area.OnLeft;
		}

		/// <summary>
		/// For every compartment except the one holding _Pos, this returns the point at the same
		/// offset inside that compartment, giving multiplier − 1 positions.
		/// </summary>
		public List<Vector3> ComputeLBrotherPosition(Vector3 _Pos)
		{
			int whichCompartment = m_MachineCenter.ComputeCompartmentNumber(_Pos);
			Vector2 ModuloPos = m_MachineCenter.ComputeModuloPosition(_Pos);
			List<Vector3> LPos = new List<Vector3>();
			for (int i = 0; i < m_Multiplier; i++)
			{
				if (i != whichCompartment)
				{
					Vector3 Res = _Pos;
					Vector2 Pos = m_MachineCenter.ComputeCompartmentPositionMin(i);
					Res.x = Pos.x + ModuloPos.x;
					Res.y = Pos.y + ModuloPos.y;
					LPos.Add(Res);
				}
			}
			return LPos;
		}
		#endregion
	}

	public class MultBoxMachineCenter
	{
		private MultBoxMachine m_Machine;
		/// <summary>
		/// This is a copy taken at construction and is not refreshed by later ComputeRect calls.
		/// </summary>
		private Rect m_RectCenter;

		public MultBoxMachineCenter(MultBoxMachine _Machine, Rect _rect)
		{
			m_Machine = _Machine;
			m_RectCenter = _rect;
		}
		public bool Contains(Vector3 _Pos)
		{
			return m_RectCenter.Contains(_Pos);
		}

		public bool PosIsAboveOrUnder(Vector3 _Pos)
		{
			if (m_RectCenter.Contains(_Pos)) { return false; }
			return (m_RectCenter.min.x < _Pos.x && m_RectCenter.max.x > _Pos.x);
		}
		/// <summary>
		/// Up to 3 compartments are stacked in one column. Above that, two columns are used with
		/// rows rounded up: 7 gives a 2 × 4 grid with one spare cell.
		/// </summary>
		private void ComputeNbCompartment(out int NbCompartmentX, out int NbCompartmentY)
		{
			if (m_Machine.m_Multiplier <= 3)
			{
				NbCompartmentX = 1;
				NbCompartmentY = m_Machine.m_Multiplier;
				return;
			}
			NbCompartmentX = 2;
			NbCompartmentY = (m_Machine.m_Multiplier + 1) / 2;
		}

		private void ComputeCompartmentCoord(out int RowX, out int RowY, int _WhichCompartment)
		{
			int nbCompX, nbCompY;
			ComputeNbCompartment(out nbCompX, out nbCompY);
			// Compartments are numbered row by row: with 2 columns, compartment 5 is column 1, row
			// 2.
			RowX = _WhichCompartment % nbCompX;
			RowY = _WhichCompartment / nbCompX;
		}

		private int ComputeCompartmentCoordX(Vector3 _Pos)
		{
			int nbCompX, nbCompY;
			ComputeNbCompartment(out nbCompX, out nbCompY);
			// The clamp includes nbCompX itself, so a point on the right edge yields an
			// out-of-range column, which ComputeCompartmentNumber folds back.
			return Mathf.FloorToInt(Mathf.Clamp((_Pos.x - m_RectCenter.min.x) / (m_RectCenter.max.x - m_RectCenter.min.x) * nbCompX, 0f, (float)nbCompX));
		}

		private int ComputeCompartmentCoordY(Vector3 _Pos)
		{
			int nbCompX, nbCompY;
			ComputeNbCompartment(out nbCompX, out nbCompY);
			return Mathf.FloorToInt(Mathf.Clamp((_Pos.y - m_RectCenter.min.y) / (m_RectCenter.max.y - m_RectCenter.min.y) * nbCompY, 0f, (float)nbCompY));
		}

		public int ComputeCompartmentNumber(Vector3 _Pos)
		{
			int nbCompX, nbCompY;
			ComputeNbCompartment(out nbCompX, out nbCompY);
			int WhichCompartment = ComputeCompartmentCoordX(_Pos);
			WhichCompartment += nbCompX * ComputeCompartmentCoordY(_Pos);

			// With an odd multiplier the spare cell index equals the multiplier and maps to the
			// last real compartment; for multiplier 5, cell 5 becomes 4. An index still out of
			// range, such as from a point on the top edge, drops one row: for multiplier 4, 4
			// becomes 2.
			if (WhichCompartment == m_Machine.m_Multiplier && m_Machine.m_Multiplier % 2 == 1)
			{
				WhichCompartment = m_Machine.m_Multiplier - 1;
			}
			if (WhichCompartment >= m_Machine.m_Multiplier) { WhichCompartment -= 2; }
			return WhichCompartment;
		}

		private Vector2 ComputeCompartmentSize(int _NbCompartment)
		{
			int nbCompX, nbCompY;
			ComputeNbCompartment(out nbCompX, out nbCompY);
			// The argument does not affect the result; all compartments share one size.
			return new Vector2(m_RectCenter.size.x / nbCompX, m_RectCenter.size.y / nbCompY);
		}

		public Vector2 ComputeCompartmentPositionMin(int _whichCompartment)
		{
			int nbCompX, nbCompY;
			ComputeNbCompartment(out nbCompX, out nbCompY);
			int RowX, RowY;
			ComputeCompartmentCoord(out RowX, out RowY, _whichCompartment);
			Vector2 Res;
			// Example: a center from x −2 to 2 with 2 columns and RowX 1 gives −2 + 4 × 1 / 2 = 0.
			Res.x = m_RectCenter.min.x + (m_RectCenter.max.x - m_RectCenter.min.x) * RowX / nbCompX;
			Res.y = m_RectCenter.min.y + (m_RectCenter.max.y - m_RectCenter.min.y) * RowY / nbCompY;
			return Res;
		}

		public Rect ComputeCompartmentRect(int _whichCompartment)
		{
			Rect Res = new Rect();
			Res.min = ComputeCompartmentPositionMin(_whichCompartment);
			Res.size = ComputeCompartmentSize(_whichCompartment);
			return Res;
		}

		Vector2 ComputeCompartmentPositionMin(Vector3 _Pos)
		{
			int WhichCompartment = ComputeCompartmentNumber(_Pos);
			return ComputeCompartmentPositionMin(WhichCompartment);
		}

		public Vector2 ComputeModuloPosition(Vector3 _Pos)
		{
			Vector2 PosMin = ComputeCompartmentPositionMin(_Pos);
			Vector2 ModuloPos = new Vector2(_Pos.x - PosMin.x, _Pos.y - PosMin.y);
			Vector2 CompartmentSize = ComputeCompartmentSize(m_Machine.m_Multiplier);
			// Subtracts one compartment width at most, pulling an x offset from an edge-clamped
			// compartment back inside.
			if (ModuloPos.x >= CompartmentSize.x) { ModuloPos.x -= CompartmentSize.x; }
			return ModuloPos;
		}
	}

	public class MultBoxMachineRight
	{
		private MultBoxMachine m_Machine;
		private float m_SizeDice = 1.5f;
		private float m_InterDice = 2.2f;
		private float m_SizeInRectangleX = 1.5f;
		private float m_SizeInRectangleX_4_3 = 0.533f;
		private float m_SizeInRectangleX_16_10 = 0.75f;
		private float m_SizeInRectangleY = 1.5f;
		public Vector3 m_PosStartRight = new Vector3(7f, -8f, 0f);

		public MultBoxMachineRight(MultBoxMachine _Machine)
		{
			m_Machine = _Machine;
		}

		/// <summary>
		/// Up to 15 pieces keep size 1.5; above that, size is 12 / (2.2 × (Nb / 10)) with integer
		/// tens, capped at 1.5. Nb 25 gives 2.73, capped to 1.5, and Nb 60 gives 0.91. Only
		/// PosInDice reads this size.
		/// </summary>
		public void UpdateSizeDice(int Nb)
		{
			m_SizeDice = 1.5f;
			if (Nb > 15)
			{
				m_SizeDice = 12f / (m_InterDice * (Nb / 10));
				if (m_SizeDice > 1.5f) { m_SizeDice = 1.5f; }
				return;
			}
		}

		public Vector3 PosOnRightSide(Vector3 _StartPos, int i, int valuableCoinCount)
		{
			// Only the rectangle layout is used here; PosInDice is not reached through this path.
			return PosInRectangle(_StartPos, i,valuableCoinCount);
		}

		/// <summary>
		/// Places pieces in five-spot patterns: i % 5 values 0 to 3 are corners and 4 is the
		/// middle. Each second group of five shifts right by size × 2.2, and each ten starts a new
		/// row. For example, i = 7 sits at y = size in the second group.
		/// </summary>
		public Vector3 PosInDice(Vector3 _StartPos, int i)
		{
			Vector3 TargetPosition = new Vector3(0f, 0f, 0f);
			if (i % 5 == 4)
			{
				TargetPosition.x = TargetPosition.y = m_SizeDice * 0.5f;
			}
			else
			{
				if (i % 5 == 2 || i % 5 == 3)
				{
					TargetPosition.y = m_SizeDice;
				}
				if (i % 5 == 1 || i % 5 == 3)
				{
					TargetPosition.x = m_SizeDice;
				}
			}
			TargetPosition.x += (i % 10 / 5) * m_SizeDice * m_InterDice;
			TargetPosition.y += (i / 10) * m_SizeDice * m_InterDice;
			return TargetPosition + _StartPos;
		}

		public Vector3 PosInRectangle(Vector3 _StartPos, int i, int valuableCoinCount)
		{
			Vector3 TargetPosition = new Vector3(0f, 0f, 0f);

			// Column width is 1.5, capped at base × 10 / multiplier, where the base is 0.533 or
			// 0.75 depending on aspect. For example, aspect 1.33 with multiplier 5 gives 1.066.
			float SizeRectangleX = m_SizeInRectangleX_4_3;
			if (Camera.main.aspect > 1.5f) { SizeRectangleX = m_SizeInRectangleX_16_10; }
			float SizeMachinePerTable = m_SizeInRectangleX;
			int Mult = m_Machine.m_Multiplier;
			float limitSize = SizeRectangleX * 10 / Mult;
			if (SizeMachinePerTable > limitSize) { SizeMachinePerTable = limitSize; }

			float SizeMachinePerTableY = m_SizeInRectangleY;
			// Integer division: with fewer pieces than the multiplier the divisor is 0, the float
			// result is infinity, and the row height stays 1.5.
			float limitSizeY = 16.5f / (valuableCoinCount / Mult);
			if (m_SizeInRectangleY > limitSizeY)
			{
				SizeMachinePerTableY = limitSizeY;
			}

			// Pieces fill rows as long as the multiplier: with multiplier 5, i = 12 lands in
			// column 2, row 2. Depth rises 0.01 per column and 0.1 per row.
			TargetPosition.x += (i % Mult) * SizeMachinePerTable;
			TargetPosition.y += (i / Mult) * SizeMachinePerTableY;
			TargetPosition.z += (i % Mult) * 0.01f + (i / Mult) * 0.1f;
			return TargetPosition + _StartPos;
		}
	}
}
