/*
 * Declares the asynchronous contact and pseudo operations of a remote repository, using v3 DTOs.
 * The get, add, update and delete calls all yield ContactStatusDTO, so a single
 * ContactStatusResponse type can wrap any of their results.
 */
using oauth_shared.Services.OpenAPI.v3;
using System.Threading.Tasks;

namespace oauth_shared.Domain.Remote
{
    public interface IUserContactRemoteRepository
    {
        /// <summary>
        /// Returns a bare sequence instead of a status DTO, so none of the shown response wrappers
        /// has it as its Item type.
        /// </summary>
        Task<System.Collections.Generic.IEnumerable<ContactDTO>> ListContactsAsync();
        Task<PseudoStatusDTO> GetPseudoNameAsync();
        Task<PseudoStatusDTO> AddOrUpdatePseudoAsync(NewPseudoDTO dto);
        Task<PseudoTokenStatusDTO> GetPseudoTokenAsync();
        Task<ContactStatusDTO> GetContactAsync(RequestContactDTO dto);
        Task<ContactStatusDTO> AddContactAsync(ContactTokenDTO dto);
        Task<ContactStatusDTO> UpdateContactAsync(ContactDTO dto);
        Task<ContactStatusDTO> DeleteContactsAsync(RequestContactDTO dto);
        Task<ShareWithStatusDTO> ShareWithContactsAsync(SharingItemDTO dto);
    }
}
