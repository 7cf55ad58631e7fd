using UnityEngine;

/// \brief Voisinage (2D) d'un pixel
public class SgNeighbor
{
	/// \brief Voisin    
	public class Neighbor
	{
		public int dx;
		public int dy;
		public float dist;
		
		/// \param _dx,_dy Offset sur les voisins. Si _dx et _dy = 0 alors il s'agit du pixel lui-meme
		public Neighbor(int _dx,int _dy)
		{
			dx = _dx;
			dy = _dy;
			// dist is the Euclidean length of the offset: 1 for the four axis neighbours and about
			// 1.414 for the diagonals.
			dist = Mathf.Sqrt( dx*dx + dy*dy );
		}
	};

	//-----------------------------
	//---------------------- Liste des voisins
	public Neighbor[] m_ANbr;

	/// <summary>
	/// Offsets run clockwise from the pixel above (0,-1), assuming y grows downward as in the
	/// signal indexing.
	/// </summary>
	public void Create4()
	{
		m_ANbr = new Neighbor[4];
		m_ANbr[0] = new Neighbor(0,-1);
		m_ANbr[1] = new Neighbor(1,0);
		m_ANbr[2] = new Neighbor(0,1);
		m_ANbr[3] = new Neighbor(-1,0);
	}
	/// <summary>
	/// Eight neighbours, clockwise from the top-left corner; even indices are diagonals and odd
	/// indices are axis neighbours.
	/// </summary>
	public void Create8()
	{
		m_ANbr = new Neighbor[8];
		m_ANbr[0] = new Neighbor(-1,-1);
		m_ANbr[1] = new Neighbor(0,-1);
		m_ANbr[2] = new Neighbor(1,-1);
		m_ANbr[3] = new Neighbor(1,0);
		m_ANbr[4] = new Neighbor(1,1);
		m_ANbr[5] = new Neighbor(0,1);	
		m_ANbr[6] = new Neighbor(-1,1);
		m_ANbr[7] = new Neighbor(-1,0);
	}
};
