using Ralvania.CloudStorage;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    /// <summary>
    /// Cloud storage whose requests are authenticated by an authenticator set from outside.
    /// </summary>
    public interface IAuthenticableCloudStorageService : ICloudStorageService, IAuthenticable
    {
    }
}
