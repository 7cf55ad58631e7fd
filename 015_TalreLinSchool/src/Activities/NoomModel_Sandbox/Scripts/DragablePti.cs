/*
 * Snaps and limits drag positions for a draggable object. GetPosGrided snaps every axis that has a
 * non-zero step in m_Grid through Grid_LL. BornPos clamps every axis flagged in m_Born to its
 * min/max range, working in the parent's local space when m_BornIsLocal is set and a parent
 * exists.
 */
using UnityEngine;
using System;

namespace TalreLin.School.Activities.NoomModel_Sandbox.Scripts
{
    public class DragablePti : Dragable
    {
        /// <summary>
        /// Rounds up to the next grid step, flooring the size of negatives and ceiling positives,
        /// then applies the offset.
        /// </summary>
        protected override float Grid_LL(float _pos, float _grid, float _decal)
        { 
            float nbr = Mathf.Abs(_pos);
            
            // Negative inputs pass FloorToInt and others CeilToInt to AppUtils.NbrV_LL with the
            // absolute value; the returned count is scaled by the grid step and given back the
            // input's sign.
            Func<float, int> func;
            if (_pos < 0)
            {
                func = Mathf.FloorToInt;
            }else{
                func = Mathf.CeilToInt;
            }
            
            return AppUtils.NbrV_LL(ref nbr, _grid, func) * _grid * Mathf.Sign(_pos) + _decal;
        }

        public override Vector3 GetPosGrided(Vector3 _pos)
        {
            Vector3 pos = _pos;
            
            if (m_Grid.x != 0)
			{
				pos.x = Grid_LL(_pos.x, m_Grid.x, -m_GridDecal.x);
			}
			
			if (m_Grid.y != 0)
			{
				// Y is shifted down half a unit before snapping, and X and Y subtract their offset
				// while Z adds it.
				pos.y = Grid_LL(_pos.y - 0.5f, m_Grid.y, -m_GridDecal.y);
			}
			
			if (m_Grid.z != 0)
			{
				pos.z = Grid_LL(_pos.z, m_Grid.z, m_GridDecal.z);
			}
            
            return pos;
        }
        
        public override Vector3 BornPos(Vector3 _pos)
        {
			Transform Trm = GetTransform();
            Vector3 pos = _pos;
            
            // A zero m_Born leaves the position untouched, even in local mode.
            if (m_Born != Vector3.zero)
            {
				if (m_BornIsLocal && Trm.parent != null)
				{
                	pos = Trm.parent.InverseTransformPoint(pos);
				}
				
            	pos.x = m_Born.x != 0 ? Mathf.Clamp(pos.x, m_BornMin.x, m_BornMax.x) : pos.x;
            	// The Y range stops one unit below m_BornMax.y; a max of 5 clamps Y into [min, 4].
            	pos.y = m_Born.y != 0 ? Mathf.Clamp(pos.y, m_BornMin.y, m_BornMax.y - 1) : pos.y;
            	pos.z = m_Born.z != 0 ? Mathf.Clamp(pos.z, m_BornMin.z, m_BornMax.z) : pos.z;
            
				// Converting back to world space is needed because the clamp happened in the
				// parent's local space.
				if (m_BornIsLocal && Trm.parent != null)
				{
                	pos = Trm.parent.TransformPoint(pos);
				}
			}
            
            return pos;
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();
        }
    }
}
