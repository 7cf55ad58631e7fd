/*
 * On each locale set, makes the UI locale's culture the calling thread's CurrentUICulture; the
 * content locale is unused.
 */
using System.Threading;
using VALROVIA.Glocalization;

namespace TalreLin.School.Localization.Bridge
{
    public class ThreadLocaleHandler : ILocaleHandler
    {
        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            Thread.CurrentThread.CurrentUICulture = localeUI.CultureInfo;
        }
    }
}
