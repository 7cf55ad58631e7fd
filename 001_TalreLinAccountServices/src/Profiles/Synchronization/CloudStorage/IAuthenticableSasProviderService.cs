using Ralvania.CloudStorage.SasProvider;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    /// <summary>
    /// SAS provider whose requests are authenticated by an authenticator set from outside.
    /// </summary>
    public interface IAuthenticableSasProviderService : ISasProviderService, IAuthenticable
    {
    }
}
