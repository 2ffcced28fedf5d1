/*
 * Exposes remote user-account operations so that each result comes back in an operation-specific
 * response object, with most failures turned into a message inside that same object. Each method
 * checks connectivity first, then awaits the matching repository call and wraps the returned DTO.
 * On an API error, the exception's message is passed through. A 401 makes the shared identity
 * client attempt a reconnect before "Not authorized." is returned, and the request itself is not
 * retried. The repository and the connectivity check share the one injected client.
 */
using System;
using System.Threading.Tasks;
using oauth_shared.Domain.Remote;
using oauth_shared.Domain.Services;
using oauth_shared.Domain.Services.Communication;
using oauth_shared.Persistence.Remote;
using oauth_shared.Services.OpenAPI.v1;
using Polly.Timeout;
using http_shared.Domain.Services;

namespace oauth_shared.Services
{
    public class UserAccountService : IUserAccountService
    {
        
        /// <summary>
        /// Created in the constructor rather than injected, so it always targets the fixed base
        /// address set there.
        /// </summary>
        private readonly IUserAccountRemoteRepository _userAccountRemoteRepository;
        private readonly IHttpClientIdentity _httpClientIdentity;

        public UserAccountService(IHttpClientIdentity httpClientIdentity)
        {
            // The repository is given the same identity client that the 401 handling reconnects,
            // so later calls go through that client after a reconnect.
            _userAccountRemoteRepository = new UserAccountRemoteRepository("https://login-mservice.example", httpClientIdentity);
            _httpClientIdentity  = httpClientIdentity;
        }

        /// <summary>
        /// Asks the server for the account status of an email. The response holds either the status
        /// DTO or one of these messages: "Not connected.", the API exception's message, "Not
        /// authorized.", "TimeOutException" or "Exception".
        /// </summary>
        public async Task<AccountStatusResponse> GetAccountStatusAsync(EmailDTO dto)
        {
            try
            {
                // Returning here skips the network attempt entirely, so none of the catch clauses
                // and no reconnect run while offline.
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new AccountStatusResponse("Not connected.");

                return new AccountStatusResponse(await _userAccountRemoteRepository.GetAccountStatusAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                // Clauses are tried in order, so an API error typed with a MessageDTO body is
                // handled here, passing the exception's Message text through, before the general
                // ApiException clause below can see it.
                return new AccountStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                // Any other status, for example 500, skips the reconnect but still returns "Not
                // authorized.", so that text does not prove the failure was an authorization one.
                if (e.StatusCode == 401)
                {
                    // The reconnect is awaited inside the catch, so the caller waits for it to
                    // finish, and the original request still has to be issued again.
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new AccountStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                // Polly raises TimeoutRejectedException when its timeout policy abandons a call;
                // it is caught before the general Exception clause, which would otherwise absorb
                // it.
                return new AccountStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                // Any remaining exception, including one raised by the repository before a request
                // is sent, ends as the plain "Exception" message.
                return new AccountStatusResponse("Exception");
            }
        }


        /// <summary>
        /// Creates an account from the given data; the result and the failure messages follow the
        /// same ladder as the status lookup.
        /// </summary>
        public async Task<AccountStatusResponse> CreateNewAccountAsync(NewAccountDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new AccountStatusResponse("Not connected.");

                return new AccountStatusResponse(await _userAccountRemoteRepository.CreateNewAccountAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new AccountStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new AccountStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new AccountStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new AccountStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Requests that a code be sent for the account and wraps the repository's result in a
        /// SendCodeStatusResponse.
        /// </summary>
        public async Task<SendCodeStatusResponse> AccountSendCodeAsync(NewCodeDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new SendCodeStatusResponse("Not connected.");

                return new SendCodeStatusResponse(await _userAccountRemoteRepository.AccountSendCodeAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new SendCodeStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new SendCodeStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new SendCodeStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new SendCodeStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Passes a CodeDTO to the activation call; the password-recovery and delete-recovery
        /// methods take the same DTO type, so the method chosen alone decides which server
        /// operation runs.
        /// </summary>
        public async Task<ActivationStatusResponse> AccountActivateAsync(CodeDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new ActivationStatusResponse("Not connected.");

                return new ActivationStatusResponse(await _userAccountRemoteRepository.AccountActivateAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new ActivationStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new ActivationStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new ActivationStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new ActivationStatusResponse("Exception");
            }
        }


        /// <summary>
        /// Passes a CodeDTO to the password-recovery call; its failure messages match the other
        /// account methods.
        /// </summary>
        public async Task<PasswordRecoverStatusResponse> AccountPasswordRecoverAsync(CodeDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new PasswordRecoverStatusResponse("Not connected.");

                return new PasswordRecoverStatusResponse(await _userAccountRemoteRepository.AccountPasswordRecoverAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new PasswordRecoverStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new PasswordRecoverStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new PasswordRecoverStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new PasswordRecoverStatusResponse("Exception");
            }
        }


        /// <summary>
        /// Sends the new password data; a 401 here triggers a reconnect as elsewhere, but the
        /// change is not retried, so the password stays unchanged until the caller repeats it.
        /// </summary>
        public async Task<PasswordChangeStatusResponse> AccountChangePasswordAsync(NewPasswordDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new PasswordChangeStatusResponse("Not connected.");

                return new PasswordChangeStatusResponse(await _userAccountRemoteRepository.AccountChangePasswordAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new PasswordChangeStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new PasswordChangeStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new PasswordChangeStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new PasswordChangeStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Passes a CodeDTO to the delete-recovery call and wraps its result in a
        /// DeleteRecoverStatusResponse.
        /// </summary>
        public async Task<DeleteRecoverStatusResponse> AccountDeleteRecoverAsync(CodeDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new DeleteRecoverStatusResponse("Not connected.");

                return new DeleteRecoverStatusResponse(await _userAccountRemoteRepository.AccountDeleteRecoverAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new DeleteRecoverStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new DeleteRecoverStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new DeleteRecoverStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new DeleteRecoverStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Requests deletion for the given email; a failed deletion is reported only through the
        /// response message, never as an exception.
        /// </summary>
        public async Task<DeletionStatusResponse> AccountDeletionAsync(EmailDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new DeletionStatusResponse("Not connected.");

                return new DeletionStatusResponse(await _userAccountRemoteRepository.AccountDeletionAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new DeletionStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new DeletionStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new DeletionStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new DeletionStatusResponse("Exception");
            }
        }


        /// <summary>
        /// Unlike the other methods here, only the two API exception types are caught: a Polly
        /// timeout or any other exception reaches the caller instead of becoming a message, so
        /// callers must handle those themselves.
        /// </summary>
        public async Task<EmailAddressStatusResponse> ValidateEmailAddressAsync(EmailDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new EmailAddressStatusResponse("Not connected.");

                return new EmailAddressStatusResponse(await _userAccountRemoteRepository.ValidateEmailAddressAsync(dto)); 
            }
            catch (ApiException<MessageDTO> e)
            {
                return new EmailAddressStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new EmailAddressStatusResponse("Not authorized.");
            }
        }


        /// <summary>
        /// Fetches the RGDP status for an email; it shares its response type with
        /// ValidateRGDPAsync, so the type of an RGDPStatusResponse does not show which call
        /// produced it.
        /// </summary>
        public async Task<RGDPStatusResponse> GetRGDPStatusAsync(EmailDTO dto) 
            {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new RGDPStatusResponse("Not connected.");
                
                return new RGDPStatusResponse(await _userAccountRemoteRepository.GetRGDPStatusAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new RGDPStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new RGDPStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new RGDPStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new RGDPStatusResponse("Exception");
            }
        }


        /// <summary>
        /// Sends RGDP data to the server and wraps the returned status in the same response type
        /// that the RGDP lookup uses.
        /// </summary>
        public async Task<RGDPStatusResponse> ValidateRGDPAsync(NewRGDPDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new RGDPStatusResponse("Not connected.");

                return new RGDPStatusResponse(await _userAccountRemoteRepository.ValidateRGDPAsync(dto)); 
            }
            catch (ApiException<MessageDTO> e)
            {
                return new RGDPStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new RGDPStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new RGDPStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new RGDPStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Fetches the options for an account. Its timeout and catch-all messages are "TimeOut" and
        /// "Exception Catched" rather than the "TimeOutException" and "Exception" used by most
        /// methods here, so code that matches on message text must handle both forms.
        /// </summary>
        public async Task<AccountOptionsStatusResponse> AccountOptionsAsync(EmailDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new AccountOptionsStatusResponse("Not connected.");
                return new AccountOptionsStatusResponse(await _userAccountRemoteRepository.AccountOptionsAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new AccountOptionsStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new AccountOptionsStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new AccountOptionsStatusResponse("TimeOut");
            }
            catch (Exception)
            {
                return new AccountOptionsStatusResponse("Exception Catched");
            }
        }

        /// <summary>
        /// Looks up the email for a user id string. The id goes to the repository unchanged, with
        /// no null or empty check here, so anything the repository throws for such input lands in
        /// the catch clauses below.
        /// </summary>
        public async Task<EmailStatusResponse> GetEmailAsync(string userid)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new EmailStatusResponse("Not connected.");
                
                return new EmailStatusResponse(await _userAccountRemoteRepository.GetEmailAsync(userid));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new EmailStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new EmailStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new EmailStatusResponse("TimeOut");
            }
            catch (Exception)
            {
                // This message carries a trailing space, so an exact comparison with "Exception"
                // does not match it.
                return new EmailStatusResponse("Exception ");
            }
        }
    }
}
