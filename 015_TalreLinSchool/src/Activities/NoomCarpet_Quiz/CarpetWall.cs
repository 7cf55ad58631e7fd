using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Activities.NoomCarpet_Quiz
{
    /// <summary>
    /// Class managing the wall building.
    /// </summary>
    public class CarpetWall : MonoBehaviour
    {
		#region EDITOR

		[SerializeField] private GameObject m_Root = null;
		[SerializeField] private GameObject m_Ground = null;
		public EventInt m_EvtNewStage;

		#endregion



		public GameObject Root { get { return m_Root; } }
		public int Width { get { return m_WallWidth; } }

		// Info
		private int m_WallWidth;
		private int m_CurrentStage;

		// Dictionnary
		private Dictionary<ValuableBase, int> m_DBrics = new Dictionary<ValuableBase, int>();

		/// <summary>
		/// Add a brics in the wall
		/// </summary>
		/// <param name="_vlb"></param>
		public void AddBrics(ValuableBase _vlb)
		{
			List<ValuableBase> LVlb = GetBrics( m_CurrentStage );

			GameObject Go = _vlb.gameObject;
			Go.transform.parent = m_Root.transform;
			Go.transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, -90 ) );

			int LValue = 0;
			if( LVlb.Count > 0 )
			{
				LValue = LVlb[0].IntValue;
			}
			int CurrentWidth = m_WallWidth;
			Vector3 Pos = new Vector3( LValue - CurrentWidth * 0.5F, m_CurrentStage, 0 );
			Go.transform.localPosition = Pos;

			/* Save */
			m_DBrics.Add( _vlb, m_CurrentStage );


			/* Stage Management */
			if( LVlb.Count == 1 )
			{
				m_CurrentStage++;
				if( m_EvtNewStage != null )
				{
					m_EvtNewStage.Invoke(m_CurrentStage);
				}
			}
		}

		/// <summary>
		/// Gets the list of the brics in a stage.
		/// </summary>
		/// <param name="_stage"></param>
		public List<ValuableBase> GetBrics(int _stage)
		{
			List<ValuableBase> LVlb = new List<ValuableBase>();
			foreach( ValuableBase Vlb in m_DBrics.Keys )
			{
				if( m_DBrics[Vlb] == _stage )
				{
					LVlb.Add( Vlb );
				}
			}
			return LVlb;
		}

		/// <summary>
		/// Inits a wall.
		/// </summary>
		/// <param name="_width">wall's width</param>
		public void Init(int _width)
		{
			m_Root.ClearAllChild();
			m_DBrics.Clear();

			m_WallWidth = _width;
			m_CurrentStage = 0;
			m_Ground.transform.localScale = new Vector3( m_WallWidth, 1, 1 );
		}
	}
}
