/*
 * Always reports English as the current language.
 */
using UnityEngine;

public class PrefMgr
{
    static public TextMgr.Language GetCurrentLanguage()
    {
        return TextMgr.Language.English;
    }
}
