/*
 * Builds traceable digit shapes from stroke files under Resources and turns them into evenly
 * spaced point lists. NbDrawLetterBk picks a file name per digit from the UI culture or a default
 * list, and builds numbers of ten or more by loading each digit and concatenating shifted copies
 * into one NbrDrawLetter. Each stroke keeps its frame points, splits them at sharp corners and
 * resamples the pieces twice, at a finger spacing and a tutor spacing. Accessors address these
 * lists per stroke or by one index running through all strokes in order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Threading;
using TalreLin.School.Utilities;
using VALROVIA.Core.Math;

public class NbDrawLetterBk {
    /// <summary>
    /// Per-culture file names indexed by digit, looked up by the exact UI culture name.
    /// </summary>
    private static readonly Dictionary<string, List<string>> cultureNumberMap = NumberTextureUtility.DictionaryUsed;

    /// <summary>
    /// Fallback file names, one per digit 0–9, used when the UI culture has no entry.
    /// </summary>
    private static List<string> defaultNumbers = new List<string>() {
		"0",
		"1bis",
		"2quad",
		"3",
		"4bis",
		"5",
		"6",
		"7bis",
		"8",
		"9",

	};

    /// <summary>
    /// A tutor spacing of -1 means not given, so it takes the finger spacing. Numbers of 10 or more
    /// go to the composite builder; smaller ones select a file name by digit.
    /// </summary>
    public static NbrDrawLetter GetLetter(int _Num, float _DistanceBetweenPointFinger = 0.05f, float _DistanceBetweenPointTutor = -1.0f) {
		if (_DistanceBetweenPointTutor == -1.0f) {
			_DistanceBetweenPointTutor = _DistanceBetweenPointFinger;
		}


        if (_Num < 0) {
            Debug.Log("Demande num < 0 in KoLetterDraw.GetLetter : " + _Num.ToString());
        }

        if (_Num >= 10) {
            return GetCompositeNumber_LL(_Num);
        }

        string currentUICultureName = Thread.CurrentThread.CurrentUICulture.Name;

        if (cultureNumberMap.ContainsKey(currentUICultureName)) {
            return GetLetter_LL(cultureNumberMap[currentUICultureName][_Num], _DistanceBetweenPointFinger, _DistanceBetweenPointTutor);
        } else {
            return GetLetter_LL(defaultNumbers[_Num], _DistanceBetweenPointFinger, _DistanceBetweenPointTutor);
        }

    }

    /// <summary>
    /// Spacing must be set before LoadLPnt, because loading computes the splines with the stored
    /// spacing.
    /// </summary>
    public static NbrDrawLetter GetLetter_LL(string _Name, float _DistanceBetweenPointFinger = 0.05f, float _DistanceBetweenPointTutor = 0.05f) {
        NbrDrawLetter newletter = new NbrDrawLetter();
        newletter.m_Name = _Name;
        newletter.SetLengthBetweenPoint(_DistanceBetweenPointFinger, _DistanceBetweenPointTutor);
        newletter.LoadLPnt();
        return newletter;
    }

    /// <summary>
    /// Builds a number right to left. Example 25: the units 5 goes at (100, 0), decal stays 200,
    /// and the tens 2 goes at 200/2 − 200·1 = −100. For 10–19 decal is 150, putting the tens digit
    /// at −75, and that digit is recolored black. Digits load through GetLetter with its default
    /// spacing.
    /// </summary>
    private static NbrDrawLetter GetCompositeNumber_LL(int _Num) {
        NbrDrawLetter _KLD = new NbrDrawLetter();
        _KLD.m_Name = _Num.ToString();
        int nbDigits = Mathf.FloorToInt(Mathf.Log10(_Num)) + 1;
        int mult2 = 10;
        int num = _Num % 10;
        NbrDrawLetter buf = GetLetter(num);
        _KLD.Concat(buf, new Vector2(100, 0));
        int decal = 200;
        // Only 10–19 have a quotient of exactly 1, so only they get the narrower spacing.
        if ((_Num / 10) == 1) {
            decal = 150;
        }

        for (int i = 1; i < nbDigits; i++) {
            num = (_Num / mult2) % 10;
            mult2 *= 10;
            buf = GetLetter(num);
            if ((i == 1) && (num == 1)) {
                buf.SetAllStrokeColor(Color.black);
            }

            _KLD.Concat(buf, new Vector2((decal / 2) - (decal * i), 0));
        }

        return _KLD;
    }
}

public class NbrDrawLetter {
    public class Stroke {
        public List<Vector2> m_LPntFrame = new List<Vector2>();
        public Color m_Color;

        public List<Vector2> m_LPntSpline = new List<Vector2>();

        public List<Vector2> m_LPntTutor = new List<Vector2>();

        /// <summary>
        /// Returns the run starting at _FromID that continues without a sharp turn: the first two
        /// points are taken if present, and each further point is kept while the dot product of the
        /// normalized previous and next segment directions is at least 0.1, a turn under about 84
        /// degrees. A repeated point normalizes to zero, gives a dot of 0 and ends the run.
        /// Example: (0,0),(1,0),(2,0),(2,1) from 0 yields the first three points.
        /// </summary>
        public List<Vector2> DecomposeLPointUntilNextAngle(List<Vector2> LP, int _FromID) {
            List<Vector2> LPNT = new List<Vector2>();

            if (_FromID < LP.Count) {
                LPNT.Add(LP[_FromID]);
            }

            if ((_FromID + 1) < LP.Count)
            {
                LPNT.Add(LP[_FromID + 1]);
            }

            if (LP.Count <= (_FromID + 2))
            {
                return LPNT;
            }

            for (int i = _FromID + 2; i < LP.Count; i++)
            {
                Vector2 Dir1 = LP[i - 1] - LP[i - 2];
                Vector2 Dir2 = LP[i] - LP[i - 1];

                Dir1.Normalize();
                Dir2.Normalize();

                if (Vector2.Dot(Dir1, Dir2) < 0.1f)
                {
                    break;
                }

                LPNT.Add(LP[i]);
            }

            return LPNT;
        }

        /// <summary>
        /// Each run starts at the last point of the previous one, so corners are shared; the
        /// example above gives runs 0–2 and 2–3. The loop only starts where two or more points
        /// remain, so every run has at least two points and start always advances; fewer than two
        /// points give no runs.
        /// </summary>
        public List<List<Vector2>> DecomposeLPointWithAngle(List<Vector2> LP) {
            List<List<Vector2>> RetLP = new List<List<Vector2>>();
            int start = 0;
            List<Vector2> buflp;

            while (start < (LP.Count - 1)) {
                buflp = DecomposeLPointUntilNextAngle(LP, start);
                start = start + buflp.Count - 1;
                RetLP.Add(buflp);
            }

            return RetLP;
        }

        /// <summary>
        /// Both lists come from the same corner-split runs, each handed to CreateSpline on its own
        /// and appended in order; only the spacing differs.
        /// </summary>
        public void ComputeSpline(float _LengthBetweenPoints, float _LengthBetweenPointsTutor) {
            List<List<Vector2>> LLP = DecomposeLPointWithAngle(m_LPntFrame);

            m_LPntSpline.Clear();

            for (int i = 0; i < LLP.Count; i++) {
                m_LPntSpline.AddRange(SplineUtil.CreateSpline(LLP[i], _LengthBetweenPoints));
            }

            m_LPntTutor.Clear();

            for (int i = 0; i < LLP.Count; i++) {
                m_LPntTutor.AddRange(SplineUtil.CreateSpline(LLP[i], _LengthBetweenPointsTutor));
            }
        }

        /// <summary>
        /// Returns a new stroke with its own lists, every frame, spline and tutor point shifted by
        /// _Decal, and the same color.
        /// </summary>
        public Stroke Copy(Vector2 _Decal)
        {
            Stroke stk = new Stroke();
            stk.m_Color = m_Color;

            for (int i = 0; i < m_LPntFrame.Count; i++)
            {
                stk.m_LPntFrame.Add(m_LPntFrame[i] + _Decal);
            }

            for (int i = 0; i < m_LPntSpline.Count; i++)
            {
                stk.m_LPntSpline.Add(m_LPntSpline[i] + _Decal);
            }

            for (int i = 0; i < m_LPntTutor.Count; i++)
            {
                stk.m_LPntTutor.Add(m_LPntTutor[i] + _Decal);
            }

            return stk;
        }
    }

    /// <summary>
    /// Plain x/y pair used as the JSON shape of a point by SaveLPnt and LoadLPnt.
    /// </summary>
    public class Point {
        public float x;
        public float y;

        public Vector2 ToVector2() {
            return new Vector2(x, y);
        }

        public static Point FromVector2(Vector2 V)
        {
            Point buf = new Point();
            buf.x = V.x;
            buf.y = V.y;
            return buf;
        }

        public static List<Point> LPointFromLVec(List<Vector2> _LVec)
        {
            List<Point> buf = new List<Point>();
            for (int i = 0; i < _LVec.Count; i++)
            {
                buf.Add(FromVector2(_LVec[i]));
            }

            return buf;
        }

        public static List<Vector2> LVecFromLPoint(List<Point> _LP)
        {
            List<Vector2> buf = new List<Vector2>();
            for (int i = 0; i < _LP.Count; i++)
            {
                buf.Add(_LP[i].ToVector2());
            }

            return buf;
        }
    }

    private float m_LengthBetweenPoints = 0.05f;
    private float m_LengthBetweenPointsTutor = 0.05f;

    private List<Stroke> m_LStroke = new List<Stroke>();
    public string m_Name;

    /// <summary>
    /// Number of digits represented; Concat resets it to 0 on an empty letter before adding the
    /// appended letter's count.
    /// </summary>
    private int m_NbLetter = 1;

    public float LengthBetweenPointsTutor {
        get { return m_LengthBetweenPointsTutor; }
    }

    public void SetLengthBetweenPoint(float _NewLength, float _NewLengthTutor) {
        m_LengthBetweenPoints = _NewLength;
        m_LengthBetweenPointsTutor = _NewLengthTutor;
    }

    public int GetNbStroke() {
        return m_LStroke.Count;
    }

    public Stroke GetStroke(int _N) {
        return m_LStroke[_N];
    }

    public void ClearLStroke() {
        m_LStroke.Clear();
        m_NbLetter = 1;
    }

    /// <summary>
    /// With no stroke or no spline point, returns zero and leaves the color argument unchanged.
    /// </summary>
    public Vector2 GetFirstSplinePnt(ref Color _PntColor) {
        if ((m_LStroke.Count == 0) || (m_LStroke[0].m_LPntSpline.Count == 0)) {
            return Vector2.zero;
        }

        _PntColor = m_LStroke[0].m_Color;
        return m_LStroke[0].m_LPntSpline[0];
    }

    public Vector2 GetFirstTutorPnt(ref Color _PntColor) {
        if ((m_LStroke.Count == 0) || (m_LStroke[0].m_LPntTutor.Count == 0)) {
            return Vector2.zero;
        }

        _PntColor = m_LStroke[0].m_Color;
        return m_LStroke[0].m_LPntTutor[0];
    }

    public int GetNbSplinePntInStroke(int _WhichStroke) {
        return m_LStroke[_WhichStroke].m_LPntSpline.Count;
    }

    public int GetNbTutorPntInStroke(int _WhichStroke) {
        return m_LStroke[_WhichStroke].m_LPntTutor.Count;
    }

    public Vector2 GetSplinePntInStroke(int _WhichStroke, int _WhichPnt) {
        return m_LStroke[_WhichStroke].m_LPntSpline[_WhichPnt];
    }

    public Vector2 GetTutorPntInStroke(int _WhichStroke, int _WhichPnt) {
        return m_LStroke[_WhichStroke].m_LPntTutor[_WhichPnt];
    }

    public Color GetStrokeColor(int _WhichStroke) {
        return m_LStroke[_WhichStroke].m_Color;
    }

    /// <summary>
    /// Tutor and stroke colors are the same field, so both getters and both setters act on m_Color.
    /// </summary>
    public Color GetTutorColor(int _WhichStroke) {
        return m_LStroke[_WhichStroke].m_Color;
    }

    public void SetAllStrokeColor(Color col) {
        for (int i = 0; i < m_LStroke.Count; i++) {
            m_LStroke[i].m_Color = col;
        }
    }

    public void SetAllTutorColor(Color col)
    {
        for (int i = 0; i < m_LStroke.Count; i++)
        {
            m_LStroke[i].m_Color = col;
        }
    }

    public int GetNbSplinePnt() {
        int t = 0;
        for (int i = 0; i < m_LStroke.Count; i++) {
            t += m_LStroke[i].m_LPntSpline.Count;
        }
        return t;
    }

    public int GetNbTutorPnt()
    {
        int t = 0;
        for (int i = 0; i < m_LStroke.Count; i++)
        {
            t += m_LStroke[i].m_LPntTutor.Count;
        }

        return t;
    }

    /// <summary>
    /// Treats all strokes' spline points as one sequence. Example: strokes of 3 and 4 points, _Nb 5
    /// gives stroke 1, point 2. Past the end it returns the last stroke's last point, or zero when
    /// there are no strokes or that stroke is empty.
    /// </summary>
    public Vector2 GetSplinePnt(int _Nb, ref Color _PntColor) {

        int curnb = 0;

        if (_Nb < 0)
        {
            Debug.Log("NB<0: Ne devrait pas arriver. Patch Jordan 2016-10-17");
            return Vector2.zero;
        }

        for (int i = 0; i < m_LStroke.Count; i++) {
            if (_Nb < (curnb + m_LStroke[i].m_LPntSpline.Count)) {
                _PntColor = m_LStroke[i].m_Color;
                return m_LStroke[i].m_LPntSpline[_Nb - curnb];
            }

            curnb += m_LStroke[i].m_LPntSpline.Count;
        }

        if (m_LStroke.Count == 0) {
            return Vector2.zero;
        }

        Stroke lstk = m_LStroke[m_LStroke.Count - 1];
        if (lstk.m_LPntSpline.Count == 0) {
            return Vector2.zero;
        }

        _PntColor = lstk.m_Color;
        return lstk.m_LPntSpline[lstk.m_LPntSpline.Count - 1];
    }

    /// <summary>
    /// Direction from point N to the first later point more than 0.01 away, else from the nearest
    /// earlier such point to N, else zero; not normalized.
    /// </summary>
    public Vector2 FindDirNextPnt(Stroke Stk, int N) {
        for (int i = N + 1; i < Stk.m_LPntSpline.Count; i++) {
            Vector2 buf = Stk.m_LPntSpline[i] - Stk.m_LPntSpline[N];
            if (buf.magnitude > 0.01f) {
                return buf;
            }
        }

        for (int i = N - 1; i >= 0; i--)
        {
            Vector2 buf = Stk.m_LPntSpline[N] - Stk.m_LPntSpline[i];
            if (buf.magnitude > 0.01f)
            {
                return buf;
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Same global indexing as GetSplinePnt, returning a unit direction; past the end it uses the
    /// last stroke's final point, and zero when no distinct neighbor exists.
    /// </summary>
    public Vector2 GetSplinePntOrientation(int _Nb) {

        Vector2 buf;
        int curnb = 0;

        if (_Nb < 0)
        {
            Debug.Log("NB<0: Ne devrait pas arriver. Patch Jordan 2016-10-17");
            return Vector2.zero;
        }

        if (m_LStroke.Count == 0) {
            return Vector2.zero;
        }

        for (int i = 0; i < m_LStroke.Count; i++) {
            if (_Nb < (curnb + m_LStroke[i].m_LPntSpline.Count)) {
                int Curpnt = _Nb - curnb;
                buf = FindDirNextPnt(m_LStroke[i], Curpnt);
                return buf.normalized;
            }

            curnb += m_LStroke[i].m_LPntSpline.Count;
        }

        Stroke lstk = m_LStroke[m_LStroke.Count - 1];
        buf = FindDirNextPnt(lstk, lstk.m_LPntSpline.Count - 1);
        return buf.normalized;

    }

    /// <summary>
    /// Unlike GetSplinePnt, an index past the end returns zero with the color unchanged.
    /// </summary>
    public Vector2 GetTutorPnt(int _Nb, ref Color _PntColor) {
        int curnb = 0;

        for (int i = 0; i < m_LStroke.Count; i++) {
            if (_Nb < (curnb + m_LStroke[i].m_LPntTutor.Count)) {
                _PntColor = m_LStroke[i].m_Color;
                return m_LStroke[i].m_LPntTutor[_Nb - curnb];
            }

            curnb += m_LStroke[i].m_LPntTutor.Count;
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Stroke holding the given global spline index, or -1 past the end.
    /// </summary>
    public int GetStrokeNum(int _NthPoint) {
        int curnb = 0;

        for (int i = 0; i < m_LStroke.Count; i++) {
            if (_NthPoint < (curnb + m_LStroke[i].m_LPntSpline.Count)) {
                return i;
            }

            curnb += m_LStroke[i].m_LPntSpline.Count;
        }

        return -1;
    }

    /// <summary>
    /// Adds empty strokes until the index exists, then recomputes that whole stroke's splines on
    /// every added point.
    /// </summary>
    public void AddPnt(Vector2 _P, int _CurrentStroke) {
        while (_CurrentStroke >= m_LStroke.Count) {
            m_LStroke.Add(new Stroke());
        }

        m_LStroke[_CurrentStroke].m_LPntFrame.Add(_P);
        m_LStroke[_CurrentStroke].ComputeSpline(m_LengthBetweenPoints, m_LengthBetweenPointsTutor);
    }

    /// <summary>
    /// Shifts by 128 and 158, divides by 350 and flips y. Example: (478, 158) becomes (1, 0) and
    /// (128, 508) becomes (0, −1).
    /// </summary>
    private Vector2 PntInfoToWorld(Vector2 _P) {
        Vector3 WorldPnt = Vector3.zero;
        WorldPnt.x = (_P.x - 128) / 350.0f;
        WorldPnt.y = (-(_P.y - 158) / 350.0f);
        return WorldPnt;
    }

    private List<Vector2> LPntInfoToWorld(List<Vector2> _LP) {
        List<Vector2> buf = new List<Vector2>(_LP.Count);
        for (int i = 0; i < _LP.Count; i++) {
            buf.Add(PntInfoToWorld(_LP[i]));
        }

        return buf;
    }

    /// <summary>
    /// Writes each stroke's frame points as JSON lists of Point into the Resources/RecoNumber/Lines
    /// folder under m_Name, the same folder LoadLPnt reads.
    /// </summary>
    public void SaveLPnt()
    {
        List<List<Point>> buf = new List<List<Point>>();
        for (int i = 0; i < m_LStroke.Count; i++) {
            buf.Add(Point.LPointFromLVec(m_LStroke[i].m_LPntFrame));
        }

        string strLP = JsonConvert.SerializeObject(buf);
        using (StreamWriter sw = new StreamWriter(Application.dataPath + "/Resources/RecoNumber/Lines/" + m_Name + ".txt"))
        {
            sw.Write(strLP);
        }
    }

    public void LoadLPnt() {
        TextAsset fileToLoad = (Resources.Load("RecoNumber/Lines/" + m_Name)) as TextAsset;
        string jsonText = fileToLoad.text;
        List<List<Point>> buf = JsonConvert.DeserializeObject<List<List<Point>>>(jsonText);
        m_LStroke.Clear();
        Color ColLoaded = Color.black;
        // The first character of the name must be a digit or int.Parse throws; "7bis" gives 7, and
        // 0 gives black instead of a ColorUtils color.
        int FirstDigit = int.Parse(m_Name.Substring(0, 1));

        if (FirstDigit == 0) {
            ColLoaded = Color.black;
        } else {
            ColLoaded = ColorUtils.GetColor((FirstDigit % 10).ToString());
        }

        for (int i = 0; i < buf.Count; i++) {
            Stroke stroke = new Stroke();
            stroke.m_Color = ColLoaded;
            stroke.m_LPntFrame = Point.LVecFromLPoint(buf[i]);
            // File coordinates become world units before the splines are computed.
            stroke.m_LPntFrame = LPntInfoToWorld(stroke.m_LPntFrame);
            stroke.ComputeSpline(m_LengthBetweenPoints, m_LengthBetweenPointsTutor);
            m_LStroke.Add(stroke);
        }
    }

    /// <summary>
    /// Inserts shifted copies of the other letter's strokes at the front in their order, so the
    /// latest appended letter comes first. Example: building 25 takes m_NbLetter from 1 to 0+1 = 1,
    /// then 2.
    /// </summary>
    public void Concat(NbrDrawLetter _KLD, Vector2 _Decal)
    {
        if (m_LStroke.Count == 0)
        {
            m_NbLetter = 0;
        }

        for (int i = 0; i < _KLD.m_LStroke.Count; i++)
        {
            m_LStroke.Insert(i, _KLD.m_LStroke[i].Copy(_Decal));
        }

        m_NbLetter += _KLD.m_NbLetter;
    }

    public int GetNbLetter()
    {
        return m_NbLetter;
    }
}
