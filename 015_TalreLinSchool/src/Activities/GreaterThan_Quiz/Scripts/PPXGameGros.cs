/*
 * Runs a find-the-biggest-shape game over three fixed levels. Each round generates shapes from one
 * texture, shrinks every shape but the last and enlarges the last, which alone is wired to Right.
 * Right answers are counted per level, and reaching the level's target advances the level. After
 * the last level the outer game moves on through NextGame.
 */
namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts{
	using System.Collections.Generic;
	using TalreLin.School.Core.Activities;
	using UnityEngine;
	using System;
	using VALROVIA.Core.Math;
	using TalreLin.School.Core.Menus.ErrorFeedback;

	public class PPXGameGros : PPXGameBase {

		public List<Texture2D> m_LTexShape=new List<Texture2D>();
		public ShapeGenerator m_SG;
		public GameObject m_RightAnswer;
		public int m_GoodAnswer;
		private int m_Step = 0;
		public GameObject m_Tips,m_Bck1,m_Bck2;
		public GameObject m_HandTuto;
		private List<PPXGrosProg> m_LProg=new List<PPXGrosProg>();

		internal struct PPXGrosProg
		{
			public int m_NbrMin;
			public int m_NbrMax;
			public bool m_Tips;
			public int m_RightCount;
		}

		protected override void StartInternal ()
		{
			
		}
		/// <summary>
		/// ComputeProg and m_Step must be set before GenerateShapesGrosGame reads m_LProg[m_Step].
		/// After 2 seconds a hand tutorial points at the right shape of the first round.
		/// </summary>
		public override void StartPPXGame()
		{	
			ComputeProg();
			m_Step = 0;
			base.StartPPXGame ();
			
			GenerateShapesGrosGame();

			actionManager.Add (ActTips ());

			ActionSerie actT = new ActionSerie ();
			actT.AddAction (new ActionWait (2.0f));
			actT.AddAction (new ActionTutoClicTch (m_HandTuto, m_RightAnswer.GetComponent<Touchable>()));
			actionManager.Add (actT);
		}
		/// <summary>
		/// Clearing the action manager also stops the looping background rotation and any pending
		/// tutorial or bounce.
		/// </summary>
		public override void StopPPXGame()
		{
			base.StopPPXGame ();
			ShowTips (false);
			m_SG.Destroy ();

			actionManager.Clear ();
		}
		/// <summary>
		/// A wrong tap resets the count to 0, so each level needs its right answers in a row.
		/// </summary>
		private void Wrong(Touchable _tch)
		{
			ErrorNotifier.Notify();
			m_GoodAnswer = 0;
			PouetObj (_tch);
			m_GoodAnswer = Mathf.Max(0,m_GoodAnswer-1);
		}
		private void Right(Touchable _tch)
		{
			m_GoodAnswer++;
			List<string> laSound = new List<string>() { "yeah_01", "yeah_03", "yeah_03" };
			string sound = laSound[UnityEngine.Random.Range(0, laSound.Count)];
			SoundMgr.PlaySoundOnCam("Sounds/"+sound, 1.0f);
			// Shape colliders are switched off, and UpdateProgression runs only after the bounce
			// finishes.
			m_SG.ActiveCollider(false);
			ActionSerie actSerie = new ActionSerie ();
			actSerie.AddAction (PouetObj_LL (_tch));
			actSerie.AddAction (UpdateProgression);
			actionManager.Add (actSerie);
		}

		/// <summary>
		/// For example, on level 2 (m_RightCount 3) the third right answer in a row moves to level
		/// 3. After level 3 control passes to NextGame; otherwise a fresh set of shapes is made.
		/// </summary>
		private void UpdateProgression()
		{
			if(m_GoodAnswer>=m_LProg[m_Step].m_RightCount)
			{
				m_GoodAnswer = 0;
				m_Step++;
				if (m_Step > m_LProg.Count - 1) 
				{
					m_PPXGame.NextGame ();
				}else{
					GenerateShapesGrosGame ();
				}
			}else{
				GenerateShapesGrosGame();
			}
		}
		int IdxShape = 0;
		public void GenerateShapesGrosGame()
		{
			// The index is incremented before use, so the first round uses texture 1 (or 0 with a
			// single texture) and later rounds cycle through the list.
			IdxShape++;
			IdxShape %= m_LTexShape.Count;
			m_SG.m_NbrMinToGenerate = m_LProg [m_Step].m_NbrMin;
			m_SG.m_NbrMaxToGenerate = m_LProg [m_Step].m_NbrMax;
			Texture2D tex2DSelected =m_LTexShape[IdxShape];
			m_SG.GenerateShapes (new Texture2D[]{ tex2DSelected });
			Vector3 scale3d = Vector3.zero;
			// The loop stops before the last shape: every other shape shrinks to 0.3–0.8 of its
			// scale and counts as wrong, while the last grows by 1.8 and becomes m_RightAnswer.
			for(int c=0;c<m_SG.m_LShape.Count-1;c++)
			{
				scale3d = m_SG.m_LShape[c].transform.localScale;
				m_SG.m_LShape[c].GetComponent<Touchable>().m_TouchUpTch += Wrong;
				m_SG.m_LShape[c].transform.localScale = scale3d  * (UnityEngine.Random.Range(0.3f,0.8f));
			}
			int last = m_SG.m_LShape.Count-1;
			scale3d = m_SG.m_LShape[last].transform.localScale;
			m_SG.m_LShape[last].GetComponent<Touchable>().m_TouchUpTch += Right;
			m_SG.m_LShape[last].transform.localScale = scale3d  * 1.8f;
			m_RightAnswer = m_SG.m_LShape [last];
			m_SG.ComputeLPos ();
			// Tips show only on the first two levels.
			if (m_LProg [m_Step].m_Tips) {
				ShowTips (true);
				ComputeTips ();
			}else{
				ShowTips (false);	
			}
		}
		private void ShowTips(bool _value)
		{
			m_Tips.SetActive (_value);
		}
		private void ComputeTips()
		{
			if (m_RightAnswer != null) {
				Vector3 pos = m_RightAnswer.transform.position;
				pos.z += 1.0f;
				Vector3 scale3d = Vector3.one * 2.0f;
				m_Tips.transform.position = pos;
				m_Tips.transform.localScale = scale3d;
			}

		}
		/// <summary>
		/// Loops forever: over 10 seconds m_Bck1 turns from 0 to 360 degrees about z while m_Bck2
		/// turns the opposite way.
		/// </summary>
		private ActionBase ActTips()
		{
			ActionSerie actS = new ActionSerie();
			actS.m_IsLooping = true;
			ActionInterpolate ActInt = new ActionInterpolate (Ease.Linear, 0, 360.0f, 10);
			ActInt.m_UpdateValue += delegate {
				m_Bck1.transform.rotation = Quaternion.Euler(0,0,ActInt.GetValue ());
				m_Bck2.transform.rotation = Quaternion.Euler(0,0,ActInt.GetValue ()*-1);
			};
			actS.AddAction (ActInt);
			return actS;
		}
		/// <summary>
		/// Scales the object up by 1.5 and back, 0.3 s each with BackOut easing, with its
		/// BoxCollider disabled meanwhile. The null checks let the series finish if the object is
		/// destroyed during the animation.
		/// </summary>
		private ActionBase PouetObj_LL(Touchable _Obj)
		{
			ActionSerie actS = new ActionSerie ();
			Vector3 baseScale = _Obj.transform.localScale;
			Vector3 endScale = _Obj.transform.localScale *1.5f ;
			BoxCollider Col = _Obj.gameObject.GetComponent<BoxCollider>();
			ActionInterpolateVec3 ActInt = new ActionInterpolateVec3 (Ease.BackOut, baseScale, endScale, 0.3f);
			ActInt.m_UpdateValue += delegate {
				if (_Obj != null) {
					_Obj.transform.localScale = ActInt.GetValue ();
				}
			};

			ActionInterpolateVec3 ActIntBack = new ActionInterpolateVec3 (Ease.BackOut, endScale, baseScale, 0.3f);
			ActIntBack.m_UpdateValue += delegate {
				if (_Obj != null) {
					_Obj.transform.localScale = ActIntBack.GetValue ();
				}
			};
			actS.AddAction (delegate {
				if (Col != null) {
					Col.enabled = false;
				}
			});
			actS.AddAction (ActInt);
			actS.AddAction (ActIntBack);
			actS.AddAction (delegate {
				if (Col != null) {
					Col.enabled = true;
				}
			});
			return actS;
		}
		private void PouetObj(Touchable _Obj)
		{
			actionManager.Add (PouetObj_LL (_Obj));
		}
		/// <summary>
		/// Levels in order: 1–2 shapes needing 1 right answer with tips, 2–4 shapes needing 3 with
		/// tips, and 3–7 shapes needing 4 without tips.
		/// </summary>
		private void ComputeProg()
		{
			m_LProg.Clear ();
			PPXGrosProg ele;
			ele.m_NbrMin = 1;
			ele.m_NbrMax = 2;
			ele.m_RightCount = 1;
			ele.m_Tips = true;
			PPXGrosProg ele2;
			ele2.m_NbrMin = 2;
			ele2.m_NbrMax = 4;
			ele2.m_RightCount = 3;
			ele2.m_Tips = true;
			PPXGrosProg ele3;
			ele3.m_NbrMin = 3;
			ele3.m_NbrMax = 7;
			ele3.m_RightCount = 4;
			ele3.m_Tips = false;
			m_LProg.Add (ele);
			m_LProg.Add (ele2);
			m_LProg.Add (ele3);
		}
	}
}
