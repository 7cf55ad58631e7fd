using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Core.Math;

public class NbrMorphMgr
{
	/// <summary>
	/// Timer pour commencé à Morphé
	/// </summary>
	private float m_timer;
	/// <summary>
	/// Durée durant laquelle le morphing se fait
	/// </summary>
	private float m_duration;

	/// <summary>
	/// Durée durant laquelle on a arrété de morph mais output encore le morph 
	/// </summary>
	private float m_durationAfter;

	/// <summary>
	/// Ce sera le gardien de la data. C'est le livre contenant tous les strokes
	/// de toutes les lettres
	/// </summary>
	public NbrMorphLetterBk m_LetterBk = new NbrMorphLetterBk();

	/// <summary>
	/// Chaque KeyValuePair sera stocké comme (StrokeInput,StrokeFinal)
	/// le nombre de pair sera relatif au nombre de stroke dans cette lettre
	/// </summary>
	List<KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase>> m_LMatch = new List<KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase>>();

	/// <summary>
	/// Correspond à la liste des Features qui aura été tranformé
	/// </summary>
	private List<NbrRecoStrokeBase> m_MorphedFeatures = new List<NbrRecoStrokeBase>();

	/// <summary>
	/// Correspond au timer de temps en temps après que la morphologie soit terminée.
	/// Comme on veut encore que la morphologie se produise un temps non nulle,
	/// on a besoin d'un timer qui commencera à compter le temps apres la morphone 
	/// </summary>
	private float m_afterTimer;

	private bool m_IsMorphing;
	private bool m_IsAfterMorphing;

	private bool m_LastStepWasMorphing;

	/// <summary>
	/// Constructeur par défaut
	/// </summary>
	public NbrMorphMgr()
	{
		m_LetterBk.Start(NbrRecoLetterBk.Inst);
	}

	private void Init_LL(NbrRecoOneModel _RecoResult, Rect _AvailableSpace)
	{
		m_LMatch = GetPairList_LL(_RecoResult, _AvailableSpace);
		m_MorphedFeatures = new List<NbrRecoStrokeBase>();
		foreach (var item in m_LMatch) {
			m_MorphedFeatures.Add(item.Key);
		}
	}

	private void StartMorph_LL(float _Duration)
	{
		m_timer = Time.time;
		m_duration = _Duration;
		m_IsMorphing = true;
	}

	public void StartMorph(NbrRecoOneModel _RecoResult, Rect _AvailableSpace, float _Duration, float _DurationAfter = 0f)
	{
		m_durationAfter = _DurationAfter;
		Init_LL(_RecoResult, _AvailableSpace);
		StartMorph_LL(_Duration);
	}

	/// <summary>
	/// Returns true only on the one frame where the morph, including its after-duration, finishes;
	/// on every other frame it returns false.
	/// </summary>
	public bool ManualUpdate()
	{
		if (m_IsMorphing) {
			// pctComplete passes 1 on the last morphing frame; InterpStrokeBase clamps it, so that
			// frame already lands on the target shape.
			float pctComplete = (Time.time - m_timer) / m_duration;
			m_IsMorphing = pctComplete < 1f;

			for (int i = 0; i < m_MorphedFeatures.Count; i++) {
				KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase> p = m_LMatch[i];
				m_MorphedFeatures[i] = InterpStrokeBase(p.Key, p.Value, pctComplete, Ease.CubicInOut);
			}
			m_LastStepWasMorphing = true;

			return false;
		} else {
			// Runs once, on the first frame after morphing stops: it snaps every stroke to its
			// target, then either reports completion at once or starts the after-morph timer.
			if (m_LastStepWasMorphing) {
				m_LastStepWasMorphing = false;
				for (int i = 0; i < m_MorphedFeatures.Count; i++) {
					KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase> p = m_LMatch[i];
					m_MorphedFeatures[i] = p.Value;
				}

				// With no after-duration the morph reports done right away; otherwise the result
				// stays displayed until m_durationAfter has elapsed.
				if (m_durationAfter == 0f) {
					return true;
				} else {
					m_afterTimer = Time.time;
					m_IsAfterMorphing = true;
				}
			}

			if (m_durationAfter > 0f && (Time.time - m_afterTimer) > m_durationAfter) {
				// Pushing the timer to float.MaxValue makes Time.time - m_afterTimer negative, so
				// this branch never fires again until the next morph.
				m_afterTimer = float.MaxValue;
				m_IsAfterMorphing = false;
				return true;
			}

			return false;
		}
	}

	public List<NbrRecoStrokeBase> MorphedFeatures
	{
		get
		{
			return m_MorphedFeatures;
		}
	}

	/// <summary>
	/// Indique si on est entrain de morpher
	/// </summary>
	public bool IsMorphing
	{
		get
		{
			// Stays true through the catch-up frame and the after-morph wait, not only during
			// interpolation.
			return m_IsMorphing || m_LastStepWasMorphing || m_IsAfterMorphing;
		}
	}

	/// <summary>
	/// Retourne la liste des paires de strokes en prenant "input" et "final" par rapport
	/// à la meilleure hyphotèse de reconnaissance (ou la plus reconnu).
	/// C'est le coeur de la matchage.
	/// </summary>
	/// <param name="_RecoResult">Result.</param>
	/// <param name="_AvailableBB">AvailableBB.</param>
	private List<KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase>> GetPairList_LL(NbrRecoOneModel _RecoResult, Rect _AvailableBB)
	{
		List<KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase>> result = new List<KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase>>();
		if (_RecoResult == null) {
			return result;
		}

		string name = _RecoResult.Model.m_Name;
		// Mirrored models share their target shape with the plain model; the name is expected to
		// end in "Inv" whenever it contains it, because the last three characters are cut blindly.
		if (name.Contains("Inv")) {
			name = name.Remove(name.Length - 3, 3); // remove the last 3 characters ("Inv") of the string
		}
		NbrMorphLetterPto target = NbrMorphLetterBk.Inst.m_LTargetLetter.Find((Pto) => { return Pto.m_Name == name; });
		if (target == null) {
			return result;
		}

		List<NbrRecoStrokeBase> modelStrokes = target.m_LStroke;
		/// on va chercher les informations sur la meilleure possibilité de bonne reconnaissance
		List<int> LMaxHypot = _RecoResult.MaxHypothesisOfLastReco.m_LNumHypot;
		List<List<NbrRecoOneModel.Hypot>> LLHypot = _RecoResult.LLHypot;

		// on calcul la bounding box du modele et des inputs
		Rect modelBB = GetModelBoundingBox_LL(modelStrokes);
		// Both bounding boxes cover the whole letter, so every stroke is scaled with the same
		// factor and keeps its place relative to the other strokes.
		Rect inputBB = GetInputBoundingBoxes_LL(_RecoResult, modelStrokes.Count, LMaxHypot, LLHypot);

		// on va chercher les features correspond au stroke "i" dans l'hypothèse sélectionné.
		// on les fusionne ensuite dans un même "stroke" et on fait le matching avec la lettre "target"
		for (int i = 0; i < modelStrokes.Count; i++) {
			NbrRecoStrokeBase input = MergeNbrRecoStrokeBase
				(
					GetLFeatureMatching_LL(_RecoResult, i, LMaxHypot, LLHypot)
				);
			NbrRecoStrokeBase target_ = GetTarget_LL(input, modelStrokes[i]);
			result.Add(ScalePairAndReverseConditional_LL(input, target_, inputBB, modelBB, _AvailableBB));
		}

		return result;
	}

	/// <summary>
	/// Permet de calculer la boit englobante du modèle
	/// </summary>
	/// <param name="_LModelStroke">_ModelStroke.</param>
	private Rect GetModelBoundingBox_LL(List<NbrRecoStrokeBase> _LModelStroke)
	{
		List<List<NbrRecoPnt>> pointList = new List<List<NbrRecoPnt>>();
		foreach (NbrRecoStrokeBase strok in _LModelStroke) {
			pointList.Add(strok.m_LPnt);
		}
		return LLPntUtil.GetBoundingBox(pointList);
	}
	/// <summary>
	/// Retourne la bouding box englobant tous les strokes de l'hypothèse sélectionné
	/// </summary>
	/// <param name="_RecoResult"></param>
	/// <param name="_NbStroke"></param>
	/// <param name="_LIDMaxHypot"></param>
	private Rect GetInputBoundingBoxes_LL(NbrRecoOneModel _RecoResult, int _NbStroke, List<int> _LIDMaxHypot, List<List<NbrRecoOneModel.Hypot>> _LLAllHypot)
	{
		List<List<NbrRecoPnt>> pointList = new List<List<NbrRecoPnt>>();

		for (int i = 0; i < _NbStroke; i++) {
			/// on prend le stroke "i" dans la meilleure hyphotèse de reconnaissance
			NbrRecoOneModel.Hypot maxHypot = _LLAllHypot[i][_LIDMaxHypot[i]];

			for (int j = 0; j < maxHypot.m_LHLineID.Count; j++) {
				pointList.Add(_RecoResult.LLine[maxHypot.m_LHLineID[j]].m_LPnt);
			}
			for (int j = 0; j < maxHypot.m_LHCurveID.Count; j++) {
				pointList.Add(_RecoResult.LCurve[maxHypot.m_LHCurveID[j]].m_LPnt);
			}
			for (int j = 0; j < maxHypot.m_LHLoopID.Count; j++) {
				pointList.Add(_RecoResult.LLoop[maxHypot.m_LHLoopID[j]].m_LPnt);
			}
		}

		return LLPntUtil.GetBoundingBox(pointList);
	}
	/// <summary>
	/// Retourne le target qui répondra à des critères de points
	/// correspondant à la longeur du chemin (nombre de points trace)
	/// </summary>
	/// <param name="_InputStroke"></param>
	/// <param name="_ModelStroke"></param>
	private NbrRecoStrokeBase GetTarget_LL(NbrRecoStrokeBase _InputStroke, NbrRecoStrokeBase _ModelStroke)
	{
		// Holds one cumulative arc length per input point, starting at 0, so the target ends up
		// with exactly as many points as the input; InterpStrokeBase and the reversal test both
		// index by the same position.
		List<float> LTargetD = Enumerable.Repeat(0.0f, 1).ToList();

		/// Calcul de la distance entre 2 points
		/// pour le premier on fait la distance avec lui même
		/// le but est d'avoir une distance par point  
		float Length = 0.0f;
		/// on cherche le plus petit d 
		float MinD = float.MaxValue;
		int nbPnt = _InputStroke.m_LPnt.Count;

		for (int j = 1; j < nbPnt; j++) { // start à 1 pour éviter de récupérer la distance du premier au premier quand on fait -1...
			/// Reccupère la distance entre deux point de l'input stroke
			float d = Vector2.Distance((Vector2)_InputStroke.m_LPnt[j - 1], (Vector2)_InputStroke.m_LPnt[j]);
			Length += d;
			/// on met pour l'instant la distance entre les deux points comme le "pourcentage de la line"
			/// on le renormalisera entre 0 et 1 plus tard
			LTargetD.Add(Length);
			if (d < MinD) {
				MinD = d;
			}
		}

		// Gives the spline step a floor of half the average segment length. Example: length 100
		// over 10 points gives a floor of 5, so near-duplicate input points cannot make the spline
		// excessively dense.
		if (nbPnt > 0 && MinD < Length / (2f * nbPnt)) {
			MinD = Length / (2f * nbPnt);
		}

		/// Normalisation des distances entre 0 et 1
		for (int j = 1; j < _InputStroke.m_LPnt.Count; j++) {
			// When every input point lies on the same spot, all distances stay at 0 and every
			// target is the spline's first point, so one spline step per segment is enough.
			if (Length > 0f) {
				LTargetD[j] /= Length;
			} else {
				MinD = float.MaxValue;
			}
		}

		// on y applique le traitement de spline pour avoir plus de points de passage
		List<Vector2> spline = SplineUtil.CreateSpline(_ModelStroke.m_LPnt.ConvertAll<Vector2>(NbrRecoPnt.GetLPntToV2()), MinD);
		/// déclaration de la liste des points figés comme objectif
		List<NbrRecoPnt> targetSplined = new List<NbrRecoPnt>();

		// pour chaque distance liée à un recopoints
		foreach (float dist in LTargetD) {
			// on caster un objectif, ce sera le point qui se trouvera dans la spline à un emplacement relatif
			// au pourcentage de distance précèdement calculée. 
			// On récupère le premier point pour savoir son emplacement dans la spline original
			targetSplined.Add((NbrRecoPnt)spline[Mathf.RoundToInt(dist * (spline.Count - 1))]);
		}

		// on retourne
		NbrRecoStrokeBase target = new NbrRecoStrokeBase();
		target.m_LPnt.AddRange(targetSplined);
		return target;
	}

	/// <summary>
	/// Retourne les strokes de l'hypothèse correspondant à l'index du stroke
	/// </summary>
	/// <param name="_RecoResult"></param>
	/// <param name="_IdxStroke"></param>
	private List<NbrRecoStrokeBase> GetLFeatureMatching_LL(NbrRecoOneModel _RecoResult, int _IdxStroke, List<int> _LIDMaxHypot, List<List<NbrRecoOneModel.Hypot>> _LLAllHypot)
	{
		/// on prend le stroke correspondant à en idStroke
		NbrRecoOneModel.Hypot maxHypot = _LLAllHypot[_IdxStroke][_LIDMaxHypot[_IdxStroke]];

		List<NbrRecoStrokeBase> strokeResult = new List<NbrRecoStrokeBase>();

		/// on converti un "maxHypot" en une liste de "Stroke" en fonction de son type
		if (maxHypot.m_Type == NbrRecoOneModel.Hypot.Type.Line) {
			for (int j = 0; j < maxHypot.m_LHLineID.Count; j++) {
				strokeResult.Add(_RecoResult.LLine[maxHypot.m_LHLineID[j]]);
			}
		} else if (maxHypot.m_Type == NbrRecoOneModel.Hypot.Type.Curve) {
			for (int j = 0; j < maxHypot.m_LHCurveID.Count; j++) {
				strokeResult.Add(_RecoResult.LCurve[maxHypot.m_LHCurveID[j]]);
			}
		} else {
			for (int j = 0; j < maxHypot.m_LHLoopID.Count; j++) {
				strokeResult.Add(_RecoResult.LLoop[maxHypot.m_LHLoopID[j]]);
			}
		}

		return strokeResult;
	}

	/// <summary>
	/// Scale "input" et "model" pour qu'ils aient la meme "BoundingBoundingBox"
	/// De plus, si le premier pinceau n'a pas la même direction que le modèle 
	/// on inverse la liste de point du modèle
	/// </summary>
	/// <param name="_inputStroke"></param>
	/// <param name="_modelStroke"></param>
	/// <param name="_inputBB"></param>
	/// <param name="_modelBB"></param>
	/// <param name="_availableBB"></param>
	private KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase> ScalePairAndReverseConditional_LL(NbrRecoStrokeBase _inputStroke, NbrRecoStrokeBase _modelStroke, Rect _inputBB, Rect _modelBB, Rect _availableBB)
	{
		KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase> pair = new KeyValuePair<NbrRecoStrokeBase, NbrRecoStrokeBase>(
			Scale(_inputStroke, _inputBB, _availableBB),
			Scale(_modelStroke, _modelBB, _availableBB, true));

		List<NbrRecoPnt> a = pair.Key.m_LPnt;
		List<NbrRecoPnt> b = pair.Value.m_LPnt;
		float d0 = 0f;
		float d1 = 0f;
		int count = a.Count;

		// Sums distances with the target in both directions; reversing it when the backward sum is
		// smaller stops a stroke drawn the other way from crossing over itself while it morphs.
		for (int i = 0; i < count; i++) {
			d0 += Vector2.Distance(a[i], b[i]);
			d1 += Vector2.Distance(a[count - i - 1], b[i]);
		}

		if (d1 < d0) {
			b.Reverse();
		}

		return pair;
	}

	/// <summary>
	/// Converti un stroke en un autre stroke où tout points sera compris dans la bouding box de référence.
	/// On peut y ajout un effet miroir sur les YPosition.
	/// </summary>
	/// <param name="_baseStrk">Base strk.</param>
	/// <param name="_actualBB">Actual B.</param>
	/// <param name="_availableBB">Available B.</param>
	/// <param name="_invertY">If set to <c>true</c> invert y.</param>
	private NbrRecoStrokeBase Scale(NbrRecoStrokeBase _baseStrk, Rect _actualBB, Rect _availableBB, bool _invertY = false)
	{
		NbrRecoStrokeBase result = new NbrRecoStrokeBase();

		// Uses the smaller ratio so the shape fits the available area without distortion; a
		// zero-width or zero-height box gives an infinite ratio on that axis.
		float scale = Mathf.Min(_availableBB.width / _actualBB.width, _availableBB.height / _actualBB.height);
		Vector2 actualCenter = new Vector2((_actualBB.x + _actualBB.width / 2f), (_actualBB.y + _actualBB.height / 2f));
		Vector2 availCenter = new Vector2((_availableBB.x + _availableBB.width / 2f), (_availableBB.y + _availableBB.height / 2f));

		if (_invertY) {
			for (int i = 0; i < _baseStrk.m_LPnt.Count; i++) {
				Vector2 p = LLPntUtil.TranslateAndRescaleCoordinateSystem(_baseStrk.m_LPnt[i], actualCenter, availCenter, scale);
				// Mirrors the model around the center of the available area, because model points
				// have Y pointing the opposite way from the input.
				p.y = 2f * availCenter.y - p.y;
				result.m_LPnt.Add(p);
			}
		} else {
			for (int i = 0; i < _baseStrk.m_LPnt.Count; i++) {
				result.m_LPnt.Add(LLPntUtil.TranslateAndRescaleCoordinateSystem(_baseStrk.m_LPnt[i], actualCenter, availCenter, scale));
			}
		}

		return result;
	}

	/// <summary>
	/// Merge un certains nombrede "NbrRecoStrokeBase" en les additionnants les uns à la suite des autres
	/// </summary>
	/// <param name="_LMatchingStroke"></param>
	private NbrRecoStrokeBase MergeNbrRecoStrokeBase(List<NbrRecoStrokeBase> _LMatchingStroke)
	{
		NbrRecoStrokeBase result = new NbrRecoStrokeBase();
		List<NbrRecoPnt> p = result.m_LPnt;

		// Needs at least one stroke; an empty hypothesis throws here.
		p.AddRange(_LMatchingStroke[0].m_LPnt);

		for (int i = 1; i < _LMatchingStroke.Count; i++) {
			foreach (var pnt in _LMatchingStroke[i].m_LPnt) {
				// Skips points the merged stroke already holds, so a point shared by two adjacent
				// features is added only once.
				if (p.Find((NbrRecoPnt p2) => { return p2 == pnt; }) == null) {
					p.Add(pnt);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Interpole de base de "_from" à "_to" en "_pct" pourcentage -> [0; 1]
	/// </summary>
	/// <param name="_from"></param>
	/// <param name="_to"></param>
	/// <param name="_pct"></param>
	private static NbrRecoStrokeBase InterpStrokeBase(NbrRecoStrokeBase _from, NbrRecoStrokeBase _to, float _pct, Ease _IE)
	{
		NbrRecoStrokeBase result = new NbrRecoStrokeBase();
		List<NbrRecoPnt> Lpnt = result.m_LPnt;
		List<NbrRecoPnt> fromPos = _from.m_LPnt;
		List<NbrRecoPnt> toPos = _to.m_LPnt;

		if (fromPos.Count == 0 || toPos.Count == 0) {
			return result;
		}

		_pct = Mathf.Clamp01(_pct);

		Lpnt.Add(Interp_LL(fromPos[0], toPos[0], _pct, _IE));

		if (fromPos.Count == 1) {
			return result;
		}

		// A one-point target pulls the whole stroke onto that single point.
		if (toPos.Count == 1) {
			// on bouge tous les points de "_from" vers le point "start" de "_to" (il n'y en a qu'un...ahah)
			for (int j = 1; j < fromPos.Count; j++) {
				Lpnt.Add(Interp_LL(fromPos[j], toPos[0], _pct, _IE));
			}
			return result;
		}

		// Expects toPos to hold at least as many points as fromPos, which GetTarget_LL provides.
		for (int j = 1; j < fromPos.Count; j++) {
			Lpnt.Add(Interp_LL(fromPos[j], toPos[j], _pct, _IE));
		}
		return result;
	}

	/// <summary>
	/// Lerp the specified startPos and endPos a t. 
	/// </summary>
	/// <param name="startPos">Start position.</param>
	/// <param name="endPos">End position.</param>
	/// <param name="t">T.</param>
	private static Vector2 Interp_LL(Vector2 _From, Vector2 _To, float _t, Ease _ease)
	{
		float dx = _To.x - _From.x;
		float x = Interpolation.Interpolate(_From.x, _From.x + dx, _t, 1f, _ease);
		float dy = _To.y - _From.y;
		float y = Interpolation.Interpolate(_From.y, _From.y + dy, _t, 1f, _ease);
		return new Vector2(x, y);
	}
}
