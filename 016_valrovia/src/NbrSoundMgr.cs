/*
 * Speaks numbers and short phrases by chaining prerecorded clips, one clip per word or place-value
 * part. StartLanguage takes language codes from a culture and loads text listings of the clip
 * names in each Resources folder. PlayNumber and PlayNumberSentence split numbers into parts,
 * DecomposeNumber and FindNumberFile match each part to a listed clip, and the parts are queued as
 * a ComplexNumber sequence with an integer ID. Update must be called every frame: it starts each
 * sequence's next clip just before the current one ends, reports the new index to one shared
 * callback, and drops finished sequences. StartLanguage must run before any playback.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using TalreLin.School.Utilities;

public class NbrSoundMgr
{
	/// <summary>
	/// Clip-name listings per folder, filled by StartLanguage; entries are names without extension,
	/// matched exactly by FindNumberFile.
	/// </summary>
	static string[] m_AllBaseFiles		= null; 
	static string[] m_AllWinFiles		= null;
	static string[] m_AllLiaisonFiles	= null;
	static string[] m_AllMathFiles		= null;
	static string[] m_AllNoomsFiles		= null;
	static string[] m_AllTimeFiles		= null;
	static string[] m_AllIntFiles		= null;
	/// <summary>
	/// Resources root for the primary language, e.g. "Sound/Numbers/be" for fr-BE.
	/// </summary>
	static string m_DirRelativName;
	/// <summary>
	/// The primary code is the last hyphen segment of the culture name; the two secondary codes are
	/// regional suffixes tried before the plain clip name.
	/// </summary>
	static string m_PrimaryLang;
	static string m_SecundaryLang;
	static string m_SecundaryLang2;
	
	/// <summary>
	/// One callback shared by every sequence; each public play call overwrites it, so the latest
	/// caller's callback hears about all active sequences.
	/// </summary>
	static System.Action<int> m_CallBackStartPlay;
	
	/// <summary>
	/// Eleven buckets, indices 0 to 10, of NOOMS clip paths grouped by the number in their names.
	/// </summary>
	static List<string>[] m_NoomsFiles_PerNumber = new List<string>[11];
	/// <summary>
	/// Sequences currently playing; Update advances them and removes finished ones.
	/// </summary>
	static List<ComplexNumber> m_LComplexNumber = new List<ComplexNumber>();

	private enum LanguageVoices
	{
		uk,
		no,
		fr,
		es,
		dk,
		se,
		fi,
		zhcn
	};
	
	/// <summary>
	/// One word of a sequence: the name to look up, the option that picks the listing folder, and,
	/// once FindNumberFile succeeds, the folder and file it resolved to.
	/// </summary>
	public class NumberInfo
	{
		public NumberInfo(string _Name, Option _Option)
		{
			m_Name		= _Name;
			m_Option	= _Option;
			// Any name containing WAIT in any case is a pause: the text after its first four
			// characters is read as seconds, so "WAIT0.5" pauses half a second; if that text does
			// not parse, TryParse stores 0.
			if (m_Name.ToUpper().Contains("WAIT"))
			{
				float.TryParse(_Name.Substring(4), System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out m_WaitLength);
				m_Name = "WAIT";
			}
		}
		
		public string		m_Name;
		public Option		m_Option;
		public bool			m_FileFound = false;
		public string		m_FileName;
		public string		m_DirName;
		public float		m_WaitLength = 1f;

		/// <summary>
		/// Path under the language root, e.g. "LIAISON/70 LIAISON"; meaningful only after
		/// FindNumberFile has set both parts.
		/// </summary>
		public string GetRelativeFileName()
		{
			return m_DirName + "/" + m_FileName;
		}
	};
	
	/// <summary>
	/// A queued sequence: its list of words, the index of the one playing, and the real-time window
	/// that word occupies.
	/// </summary>
	public class ComplexNumber
	{
		/// <summary>
		/// Shared counter; each new sequence takes its value and increments it, so IDs differ
		/// within a run.
		/// </summary>
		public static int		m_IDCount;
		public AudioSource		m_AudioSource;
		public int				m_ID;
		/// <summary>
		/// Times come from Time.realtimeSinceStartup, so pauses and clip lengths are not affected
		/// by Time.timeScale.
		/// </summary>
		public float			m_CurrentStartTime = 0f;
		public float			m_CurrentEndTime = 0f;
		public List<NumberInfo>	m_LToPlay = new List<NumberInfo>();
		public int				m_CurrentToPlay = 0;

		public bool				m_IsPlayingListNum = false;
		
		public bool IsStillPlaying()
		{
			// Reports finished 0.05 s before the window ends, so Update starts the next word that
			// much before the current one stops.
			return Time.realtimeSinceStartup < (m_CurrentEndTime - 0.05f); 
		}
	};
	
	/// <summary>
	/// Sets the language codes, reloads every listing, rebuilds the NOOMS buckets from the fresh
	/// NOOMS listing, and forgets active sequences without stopping their audio.
	/// </summary>
	public static void StartLanguage(System.Globalization.CultureInfo culture)
	{
		m_PrimaryLang		= GetPrimaryLang(culture);
		// isRiksmal is false here, so nb-NO gets the "ALT" suffix.
		m_SecundaryLang 	= GetSecondaryLang(culture, false);
		m_SecundaryLang2	= GetSecondaryLang2(culture);
		
		m_DirRelativName		= "Sound/Numbers/" + m_PrimaryLang;
		m_AllBaseFiles			= ReadListing(m_DirRelativName + "/BASE");
		m_AllWinFiles			= ReadListing(m_DirRelativName + "/WIN");
		m_AllLiaisonFiles		= ReadListing(m_DirRelativName + "/LIAISON");
		m_AllMathFiles			= ReadListing(m_DirRelativName + "/MATH");
		m_AllNoomsFiles			= ReadListing(m_DirRelativName + "/NOOMS");
		m_AllTimeFiles			= ReadListing(m_DirRelativName + "/TIME");
		m_AllIntFiles			= ReadListing("Sound/Numbers/int");
		
		FillArray_NoomsFiles_PerNumber();
		
		m_LComplexNumber.Clear();
	}
	
	static string GetPrimaryLang(System.Globalization.CultureInfo culture)
	{
		// e.g. "fr-BE" gives "be" and "zh-CN" gives "cn", the code DecomposeNumber tests for; a
		// name without a hyphen is used whole.
		return(culture.Name.Split(new char[] { '-' })).Last().ToLower();
	}

	public static string GetSecondaryLang(System.Globalization.CultureInfo culture, bool isRiksmal = false)
	{
		// An empty result means no regional variant. fr-CH gets "S" here and "B" from
		// GetSecondaryLang2, so Swiss French tries both before the plain clip.
		switch (culture.Name)
		{
			case "fr-BE":
				return "B";
			case "fr-CH":
				return "S";
			case "nb-NO":
				if (isRiksmal == false)
				{
					return "ALT";
				}
				else
				{
					return string.Empty;
				}
			case "nn-NO":
				return "ALT";
			default:
				return string.Empty;
		}
	}
	
	public static string GetSecondaryLang2(System.Globalization.CultureInfo culture)
	{
		switch (culture.Name)
		{
		case "fr-CH":
			return "B";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// For each sequence whose current window has passed, moves to the next word and starts it, or
	/// marks the sequence finished after the last word. The callback gets the new index in both
	/// cases, so a value equal to the word count means the sequence is done.
	/// </summary>
	public static void	Update()
	{
		for (int i = 0; i < m_LComplexNumber.Count; ++i)
		{
			ComplexNumber CN = m_LComplexNumber[i];
			if (CN.m_IsPlayingListNum && !CN.IsStillPlaying())
			{
				CN.m_CurrentToPlay++;
				if (CN.m_CurrentToPlay >= CN.m_LToPlay.Count)
				{
					CN.m_IsPlayingListNum = false;
				}
				else
				{
					PlaySimpleNumber(CN, CN.m_LToPlay[CN.m_CurrentToPlay]);
				}
				if (m_CallBackStartPlay != null)
				{
					m_CallBackStartPlay(CN.m_CurrentToPlay);
				}
			}
		}
		
		// Removes at most one finished sequence per call; the rest wait for later calls. Breaking
		// right after RemoveAt avoids stepping past the element that shifts into index i.
		for (int i = 0; i < m_LComplexNumber.Count; ++i)
		{
			if (m_LComplexNumber[i].m_IsPlayingListNum == false)
			{
				m_LComplexNumber.RemoveAt(i);
				break;
			}
		}
	}
	
	
	/// <summary>
	/// With TIME every word looks for TIME clips; otherwise all words but the last use LIAISON
	/// clips and only the last takes _EndingStyle, e.g. ["3","4"] with WIN plays "3" as LIAISON and
	/// "4" as WIN. Each word may expand into several parts, and the result is the sequence ID or
	/// -1.
	/// </summary>
	public static int PlayNumberSentence(List<string> LToPlay, Option _EndingStyle = Option.BASE, System.Action<int> _CallBackStartPlay = null)
	{
		List<NumberInfo> LNumInfo = new List<NumberInfo>();
		if (_EndingStyle == Option.TIME)
		{
			int iCount = LToPlay.Count;
			
			for (int i = 0; i < iCount; ++i)
			{
				LNumInfo.AddRange(DecomposeNumber(new NumberInfo(LToPlay[i], Option.TIME)));
			}
		}
		else
		{
			int iLastToPlay = LToPlay.Count - 1;
			for (int i = 0; i < iLastToPlay; ++i)
			{
				LNumInfo.AddRange(DecomposeNumber(new NumberInfo(LToPlay[i], Option.LIAISON)));
			}
			LNumInfo.AddRange(DecomposeNumber( new NumberInfo(LToPlay[iLastToPlay], _EndingStyle) ));
		}
		m_CallBackStartPlay = _CallBackStartPlay;
		return PlayNumberSentence(LNumInfo);
	}

	/// <summary>
	/// Plays the decimal text of Num as a one-word sentence; the shared callback is replaced even
	/// when _CallBackStartPlay is null.
	/// </summary>
	public static int PlayNumber(int Num, Option _option = Option.BASE, System.Action<int> _CallBackStartPlay = null)
	{
		m_CallBackStartPlay = _CallBackStartPlay;
		
		return PlayNumberSentence(DecomposeNumber(new NumberInfo(Num.ToString(), _option)));
	}
	
	public static bool IsStillPlayingSentence(int SequenceID)
	{
		for (int i = 0; i < m_LComplexNumber.Count; ++i)
		{
			if (m_LComplexNumber[i].IsStillPlaying())
			{
				return true;
			}
		}
		
		return false;
	}

	public static int GetNbStillToPlayInSentence(int SequenceID)
	{
		for (int i = 0; i < m_LComplexNumber.Count; ++i)
		{
			ComplexNumber CN = m_LComplexNumber[i];
			if (CN.m_ID == SequenceID)
			{
				// Counts words after the current one, e.g. 5 words at index 1 gives 3; an unknown
				// or removed ID gives 0.
				return CN.m_LToPlay.Count - 1 - CN.m_CurrentToPlay;
			}
		}
		return 0;
	}

	public static void ReplaceEndWithNewSequence(int SequenceID, int _HowManyWordsToCut, List<string> _LNewEndToPlay)
	{
		for (int i = 0; i < m_LComplexNumber.Count; ++i)
		{
			ComplexNumber CN = m_LComplexNumber[i];
			if (CN.m_ID == SequenceID)
			{
				// Needs _HowManyWordsToCut no larger than the list length. New words are added as
				// LIAISON entries without DecomposeNumber, so each must match a clip name or WAIT
				// directly; an unknown ID changes nothing.
				CN.m_LToPlay.RemoveRange(CN.m_LToPlay.Count - _HowManyWordsToCut, _HowManyWordsToCut);
				int iCount = _LNewEndToPlay.Count;
				for (int j = 0; j < iCount; ++j)
				{
					CN.m_LToPlay.Add(new NumberInfo(_LNewEndToPlay[j], Option.LIAISON));
				}
				break;
			}
		}
	}

	/// <summary>
	/// Stops the current clip and drops the sequence; no callback fires and its remaining words
	/// never play.
	/// </summary>
	public static void Abort(int IDNumber)
	{
		for (int i = 0; i < m_LComplexNumber.Count; ++i)
		{
			if (m_LComplexNumber[i].m_ID == IDNumber)
			{
				if (m_LComplexNumber[i].m_AudioSource != null)
				{
					m_LComplexNumber[i].m_AudioSource.Stop();
				}
				m_LComplexNumber.RemoveAt(i);
				break;
			}
		}
	}
	
	public static void AbortAll()
	{
		for (int i = 0; i < m_LComplexNumber.Count; ++i)
		{
			// A sequence paused on WAIT has no AudioSource, hence the null check.
			if (m_LComplexNumber[i].m_AudioSource != null)
			{
				m_LComplexNumber[i].m_AudioSource.Stop();
			}
		}
		m_LComplexNumber.Clear();
	}
	
	/// <summary>
	/// Same as the public overload, but takes text and leaves the shared callback as it was.
	/// </summary>
	private static int PlayNumber(string Num, Option _option = Option.BASE)
	{
		return PlayNumberSentence(DecomposeNumber(new NumberInfo(Num, _option)));
	}

	/// <summary>
	/// Each name, through ToString, is also a listing folder and a file-name suffix, so renaming a
	/// member changes which clips are found.
	/// </summary>
	public enum Option
	{
		BASE = 0,
		WIN,
		LIAISON,
		MATH,
		TIME
	};
	
	/// <summary>
	/// Returns the whole name as one part when a clip is listed for it; otherwise splits an integer
	/// into place-value parts. Only the last part keeps the caller's option; earlier parts take
	/// LIAISON, or BASE when nothing follows them. Example 2345 with BASE: "2000" LIAISON, "300"
	/// LIAISON, "45" BASE. From 10000 up, thousands are a count plus the "1000 MILLIER" clip:
	/// 123456 gives "100", "23", "1000 MILLIER", "400", "56".
	/// </summary>
	static List<NumberInfo> DecomposeNumber(NumberInfo _NumInfo)
	{
		if (m_PrimaryLang == "cn")
		{
			return DecomposeNumber_zhcn(_NumInfo);
		}
		
		// Need to be divided (thousands, hundreds/tens/units)
		List<NumberInfo> LRes = new List<NumberInfo>();
		if (FindNumberFile(_NumInfo))
		{
			LRes.Add(_NumInfo);
			return LRes;
		}
		
		if (_NumInfo.m_Option == Option.TIME)
		{
			_NumInfo.m_Name = _NumInfo.m_Name.ToUpperWithoutDiacritics();
			if (FindNumberFile(_NumInfo))
			{
				LRes.Add(_NumInfo);
				return LRes;
			}
		}

		int iNbr;
		// A non-numeric name with no clip is logged and replaced by a single PLUS entry, so the
		// sequence still has one word.
		if (int.TryParse(_NumInfo.m_Name, out iNbr) == false)
		{
			Debug.LogError("Unknown sound (" + _NumInfo.m_Name + ") in current language (" + m_PrimaryLang + ")");
		
			NumberInfo noom = new NumberInfo("PLUS", _NumInfo.m_Option);
			LRes.Add(noom);
			return LRes;
		}
		int iNum = int.Parse(_NumInfo.m_Name);

		int iUnit		= iNum % 10;
		int iTens		= (iNum / 10) % 10 * 10;
		int iHundreds	= (iNum / 100) % 10 * 100;
		int iThousands	= (iNum / 1000) % 10 * 1000;
		int iTenThousands	= (iNum / 10000) % 10 * 10000;
		int iHundateds	= (iNum / 100000) % 10 * 100000;
		if (iNum >= 10000)
		{
			int iNbrThousands = (iTenThousands + iThousands) / 1000;
			if (iHundateds != 0)
			{
				NumberInfo noom = new NumberInfo((iHundateds / 1000).ToString(), (iNbrThousands == 0) ? Option.BASE : Option.LIAISON);
				LRes.Add(noom);
			}
			if (iNbrThousands != 0)
			{
				NumberInfo noom = new NumberInfo(iNbrThousands.ToString(), (iNum % 1000 == 0) ? Option.BASE : Option.LIAISON);
				LRes.Add(noom);
			}
			LRes.Add(new NumberInfo("1000 MILLIER", (iNum % 1000 == 0) ? Option.BASE : Option.LIAISON));
		}
		else if (iThousands != 0)
		{
			NumberInfo noom = new NumberInfo(iThousands.ToString(), (iNum % 1000 == 0) ? Option.BASE : Option.LIAISON);
			LRes.Add(noom);
		}
		if (iHundreds != 0)
		{
			// For primary code "se", 100 to 199 use the "100 CENTAINE" clip instead of "100".
			if (m_PrimaryLang == "se" && iHundreds == 100 && iNum < 200)
			{
				LRes.Add(new NumberInfo("100 CENTAINE", (iNum % 100 == 0) ? Option.BASE : Option.LIAISON));
			}
			else
			{
				NumberInfo noom = new NumberInfo(iHundreds.ToString(), (iNum % 100 == 0) ? Option.BASE : Option.LIAISON);
				LRes.Add(noom);
			}
		}

		// Tens and units stay together, e.g. 45 rather than 40 and 5, so each value 1 to 99 needs
		// its own clip or the lookup fails at play time.
		if (iTens + iUnit != 0)
		{
			NumberInfo noom = new NumberInfo((iTens + iUnit).ToString(), _NumInfo.m_Option);
			LRes.Add(noom);
		}
		return LRes;
	}

	/// <summary>
	/// Used for primary code "cn": groups by ten-thousands and inserts a "0" part where a zero
	/// digit sits between spoken parts. Example 10234: "10000" LIAISON, "0" LIAISON, "200" LIAISON,
	/// "34". From 100000 up, the ten-thousands count comes before "10000 MILLIER": 230000 gives
	/// "23", "10000 MILLIER" BASE.
	/// </summary>
	static List<NumberInfo> DecomposeNumber_zhcn(NumberInfo _NumInfo)
	{
		List<NumberInfo> LRes = new List<NumberInfo>();
		if (FindNumberFile(_NumInfo))
		{
			LRes.Add(_NumInfo);
			return LRes;
		}

		int iNbr;
		if (int.TryParse(_NumInfo.m_Name, out iNbr) == false)
		{
			Debug.LogError("Unknown sound (" + _NumInfo.m_Name + ") in current language (" + m_PrimaryLang + ")");

			NumberInfo noom = new NumberInfo("PLUS", _NumInfo.m_Option);
			LRes.Add(noom);
			return LRes;
		}
		int iNum = int.Parse(_NumInfo.m_Name);

		int iUnit = iNum % 10;
		int iTens = (iNum / 10) % 10 * 10;
		int iHundreds = (iNum / 100) % 10 * 100;
		int iThousands = (iNum / 1000) % 10 * 1000;
		int iTenThousands = (iNum / 10000) % 10 * 10000;
		int iHundateds = (iNum / 100000) % 10 * 100000;

		if (iNum >= 10000)
		{
			if (iHundateds == 0)
			{
				NumberInfo noom = new NumberInfo(iTenThousands.ToString(), (iNum % 10000 == 0) ? Option.BASE : Option.LIAISON);
				LRes.Add(noom);
			}
			else
			{
				int iNbrThousands = (iHundateds + iTenThousands) / 10000;
				if (iNbrThousands != 0)
				{
					LRes.Add(new NumberInfo(iNbrThousands.ToString(), Option.LIAISON));
					LRes.Add(new NumberInfo("10000 MILLIER", (iNum % 10000 == 0) ? Option.BASE : Option.LIAISON));
				}
			}
		}
		if (iThousands != 0)
		{
			NumberInfo noom = new NumberInfo(iThousands.ToString(), (iNum % 1000 == 0) ? Option.BASE : Option.LIAISON);
			LRes.Add(noom);
		}
		else if (iThousands == 0 && iNum >= 10000 && iNum % 1000 != 0)
		{
			LRes.Add(new NumberInfo("0", Option.LIAISON));
		}

		if (iHundreds != 0)
		{
			NumberInfo noom = new NumberInfo(iHundreds.ToString(), (iNum % 100 == 0) ? Option.BASE : Option.LIAISON);
			LRes.Add(noom);
		}
		else if (iHundreds == 0 && iNum >= 1000 && iThousands != 0 && iNum % 100 != 0)
		{
			LRes.Add(new NumberInfo("0", Option.LIAISON));
		}
		
		if (iTens + iUnit != 0)
		{
			NumberInfo noom = new NumberInfo((iTens + iUnit).ToString(), _NumInfo.m_Option);
			LRes.Add(noom);
		}
		return LRes;
	}

	/// <summary>
	/// Resolves a name to a listed clip, stores folder and file on _NumInfo, and returns false when
	/// none matches. Order: WAIT with no file, the math listing, the shared int listing, then for
	/// WIN, LIAISON and TIME the option's listing with secondary, secondary2 and no suffix, and
	/// finally BASE in the same three forms. Example fr-BE "70" LIAISON tries "70 B LIAISON", "70
	/// LIAISON", "70 LIAISON", "70 B", "70 ", "70".
	/// </summary>
	static bool FindNumberFile(NumberInfo _NumInfo)
	{
		if (_NumInfo.m_Name == "WAIT")
		{
			return true;
		}
		
		// check for math sound
		if (Array.IndexOf(m_AllMathFiles, _NumInfo.m_Name) != -1)
		{
			_NumInfo.m_FileFound	= true;
			_NumInfo.m_FileName		= _NumInfo.m_Name;
			_NumInfo.m_DirName		= "Math";
			return true;
		}
		else if (Array.IndexOf(m_AllIntFiles, _NumInfo.m_Name) != -1)
		{
			_NumInfo.m_FileFound	= true;
			_NumInfo.m_FileName		= _NumInfo.m_Name;
			_NumInfo.m_DirName		= "int";
			return true;
		}
		
		string sFullTmp;
		if (_NumInfo.m_Option == Option.WIN || _NumInfo.m_Option == Option.LIAISON || _NumInfo.m_Option == Option.TIME)
		{
			string[] allFiles = null;
			switch (_NumInfo.m_Option)
			{
				case Option.WIN:
					allFiles = m_AllWinFiles;
					break;
				case Option.LIAISON:
					allFiles = m_AllLiaisonFiles;
					break;
				case Option.MATH:
					allFiles = m_AllWinFiles;
					break;
				case Option.TIME:
					allFiles = m_AllTimeFiles;
					break;
				default:
					break;
			}

			// check with secondary language first, then win, then base, then not found
			sFullTmp = _NumInfo.m_Name + " " + m_SecundaryLang + " ";
			sFullTmp += _NumInfo.m_Option.ToString();
			if (Array.IndexOf(allFiles, sFullTmp) != -1)
			{
				_NumInfo.m_FileFound	= true;
				_NumInfo.m_FileName		= sFullTmp;
				_NumInfo.m_DirName		= _NumInfo.m_Option.ToString();
				return true;
			}

			// check with secondary2 language first, then win, then base, then not found
			sFullTmp = _NumInfo.m_Name + " " + m_SecundaryLang2 + " ";
			sFullTmp += _NumInfo.m_Option.ToString();
			if (Array.IndexOf(allFiles, sFullTmp) != -1)
			{
				_NumInfo.m_FileFound = true;
				_NumInfo.m_FileName = sFullTmp;
				_NumInfo.m_DirName = _NumInfo.m_Option.ToString();
				return true;
			}

			sFullTmp = _NumInfo.m_Name + " " +  _NumInfo.m_Option.ToString();
			if (Array.IndexOf(allFiles, sFullTmp) != -1)
			{
				_NumInfo.m_FileFound	= true;
				_NumInfo.m_FileName		= sFullTmp;
				_NumInfo.m_DirName		= _NumInfo.m_Option.ToString();
				return true;
			}
		}
		
		// check all without end of word
		sFullTmp = _NumInfo.m_Name + " " + m_SecundaryLang;
		if (Array.IndexOf(m_AllBaseFiles, sFullTmp) != -1)
		{
			_NumInfo.m_FileFound	= true;
			_NumInfo.m_FileName		= sFullTmp;
			_NumInfo.m_DirName		= "BASE";
			return true;
		}
		sFullTmp = _NumInfo.m_Name + " " + m_SecundaryLang2;
		if (Array.IndexOf(m_AllBaseFiles, sFullTmp) != -1)
		{
			_NumInfo.m_FileFound = true;
			_NumInfo.m_FileName = sFullTmp;
			_NumInfo.m_DirName = "BASE";
			return true;
		}
		sFullTmp = _NumInfo.m_Name;
		if (Array.IndexOf(m_AllBaseFiles, sFullTmp) != -1)
		{
			_NumInfo.m_FileFound	= true;
			_NumInfo.m_FileName		= sFullTmp;
			_NumInfo.m_DirName		= "BASE";
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns false only when the name resolves to nothing; then no sound starts and the sequence
	/// keeps its old window, which has already passed, so the next Update moves on.
	/// </summary>
	static bool PlaySimpleNumber(ComplexNumber CN, NumberInfo Num)
	{
		if (FindNumberFile(Num))
		{
			if (Num.m_Name == "WAIT")
			{
				// A pause has no AudioSource; its window is just m_WaitLength seconds from now.
				if (CN != null)
				{
					CN.m_AudioSource = null;
					CN.m_CurrentStartTime = Time.realtimeSinceStartup;
					CN.m_CurrentEndTime = CN.m_CurrentStartTime + Num.m_WaitLength;
				}
				return true;
			}
			
			AudioSource AS;
			string dirRelativeName = m_DirRelativName;
			string fileName = Num.GetRelativeFileName();

			// Clips from the int listing live under "Sound/Numbers/int", outside the language
			// folder.
			if (fileName.Contains("int/"))
			{
				dirRelativeName = "Sound/Numbers";
			}

			AS  = SoundMgr.PlaySoundOnCam(dirRelativeName + "/" + fileName, 1f, false);
			if (AS == null || AS.clip == null)
			{
				Debug.Log ("PlaySimpleNumber : Can't find sound => " + dirRelativeName + "/" + fileName );
			}
	
			if (CN != null)
			{
				CN.m_AudioSource = AS;
				CN.m_CurrentStartTime = Time.realtimeSinceStartup;
				// A missing clip gives a zero-length window, so the next Update moves past it.
				CN.m_CurrentEndTime = CN.m_CurrentStartTime + ((AS != null && AS.clip != null) ? AS.clip.length : 0f);
			}
			return true;
		}
		return false;
	}

	
	/// <summary>
	/// Starts the first word at once and reports index 0 before the ID is assigned; an empty list
	/// gives -1 and nothing is queued.
	/// </summary>
	static int PlayNumberSentence(List<NumberInfo> LNumInfo)
	{
		if (LNumInfo.Count == 0)
		{
			return -1;
		}
		
		ComplexNumber CN = new ComplexNumber();
		CN.m_CurrentToPlay = 0;
		CN.m_IsPlayingListNum = true;
		CN.m_LToPlay = LNumInfo;
		PlaySimpleNumber(CN, CN.m_LToPlay[0]);
		if (m_CallBackStartPlay != null)
		{
			m_CallBackStartPlay(0);
		}

		CN.m_ID = ComplexNumber.m_IDCount++;
		m_LComplexNumber.Add(CN);
		return CN.m_ID;
	}

	/// <summary>
	/// whichNum must be 0 to 10; the stored list itself is returned, so changing it changes the
	/// bucket.
	/// </summary>
	public static List<string> GetNoomsReactionsFiles(int whichNum)
	{
		return m_NoomsFiles_PerNumber[whichNum];
	}
	
	static void FillArray_NoomsFiles_PerNumber()
	{
		for (int i = 0; i < m_NoomsFiles_PerNumber.Length; ++i)
		{
			m_NoomsFiles_PerNumber[i] = new List<string>();
		}
		
		for (int i = 0; i < m_AllNoomsFiles.Length; ++i)
		{
			// Characters 5 and 6 of each listed name give the bucket, e.g. "07" there puts the
			// path in bucket 7.
			int value = int.Parse(m_AllNoomsFiles[i].Substring(5,2));
			m_NoomsFiles_PerNumber[value].Add("Sound/Numbers/" + m_PrimaryLang + "/NOOMS/" + m_AllNoomsFiles[i]);
		}
	}
	static string[] ReadListing(string _DirName)
	{
		// Resources.Load takes the path without extension, so this finds the List text asset; a
		// missing listing gives an empty array and every lookup in that folder fails.
		var asset = Resources.Load(_DirName + "/List");
		if (asset == null)
		{
			return new string[0];
		}
		else
		{
			// Splitting on both CR and LF with empties removed accepts CRLF or LF listings.
			return (asset as TextAsset).text.Split(new char[] {'\n','\r' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
	
	/// <summary>
	/// Writes the listing ReadListing reads: each file name in the folder without path or
	/// extension, skipping .meta files and List.txt itself, one per CRLF line. Works on a
	/// file-system path and does nothing if the folder is missing.
	/// </summary>
	static void CreateListing(string _DirName)
	{
		if (System.IO.Directory.Exists(_DirName) == false)
		{
			return;
		}
		string sResult = "";
		string[] allFiles = System.IO.Directory.GetFiles(_DirName);
		for (int fileIdx = 0; fileIdx < allFiles.Length; ++fileIdx)
		{
			bool bAcceptFile = true;
			if (allFiles[fileIdx].Contains(".meta"))
			{
				bAcceptFile = false;
			}
			if (allFiles[fileIdx].Contains("List.txt"))
			{
				bAcceptFile = false;
			}
			if (bAcceptFile)
			{	
				int iDotPos = allFiles[fileIdx].LastIndexOf('.');
				int iSlashPos = allFiles[fileIdx].LastIndexOfAny(new char[] {'/','\\'});
				sResult += allFiles[fileIdx].Substring(iSlashPos + 1, iDotPos - iSlashPos - 1) + "\r\n";
			}
		}
		
		using (StreamWriter outfile = new StreamWriter(_DirName + "/List.txt"))
		{
			outfile.Write(sResult);
		}
	}
}
