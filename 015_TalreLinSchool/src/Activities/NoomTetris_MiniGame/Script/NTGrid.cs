/*
 * Occupancy grid for the mini game: each cell holds 0 when empty or the ID of the bar that
 * occupies it, and the class converts grid coordinates to local positions. Bars call
 * IsPositionPossible before moving and WritePosition to claim or free cells, and the controller
 * checks each row with IsGridLineComplete. It also keeps one sprite object per cell, which
 * ShowGrid recolors from the occupancy.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script {
	public class NTGrid {
		// Tile Grid

		float m_YLow = -2f;
		float m_Z0 = -3f;
		float m_DecalZPerX = 0.15f;
		float m_DecalZPerY = 0.05f;

		public int m_Width = 10;
		public int m_Height = 12;

		float m_YTop;
		float m_X0;
		float m_X9;
		Vector3 m_Scale;

		int[,] m_ArrayCase;

		GameObject[,] m_ArrayGOShowGrid;


		public NTGrid(int Width, int Height, GameObject ModelGrid) {
			m_YTop = -m_YLow;
			// With the controller's 17 by 10 grid, m_X0 = -2*17/10 - 0.5 = -3.9 and m_X9 = 2*17/10
			// - 0.5 = 2.9.
			m_X0 = m_YLow * Width / Height - 0.5f;
			m_X9 = m_YTop * Width / Height - 0.5f;
			m_Width = Width;
			m_Height = Height;
			m_ArrayCase = new int[m_Width, m_Height];
			m_ArrayGOShowGrid = new GameObject[m_Width, m_Height];
			ModelGrid.SetActive(false);
			// Cell size that makes the cells span the layout range exactly; for 17 by 10 that is
			// 6.8/16 = 0.425 by 4/9.
			m_Scale = new Vector3((m_X9 - m_X0) / (m_Width - 1), (m_YTop - m_YLow) / (m_Height - 1), 1);
			for (int i = 0; i < m_Width; i++) {
				for (int j = 0; j < m_Height; j++) {
					GameObject go = UnityEngine.Object.Instantiate(ModelGrid);
					// Cell sprites sit one unit further along z than blocks at the same
					// coordinates.
					go.transform.localPosition = PosFromIntCoord(i, j) + new Vector3(0, 0, 1); ;
					go.transform.localScale = m_Scale;
					go.transform.parent = ModelGrid.transform.parent;
					go.SetActive(true);
					go.SetActive(false);
					m_ArrayGOShowGrid[i, j] = go;
				}
			}
		}

		public void ShowGrid() {
			for (int i = 0; i < m_Width; i++) {
				for (int j = 0; j < m_Height; j++) {
					Color _Col = new Color(1f, 1f, 1f, 0.1f);
					int ID = m_ArrayCase[i, j];
					if (ID > 0) {
						// Occupied cells get a color computed from the bar ID, and empty cells
						// stay a faint white.
						_Col.r = ((63 * ID) % 256) / 255f;
						_Col.g = ((31 * ID) % 256) / 255f;
						_Col.b = ((127 * ID) % 256) / 255f;
						_Col.a = 1;
					}
					m_ArrayGOShowGrid[i, j].GetComponent<SpriteRenderer>().color = _Col;
				}
			}
		}

		public Vector3 PosFromIntCoord(int i, int j) {
			// Column j maps to x from -2 to 2, and row i maps to y from -m_X0 down to -m_X9, so
			// row 0 is at the top. z grows with both indices. Example on 17 by 10: cell (0,0) is
			// at (-2, 3.9, -3) and row 16 is at y = -2.9.
			return new Vector3(m_YLow + (j / (m_Height - 1f)) * (m_YTop - m_YLow), -m_X0 - (i / (m_Width - 1f)) * (m_X9 - m_X0), m_Z0 + (i * m_DecalZPerX) + (j * m_DecalZPerY));
		}
		public Vector3 PosFromFloatCoord(Vector2 IJ) {
			return new Vector3(m_YLow + (IJ.y / (m_Height - 1f)) * (m_YTop - m_YLow), -m_X0 - (IJ.x / (m_Width - 1f)) * (m_X9 - m_X0), m_Z0 + (IJ.x * m_DecalZPerX) + (IJ.y * m_DecalZPerY));
		}

		public Vector3 GetScale() {
			return m_Scale;
		}

		public void ClearArrayCase() {

			for (int i = 0; i < m_Width; i++) {
				for (int j = 0; j < m_Height; j++) {
					m_ArrayCase[i, j] = 0;
				}
			}
		}

		public void ClearNumber(int Number) {
			for (int i = 0; i < m_Width; i++) {
				for (int j = 0; j < m_Height; j++) {
					if (m_ArrayCase[i, j] == Number) m_ArrayCase[i, j] = 0;
				}
			}
		}

		/// <summary>
		/// Cells outside the grid are refused. A cell that the asking bar already owns is allowed,
		/// and -1 as the asker matches no bar.
		/// </summary>
		public bool IsPositionPossible(int i, int j, int _AskingBarre) {
			if (i < 0 || j < 0) return false;
			if (i >= m_Width) return false;
			if (j >= m_Height) return false;
			if (m_ArrayCase[i, j] > 0 && m_ArrayCase[i, j] != _AskingBarre) return false;
			return true;
		}

		public void WritePosition(int i, int j, int Number) {
			// Writes outside the array are silently ignored.
			if (i >= 0 && j >= 0 && i < m_ArrayCase.GetLength(0) && j < m_ArrayCase.GetLength(1)) {
				m_ArrayCase[i, j] = Number;
			}
		}

		/// <summary>
		/// Index i is a row, and it is complete when every column in it is non-zero.
		/// </summary>
		public bool IsGridLineComplete(int i) {
			for (int j = 0; j < m_Height; j++) {
				if (m_ArrayCase[i, j] == 0) return false;
			}
			return true;
		}
	}
}
