/*
 * Cloud storage service backed by a SAS provider, where the authenticator lives on that provider
 * and not on this class. Assigning Authenticator here passes it on to the provider, so the
 * provider can authenticate the requests it makes for this storage service.
 */
using System.Collections.Generic;
using Ralvania.CloudStorage.SasProvider;
using VALROVIA.Backend.Authenticator;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class AuthenticableCloudStorageSasService : CloudStorageSasService, IAuthenticableCloudStorageService
    {
        private readonly IAuthenticableSasProviderService authenticableSasProviderService;

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public AuthenticableCloudStorageSasService(Ralvania.CloudStorage.SasProvider.IBlobStorageService blobStorageService, IAuthenticableSasProviderService authenticableSasProviderService)
            : base(authenticableSasProviderService,blobStorageService)
        {
            this.authenticableSasProviderService = authenticableSasProviderService;
        }

        /// <summary>
        /// Both accessors go straight to the provider given to the constructor, so this object
        /// keeps no authenticator value of its own.
        /// </summary>
        public IAuthenticator Authenticator
        {
            get => authenticableSasProviderService.Authenticator;
            set => authenticableSasProviderService.Authenticator = value;
        }
    }
}
