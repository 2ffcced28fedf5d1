using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace oauth_shared.Services.OpenAPI.v2
{
    /// <summary>
    /// Backup e-mail API, called with the app token (client credentials); the account is named by
    /// the e-mails in the bodies. Its routes, all POST with the DTO named, answering JSON or a
    /// MessageDTO error (see SecureApiClient).
    /// </summary>
    public partial class SecureAPI : SecureApiClient<MessageDTO>
    {
        /// <summary>
        /// Routes are relative paths under api/v2/backup, handed to the base class with baseUrl.
        /// </summary>
        public SecureAPI(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        public Task<CreationBackUpStatusDTO> CreateNewBackUpAsync(NewBackUpDTO body, CancellationToken cancellationToken = default) => PostAsync<CreationBackUpStatusDTO>("api/v2/backup/create", body, cancellationToken);

        public Task<BackUpStatusDTO> GetBackUpStatusAsync(BackUpDTO body, CancellationToken cancellationToken = default) => PostAsync<BackUpStatusDTO>("api/v2/backup/status", body, cancellationToken);

        public Task<SendBackUpCodeStatusDTO> BackUpSendCodeAsync(BackUpDTO body, CancellationToken cancellationToken = default) => PostAsync<SendBackUpCodeStatusDTO>("api/v2/backup/sendcode", body, cancellationToken);

        public Task<ActivationBackUpStatusDTO> BackUpActivationAsync(BackUpCodeDTO body, CancellationToken cancellationToken = default) => PostAsync<ActivationBackUpStatusDTO>("api/v2/backup/activation", body, cancellationToken);

        /// <summary>
        /// The only route taking an ExchangeEmailDTO; the others take a BackUpDTO, or a
        /// BackUpCodeDTO for activation.
        /// </summary>
        public Task<ExchangeBackUpStatusDTO> ExchangeBackUpAccountAsync(ExchangeEmailDTO body, CancellationToken cancellationToken = default) => PostAsync<ExchangeBackUpStatusDTO>("api/v2/backup/exchange", body, cancellationToken);

        public Task<DeletionBackUpStatusDTO> BackUpDeletionAsync(BackUpDTO body, CancellationToken cancellationToken = default) => PostAsync<DeletionBackUpStatusDTO>("api/v2/backup/deletion", body, cancellationToken);

        /// <summary>
        /// Same name as v1's ValidateEmailAddressAsync but with a BackUpDTO body and the backup
        /// route, so the two must not be swapped.
        /// </summary>
        public Task<EmailAddressStatusDTO> ValidateEmailAddressAsync(BackUpDTO body, CancellationToken cancellationToken = default) => PostAsync<EmailAddressStatusDTO>("api/v2/backup/validateemail", body, cancellationToken);

        /// <summary>
        /// Errors come as v2's own ApiException, so a catch written for v1's type does not see
        /// them.
        /// </summary>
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
        /// <summary>
        /// The MessageDTO error body, set once by the constructor.
        /// </summary>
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
