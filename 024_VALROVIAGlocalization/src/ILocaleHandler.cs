/*
 * Receives the chosen locale and a separate UI locale in one call.
 */
namespace VALROVIA.Glocalization
{
    public interface ILocaleHandler
    {
        void OnLocaleSet(Glocale locale, Glocale localeUI);
    }
}
