/*
 * Collects touch strokes while the player writes, tags each stroke with the tray or transfo it
 * first crosses, and recognises what was written once writing pauses. Update, called each frame,
 * records points from MultiTouchMgr states. After release plus m_DelayAfterWrite seconds,
 * DoAnalyse splits the strokes into runs sharing a tray. DoOneAnalyse then judges each run: a
 * transfo accepts only a "1", detected from stroke direction, while other trays go through the
 * shared NbrRecoMgr. Recognised values land in m_LRecoInfo, and rejections call
 * BkBasket2.AddFalseAnswer. OnGUI draws the strokes and any morph animation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Basket {
	public class BkDrawReco {

		MultiTouchMgr m_TouchMgr;

		/// <summary>
		/// One list of world points per stroke, index-aligned with m_LTrayWhereIsDrawing.
		/// </summary>
		List<List<Vector2>> m_LLPnt = new List<List<Vector2>> ();

		int m_CurrentList;

		float m_LastTimeWrite;
		/// <summary>
		/// Points are divided by m_Scale before analysis, and the minimum spacing between recorded
		/// points is multiplied by it.
		/// </summary>
		float m_Scale = 1f;
		float m_DelayAfterWrite = 1.5f;
		float m_MorphDuration = 1f;
		float m_DurationAfterMorph = 1f;

		bool m_WritingHasStarted;

		/// <summary>
		/// Per-stroke tray; it stays null until the stroke is dragged over a tray in WaitForReco.
		/// </summary>
		List<BkTrayBase> m_LTrayWhereIsDrawing = new List<BkTrayBase>();


		bool m_UseMorphing;

		bool m_UseMorphingForInversed;

		public class RecoInfo
		{
			public int m_Value;

			public string m_Name;

			public BkTrayBase m_Tray;



		}

		public List<RecoInfo> m_LRecoInfo = new List<RecoInfo> ();


		public Color m_DrawingColor = Color.blue;

		bool m_IsMorphing;

		NbrMorphMgr m_Morph;

		/// <summary>
		/// Static, so every instance shares one recogniser.
		/// </summary>
		static NbrRecoMgr m_Reco = new NbrRecoMgr ();

		public BkDrawReco(MultiTouchMgr _TouchMgr)
		{
			m_TouchMgr = _TouchMgr;
		}


		/// <summary>
		/// m_Morph is created only when a morphing flag is set, and OnGUI and DoOneAnalyse use it
		/// under those same flags.
		/// </summary>
		public void Start(bool _UseMorphing, bool _UseMorphingForInversed)
		{
			m_UseMorphing = _UseMorphing;
			m_UseMorphingForInversed = _UseMorphingForInversed;

			if (m_UseMorphing || m_UseMorphingForInversed)
			{
				m_Morph = new NbrMorphMgr ();
			}

		}

		public bool Update()
		{
			bool returnvalue = false;

			Vector2 CurrentPnt = Camera.main.ScreenToWorldPoint (Input.mousePosition);

			int NbPnt = CountNbPntInList ();

			// Caps the points across all strokes. Once 300 are stored, presses start no new stroke
			// and drags add nothing.
			int MaxNbPnt = 300;

			if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown && NbPnt < MaxNbPnt ) {

				m_WritingHasStarted = true;
				m_LLPnt.Add (new List<Vector2> ());

				m_CurrentList = m_LLPnt.Count - 1;

				m_LLPnt [m_CurrentList].Add (CurrentPnt);

				m_LTrayWhereIsDrawing.Add (null);
			}

			if (m_WritingHasStarted && m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag) 
			{
				if (m_LLPnt.Count > 0 && NbPnt < MaxNbPnt) 
				{
					Vector2 pntToTest = m_LLPnt [m_CurrentList] [m_LLPnt [m_CurrentList].Count - 1];

					// Skips points closer than 0.2 × m_Scale to the previous one, so at scale 1 a
					// 0.15 move is ignored.
					if (Vector2.Distance (CurrentPnt, pntToTest) > 0.2f * m_Scale) {
						m_LLPnt [m_CurrentList].Add (CurrentPnt);
					}
				}

				// Refreshed on every drag frame, even when no point was added, which pushes
				// analysis back.
				m_LastTimeWrite = Time.time;
			}

			// A stroke's tray is fixed at the first drag point over a WaitForReco tray. Later
			// trays crossed by that stroke are ignored.
			if (m_WritingHasStarted && m_LTrayWhereIsDrawing [m_CurrentList] == null && (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag )) 
			{
				BkTrayBase _tray = FindTray (CurrentPnt);
				if (_tray != null && _tray.m_AnswerState == BkTrayBase.AnswerState.WaitForReco && m_LTrayWhereIsDrawing [m_CurrentList] == null) {
					m_LTrayWhereIsDrawing [m_CurrentList] = FindTray (CurrentPnt);
				}
			}

			// When we finish to write we put the last pnt
			if (m_WritingHasStarted && m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp && m_LLPnt.Count>0 && NbPnt < MaxNbPnt) {

				List < Vector2 > _List = m_LLPnt [m_CurrentList];

				if (_List.Count > 0) {

					Vector2 pntToTest = _List [_List.Count - 1];

					if (Vector2.Distance (CurrentPnt, pntToTest) > 0.2f * m_Scale) {

						BkTrayBase _tray = FindTray_ReturnNull (CurrentPnt);

						// The release point is appended only when it is off every tray, or over
						// one in NoAnswerHere or WaitForReco.
						if (_tray == null || (_tray.m_AnswerState == BkTrayBase.AnswerState.NoAnswerHere || _tray.m_AnswerState == BkTrayBase.AnswerState.WaitForReco)) {
							m_LLPnt [m_CurrentList].Add (CurrentPnt);
						}

					}
				}
			}

			// If we release a too short drawing on a tray we add a wrong answer
			if (m_WritingHasStarted && m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp && m_LLPnt.Count > 0 )
			{

				// Releasing a stroke of fewer than 3 points over any tray counts as a wrong
				// answer, even past the point cap.
				if (m_LLPnt [m_CurrentList].Count < 3 && FindTray_ReturnNull (CurrentPnt) != null) {

					BkBasket2.Inst.AddFalseAnswer ();

				}

			}

			// Analysis waits until the touch is neither dragging nor stationary, the current
			// stroke has a tray, and the delay has passed. With the last write at 4.0, it fires
			// after 5.5. Clear then discards every stroke.
			if (m_TouchMgr.CurrentState != MultiTouchMgr.TouchState.Drag && m_TouchMgr.CurrentState != MultiTouchMgr.TouchState.Stationnary && m_WritingHasStarted && m_LTrayWhereIsDrawing [m_CurrentList] != null) 
			{
				if (Time.time > m_LastTimeWrite + m_DelayAfterWrite) 
				{
					returnvalue = DoAnalyse ();

					Clear ();
				}
			}


			// While morphing, Update returns true only on the frame ManualUpdate reports the morph
			// finished. Any recognition result from this frame is reported through that path
			// instead.
			if (m_IsMorphing) {

				if (m_Morph == null) {
					return false;
				} 
				else if (m_Morph.IsMorphing) {
					m_IsMorphing = ! m_Morph.ManualUpdate ();

					return ! m_IsMorphing;

				} 
				else {
					return false;
				}

			} else {

				return returnvalue;

			}
		}

		/// <summary>
		/// Return whether the position is in a chest or in a transfo
		/// </summary>
		/// <param name="Pos">Position.</param>
		public bool IsInOneTray(Vector3 Pos)
		{
			// Transfos are tested before chests, and FindTray and FindTray_ReturnNull use the same
			// order.
			if (BkLevel.Inst.m_TransfoMgr.IsInOneTransfo (Pos)) {
				return true;
			}
			else  {
				return BkLevel.Inst.m_TrayMgr.IsInOneChest (Pos);
			}
				
		}

		public BkTrayBase FindTray(Vector3 Pos)
		{
			BkTrayBase _tray = BkLevel.Inst.m_TransfoMgr.FindTransfo (Pos);
			if (_tray != null) {
				return _tray;
			} else {
				return BkLevel.Inst.m_TrayMgr.FindTray (Pos);
			}
		}

		/// <summary>
		/// Find the tray
		/// </summary>
		/// <param name="Pos">Position.</param>
		public BkTrayBase FindTray_ReturnNull(Vector3 Pos)
		{
			var trayToFind = BkLevel.Inst.m_TransfoMgr.FindTransfo (Pos);

			if (trayToFind != null) {
				return trayToFind;
			} else {
				return BkLevel.Inst.m_TrayMgr.FindTray_ReturnNull (Pos);
			}
		}

		public void Clear()
		{
			m_WritingHasStarted = false;
			m_LLPnt.Clear ();
			m_LTrayWhereIsDrawing.Clear ();
		}

		public int CountNbPntInList()
		{
			int cmpt = 0;
			for (int i = 0; i < m_LLPnt.Count; i++) {
				cmpt += m_LLPnt [i].Count;
			}

			return cmpt;
		}

		// Important note : please verify if there is at least 1 pnt in the first time that this code call
		public bool DoAnalyse()
		{
			int startInList = 0;
			int endInList = 0;

			bool returnedValue = false;

			m_LRecoInfo.Clear ();

			while (startInList < m_LLPnt.Count) {
				returnedValue |= DoOneAnalyse (startInList, ref endInList);
				startInList = endInList;
			}

			return returnedValue;
		}

		BkTrayBase FindPartOfListInSameTray(int _startInList, ref int _endInList)
		{
			// A run continues while consecutive strokes carry the same tray reference, nulls
			// included.
			BkTrayBase currentTray = m_LTrayWhereIsDrawing [_startInList];

			_endInList = _startInList + 1;

			while (_endInList < m_LTrayWhereIsDrawing.Count) {
				if (currentTray != m_LTrayWhereIsDrawing [_endInList]) {
					break;
				} else {
					_endInList++;
				}
			}

			return currentTray;
		}

		List<List<Vector2>> FormatListOfPnt(int _startInList, int _endInList, ref int countPnt)
		{
			countPnt = 0;


			List<List<Vector2>> returnList = new List<List<Vector2>> ();

			for (int i = _startInList; i < _endInList; i++) {

				List < Vector2 > newList = new List<Vector2> ();


				for (int j = 0; j < m_LLPnt [i].Count; j++) {

					Vector2 currentPnt = m_LLPnt [i] [j] / m_Scale;
					countPnt++;
					newList.Add (currentPnt);
				}

				returnList.Add (newList);

			}

			return returnList;

		}

		public bool DoOneAnalyse(int _startInList, ref int _endInList)
		{
			int countPnt = 0;
			BkTrayBase currentTray = FindPartOfListInSameTray (_startInList, ref _endInList);

			// Runs with no tray, or whose tray is in WaitForRecoHelp or Done, are skipped.
			if (currentTray == null || currentTray.m_AnswerState == BkTrayBase.AnswerState.WaitForRecoHelp || currentTray.m_AnswerState == BkTrayBase.AnswerState.Done ) 
			{
				return false;
			}
			List<List<Vector2>> LLPnt = FormatListOfPnt (_startInList, _endInList, ref countPnt);

			// A run with a single point is never analysed.
			if (countPnt > 1) {

				if (currentTray is BkTransfo2) {

					// Only the last stroke of the run is examined, and more than 10 points rejects
					// it.
					List<Vector2> _toTest = LLPnt [LLPnt.Count - 1];

					bool isTooLong = _toTest.Count > 10;

					Vector2 deltaLastFirst = _toTest [_toTest.Count - 1] - _toTest [0];

					// Reads as a "1" when the stroke goes down more than sideways, that is dy < 0
					// and dy < -|dx|. (0.1, -1) passes, while (-1, -0.5) fails.
					bool isTransfo1 = !isTooLong && deltaLastFirst.y < 0f && deltaLastFirst.y < (deltaLastFirst.x < 0f ? deltaLastFirst.x : -deltaLastFirst.x);

					if (!isTransfo1 && !isTooLong) {

						// Otherwise the test is retried from the stroke's highest point, first
						// towards the first point and then towards the last, so a short upward
						// lead-in is still accepted.
						Vector2 highestPnt = _toTest [0];

						for (int i = 1; i < _toTest.Count; i++) {
							if (_toTest [i].y > highestPnt.y) {
								highestPnt = _toTest [i];
							}
						}

						deltaLastFirst = _toTest [0] - highestPnt;

						if (highestPnt != _toTest [_toTest.Count - 1]) {

							isTransfo1 = deltaLastFirst.y < 0f && deltaLastFirst.y < (deltaLastFirst.x < 0f ? deltaLastFirst.x : -deltaLastFirst.x);

							if (!isTransfo1) {
								deltaLastFirst = _toTest [_toTest.Count - 1] - highestPnt;
								isTransfo1 = deltaLastFirst.y < 0f && deltaLastFirst.y < (deltaLastFirst.x < 0f ? deltaLastFirst.x : -deltaLastFirst.x);
							}
						}
					}

					if (isTransfo1) {

						RecoInfo _new = new RecoInfo ();
						_new.m_Value = 1;
						_new.m_Name = "1";
						_new.m_Tray = currentTray;

						m_LRecoInfo.Add (_new);

						return true;

					} else {
						BkBasket2.Inst.AddFalseAnswer ();
						return false;
					}

				} 
				else 
				{

					// The bounding box is taken before resizing, so the morph can play at the
					// drawn size and place.
					Rect SaveRect = new Rect ();

					if (m_UseMorphing || m_UseMorphingForInversed) {
						SaveRect = LLPntUtil.GetBoundingBox (LLPnt);
					}

					// Scale the drawing if necessary
					LLPntUtil.ResizeAndCenterLLP (ref LLPnt, 1.5f);

					// try to reco
					m_Reco.AnalyseLLPnt (LLPnt, 0, 1f, 3);

					if (m_Reco.m_LetterFound) {

						RecoInfo _new = new RecoInfo ();

						_new.m_Name = NbrRecoLetterBk.Inst.m_LLetter [m_Reco.m_NumLetterFound].m_Name;

						// Names ending in "Inv" are never added to m_LRecoInfo and make this run
						// return false, though they may still morph.
						bool isInversed = _new.m_Name.EndsWith ("Inv");

						if (!isInversed) {

							_new.m_Value = NbrRecoLetterBk.Inst.m_LLetter [m_Reco.m_NumLetterFound].GetNum ();
							_new.m_Tray = currentTray;

							m_LRecoInfo.Add (_new);
						}

						if (m_UseMorphing || (isInversed && m_UseMorphingForInversed)) {
							m_Morph.StartMorph (m_Reco.m_MaxHypoKRM, SaveRect, m_MorphDuration, m_DurationAfterMorph);
							m_IsMorphing = true;
						}

						return !isInversed;
					} else {
						BkSoundMgr.Inst.PlaySound ("RecoUnknown", 0.2f);

						// An unrecognised drawing counts as a wrong answer only on a BkTrayChest.
						if (currentTray is BkTrayChest) {
							BkBasket2.Inst.AddFalseAnswer ();
						}
					}
				}
			}


			return false;
		}

		public void OnGUI()
		{
			for (int indexList = 0; indexList < m_LLPnt.Count; indexList++) {
				List<Vector2> SaveList = m_LLPnt [indexList];

				// Strokes are drawn only while their tray waits for recognition. The y is flipped
				// because GUI coordinates start at the top of the screen.
				if (m_LTrayWhereIsDrawing[indexList] != null && m_LTrayWhereIsDrawing[indexList].m_AnswerState == BkTrayBase.AnswerState.WaitForReco) {

					for (int i = 0; i < SaveList.Count - 1; i++) {
						Vector2 First = Camera.main.WorldToScreenPoint (SaveList [i]);
						Vector2 Second = Camera.main.WorldToScreenPoint (SaveList [i + 1]);

						First.y = Screen.height - First.y;
						Second.y = Screen.height - Second.y;

						NbrRecoGUIDraw.DrawLine (First, Second, 5f, m_DrawingColor);
						
					}
				}
			}

			if (m_UseMorphing || m_UseMorphingForInversed) {

				// Reading m_Morph here relies on Start having created it under the same flags.
				if (m_Morph.IsMorphing) {

					for (int indexList = 0; indexList < m_Morph.MorphedFeatures.Count; indexList++) {

						List<NbrRecoPnt> SaveList = m_Morph.MorphedFeatures [indexList].m_LPnt;

						for (int i = 0; i < SaveList.Count - 1; i++) {
							Vector2 First = Camera.main.WorldToScreenPoint (SaveList [i]);
							Vector2 Second = Camera.main.WorldToScreenPoint (SaveList [i + 1]);

							First.y = Screen.height - First.y;
							Second.y = Screen.height - Second.y;

							NbrRecoGUIDraw.DrawLine (First, Second, 5f, m_DrawingColor);
						} 

					} 
				}
			}
		}

	}
}
