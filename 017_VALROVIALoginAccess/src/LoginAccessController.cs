/*
 * Keeps the signed-in user and OAuth token of one login session, gets them through the OAuth
 * manager and user service, and saves them under one storage key so that LoadSession can restore
 * them later. Login and RefreshSession both get a token first, then make sure the user service has
 * an authenticator, then fetch the user info, store it and persist it. Logout clears the token,
 * any authenticator this class installed, the saved key and the user. Depending on platform and
 * settings, it then may clear browser data or open a session destruction endpoint. Every change of
 * the user raises OnCurrentUserChanged.
 */
using System;
using System.Threading;
using UnityEngine;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.OAuth;
using VALROVIA.Backend.OAuth.Async;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Persistence;
using BrowserUtils = Ralvania.Browser.BrowserUtils;

namespace VALROVIA.LoginAccess
{
    public class LoginAccessController : ILoginAccessController
    {
        /// <summary>
        /// Storage key under which the serialized State, holding token and user info, is written,
        /// read and deleted.
        /// </summary>
        public const string serializationKey = "LoginAccess.Save";

        #region Log

        public const string logInWhenLoggingInExceptionMessage = "An Authentication Attempt is already running !";
        public const string logOutWhenNoLoggedInMessage = "No user to sign out";

        #endregion

        private readonly IOAuthManager oAuthManager;
        private readonly IUserService<IUserInfo> userService;
        private readonly IFullDataStorage dataStorage;
        private readonly Settings settings;
        
        public event LoginAccessUserCallback OnCurrentUserChanged;

        private IUserInfo currentUser;
        /// <summary>
        /// The setter always raises OnCurrentUserChanged, even for an unchanged value or null, so
        /// listeners also hear about logout.
        /// </summary>
        public IUserInfo CurrentUser
        {
            get => currentUser;
            private set
            {
                currentUser = value;
                OnCurrentUserChanged?.Invoke(currentUser);
            }
        }
        public bool LoggedIn => CurrentUser != null;
        public bool LoggingIn { get; private set; }
        /// <summary>
        /// True when no token exists at all; otherwise the token's own Expired flag decides.
        /// </summary>
        public bool SessionExpired => AuthorizationToken == null || AuthorizationToken.Expired;
        private AuthorizationToken AuthorizationToken => oAuthManager.CurrentToken;

        private readonly JsonSerializor serializer = new JsonSerializor();
        private OAuthenticator oAuthenticator;
        /// <summary>
        /// Set only when SetAuthenticator installed its own authenticator, so Logout removes an
        /// authenticator from the user service only if this class put it there.
        /// </summary>
        private bool userServiceNeedsAuthenticatorDisposal;

        public LoginAccessController(IOAuthManager oAuthManager, IUserService<IUserInfo> userService, IFullDataStorage dataStorage, Settings settings = null)
        {
            this.oAuthManager = oAuthManager;
            this.dataStorage = dataStorage;
            this.userService = userService;
            // Without a Settings object the defaults apply, where sessionDestructionOnEditor is
            // false.
            this.settings = settings ?? new Settings();
        }

        /// <summary>
        /// The token is applied before the authenticator and the user, so listeners fired by the
        /// CurrentUser setter already see the restored token. Nothing is persisted here, since the
        /// state came from storage.
        /// </summary>
        private void SetState(State state)
        {
            oAuthManager.CurrentToken = state.token;
            SetAuthenticator();
            CurrentUser = state.userInfo;
        }

        private State GetState()
        {
            return new State() { userInfo = CurrentUser, token = oAuthManager.CurrentToken };
        }

        public void LoadSession()
        {
            if (TryLoadState(out var save))
            {
                SetState(save);
            }
        }

        /// <summary>
        /// Returns false with an empty State when nothing was saved. Otherwise it deserializes the
        /// saved JSON and returns true without checking expiry, so a restored session may still
        /// need RefreshSession.
        /// </summary>
        private bool TryLoadState(out State save)
        {
            save = new State();
            if (!dataStorage.HasKey(serializationKey))
            {
                return false;
            }

            var json = dataStorage.GetString(serializationKey, "");
            save = serializer.Deserialize<State>(json);
            return true;
        }

        private void PersistState()
        {
            dataStorage.SetString(serializationKey, serializer.Serialize(GetState()));
        }

        /// <summary>
        /// Cancellation propagates unchanged; any other failure is wrapped in LoginAccessException
        /// with the cause kept as inner exception.
        /// </summary>
        public async UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default)
        {
            try
            {
                await oAuthManager.RefreshTokenAsync(cancellationToken);
                SetAuthenticator();
                var result = await userService.GetUserInfo(cancellationToken);
                SetUser(result);
                return result;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new LoginAccessException("Something went wrong when refreshing", e);
            }
        }

        public async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default)
        {
            // If the caller cancels, this registration clears LoggingIn at once, before the
            // awaited calls finish. Disposing it at method exit stops it firing later.
            using var sub = cancellationToken.Register(() => LoggingIn = false);
            // Awaiting the faulted task throws before the try block, so a second concurrent Login
            // fails and leaves the running attempt's flag set.
            if (LoggingIn)
            {
                await UniTask.FromException<IUserInfo>(
                    new LoginAccessException(logInWhenLoggingInExceptionMessage));
            }

            try
            {
                LoggingIn = true;
                await oAuthManager.AuthenticateAsync(cancellationToken);
                SetAuthenticator();
                var result = await userService.GetUserInfo(cancellationToken);
                SetUser(result);
                return result;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new LoginAccessException("Something went wrong when logging in", e);
            }
            finally
            {
                // Reset on success and on every failure, so a failed attempt does not block the
                // next Login.
                LoggingIn = false;
            }
        }

        public async UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false)
        {
            //Validates that there is a user to logout
            if (!LoggedIn)
            {
                await UniTask.FromException<IUserInfo>(new LoginAccessException(logOutWhenNoLoggedInMessage));
            }
            
            // Kept so the caller receives the signed-out user after CurrentUser becomes null.
            var toReturn = currentUser;
            oAuthenticator = null;
            oAuthManager.CurrentToken = null;
            if (userServiceNeedsAuthenticatorDisposal)
            {
                userServiceNeedsAuthenticatorDisposal = false;
                userService.Authenticator = null;
            }
            
            // Deleting the saved key keeps a later LoadSession from restoring this session. The
            // user is cleared after it, so listeners run with storage already emptied.
            dataStorage.DeleteKey(serializationKey);
            CurrentUser = null;

            bool isEditor = Application.isEditor;
            bool isAndroid = Application.platform == RuntimePlatform.Android;
            bool isIos = Application.platform == RuntimePlatform.IPhonePlayer;
            bool isWindows = Application.platform == RuntimePlatform.WindowsPlayer;
            bool isOsx = Application.platform == RuntimePlatform.OSXPlayer;
            bool isLinux = Application.platform == RuntimePlatform.LinuxPlayer;
            OAuthSettings oAuthSettings = oAuthManager.Settings;
            bool hasSessionDestructionEndpoint = !string.IsNullOrEmpty(oAuthSettings.sessionDestructionEndpoint);

            // In a built player, the Android custom tab and iOS SFSafariViewController modes clear
            // their browsing data. Desktop players open the session destruction endpoint if one is
            // configured. Other platforms or browser modes do nothing here.
            if (!isEditor)
            {
                if ((isAndroid && oAuthSettings.androidBrowserSettings == OAuthSettings.AndroidBrowserSettings.UseCustomTab) || (isIos && oAuthSettings.iOSBrowserSettings == OAuthSettings.IOSBrowserSettings.UseSFSafariViewController))
                {
                    BrowserUtils.PlatformBrowser.ClearBrowsingData();
                }
                else if(hasSessionDestructionEndpoint && (isWindows || isOsx || isLinux))
                {
                    BrowserUtils.PlatformBrowser.OpenURL(oAuthManager.Settings.sessionDestructionEndpoint, true, false);
                }
            }
            
            // In the editor the endpoint is opened only when the Settings flag is on and an
            // endpoint exists.
            if (isEditor && settings.sessionDestructionOnEditor && hasSessionDestructionEndpoint)
            {
                BrowserUtils.PlatformBrowser.OpenURL(oAuthManager.Settings.sessionDestructionEndpoint, true, false);
            }
            
            return toReturn;
        }

        /// <summary>
        /// Installs an OAuthenticator only when the user service has none, so repeated calls from
        /// Login, RefreshSession and SetState reuse the existing one.
        /// </summary>
        private void SetAuthenticator()
        {
            if (userService.Authenticator == null)
            {
                userServiceNeedsAuthenticatorDisposal = true;
                oAuthenticator = new OAuthenticator(oAuthManager);
                userService.Authenticator = oAuthenticator;
            }
        }

        /// <summary>
        /// Persisting after the assignment makes the saved state pair the new user with the current
        /// token.
        /// </summary>
        private void SetUser(IUserInfo userInfo)
        {
            CurrentUser = userInfo;
            PersistState();
        }

        [Serializable]
        public class State
        {
            public AuthorizationToken token;
            /// <summary>
            /// Unity's SerializeReference lets this interface-typed field hold a concrete user info
            /// object under Unity serialization.
            /// </summary>
            [SerializeReference]
            public IUserInfo userInfo;
        }

        [Serializable]
        public class Settings
        {
            public bool sessionDestructionOnEditor;
        }
    }
}
