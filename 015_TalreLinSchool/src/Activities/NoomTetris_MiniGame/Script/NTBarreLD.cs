/*
 * Builds falling bars for the tetris-style mini game on the shared grid. It picks a bar kind and
 * size at random, uses the block and expand models, and passes the injected instantiator along.
 * ScNoomTetris calls CreateNewBarre for each new bar and CreateBarreOne for single blocks; the
 * easy, middle and difficult variants give other odds. Every bar created here starts at row 0, and
 * in every shown call at column 4.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script {
	public class NTBarreLD {
		NTGrid m_Grid;
		GameObject m_ModelBlock;
		GameObject m_ModelExpand;
		List<int> m_ListOfRnd = new List<int>();
		IInstantiator instantiator;

		public NTBarreLD(NTGrid _Grid, GameObject _ModelBlock, GameObject _ModelExpand, IInstantiator instantiator) {
			m_Grid = _Grid;
			m_ModelBlock = _ModelBlock;
			m_ModelExpand = _ModelExpand;
			this.instantiator = instantiator;
			Init();
		}

		public void Init() {
		}

		public void FillListOfRandom() {
			m_ListOfRnd.Add(0);
			m_ListOfRnd.Add(0);
			m_ListOfRnd.Add(0);
			m_ListOfRnd.Add(1);
			m_ListOfRnd.Add(1);
			m_ListOfRnd.Add(1);
			m_ListOfRnd.Add(1);
			m_ListOfRnd.Add(1);
			m_ListOfRnd.Add(1);
			m_ListOfRnd.Add(2);
		}

		public NTBarreBase CreateNewBarre() {
			int size;
			bool _OnRight;
			int Level;

			// Integer Random.Range excludes the upper bound, so _Type is 0..10. Values 0 and 1 (2
			// in 11) give a vertical bar of 2..4 blocks, 2 (1 in 11) gives a double bar of 1..4,
			// and 3..10 (8 in 11) give an expand bar.
			int _Type = UnityEngine.Random.Range(0, 11);
			if (_Type <= 1) {
				size = UnityEngine.Random.Range(2, 5);
				return new NTBarreVertical(0, StartJ(size), size, m_ModelBlock, m_Grid, NTColor.GetColorNoom(size), instantiator);
			} else {
				if (_Type == 2) {
					size = UnityEngine.Random.Range(1, 5);
					return new NTBarreDouble(0, StartJ(size), size, m_ModelBlock, m_Grid, NTColor.GetColorNoom(size), instantiator);
				} else {
					// The exclusive upper bound for the expand size grows with the score. At score
					// 0 Level is 4, so the size is 2 or 3; from score 2 Level is capped at 6,
					// giving sizes 2..5.
					Level = Mathf.Min(ScNoomTetris.Inst.m_ResultCounter + 4, 6);
					size = UnityEngine.Random.Range(2, Level);
					// Range(1,3) yields 1 or 2, so each side has an even chance.
					_OnRight = UnityEngine.Random.Range(1, 3) == 1;
					return new NTBarreExpand(0, 4, size, _OnRight, m_ModelBlock, m_ModelExpand, m_Grid, NTColor.GetColorNoom(size), instantiator);
				}
			}
		}

		public NTBarreBase CreateBarreOne(int i, int j) {
			return new NTBarreBase(i, j, 1, m_ModelBlock, m_Grid, NTColor.GetColorNoom(1), instantiator);
		}

		//****************** BEGIN SPECIAL PART ************************
		public NTBarreBase CreateNewEasyBarre() {
			int size;
			// _Rand is 1..10. Values 1-3 give size 1 (30%), 4-5 size 2 (20%), 6-7 size 3 (20%), 8
			// size 4 (10%) and 9-10 size 5 (20%).
			int _Rand = UnityEngine.Random.Range(1, 11);
			if (_Rand <= 3) {
				size = 1;
			} else {
				if (_Rand < 6) {
					size = 2;
				} else {
					if (_Rand < 8) {
						size = 3;
					} else {
						if (_Rand < 9) {
							size = 4;
						} else {
							size = 5;
						}
					}
				}
			}
			return new NTBarreVertical(0, StartJ(size), size, m_ModelBlock, m_Grid, NTColor.GetColorNoom(size), instantiator);
		}

		public NTBarreBase CreateNewMiddleBarre() {
			// size is 1..5. _Rand is 0..6: 0-1 give a plain bar, 2-3 a double bar and 4-6 an
			// expand bar.
			int size = UnityEngine.Random.Range(1, 6);
			bool _OnRight = UnityEngine.Random.Range(1, 3) == 1;
			int _Rand = UnityEngine.Random.Range(0, 7);
			if (_Rand < 2) return new NTBarreBase(0, StartJ(size), size, m_ModelBlock, m_Grid, NTColor.GetColorNoom(size), instantiator);
			if (_Rand < 4) return new NTBarreDouble(0, StartJ(size), size, m_ModelBlock, m_Grid, NTColor.GetColorNoom(size), instantiator);
			return new NTBarreExpand(0, StartJ(size), size, _OnRight, m_ModelBlock, m_ModelExpand, m_Grid, NTColor.GetColorNoom(size), instantiator);
		}

		public NTBarreBase CreateNewDifficultBarre() {
			// size is 5 or 6, and _Rand 0..3 splits evenly between a plain bar and an expand bar.
			int size = UnityEngine.Random.Range(5, 7);
			bool _OnRight = UnityEngine.Random.Range(1, 3) == 1;
			int _Rand = UnityEngine.Random.Range(0, 4);
			if (_Rand < 2) return new NTBarreBase(0, StartJ(size), size, m_ModelBlock, m_Grid, NTColor.GetColorNoom(size), instantiator);
			return new NTBarreExpand(0, StartJ(size), size, _OnRight, m_ModelBlock, m_ModelExpand, m_Grid, NTColor.GetColorNoom(size), instantiator);
		}

		/// <summary>
		/// Sizes up to 6 start at column 4; a larger size starts at 10 - size, so size 8 starts at
		/// column 2.
		/// </summary>
		int StartJ(int size) {
			if (size <= 6) return 4;
			return 10 - size;
		}
	}
}
