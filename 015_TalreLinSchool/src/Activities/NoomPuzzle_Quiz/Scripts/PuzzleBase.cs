/*
 * Holds a puzzle's pieces under one root object, links each piece back to this puzzle, and reports
 * the puzzle complete when every piece is filled. SetPieces replaces the whole set: it empties the
 * root and re-adds the given pieces. It then moves this object to the centre of the pieces'
 * rendered bounds without moving the pieces, and hides each piece's filled visual.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts {
	public class PuzzleBase : MonoBehaviour{

		public List<PuzzlePieceBase> LPieces { get { return m_LPieces; } }

		[SerializeField] List<PuzzlePieceBase> m_LPieces = new List<PuzzlePieceBase>();
		[SerializeField] GameObject m_RootPieces;

		public Action<PuzzlePieceBase> m_OnPieceFilledPzlP;
		public Action m_OnPieceFilled;

		/// <summary>
		/// A piece already in the list is ignored, so adding it twice neither reparents it nor
		/// relinks it.
		/// </summary>
		public void AddPieces(PuzzlePieceBase _pzlP){
			if(!m_LPieces.Contains(_pzlP)){
				m_LPieces.Add(_pzlP);
				_pzlP.transform.parent = m_RootPieces.transform;
				_pzlP.m_Pzl = this;
			}
		}

		public void AddPieces(List<PuzzlePieceBase> _lpzlP){
			for(int i = 0; i < _lpzlP.Count; i++){
				AddPieces(_lpzlP[i]);
			}
		}

		public void SetTexture(Texture2D _tex){
			for(int i = 0; i < m_LPieces.Count; i++){
				m_LPieces[i].SetTexture(_tex);
			}
		}

		/// <summary>
		/// Pieces are detached before this object moves, so their world positions stay put; they
		/// are then reattached under the root in the same place.
		/// </summary>
		void ReCenter() {
			Bounds _bds = m_RootPieces.BoundsRender();
			for (int i = 0; i < m_LPieces.Count; i++) {
				m_LPieces[i].transform.parent = null;
			}
			transform.position = _bds.center;
			for (int i = 0; i < m_LPieces.Count; i++) {
				m_LPieces[i].transform.parent = m_RootPieces.transform;
			}
		}

		public void SetPieces(List<PuzzlePieceBase> _lP){
			m_RootPieces.ClearAllChild();
			m_LPieces.Clear();
			AddPieces(_lP);
			ReCenter();
			for(int i = 0; i < m_LPieces.Count; i++) m_LPieces[i].RootFiled.SetActive(false);
		}

		public bool IsComplete() {
			// TrueForAll returns true on an empty list, so a puzzle with no pieces counts as
			// complete.
			return m_LPieces.TrueForAll((PzlP) => (PzlP.IsField));
		}
	}
}
