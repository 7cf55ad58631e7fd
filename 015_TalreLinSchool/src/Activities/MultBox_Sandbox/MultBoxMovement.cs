/*
 * Drives one piece of the multiplication box: where it sits in the machine's left, center or right
 * area, how it is dragged between areas, how it joins and leaves stacks, how it is cloned, and how
 * it shrinks away near the trash. OnCreation must run first, since it registers the piece with
 * MultBoxMachine and builds the MultBoxBrotherhood and MultiBoxStack that the other methods use. A
 * drag arrives as DragStart, repeated Drag calls and DragEnd. DoTheDrag reacts to each change from
 * m_LastArea, creating brother copies when a piece goes from left to center. Update keeps the
 * trail, compartment and stack current, and FixedUpdate eases the piece toward its target.
 */
namespace TalreLin.School.Activities.MultBox_Sandbox
{
	using System.Collections.Generic;
	using UnityEngine;
	using TalreLin.School.Core.Valuables.Scripts;
	using VALROVIA.Core.Math;
	using TalreLin.School.Core.Tools.Nums.Scripts;
	using TalreLin.School.Core.Tools.MoneyMachine;
	using TalreLin.School.Core.Tools.Pipes;
	using global::Zenject;

	public class MultBoxMovement : MonoBehaviour
	{
		[Inject]
		IInstantiator instantiator;

		/// <summary>
		/// Seconds the shrink lasts after StartDestruction; once they pass, UpdateAnimDestroy
		/// destroys the object.
		/// </summary>
		private float m_DestructionLength = 0.75f;
		private float m_SizeDice = 1.3f;

		public MultBoxMachine.Area m_AreaStart = MultBoxMachine.Area.Unknown;
		public MultBoxMachine.Area m_CurrentArea = MultBoxMachine.Area.Unknown;
		public MultBoxMachine.Area m_LastArea = MultBoxMachine.Area.Unknown;
		public MultBoxMachine m_Machine;
		public ValuableBase m_Vlb;
		public PipeVlb m_EmitingPipe;

		/// <summary>
		/// Compartment index in the center area, set by ComputeCurrentCompartment; -1 when the
		/// piece is off center.
		/// </summary>
		public int m_CurrentCompartment = -1;
		/// <summary>
		/// Compartment at the previous center drag step; DoTheDrag only tries stacking while it
		/// matches the current one, so the step that crosses into a new compartment never stacks.
		/// </summary>
		public int m_LastCompartment = -1;
		/// <summary>
		/// Touches counted by DoTouchDown; Update resets the count once 0.5 s pass after the last
		/// touch, so two touches inside that window form a double click.
		/// </summary>
		private int m_NbClic = 0;
		private float m_LastClicTime = 0;

		/// <summary>
		/// Position of the last unblocked drag step, which BlockMovement snaps back to.
		/// </summary>
		private Vector3 m_LastPosition;

		private bool m_IsInTrash = false;

		/// <summary>
		/// While true, FixedUpdate eases the piece toward m_TargetPosition; it is cleared on
		/// arrival.
		/// </summary>
		public bool m_UseTargetPosition = false;
		Vector3 m_TargetPosition;

		public bool m_IsInArrangement = false;
		public int m_ArrangementOrder = 0;
		/// <summary>
		/// Set by BlockMovement; every later Drag call returns at once until DragEnd calls
		/// UnBlockMovement.
		/// </summary>
		bool m_HasBeenBlocked = false;

		/// <summary>
		/// Once set, Update only runs the shrink and FixedUpdate stops moving the piece.
		/// </summary>
		bool m_DoDestroy = false;
		private float m_TimeDestruction;

		// Brothers handling
		public MultBoxBrotherhood m_Brotherhood;

		// the stack
		public MultiBoxStack m_Stack;

		private bool m_IsDragging = false;
		/// <summary>
		/// Time of the last double-click break; TestCollissionToStack on other pieces refuses to
		/// stack onto this one for 2.5 s after it.
		/// </summary>
		public float m_LastTime_OutOfStack = 0;

		private GameObject m_ApparitionFx;
		private GameObject m_TrailFx;

		void Start()
		{
			// To Differenciate Brothers in editor
			name = "Noom" + Random.Range(0, 100).ToString();

			ClearAvoidance();
			ClearDragable();
		}

		void Update()
		{
			if (m_DoDestroy == true)
			{
				UpdateAnimDestroy();
				return;
			}

			// The area is still Unknown on the first frame, so it is found from the position with
			// outside disallowed and copied into the start and last areas.
			if (m_CurrentArea == MultBoxMachine.Area.Unknown)
			{
				m_AreaStart = m_Machine.FindArea(transform.position, _CanBeOutside: false);
				m_LastArea = m_CurrentArea = m_AreaStart;
			}

			if (m_CurrentArea == MultBoxMachine.Area.OnCenter)
			{
				UpdateParticleMovement();
			}
			else
			{
				CloseParticleMovement();
			}

			ClearAvoidanceIfNecessary();

			// Compute Compartment
			if (m_CurrentArea == MultBoxMachine.Area.OnCenter && !m_Stack.IsInStack())
			{
				ComputeCurrentCompartment();
			}

			// m_Stack and m_Machine must already exist here, so OnCreation has to run before the
			// first Update.
			m_Stack.Update();

			if (Time.time > m_LastClicTime + 0.5f)
			{
				m_NbClic = 0;
			}
		}

		void FixedUpdate()
		{
			if (m_DoDestroy == true)
			{
				return;
			}
			UpdateMoveTotarget();
		}

		/// <summary>
		/// Shrinks x and y from 1 to 0 with BackIn easing over m_DestructionLength, while z stays
		/// 1. Unity's Destroy takes effect at the end of the frame, so unregistering from the
		/// machine right after it still works on a live object.
		/// </summary>
		private void UpdateAnimDestroy()
		{
			var timeDestruction = Time.time - m_TimeDestruction;

			if (timeDestruction > m_DestructionLength)
			{
				Destroy(gameObject);
				m_Machine.RemoveMultBoxMovement(this);
				return;
			}

			float size = Interpolation.Interpolate(1f, 0f, timeDestruction, m_DestructionLength, VALROVIA.Core.Math.Ease.BackIn);
			transform.localScale = new Vector3(size, size, 1);
		}

		void UpdateMoveTotarget()
		{
			if (m_UseTargetPosition == true && m_IsInTrash == false)
			{
				if (Vector3.Distance(m_TargetPosition, transform.position) < 0.01f)
				{
					m_UseTargetPosition = false;
					return;
				}

				// Each fixed step keeps 80% of the current position and moves 20% toward the
				// target: a gap of 1 becomes 0.8, then 0.64, until it falls under 0.01. Pieces in
				// the trash skip this.
				float lp = 0.8f;
				transform.position = m_TargetPosition * (1 - lp) + transform.position * lp;
			}
		}

		/// <summary>
		/// Registers the piece with the machine, builds its brotherhood and stack, and caches its
		/// ValuableBase. It removes NumsEater, ValuableSpot and any CoinsAggregate, which is
		/// disconnected before its object is destroyed. It adds MultBoxExploseValuable through the
		/// instantiator so that component's injections are filled.
		/// </summary>
		public void OnCreation(MultBoxMachine _Machine)
		{
			m_Machine = _Machine;
			_Machine.AddMultBoxMovement(this);
			m_Brotherhood = new MultBoxBrotherhood(_Machine);
			m_Stack = new MultiBoxStack(this, instantiator);

			m_Vlb = gameObject.GetComponent<ValuableBase>();

			NumsEater numsEater = transform.GetComponent<NumsEater>();
			if (numsEater != null)
			{
				Destroy(numsEater);
			}

			ValuableSpot spot = transform.GetComponent<ValuableSpot>();
			if (spot != null)
			{
				Destroy(spot);
			}

			if (gameObject.GetComponentRecu<MultBoxExploseValuable>() == null)
			{
				instantiator.InstantiateComponent<MultBoxExploseValuable>(gameObject);
			}

			var aggregate = gameObject.GetComponentRecu<CoinsAggregate>();
			if (aggregate != null)
			{
				aggregate.Disconnect();
				Destroy(aggregate.gameObject);
			}
		}

		/// <summary>
		/// Takes effect once; later calls return early. Setting m_IsInTrash also stops target
		/// easing. The machine's destruction effect, if set, goes into the same parent at the
		/// piece's local position, moved 5 units toward negative z.
		/// </summary>
		public void StartDestruction()
		{
			if (m_DoDestroy == true)
			{
				return;
			}

			m_DoDestroy = true;
			m_TimeDestruction = Time.time;
			m_IsInTrash = true;

			if (m_Machine.m_DestructionFx != null)
			{
				GameObject destructionFx = instantiator.InstantiatePrefab(m_Machine.m_DestructionFx.gameObject);
				destructionFx.SetActive(true);
				destructionFx.transform.parent = transform.parent;
				destructionFx.transform.localPosition = transform.localPosition + new Vector3(0, 0, -5f);
			}
		}

		public void ClearAvoidanceIfNecessary()
		{
			// Avoidance is removed everywhere except on the left, and except on the right for
			// values other than 1; for example, a piece of value 1 on the right loses it.
			if (m_CurrentArea != MultBoxMachine.Area.OnLeft
				&& (m_CurrentArea != MultBoxMachine.Area.OnRight || m_Vlb.Value == 1f)
			)
			{
				ClearAvoidance();
			}
		}

		public void ClearAvoidance()
		{
			if (gameObject == null)
			{
				return;
			}

			var avoidance = gameObject.GetComponentRecu<NumsAvoidance>();
			if (avoidance != null)
			{
				Destroy(avoidance);
			}
			var goAvoidance = gameObject.GetComponentRecu<GoAvoidance>();
			if (goAvoidance != null)
			{
				Destroy(goAvoidance);
			}
		}

		public void ClearDragable()
		{
			if (gameObject == null)
			{
				return;
			}


			var dragable = gameObject.GetComponentRecu<Dragable>();
			if (dragable != null)
			{
				Destroy(dragable.gameObject); // meme object que le valuable
			}
		}

		/// <summary>
		/// Copies this piece's object with a new value into the given area at _Pos, standing still,
		/// and records the emitting pipe; the machine registers the copy for trash. The search
		/// reuses a copied "TrailOnCenterParticle" child, so UpdateParticleMovement does not add a
		/// second trail.
		/// </summary>
		public MultBoxMovement CreateClone(
			int _Value,
			MultBoxMachine.Area _Area,
			Vector3 _Pos,
			PipeVlb _EmitingPipe
		)
		{
			GameObject clone = instantiator.InstantiatePrefab(gameObject);
			m_Machine.DeclareGameObjectFortrash(clone);
			// This sets the value on the clone; the source piece keeps its own value.
			clone.GetComponent<ValuableBase>().SetValue(_Value, 1000f);

			MultBoxMovement mm = clone.GetComponentRecu<MultBoxMovement>();
			mm.OnCreation(m_Machine);
			mm.m_CurrentArea = mm.m_AreaStart = mm.m_LastArea = _Area;
			mm.ClearAvoidanceIfNecessary();

			clone.transform.position = _Pos;
			mm.m_LastPosition = _Pos;

			mm.m_TargetPosition = _Pos;
			mm.m_UseTargetPosition = false;
			mm.m_EmitingPipe = _EmitingPipe;

			{
				var particles = clone.transform.GetComponentsInChildren<ParticleSystem>(true);
				mm.m_TrailFx = null;
				foreach (ParticleSystem particle in particles)
				{
					if (particle.gameObject.name == "TrailOnCenterParticle")
					{
						mm.m_TrailFx = particle.gameObject;
						break;
					}
				}
			}
			return mm;
		}

		/// <summary>
		/// Same steps as the overload above, without an emitting pipe.
		/// </summary>
		public MultBoxMovement CreateClone(
			int _Value,
			MultBoxMachine.Area _Area,
			Vector3 _Pos
		)
		{
			GameObject clone = instantiator.InstantiatePrefab(gameObject);
			m_Machine.DeclareGameObjectFortrash(clone);
			clone.GetComponent<ValuableBase>().SetValue(_Value, 1000f);

			var movement = clone.GetComponentRecu<MultBoxMovement>();
			movement.OnCreation(m_Machine);
			movement.m_CurrentArea = movement.m_AreaStart = movement.m_LastArea = _Area;
			movement.ClearAvoidanceIfNecessary();

			clone.transform.position = _Pos;
			movement.m_LastPosition = _Pos;

			movement.m_TargetPosition = _Pos;
			movement.m_UseTargetPosition = false;

			var particleSystems = clone.transform.GetComponentsInChildren<ParticleSystem>(true);
			movement.m_TrailFx = null;
			foreach (var particle in particleSystems)
			{
				if (particle.gameObject.name == "TrailOnCenterParticle")
				{
					movement.m_TrailFx = particle.gameObject;
					break;
				}
			}
			return movement;
		}

		/// <summary>
		/// Places one clone per value evenly on a circle of radius 0.75 around this piece, each
		/// 0.01 further toward negative z; four values sit at 0°, 90°, 180° and 270°. The right
		/// side is rearranged once, after all clones exist.
		/// </summary>
		public void CreateChildren(List<int> _LVal, MultBoxMachine.Area _Area)
		{
			float rayon = 0.75f;

			for (int i = 0; i < _LVal.Count; i++)
			{
				Vector3 Pos = transform.position;

				float alpha = (float)i * Mathf.PI * 2f / (float)_LVal.Count;
				Pos += new Vector3(Mathf.Cos(alpha) * rayon, Mathf.Sin(alpha) * rayon, -(float)i * 0.01f);

				CreateClone(_LVal[i], _Area, Pos);
			}
			m_Machine.ArrangeRightSide();
		}

		public int GetValue()
		{
			// Mathf.RoundToInt sends halves to the even neighbour, so 2.5 gives 2.
			return Mathf.RoundToInt(m_Vlb.Value);
		}

		/// <summary>
		/// With _TakeTimeToGo false the piece jumps to P at once; otherwise FixedUpdate eases it
		/// there.
		/// </summary>
		public void SetTargetPosition(Vector3 P, bool _TakeTimeToGo)
		{
			m_TargetPosition = P;
			m_UseTargetPosition = _TakeTimeToGo;

			if (_TakeTimeToGo == false)
			{
				transform.position = P;
			}
		}

		/// <summary>
		/// Breaks the brotherhood, unregisters from the machine, rearranges the right side and
		/// passes the stack to the trash before its child list is emptied.
		/// </summary>
		public void SetInTrash()
		{
			m_IsInTrash = true;
			m_Brotherhood.ClearBrotherhood();
			m_Machine.RemoveMultBoxMovement(this);
			m_Machine.ArrangeRightSide();
			m_Stack.SetInTrash();

			// clear child throated by stack, which are also destroyed
			m_Stack.m_LChild.Clear();
		}

		public bool IsInTrash()
		{
			return m_IsInTrash;
		}

		/// <summary>
		/// While the piece eases toward a target, the target is used, so the compartment is where
		/// the piece will end up. A piece inside a stack keeps its compartment.
		/// </summary>
		public void ComputeCurrentCompartment()
		{
			if (m_CurrentArea == MultBoxMachine.Area.OnCenter)
			{
				if (m_Stack.IsInStack() == false)
				{
					Vector3 P = transform.position;
					if (m_UseTargetPosition == true)
					{
						P = m_TargetPosition;
					}
					m_CurrentCompartment = m_Machine.m_MachineCenter.ComputeCompartmentNumber(P);
					m_Stack.SetCompartment(m_CurrentCompartment);
				}
			}
			else
			{
				m_CurrentCompartment = -1;
			}
		}

		/// <summary>
		/// Ignored for pieces inside a stack, which then never set m_IsDragging, so their DragEnd
		/// does nothing. The area is read again from the position and target easing is cancelled;
		/// on the right, brother copies are made before avoidance is removed.
		/// </summary>
		public void DragStart(ValuableBase _vlb)
		{
			// Do not drag when in a stack
			if (m_Stack.IsInStack() == true)
			{
				return;
			}

			m_IsDragging = true;

			m_AreaStart = m_Machine.FindArea(transform.position, _CanBeOutside: false);

			if (m_CurrentArea != m_AreaStart)
			{
				Debug.Log("m_CurrentArea != m_AreaStart");
			}

			m_CurrentArea = m_AreaStart;
			m_LastPosition = transform.position;
			m_TargetPosition = transform.position;
			m_UseTargetPosition = false;

			// Always reset blocked
			m_HasBeenBlocked = false;

			// if we are in right side
			if (m_CurrentArea == MultBoxMachine.Area.OnRight)
			{
				// create the copies on right side
				m_Brotherhood.CreateBrotherhoodOnRight(this);

				ClearAvoidance();

				m_Brotherhood.DragStartOnRight();
			}
		}

		/// <summary>
		/// Moves the piece to the pointer, keeping its own z, and allows the outside area so that
		/// leaving the machine is detected. Only an unblocked step updates the last position and
		/// area that DoTheDrag compares against on the next call.
		/// </summary>
		public void Drag(Vector3 PosMouse, ValuableBase _vlb)
		{
			if (m_Stack.IsInStack() == true)
			{
				return;
			}

			if (m_HasBeenBlocked == true)
			{
				return;
			}

			Vector3 P = PosMouse;
			P.z = transform.position.z;
			transform.position = P;

			m_CurrentArea = m_Machine.FindArea(P, _CanBeOutside: true);

			DoTheDrag(_vlb);

			if (!m_HasBeenBlocked)
			{
				m_LastPosition = transform.position;
				m_LastArea = m_CurrentArea;

				m_TargetPosition = transform.position;
				m_UseTargetPosition = false;
			}
		}

		/// <summary>
		/// Compares the area reached on this step with m_LastArea; several branches can run in one
		/// call.
		/// </summary>
		private void DoTheDrag(ValuableBase _vlb)
		{
			MultBoxMachine.Area area = m_CurrentArea;

			//------------------------------------------
			// Area == Outside
			//------------------------------------------
			if (area == MultBoxMachine.Area.Outside)
			{
				// Leaving the machine snaps the piece back and freezes the rest of this drag.
				BlockMovement();
			}

			//------------------------------------------
			// Area == OnRight
			//------------------------------------------
			if (area == MultBoxMachine.Area.OnRight && m_LastArea == MultBoxMachine.Area.OnCenter)
			{
				// Moving from center to right frees this piece's stack and the brothers' stacks,
				// then rearranges the right side.
				m_Stack.SetArea(MultBoxMachine.Area.OnRight);
				m_Stack.FreeStack(_DoDragEnd: true);

				m_Brotherhood.SetArea(MultBoxMachine.Area.OnRight);
				m_Brotherhood.FreeStackLBrother(MultBoxMachine.Area.OnRight, true);

				m_Machine.ArrangeRightSide();
			}

			//------------------------------------------
			// Area == OnLeft
			//------------------------------------------
			if (area == MultBoxMachine.Area.OnLeft)
			{
				// On the left the brothers are destroyed, and the piece may join a nearby stack.
				m_Brotherhood.DestroyLBrother();
				TestCollissionToStack();
			}

			//------------------------------------------
			// Area == OnCenter
			//------------------------------------------
			if (area == MultBoxMachine.Area.OnCenter)
			{
				if (m_LastArea == MultBoxMachine.Area.OnLeft)                   // first step to center
				{
					DragFromLeftToCenter();
				}

				if (m_LastArea == MultBoxMachine.Area.OnRight)              // first step to center
				{
					DragFromRightToCenter();
				}

				if (m_LastArea == MultBoxMachine.Area.OnCenter)             // a moving in center
				{
					m_Brotherhood.MovingLBrotherInCenter(transform.position);
					if (m_CurrentCompartment == m_LastCompartment)
					{
						TestCollissionToStack();
					}
					m_LastCompartment = m_CurrentCompartment;
				}
			}

			//------------------------------------------
			// Area == OnRight
			//------------------------------------------
			if (area == MultBoxMachine.Area.OnRight)
			{
				m_Brotherhood.MovingLBrotherInRight(this);
			}
		}

		/// <summary>
		/// Acts only when DragStart began a drag. A blocked drag just clears the block and leaves
		/// the piece at its last unblocked position. A drop near the trash destroys the stack and
		/// brothers and starts the shrink; the brotherhood's DragEnd and the right-side arrangement
		/// still run.
		/// </summary>
		public void DragEnd(ValuableBase _vlb)
		{
			if (m_IsDragging == false)
			{
				return;
			}
			m_IsDragging = false;

			// if a dragging is blocked, return to previous point
			if (m_HasBeenBlocked == true)
			{
				UnBlockMovement();
				return;
			}

			// test if close to trash
			if (m_Machine.IsCloseToTrash(transform.position))
			{
				m_Stack.DestroyStack();
				m_Brotherhood.DestroyLBrother();

				StartDestruction();
			}

			m_Brotherhood.DragEnd(m_CurrentArea);

			m_Machine.ArrangeRightSide();
		}

		/// <summary>
		/// A second touch within 0.5 s counts as a double click. If the piece is in a stack or has
		/// children, the brothers' stacks and its own stack are freed, the time is recorded and the
		/// count resets.
		/// </summary>
		public void DoTouchDown(ValuableBase _vlb)
		{
			m_NbClic++;
			m_LastClicTime = Time.time;
			var isDoubleClick = m_NbClic >= 2;

			if (isDoubleClick)
			{
				bool isInStack = m_Stack.IsInStack();
				bool hasChildren = m_Stack.m_LChild.Count != 0;

				bool breakStack = isInStack || hasChildren;

				if (breakStack)
				{
					m_Brotherhood.FreeStackLBrother(m_CurrentArea, false);
					m_Stack.FreeStack(false);

					m_LastTime_OutOfStack = Time.time;
					m_NbClic = 0;
				}
			}
		}

		/// <summary>
		/// Takes the piece FindClosest returns for 0.7f. Joins its stack unless that piece left a
		/// stack under 2.5 s ago, or sits in the center in another compartment. Then each pair of
		/// brothers, one from each brotherhood, that share a compartment are stacked too.
		/// </summary>
		private void TestCollissionToStack()
		{
			MultBoxMovement mbm_Closest = m_Machine.FindClosest(this, 0.7f);
			if (mbm_Closest != null)
			{
				// if a stack just free, do not enter in the same
				bool isOutOfStack = Time.time >= mbm_Closest.m_LastTime_OutOfStack + 2.5f;
				// on center, compartments must se the same
				bool isOutOfCenterOrSameCompartment = mbm_Closest.m_CurrentArea != MultBoxMachine.Area.OnCenter
					|| mbm_Closest.m_CurrentCompartment == m_CurrentCompartment;

				bool addToStack = isOutOfStack && isOutOfCenterOrSameCompartment;

				if (addToStack == true)
				{
					Debug.Log("Nom1 = " + gameObject.name + "   Nom2 = " + mbm_Closest.gameObject.name);

					m_Stack.AddToStack(mbm_Closest.m_Stack);

					for (int numBrother = 0; numBrother < m_Brotherhood.m_LBrother.Count; numBrother++)
					{
						MultiBoxStack brotherStack = m_Brotherhood.m_LBrother[numBrother].m_Stack;

						for (int i = 0; i < mbm_Closest.m_Brotherhood.m_LBrother.Count; i++)
						{
							MultBoxMovement brotherMbm = mbm_Closest.m_Brotherhood.m_LBrother[i];
							bool isOnSameCompartment = brotherStack.m_MBMovement.m_CurrentCompartment == brotherMbm.m_CurrentCompartment;

							if (isOnSameCompartment)
							{
								brotherStack.AddToStack(brotherMbm.m_Stack);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Restores the last unblocked position and area, and blocks the rest of the drag.
		/// </summary>
		private void BlockMovement()
		{
			transform.position = m_LastPosition;
			m_CurrentArea = m_LastArea;
			m_HasBeenBlocked = true;
		}

		private void UnBlockMovement()
		{
			m_HasBeenBlocked = false;
		}

		/// <summary>
		/// Instantiates a copy of this object, readies it with OnCreation in the given area, and
		/// registers it for trash; unlike CreateClone it leaves the copied value as is.
		/// </summary>
		private MultBoxMovement CreateCopySimple(MultBoxMachine.Area _Area)
		{
			GameObject go = instantiator.InstantiatePrefab(transform.gameObject);

			MultBoxMovement mm = go.GetComponentRecu<MultBoxMovement>();

			mm.OnCreation(m_Machine);
			mm.m_CurrentArea = _Area;
			mm.m_LastArea = _Area;

			m_Machine.DeclareGameObjectFortrash(go);

			return mm;
		}

		/// <summary>
		/// Turns this piece into as many pieces as the multiplier: it makes multiplier minus one
		/// copies, each with copies of this stack's children in its own stack. With multiplier 3
		/// and 2 children, that is 2 copies and 4 child copies. The brotherhood is then built from
		/// all of them, moved with this piece, and given compartments.
		/// </summary>
		private void DragFromLeftToCenter()
		{
			List<MultBoxMovement> l_Copy = new List<MultBoxMovement>();
			l_Copy.Add(this);

			for (int i = 0; i < m_Machine.GetMultiplier() - 1; i++)
			{
				MultBoxMovement mm = CreateCopySimple(MultBoxMachine.Area.OnCenter);
				l_Copy.Add(mm);

				for (int j = 0; j < m_Stack.m_LChild.Count; j++)
				{
					MultBoxMovement mm_ChilsStack = m_Stack.m_LChild[j].m_MBMovement.CreateCopySimple(MultBoxMachine.Area.OnCenter);
					mm.m_Stack.AddToStack(mm_ChilsStack.m_Stack);
				}
			}

			m_Brotherhood.CreateBrotherhood(l_Copy);
			m_Brotherhood.CreateBrotherhoodInStack(l_Copy);

			m_Brotherhood.MovingLBrotherInCenter(transform.position);
			m_Brotherhood.ComputeCurrentCompartment();
		}

		private void DragFromRightToCenter()
		{
			// copy from right to center
			if (m_CurrentArea == MultBoxMachine.Area.OnCenter && m_LastArea == MultBoxMachine.Area.OnRight)
			{
				// Coming from the right needs exactly multiplier minus one brothers, made in
				// DragStart; otherwise the drag is blocked and the area forced back to right.
				if (m_Brotherhood.m_LBrother == null || m_Brotherhood.m_LBrother.Count != m_Machine.GetMultiplier() - 1)
				{
					BlockMovement();
					m_CurrentArea = MultBoxMachine.Area.OnRight;
					return;
				}
				m_Brotherhood.MovingLBrotherInCenter(transform.position);
			}
		}

		/// <summary>
		/// Runs every frame in the center. It creates the trail from the machine's prefab on first
		/// use, then re-parents it under this piece at scale 0.2 and local z 1. The name lets
		/// CreateClone find it in copies, and playOnAwake makes it play again when re-enabled after
		/// CloseParticleMovement.
		/// </summary>
		public void UpdateParticleMovement()
		{
			if (m_TrailFx == null)
			{
				m_TrailFx = instantiator.InstantiatePrefab(m_Machine.m_TrailFx.gameObject);
			}

			m_TrailFx.gameObject.name = "TrailOnCenterParticle";
			m_TrailFx.SetActive(true);
			m_TrailFx.transform.parent = transform;
			m_TrailFx.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			m_TrailFx.transform.localPosition = new Vector3(0f, 0, 1);
			ParticleSystem.MainModule trailMain = m_TrailFx.GetComponent<ParticleSystem>().main;
			trailMain.playOnAwake = true;
		}

		public void CloseParticleMovement()
		{
			if (m_TrailFx != null)
			{
				m_TrailFx.SetActive(false);
			}
		}
	}
}
