using UnityEngine;
using System;
using System.Collections.Generic;


/// \brief Donne des informations sur un morceau contigu de la carte de region 
public class SgRegionMap : MonoBehaviour
{
	/// \brief Informations sur un morceau contigu; La position centrale \, le nb de pixels, les limites du rectangle englobant.
	public class Info
	{
		public int			m_ID;	/// Identifiant du morceau dans la carte
		public List<int>	m_LNeighbour;	/// ID des morceaux voisins
		public int			m_Nb;	/// Nombre de pixels du morceau dans la carte
		public float		m_SumX,m_SumY;	/// Somme sur x et sur y de la position des pixels. Mean = m_SumX/(float)m_Nb.
		public P2i			m_PMin,m_PMax;	/// Les extremes x et y des pixels du morceau

		/// \brief Calcul du pnt central
		public Vector2 GetMeanPnt()
		{
			// An empty region returns the origin instead of dividing by zero.
			if( m_Nb==0 )return Vector2.zero;
			return new Vector2( m_SumX/(float)m_Nb , m_SumY/(float)m_Nb );
		}

		/// \brief Calcul du rect englobant
		public Rect2i GetRect()
		{
			// Bounds are inclusive, so width and height add 1. Example: x from 2 to 5 gives width
			// 4.
			return new Rect2i( m_PMin.x, m_PMin.y, m_PMax.x-m_PMin.x+1, m_PMax.y-m_PMin.y+1 );
		}
	};



	/// \brief Fonction d'anlyse de la carte de regions qui renvoi la liste des morceaux contigus
	public static List<Info>	AnalyseRegionMap( SgSignal<int> _Src )
	{
		int nbdata = _Src.GetNb();
		List<Info> dst = new List<Info>();

		//Ajoute une premiere region nulle (ID=0)
		Info info = new Info();
		// The ID-0 entry is added first and its bounds start at (0,0), so its min and max always
		// include the origin.
		dst.Add( info );
		info.m_PMin = new P2i();
		info.m_PMax = new P2i();

		//Region nulle
		Dictionary<int,int> diregion = new Dictionary<int, int>();
		diregion.Add( 0, 0 );

		// The last seen ID and its list index are cached so that runs of equal IDs skip the
		// dictionary lookup. This starts valid because gcid=0 maps to index 0.
		int gcid = 0,gcidnb=0;
		int w = _Src.GetWidth();
		for ( int i = 0; i < nbdata; i++ )
		{
			int x = i%w;
			int y = i/w;
			int cid = _Src.Get( i );

			// On commence par verifier si c'est la meme region
			if( cid != gcid )
			{
				//On regarde si la nouvelle region a deja ete obtenue
				if( diregion.ContainsKey(cid) )
				{
					gcidnb = diregion[cid];
				}
				else
				{
					//C'est un nouvelle region
					info = new Info();
					info.m_ID = cid;
					info.m_PMin = new P2i(x,y);
					info.m_PMax = new P2i(x,y);
					dst.Add( info );
					gcidnb = dst.Count-1;

					diregion.Add( cid, gcidnb );
				}		
			}
		
			gcid = cid;
			// info is reloaded from the list on every pixel, because P2i bounds are updated in
			// place on the stored object.
			info = dst[gcidnb];

			// Ok, on a une region info, on cumul les valeurs
			info.m_Nb++;
			info.m_PMin.x = Math.Min( info.m_PMin.x, x );
			info.m_PMin.y = Math.Min( info.m_PMin.y, y ); 
			info.m_PMax.x = Math.Max( info.m_PMax.x, x ); 
			info.m_PMax.y = Math.Max( info.m_PMax.y, y ); 
			info.m_SumX += x; 
			info.m_SumY += y; 
		}
		
		return dst;
	}


	/// <summary>
	/// A destination of the right size is reused and zeroed. Otherwise it is allocated or
	/// recreated, and the ref lets the caller receive the new object.
	/// </summary>
	private static void CreateZeroRegion<T,K>( ref SgSignal<T> _Dst, SgSignal<K> _Mask )
		where T:struct,IComparable
		where K:struct,IComparable
	{
		if( _Dst!=null && _Dst.GetSize() == _Mask.GetSize() )
		{
			_Dst.SetAll( default(T) );
		}
		else
		{
			if( _Dst==null )
				_Dst = new SgSignal<T>();
			_Dst.Create( _Mask.GetSize() );
		}
	}


	/***********************ECRITURE DU REMPLISSAGE PAR LIGNE ET CONNEXION***********************/
	private static void ParseConnexLines_LL(  ref SgSignal<int> _DstLines, ref SgSignal<int> _IDConnexion, ref int _NbRegion, SgSignal<float> _Mask )
	{
		CreateZeroRegion( ref _DstLines, _Mask );
		CreateZeroRegion( ref _IDConnexion, _Mask );
		int w = _Mask.GetWidth();
		int wm1 = w-1;
		int h = _Mask.GetHeight();

		bool seglim = true;
		_NbRegion = 0;
		int cur_id = 0;

		//Parcour forcement lineaire
		for( int j=0;j<h;j++ )
		{
			seglim = true;
			// Parcours de chaque ligne du masque
			for( int i=0;i<w;i++ )
			{
				if( _Mask.Get(i,j) > 0f )
				{
					//Pixel du masque

					if( seglim || _Mask.Get(i-1,j) != _Mask.Get(i,j) )
					{
						//Gestion de l'id de la region
						cur_id = ++_NbRegion;
						// _IDConnexion is sized to the mask, which bounds the possible run count;
						// run ID k is stored at index k-1.
						_IDConnexion.Set( cur_id-1, cur_id ); //MAJ d'une nouvelle region dans les connexions
					}

					//Assignation d'une region a ce pixel
					_DstLines.Set( i,j , cur_id );

					//Plus de segment limite
					seglim = false;

					//Detection de la connexion avec les pixels du dessus
					if( j > 0 )
					{
						// The three pixels above cover 8-connectivity. The column guards keep i-1
						// and i+1 inside the row.
						if( i > 0 ) ParseConnexLines_LL_ConnectSegment(ref _IDConnexion, _DstLines, _Mask, i, j, i-1, j-1, cur_id );
						ParseConnexLines_LL_ConnectSegment(ref _IDConnexion, _DstLines, _Mask, i, j, i, j-1, cur_id );
						if( i < wm1 ) ParseConnexLines_LL_ConnectSegment(ref _IDConnexion, _DstLines, _Mask, i, j, i+1, j-1, cur_id );
					}
				}
				else
				{
					//Pixel a zero
					seglim = true;
				}
			}
		}
	}

	/// <summary>
	/// Links the current run to the run above when both pixels have the same mask value, and merges
	/// the two equivalence classes toward the smaller root ID.
	/// </summary>
	private static void ParseConnexLines_LL_ConnectSegment(ref SgSignal<int> _IDConnexion, SgSignal<int> _DstLines, SgSignal<float> _Mask, int _i1, int _j1, int _i2, int _j2, int _currentRegion )
	{
				int id = _DstLines.Get(_i2,_j2);
				
                // id>0 skips background. Comparing mask values keeps regions of different values
                // apart.
                if(id > 0 &&_Mask.Get(_i2,_j2) == _Mask.Get(_i1,_j1) )
				{
					//Segment adjacent. On verifie s'il y a une connexion
					// Il y a une connexion
					
					int ID_Connexion = _IDConnexion.Get(id-1); //On trouve avec quel limite il y a connexion.
					int ID_current = _IDConnexion.Get(_currentRegion-1);
                    
					//Limite avec lequel il y a connexion à remplacer par le min des ID
					//On ne change pas les ID de ligne deja generes pour eviter des problemes de signe.
					if(ID_Connexion < ID_current ) // Si l'ID courant déja vue est plus grand que le pixel en haut on le remplace par l'ID le plus petit
					{             
						_IDConnexion.Set(_currentRegion-1,ID_Connexion);
						// Every earlier line ID that pointed to the old root is relabelled, so
						// each entry points directly at its final root without path chasing.
						for(int i = 0; i < _currentRegion-1; ++i)
						{
							if(_IDConnexion.Get(i) == ID_current)
							{
								_IDConnexion.Set(i,ID_Connexion);
							}
						}
					}

                    // The symmetric case moves the class of the pixel above onto the current root.
                    if(ID_Connexion > ID_current) // dans le cas opposé on doit remplacer l'ancien ID de toute la région
					{
						for(int i = 0; i < _currentRegion-1; ++i)
						{
							if(_IDConnexion.Get(i) == ID_Connexion)
							{
								_IDConnexion.Set(i,ID_current);
							}
						}
					}
				}
	}

	/***********************ECRITURE DU REMPLISSAGE DE MANIERE CLASSIQUE***********************/
	private static List<List<int>> ParseConnexLines_LL_Clean( ref SgSignal<byte> _DstLines, ref byte _NbRegion, SgSignal<byte> _Mask )
	{
		CreateZeroRegion( ref _DstLines, _Mask );
		int w = _Mask.GetWidth();
		int h = _Mask.GetHeight();
		_NbRegion = 0;
		byte gCurrRegion = 0;
		//For surface
		List<List<int>> region_of_point = new List<List<int>>();

		//init first pixel
		if( _Mask.Get(0,0) > 0f )
		{
			//First region
			gCurrRegion = ++_NbRegion;
			region_of_point.Add( new List<int>() ); // default constuctor of class list create an list<int> with zero element inside 
			
			_DstLines.Set(0,0,gCurrRegion);
			region_of_point[gCurrRegion-1].Add(0);
		}

		//init first row
		for( int i = 1; i < w; i++ )
		{
            if(_Mask.Get(i,0) > 0f)
			{
                if(_Mask.Get(i-1,0) != _Mask.Get(i,0) )
				{
					//New region
					gCurrRegion = ++_NbRegion;
					region_of_point.Add( new List<int>() );
				}
				_DstLines.Set(i,0,gCurrRegion);
				//add new point for region surface
				region_of_point[gCurrRegion-1].Add(i); // -1 according to the previous comment
			}

		}
		//Parcour forcement lineaire
		for( int j = 1; j < h; j++ )
		{
			// init first element of a line
            if(_Mask.Get(0,j) > 0f)
			{
                if(_Mask.Get(0,j-1) != _Mask.Get(0,j) )
				{
					//New region
					gCurrRegion = ++_NbRegion;
					region_of_point.Add( new List<int>() );
				}
				else
				{
					gCurrRegion = _DstLines.Get(0,j-1);
				}
				_DstLines.Set(0,j,gCurrRegion);
				//add new point for region surface
				region_of_point[gCurrRegion-1].Add(j*w); // -1 according to the previous comment
			}
			// Parcours de chaque ligne du masque
			for( int i = 1; i < w; i++ )
			{
				if( _Mask.Get(i,j) > 0f )
				{
					//Pixel du masque

					if( _Mask.Get(i-1,j) != _Mask.Get(i,j) )
					{
						if(_Mask.Get(i,j-1) == _Mask.Get(i,j))
						{
							// This reuses the label above when the value above equals the current
							// pixel's value.
							gCurrRegion = _DstLines.Get(i,j-1);
						}
						else
						{
							//New region
							gCurrRegion = ++_NbRegion;
							region_of_point.Add( new List<int>() );
						}			
						_DstLines.Set( i,j , gCurrRegion );
					}
					else if(_Mask.Get(i,j-1) == _Mask.Get(i,j) && _DstLines.Get(i,j-1) != _DstLines.Get(i-1,j))
					{
									// there is a connexion with a region on top, so change old region representation into the correct one
									byte el_min = Math.Min(gCurrRegion, _DstLines.Get(i,j-1));
									byte el_max = Math.Max(gCurrRegion, _DstLines.Get(i,j-1));
									gCurrRegion = el_min;
									// Two labels merge. The higher label's points are rewritten to
									// the lower label and its list is removed.
									--_NbRegion;
                                    // change all points from previous representation into the new one and insert the point from the el_max into the el_min
									foreach(int p in region_of_point[el_max-1] )  // -1 according to the previous comment
									{
										_DstLines.Set(p,el_min);
									}
									region_of_point[el_min-1].AddRange(region_of_point[el_max-1]); // -1 according to the previous comment
									region_of_point.RemoveAt(el_max-1); // -1 according to the previous comment
									// Labels above el_max shift down by one to match the list indices.
									for(int k = el_max-1; k < region_of_point.Count; k++)
									{
										foreach(int p in region_of_point[k])
										{
											_DstLines.Set(p,(byte)(k+1));
										}
									}
					}
						
					//Assignation d'une region a ce pixel
					_DstLines.Set( i,j , gCurrRegion );
					//add new point for region surface
					region_of_point[gCurrRegion-1].Add(i+j*w); // -1 according to the previous comment

				}
			}
		}
		return region_of_point;

	}

	/// <summary>
	/// Replaces each line ID by its root, stored at index ID-1 of the connection table. Background 0
	/// maps to 0.
	/// </summary>
	private static void RenumberRegion( ref SgSignal<int> _DstRegion, SgSignal<int> _IDConnexion )
	{
		int nbpix = _DstRegion.GetNb();
		for( int i=0;i<nbpix;i++ )
		{
			int cur_id = _DstRegion.Get(i);
			int new_id = cur_id==0 ? 0 : _IDConnexion.Get(cur_id-1);
			_DstRegion.Set(i,new_id);
		}
	}


	/// \brief Recherche les regions (ou composantes) connexes du masque 
	public static void ConnexRegions( ref SgSignal<int> _DstRegion, ref int _NbRegion, SgSignal<float> _Mask )
	{
		// The connection table has one entry per pixel, enough for any number of runs the scan can
		// create.
		SgSignal<int> connexion = new SgSignal<int>( _Mask.GetSize() );
		ParseConnexLines_LL( ref _DstRegion, ref connexion, ref _NbRegion, _Mask);
		// The resulting labels are root IDs and are not consecutive. _NbRegion counts runs, not
		// final regions.
		RenumberRegion( ref _DstRegion, connexion );
	}

	public static List<List<int>> ConnexRegionsWithSurfaceInfo( ref SgSignal<byte> _DstRegion, ref byte _NbRegion, SgSignal<byte> _Mask )
	{
		return ParseConnexLines_LL_Clean( ref _DstRegion, ref  _NbRegion,  _Mask);
	}
}
