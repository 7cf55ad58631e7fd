/*
 * Quiz cards for writing a target digit. ScCardBase holds the digit and background image and
 * raises reset, success and failure events, with FinishedDraw and FailedDraw passing the image to
 * subscribers. ScCardDraw hands a letter from NbDrawLetterBk to its NbrDrawMgr, drives it every
 * frame and reports success once it is complete. ScCardReco takes strokes from a child
 * ScDigitRecorder, normalises them with PointCloudOp, runs NbrRecoMgr and counts down tries until
 * success or failure.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TalreLin.School.Utilities;


namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class ScCardBase: MonoBehaviour
	{
		public delegate void ResetEventType();
		public delegate void EndDrawEventType(Image _BGCard);
		public event ResetEventType ResetEvent;
		public event EndDrawEventType EndDrawCardEvent;
		public event EndDrawEventType EndFailCardEvent;
		
		[Inject]
		protected IColorBundle colorBundle;
		
		public int m_NumberTarget;
		public Image m_BGImage;
		
		/// <summary>
		/// Invokes every handler added through AddToReset; with none attached it only logs.
		/// </summary>
		public void Reset ()
		{
			if (ResetEvent != null) {
				ResetEvent ();
			} else {
				Debug.Log ("ResetEvent empty");
			}
		}
		
		public void AddToReset (ResetEventType _Func)
		{
			ResetEvent += _Func;
		}



        /// <summary>
        /// Only subclasses can signal the result; subscribers receive m_BGImage.
        /// </summary>
        protected void FinishedDraw ()
		{
			if (EndDrawCardEvent != null) {
				EndDrawCardEvent (m_BGImage);
			} else {
				Debug.Log ("EndDrawCardEvent empty");
			}
		}
		
		protected void FailedDraw ()
		{
			if (EndFailCardEvent != null) {
				EndFailCardEvent (m_BGImage);
			} else {
				Debug.Log ("EndFailCardEvent empty");
			}
		}
	}

    public class ScCardDraw : ScCardBase
	{
		public NbrDrawMgr m_DrawArea;
		public float m_Sensitivity = 0.2f;
		public float m_TutorDist;
		public float m_FingerDist;
		/// <summary>
		/// Set after the first completion so FinishedDraw fires once per attempt; StartWriting
		/// clears it.
		/// </summary>
		private bool m_EndEventTriggered;
		public float m_TutorSize;
		public float m_FingerSize;
		
		void Awake ()
		{
			m_EndEventTriggered = false;
		}
		
		// Use this for initialization
		void Start ()
		{
		
		}
		
		/// <summary>
		/// Fetches the letter for m_NumberTarget with the finger and tutor distances, colours it
		/// from colorBundle keyed by the digit text, starts the tutor and re-arms the completion
		/// latch.
		/// </summary>
		public void StartWriting ()
		{
			NbrDrawLetter letter = NbDrawLetterBk.GetLetter (m_NumberTarget, m_FingerDist, m_TutorDist);
			m_DrawArea.SetLetter (letter, colorBundle.GetColor (m_NumberTarget.ToString (), Color.black), m_NumberTarget, m_TutorSize, m_FingerSize);
			m_DrawArea.StartTutor ();
			m_EndEventTriggered = false;
		}
		
		// Update is called once per frame
		void Update ()
		{
			// The draw area is advanced every frame from here, before IsComplete is checked.
			m_DrawArea.ManualUpdate ();
			if (!m_EndEventTriggered) {
				if (m_DrawArea.IsComplete ()) {
					m_EndEventTriggered = true;
					FinishedDraw ();
				}
			}
			
		}
	}
	
	
    public class ScCardReco : ScCardBase
	{
		private NbrRecoMgr m_Reco;
		/// <summary>
		/// Misses allowed; each miss decrements it, and reaching exactly zero raises
		/// EndFailCardEvent.
		/// </summary>
		public int m_NbTry = 5;
		private ScDigitRecorder m_Recorder;
		public Sprite m_CardBGWrong;
		
		
		void Awake ()
		{
			m_Reco = new NbrRecoMgr ();
		}
		
		// Use this for initialization
		void Start ()
		{
			// Finished recordings from the child recorder go to LanchRecognition.
			m_Recorder = GetComponentInChildren<ScDigitRecorder> ();
			m_Recorder.EndDrawEvent += new ScDigitRecorder.EndDrawingEventType (LanchRecognition);  
			m_Recorder.m_UseAudio = true;
			EndFailCardEvent += delegate(Image img) {
				img.sprite = m_CardBGWrong;
				img.color = Color.white;
				var rtf = img.rectTransform;
				// Shrinks the image to 100x100 about its centre. Example: a 300x200 rect gives
				// corr (100,50), which trims 200 from the width and 100 from the height.
				Vector2 corr = (rtf.rect.size - new Vector2 (100, 100)) * 0.5f;
				rtf.offsetMax = new Vector2 (rtf.offsetMax.x - corr.x, rtf.offsetMax.y - corr.y);   
				rtf.offsetMin = new Vector2 (rtf.offsetMin.x + corr.x, rtf.offsetMin.y + corr.y);
			};
		}
		
		/// <summary>
		/// n is -2 for empty input, -1 when nothing matched, otherwise the matched digit.
		/// </summary>
		private void LanchRecognition (List<List<Vector2>> _LLP)
		{
			bool InvalidRetest = false;
			int n;
			
			if (_LLP.Count == 0) {
				n = -2;
			} else {

                // The larger side of the drawing becomes 1.5 units, centred on the origin, before
                // analysis.
                PointCloudOp.ResizeAndCenter(ref _LLP, 1.5f);
		
                m_Reco.AnalyseLLPnt (_LLP, 0, 1.0f, 3);
				n = m_Reco.m_LetterFound ? NbrRecoLetterBk.Inst.m_LLetter [m_Reco.m_NumLetterFound].GetNum () : -1;
				if (n == m_NumberTarget) {
					// A match on an entry flagged m_IsInverted is treated as a miss below.
					InvalidRetest = NbrRecoLetterBk.Inst.m_LLetter [m_Reco.m_NumLetterFound].m_IsInverted;
					Debug.Log ("Inverted : " + InvalidRetest.ToString ());
				}
			}
			if (n == m_NumberTarget && !InvalidRetest) {
				FinishedDraw ();
			} else {
				// Each miss, empty input included, uses one try; when none remain the card fails,
				// otherwise the recorder is cleared for another attempt.
				m_NbTry--;
				if (m_NbTry == 0) {
					FailedDraw ();
				} else {
					m_Recorder.Reset ();
				}
			}
			
		}
	}
}
