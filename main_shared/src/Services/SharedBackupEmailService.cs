/*
 * Runs the backup-email workflow for the signed-in account. Each public method builds a request
 * from its arguments and the current user name, calls the backup or account service, and turns a
 * failed response into the matching failure enum value. The backup address is cached locally in
 * the setting "$S_BackupEmailAddress". It is read through _getBackupEmailAddress by the property
 * and by ActivateBackUpEmail, written on creation, swapped on exchange and removed on deletion.
 * Two services are resolved from the container at construction and the rest on each call.
 */
using System;
using System.Threading.Tasks;
using oauth_shared.Domain.Services;
using http_shared.Domain.Services;
using main_shared.Domain.Services;
using mobile_handler.Domain.Platform.Handlers;
using mobile_handler.Domain.Models;
using DryIoc;
using sync_shared.Domain.Services;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Models.Attributes;
using oauth_shared.Domain.Services.Communication;
using oauth_shared.Services.OpenAPI.v1;
using oauth_shared.Services.OpenAPI.v2;
using EmailAddressStatusDTO = oauth_shared.Services.OpenAPI.v1.EmailAddressStatusDTO;
using EmailAddressStatusType = oauth_shared.Services.OpenAPI.v1.EmailAddressStatusType;

namespace main_shared.Services
{
    /// <summary>
    /// Implementation for handling backup email functionality.
    /// </summary>
    public class SharedBackupEmailService : ISharedBackupEmailService
    {
        /// <summary>
        /// Kept so that the setting, account and platform handler services can be resolved when
        /// each call needs them.
        /// </summary>
        private readonly IContainer _containerService;
        private readonly IUserBackupService _userBackupService;
        private readonly IHttpClientAccount _httpClientAccount;

        public string BackupEmailAddress
        {
            get
            {
                // The async lookup runs on the thread pool and the caller blocks on Result. Each
                // read can touch the settings store, and on a cache miss the remote account
                // service. Failures surface wrapped in an AggregateException.
                return Task.Run(async () =>
                {
                    return await this._getBackupEmailAddress();
                }).Result;
            }
        }

        /// <summary>
        /// The container must already hold registrations for IUserBackupService and
        /// IHttpClientAccount here, because both are resolved once and kept for the object's
        /// lifetime.
        /// </summary>
        public SharedBackupEmailService(IContainer containerService)
        {
            this._containerService = containerService;
            this._userBackupService = this._containerService.Resolve<IUserBackupService>();
            this._httpClientAccount = this._containerService.Resolve<IHttpClientAccount>();
        }

        /// <summary>
        /// Reads the local cache first and falls back to the account options of the current user
        /// name, caching what it finds.
        /// </summary>
        private async Task<string> _getBackupEmailAddress()
        {
            //local
            var settingService = this._containerService.Resolve<ISettingService>();
            Setting backupEmailSetting = await settingService.GetByIdAsync("$S_BackupEmailAddress");
            // Any stored value ends the lookup, even an empty one, so the remote service is not
            // asked again until the setting is updated or removed.
            if (backupEmailSetting != null)
            {
                return backupEmailSetting.KeyValue;
            }
            //remote
            string email = this._httpClientAccount.UserName;
            var accountService = this._containerService.Resolve<IUserAccountService>();
            var response_account = await accountService.AccountOptionsAsync(new EmailDTO { Email = email });
            if (response_account.Success)
            {
                // An account without a backup address is cached as an empty value (the setting
                // cannot be null).
                var backupemail = response_account.Item.BackupEmail ?? string.Empty;
                //Save on setting
                await settingService.AddAsync("$S_BackupEmailAddress", backupemail, CloudOperationType.NO_DATA);
                // Returns the raw server value while the cache holds an empty string. For an
                // account with no backup, the first call returns null and every later call returns
                // "".
                return response_account.Item.BackupEmail;
            }
            // A failed account request caches nothing, so the next call tries the remote service
            // again.
            return null;
        }

        public async Task<bool?> IsBackUpEmailAuthorized()
        {
            string email = this._httpClientAccount.UserName;
            var accountService = this._containerService.Resolve<IUserAccountService>();
            var response_account = await accountService.AccountOptionsAsync(new EmailDTO { Email = email });
            // A failed request yields null rather than false, which lets callers tell "could not
            // check" apart from "not eligible".
            if (response_account.Success)
            {
                var externalproviders = response_account.Item.ExternalProviders;
                // Eligible only when the account has the MELDAZA provider and neither FACEBOOK
                // nor GOOGLE; one social provider alongside MELDAZA is enough to refuse.
                if (!externalproviders.Contains("FACEBOOK") && !externalproviders.Contains("GOOGLE") && externalproviders.Contains("MELDAZA"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return null;
        }

        public async Task<BackUpStatusType> GetBackUpStatus(string backupEmail)
        {
            BackUpDTO request = new BackUpDTO
            {
                BackUpEmail = backupEmail,
            };
            var response = await this._userBackupService.GetBackUpStatusAsync(request);
            if (response.Success)
            {
                return response.Item.BackUpStatus;
            }
            // A failed request is reported as if no backup exists, so callers cannot tell a
            // transport failure from a missing backup.
            return BackUpStatusType.USER_BACKUP_NOT_EXISTS;
        }

        public async Task<CreationBackUpStatusType> CreateBackUpEmail(string backupEmail, string newpassword)
        {
            var settingService = this._containerService.Resolve<ISettingService>();
            var accountService = this._containerService.Resolve<IUserAccountService>();
            // A successful status lookup for the proposed address is taken to mean it already
            // belongs to an account. Creation is then refused without calling the backup service.
            var response_account = await accountService.GetAccountStatusAsync(new EmailDTO { Email = backupEmail });
            if (response_account.Success)
            {
                return CreationBackUpStatusType.CREATION_FAILURE;
            }
            NewBackUpDTO request = new NewBackUpDTO
            {
                PrimaryEmail = this._httpClientAccount.UserName,
                BackupEmail = backupEmail,
                Password = newpassword
            };
            var response = await this._userBackupService.CreateNewBackupAsync(request);
            // The cache is written whenever the request succeeds, whatever CreationStatus the
            // server reports. A reported creation failure can therefore still leave the address
            // cached.
            if (response.Success)
            {
                string valuekey = Convert.ToString(backupEmail);
                Setting setting = await settingService.GetByIdAsync("$S_BackupEmailAddress");
                // Update when the setting exists and add when it does not. The same pattern is
                // used for every cached setting write below.
                if (setting != null)
                {
                    await settingService.UpdateAsync("$S_BackupEmailAddress", valuekey);
                }
                else
                {
                    await settingService.AddAsync("$S_BackupEmailAddress", valuekey, CloudOperationType.NO_DATA);
                }
                return response.Item.CreationStatus;
            }
            return CreationBackUpStatusType.CREATION_FAILURE;
        }

        public async Task<ActivationBackUpStatusType> ActivateBackUpEmail(string code)
        {
            var primaryEmail = this._httpClientAccount.UserName;
            // The backup address comes from the cache or the remote lookup, not from the caller.
            // When none is known or the lookup fails, it fails without contacting the server.
            var backupEmail = await this._getBackupEmailAddress();
            if (string.IsNullOrEmpty(backupEmail))
            {
                return ActivationBackUpStatusType.ACTIVATION_FAILURE;
            }
            BackUpCodeDTO request = new BackUpCodeDTO
            {
                PrimaryEmail = primaryEmail,
                BackUpEmail = backupEmail,
                Code = code
            };
            var response = await this._userBackupService.BackUpActivationAsync(request);
            if (response.Success)
            {
                return response.Item.ActivationStatus;
            }
            return ActivationBackUpStatusType.ACTIVATION_FAILURE;
        }

        public async Task<BackUpCodeStatusType> SendActivationCodeAsync(string backupEmail)
        {
            BackUpDTO request = new BackUpDTO
            {
                BackUpEmail = backupEmail,
            };
            var response = await this._userBackupService.BackUpSendCodeAsync(request);
            if (response.Success)
            {
                return response.Item.CodeStatus;
            }
            // Without a successful response the caller gets FAILURE_CODE regardless of why the
            // request failed.
            return BackUpCodeStatusType.FAILURE_CODE;
        }

        public async Task<ExchangeBackUpStatusType> ExchangeBackUpEmailAsNewPrimaryEmail(string backupEmail, string primaryEmail)
        {
            ExchangeEmailDTO request = new ExchangeEmailDTO
            {
                PrimaryEmail = primaryEmail,
                BackupEmail = backupEmail
            };
            var response = await this._userBackupService.ExchangeBackUpAccountAsync(request);
            if (response.Success)
            {
                IMobilePlatformHandler _platformHandler = this._containerService.Resolve<IMobilePlatformHandler>();
                // Only SUCCESS_EXCHANGED_INFO changes local state. Every other status the server
                // returns is passed through with tokens and settings untouched.
                if (response.Item.ExchangeBackUpStatus == ExchangeBackUpStatusType.SUCCESS_EXCHANGED_INFO)
                {
                    // The current session's access and refresh tokens are kept and only the email
                    // changes. They are written to secure storage and then into the HTTP account.
                    // The last argument passes the negation of IsDisconnected.
                    AuthSecureTokens authtokens = new AuthSecureTokens
                    {
                        email = backupEmail,
                        accesstoken = this._httpClientAccount.AccessToken,
                        refreshtoken = this._httpClientAccount.RefreshToken,
                        provider = "meldaza",
                    };
                    await _platformHandler.SaveAuthTokensToSecureStorage(authtokens);
                    this._httpClientAccount.UpdateAccountTokens(backupEmail, authtokens.accesstoken, authtokens.refreshtoken, authtokens.provider, !this._httpClientAccount.IsDisconnected);

                    //save current email
                    var settingService = this._containerService.Resolve<ISettingService>();
                    // The two cached addresses are swapped: backupEmail becomes the stored user
                    // email, and the previous primary becomes the stored backup.
                    await settingService.RemoveAsync("$S_UserEmailAddress");
                    string valuekey = Convert.ToString(backupEmail);
                    Setting setting = await settingService.GetByIdAsync("$S_UserEmailAddress");
                    if (setting != null)
                    {
                        await settingService.UpdateAsync("$S_UserEmailAddress", valuekey);
                    }
                    else
                    {
                        await settingService.AddAsync("$S_UserEmailAddress", valuekey, CloudOperationType.NO_DATA);
                    }

                    //save backup email
                    valuekey = Convert.ToString(primaryEmail);
                    // The old primary address is now cached as the backup, so later reads of
                    // BackupEmailAddress return it without a remote call.
                    setting = await settingService.GetByIdAsync("$S_BackupEmailAddress");
                    if (setting != null)
                    {
                        await settingService.UpdateAsync("$S_BackupEmailAddress", valuekey);
                    }
                    else
                    {
                        await settingService.AddAsync("$S_BackupEmailAddress", valuekey, CloudOperationType.NO_DATA);
                    }

                    return ExchangeBackUpStatusType.SUCCESS_EXCHANGED_INFO;
                }
                else
                {
                    return response.Item.ExchangeBackUpStatus;
                }
            }
            // A failed request leaves the tokens and both settings as they were.
            return ExchangeBackUpStatusType.EXCHANGE_FAILURE;
        }

        public async Task<DeletionBackUpStatusType> DeleteBackupEmail(string backupEmail)
        {
            var settingService = this._containerService.Resolve<ISettingService>();
            BackUpDTO request = new BackUpDTO
            {
                BackUpEmail = backupEmail,
            };
            var response = await this._userBackupService.BackUpDeletionAsync(request);
            if (response.Success)
            {
                // The cache is cleared whenever the request succeeds, even if DeletionStatus
                // reports a failure. The next read then refetches from the account service.
                await settingService.RemoveAsync("$S_BackupEmailAddress");
                return response.Item.DeletionStatus;
            }
            return DeletionBackUpStatusType.DELETION_FAILURE;
        }

        public async Task<EmailAddressStatusDTO> ValidateBackEmailAddressAsync(string email)
        {
            BackUpDTO request = new BackUpDTO
            {
                BackUpEmail = email,
            };
            var response = await this._userBackupService.ValidateEmailAddressAsync(request);
            if (response.Success)
            {
                return response.Item;
            }
            // A failed request returns a new object with only EmailAddressStatus set to FAILED.
            // Every other property keeps its default value.
            return new EmailAddressStatusDTO
            {
                EmailAddressStatus = EmailAddressStatusType.FAILED
            };
        }
    }
}
