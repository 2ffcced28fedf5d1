/*
 * Wraps account work for a mobile client: sign-in by email and password or through Google and
 * Facebook browser flows, sign-out, account creation, activation, recovery and deletion codes,
 * password change, and consent (RGDP/CGU) checks. Most remote calls go through
 * IUserAccountService, and a failed response is mapped to a DTO whose status is None, or to null
 * or false. A successful sign-in loads tokens into the shared IHttpClientAccount, saves them
 * through IMobilePlatformHandler's secure storage, and then registers the per-user services in the
 * DryIoc platform container with a database named from the user ID. Secure storage is the shared
 * state that the synchronous checks and RestoreTokensIfAuthenticated read back, so they report a
 * connected user only after a sign-in has saved tokens.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using main_shared.Domain.Services;
using http_shared.Domain.Services;
using http_shared.Services;
using oauth_shared.Domain.Services;
using oauth_shared.Domain.Services.Communication;
using oauth_shared.Services.OpenAPI.v1;
using onesignal_shared.Domain.Services;
using IdentityModel;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using mixpanel_shared.Domain.Services;
using Newtonsoft.Json.Linq;
using sync_shared.Persistences;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Services;
using DryIoc;
using mobile_handler.Domain.Models;
using mobile_handler.Domain.Platform.Handlers;

namespace main_shared.Services
{
    /// <summary>
    /// Implements ISharedAuthService over the platform container; apart from the cached locale it
    /// keeps no session state of its own, and reads and writes session state through the resolved
    /// services.
    /// </summary>
    public class SharedAuthService : ISharedAuthService
    {
        #region Attributes & Property

        /// <summary>
        /// Container wrapper whose PlatformContainer supplies every dependency, both those resolved
        /// in the constructor and those resolved inside methods.
        /// </summary>
        private readonly SharedIOCContainerService _containerIOCService;
        private readonly IUserAccountService _userAccountService;
        private readonly IHttpClientAccount _httpClientAccount;
        private readonly IHttpClientIdentity _httpClientIdentity;

        /// <summary>
        /// Platform handler that reads, writes and removes the saved tokens and CGU version in
        /// secure storage; it is the only place this class persists sign-in state.
        /// </summary>
        private readonly IMobilePlatformHandler _mobilePlateformHandler;

        /// <summary>
        /// Each read runs the async lookup on a thread-pool task and blocks the caller on Result.
        /// Besides returning the stored email, it also writes that email to the $S_UserEmailAddress
        /// setting, so reading this property has a side effect.
        /// </summary>
        public string UserEmailAddress => System.Threading.Tasks.Task.Run(async () => { return await _getUserEmailAddress(); }).Result;
        /// <summary>
        /// Blocks the same way and is true only when stored tokens exist whose provider differs
        /// from the one the email sign-in saves.
        /// </summary>
        public bool IsExternalAccount => System.Threading.Tasks.Task.Run(async () => { return await _isExternalAccount(); }).Result;
        /// <summary>
        /// Null when no account client is held; otherwise it is the client's current user ID, which
        /// the sign-in paths use to name the per-user database.
        /// </summary>
        public string UserID => _httpClientAccount?.UserID;

        /// <summary>
        /// Locale from the first call to _GetLocaleFromIPStackAsync, where empty means not yet
        /// looked up. It lasts as long as this instance.
        /// </summary>
        private string _localFromIpStack = "";

        #endregion

        /// <summary>
        /// Resolves the four long-lived collaborators once. Analytics, settings and OneSignal are
        /// resolved per call instead, so a service registered in the container after construction
        /// is still found when used.
        /// </summary>
        public SharedAuthService(SharedIOCContainerService containerService)
        {
            _containerIOCService = containerService;

            _httpClientIdentity = DryIoc.Resolver.Resolve<http_shared.Domain.Services.IHttpClientIdentity>(_containerIOCService.PlatformContainer);
            _httpClientAccount = DryIoc.Resolver.Resolve<IHttpClientAccount>(_containerIOCService.PlatformContainer);
            _userAccountService = DryIoc.Resolver.Resolve<oauth_shared.Domain.Services.IUserAccountService>(_containerIOCService.PlatformContainer);
            _mobilePlateformHandler = DryIoc.Resolver.Resolve<IMobilePlatformHandler>(_containerIOCService.PlatformContainer);
        }

        /// <summary>
        /// verify if authenticated with an external provider
        /// </summary>
        /// <returns></returns>
        private async Task<bool> _isExternalAccount()
        {
            var settingService = DryIoc.Resolver.Resolve<sync_shared.Domain.Services.ISettingService>(_containerIOCService.PlatformContainer);

            AuthSecureTokens authtokens = await _mobilePlateformHandler.RestoreAuthTokensFromSecureStorage();
            // Tokens stored by the email and password sign-in use provider "meldaza". Any other
            // provider string counts as external, and so does a null provider. With no stored
            // tokens, the account is not external.
            if (authtokens != null && authtokens.provider != "meldaza")
                return true;

            return false;
        }

        /// <summary>
        /// Copies the email from the stored tokens into the setting with id $S_UserEmailAddress,
        /// updating it if present or adding it with CloudOperationType.None otherwise, then returns
        /// the email. With no stored tokens it returns null and touches no setting.
        /// </summary>
        private async Task<string> _getUserEmailAddress()
        {
            var settingService = DryIoc.Resolver.Resolve<sync_shared.Domain.Services.ISettingService>(_containerIOCService.PlatformContainer);

            AuthSecureTokens authtokens = await _mobilePlateformHandler.RestoreAuthTokensFromSecureStorage();

            if (authtokens != null)
            {
                Setting setting = await settingService.GetByIdAsync($"$S_UserEmailAddress");
                string email = Convert.ToString(authtokens.email);
                if (setting != null)
                    await settingService.UpdateAsync("$S_UserEmailAddress", email);
                else
                    await settingService.AddAsync("$S_UserEmailAddress", email, CloudOperationType.None);

                return authtokens.email;
            }

            return null;
        }
        /// <summary>
        /// Blocks on the secure-storage read. Connected here means only that tokens are stored;
        /// neither their validity nor the network is checked.
        /// </summary>
        public bool IsAppReadyAndConnected()
        {
            var authtokens = _mobilePlateformHandler.RestoreAuthTokensFromSecureStorage().Result;

            if(authtokens != null)
                return true;
            
            return false;
        }
        /// <summary>
        /// Blocking read of the stored tokens; any exception from the read is swallowed and
        /// reported as null, the same result as having no tokens.
        /// </summary>
        public AuthSecureTokens GetAuthSecureTokenStored()
        {
            try
            {
                return _mobilePlateformHandler.RestoreAuthTokensFromSecureStorage().Result;
            }
            catch (Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// Reads the sub claim from a JWT-shaped token without checking its signature: for
        /// "aaa.bbb.ccc" the middle part "bbb" is base64url-decoded to UTF-8 JSON and its sub value
        /// returned. Null, empty or dot-less input gives null, and so does any decode or parse
        /// failure.
        /// </summary>
        public string GetUserIdFromToken(string accessToken)
        {
            string userID = null;

            try
            {
                if(!string.IsNullOrEmpty(accessToken) && accessToken.Contains("."))
                {
                    string payload = accessToken.Split('.')[1];
                    var json = System.Text.Encoding.UTF8.GetString(Base64Url.Decode(payload));
                    // When the payload has no sub claim, SelectToken yields null, the ToString
                    // call below throws, and the catch turns that into a null result.
                    var subForText = JObject.Parse(json).SelectToken("sub");
                    if (subForText.ToString() != null)
                    {
                        userID = subForText.ToString();
                    }
                }

                return userID;
            }
            catch (Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// Moves the stored email, tokens and provider into the account client so later HTTP calls
        /// use them. Returns false and leaves the client unchanged when nothing is stored.
        /// </summary>
        public bool RestoreTokensIfAuthenticated()
        {
            AuthSecureTokens authTokens = _mobilePlateformHandler.RestoreAuthTokensFromSecureStorage().Result;
            if (authTokens != null)
            {
                _httpClientAccount.UpdateAccountTokens(authTokens.email, authTokens.accesstoken, authTokens.refreshtoken, authTokens.provider, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes the same remote call with the same fallback as GetAccountStatus: a failed response
        /// becomes a DTO with AccountStatus None, never null.
        /// </summary>
        public async Task<AccountStatusDTO> GetConnectivityStatus(string email)
        {
            EmailDTO emailDTO = new EmailDTO {Email = email};

            AccountStatusResponse response = await _userAccountService.GetAccountStatusAsync(emailDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new AccountStatusDTO { AccountStatus = AccountStatusType.None };
        }

        public async Task<AccountStatusDTO> GetAccountStatus(string email)
        {
            EmailDTO emailDTO = new EmailDTO { Email = email };

            AccountStatusResponse response = await _userAccountService.GetAccountStatusAsync(emailDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new AccountStatusDTO { AccountStatus = AccountStatusType.None };
        }
        /// <summary>
        /// Only an Activated result tracks the sign-up and stores CGU version 30 locally. Other
        /// successful statuses are returned unchanged, and a failed call gives ActivationStatus
        /// None.
        /// </summary>
        public async Task<ActivationAccountStatusDTO> ActivateAccountAsync(string email, string code)
        {
            CodeDTO codeDTO = new CodeDTO { Email = email, Code = code, CodeType = CodeType.Activation };

            IAnalyticService mixpanel = DryIoc.Resolver.Resolve<IAnalyticService>(_containerIOCService.PlatformContainer);
            ActivationStatusResponse response = await _userAccountService.AccountActivateAsync(codeDTO);
            if (response.Success)
            {
                if(response.Item.ActivationStatus == ActivationAccountStatusType.Activated)
                {
                    mixpanel.TrackSignUpComplete("meldaza");
                    // We save locally that CGU has been validated cause account activated.
                    await _mobilePlateformHandler.SaveCguVersionToSecureStorage(30);
                }
                return response.Item;
            }

            return new ActivationAccountStatusDTO { ActivationStatus = ActivationAccountStatusType.None };
        }
        /// <summary>
        /// Builds the same code DTO as activation, but with CodeType.PasswordRecovery; nothing is
        /// stored locally and no analytics event is sent.
        /// </summary>
        public async Task<PasswordRecoverStatusDTO> ActivatePasswordRecoveryAsync(string email, string code)
        {
            CodeDTO codeDTO = new CodeDTO { Email = email, Code = code, CodeType = CodeType.PasswordRecovery };

            PasswordRecoverStatusResponse response = await _userAccountService.AccountPasswordRecoverAsync(codeDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new PasswordRecoverStatusDTO { PasswordRecoverStatus = PasswordRecoverStatusType.None };
        }
        /// <summary>
        /// Uses CodeType.DeleteAccount; confirming the code does not remove stored tokens, which
        /// only DeleteAccountAsync does.
        /// </summary>
        public async Task<DeleteRecoveryStatusDTO> ActivateDeleteRecoveryAsync(string email, string code)
        {
            CodeDTO codeDTO = new CodeDTO { Email = email, Code = code, CodeType = CodeType.DeleteAccount };

            DeleteRecoverStatusResponse response = await _userAccountService.AccountDeleteRecoverAsync(codeDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new DeleteRecoveryStatusDTO { DeleteRecoverStatus = DeleteRecoverStatusType.None };
        }
        /// <summary>
        /// Awaits the locale lookup before building the request, so the new account gets the
        /// IP-based locale or its en-GB fallback, not the raw device culture.
        /// </summary>
        public async Task<AccountStatusDTO> CreateAccountAsync(string email, string password, bool cguValidated, bool optinEmailForProducts, bool optinEmailForApps)
        {
            var t =  CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            var getlocateiptask = _GetLocaleFromIPStackAsync();

            string locale = await getlocateiptask;

            NewAccountDTO newAccountDTO = new NewAccountDTO { Email = email, Password = password, CguValidated = cguValidated, Locale = locale, OptInEmailApp = optinEmailForApps, OptInEmailProduct = optinEmailForProducts };

            AccountStatusResponse response = await _userAccountService.CreateNewAccountAsync(newAccountDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new AccountStatusDTO { AccountStatus = AccountStatusType.None };
        }
        /// <summary>
        /// True only when the call succeeds and reports Changed; every other status, including a
        /// failed call, collapses to false.
        /// </summary>
        public async Task<bool> ChangePasswordAsync(string email, string newpassword)
        {
            NewPasswordDTO passwordDTO = new NewPasswordDTO { Email = email, Password = newpassword };

            PasswordChangeStatusResponse response = await _userAccountService.AccountChangePasswordAsync(passwordDTO);
            if (response.Success && response.Item.PasswordChangeStatus == PasswordChangeStatusType.Changed)
                return true;

            return false;
        }
        /// <summary>
        /// The three send-code methods differ only in CodeType, and each maps a failed call to
        /// CodeStatus None.
        /// </summary>
        public async Task<SendCodeStatusDTO> SendActivationCodeAsync(string email)
        {
            NewCodeDTO newCodeDTO = new NewCodeDTO { Email = email, CodeType = CodeType.Activation };

            SendCodeStatusResponse response = await _userAccountService.AccountSendCodeAsync(newCodeDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new SendCodeStatusDTO { CodeStatus = CodeStatusType.None };
        }
        public async Task<SendCodeStatusDTO> SendPasswordRecoveryCodeAsync(string email)
        {
            NewCodeDTO newCodeDTO = new NewCodeDTO { Email = email, CodeType = CodeType.PasswordRecovery };

            SendCodeStatusResponse response = await _userAccountService.AccountSendCodeAsync(newCodeDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new SendCodeStatusDTO { CodeStatus = CodeStatusType.None };
        }
        public async Task<SendCodeStatusDTO> SendAccountDeletionCodeAsync(string email)
        {
            NewCodeDTO newCodeDTO = new NewCodeDTO { Email = email, CodeType = CodeType.DeleteAccount };

            SendCodeStatusResponse response = await _userAccountService.AccountSendCodeAsync(newCodeDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new SendCodeStatusDTO { CodeStatus = CodeStatusType.None };
        }
        /// <summary>
        /// Signs in only when the remote status is Activated or PasswordRecoverActivated. It then
        /// connects, and if the client now holds tokens, it tracks the sign-in, saves the tokens
        /// and registers the per-user services. The result is that registration's own result; any
        /// other status, missing tokens or exception gives false.
        /// </summary>
        public async Task<bool> ConnectAndGetTokenAsync(string email, string password)
        {
            try
            {
                IAnalyticService mixpanel = DryIoc.Resolver.Resolve<IAnalyticService>(_containerIOCService.PlatformContainer);

                EmailDTO emailDTO = new EmailDTO { Email = email };
                AccountStatusResponse response = await _userAccountService.GetAccountStatusAsync(emailDTO);
                if (response.Success)
                {
                    if (response.Item.AccountStatus == AccountStatusType.Activated || response.Item.AccountStatus == AccountStatusType.PasswordRecoverActivated)
                    {
                        await _httpClientAccount.ConnectToAccountAsync(email, password);
                        if (_httpClientAccount.HasAccessTokens())
                        {
                            mixpanel.TrackConnectAccount(_httpClientAccount.UserID, email, "meldaza");

                            AuthSecureTokens authTokens = new AuthSecureTokens { email = email, accesstoken = _httpClientAccount.AccessToken, refreshtoken = _httpClientAccount.RefreshToken, provider = "meldaza" };
                            await _mobilePlateformHandler.SaveAuthTokensToSecureStorage(authTokens);

                            // Per-user database file name; for example, user ID 42 gives
                            // MELDAZA-v5-42.db. It is built after ConnectToAccountAsync, so UserID
                            // belongs to the new session.
                            string dbName = $"MELDAZA-v5-{_httpClientAccount.UserID}.db";
                            // A store still registered from an earlier session is unregistered
                            // first, so the container holds only the new user's services.
                            if (DryIoc.Registrator.IsRegistered<AppDbStore>(_containerIOCService.PlatformContainer) == false)
                            {
                                return await _containerIOCService.RegisterServicesAfterAuthentification(email, dbName);
                            }
                            else
                            {
                                _containerIOCService.UnRegisterServicesAfterDisconnected();
                                return await _containerIOCService.RegisterServicesAfterAuthentification(email, dbName);
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception)
            {
            }

            return false;
        }
        /// <summary>
        /// Browser sign-in through a new Google client on each call. The email is fetched from the
        /// account service by the token's user ID, and the tokens go into the account client before
        /// the consent check. Null means the login, the email lookup or the status call did not
        /// succeed. A status with CguVersion null means consent is incomplete, and then nothing is
        /// saved to secure storage or registered.
        /// </summary>
        public async Task<RGDPStatusDTO> ConnectAndGetGoogleTokenAsync(IBrowser browser)
        {
            try
            {
                IAnalyticService mixpanel = DryIoc.Resolver.Resolve<IAnalyticService>(_containerIOCService.PlatformContainer);

                IHttpClientGoogle _httpClientGoogle = new HttpClientGoogle(_httpClientIdentity);

                string locale = await _GetLocaleFromIPStackAsync();

                if (await _httpClientGoogle.LoginAsync(browser, locale))
                {
                    if (_httpClientGoogle.HasAccessTokens())
                    {
                        string userid = _httpClientGoogle.ReadUserIdFromAccessToken();

                        EmailStatusResponse response = await _userAccountService.GetEmailAsync(userid);
                        string email = response.Item.Email;
                        if (!string.IsNullOrEmpty(email))
                        {
                            // Loading the tokens into the account client here lets
                            // ValidateRGDPAsync later save these same tokens, under the provider
                            // it is given, once consent is recorded.
                            _httpClientAccount.UpdateAccountTokens(email, _httpClientGoogle.AccessToken, _httpClientGoogle.RefreshToken, "google", true);
                            mixpanel.TrackConnectAccount(_httpClientAccount.UserID, email, "google");

                            RGDPStatusResponse status = await _userAccountService.GetRGDPStatusAsync(new EmailDTO() { Email = email });
                            if (status.Success)
                            {
                                // Consent counts only when RgdpAt is set and the server's CGU
                                // version is exactly 30; any other version, including null, takes
                                // the else branch.
                                if (status.Item.RgdpAt != null && status.Item.CguVersion == 30)
                                {
                                    AuthSecureTokens authTokens = new AuthSecureTokens { email = email, accesstoken = _httpClientAccount.AccessToken, refreshtoken = _httpClientAccount.RefreshToken, provider = "google" };

                                    // CGU version and tokens are saved before the services are
                                    // registered, so secure storage already shows the sign-in even
                                    // if registration then throws and the method returns null.
                                    await _mobilePlateformHandler.SaveCguVersionToSecureStorage(status.Item.CguVersion);
                                    await _mobilePlateformHandler.SaveAuthTokensToSecureStorage(authTokens);
                                    // As in the email sign-in, an existing AppDbStore is
                                    // replaced by the new user's database.
                                    if (DryIoc.Registrator.IsRegistered<AppDbStore>(_containerIOCService.PlatformContainer))
                                    {
                                        _containerIOCService.UnRegisterServicesAfterDisconnected();
                                    }
                                    string dbName = $"MELDAZA-v5-{_httpClientAccount.UserID}.db";
                                    await _containerIOCService.RegisterServicesAfterAuthentification(email, dbName);
                                }
                                else
                                    status.Item.CguVersion = null;

                                return status.Item;
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// Same flow as the Google sign-in, but with the Facebook client and the provider string
        /// "facebook" for the tokens and the analytics event.
        /// </summary>
        public async Task<RGDPStatusDTO> ConnectAndGetFacebookTokenAsync(IBrowser browser)
        {
            try
            {
                IAnalyticService mixpanel = DryIoc.Resolver.Resolve<IAnalyticService>(_containerIOCService.PlatformContainer);

                IHttpClientFacebook _httpClientFacebook = new HttpClientFacebook(_httpClientIdentity);

                string locale = await _GetLocaleFromIPStackAsync();

                if (await _httpClientFacebook.LoginAsync(browser, locale))
                {
                    if (_httpClientFacebook.HasAccessTokens())
                    {
                        string userid = _httpClientFacebook.ReadUserIdFromAccessToken();

                        EmailStatusResponse response = await _userAccountService.GetEmailAsync(userid);
                        string email = response.Item.Email;
                        if (!string.IsNullOrEmpty(email))
                        {
                            _httpClientAccount.UpdateAccountTokens(email, _httpClientFacebook.AccessToken, _httpClientFacebook.RefreshToken, "facebook", true);
                            mixpanel.TrackConnectAccount(_httpClientAccount.UserID, email, "facebook");

                            RGDPStatusResponse status = await _userAccountService.GetRGDPStatusAsync(new EmailDTO() { Email = email });
                            if (status.Success)
                            {
                                if (status.Item.RgdpAt != null && status.Item.CguVersion == 30)
                                {
                                    AuthSecureTokens authTokens = new AuthSecureTokens { email = email, accesstoken = _httpClientAccount.AccessToken, refreshtoken = _httpClientAccount.RefreshToken, provider = "facebook" };
                                    await _mobilePlateformHandler.SaveCguVersionToSecureStorage(status.Item.CguVersion);
                                    await _mobilePlateformHandler.SaveAuthTokensToSecureStorage(authTokens);
                                    if (DryIoc.Registrator.IsRegistered<AppDbStore>(_containerIOCService.PlatformContainer))
                                    {
                                        _containerIOCService.UnRegisterServicesAfterDisconnected();
                                    }
                                    string dbName = $"MELDAZA-v5-{_httpClientAccount.UserID}.db";
                                    await _containerIOCService.RegisterServicesAfterAuthentification(email, dbName);
                                }
                                else
                                    status.Item.CguVersion = null;

                                return status.Item;
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// Acts only when the account client holds tokens: it removes the stored tokens, blanks the
        /// client's email, tokens and provider, drops the per-user services and tracks the logout.
        /// Returns false if there were no tokens or anything threw.
        /// </summary>
        public bool LogoutAndCleanToken()
        {
            try
            {
                IAnalyticService mixpanel = DryIoc.Resolver.Resolve<IAnalyticService>(_containerIOCService.PlatformContainer);
                if (_httpClientAccount.HasAccessTokens())
                {
                    _mobilePlateformHandler.RemoveAuthTokensFromSecureStorage();
                    _httpClientAccount.UpdateAccountTokens("", "", "", "", false);
                    if(DryIoc.Registrator.IsRegistered<AppDbStore>(_containerIOCService.PlatformContainer))
                    {
                        _containerIOCService.UnRegisterServicesAfterDisconnected();
                    }
                    mixpanel.TrackLogout();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
            }

            return false;
        }
        /// <summary>
        /// Removes only the stored copy; the client's in-memory tokens and the registered services
        /// stay in place.
        /// </summary>
        public bool CleanTokenFromSecureStorage()
        {
            try
            {
                if (_httpClientAccount.HasAccessTokens())
                {
                    _mobilePlateformHandler.RemoveAuthTokensFromSecureStorage();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
            }

            return false;
        }
        /// <summary>
        /// Needs a network connection: offline it returns false even when version 30 is stored.
        /// Online, a stored 30 is accepted without a server call. Otherwise the server status is
        /// fetched, and if consent is complete, version 30 is stored so later checks skip the call.
        /// </summary>
        public async Task<bool> IsRGDPValidated(string email)
        {
            bool rgdpStatus = false;

            int cguVersion = await _mobilePlateformHandler.GetCguVersionFromSecureStorage();

            if (_httpClientIdentity.IsConnectedToInternet())
            {
                if (cguVersion != 30)
                {
                    RGDPStatusResponse response = await _userAccountService.GetRGDPStatusAsync(new EmailDTO() { Email = email });
                    if (response.Success)
                    {
                        if (response.Item.RgdpAt != null && response.Item.CguVersion == 30)
                        {
                            rgdpStatus = true;
                            //We save locally that it has been validated.
                            await _mobilePlateformHandler.SaveCguVersionToSecureStorage(response.Item.CguVersion);
                        }
                    }
                }
                else
                {
                    rgdpStatus = true;
                }
            }

            return rgdpStatus;
        }
        /// <summary>
        /// Fetches the consent status on a thread-pool task. When consent is complete and a
        /// OneSignal service is registered, it passes the server's product and app opt-ins to that
        /// service; exceptions inside the task are swallowed.
        /// </summary>
        public bool GetRGDPOptinsAndUpdateOneSignal(string email)
        {
            bool bDone = false;
            System.Threading.Tasks.Task.Run(async () => 
            {          
                try
                {
                    RGDPStatusResponse response = await _userAccountService.GetRGDPStatusAsync(new EmailDTO() { Email = email });
                    if (response.Success)
                    {
                        if (response.Item.RgdpAt != null && response.Item.CguVersion == 30)
                        {
                            //We Update ONESIGNAL OPTINS as this user has already validated the account.
                            if (Registrator.IsRegistered<IOneSignalService>(_containerIOCService.PlatformContainer))
                            {
                                IOneSignalService oneSignalService = Resolver.Resolve<IOneSignalService>(_containerIOCService.PlatformContainer);
                                oneSignalService.SetValidatedAccountOptIn(response.Item.OptInEmailProduct, response.Item.OptInEmailApp);
                            }

                            bDone = true;
                        }
                    }
                }
                catch (Exception)
                {
                }               
            });
            return bDone;
        }
        /// <summary>
        /// An empty email is replaced by the account client's UserName when the client holds
        /// tokens. On complete consent, it saves the client's tokens under the given provider,
        /// stores the CGU version, registers the per-user services only if none are registered, and
        /// updates the OneSignal opt-ins; anything else gives null.
        /// </summary>
        public async Task<RGDPStatusDTO> ValidateRGDPAsync(string email, string provider, bool cguValidated, bool optinEmailForApps, bool optinEmailForProducts)
        {
            if (string.IsNullOrEmpty(email) && _httpClientAccount.HasAccessTokens())
            {
                email = _httpClientAccount.UserName;
            }

            NewRGDPDTO rgdpDTO = new NewRGDPDTO() { Email = email, CguValidated = cguValidated, OptInEmailApp = optinEmailForApps, OptInEmailProduct = optinEmailForProducts };

            RGDPStatusResponse status = await _userAccountService.ValidateRGDPAsync(rgdpDTO);
            if (status.Success)
            {
                if (status.Item.RgdpAt != null && status.Item.CguVersion == 30)
                {
                    AuthSecureTokens authTokens = new AuthSecureTokens { email = email, accesstoken = _httpClientAccount.AccessToken, refreshtoken = _httpClientAccount.RefreshToken, provider = provider };

                    await _mobilePlateformHandler.SaveAuthTokensToSecureStorage(authTokens);
                    await _mobilePlateformHandler.SaveCguVersionToSecureStorage(status.Item.CguVersion);
                                    
                    if (DryIoc.Registrator.IsRegistered<AppDbStore>(_containerIOCService.PlatformContainer) == false)
                    {
                        string dbName = $"MELDAZA-v5-{_httpClientAccount.UserID}.db";
                        await _containerIOCService.RegisterServicesAfterAuthentification(email, dbName);
                    }

                    if (Registrator.IsRegistered<IOneSignalService>(_containerIOCService.PlatformContainer))
                    {
                        IOneSignalService oneSignalService = Resolver.Resolve<IOneSignalService>(_containerIOCService.PlatformContainer);
                        // Argument order is products then apps, the same order
                        // GetRGDPOptinsAndUpdateOneSignal uses with the server's values.
                        oneSignalService.SetValidatedAccountOptIn(optinEmailForProducts, optinEmailForApps);
                    }

                    return status.Item;
                }
            }

            return null;
        }
        public async Task<EmailAddressStatusDTO> ValidateEmailAddressAsync(string email)
        {
            EmailDTO emailDTO = new EmailDTO { Email = email };

            EmailAddressStatusResponse response = await _userAccountService.ValidateEmailAddressAsync(emailDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return new EmailAddressStatusDTO { EmailAddressStatus = EmailAddressStatusType.None };
        }
        /// <summary>
        /// Stored tokens are removed only after the server reports success; the client's in-memory
        /// tokens and the registered services are left as they are.
        /// </summary>
        public async Task<DeletionAccountStatusDTO> DeleteAccountAsync(string email)
        {
            EmailDTO emailDTO = new EmailDTO { Email = email };

            DeletionStatusResponse status = await _userAccountService.AccountDeletionAsync(emailDTO);
            if (status.Success)
            {
                await _mobilePlateformHandler.RemoveAuthTokensFromSecureStorage();
                return status.Item;
            }

            return new DeletionAccountStatusDTO { DeletionStatus = DeletionAccountStatusType.None };
        }
        /// <summary>
        /// Unlike the other account calls, a failed response gives null rather than a DTO with a
        /// None status.
        /// </summary>
        public async Task<AccountOptionsStatusDTO> GetAccountOptions(string email)
        {
            EmailDTO emailDTO = new EmailDTO { Email = email };

            AccountOptionsStatusResponse response = await _userAccountService.AccountOptionsAsync(emailDTO);
            if (response.Success)
            {
                return response.Item;
            }

            return null;
        }

        /// <summary>
        /// Builds a language-country locale from the UI culture's language and the IP lookup's
        /// country code, caching the first result. For example, culture "fr-FR" with country "CA"
        /// gives "fr-CA", and with no country the culture is kept. Any result of four characters or
        /// fewer, such as "fr" or "-CA" from an invariant culture, becomes "en-GB".
        /// </summary>
        private async Task<string> _GetLocaleFromIPStackAsync()
        {
            if(!string.IsNullOrEmpty(_localFromIpStack))
            {
                return _localFromIpStack;
            }

            string userLocale = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

            IHttpClientIPStack httpClientIPStack = new HttpClientIPStack(_httpClientIdentity);

            string countryCode = await httpClientIPStack.GetCountryCodeAsync();
            if (!string.IsNullOrEmpty(countryCode))
            {
                // Only the text before the first hyphen is kept, so "zh-Hans-CN" with country "TW"
                // gives "zh-TW".
                userLocale = userLocale.Split('-')[0] + "-" + countryCode;
            }

            if (string.IsNullOrEmpty(userLocale) || userLocale.Length <= 4)
            {
                userLocale = "en-GB";
            }

            // The fallback is never empty, so once a lookup completes, later calls return the
            // cache without another network request, even when that lookup found no country.
            _localFromIpStack = userLocale;

            return userLocale;
        }
    }
}
