/*
 * Animates a LineRenderer polyline from one point list toward another. InitMorphe resamples both
 * lists so that neighbouring points sit between 0.15 and 0.25 apart, on z 0. Each Morphe call,
 * driven by the caller, pairs each origin point with a destination point at the proportional
 * index. It moves the origin points, resamples them and pushes them to the renderer. It ends once
 * elapsed time times m_Speed reaches 0.95, then invokes the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using VALROVIA.Core.Math;

public class Morpher {

	private List<Vector3> m_LOrigine = new List<Vector3>();
	private List<Vector3> m_LDestination = new List<Vector3>();

	private LineRenderer m_LR;
	private bool m_IsMorphing;

	private float m_DstMin = 0.15f;
	private float m_DstMax = 0.25f;
	
	private float m_TimeStamp;
	public bool IsMorphing{
		get{ return m_IsMorphing; } 
	}

	public float m_Speed  = 3f;

	private Action m_OnMorphingEnd;

	public Morpher (LineRenderer _lr){
		m_LR = _lr;
	}
	
	/// <summary>
	/// Edits the passed list in place, dropping points closer than 0.15 to their predecessor and
	/// inserting a point 0.225 along any gap over 0.25. It returns a copy with z set to 0.
	/// </summary>
	List<Vector3> CleanLPnt(List<Vector3> _lPnt){
		List<Vector3> _L = new List<Vector3>();
		for(int i= 0; i < _lPnt.Count -1 ; i++){
			float dst = Vector3.Distance(_lPnt[i], _lPnt[i+1] );
			if(dst < m_DstMin){
				_lPnt.RemoveAt(i+1);
				i--;
			}
			else if(dst > m_DstMax)
				_lPnt.Insert(i+1,_lPnt[i] + (_lPnt[i+1] - _lPnt[i]).normalized * (m_DstMin *1.5f) );
		}

		for(int i= 0 ; i < _lPnt.Count ; i++){
			Vector3 pt = _lPnt[i];
			pt.z = 0;
			_L.Add(pt);
		}
		return _L;

	}
	public void InitMorphe(List<Vector3> _Origine,List<Vector3> _Dest , Action _OnMorphingEnd = null  ){
		m_OnMorphingEnd = _OnMorphingEnd;
		m_TimeStamp = Time.time;
		m_LOrigine.Clear();
		m_LDestination.Clear();
		m_LOrigine = CleanLPnt(_Origine);
		m_LDestination = CleanLPnt(_Dest);
		m_IsMorphing = true;
	}
	public void Morphe(){
		if(m_IsMorphing){
			List<Vector3> _l = new List<Vector3>();
			for(int i = 0 ; i < m_LOrigine.Count ; i++){
					
				// With 10 origin and 20 destination points, origin index 3 maps to round(0.3 × 20)
				// = 6.
				int dst_i = Mathf.Clamp(Mathf.RoundToInt((i/(float)m_LOrigine.Count)*m_LDestination.Count),0,m_LDestination.Count -1);
				_l.Add(m_LDestination[dst_i]);		
			}


			// At m_Speed 3, the morph finishes once about 0.317 seconds have passed since
			// InitMorphe.
			var _t = (Time.time - m_TimeStamp) * m_Speed ;

			for(int i = 0 ; i < m_LOrigine.Count ; i++){				
				var delta = _l[i] - m_LOrigine[i];
				m_LOrigine[i] += Interpolation.Interpolate( Vector3.zero, Vector3.zero + delta, _t,1, Ease.Linear );
			}
			// Resampling every frame means the point count can change from frame to frame, so the
			// vertex count is reset before positions are set.
			m_LOrigine = CleanLPnt(m_LOrigine);
			m_LR.SetVertexCount(m_LOrigine.Count);
			m_LR.SetPositions(m_LOrigine.ToArray());

			if(_t >= 0.95f)
				Finish();
		}
	} 

	public void Finish(){
		m_IsMorphing = false;
		if(m_OnMorphingEnd != null)
			m_OnMorphingEnd();
	}
}
