/*
 * Lays out and runs the basket's grid of trays. Columns are decimal powers, with column 0 on the
 * right. Lines stack from top to bottom, and the bottom line of each column is a chest. Trays sit
 * in one flat list, line by line, read through GetTray. Each Update first decides which chests
 * should be open, from column values, the hand and any active transfo, and then updates every
 * tray. The per-column open flags also decide where a dragged item may go, through
 * FindLCompatibleTray and UpdateLCompatibleTray.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Basket
{
	public class BkTrayMgr
	{
		//-------------------
		// Constructor
		//
		public BkTrayMgr( int _NbColumn , int _NbLine , Vector3 _PosMin , Vector3 _PosMax )
		{
			// Get from BkBasket Tool
			m_TrayModel			= GameObject.Find( "BasketTool/Basket/Tray" );
			m_TrayChestModel	= GameObject.Find( "BasketTool/Basket/TrayChest" );
			m_SeparationModel	= GameObject.Find( "BasketTool/Basket/Separation" );

			// Initialise basics
			m_NbColumn	= _NbColumn;
			m_NbLine	= _NbLine;
			m_PosMin	= _PosMin;
			m_PosMax	= _PosMax;
			m_LTray		= new List<BkTray>( _NbColumn * _NbLine );

			// Algo to create trays, with different height
			Vector3	Step = _PosMax - _PosMin;
			Step.x /= _NbColumn;
			float	OpeningX	= Step.y / 3;
			float	OpeningYStep= Step.y * 2 / 3 / ( _NbLine - 1 );
			Step.y /= 2;

			// The chest is a square a third of the height wide, or narrower to fit the column.
			// Ratio1, at most 1, is passed to each chest as that shrink ratio.
			float	MinimalOpeningX	= Mathf.Min( OpeningX , Step.x );
			float	Ratio1	= MinimalOpeningX / OpeningX;

			for ( int Line = 0 ; Line < _NbLine ; ++Line )
			{
				for ( int Column = 0 ; Column < _NbColumn ; ++Column )
				{
					Vector3	Min = _PosMin;
					// Columns are placed from right to left, so column 0 takes the rightmost slot.
					Min.x += ( _NbColumn - 1 - Column ) * Step.x;
					Vector3	Max = _PosMin;
					Max.x += ( _NbColumn - Column ) * Step.x;
					Max.y += ( _NbLine - Line ) * Step.y;

					if ( Line == _NbLine - 1 ) // Line = last
					{
						Min.y = _PosMin.y;
						Max.y = _PosMin.y + MinimalOpeningX;
						float	X = ( Min.x + Max.x ) * 0.5f;
						Min.x = X - MinimalOpeningX * 0.5f;
						Max.x = X + MinimalOpeningX * 0.5f;
					}
					else
					{
						Min.y = _PosMin.y + OpeningX + ( _NbLine - 2 - Line ) * OpeningYStep;
						Max.y = _PosMin.y + OpeningX + ( _NbLine - 1 - Line ) * OpeningYStep;
					}
					Min.z = _PosMin.z;
					Max.z = _PosMax.z;

					if ( Line == _NbLine - 1 )
					{
						m_LTray.Add( new BkTrayChest( Min , Max , Ratio1 , Column , Line ) );
					}
					else
					{
						m_LTray.Add( new BkTray( Min , Max , Column , Line ) );
					}
				}
			}

			// Gives each tray the chest or tray template found in the scene.
			CreeItemGraph();

			m_LChestMustBeOpen = new List<bool>();
			m_LTimeOfOpening = new List<float>();
			// One open flag and one flag time per column, with every chest starting unflagged.
			for ( int P = 0 ; P < _NbColumn ; ++P )
			{
				m_LChestMustBeOpen.Add( false );
				m_LTimeOfOpening.Add( Time.time );
			}
		}

		public void	Clear()
		{
			for ( int i = 0 ; i < m_LTray.Count ; ++i )
				m_LTray[i].ClearCard();
			m_LTray.Clear();
		}

		//-------------------

		public void		Update()
		{
			// Chest states are settled before the trays update in the same frame.
			ControlChestLock();

			for ( int i = 0 ; i < m_LTray.Count ; ++i )
			{
				m_LTray[i].Update();
			}
		}

		public void		CreeItemGraph()
		{
			for ( int i = 0 ; i < m_LTray.Count ; ++i )
			{
				if ( m_LTray[i] is BkTrayChest )
				{
					m_LTray[i].SetItemModel( m_TrayChestModel );
				}
				else
				{
					m_LTray[i].SetItemModel( m_TrayModel );
				}
			}
		}

		public	void	SetVisuMode( BkOption.VisuMode _Mode )
		{
			m_VisuMode = _Mode;

			for ( int i = 0 ; i < m_LTray.Count ; ++i )
				m_LTray[i].SetVisuMode( _Mode );

			for ( int Col = 0 ; Col < m_NbColumn ; ++Col )
			{
				// Element display opens every chest, and card display closes them.
				OpenChest( Col, m_VisuMode == BkOption.VisuMode.ShowElt );
			}
			
			if ( _Mode == BkOption.VisuMode.ShowElt )
			{
				// Places one vertical separator at each column boundary, NbColumn - 1 in all,
				// anchored at the extern max corner of the top tray of column i + 1.
				for ( int i = 0 ; i < m_NbColumn - 1 ; ++i )
				{
					BkTray Tray = GetTray( i + 1, 0 );
					float	Scale = GetHeight() * 0.52f;
					Vector3	Pos = Tray.GetLocalExternMax();
					Pos.y = Scale / 12;
					Pos.z = -0.05f;
					CreateSeparation( Pos,Vector3.zero, Scale,Scale );
				}
			}

			CreateHorizontalResultSeparation( _Mode );
		}

		private void CreateHorizontalResultSeparation( BkOption.VisuMode _Mode )
		{
			BkTray	Tray2 = GetTray( 0 , m_NbLine-2 );
			Vector3	Min1 = Tray2.GetLocalExternMin();
			Vector3 Min2 = Tray2.GetLocalInternMin();
			if ( BkBasket2.Inst.CurrentIsAddition() && _Mode != BkOption.VisuMode.ShowElt )
				Min1.y = Min1.y * 0.7f + Min2.y * 0.3f;
			else
				Min1.y = Min1.y * 1.0f + Min2.y * 0f;
			Min1.z = -0.05f;

			float	Width , Height;
			if ( _Mode == BkOption.VisuMode.ShowElt )
			{
				Width	= GetWidth() * 0.9f;
				Height	= GetHeight() * 0.52f;
				Min1.x = 1.4f;
			}
			else
			{
				Width	= GetWidth() * 0.82f;
				Height	= Width;
				Min1.x = 1.1f;
			}
			// With the 90° turn about z, the X scale (Height) runs vertically and the Y scale
			// (Width) runs horizontally.
			CreateSeparation( Min1, new Vector3(0,0,90), Height, Width );
		}

		/// <summary>
		/// バスケット内で使用する区切り線を追加する
		/// </summary>
		public virtual GameObject CreateSeparation( Vector3 _Pos , Vector3 _Rot , float _ScaleX , float _ScaleY )
		{
			GameObject Objet = null;
			// If the scene has no separation template, nothing is created and null is returned.
			if ( m_SeparationModel )
			{
				Objet = BkBasket2.Inst.instantiator.InstantiatePrefab( m_SeparationModel );
				Objet.transform.parent = BkModelBk.m_CreatedLevelDir.transform;
				Objet.transform.localPosition = _Pos;
				Objet.transform.eulerAngles = _Rot;
				Objet.transform.localScale = new Vector3( _ScaleX , _ScaleY , 1 );
			}
			return Objet;
		}

		public void HideSlotBoxes()
		{
			for ( int i = 0 ; i < m_NbColumn ; ++i )
			{
				GetChest(i).HideChest();
			}
		}

		public void SetDelayOpening( float V )
		{
			m_DelayOpening = V;
		}

		//-------------------


		private void ControlChestLock()
		{
			// Open everything for : not fully guided and easy vizu mode
			if ( m_VisuMode == BkOption.VisuMode.ShowElt &&
				BkBasket2.Inst.GetGuideMode() != BkOption.GuideMode.FullyGuided )
			{
				// Opens the chests only on the first call; in this mode chests never lock, and
				// later calls just return.
				if ( m_FirstFrame )
				{
					for ( int i = 0 ; i < m_NbColumn ; ++i )
					{
						// Open
						GetChest(i).OpenChest(true);
						m_LChestMustBeOpen[i] = true;
					}
					m_FirstFrame = false;
				}
				return;
			}


			for ( int col = 0 ; col < m_NbColumn ; ++col )
			{
				float	Val = CountValueInColumn( col );
				int		Nb = CountNbInColumn( col );
				int		NbNeg = CountNbNegativInColumn( col );
				// Items the hand holds over this column count toward its value and item count.
				if ( BkLevel.Inst.m_Hand.m_CurrentColumn == col )
				{
					Val += BkLevel.Inst.m_Hand.CountValueInHand();
					Nb += BkLevel.Inst.m_Hand.CountItemInHand();
				}

				bool Test = false;
				// A column passes while its value stays below the next power of ten and it holds
				// no negative items: column 0 passes at 9 (below 9.5) and fails at 10, and column
				// 1 passes up to 99.
				if ( Val >= 0 && Val < ColumnBase10( col+1 ) - 0.5f && NbNeg == 0 )
					Test = true;

				// Transfo Test
				BkTransfo2 Transfo = BkLevel.Inst.m_TransfoMgr.GetTransfoSup( col );
				if ( Transfo != null && Transfo.m_IsOn )
					Test = false;
				Transfo = BkLevel.Inst.m_TransfoMgr.GetTransfoInf( col );
				if ( Transfo != null && Transfo.m_IsOn )
					Test = false;

				if ( Test )
				{
					if ( ( GetChest( col ).m_State == BkTrayChest.State.NotReady ) )
					{
						// The time is recorded only when the flag first rises, so the opening
						// delay counts from that moment.
						if ( !m_LChestMustBeOpen[col] )
							m_LTimeOfOpening[col] = Time.time;
						m_LChestMustBeOpen[col] = true;
					}
				}
				else
				{
					// A failing column unflags itself and every higher column, then stops the
					// scan, so a chest is flagged only when all lower columns pass.
					for ( int i = col ; i < m_NbColumn ; ++i )
					{
						m_LChestMustBeOpen[i] = false;
					}
					break;
				}
			}

			for ( int i = 0 ; i < m_NbColumn ; ++i )
			{
				BkTrayChest	Chest = GetChest( i );

				// A flagged chest opens only when m_DelayOpening seconds (0.5 unless changed) have
				// passed since its flag time.
				if ( m_LChestMustBeOpen[i]
					&& Chest.m_State == BkTrayChest.State.NotReady
					&& Time.time > m_LTimeOfOpening[i]  + m_DelayOpening )
				{
					int		Nb = CountNbInColumn( i );
					if ( BkLevel.Inst.m_Hand.m_CurrentColumn == i )
					{
						Nb += BkLevel.Inst.m_Hand.CountItemInHand();
					}
					// Check if empty
					if ( m_VisuMode == BkOption.VisuMode.ShowElt )
					{
						// An empty column has its chest marked Full instead of opened; card
						// display leaves the chest as it is here.
						if ( Nb > 0 )
						{
							OpenChest( i , true );
							BkSoundMgr.Inst.PlaySound( "ChestOpen" , 0.1f );
						}
						else
						{
							GetChest( i ).m_State = BkTrayChest.State.Full;
						}
					}
				}
				// Any open chest whose flag has dropped is closed, with a sound.
				if ( !m_LChestMustBeOpen[i] && Chest.m_State == BkTrayChest.State.Opened )
				{
					OpenChest( i , false );
					BkSoundMgr.Inst.PlaySound( "ChestClose" , 0.1f );
				}
			}
		}

		public void OpenChest( int _Col , bool _BOpenClose )
		{
			GetChest( _Col ).OpenChest( _BOpenClose );
		}

		public bool	IsAChestStillOpen()
		{
			for ( int C = 0 ; C < m_NbColumn ; ++C )
			{
				for ( int L = 0 ; L < m_NbLine ; ++L )
				{
					BkTray	Tray = GetTray( C , L );
					if ( Tray is BkTrayChest )
					{
						if ( ( Tray as BkTrayChest ).m_State == BkTrayChest.State.Opened )
							return true;
					}
				}
			}
			return false;
		}
		
		public float	CountValueInColumn( int _Col )
		{
			float	Sum = 0;
			for ( int i = 0 ; i < m_NbLine ; ++i )
			{
				BkTray	Tray = GetTray(_Col,i);
				Sum += Tray.m_TrayItemMgr.CountValue();
			}
			return Sum;
		}

		public int	CountOriginalNbInColumn( int _Col )
		{
			// Coin are only in the last line, so exclude last one
			int	Sum = 0;
			for ( int i = 0 ; i < m_NbLine-1 ; ++i )
			{
				// Original numbers come from the level, read in element or card terms according to
				// the basket's display mode.
				Sum += BkLevel.Inst.GetOriginalNumber( _Col, i , BkBasket2.Inst.GetVisuMode() == BkOption.VisuMode.ShowElt );
			}
			return Sum;
		}

		public int	CountNbInColumn( int _Col )
		{
			int	Sum = 0;
			for ( int i = 0 ; i < m_NbLine ; ++i )
			{
				BkTray	Tray = GetTray(_Col,i);
				Sum += Tray.m_TrayItemMgr.CountNbItemSigned();
			}
			return Sum;
		}

		public int	CountNbNegativInColumn( int _Col )
		{
			int	Sum = 0;
			for ( int i = 0 ; i < m_NbLine ; ++i )
			{
				BkTray	Tray = GetTray(_Col,i);
				Sum += Tray.m_TrayItemMgr.CountNbNegativItem();
			}
			return Sum;
		}

		public int	CountNbPositivInColumn( int _Col , bool _AcceptChest = true )
		{
			int	Sum = 0;
			for ( int i = 0 ; i < m_NbLine ; ++i )
			{
				BkTray	Tray = GetTray(_Col,i);
				if ( _AcceptChest || !(Tray is BkTrayChest) )
				{
					Sum += Tray.m_TrayItemMgr.CountNbPositivItem();
				}
			}
			return Sum;
		}

		public int	CountNbNegativ()
		{
			int	Sum = 0;
			for ( int i = 0 ; i < m_NbColumn ; ++i )
			{
				Sum += CountNbNegativInColumn( i );
			}
			return Sum;
		}

		//-------------------

		public static int	ColumnBase10( int _Column )
		{
			// Rounding turns the float power into an exact integer: column 2 gives 100.
			return Mathf.RoundToInt( Mathf.Pow( 10 , _Column ));
		}

		//-------------------

		public BkTrayChest	GetChest( int _Column )
		{
			// The bottom line was built as BkTrayChest, so the cast holds for any valid column.
			return (BkTrayChest)GetTray( _Column , m_NbLine-1 );
		}

		public BkTray	GetTray( int _Column , int _Line )
		{
			if ( _Column >= m_NbColumn || _Line >= m_NbLine )
				return null;
			return m_LTray[ _Line * m_NbColumn + _Column ];
		}

		public	float	GetWidth()
		{
			return m_PosMax.x - m_PosMin.x;
		}

		public	float	GetHeight()
		{
			return m_PosMax.y - m_PosMin.y;
		}

		public BkTray	FindTray( Vector2 Pos )
		{
			for ( int i = 0 ; i < m_LTray.Count ; ++i )
			{
				if ( m_LTray[i].ContainsInGlobalExtern( Pos ) )
					return m_LTray[i];
			}
			// A position outside every tray falls back to the first tray, column 0 of the top
			// line; FindTray_ReturnNull gives null instead.
			return m_LTray[0];
		}

		public BkTray	FindTray_ReturnNull( Vector2 Pos )
		{
			for ( int i = 0 ; i < m_LTray.Count ; ++i )
			{
				if ( m_LTray[i].ContainsInGlobalExtern( Pos ) )
					return m_LTray[i];
			}
			return null;
		}

		public static Vector3	FindNearestCompatiblePos( List<BkTray> _LTray , Vector3 Pos )
		{
			float	DistBest = float.MaxValue;
			Vector3	PosBest,PosTmp;
			// An empty list leaves Pos unchanged, and when distances are equal the earliest tray
			// wins.
			PosBest = PosTmp = Pos;
			for ( int i = 0 ; i < _LTray.Count ; ++i )
			{
				PosTmp = _LTray[i].FindNearestGlobalInternPos( Pos );
				float	Dist = Vector3.Distance( PosTmp , Pos );
				if ( Dist < DistBest )
				{
					DistBest = Dist;
					PosBest = PosTmp;
				}
			}
			return PosBest;
		}

		public	bool	IsInOneChest( Vector3 Pos )
		{
			for ( int i = 0 ; i < m_LTray.Count ; ++i )
			{
				if ( m_LTray[i] is BkTrayChest && m_LTray[i].ContainsInGlobalExtern( Pos ) )
					return true;
			}
			return false;
		}

		public	List<BkTray>	FindLCompatibleTray( BkTray _Tray )
		{
			if ( _Tray == null )
				Debug.Log( "Tray null" );
			List<BkTray>	LTray = new List<BkTray>();

			// Special Case : Is in a chest that must be closed
			if ( _Tray is BkTrayChest && !( ( BkTrayChest ) _Tray ).CanPutItemInside() )
			{
				// Only add itself
				LTray.Add( _Tray );
				// A chest that refuses items is the only target for an item taken from it.
				return LTray;
			}

			// Get Chest of selected tray
			BkTrayChest	Chest = GetChest( _Tray.m_ColumnPower );

			/// Special Case : Chest lock and tray is not in last line
			if ( !( m_LChestMustBeOpen[_Tray.m_ColumnPower] && !(Chest.m_State == BkTrayChest.State.Full) ) && _Tray.m_Line != m_NbLine-1 )
			{
				// Add all others column tray, except the chest
				for ( int i = 0 ; i < m_LTray.Count ; ++i )
				{
					// This branch runs when the column's chest is not flagged open, or is Full,
					// and the tray is outside the chest line; every tray of the column except the
					// chest qualifies.
					if ( m_LTray[i].m_ColumnPower == _Tray.m_ColumnPower &&
						m_LTray[i].m_Line != m_NbLine-1 )
					{
						LTray.Add( m_LTray[i] );
					}
				}
			}
			else
			{
				// Otherwise every tray of the column qualifies, chest included.
				for ( int i = 0 ; i < m_LTray.Count ; ++i )
				{
					if ( m_LTray[i].m_ColumnPower == _Tray.m_ColumnPower )
					{
						LTray.Add( m_LTray[i] );
					}
				}
			}
			return LTray;
		}

		public void	UpdateLCompatibleTray( ref List<BkTray> _LTray )
		{
			if ( _LTray.Count == 0 )
				return;

			// List contains BkTrayChest ?
			bool	Cotains = false;
			for ( int i = 0 ; i < _LTray.Count ; ++i )
			{
				if ( _LTray[i] is BkTrayChest )
				{
					Cotains = true;
					break;
				}
			}
			// The column comes from the first entry, so all entries are expected to share it.
			int	Column = _LTray[0].m_ColumnPower;
			if ( Cotains )
			{
				// A chest whose flag has dropped is removed; a column has only one chest, so the
				// first match is enough.
				if ( !m_LChestMustBeOpen[ Column ] )
				{
					// Remove all BkTrayChest
					for ( int i = 0 ; i < _LTray.Count ; ++i )
					{
						if ( _LTray[i] is BkTrayChest )
						{
							_LTray.RemoveAt( i );
							return;
						}
					}
				}
			}
			else
			{
				// A newly flagged chest that is not Full is added.
				if ( m_LChestMustBeOpen[ Column ] )
				{
					// Add all BkTrayChest
					BkTrayChest	Chest = GetChest( Column );
					if ( Chest.m_State != BkTrayChest.State.Full )
						_LTray.Add( Chest );
				}
			}
		}
		//-------------------
		public int	m_NbColumn;
		public int	m_NbLine;
		private Vector3	m_PosMin;
		private Vector3	m_PosMax;
		private List<BkTray>	m_LTray;
		/// <summary>
		/// Per column, whether the chest should be open; set in the constructor and updated by
		/// ControlChestLock.
		/// </summary>
		private List<bool>	m_LChestMustBeOpen;
		/// <summary>
		/// Per column, the time the open flag last rose, used for the opening delay.
		/// </summary>
		private List<float>	m_LTimeOfOpening;
		private BkOption.VisuMode	m_VisuMode;
		
		private float	m_DelayOpening	= 0.5f;

		/// <summary>
		/// Makes the unlocked element mode open all chests only once.
		/// </summary>
		private			bool	m_FirstFrame = true;

		private GameObject		m_TrayModel;
		private GameObject		m_TrayChestModel;
		private GameObject		m_SeparationModel;
	}
}
