/*
 * A Touchable that follows the touch while it is dragged. It can lock some axes, snap to a grid
 * and clamp inside a box, and it drifts back into that box once it is let go. OnTouchDown stores
 * the start position and the offset from touch to object. ManualUpdate then moves toward touch
 * plus offset each frame, passes the result through GetPosGrided and then BornPos, and fires
 * m_OnNewPos when the position changed. OnTouchUp restores the starting depth.
 */
using UnityEngine;
using System;
using VALROVIA.Core.Math;


public class Dragable : Touchable
{
	/// <summary>
	/// Offset from the touch point to the object, fixed at touch down so the object keeps its grab
	/// point instead of centring on the finger.
	/// </summary>
	protected Vector3 m_Dst = Vector3.zero;
	/// <summary>
	/// A zero component pins that axis to m_StartPos during a drag.
	/// </summary>
	public Vector3 m_DragAxis = Vector3.one;
	protected Vector3 m_StartPos = Vector3.zero;
    public float m_Z = 0;
    public float m_DgblInterpolation = 1f;
    public Vector3 m_Grid = Vector3.zero;
    /// <summary>
    /// Per-axis switch: a nonzero component clamps that axis between m_BornMin and m_BornMax. When
    /// all three are zero, both clamping and BackInArea are off.
    /// </summary>
    public Vector3 m_Born = Vector3.zero;
    public bool m_BornIsLocal = true;
    public Vector3 m_BornMax = Vector3.zero;
    public Vector3 m_BornMin = Vector3.zero;
    public Vector3 m_GridDecal = Vector3.zero;
    
    /// <summary>
    /// When set, its world bounds replace the limits on every ManualUpdate and clamping is switched
    /// on for x and y only; z keeps its own m_Born value.
    /// </summary>
    public BoxCollider m_BornBox;
    public Vector3 m_DecalPos = Vector3.zero;
    //-------------------------------------------------------------------------------

    //-------------------------------------------------------------------------------
    public Action<Touchable> m_OnNewPos;


    public override void ManualUpdate()
    {
        base.ManualUpdate();
        Transform l_Tr = GetTransform();
        if (m_BornBox != null)
        {
            m_BornIsLocal = false;
            m_Born.x = m_Born.y = 1;
            m_BornMin = m_BornBox.bounds.min;
            m_BornMax = m_BornBox.bounds.max;
        }
		if (m_Draged)
		{
			Vector3 l_LastPos =  l_Tr.position;
			Vector3 l_Pos = Camera.main.ScreenToWorldPoint(GetMyTouchPosition());
			// The touch takes the object's current depth, so only x and y of the touch drive the
			// move.
			l_Pos.z = l_LastPos.z;
			l_Pos += m_Dst;

			Vector3 l_NewPos = l_LastPos;			
			Vector3 l_DiffPos = l_Pos - l_LastPos;
			l_NewPos += Interpolation.Interpolate(Vector3.zero, Vector3.zero + l_DiffPos, m_DgblInterpolation, 1f, Ease.Linear);

			if (m_DragAxis.x == 0)
				l_NewPos.x = m_StartPos.x;
			if (m_DragAxis.y == 0)
				l_NewPos.y = m_StartPos.y;
			// A free z axis is not taken from the touch but forced to the fixed drag depth m_Z,
			// which OnTouchUp undoes.
			if (m_DragAxis.z == 0)
				l_NewPos.z = m_StartPos.z;
			else
				l_NewPos.z = m_Z;

            // Saved so m_OnNewPos fires only on a real move, judged after snapping, clamping and
            // m_DecalPos are all applied.
            Vector3 l_PosTook = l_Tr.position;

            // Snapping comes before clamping, so a snapped value that falls outside the box is
            // still pulled back to the limit.
            l_Tr.position = BornPos(GetPosGrided( l_NewPos));
            l_Tr.position += m_DecalPos;

            if (m_OnNewPos != null && l_PosTook != l_Tr.position)
                m_OnNewPos(this);
		} 

        BackInArea();
    }

    public override void OnTouchUp ()
	{
        Transform l_Tr = GetTransform();
		Vector3 l_Pos = l_Tr.position;
		// Puts back the depth recorded at touch down, replacing the m_Z used while dragging.
		l_Pos.z = m_StartPos.z;
		l_Tr.position = l_Pos;

		base.OnTouchUp ();
    }

    public virtual Vector3 BornPos(Vector3 _pos)
    {
        Transform l_Tr = GetTransform();
        Vector3 l_Pos = _pos;
        // In local mode the point is clamped in the parent's space and then turned back into world
        // space. Without a parent it is clamped as given.
        if (m_Born != Vector3.zero)
        {
            if (m_BornIsLocal)
            {
                if (l_Tr.parent != null)
                    l_Pos = l_Tr.parent.InverseTransformPoint(l_Pos);
            }

            l_Pos.x = m_Born.x != 0 ? Mathf.Clamp(l_Pos.x, m_BornMin.x, m_BornMax.x) : l_Pos.x;
            l_Pos.y = m_Born.y != 0 ? Mathf.Clamp(l_Pos.y, m_BornMin.y, m_BornMax.y) : l_Pos.y;
            l_Pos.z = m_Born.z != 0 ? Mathf.Clamp(l_Pos.z, m_BornMin.z, m_BornMax.z) : l_Pos.z;

            if (m_BornIsLocal)
            {
                if (l_Tr.parent != null)
                    l_Pos = l_Tr.parent.TransformPoint(l_Pos);
            }
        }

        return l_Pos;
    }

    public virtual Vector3 GetPosGrided(Vector3 _pos)
    {
        Vector3 l_Pos = _pos;
        if (m_Grid.x != 0)
        {
            l_Pos.x = Grid_LL(_pos.x, m_Grid.x, m_GridDecal.x);
        }
        if (m_Grid.y != 0)
            l_Pos.y = Grid_LL(_pos.y, m_Grid.y, m_GridDecal.y);
        if (m_Grid.z != 0)
            l_Pos.z = Grid_LL(_pos.z, m_Grid.z, m_GridDecal.z);
        return l_Pos;
    }

    /// <summary>
    /// Rounds up in steps of _grid, then adds _decal: grid 1, pos 2.3 gives 3, pos -2.3 gives -2,
    /// pos 0 gives 0.
    /// </summary>
    protected virtual float Grid_LL(float _pos, float _grid, float _decal)
    {
        float l_PosAbs = Mathf.Abs(_pos);
        Func<float, int> l_Mth = null;

        // determine l_Mth
        if (_pos < 0)
            l_Mth = Mathf.FloorToInt;
        else
            l_Mth = Mathf.CeilToInt;

        // Example: grid 0.5, decal 0.1 and pos 1.2 give ceil(2.4) = 3 steps, so 1.5 + 0.1 = 1.6;
        // the decal shifts the whole lattice.
        int l_CurA = 0;
        if (l_PosAbs > 0)
            l_CurA = l_Mth(l_PosAbs / _grid);

        return l_CurA * _grid * Mathf.Sign(_pos) + _decal;
    }

    public override void OnTouchDown()
    {
        Transform l_Tr = GetTransform();
        base.OnTouchDown();
        m_StartPos = l_Tr.position;
        Vector3 l_WorldPos = l_Tr.position;
        Vector3 l_TouchPos = Camera.main.ScreenToWorldPoint(GetMyTouchPosition());
        l_TouchPos.z = l_WorldPos.z;
        m_Dst = (l_WorldPos - l_TouchPos);
    }

    void BackInArea()
    {
         // Runs only when clamping is on and the object is neither dragged nor held, so it never
         // works against the finger.
         if (m_Born != Vector3.zero && !IsDraged && !IsHold)
        {
            Vector3 l_Dst = Vector3.zero;

            Transform l_Tr = GetTransform();

            Vector3 l_Pos = m_BornIsLocal ? l_Tr.localPosition : l_Tr.position;
            if (m_Born.x != 0)
            {
                l_Dst.x = BornValue(l_Pos.x, m_BornMin.x, m_BornMax.x);
            }
            if (m_Born.y != 0)
            {
                l_Dst.y = BornValue(l_Pos.y, m_BornMin.y, m_BornMax.y);
            }
            if (m_Born.z != 0)
            {
                l_Dst.z = BornValue(l_Pos.z, m_BornMin.z, m_BornMax.z);
            }

            // Only the direction of the correction is used. The root moves one unit per call
            // toward the box middle on the out-of-range axes, and it stops once every axis is
            // inside, because l_Dst is zero then.
            if (m_BornIsLocal)
                GetRoot().transform.localPosition += l_Dst.normalized;
            else
                GetRoot().transform.position += l_Dst.normalized;
        }
    }

    float BornValue(float _v, float _min, float _max)
    {
        float l_V = 0;
        // Returns the signed distance to the midpoint when _v lies outside [_min, _max], and 0
        // otherwise. Example: min 0, max 10 and v 12 give 5 - 12 = -7.
        float l_M = (_min + _max)*0.5f;
        if (_v > _max || _v < _min)
        {
            l_V = l_M - _v;
        }

        return l_V;
    }

    public void SetStartPos(Vector3 Pos)
    {
        m_StartPos = Pos;
    }
}
