/*
 * Gives the stub cloud storage service a settable Authenticator so that it fits
 * IAuthenticableCloudStorageService. The token and both stubs go to the base constructor
 * unchanged.
 */
using Ralvania.CloudStorage.Stubs;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class AuthenticableCloudStorageServiceStub : CloudStorageServiceStub, IAuthenticableCloudStorageService
    {
        public IAuthenticator Authenticator { get; set; }
        
        public AuthenticableCloudStorageServiceStub(string authToken, INetworkStub networkStub, ICloudStorageStub storageStub) : base(authToken, networkStub, storageStub)
        {
        }
    }
}
