/*
 * Runs one tetris-style game. It owns the grid, the list of live bars, the score and the UI, and
 * exposes itself through the static Inst used by blocks, buttons and the bar factory. Update runs
 * a small state machine: while Playing it moves all bars and removes empty ones, and once nothing
 * moves it clears complete rows and spawns the next bar after a short delay. If a new bar cannot
 * move down one row at spawn, the end screen is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script {
	public class ScNoomTetris : MonoBehaviour {
		[Inject] IInstantiator instantiator;
		public static ScNoomTetris Inst;

		public NTGrid m_Grid;
		public GameObject m_GridModel;
		public GameObject m_ModelBlock;
		public GameObject m_ModelExpand;

		public Text m_TextCounter;
		public Text m_TextCounterRecord1;

		public Button m_ButtonStart;
		public Button m_ButtonRotate;

		List<NTBarreBase> m_LBarre = new List<NTBarreBase>();

		NTBarreBase m_CurrentBarre;

		public Text m_TextCounterWin;
		public Text m_TextCounterRecord;

		enum State {
			NoBarre,
			Playing,
			WaitForNext
		};
		State m_State;

		bool m_Pause;
		public int m_ResultCounter;
		public int m_BestResultCounter;
		float m_TimeLastDestroy;
		float m_TimeStartWaitForNext;
		float m_TimeBlockCreation;

		NTBarreLD m_NTBarreBank;
		// Use this for initialization
		void Start() {
			// Inst is set in Start, so anything that reads it before then gets null.
			Inst = this;
			m_GridModel.SetActive(false);
			m_ModelBlock.SetActive(false);
			m_ModelExpand.SetActive(false);
			Init();
		}

		void Init() {
			// 17 rows and 10 columns, passed as the grid's width and height.
			m_Grid = new NTGrid(17, 10, m_GridModel);
			m_ResultCounter = 0;
			m_State = State.NoBarre;
			m_NTBarreBank = new NTBarreLD(m_Grid, m_ModelBlock, m_ModelExpand, instantiator);
			// The first bar cannot appear until half a second after Init.
			m_TimeBlockCreation = Time.time + 0.5f;
		}

		public void Clear() {
			m_ResultCounter = 0;
			m_TextCounter.text = m_ResultCounter.ToString();

			// Clear leaves the game paused with the start button shown; Play resumes it.
			m_Pause = true;
			m_Grid.ClearArrayCase();

			m_NTBarreBank.Init();
			for (int i = 0; i < m_LBarre.Count; i++)
				m_LBarre[i].ClearAll();

			m_ButtonStart.gameObject.SetActive(true);
			m_TimeBlockCreation = Time.time + 0.5f;
			m_TextCounterWin.transform.parent.gameObject.SetActive(false);
			m_TextCounterRecord.transform.parent.gameObject.SetActive(false);
		}

		public void Play() {
			// A bar is created only when none exists yet, so resuming after a pause continues the
			// current bar.
			if (m_State == State.NoBarre) NewBarre();
			m_ButtonStart.gameObject.SetActive(false);
			m_Pause = false;
		}

		public void Pause() {
			if (!m_Pause) {
				m_Pause = true;
				m_ButtonStart.gameObject.SetActive(true);
			}
		}

		// Update is called once per frame
		void Update() {
			if (m_Pause) return;
			// In the editor, holding A forces the end screen.
			if (Application.isEditor && Input.GetKey(KeyCode.A)) EndOfGame();

			if (m_State == State.Playing) {
				if (GetCurrentBarre() != null) m_ButtonRotate.gameObject.SetActive(GetCurrentBarre() is NTBarreExpand);
				for (int i = 0; i < m_LBarre.Count; i++) {
					m_LBarre[i].UpdateMovement();
				}
				// At most one empty bar is removed per frame, and the break avoids walking a list
				// that RemoveAt has just shifted.
				for (int i = 0; i < m_LBarre.Count; i++) {
					if (m_LBarre[i].IsEmpty()) {
						m_LBarre[i].ClearGrid();
						m_LBarre.RemoveAt(i);
						break;
					}
				}
				// Settling is not checked until 0.3 s after the last row destruction, which gives
				// blocks freed by it time to start moving.
				if (Time.time > m_TimeLastDestroy + 0.3f) {
					bool _IsBarMoving = false;
					for (int i = 0; i < m_LBarre.Count; i++) {
						_IsBarMoving |= m_LBarre[i].IsMoving();
					}
					if (!_IsBarMoving && Time.time > m_TimeBlockCreation) {
						m_TimeStartWaitForNext = Time.time;
						m_State = State.WaitForNext;
					}
				}
			}
			if (m_State == State.WaitForNext) {
				// For 0.3 seconds rows are tested every frame, and any destruction returns the
				// game to Playing so the remaining blocks fall before the next bar. After that
				// window, the next bar appears once the creation time has passed.
				if (Time.time < m_TimeStartWaitForNext + 0.3f) {
					if (TestLineDestruction())
						m_State = State.Playing;
				}
				else if (Time.time > m_TimeBlockCreation)
					NewBarre();
			}
			m_Grid.ShowGrid();
		}

		void NewBarre() {
			m_CurrentBarre = m_NTBarreBank.CreateNewBarre();
			// IsPossibleMovement(1,0) tests one row further down. If it fails at spawn, the end
			// screen is shown and the game pauses, but the bar is still added.
			if (!m_CurrentBarre.IsPossibleMovement(1, 0)) {
				EndOfGame();
			}
			m_LBarre.Add(m_CurrentBarre);
			m_State = State.Playing;
		}

		void EndOfGame() {
			m_TextCounterWin.text = m_ResultCounter.ToString();
			m_TextCounterRecord.text = m_BestResultCounter.ToString();
			m_TextCounterWin.transform.parent.gameObject.SetActive(true);
			m_TextCounterRecord.transform.parent.gameObject.SetActive(true);
			m_Pause = true;
		}

		public NTBarreBase GetCurrentBarre() {
			return m_CurrentBarre;
		}

		public void CreateBarreOne() {
			// The column is drawn from 1 to height - 2, which leaves out both edge columns; the
			// block starts at row 1 and falls fast.
			int j = UnityEngine.Random.Range(1, m_Grid.m_Height - 1);
			if (m_Grid.IsPositionPossible(1, j, -1)) {
				NTBarreBase _Barre = m_NTBarreBank.CreateBarreOne(1, j);
				_Barre.ReceiveOrderGoFast(true);
				m_LBarre.Add(_Barre);
			}
		}

		bool TestLineDestruction() {
			bool _Destroyed = false;
			// Every complete row is destroyed in one pass, and each one adds a point.
			for (int i = 0; i < m_Grid.m_Width; i++) {
				if (m_Grid.IsGridLineComplete(i)) {
					_Destroyed = true;
					DestroyLine(i);
				}
			}
			return _Destroyed;
		}

		void DestroyLine(int i) {
			m_TimeLastDestroy = Time.time;
			for (int n = 0; n < m_LBarre.Count; n++) {
				m_LBarre[n].DestroyLine(i);
			}
			m_ResultCounter++;
			// The best score is raised whenever the current score passes it.
			if (m_BestResultCounter < m_ResultCounter) m_BestResultCounter = m_ResultCounter;
			m_TextCounter.text = m_ResultCounter.ToString();
			m_TextCounterRecord1.text = m_BestResultCounter.ToString();
		}

		/// <summary>
		/// Delays the next bar until the given time and returns to Playing, so the board is checked
		/// again before the bar spawns.
		/// </summary>
		public void BlockCreationUntil(float _Time) {
			m_TimeBlockCreation = _Time;
			m_State = State.Playing;
		}
	}
}
