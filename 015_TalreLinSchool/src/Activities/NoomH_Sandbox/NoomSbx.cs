/*
 * Highlights one grid line while a number block, or a one-finger drag on empty space, moves, and
 * restores the plain grid afterwards. Registered Nums send their drag into ComputeDragNums and
 * refresh the grid when the drag ends. UpdateInternal handles empty-space drags. ComputeDrag_LL
 * refreshes the grid before drawing, so at most one line is highlighted.
 */
using UnityEngine;

using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Activities.Sandbox;

using Zenject;

namespace TalreLin.School.Activities.NoomH_Sandbox
{
	public class NoomSbx : ActivitySandboxController<NoomSandboxConfig>
	{
		#region Attributes
		[Inject] private MultiTouchMgr m_TchMgr;

		[SerializeField] private Core.Tools.Grid.Grid m_Grid;
		[SerializeField] private MultiPipeBase m_MultiPipe;

		/// <summary>
		/// Set while an empty-space drag highlights a line, so the grid is refreshed only once
		/// after the drag stops.
		/// </summary>
		private bool m_Refresh = false;
		#endregion

		#region Class own
		protected override void StartInternal()
		{
			base.StartInternal();

			m_Grid.Refresh();
		}

		public override void ComputeConfig(NoomSandboxConfig config)
		{
			base.ComputeConfig(config);

			m_Grid.gameObject.SetActive(config.Grid);
		}

		private void ComputeDragNums(Nums _n)
		{
			m_Grid.Refresh();

			var line = (int)_n.transform.position.y + _n.IntValue;

			ComputeDrag_LL(line);
		}

		private void ComputeDrag_LL(int _line)
		{
			m_Grid.Refresh();

			int line = _line;
			// A line outside the grid's line count leaves only the refreshed grid.
			if (line >= 0 && line < m_Grid.GetLineCount())
			{
				var color = Color.black;
				// Width follows camera zoom and is clamped to 0.1–0.2: orthographic size 10 gives
				// 0.1, and size 30 gives 0.3, which clamps to 0.2.
				var width = 0.1f * (Camera.main.orthographicSize / 10f);
				width = Mathf.Clamp(width, 0.1f, 0.2f);

				m_Grid.SetLine(line, color, width, 1f * (Camera.main.orthographicSize / 10f));
			}
		}

		public void RegisterNums(Nums _n)
		{
			_n.m_Tch.AddDragged<Nums>(ComputeDragNums);

			_n.m_Tch.m_DraggedEnd += m_Grid.Refresh;
		}

		/// <summary>
		/// Overload for callers holding a GameObject, which must carry a Nums component.
		/// </summary>
		public void RegisterNums(GameObject _go)
		{
			RegisterNums(_go.GetComponent<Nums>());
		}
		#endregion

		#region MonoBehaviour API
		protected override void UpdateInternal()
		{
			base.UpdateInternal();

			// A one-finger drag on empty space highlights the line under the pointer (MultiTouchMgr has
			// no pinch state); the grid is reset once when that stops.
			if (m_TchMgr.CurrentTouchable == null && m_TchMgr.GetTouchCount() < 2 &&
				m_TchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
			{
				Vector3 mouseWorld = m_TchMgr.MouseWorld();
				ComputeDrag_LL((int)mouseWorld.y);
				m_Refresh = true;
			}
			else if (m_Refresh)
			{
				m_Grid.Refresh();
				m_Refresh = false;
			}
		}
		#endregion
	}
}
