/*
 * Hands the UI locale's culture to NbrSoundMgr.StartLanguage on each locale set; the content
 * locale is ignored.
 */
using VALROVIA.Glocalization;

namespace TalreLin.School.Localization.Bridge
{
    public class SoundLocaleHandler : ILocaleHandler
    {
        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            NbrSoundMgr.StartLanguage(localeUI.CultureInfo);
        }
    }
}
