using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace oauth_shared.Services.OpenAPI.v1
{
    /// <summary>
    /// Account API, called with the app token (client credentials). Its routes, all answering JSON
    /// or a MessageDTO error (see SecureApiClient); bodies and answers are the DTOs named.
    /// </summary>
    public partial class SecureAPI : SecureApiClient<MessageDTO>
    {
        /// <summary>
        /// Every route below is a relative path with no leading slash, handed to the base class
        /// together with baseUrl.
        /// </summary>
        public SecureAPI(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        /// <summary>
        /// The e-mail is sent in the JSON body of a POST, not in the path; only GetEmailAsync puts
        /// its key in the URL.
        /// </summary>
        public Task<AccountStatusDTO> GetAccountStatusAsync(EmailDTO body, CancellationToken cancellationToken = default) => PostAsync<AccountStatusDTO>("api/v1/account/status", body, cancellationToken);

        public Task<AccountStatusDTO> CreateNewAccountAsync(NewAccountDTO body, CancellationToken cancellationToken = default) => PostAsync<AccountStatusDTO>("api/v1/account/create", body, cancellationToken);

        public Task<SendCodeStatusDTO> AccountSendCodeAsync(NewCodeDTO body, CancellationToken cancellationToken = default) => PostAsync<SendCodeStatusDTO>("api/v1/account/sendcode", body, cancellationToken);

        /// <summary>
        /// Activation, password recovery and delete recovery all take a CodeDTO, and only the route
        /// tells the server what the code is for, so route and call must match.
        /// </summary>
        public Task<ActivationAccountStatusDTO> AccountActivationAsync(CodeDTO body, CancellationToken cancellationToken = default) => PostAsync<ActivationAccountStatusDTO>("api/v1/account/activation", body, cancellationToken);

        public Task<PasswordRecoverStatusDTO> AccountPasswordRecoverAsync(CodeDTO body, CancellationToken cancellationToken = default) => PostAsync<PasswordRecoverStatusDTO>("api/v1/account/passwordrecover", body, cancellationToken);

        public Task<PasswordChangeStatusDTO> AccountChangePasswordAsync(NewPasswordDTO body, CancellationToken cancellationToken = default) => PostAsync<PasswordChangeStatusDTO>("api/v1/account/changepassword", body, cancellationToken);

        public Task<DeleteRecoveryStatusDTO> AccountDeleteRecoverAsync(CodeDTO body, CancellationToken cancellationToken = default) => PostAsync<DeleteRecoveryStatusDTO>("api/v1/account/deleterecover", body, cancellationToken);

        public Task<DeletionAccountStatusDTO> AccountDeletionAsync(EmailDTO body, CancellationToken cancellationToken = default) => PostAsync<DeletionAccountStatusDTO>("api/v1/account/deletion", body, cancellationToken);

        public Task<EmailAddressStatusDTO> ValidateEmailAddressAsync(EmailDTO body, CancellationToken cancellationToken = default) => PostAsync<EmailAddressStatusDTO>("api/v1/account/validateemail", body, cancellationToken);

        /// <summary>
        /// Reading and validating the RGDP state both answer an RGDPStatusDTO.
        /// </summary>
        public Task<RGDPStatusDTO> GetRGDPStatusAsync(EmailDTO body, CancellationToken cancellationToken = default) => PostAsync<RGDPStatusDTO>("api/v1/account/rgdp/status", body, cancellationToken);

        public Task<RGDPStatusDTO> ValidateRGDPAsync(NewRGDPDTO body, CancellationToken cancellationToken = default) => PostAsync<RGDPStatusDTO>("api/v1/account/rgdp/validate", body, cancellationToken);

        public Task<AccountOptionsStatusDTO> AccountOptionsAsync(EmailDTO body, CancellationToken cancellationToken = default) => PostAsync<AccountOptionsStatusDTO>("api/v1/account/options", body, cancellationToken);

        /// <summary>
        /// GET; the e-mail of the account whose token "sub" is userid.
        /// </summary>
        public Task<EmailDTO> GetEmailAsync(string userid, CancellationToken cancellationToken = default) => GetAsync<EmailDTO>("api/v1/account/email/" + Uri.EscapeDataString(userid ?? ""), cancellationToken);

        /// <summary>
        /// Errors surface as this namespace's ApiException; the overload below also carries the
        /// MessageDTO error body as Result.
        /// </summary>
        protected override Exception NewApiException(string message, int statusCode, string response) => new ApiException(message, statusCode, response, null);

        protected override Exception NewApiException(string message, int statusCode, string response, MessageDTO result) => new ApiException<MessageDTO>(message, statusCode, response, result, null);
    }

    public partial class ApiException : SecureApiException
    {
        /// <summary>
        /// v1, v2 and v3 each declare their own ApiException, so catch SecureApiException to handle
        /// all three in one place.
        /// </summary>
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
