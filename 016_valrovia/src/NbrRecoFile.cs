/*
 * Serializes a handwriting sample to a line-based text format and reads it back: strokes as point
 * lists, the recognition result, the target letter, a readability score and per-stroke timings.
 * Info.ToString writes the format that Info.Parse reads. SaveInfo names the file from the target,
 * readability and current time, writes it through SaveTxtInFile and records the path in the static
 * m_LastSavedFileName. StartFiles lists the files of a Data subfolder into m_LFiles once.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class NbrRecoFile
{
	/// <summary>
	/// Full file paths collected by StartFiles; null until the first call.
	/// </summary>
	public List<string> m_LFiles;

	/// <summary>
	/// Static, so every NbrRecoFile instance sees the path written by the most recent SaveInfo.
	/// </summary>
	public static string m_LastSavedFileName = "";
	public NbrRecoFile()
	{
	}

	public string GetDir()
	{
		// When the data path lies inside a ".app" bundle, the Data folder is looked for two levels
		// up instead of one.
		if (Application.dataPath.Contains(".app")) {
			return Application.dataPath + "/../../Data";
		} else {
			return Application.dataPath + "/../Data";
		}
	}


	public void StartFiles(string _DirName)
	{
		// The listing is built only while the list is null or empty, so a later call with another
		// folder name keeps the first listing.
		if (m_LFiles == null || m_LFiles.Count == 0) {
			m_LFiles = new List<string>();

			string[] resultFiles = null;
			string dirName = GetDir();
			dirName = dirName + "/" + _DirName;
			if (Directory.Exists(dirName)) {
				resultFiles = (Directory.GetFiles(dirName));
				for (int i = 0; i < resultFiles.Length; i++) {
					// Skips any entry whose path contains "DS_Store".
					if (!resultFiles[i].Contains("DS_Store"))
						m_LFiles.Add(resultFiles[i]);
				}
			} else {
				Debug.Log("Directory inexistant: " + dirName);
			}
		}
	}

	public class Info
	{
		/// <summary>
		/// From the declarations, UNSUPPORTED is 0, V1 is 1, V2 is 2, MAX is 3 and LAST equals V2,
		/// which lets Parse gate fields with &gt;= comparisons.
		/// </summary>
		public enum VersionType
		{
			UNSUPPORTED = 0,
			V1 = ( UNSUPPORTED + 1 ), /// Fisrt readability measured
			V2,							/// add time information for each strok
			MAX,
			LAST = ( MAX - 1 ),
		}
		/// <summary>
		/// Only V1 and V2 have text names; any other value becomes "Unsupported", which
		/// StringToVersion maps back to UNSUPPORTED.
		/// </summary>
		public static String VersionToString(VersionType _Ver)
		{
			if (_Ver == VersionType.V1) {
				return "V1";
			} else if (_Ver == VersionType.V2) {
				return "V2";
			} else {
				return "Unsupported";
			}
		}
		public static VersionType StringToVersion(String _Str)
		{
			if (_Str == "V1") {
				return VersionType.V1;
			} else if (_Str == "V2") {
				return VersionType.V2;
			} else {
				return VersionType.UNSUPPORTED;
			}
		}
		/// <summary>
		/// New samples are written as V2, the version that carries both timing lists.
		/// </summary>
		public VersionType m_Version = VersionType.V2;
		public List<List<Vector2>> m_LLPnt = new List<List<Vector2>>();
		public bool m_LetterFound = false;
		public String m_NameLetterFound = "";
		public float m_ScaleLetterFound = 1.0f;
		/// <summary>
		/// Keeps the default DateTime unless the constructor stamps it with DateTime.Now or Parse
		/// reads it.
		/// </summary>
		public DateTime m_TimeOfWriting;

		/// <summary>
		/// Stays "-1" unless set or parsed; SaveInfo falls back to "Nope_" only when this is the
		/// empty string.
		/// </summary>
		public String m_NameLetterTarget = "-1";
		public int m_ReadabilityTarget = 0;

		public List<long> m_TimeBetweenStrokeInTicks = new List<long>();
		public List<long> m_TimeDrawingStrokeInTicks = new List<long>();

		public Info(bool _SetTimeOfWritingAtNow = false)
		{
			if (_SetTimeOfWritingAtNow) {
				m_TimeOfWriting = DateTime.Now;
			}
		}

		/// <summary>
		/// Each value goes on its own "\r\n"-terminated line, in the order Parse reads them. The
		/// order is: version, stroke count, a point-count line and a point line for each stroke,
		/// found flag, found name, scale, time of writing, target name and readability. The two
		/// timing lists follow, each as a count line and then a ';'-separated line.
		/// </summary>
		public override String ToString()
		{
			String Result = "";
			/// Version
			Result = Result + VersionToString(m_Version) + "\r\n";
			Result = Result + m_LLPnt.Count.ToString() + "\r\n";
			/// Une liste de les Ll Pnt
			for (int Stroke = 0; Stroke < m_LLPnt.Count; Stroke++) {
				Result = Result + m_LLPnt[Stroke].Count.ToString() + "\r\n";
				for (int PointInStroke = 0; PointInStroke < m_LLPnt[Stroke].Count; PointInStroke++) {
					if (PointInStroke != 0) {
						Result = Result + ";";
					}
					Result = Result + "(";
					// With "#.0000" and the invariant culture, the point (12.5, 3) is written as
					// "(12.5000,3.0000)". Values between -1 and 1 lose their leading zero, so 0.5
					// becomes ".5000", which float.Parse still reads.
					Result = Result + m_LLPnt[Stroke][PointInStroke].x.ToString("#.0000", CultureInfo.InvariantCulture);
					Result = Result + ",";
					Result = Result + m_LLPnt[Stroke][PointInStroke].y.ToString("#.0000", CultureInfo.InvariantCulture);
					Result = Result + ")";
				}
				Result = Result + "\r\n";
			}
			Result = Result + m_LetterFound.ToString() + "\r\n";
			Result = Result + m_NameLetterFound + "\r\n";
			Result = Result + m_ScaleLetterFound.ToString(CultureInfo.InvariantCulture) + "\r\n";
			Result = Result + m_TimeOfWriting.ToString() + "\r\n";

			Result = Result + m_NameLetterTarget + "\r\n";
			Result = Result + m_ReadabilityTarget.ToString() + "\r\n";

			/// GetTimeBetween
			Result = Result + m_TimeBetweenStrokeInTicks.Count.ToString() + "\r\n";
			// An empty list still writes its count line "0" and an empty value line, so Parse
			// finds the lines it expects.
			for (int Stroke = 0; Stroke < m_TimeBetweenStrokeInTicks.Count; Stroke++) {
				if (Stroke != 0) {
					Result = Result + ";";
				}
				Result = Result + m_TimeBetweenStrokeInTicks[Stroke].ToString();
			}
			Result = Result + "\r\n";

			/// GetTimeDown
			Result = Result + m_TimeDrawingStrokeInTicks.Count.ToString() + "\r\n";
			for (int Stroke = 0; Stroke < m_TimeDrawingStrokeInTicks.Count; Stroke++) {
				if (Stroke != 0) {
					Result = Result + ";";
				}
				Result = Result + m_TimeDrawingStrokeInTicks[Stroke].ToString();
			}
			Result = Result + "\r\n";
			return Result;
		}
		/// <summary>
		/// Drops every '\r' so Parse can split on '\n' alone.
		/// </summary>
		private String RemoveSlashR(String _Src)
		{
			String Result = "";
			for (int i = 0; i < _Src.Length; i++) {
				if (_Src[i] != '\r') {
					Result = Result + _Src[i];
				}
			}
			return Result;
		}
		private void MoveLetter(float _X, float _Y)
		{
			for (int Stroke = 0; Stroke < m_LLPnt.Count; Stroke++) {
				for (int PointInStroke = 0; PointInStroke < m_LLPnt[Stroke].Count; PointInStroke++) {
					Vector2 P = m_LLPnt[Stroke][PointInStroke];
					P.x = P.x + _X;
					P.y = P.y + _Y;
					m_LLPnt[Stroke][PointInStroke] = P;
				}
			}
		}
		/// <summary>
		/// Reads the ToString format line by line, advancing the IDLine cursor. The int, bool,
		/// float and DateTime parse calls throw on a malformed line.
		/// </summary>
		public void Parse(String _Src)
		{
			char[] LineSeparator = { '\n' };
			char[] ListSeparator = { ';' };
			char[] PntSeparator = { '(', ')', ',', ';' };

			/// Get rid of EndLine
			_Src = RemoveSlashR(_Src);

			/// Split ligne
			String[] LLigne = _Src.Split(LineSeparator);
			/// Parcourir les lignes et ajouter les indormations dans notre structure
			int IDLine = 0;
			String SVersion = LLigne[IDLine];
			m_Version = StringToVersion(SVersion);
			// The cursor moves past the first line only when that line names a known version.
			// Otherwise the first line is read as the stroke count, and the version-gated target,
			// readability and timing lines below are skipped.
			if (m_Version != VersionType.UNSUPPORTED) {
				++IDLine;
			} else {
				Debug.Log("NbrRecoFile: Unsuported file version");
			}
			int NbStroke = int.Parse(LLigne[IDLine++]);
			m_LLPnt.Clear();
			/// Le barycentre du Mot detecté
			Vector2 barycentre = Vector2.zero;
			int addCount = 0;
			for (int Stroke = 0; Stroke < NbStroke; Stroke++) {
				int nbPnt = int.Parse(LLigne[IDLine++]);
				List<Vector2> LPnt = new List<Vector2>();
				String[] LPntSerialized = LLigne[IDLine++].Split(ListSeparator);
				// A count mismatch is only logged; the loop below still reads nbPnt entries from
				// the split line.
				if (LPntSerialized.Length != nbPnt) {
					Debug.Log("NbrRecoFile: Error in reading NbPnt NbPnt = " + nbPnt.ToString() + " Pnt.Lentgh = " + LPntSerialized.Length.ToString());
				}
				for (int i = 0; i < nbPnt; i++) {
					// Splitting "(12.5000,3.0000)" on '(' ')' ',' ';' gives "", "12.5000",
					// "3.0000", "", so x sits at index 1 and y at index 2.
					String[] PntSer = LPntSerialized[i].Split(PntSeparator);

					Vector2 P;
					/// Petite bizaressrie on récupère le x dans PntSer[1]
					P.x = float.Parse(PntSer[1], CultureInfo.InvariantCulture);
					P.y = float.Parse(PntSer[2], CultureInfo.InvariantCulture);
					barycentre.x = barycentre.x + P.x;
					barycentre.y = barycentre.y + P.y;
					++addCount;
					LPnt.Add(P);
				}
				m_LLPnt.Add(LPnt);
			}
			// The sum divided by addCount is the mean of all points, so this offset puts the
			// letter's mean at (-2, 10). For example, a point equal to the mean ends at mean -
			// mean - 2 in x and mean - mean + 10 in y.
			MoveLetter(-barycentre.x / addCount - 2, -barycentre.y / addCount + 10);
			m_LetterFound = bool.Parse(LLigne[IDLine++]);
			m_NameLetterFound = LLigne[IDLine++];
			m_ScaleLetterFound = float.Parse(LLigne[IDLine++], CultureInfo.InvariantCulture);
			m_TimeOfWriting = DateTime.Parse(LLigne[IDLine++]);
			if (m_Version >= VersionType.V1) {
				m_NameLetterTarget = LLigne[IDLine++];
				m_ReadabilityTarget = int.Parse(LLigne[IDLine++]);
			}
			if (m_Version >= VersionType.V2) {
				/// GetTimeBetween
				int NbTimeUp = int.Parse(LLigne[IDLine++]);
				m_TimeBetweenStrokeInTicks.Clear();
				String[] LTimeUpSerialized = LLigne[IDLine++].Split(ListSeparator);
				// An empty list is stored as an empty line, which Split turns into one empty
				// entry, so a mismatch is reported only when the count is non-zero.
				if (LTimeUpSerialized.Length != NbTimeUp && NbTimeUp != 0) {
					Debug.Log("Error in reading NbTimeUp NbTimeUp = " + NbTimeUp.ToString() + " timeUp.Lentgh = " + LTimeUpSerialized.Length.ToString());
				}
				for (int i = 0; i < NbTimeUp; i++) {
					m_TimeBetweenStrokeInTicks.Add(long.Parse(LTimeUpSerialized[i]));
				}
				/// GetTimeDown
				int NbTimeDown = int.Parse(LLigne[IDLine++]);
				m_TimeDrawingStrokeInTicks.Clear();
				String[] LTimeDownSerialized = LLigne[IDLine++].Split(ListSeparator);
				if (LTimeDownSerialized.Length != NbTimeDown && NbTimeDown != 0) {
					Debug.Log("Error in reading NbTimeDown NbTimeDown = " + NbTimeDown.ToString() + " timeDown.Lentgh = " + LTimeDownSerialized.Length.ToString());
				}
				for (int i = 0; i < NbTimeDown; i++) {
					m_TimeDrawingStrokeInTicks.Add(long.Parse(LTimeDownSerialized[i]));
				}
			}
		}
	};

	/// <summary>
	/// With _AbsolutePath the folder is created first and used as given; otherwise the file goes
	/// under GetDir and the folder is not created here.
	/// </summary>
	public string SaveInfo(string _DirName, Info _Info, bool _AbsolutePath = false)
	{
		String Txt = _Info.ToString();
		String FileName = "";
		if (_Info.m_NameLetterTarget != "") {
			FileName = _Info.m_NameLetterTarget;
			// "#.0" formats the integer with one decimal, so readability 3 gives "3.0" and 0 gives
			// ".0". A target "A" then starts the name with "A_3.0_".
			FileName = FileName + "_" + _Info.m_ReadabilityTarget.ToString("#.0") + "_";
		} else {
			FileName = "Nope_";
		}
		// Current-culture date text can contain spaces, '/' and ':', and the replacements below
		// turn these into '_' so the name is valid as a file name.
		FileName = FileName + DateTime.Now.ToString();
		/// On y va à la bourrin
		FileName = FileName.Replace(" ", "_");
		FileName = FileName.Replace("/", "_");
		FileName = FileName.Replace(":", "_");

		if (_AbsolutePath) {
			Directory.CreateDirectory(_DirName);
			m_LastSavedFileName = _DirName + "/" + FileName + ".txt";
		} else {
			m_LastSavedFileName = GetDir() + "/" + _DirName + "/" + FileName + ".txt";
		}
		SaveTxtInFile(Txt, m_LastSavedFileName);

		return m_LastSavedFileName;
	}

	public static void SaveTxtInFile(string _Txt, string _FileName)
	{
		// The using block disposes the writer, which flushes and closes the file; an existing file
		// with the same name is overwritten.
		using (StreamWriter outputFile = new StreamWriter(_FileName)) {
			outputFile.Write(_Txt);
		}
	}

	/// <summary>
	/// Returns the whole file content as one string, the form Info.Parse takes.
	/// </summary>
	public static string ReadTxtInFile(string _FileName)
	{
		using (StreamReader reader = new StreamReader(_FileName)) {
			String File = reader.ReadToEnd();
			return File;
		}
	}
}
