/*
 * While the link is visible, stretches a renderer into a flat bar between two points and ignores
 * depth. The bar's x scale is set to the distance between the points, it is centred at their
 * midpoint and rotated to the segment's angle.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts {
	public class PuzzleLink : MonoBehaviour {

		bool m_IsVisible;

		[SerializeField] Renderer m_Rnd;

		public bool IsVisible { get { return m_IsVisible;} }

		/// <summary>
		/// Example: _pos (0,0) and _pzl (3,4) give a length of 5, a centre of (1.5,2) and an angle
		/// of about 53.13 degrees. After the world position is set, the local z is reset to zero so
		/// the bar stays in its parent's plane.
		/// </summary>
		public void Compute_LL(Vector3 _pos, Vector3 _pzl) {
			if (m_IsVisible) {
				_pos.z = 0;
				_pzl.z = 0;
				Vector3 _pos3d = 0.5f * (_pos + _pzl);
				Vector3 _lscale = new Vector3(Vector3.Distance(_pos, _pzl), m_Rnd.transform.localScale.y, 1f);
				Vector3 _dir = _pzl - _pos;

				float _angle = Mathf.Atan2(_dir.y, _dir.x)*Mathf.Rad2Deg;

				m_Rnd.transform.localScale = _lscale;
				m_Rnd.transform.position = _pos3d;
				var _Loc = m_Rnd.transform.localPosition;
				_Loc.z = 0;
				m_Rnd.transform.localPosition = _Loc;
				m_Rnd.gameObject.SetZRot(_angle);
			}
		}

		public void SetVisible(bool _value){
			m_IsVisible = _value;
			m_Rnd.enabled = _value;
		}
	}
}
