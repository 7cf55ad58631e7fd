/*
 * Maps a name such as "French" to its Language value by an exact, case-sensitive comparison with
 * each enum name below Max. A null value, "Max" or no match returns defaultLanguage.
 */
using UnityEngine;

public class LanguageUtil {

	public static TextMgr.Language StringToLanguage(string languageVal, TextMgr.Language defaultLanguage) {


		TextMgr.Language language = defaultLanguage;
		if(languageVal != null) {
			int maxValue  = (int)TextMgr.Language.Max;
			for(int i = 0 ; i < maxValue ; ++i) {
				TextMgr.Language lang = (TextMgr.Language)i;
				if(lang.ToString() == languageVal) {
					language = lang;
					break;
				}
			}
		}

		return language;
	}
}
