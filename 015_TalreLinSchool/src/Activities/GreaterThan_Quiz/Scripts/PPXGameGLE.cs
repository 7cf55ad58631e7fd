/*
 * Runs a comparison quiz: two cards show values, and the player answers by drawing a sign. The
 * sign is read as -1 when the left value is smaller, 0 when equal and 1 when the left is larger.
 * ComputeConfig sets up each round: it stashes or destroys the previous cards, animates the
 * history stack, builds new cards and stores the expected sign in m_RightAnswer. The PacPixMgr
 * hands each drawn sign to SetCurrentPPX, which judges it at once or when its beat ends. A right
 * sign dies and advances the progression through Next; a wrong one explodes and lets the player
 * draw again.
 */
namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts{
	using UnityEngine;
	using TalreLin.School.Core.Tools.Card.Scripts;
	using TalreLin.School.Core.Tools.SignGLE;
	using TalreLin.School.Core.Activities;
	using System.Collections.Generic;
	using System;
	using System.Linq;
	using TalreLin.School.Core.Valuables.Scripts;
	using global::Zenject;
	using VALROVIA.Core.Math;
	using TalreLin.School.Core.Menus.ErrorFeedback;

	/// <summary>
	/// PPX game with comparaison to calcul.
	/// </summary>
	public class PPXGameGLE:PPXGameBase {

		public UnityEngine.GameObject m_CardPrefab;
		public CardVlb m_CardLeft;
		public CardVlb m_CardRight;
		public GameObject m_CdLRoot,m_CdRRoot;
		public PacPix m_CurrentPacPix;
		public PacPixMgr m_PPxMgr;
		public GameObject m_HistoricRoot;
		public PacPixTuto m_PPxTuto;
		[Inject]ValueableBk m_VlbBk;
		private int m_UserAnswer;
		private int m_RightAnswer;
		public GameObject m_ParticleExplosion;
		public int m_ConsecutiveError = 0;
		public int m_StartStep=0;
		public GameObject m_RootPacPix;
		private bool m_IsFinished=false;
		public bool m_KillPacPixBeforeBeat;

		/// <summary>
		/// Must run before any sign arrives: it limits the manager to the three answer signs and
		/// subscribes SetCurrentPPX, then clears the finished flag after the base start.
		/// </summary>
		public override void StartPPXGame()
		{
			m_CdLRoot.SetActive (true);
			m_CdRRoot.SetActive (true);
			m_PPxMgr.enabled = true;
			m_PPxMgr.m_NewRoot = false;
			m_PPxMgr.m_RootPacpix = m_RootPacPix;
			m_PPxMgr.m_LAllowed = new List<int> () { -1, 0,1 };
			m_PPxMgr.m_OnPPXCreated += SetCurrentPPX;
			m_PPxTuto.m_HideOnTouch = true;
			base.StartPPXGame ();
			m_IsFinished = false;
		}

		/// <summary>
		/// Sets the current PP x. front two tiles
		/// </summary>
		public void SetCurrentPPX(PacPix _ppx)
		{
			// Called once per drawn sign, and each new PacPix gets its own death handlers, so its
			// death triggers Next and a cheer.
			m_CurrentPacPix = _ppx;
			m_CurrentPacPix.m_OnDied += Next;
			m_CurrentPacPix.m_OnDied += delegate {
				// "yeah_03" is listed twice, so it plays with a chance of two in three.
				List<string> laSound = new List<string>() { "yeah_01", "yeah_03", "yeah_03" };
				string sound = laSound[UnityEngine.Random.Range(0, laSound.Count)];
				SoundMgr.PlaySoundOnCam("Sounds/"+sound, 0.4f);
			};
			
			m_UserAnswer = (int)m_CurrentPacPix.CurrentSign;
			// The manager stays disabled while this sign is judged; only WrongResult or
			// ComputeConfig turn it back on.
			m_PPxMgr.enabled = false;
			// With m_KillPacPixBeforeBeat a wrong sign fails immediately. Otherwise the sign waits
			// for its beat to end and is judged in TestResult.
			if (!UserAnswearedRight && m_KillPacPixBeforeBeat)
			{
				WrongResult();
			}
			else
			{
				m_CurrentPacPix.m_OnBeatEnd += TestResult;
			}
			StopTuto();
		}

		/// <summary>
		/// Ends a running tutorial once the drawn sign matches the sign the tutorial is showing.
		/// </summary>
		void StopTuto()
		{

			if(m_PPxTuto.IsRunning && m_CurrentPacPix!=null && (int)m_CurrentPacPix.CurrentSign == m_PPxTuto.m_Style)
			{
				m_PPxTuto.Stop();
			}
		}
		/// <summary>
		/// Compares the expected sign with the one read from the current PacPix in SetCurrentPPX.
		/// </summary>
		public bool UserAnswearedRight{
			get{ 
				return m_RightAnswer == m_UserAnswer;
			}
		}
		/// <summary>
		/// Tests the result !.
		/// </summary>
		private void TestResult()
		{
			
			// Die fires the m_OnDied handlers added in SetCurrentPPX, which is how a right answer
			// advances the step.
			if (m_RightAnswer == m_UserAnswer)
			{
				m_CurrentPacPix.Die();
				return;
			}
			WrongResult ();
		}


		/// <summary>
		/// Locks the star bar until the next ComputeConfig unlocks it, destroys the sign and
		/// re-enables the manager so that another sign can be drawn.
		/// </summary>
		private void WrongResult()
		{
			WrongAnswer ();
			m_StarBar.Lock();
			ErrorNotifier.Notify();
			ExplosePPX();
			m_PPxMgr.enabled = true;
			// m_ConsecutiveError is reset only in ComputeConfig. The third wrong sign in a round
			// (3 > 2) therefore starts the tutorial on the right sign, unless one is already
			// running.
			m_ConsecutiveError++;
			if(m_UserAnswer != m_RightAnswer && m_ConsecutiveError>2 && !m_PPxTuto.IsRunning)
			{
				m_PPxTuto.LaunchTuto(m_RightAnswer);
			}
		}
		/// <summary>
		/// Maps a positive sign to the left card, a negative one to the right card and 0 to null.
		/// </summary>
		private CardVlb GetCard(int _v)
		{
			if (_v > 0) {
				return m_CardLeft;
			}
			if (_v < 0) {
				return m_CardRight;
			}
			return null;
		}
		/// <summary>
		/// A correctly answered round is kept: the sign and both cards move under a new
		/// "H_&lt;count&gt;" object at the sign root's position, which is appended to m_History.
		/// Otherwise all three are destroyed, and AddNewCards replaces the cards.
		/// </summary>
		private void StashCurrentEqt()
		{
			if (m_CurrentPacPix != null && m_RightAnswer == m_UserAnswer) {
				GameObject objStash = new GameObject ("H_" + m_History.Count.ToString ());
				objStash.transform.parent = m_HistoricRoot.transform;
				objStash.transform.localScale = UnityEngine.Vector3.one;
				objStash.transform.position = m_PPxMgr.m_RootPacpix.transform.position;
				m_CurrentPacPix.transform.parent = objStash.transform;
				m_CardLeft.transform.parent = objStash.transform;
				m_CardRight.transform.parent = objStash.transform;
				// Only the component is disabled; its GameObject stays in the history stack.
				m_CurrentPacPix.enabled = false;
				m_History.Add (objStash);
				return;
			}
			if (m_CurrentPacPix != null) {
				UnityEngine.Object.Destroy (m_CurrentPacPix.gameObject);
			}
			if (m_CardLeft != null) {
				UnityEngine.Object.Destroy (m_CardLeft.gameObject);
			}
			if (m_CardRight != null) {
				UnityEngine.Object.Destroy (m_CardRight.gameObject);
			}
		}
		private void AddNewCards()
		{
			GameObject cdLeft =  instantiator.InstantiatePrefab (m_CardPrefab);
			cdLeft.transform.parent = m_CdLRoot.transform;
			cdLeft.transform.localPosition = Vector3.zero;
			cdLeft.transform.localScale = Vector3.one;
			m_CardLeft = cdLeft.GetComponent<CardVlb> ();
			GameObject cdRight =  instantiator.InstantiatePrefab (m_CardPrefab);
			cdRight.transform.parent = m_CdRRoot.transform;
			cdRight.transform.localPosition = Vector3.zero;
			cdRight.transform.localScale = Vector3.one;
			m_CardRight = cdRight.GetComponent<CardVlb> ();
			m_CardLeft.ShowCard (false);
			m_CardRight.ShowCard (false);
		}
		/// <summary>
		/// Order matters here. The previous round is stashed before m_CurrentPacPix is cleared, and
		/// ComputeHistory runs after the stash so the new entry is animated too. The cards must
		/// also exist before the comparison methods configure them.
		/// </summary>
		public override void ComputeConfig(GreaterThanQuizConfig config)
		{
			m_PPxTuto.Stop ();
			m_PPxMgr.enabled = true;
			StashCurrentEqt ();
			m_CurrentPacPix = null;
			m_ConsecutiveError = 0;
			m_StarBar.Unlock ();
			ComputeHistory ();

			AddNewCards ();
			base.ComputeConfig(config);
			if (config.LRep.Contains("MeasurementExpression"))
            {
				ComputeMeasurementComparison(config);
			}
            else
            {
				ComputeComparison(config);
			}
			
			// Equal values replace the -1 or 1 from the comparison with 0. Approximately lets, for
			// example, 0.5 and 0.5000001 count as equal.
			if (Mathf.Approximately(m_CardLeft.Value, m_CardRight.Value)){
				m_RightAnswer = 0;
			}
			// The tutorial starts only after m_RightAnswer is final, so it shows the correct sign.
			if (config.Tuto)
			{
				m_PPxTuto.LaunchTuto(m_RightAnswer, 0.5f);
			}
		}

		private void ComputeComparison(GreaterThanQuizConfig _conf)
        {
			string equationL = _conf.EqtL;
			string equationR = _conf.EqtR;

			bool isEquationFractionL = false;
			bool isEquationOtherL = false;
			if (!string.IsNullOrEmpty(equationL))
			{
				// A proper fraction such as "3/4" selects a fraction visual. "5/4", "2+3" or any
				// other text with an operator selects "Addition", and plain values use typeEqt.
				isEquationFractionL = IsEquationFraction(equationL);
				isEquationOtherL = !isEquationFractionL && IsEquation(equationL);
			}

			bool isEquationFractionR = false;
			bool isEquationOtherR = false;
			if (!string.IsNullOrEmpty(equationR))
			{
				isEquationFractionR = IsEquationFraction(equationR);
				isEquationOtherR = !isEquationFractionR && IsEquation(equationR);
			}

			List<string> laLType = AppUtils.SplitText(_conf.LRep, separators);
			// This copy keeps the fraction entries. With two entries the left card uses the first
			// and the right card the second, with one entry both use it, otherwise
			// "fraction_number" is used.
			List<string> laLTypeForFraction = AppUtils.SplitText(_conf.LRep, separators);
			// Fraction entries are removed so that non-fraction cards never get a fraction visual.
			laLType.RemoveAll(r => r.Contains("fraction"));

			string typeEqt = isEquationFractionL && isEquationFractionR ? null : AppUtils.GetElt(laLType);
			if (isEquationFractionL)
			{
				m_CardLeft.m_ObjToCreate = m_VlbBk.GetElement(laLTypeForFraction.Count == 2 ? laLTypeForFraction[0] : (laLTypeForFraction.Count == 1 ? laLTypeForFraction[0] : "fraction_number"));
			}
			else if (isEquationOtherL)
			{
				m_CardLeft.m_ObjToCreate = m_VlbBk.GetElement("Addition");
			}
			else
			{
				m_CardLeft.m_ObjToCreate = m_VlbBk.GetElement(typeEqt);
			}

			if (isEquationFractionR)
			{
				m_CardRight.m_ObjToCreate = m_VlbBk.GetElement(laLTypeForFraction.Count == 2 ? laLTypeForFraction[1] : (laLTypeForFraction.Count == 1 ? laLTypeForFraction[0] : "fraction_number"));
			}
			else if (isEquationOtherR)
			{
				m_CardRight.m_ObjToCreate = m_VlbBk.GetElement("Addition");
			}
			else
			{
				m_CardRight.m_ObjToCreate = m_VlbBk.GetElement(typeEqt);
			}

			// The random values are drawn even when an equation or a forced value later replaces
			// them.
			float valL = UnityEngine.Random.Range(_conf.ValueMin, _conf.ValueMax);
			float valR = UnityEngine.Random.Range(_conf.ValueMin, _conf.ValueMax);

			// ValueInter -1 turns the gap rule off; otherwise pairs are redrawn until they differ
			// by more than ValueInter. For example, with 10 the pair 40 and 45 is rejected.
			// ValueInter must stay below ValueMax - ValueMin for the loop to end.
			if (_conf.ValueInter != -1.0f)
			{
				while (Mathf.Abs(valL - valR) <= _conf.ValueInter)
				{
					valL = UnityEngine.Random.Range(_conf.ValueMin, _conf.ValueMax);
					valR = UnityEngine.Random.Range(_conf.ValueMin, _conf.ValueMax);
				}
			}

			// Rounding happens after the gap check, so the rounded gap can come out slightly below
			// ValueInter.
			valL = (float)System.Math.Round(valL, _conf.DecimalPrecisionLeft);
			valR = (float)System.Math.Round(valR, _conf.DecimalPrecisionRight);

			m_CardLeft.DecimalPrecision = _conf.DecimalPrecisionLeft;
			m_CardRight.DecimalPrecision = _conf.DecimalPrecisionRight;

			// -1 means not forced; a forced value skips both the random draw and the rounding.
			if (_conf.ForceL != -1.0f)
			{
				valL = _conf.ForceL;
			}
			if (_conf.ForceR != -1.0f)
			{
				valR = _conf.ForceR;
			}

			// A non-empty equation is passed to Compute instead of the value.
			if (_conf.EqtL != "")
			{
				m_CardLeft.Compute(_conf.EqtL, 1000.0f);
			}
			else
			{
				m_CardLeft.Compute(valL, _conf.ValueMax);
			}

			if (_conf.EqtR != "")
			{
				m_CardRight.Compute(_conf.EqtR, 1000.0f);
			}
			else
			{
				m_CardRight.Compute(valR, _conf.ValueMax);
			}
			// Ties give 1 here; ComputeConfig turns them into 0 afterwards.
			m_RightAnswer = m_CardLeft.Value < m_CardRight.Value ? -1 : 1;
        }

		/// <summary>
		/// Uses the second underscore-separated part of LRep for both cards, so
		/// "MeasurementExpression_X" gives "MeasurementX". The values come only from EqtL and EqtR,
		/// and an LRep without an underscore throws.
		/// </summary>
		private void ComputeMeasurementComparison(GreaterThanQuizConfig _conf)
        {
			var expressionType = _conf.LRep.Split('_');

			if (expressionType.Count() < 2)
			{
				throw new Exception("Invalid MeasurementExpression type : " + _conf.LRep);
			}

			var text = "Measurement" + expressionType[1];
			m_CardLeft.m_ObjToCreate = m_VlbBk.GetElement(text);
			m_CardRight.m_ObjToCreate = m_VlbBk.GetElement(text);
			m_CardLeft.Compute(_conf.EqtL, 1000.0f);
			m_CardRight.Compute(_conf.EqtR, 1000.0f);

			m_RightAnswer = m_CardLeft.Value < m_CardRight.Value ? -1 : 1;
        }

		/// <summary>
		/// True only when both sides of the "/" parse as integers and the numerator is at most the
		/// denominator. int.Parse throws on text such as "1.5/2".
		/// </summary>
		private bool IsEquationFraction(string equation)
		{
			if (equation.Contains("/"))
			{
				var texts = equation.Split('/');
				int numerator = int.Parse(texts[0]);
				int denominator = int.Parse(texts[1]);
				return numerator <= denominator;
			}
			return false;
		}

		private bool IsEquation(string equation)
		{
			return equation.Contains("/") || equation.Contains("+") || equation.Contains("-") || equation.Contains("*");
		}

		/// <summary>
		/// Lays the stash out newest first: the entry at distance i gets scale 1 - (i+1)*0.3, which
		/// is 0.7 and 0.4 for the two newest. Each entry sits 5 times its scale above the previous
		/// one, e.g. y0+3.5 and then y0+5.5. Entries not above 0.1 are hidden; the rest tween over
		/// 0.3 s in parallel.
		/// </summary>
		private void ComputeHistory()
		{
			float size = 5.0f;
			float YPos = m_PPxMgr.m_RootPacpix.transform.position.y;
			ActionParallel actP = new ActionParallel ();
			for (var i = 0; i < m_History.Count; i++) {
				float scale = 1.0f - (i + 1) * 0.3f;
				Vector3 endScale = new Vector3 (scale, scale, scale);
				YPos += size * scale;
				Vector3 endPos = new Vector3(0, YPos, 3);
				Vector3 startScale = m_History [(m_History.Count - 1) - i].transform.localScale;
				Vector3 startPos = m_History [(m_History.Count - 1) - i].transform.position;
				GameObject HistoryGO = m_History [(m_History.Count - 1) - i];
				if(scale > 0.1f){
					HistoryGO.SetActive (true);
					ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3 (Ease.Linear, startScale, endScale, 0.3f);
					ActIntScl.m_UpdateValue += delegate {
						HistoryGO.transform.localScale = ActIntScl.GetValue ();
					};
					ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3 (Ease.Linear, startPos, endPos, 0.3f);
					ActIntPos.m_UpdateValue += delegate {
						HistoryGO.transform.position = ActIntPos.GetValue ();
					};
					actP.AddAction (ActIntScl);
					actP.AddAction (ActIntPos);
				}else{
					HistoryGO.SetActive (false);
				}
			}
			actionManager.Add (actP);
		}
		
		public List<GameObject> m_History = new List<GameObject>();
		/// <summary>
		/// Once the progression controller reports full, m_IsFinished stays true until StartPPXGame
		/// clears it.
		/// </summary>
		private void Next()
		{
			progressionController.AddStep(m_NextStep, true);
		
			m_IsFinished |= progressionController.IsFull();
		}
		public bool HasFinishedQuiz()
		{
			return m_IsFinished;
		}
		/// <summary>
		/// Spawns particles at z -1 along the outline points of the drawn sign, thinned by
		/// LimitPointDistances and then to every third point. It then destroys the sign and clears
		/// m_CurrentPacPix, so StashCurrentEqt no longer sees it.
		/// </summary>
		private void ExplosePPX()
		{
			if (m_CurrentPacPix != null) {
				List<List<Vector3>> lL = m_PPxMgr.GetLPnt ((int)m_CurrentPacPix.CurrentSign);
				for (int lc = 0; lc < lL.Count; lc++) {
					List<Vector3> lLimite = LPointUtil.LimitPointDistances (lL [lc], 0.15f, 0.25f);
					for (int p = 0; p < lLimite.Count; p += 3) {
						Vector3 objPos = lLimite [p];
						objPos.z = -1;
						GameObject.Instantiate (m_ParticleExplosion, objPos, m_ParticleExplosion.transform.rotation);
					}
				}
			
				UnityEngine.Object.Destroy (m_CurrentPacPix.gameObject);
				m_CurrentPacPix = null;
			}
		}
	}

	/// <summary>
	/// In ComputeComparison, -1 in ValueInter, ForceL or ForceR switches that setting off, and an
	/// empty EqtL or EqtR makes that side use a value instead of an equation.
	/// </summary>
	public class GreaterThanQuizConfig : ActivityQuizConfig
	{
		public int DecimalPrecisionLeft
		{
			get; set;
		}

		public int DecimalPrecisionRight
		{
			get; set;
		}

		public float ValueMin
		{
			get; set;
		}

		public float ValueMax
		{
			get; set;
		}

		public float ValueInter
		{
			get; set;
		}

		/// <summary>
		/// An LRep containing "MeasurementExpression" switches ComputeConfig to the measurement
		/// comparison.
		/// </summary>
		public string LRep
		{
			get; set;
		}

		public float ForceL
		{
			get; set;
		}

		public float ForceR
		{
			get; set;
		}

		public bool Tuto
		{
			get; set;
		}
		
		public string EqtL
		{
			get; set;
		}
		
		public string EqtR
		{
			get; set;
		}

		public GreaterThanQuizConfig()
		{
			DecimalPrecisionLeft = 0;
			DecimalPrecisionRight = 0;
			ValueMin = 1;
			ValueMax = 100;
			ValueInter = -1;
			LRep = "Chiffres/Pomme";
			ForceL = -1;
			ForceR = -1;
			Tuto = false;
			EqtL = "";
			EqtR = "";
		}
	}
}
