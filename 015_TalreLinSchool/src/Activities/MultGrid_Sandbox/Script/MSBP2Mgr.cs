/*
 * Keeps the distinct grid cells touched by one stroke, as column i and row j, together with their
 * bounding box. It also tests whether those cells trace the outline of a rectangle. Init starts a
 * stroke and Add grows it. ComputeIsARect recomputes the bounds and checks the outline.
 */
using UnityEngine;
using System.Collections.Generic;


namespace TalreLin.School.Activities.MultGrid_Sandbox.Script{
	public class MSBP2Mgr{
		/// <summary>
		/// Integer cell coordinates, compared by value through AreEquals.
		/// </summary>
		public class P2{
			public int i;
			public int j;

			public P2(int _i, int _j) {
                i = _i;
                j = _j;
			}
            static public bool AreEquals(P2 _A, P2 _B) {
                return _A.i == _B.i && _A.j == _B.j;
            }
		}
		/// <summary>
		/// Inclusive bounds of the stored cells, with Top greater than or equal to Bottom. Because
		/// they default to 0, Init must run before Add, or the box will include 0.
		/// </summary>
		public int Left = 0;
		public int Right = 0;
		public int Top = 0;
		public int Bottom = 0;

		/// <summary>
		/// Holds no duplicate cells, because Add checks PntIsInList first.
		/// </summary>
		List<P2> m_LPnt = new List<P2>();

		// i est la position d'une colonne, j d'une ligne


		public void Init(int i, int j) {
	       // Resets the stroke to a single cell, and the bounds collapse onto that cell.
	       m_LPnt.Clear();
            m_LPnt.Add(new P2(i, j));
            Right = Left = i;
            Top = Bottom = j;
		}
        /// <summary>
        /// Rounds world-free grid coordinates to the nearest integer cell.
        /// </summary>
        public void Init(Vector2 Pij) {
            Init(Mathf.RoundToInt(Pij.x), Mathf.RoundToInt(Pij.y));
        }

		/// <summary>
		/// Ignores a cell that is already stored. Otherwise it stores the cell and widens each
		/// bound only if the cell lies outside it.
		/// </summary>
		public void Add(int i, int j) {
		    if (PntIsInList(i, j)) {
		        return;
		    }
            m_LPnt.Add(new P2(i, j));
            Right = i > Right ? i : Right;
            Left = i < Left ? i : Left;
            Bottom = j < Bottom ? j : Bottom;
            Top = j > Top ? j : Top;
        }
        public void Add(Vector2 Pij) {
            Add(Mathf.RoundToInt(Pij.x), Mathf.RoundToInt(Pij.y));
        }
        /// <summary>
        /// Recomputes the bounds from scratch. When the list becomes empty, the old bounds stay as
        /// they were.
        /// </summary>
        public void RemoveAt(int k) {
            m_LPnt.RemoveAt(k);
            ComputeBounds();
        }
		public P2 GetPnt(int k) { 
		    return m_LPnt[k]; 
		}
		public int GetNb() { 
		    return m_LPnt.Count; 
		}
		public int GetWidth() { 
		    return Right - Left + 1; 
		}
		public int GetHeight() { 
		    return Top - Bottom + 1; 
		}
		//retourne true si une case est identique a une case contenu dans la liste
        public bool PntIsInList(int i, int j) {
            // Uses a linear scan, which is enough for strokes across a 10 by 10 grid.
            for (int a = 0; a < m_LPnt.Count; a++) {
                if (i == m_LPnt[a].i && j == m_LPnt[a].j) {
                    return true;
                }
            }
            return false;
        }
		/// <summary>
		/// Counts only the cells that lie on the bounding box edges, so cells inside the box do not
		/// affect the result. An empty list gives false and a single cell gives true.
		/// </summary>
		public bool ComputeIsARect() {
		    if (m_LPnt.Count == 0) {
		        return false;
		    }
		    if (m_LPnt.Count == 1) {
		        return true;
		    }
		    ComputeBounds();

            int n = GetNbOnBorders();

            // A one-row box needs every column, for example Left 2 and Right 5 need 4 cells.
            if(Top == Bottom) { //if straight horizontal line
                if (n != (Right-Left) + 1) {
                    return false;
                }
                return true;
            }
            if(Right == Left) { // if straight vertical line
                if (n != (Top - Bottom) + 1) {
                    return false;
                }
                return true;
            }
            
            // This is the perimeter cell count of the box. For Left 0, Right 3, Bottom 0, Top 2 it
            // is 3*2 + 2*2 = 10, which equals the 4*3 cells minus the 2 interior cells.
            if(n != ((Right - Left) * 2) + ((Top - Bottom) * 2)) {
                return false;
            }
            return true;
		}

		/// <summary>
		/// A cell in a corner matches two edges but is counted once.
		/// </summary>
		int GetNbOnBorders() {
            int n = 0;
            for (int k = 0; k < m_LPnt.Count; k++) {
                if (m_LPnt[k].i == Right || m_LPnt[k].i == Left || m_LPnt[k].j == Top || m_LPnt[k].j == Bottom) {
                    n++;
                }
            }

            return n;
		}
        /// <summary>
        /// Leaves the bounds unchanged when there are no cells.
        /// </summary>
        void ComputeBounds() {
            if (m_LPnt.Count == 0) {
                return;
            }
            Right = Left = m_LPnt[0].i;
            Top = Bottom = m_LPnt[0].j;
            for (int k = 1; k < m_LPnt.Count; k++) {
                Right = m_LPnt[k].i > Right ? m_LPnt[k].i : Right;
                Left = m_LPnt[k].i < Left ? m_LPnt[k].i : Left;
                Bottom = m_LPnt[k].j < Bottom ? m_LPnt[k].j : Bottom;
                Top = m_LPnt[k].j > Top ? m_LPnt[k].j : Top;
            }
        }
	}
}
