using System.Collections.Generic;
using System.Threading.Tasks;
using http_shared.Domain.Services;
using oauth_shared.Domain.Remote;
using oauth_shared.Services.OpenAPI.v3;

namespace oauth_shared.Persistence.Remote
{
    /// <summary>
    /// Each member forwards one call of the v3 secure API through CallAsync, with the token it
    /// provides.
    /// </summary>
    public class UserContactRemoteRepository : ContactRemoteRepositoryBase, IUserContactRemoteRepository
    {
        public UserContactRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        /// <summary>
        /// This one awaits the call, while the other members return CallAsync's task directly. Both
        /// complete with the same result.
        /// </summary>
        public async Task<IEnumerable<ContactDTO>> ListContactsAsync() => await CallAsync(token => _secureAPI.ListContactsAsync(token));

        public Task<PseudoStatusDTO> GetPseudoNameAsync() => CallAsync(token => _secureAPI.GetPseudoNameAsync(token));

        public Task<PseudoStatusDTO> AddOrUpdatePseudoAsync(NewPseudoDTO dto) => CallAsync(token => _secureAPI.AddOrUpdatePseudoAsync(dto, token));

        public Task<PseudoTokenStatusDTO> GetPseudoTokenAsync() => CallAsync(token => _secureAPI.GetPseudoTokenAsync(token));

        public Task<ContactStatusDTO> GetContactAsync(RequestContactDTO dto) => CallAsync(token => _secureAPI.GetContactAsync(dto, token));

        public Task<ContactStatusDTO> AddContactAsync(ContactTokenDTO dto) => CallAsync(token => _secureAPI.AddContactAsync(dto, token));

        public Task<ContactStatusDTO> UpdateContactAsync(ContactDTO dto) => CallAsync(token => _secureAPI.UpdateContactAsync(dto, token));

        public Task<ContactStatusDTO> DeleteContactsAsync(RequestContactDTO dto) => CallAsync(token => _secureAPI.DeleteContactsAsync(dto, token));

        public Task<ShareWithStatusDTO> ShareWithContactsAsync(SharingItemDTO dto) => CallAsync(token => _secureAPI.ShareWithContactsAsync(dto, token));
    }
}
