using UnityEngine;
using System;
using System.Collections.Generic;
using VALROVIA.Core.Math;

/// \brief Matrice a coefficients generiques avec la notion de cadre de definition en 2D
[System.Diagnostics.DebuggerDisplay("SgSignal:({m_Width},{m_Height}) of type {m_Data.GetType().GetElementType()}")]
public class SgSignal<T>
{
	public T[]	m_Data;			/// Elements de la signal
	private int m_Width,m_Height;	/// Dimensions de la zone d'echantillonnage
	public SgSignal()
	{
	}
	
	/// \param width,height Dimension de la zone d'echantillonnage du signal
	/// \brief Creee un signal d'une certain dimension et fixe a zero
	public SgSignal( int width, int height )
	{
		Create(width,height);
	}
	public SgSignal( P2i size )
	{
		Create(size.x,size.y);
	}

	/// \param width,height Dimension de la zone d'echantillonnage du signal
	/// \param _Data Les données sont directement cloisonnées. Il conviendra donc de prendre soin de ne pas créer d'autre signal qui parageraient ce tableau.
	/// \brief Creee un signal d'une certain dimension, puis y recopie les donnees
	public SgSignal( int width, int height, T[] _Data )
	{
		Create(width,height,_Data);
	}




	/// \brief Changement des dimensions du signal, reinitialisation des donnees a zero.
	public void Create( P2i size )
	{
		Create(size.x,size.y);
	}

	/// \param width,height Dimension de la zone d'echantillonnage du signal
	/// \brief Changement des dimensions du signal, reinitialisation des donnees a zero.
	public void Create( int width, int height )
	{
		m_Width = width;
		m_Height = height;
		// Reallocation resets every element to default(T).
		m_Data = new T[width*height];
	}

	/// \param width,height Dimension de la zone d'echantillonnage du signal
	/// \param _Data Les données sont directement cloisonnées. Il conviendra donc de prendre soin de ne pas créer d'autre signal qui parageraient ce tableau.
	/// \brief Changement des dimensions du signal et copie des donnees 
	public void Create( int width, int height, T[] _Data)
	{
		m_Width = width;
		m_Height = height;
		m_Data = _Data;
	}



	/// \brief Recuperation du pointeur vers les donnees; Dangereux!!! A manier avec precaution
	public T[] GetData()
	{
		return m_Data;
	}
	/// \brief Information sur un pixel
	public T Get( int N )
	{
		return m_Data[N];
	}
	public T Get( int X, int Y )
	{
		// There is no bounds check. An x outside the width wraps into the neighbouring row instead
		// of throwing.
		return m_Data[X+Y*m_Width];
	}
	public T Get( P2i P )
	{
		return m_Data[P.x+P.y*m_Width];
	}



	/// \brief Affecte une valeur a un pixel
	public void Set( int N, T Val ) 
	{ 
		m_Data[N] = Val; 
	}
	public void Set( int X, int Y, T Val ) 
	{ 
		m_Data[X+Y*m_Width] = Val; 
	}
	public void Set( P2i P, T Val ) 
	{ 
		m_Data[P.x+P.y*m_Width] = Val; 
	}





	/// \brief Fournit la dimension du signal sur x
	public int GetWidth()
	{
		return m_Width;
	}
	/// \brief Fournit la dimension du signal sur y
	public int GetHeight()
	{
		return m_Height;
	}
	/// \brief Fournit le nb de pixel total du signal
	public int GetNb()
	{
		return m_Width*m_Height;
	}
	/// \brief Fournit la dimension du signal
	public P2i GetSize()
	{
		return new P2i(m_Width,m_Height);
	}
	
	/// \brief Fournit le rectangle correspondant à la dimension du signal
	public UnityEngine.Rect GetRect()
	{
		return new UnityEngine.Rect(0.0f, 0.0f, m_Width, m_Height);
	}

	/// \brief Fournit le rectangle correspondant à la dimension du signal
	public Rect2i GetRect2i()
	{
		return new Rect2i( 0, 0, m_Width, m_Height );
	}





	/// \brief Cree une copie du signal
	public SgSignal<T> Clone()
	{
		SgSignal<T> dst = new SgSignal<T>( m_Width, m_Height );
		// The clone gets its own array, while Copy writes into an existing destination that must
		// be at least as large.
		Array.Copy( m_Data, dst.m_Data, GetNb() );
		return dst;
	}
	/// \brief Copie les donnees d'un signal dans un autre signal
	public void Copy( ref SgSignal<T> destinationArray )
	{
		Array.Copy( m_Data, destinationArray.m_Data, GetNb() );
	}


	/// \brief Copie elements a elements le tableau de données dans une autre struct dynamique.
	public SgSignal<K> ConvertTo<K>()
	{
		SgSignal<K> dst = new SgSignal<K>( m_Width, m_Height )
		{
			m_Data = Array.ConvertAll<T, K>(m_Data, new Converter<T,K>( pixel =>
			{
				// Each element goes through Convert.ChangeType, so T and K must be
				// IConvertible-compatible or this throws per pixel.
				return (K)Convert.ChangeType(pixel, typeof(K));
			}) )
		};
		return dst;
	}

	/// \brief Fonction test pour deffinir les ensembles ayant des contraintes supplementaires.
	public delegate bool PntIsInSet( int x, int y );

	/// \brief Initialisation de l'ensemble des valeurs du signal. 
	public void SetAll( T Val, PntIsInSet TestFunc=null )
	{
		if( TestFunc==null )
		{
			//Cas ou il n'y a pas de traitement special pour certains points
			int nb = GetNb();
			for( int i=0; i<nb; i++ ) 
				m_Data[i] = Val;	
		}
		else
		{
			//Cas ou l'on utilise une fonction de test
			for( int y = 0; y < m_Height; y++ )
				for( int x = 0; x < m_Width; x++ )
					if( TestFunc(x,y) )
						m_Data[x+y*m_Width] = Val;	
		}
	}
	/// Remplissage du bord du sgnal avec une valeur fixe
	public void SetBorder( T Val, PntIsInSet TestFunc=null )
	{
		// Row and column indices for the last row and last column. A width or height of 1 makes
		// opposite sides overlap, which is harmless.
		int i_line = (m_Height-1)*m_Width;
		int i_col = m_Width-1;
		int j_col = m_Height-1;
		if( TestFunc==null )
		{
			//Cas ou il n'y a pas de traitement special pour certains points
			for( int i=0; i<m_Width; i++ ) 
			{
				m_Data[i] = Val;
				m_Data[i_line+i] = Val;
			}
			for( int j=0; j<m_Height; j++ )
			{
				int idj = j*m_Width;
				m_Data[idj] = Val;
				m_Data[idj+i_col] = Val;
			}
		}
		else
		{
			//Cas ou l'on utilise une fonction de test
			for( int i=0; i<m_Width; i++ )
			{
				//cote haut
				if( TestFunc(i,0) ) 
					m_Data[i] = Val;
				//Cote bas
				if( TestFunc(i,j_col) ) 
					m_Data[ i_line+i ] = Val;
			}
			for( int j=0; j<m_Height; j++ )
			{
				int idj = j*m_Width;
				//Cote gauche
				if( TestFunc(0,j) )
					m_Data[idj] = Val;
				//cote droit
				if( TestFunc(i_col,j) )
					m_Data[idj+i_col] = Val;
				
			}
		}
	}


	/// \brief Affecte un rectangle cad x,y et w,h.
	public void SetRect( UnityEngine.Rect _Rect, T Val, PntIsInSet TestFunc=null )
	{
        //Calcul de l'intersection de RectPaint avec le	rectangle de la signal
        UnityEngine.Rect r = RectUtil.Intersection(_Rect,GetRect());
        
		//Formation des bornes dans l'espace source    		
		int xmin = Mathf.FloorToInt(r.x);
		// Ceiling on the max edge combined with an exclusive loop covers every pixel that the
		// rectangle partly touches, after clamping to the signal.
		int xmax = Mathf.CeilToInt(r.xMax);
		int ymin = Mathf.FloorToInt(r.y);
		int ymax = Mathf.CeilToInt(r.yMax);

		if( TestFunc==null )
		{
			//Cas ou il n'y a pas de traitement special pour certains points
			for( int y = ymin; y < ymax; y++ )
			{
				int id = y*m_Width;
				for( int x = xmin; x < xmax; x++ )
					m_Data[id+x] = Val;
			}
		}
		else
		{
			//Cas ou l'on utilise une fonction de test
			for( int y = ymin; y < ymax; y++ )
			{
				int id = y*m_Width;
				for( int x = xmin; x < xmax; x++ )
					if( TestFunc(x,y) )
						m_Data[id+x] = Val;
			}
		}
	}
    
	/// \brief Affecte une valeur selon le segment de pixels definie par 2 point extrêmes du segment.
	public void SetLine( P2i _PStart, P2i _PEnd, T Val ) 
	{ 
		// The segment is clipped to the signal, so endpoints outside it are allowed.
		foreach( P2i P in new SgParser( _PStart, _PEnd, GetRect2i() ) )
		{
			Set( P, Val );
		}
	}

	/// \brief Rempli la capsule definit par les points extrêmes de _PStart, _PEnd et un rayon _width avec la valeur Val
	public void SetCapsule( P2i _PStart, P2i _PEnd, float _width, T Val )
	{
		//Bout de la capsule
		SetDisk( _PStart, _width, Val );
		SetDisk( _PEnd, _width, Val );
		//Corps de la capsule
		int dp_x = _PEnd.x-_PStart.x;
		int dp_y = _PEnd.y-_PStart.y;
		if( dp_x==0 && dp_y==0 )
			return;
		
		// The body is a set of parallel lines offset along the minor axis by -w..w. The round end
		// disks hide the stepped corners.
		int w = Mathf.RoundToInt(_width);
		P2i P = new P2i();
		P2i Q = new P2i();

		// With a strict > test, exact diagonals take the vertical-offset branch.
		if( Mathf.Abs( dp_x ) > Mathf.Abs( dp_y ) )
		{
			for(int i=-w;i<=w;i++)
			{
				P.x = _PStart.x;
				Q.x = _PEnd.x;
				P.y = _PStart.y+i;
				Q.y = _PEnd.y+i;
				SetLine( P, Q, Val );
			}
		}
		else
		{
			for(int j=-w;j<=w;j++)
			{
				P.x = _PStart.x+j;
				Q.x = _PEnd.x+j;
				P.y = _PStart.y;
				Q.y = _PEnd.y;
				SetLine( P, Q, Val );
			}
		}

		
	}

	/// \brief Rempli le disque de centre _PCenter de rayon _Radius avec la valeur Val
	public void SetDisk( P2i _PCenter, float _Radius, T Val )
	{
		//Test
		PntIsInSet f_pnt = delegate( int x, int y )
			{
				int dx = x-_PCenter.x;
				int dy = y-_PCenter.y;
				// The test includes the boundary. Example: radius 2 includes (2,0) but not (2,1),
				// since 5 > 4.
				return dx*dx+dy*dy <= _Radius*_Radius;
			};
		// The bounding box is clipped by SetRect, so disks near the border are drawn partially.
		UnityEngine.Rect RectPaint = new UnityEngine.Rect( _PCenter.x-_Radius, _PCenter.y-_Radius, _Radius*2.0f, _Radius*2.0f );
		SetRect( RectPaint, Val, f_pnt );
	}

	/// \brief Rempli les points du signal avec la valeur Val
	public void SetLPnt( List<P2i> _LP, T Val )
	{
		int nblp = _LP.Count;
		Rect2i r = GetRect2i();
		for( int i=0;i<nblp;i++ )
		{
			P2i p = _LP[i];
			if( r.Contains( p ) )
				Set( p, Val );
		}
	}


	/// \brief Rempli les points du signal avec la valeur Val uniquement dans la zone du Mask
	public void SetMask( SgSignal<float> _Mask, T Val )
	{
		int size = GetNb();
		// A size mismatch is only logged and nothing is written. Only the element count is
		// compared, not the shape.
		if( _Mask.GetNb() != size )
		{
			Debug.Log( "Error in SgSignal.SetMask. Mask has not the good size." );
			return;
		}

		for( int i=0;i<size;i++ )
		{
			if( _Mask.Get(i)>0.0f )
				m_Data[i] = Val;
		}
	}

};


/// \brief Outils se transformations simples appliques sur un signal
public class SgTransform
{
	/// \brief Retaille d'un signal avec lissage simple bilineaire
	public static SgSignal<float> Resize( SgSignal<float> _Src, P2i _newSize )
	{
		SgSignal<float> dst = new SgSignal<float>( _newSize.x, _newSize.y );
		int w = dst.GetWidth();
		int h = dst.GetHeight();
		// A target size of 1 divides by zero, and Unity's rounding of the resulting NaN gives an
		// unusable index.
		float scaleX = ( (float)(_Src.GetWidth()-1) / (float)(w-1) );
		float scaleY = ( (float)(_Src.GetHeight()-1) / (float)(h-1) );
		for( int x=0;x<w;x++ )
		{
			for( int y=0;y<h;y++ )
			{
				int gx = Mathf.RoundToInt( x*scaleX );
				int gy = Mathf.RoundToInt( y*scaleY );
				dst.Set( x, y, _Src.Get( gx, gy ) );				
			}
		}
		return dst;
	}

	public static SgSignal<T> Resize<T>( SgSignal<T> _Src, P2i _newSize )
	{
		SgSignal<T> dst = new SgSignal<T>( _newSize.x, _newSize.y );
		int w = dst.GetWidth();
		int h = dst.GetHeight();
		float scaleX = ( (float)(_Src.GetWidth()-1) / (float)(w-1) );
		float scaleY = ( (float)(_Src.GetHeight()-1) / (float)(h-1) );
		for( int x=0;x<w;x++ )
		{
			for( int y=0;y<h;y++ )
			{
				int gx = Mathf.RoundToInt( x*scaleX );
				int gy = Mathf.RoundToInt( y*scaleY );
				dst.Set( x, y, _Src.Get( gx, gy ) );				
			}
		}
		return dst;
	}
}
