/*
 * Exposes a readable and writable default locale as a Glocale.
 */
namespace VALROVIA.Glocalization
{
    public interface IDefaultLocaleHandler
    {
        Glocale DefaultLocale { set; get; }
    }
}
