/*
 * Holds translated strings per language as key-to-text dictionaries, loaded from text assets named
 * Text/Trad_ plus a culture code through Resources. They are shared through a single instance that
 * is created lazily on first use. The constructor marks every language unloaded, fills the
 * language-to-culture table, loads a fixed set of languages and cross-checks their keys;
 * ForceLanguages later replaces that set. Get looks up text in the dictionary of the language
 * PrefMgr reports as current, so that language must be loaded or the lookup throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Globalization;

//pas utiliser le resource manager de unity car on ote le ".txt" a chaque fichier 
[System.Obsolete("Use glocalizer module instead")]
public class TextMgr
{
	// -------------------------------------------------------
	// Enum
	public enum Language
	{
		/// <summary>
		/// Values serve as dictionary keys and are counted up to Max, which is a bound rather than
		/// a language. Every value below Max has a culture code in InitializeExtensions.
		/// </summary>
		English,
		French,
		Norwegian,
		Swedish,
		Spanish,
		Korean,
		Italian,
		Danish,
        German,
		Russian,
		ChineseTraditional,
		Finnish,
		Dutch,
		Estonian,
		Czech,
		Lithuanian,
		Hungarian,
		Japanese,
		NorwegianBokmal,
		NorwegianNynorsk,
		Max
	}

	public enum SubLanguage
	{
		None,
		Switzerland,
		Belgium,
		Riksmal
	}

	// -------------------------------------------------------
	// Var
	// dictionary
	private Dictionary<Language, Dictionary<string, string>> m_Dictionaries	        = new Dictionary<Language, Dictionary<string, string>>();
	private Dictionary<Language, string>					 m_DictExtension	        = new Dictionary<Language, string>();
	private Dictionary<Language, bool>						 m_DictIsLatin			    = new Dictionary<Language, bool>();
	/// <summary>
	/// This holds a loaded flag for every Language value, Max included, because it is filled from
	/// Enum.GetValues.
	/// </summary>
	private Dictionary<Language, bool>						 m_DictIsLoaded			    = new Dictionary<Language, bool>();
	private bool                                             m_DebugText                = false;
    
	// sigleton
	private static TextMgr _Inst = null;

	// -------------------------------------------------------
	// Implementation
	public static TextMgr m_Inst
	{
		get
		{
			if (_Inst == null)
				_Inst = new TextMgr();
			return _Inst;
		}
	}

	private TextMgr ()
	{
		foreach (Language lang in Enum.GetValues(typeof(Language)))
		{
			m_DictIsLoaded.Add (lang, false);
		}
		InitializeExtensions ();

		// Only these nine languages load at start. The rest have culture codes but no dictionary
		// until ForceLanguages asks for them.
		LoadDictionary(Language.English, "en-US");
		LoadDictionary(Language.French, "fr-FR");
		LoadDictionary(Language.Norwegian, "no-NO");
		LoadDictionary(Language.NorwegianBokmal, "nb-NO");
		LoadDictionary(Language.NorwegianNynorsk, "nn-NO");
		LoadDictionary(Language.Swedish, "sv-SE");
		LoadDictionary(Language.Spanish, "es-ES");
		LoadDictionary(Language.Danish, "da-DK");
		LoadDictionary(Language.Finnish, "fi-FI");

		CheckDictionaries ();
	}

	private void InitializeExtensions()
	{
		m_DictExtension.Add (Language.English, "en-US");
		m_DictExtension.Add (Language.French, "fr-FR");
		m_DictExtension.Add (Language.Norwegian, "no-NO");
		m_DictExtension.Add (Language.NorwegianBokmal, "nb-NO");
		m_DictExtension.Add (Language.NorwegianNynorsk, "nn-NO");
		m_DictExtension.Add (Language.Swedish, "sv-SE");
		m_DictExtension.Add (Language.Spanish, "es-ES");
		m_DictExtension.Add (Language.Korean, "ko-KR");
		m_DictExtension.Add (Language.Italian, "it-IT");
		m_DictExtension.Add (Language.Danish, "da-DK");
		m_DictExtension.Add (Language.German, "de-DE");
		m_DictExtension.Add (Language.Russian, "ru-RU");
		m_DictExtension.Add (Language.ChineseTraditional, "zh-TW");
		m_DictExtension.Add (Language.Finnish, "fi-FI");
		m_DictExtension.Add (Language.Dutch, "nl-NL");
		m_DictExtension.Add (Language.Estonian, "et-EE");
		m_DictExtension.Add (Language.Czech, "cs-CZ");
		m_DictExtension.Add (Language.Lithuanian, "lt-LT");
		m_DictExtension.Add (Language.Hungarian, "hu-HU");
		m_DictExtension.Add (Language.Japanese, "ja-JP");
	}

	public void ForceLanguages(List<string> _lCulture)
	{
		// Reset comes first because LoadDictionary uses Dictionary.Add, which throws for a
		// language that is already present.
		Reset ();

		for (int iC=0; iC<_lCulture.Count; ++iC)
		{
			// An unknown code maps to Max and loads under that key. A second unknown code, or any
			// code listed twice, makes Add throw.
			Language lang = GetLanguageFromExtension(_lCulture[iC]);
			LoadDictionary (lang, _lCulture[iC]);
		}

		CheckDictionaries ();
	}

	public void Reset()
	{
		m_Dictionaries.Clear ();
		m_DictIsLatin.Clear ();
		m_DictIsLoaded.Clear ();
		foreach (Language lang in Enum.GetValues(typeof(Language)))
		{
			m_DictIsLoaded.Add (lang, false);
		}
	}

	private void CheckDictionaries()
	{
		// array[0] is whichever dictionary Values yields first. Each other dictionary is compared
		// only against it, in both directions, and fewer than two dictionaries means no check
		// runs.
		Dictionary<string, string>[] array = (new List<Dictionary<string, string>>(m_Dictionaries.Values)).ToArray();
		for (int dicIndex = 1; dicIndex < array.Length; dicIndex++)
		{
			CompareDictionaries(array[0], array[dicIndex]);
			CompareDictionaries(array[dicIndex], array[0]);
		}
	}

	//Finds all the missing key by comparing two dictionaries
	private void CompareDictionaries(Dictionary<string, string> _Dico1, Dictionary<string, string> _Dico2)
	{
		foreach(string key in _Dico1.Keys)
		{
			if(!_Dico2.ContainsKey(key))
			{
				string langName = "Unknown Dico";
				// The missing key is reported under the LanguageName entry of the dictionary that
				// lacks it, or as "Unknown Dico" when that entry is absent too.
				if(_Dico2.ContainsKey("LanguageName"))
				{
					langName = _Dico2["LanguageName"];
				}
				// Logging is gated by m_DebugText, so while it is false the comparison has no
				// visible effect.
				if (m_DebugText)
				{
					Debug.LogError("Dictionary " + langName + " missing key " + key);
				}
			}
		}
	}

	public Dictionary<string,string> GetDictionary(Language _Language)
	{
		// Throws KeyNotFoundException for a language that is not loaded; IsPresent tells
		// beforehand.
		return m_Dictionaries[_Language];
	}

	public static string GetExtension(Language _Language)
	{
		return m_Inst.m_DictExtension [_Language];	
	}

	public static Language GetLanguageFromCultureInfo(CultureInfo culture)
	{
		var lang = GetLanguageFromExtension(culture.Name);
		
		if (lang == Language.Max)
		{
			// This is the fallback for regions without an exact entry: a culture name ending in
			// NO, such as se-NO, maps to Norwegian, while fr-CA stays Max.
			if (culture.Name.Length >= 2 && culture.Name.Substring(culture.Name.Length - 2) == "NO")
				return Language.Norwegian;
		}

		Debug.Log("Unknown Culture : " + culture.Name); 

		return lang;
	}

	public static Language GetLanguageFromExtension(string _ext)
	{
		Language lang = Language.Max;
		Dictionary<Language, string> dicExt = m_Inst.m_DictExtension;
		foreach (Language key in dicExt.Keys)
		{
			if (dicExt[key] == _ext)
			{
				lang = key;
				break;
			}
		}
		return lang;
	}

	public static List<Language> GetLanguageLoaded()
	{
		List<Language> lLang = new List<Language> ();
		Dictionary<Language, bool> dico = m_Inst.m_DictIsLoaded;
		foreach (Language key in dico.Keys)
		{
			if (dico [key])
			{
				lLang.Add (key);
			}
		}
		return lLang;
	}

	/// <summary>
	/// The list is static and nothing clears it, Reset included, so each unknown key is logged at
	/// most once per run.
	/// </summary>
	private static List<string> m_LUnknownKey = new List<string>();

	private static string GetParametrisedWord(string _Key)
	{
		var dictionary = m_Inst.GetDictionary(PrefMgr.GetCurrentLanguage());
		if (!dictionary.ContainsKey (_Key)) {

			//if in the dico, its mean we already print that not flood the log
			if(!m_LUnknownKey.Contains(_Key))
			{
				Debug.Log ("Localization : Key unknown : " + _Key);
				m_LUnknownKey.Add (_Key);
			}
			// The key itself stands in for a missing translation, so an untranslated key shows up
			// as on-screen text.
			return _Key;
		}
		return dictionary [_Key];
	}


	public static string Get(string _Key, params object[] _Args)
	{
		// Arguments fill {0}, {1} and so on in the found text. A literal brace there must be
		// doubled, or string.Format throws FormatException.
		return string.Format(GetParametrisedWord(_Key), _Args);
	}

	private void LoadDictionary(Language _Language, string _extensionName, bool _IsLatin = true)
	{
		// Resources.Load paths omit the file extension, so fr-FR reads the asset Text/Trad_fr-FR
		// from a Resources folder.
		m_Dictionaries.Add (_Language, Parse("Text/Trad_" + _extensionName));
		m_DictIsLatin.Add (_Language, _IsLatin);

		m_DictIsLoaded [_Language] = true;
	}

	private static Dictionary<string,string> Parse(string resourceName)
	{
		var textAsset = (TextAsset)Resources.Load(resourceName);

		if (textAsset == null || textAsset.text == null)
		{
			Debug.LogError(string.Format("No text found for resource: {0}", resourceName));
			// A missing asset still counts as loaded, with an empty dictionary, so every lookup in
			// that language falls back to the key.
			return new Dictionary<string, string>();
		}

		return TranslationParser.parse(CleanXlsmFileContent(textAsset.text));
	}

	public static void AddToDictionary(Language _Language, string _fileName)
	{
		Dictionary<string,string> dico = Parse(_fileName);
		AddToDictionary (_Language, dico);
	}

	public static void AddToDictionary(Language _Language, Dictionary<string, string> _Dico)
	{
		Dictionary<string,string> DicLang = m_Inst.m_Dictionaries [_Language];

		foreach (var entry in _Dico)
		{
			// Existing translations win: a duplicate key is logged and the new text is dropped.
			if (DicLang.ContainsKey (entry.Key)) {
				Debug.Log ("Key : (" + entry.Key + ") already exist in Language (" + _Language.ToString () + ") Dictionnary");
			} 

			else 
			{
				DicLang [entry.Key] = _Dico [entry.Key];
			}
		}
	}

	public static bool IsLatinLanguage(Language _Language)
	{
		return m_Inst.m_DictIsLatin [_Language];
	}

	public bool IsPresent (Language _Language)
	{
		bool res = false;
		if (m_DictIsLoaded.ContainsKey (_Language)) {
			if (m_DictIsLoaded [_Language]) {
				res = true;
			}
		}
		return res;
	}

	//Ignore first " withing "text" and doubled up "
	public static string CleanXlsmFileContent(string _fileContent)
	{
		// Text that starts with a quote is cut to what lies between that quote and the last one;
		// anything after the last quote is dropped.
		if (_fileContent.Length > 0 && _fileContent[0] == '\"')
		{
			int lastIndex = _fileContent.LastIndexOf('\"');
			_fileContent = _fileContent.Substring(1, lastIndex - 1);
		}
		// Collapses doubled quotes: file text "say ""hi""" is trimmed above to say ""hi"" and
		// becomes say "hi" here.
		_fileContent = _fileContent.Replace("\"\"", "\"");
		return _fileContent;
	}
}
