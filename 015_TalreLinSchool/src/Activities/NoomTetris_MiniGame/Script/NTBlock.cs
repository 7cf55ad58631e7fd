/*
 * One square of a bar. It owns an instantiated copy of a model and animates it toward integer grid
 * targets. SetDeltaTarget changes the targets, Update moves the float position toward them at
 * separate fall and lateral speeds, and the block stops counting as moving once it is within 0.001
 * of the target. Die starts a shrink that ends in the Dead state, and DestroyGameObject removes
 * the object.
 */
using System;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script {
	public class NTBlock {
		protected NTGrid m_Grid;

		public enum State {
			Alive,
			Dying,
			Dead
		};
		public State m_State;
		/// <summary>
		/// Fractional grid position: x is the row index i and y is the column index j, and the grid
		/// converts it to a local position.
		/// </summary>
		Vector2 m_CurrentIJ;
		int m_TargetI;
		int m_TargetJ;
		bool m_IsMoving;
		public GameObject m_GameObject;
		Vector3 m_TargetScale = Vector3.one;

		//	********************************************************************************
		public NTBlock(int i, int j, GameObject _Model, Color _col, NTGrid _Grid, IInstantiator instantiator) {
			// The copy gets the model's parent, so its local position is in the same space as the
			// grid layout.
			m_GameObject = instantiator.InstantiatePrefab(_Model);
			m_GameObject.transform.parent = _Model.transform.parent;

			m_TargetI = i;
			m_TargetJ = j;
			m_CurrentIJ = new Vector2(i, j);
			m_TargetScale = Vector3.one;
			m_IsMoving = true;
			m_State = State.Alive;

			m_Grid = _Grid;
			// The position comes from the controller's grid through ScNoomTetris.Inst, so Inst
			// must be set before any block is made.
			m_GameObject.transform.localPosition = ScNoomTetris.Inst.m_Grid.PosFromFloatCoord(m_CurrentIJ);
			m_GameObject.GetComponentInChildren<SpriteRenderer>(true).color = _col;

			m_GameObject.SetActive(true);
		}

		public void Update(float _Speed, float _LateralSpeed) {
			ExecuteMovement(_Speed, _LateralSpeed);
			// The moving flag is cleared only here, so after a target change the block counts as
			// moving until an Update brings it within 0.001.
			if (DistToTarget() < 0.001f)
				m_IsMoving = false;
		}

		void ExecuteMovement(float _SpeedFall, float _SpeedLateral) {
			if (m_State == State.Dying) {
				// Each frame the scale moves a fraction of the way to zero, at most half. Once the
				// x scale falls below 0.05 the block is Dead and its position is no longer
				// updated.
				float _Step = Mathf.Min(Time.deltaTime * 5f, 0.5f);
				Vector3 _Scale = m_GameObject.transform.localScale;
				_Scale = _Scale * (1 - _Step) + m_TargetScale * _Step;
				m_GameObject.transform.localScale = _Scale;
				if (m_GameObject.transform.localScale.x < 0.05f) m_State = State.Dead;
			}
			if (m_State == State.Dead) return;
			float deltaX = m_CurrentIJ.x - m_TargetI;
			float absDeltaX = Mathf.Abs(deltaX);
			// If the remaining distance is smaller than one frame's step, the coordinate snaps to
			// the target; otherwise it moves speed times deltaTime toward it. Example: speed 10 at
			// 0.02 s gives a 0.2-cell step, so 3.5 moving toward target 4 becomes 3.7.
			if (absDeltaX < _SpeedFall * Time.deltaTime) {
				m_CurrentIJ.x = m_TargetI;
			}
			else if (absDeltaX > 0.0001f) {
				m_CurrentIJ.x -= deltaX * _SpeedFall / absDeltaX * Time.deltaTime;
			}

			float deltaY = m_CurrentIJ.y - m_TargetJ;
			float absDeltaY = Mathf.Abs(deltaY);
			if (absDeltaY < _SpeedLateral * Time.deltaTime) {
				m_CurrentIJ.y = m_TargetJ;
			}
			else if (absDeltaY > 0.0001f) {
				m_CurrentIJ.y -= deltaY * _SpeedLateral / absDeltaY * Time.deltaTime;
			}
			m_GameObject.transform.localPosition = ScNoomTetris.Inst.m_Grid.PosFromFloatCoord(m_CurrentIJ);
		}

		public bool IsMoving() {
			// A dying or dead block never counts as moving.
			return m_IsMoving && m_State == State.Alive;
		}

		public virtual int GetTargetI() {
			return m_TargetI;
		}
		public virtual int GetTargetJ() {
			return m_TargetJ;
		}
		public virtual void ResetTarget() {
			// Makes the nearest cell to the current float position the new target.
			m_TargetI = Mathf.RoundToInt(m_CurrentIJ.x);
			m_TargetJ = Mathf.RoundToInt(m_CurrentIJ.y);
		}
		public virtual float DistToTarget() {
			// Manhattan distance in cells between the current position and the target.
			return Mathf.Abs(m_CurrentIJ.x - m_TargetI) + Mathf.Abs(m_CurrentIJ.y - m_TargetJ);
		}
		public virtual void SetDeltaTarget(int di, int dj) {
			m_TargetI += di;
			m_TargetJ += dj;
			// A target outside the grid is still applied; only a debug message is logged.
			if (m_TargetI < 0 || m_TargetI >= m_Grid.m_Width || m_TargetJ < 0 || m_TargetJ >= m_Grid.m_Height)
				Debug.Log("Couille dans le pot");
			m_IsMoving = true;
		}

		public virtual void Die() {
			m_TargetScale = Vector3.zero;
			m_State = State.Dying;
		}

		public virtual void DestroyGameObject() {
			UnityEngine.Object.Destroy(m_GameObject);
		}

	}
}
