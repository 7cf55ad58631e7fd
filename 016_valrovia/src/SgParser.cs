using UnityEngine;
using System.Collections;

/// \brief Un parcour intervalle entier sur un segment.
public class SgParser : IEnumerable
{
	//---------------------- Enumerateurs
	private P2iEnumerator m_Enumerator;
    
	/// \brief Parcour de l'intervalle entier sur le segment [_Start,_End]. Attention, 
	/// l'enumeration s'effectue uniquement pour des points entiers.
	public SgParser(P2i _Start,P2i _End)
	{
		m_Enumerator = new P2iEnumerator(_Start,_End);
	}

	/// \brief Parcour de l'intervalle entier sur le segment [_Start,_End]. Attention, 
	/// Si le segment est limitee par un cadre donne, il se peut qu'aucune iteration ne soit realise.
	public SgParser(P2i _Start,P2i _End,Rect2i _RLimit)
	{
		// The segment is clipped to the limit first. If nothing is left, the enumerator has zero
		// steps and no point is produced.
		if( SgGeometry.ConstrainSegmentByRect( ref _Start, ref _End, _RLimit ) )
			m_Enumerator = new P2iEnumerator(_Start,_End);
		else
		    m_Enumerator = new P2iEnumerator();
	}

	// Implementation IEnumerable
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	public P2iEnumerator GetEnumerator()
	{
		// The same enumerator instance is returned on every call, so a second foreach resumes from
		// where the first stopped unless Reset is called.
		return m_Enumerator;
	}
};


/// \brief Parcour de l'intervalle entier sur un segment.
public class P2iEnumerator : IEnumerator
{
	public P2iEnumerator()
	{
		// m_Nb is 0, so MoveNext is false at once and Current is never read.
		m_Nb = 0;
	}

	/// \param _Start,_End Parcour defini sur le segment [_Start,_End]
	/// \brief Parcour de l'intervalle entier sur le segment [_Start,_End]
	public P2iEnumerator(P2i _Start,P2i _End)
	{    
		m_PStart = _Start;
		m_Current = -1;
		if( _Start == _End )
		{
			// A degenerate segment still produces its single point.
			m_Nb = 1;
		}
		else
		{
			int dp_x = _End.x-_Start.x;
			int dp_y = _End.y-_Start.y;
			// The longer axis takes a unit step, so no integer column or row is skipped. Example:
			// (0,0)->(4,2) gives 5 points, dx=1, dy=0.5.
			if( Mathf.Abs(dp_x)>=Mathf.Abs(dp_y) ) 
			{
				m_Nb = Mathf.Abs(dp_x)+1;
				m_dx = Mathf.Sign(dp_x);
				// m_Nb-1 is at least 1 here, because this axis has a nonzero delta.
				m_dy = (float)dp_y / (float)(m_Nb-1);
			}
			else
			{
				m_Nb = Mathf.Abs(dp_y)+1;
                m_dy = Mathf.Sign(dp_y);
				m_dx = (float)dp_x / (float)(m_Nb-1);
			}
		}
	}

	/// \brief Renvoi vrai si l'on peut incrementer l'iterateur et si l'index courant est toujours dans le segment.
	public bool MoveNext()
	{
		// Current starts at -1, so the first MoveNext lands on index 0.
		m_Current++;
		return m_Current < m_Nb;
	}

	/// \brief Informe qu'une opération de réinitialisation a été demandée
	public void Reset()
	{
		m_Current = -1;
	}

	/// \brief Valeur du point courant
	object IEnumerator.Current
	{
		get
		{
			return Current;
		}
	}

	/// \brief Valeur du point courant. Il s'agit nécessairement d'un point à coordonnées entières.
	public P2i Current
	{
		get
		{
			// The +0.001 pushes exact .5 cases upward so rounding does not depend on float error.
			// For dy=0.5 at step 1, 0.501 rounds to 1.
			return new P2i(
				Mathf.RoundToInt( m_PStart.x + m_Current*m_dx + 0.001f ),
				Mathf.RoundToInt( m_PStart.y + m_Current*m_dy + 0.001f )
			);
		}
	}

	private P2i		m_PStart;	/// Point de depart
	private int         m_Nb;	/// Nb d'iteration possible le long du segment
	private int     m_Current = -1;	/// Index de l'iteration courante
	private float       m_dx,m_dy;	/// Pas d'incrementation le long du segment pour les coordonnees x et y
};
