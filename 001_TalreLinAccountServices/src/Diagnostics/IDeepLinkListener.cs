/*
 * Callback contract that receives the URI of an activated deep link.
 */
namespace TalreLin.AccountServices.Diagnostics
{
    public interface IDeepLinkListener
    {
        void OnDeepLinkActivated(string uri);
    }
}
