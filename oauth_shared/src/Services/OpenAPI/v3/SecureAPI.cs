using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace oauth_shared.Services.OpenAPI.v3
{
    /// <summary>
    /// Contact API, called with the signed-in user's token: the user is the token's "sub". Its
    /// routes, GET or POST with the DTO named, answering JSON or a MessageDTO error (see
    /// SecureApiClient).
    /// </summary>
    public partial class SecureAPI : SecureApiClient<MessageDTO>
    {
        /// <summary>
        /// No route takes a user id: every call acts for the token's user, so the HttpClient must
        /// carry that user's token, not the app token.
        /// </summary>
        public SecureAPI(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        public Task<ICollection<ContactDTO>> ListContactsAsync(CancellationToken cancellationToken = default) => GetAsync<ICollection<ContactDTO>>("api/v3/contact/list", cancellationToken);

        /// <summary>
        /// GET and POST share the contact/pseudo route; GET reads the pseudo name, POST sets it.
        /// </summary>
        public Task<PseudoStatusDTO> GetPseudoNameAsync(CancellationToken cancellationToken = default) => GetAsync<PseudoStatusDTO>("api/v3/contact/pseudo", cancellationToken);

        public Task<PseudoStatusDTO> AddOrUpdatePseudoAsync(NewPseudoDTO body, CancellationToken cancellationToken = default) => PostAsync<PseudoStatusDTO>("api/v3/contact/pseudo", body, cancellationToken);

        /// <summary>
        /// The answer's status tells whether the token was created or updated; the token is what
        /// goes into the invitation link and then to AddContactAsync.
        /// </summary>
        public Task<PseudoTokenStatusDTO> GetPseudoTokenAsync(CancellationToken cancellationToken = default) => GetAsync<PseudoTokenStatusDTO>("api/v3/contact/pseudotoken", cancellationToken);

        public Task<ContactStatusDTO> GetContactAsync(RequestContactDTO body, CancellationToken cancellationToken = default) => PostAsync<ContactStatusDTO>("api/v3/contact/get", body, cancellationToken);

        public Task<ContactStatusDTO> AddContactAsync(ContactTokenDTO body, CancellationToken cancellationToken = default) => PostAsync<ContactStatusDTO>("api/v3/contact/add", body, cancellationToken);

        public Task<ContactStatusDTO> UpdateContactAsync(ContactDTO body, CancellationToken cancellationToken = default) => PostAsync<ContactStatusDTO>("api/v3/contact/update", body, cancellationToken);

        /// <summary>
        /// Takes one ContactID per call, as RequestContactDTO holds a single id.
        /// </summary>
        public Task<ContactStatusDTO> DeleteContactsAsync(RequestContactDTO body, CancellationToken cancellationToken = default) => PostAsync<ContactStatusDTO>("api/v3/contact/delete", body, cancellationToken);

        public Task<ShareWithStatusDTO> ShareWithContactsAsync(SharingItemDTO body, CancellationToken cancellationToken = default) => PostAsync<ShareWithStatusDTO>("api/v3/contact/share", body, cancellationToken);

        /// <summary>
        /// One read token per contact picture; the collection can be empty.
        /// </summary>
        public Task<ICollection<BlobPictureContactDTO>> ListBlobContactPictureReadTokenAsync(CancellationToken cancellationToken = default) => GetAsync<ICollection<BlobPictureContactDTO>>("api/v3/contact/picturetokens", cancellationToken);

        protected override Exception NewApiException(string message, int statusCode, string response) => new ApiException(message, statusCode, response, null);

        protected override Exception NewApiException(string message, int statusCode, string response, MessageDTO result) => new ApiException<MessageDTO>(message, statusCode, response, result, null);
    }

    public partial class ApiException : SecureApiException
    {
        public ApiException(string message, int statusCode, string response, Exception innerException) : base(message, statusCode, response, innerException)
        {
        }
    }

    public partial class ApiException<TResult> : ApiException
    {
        public TResult Result { get; private set; }

        public ApiException(string message, int statusCode, string response, TResult result, Exception innerException) : base(message, statusCode, response, innerException)
        {
            Result = result;
        }
    }

    public partial class MessageDTO
    {
        public int StatusCode { get; set; }

        public string Message { get; set; }
    }
}
