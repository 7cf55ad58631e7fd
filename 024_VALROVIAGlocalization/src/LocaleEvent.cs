/*
 * Callback that carries a culture name string; the locale selection views use it.
 */
namespace VALROVIA.Glocalization
{
    public delegate void LocaleEvent(string cultureName);
}
