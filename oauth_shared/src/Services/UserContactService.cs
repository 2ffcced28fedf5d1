/*
 * Wraps a remote contacts and pseudonym service so callers get a status object, or null, instead
 * of an exception. Every public method first asks the shared account client whether the device is
 * online, then passes its argument to a repository built in the constructor and wraps the result.
 * Failures are mapped by exception type. Exceptions carrying a MessageDTO pass their own message
 * through. Other API errors call TryAuthentificateOrDisconnect on a 401 and report a fixed text.
 * Polly timeouts and anything else also become fixed texts. The account client is the one piece of
 * state shared by the online check, the repository and that recovery step.
 */
using http_shared.Domain.Services;
using oauth_shared.Domain.Remote;
using oauth_shared.Domain.Services;
using oauth_shared.Domain.Services.Communication;
using oauth_shared.Persistence.Remote;
using oauth_shared.Services.OpenAPI.v3;
using Polly.Timeout;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace oauth_shared.Services
{
    /// <summary>
    /// All methods follow the same try/catch template, so a change to the error handling in one
    /// should be repeated in the others to keep the texts callers see consistent.
    /// </summary>
    public class UserContactService : IUserContactService
    {
        /// <summary>
        /// Built in the constructor rather than injected; it receives the same account client, so
        /// its calls run through the instance used for the online check and for recovery.
        /// </summary>
        private readonly IUserContactRemoteRepository _userContactRemoteRepository;
        /// <summary>
        /// Consulted before every remote call, and called again after a 401 to run
        /// TryAuthentificateOrDisconnect.
        /// </summary>
        private readonly IHttpClientAccount _httpClientAccount;

        /// <summary>
        /// Constructor
        /// </summary>
        public UserContactService(IHttpClientAccount httpClientAccount)
        {
            _httpClientAccount = httpClientAccount;
            // The base address is fixed here, so pointing at another service host means editing
            // this line.
            _userContactRemoteRepository = new UserContactRemoteRepository("https://login-mservice.example", httpClientAccount);
        }

        /// <summary>  
        ///ListContactsAsync  
        /// </summary> 
        public async Task<IEnumerable<ContactDTO>> ListContactsAsync()
        {
            // Unlike the other methods, every failure path here yields null, so a caller cannot
            // tell offline, unauthorized, timeout or server error apart and must null-check before
            // enumerating.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    // Returning early skips the network call, so no timeout or recovery handling
                    // runs while offline.
                    return null;
                }
                return await _userContactRemoteRepository.ListContactsAsync();
            }
            catch (ApiException<MessageDTO>)
            {
                // The exception's message is dropped here, whereas the status-returning methods
                // pass it on.
                return null;
            }
            catch (ApiException e)
            {
                // Only 401 triggers recovery; any other status code goes straight to the null
                // result.
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    // Awaited inside the catch block, so if this call throws, the exception leaves
                    // the method, because sibling catch clauses do not cover exceptions raised in
                    // a catch block.
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                // Null is returned even after recovery; the list is not fetched again, so any
                // retry is up to the caller.
                return null;
            }
            catch (TimeoutRejectedException)
            {
                // Raised by a Polly timeout policy when the wrapped call runs past its limit.
                return null;
            }
            catch (Exception)
            {
                // This catch-all keeps any remaining failure from reaching the caller.
                return null;
            }
        }

        /// <summary>  
        /// GetPseudoNameAsync
        /// </summary>
        public async Task<PseudoStatusResponse> GetPseudoNameAsync()
        {
            // Same template as the other status-returning methods. Both success and failure are
            // wrapped in PseudoStatusResponse; only the constructor argument differs.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    // A fixed text instead of null, unlike ListContactsAsync.
                    return new PseudoStatusResponse("Not connected.");
                }
               // The repository call is awaited inside the try, so anything it throws lands in the
               // catch clauses below.
               return new PseudoStatusResponse(await _userContactRemoteRepository.GetPseudoNameAsync());
            }
            catch (ApiException<MessageDTO> e)
            {
                // Placed ahead of the ApiException and Exception clauses so the exception's own
                // message reaches the caller instead of a fixed text.
                return new PseudoStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                // Every API error caught here reports "Not authorized." whatever its status code.
                // For example, a 500 gives the same text as a 401, but only the 401 calls
                // TryAuthentificateOrDisconnect first.
                return new PseudoStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                // Fixed text lets callers tell a Polly timeout apart from other failures.
                return new PseudoStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                // Catch-all, so the task always completes with a response unless the recovery call
                // itself throws.
                return new PseudoStatusResponse("Exception");
            }
        }

        /// <summary>  
        /// AddOrUpdatePseudoAsync
        /// </summary>
        public async Task<PseudoStatusResponse> AddOrUpdatePseudoAsync(NewPseudoDTO dto)
        {
            // dto is passed on without checks. A null dto reaches the repository, and any
            // exception that causes ends up as "Exception".
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return new PseudoStatusResponse("Not connected.");
                }
                // The repository result is wrapped directly; no local state changes on success.
                return new PseudoStatusResponse(await _userContactRemoteRepository.AddOrUpdatePseudoAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new PseudoStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                // Same mapping as GetPseudoNameAsync: recovery runs only for 401, but every API
                // error caught here reports "Not authorized.".
                return new PseudoStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new PseudoStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new PseudoStatusResponse("Exception");
            }
        }

        /// <summary>  
        /// GetPseudoTokenAsync
        /// </summary>
        public async Task<PseudoTokenStatusResponse> GetPseudoTokenAsync()
        {
            // Same template, with the result and failure texts carried by
            // PseudoTokenStatusResponse.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return new PseudoTokenStatusResponse("Not connected.");
                }
                // The token is fetched again on each call; nothing is cached between calls.
                return new PseudoTokenStatusResponse(await _userContactRemoteRepository.GetPseudoTokenAsync());
            }
            catch (ApiException<MessageDTO> e)
            {
                return new PseudoTokenStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                // After recovery the token request is not repeated, so a caller wanting the token
                // must call again.
                return new PseudoTokenStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new PseudoTokenStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new PseudoTokenStatusResponse("Exception");
            }
        }

        /// <summary>  
        /// GetContactAsync
        /// </summary>
        public async Task<ContactStatusResponse> GetContactAsync(RequestContactDTO dto)
        {
            // Looks up one contact from the RequestContactDTO; failures share
            // ContactStatusResponse with the other contact methods.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return new ContactStatusResponse("Not connected.");
                }
                // Any exception from the repository, including one caused by a bad dto, falls
                // through the catch clauses in order.
                return new ContactStatusResponse(await _userContactRemoteRepository.GetContactAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new ContactStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                // Reached for any API error; only a 401 triggers TryAuthentificateOrDisconnect
                // before this text is returned.
                return new ContactStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new ContactStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new ContactStatusResponse("Exception");
            }
        }

        /// <summary>
        /// AddContactAsync
        /// </summary>
        public async Task<ContactStatusResponse> AddContactAsync(ContactTokenDTO dto)
        {
            // Sends the ContactTokenDTO to the repository and wraps the reply; failure texts match
            // the other contact methods.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return new ContactStatusResponse("Not connected.");
                }
                // Awaited inside the try, so a timeout raised by Polly here becomes
                // "TimeOutException".
                return new ContactStatusResponse(await _userContactRemoteRepository.AddContactAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new ContactStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                return new ContactStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new ContactStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new ContactStatusResponse("Exception");
            }
        }

        /// <summary>
        /// UpdateContactAsync
        /// </summary>
        public async Task<ContactStatusResponse> UpdateContactAsync(ContactDTO dto)
        {
            // Same flow as AddContactAsync, but takes a full ContactDTO.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return new ContactStatusResponse("Not connected.");
                }
                // The reply is wrapped as is; no local contact list is kept, so ListContactsAsync
                // must be called again to see the change.
                return new ContactStatusResponse(await _userContactRemoteRepository.UpdateContactAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new ContactStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                return new ContactStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new ContactStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new ContactStatusResponse("Exception");
            }
        }

        /// <summary>
        /// DeleteContactsAsync
        /// </summary>
        public async Task<ContactStatusResponse> DeleteContactsAsync(RequestContactDTO dto)
        {
            // Takes the same RequestContactDTO type as GetContactAsync and passes it straight to
            // the repository's delete call.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return new ContactStatusResponse("Not connected.");
                }
                // Only the online check runs before the remote call, so the dto is not checked
                // locally.
                return new ContactStatusResponse(await _userContactRemoteRepository.DeleteContactsAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new ContactStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                // A 401 here can end with TryAuthentificateOrDisconnect, but the delete is not
                // retried.
                return new ContactStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new ContactStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new ContactStatusResponse("Exception");
            }
        }

        /// <summary>
        /// ShareWithContactsAsync
        /// </summary>
        public async Task<ShareWithStatusResponse> ShareWithContactsAsync(SharingItemDTO dto)
        {
            // Last method in the same template, with results carried by ShareWithStatusResponse.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return new ShareWithStatusResponse("Not connected.");
                }
                // The SharingItemDTO is passed as is; the repository's reply is wrapped without
                // inspection.
                return new ShareWithStatusResponse(await _userContactRemoteRepository.ShareWithContactsAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new ShareWithStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                // Same mapping as the other methods: recovery only on 401, with "Not authorized."
                // for every API error caught here.
                return new ShareWithStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new ShareWithStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                // Catch-all keeps sharing failures from escaping, so callers get "Exception"
                // rather than an exception.
                return new ShareWithStatusResponse("Exception");
            }
        }
    }
}
