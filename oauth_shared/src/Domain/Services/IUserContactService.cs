using System.Threading.Tasks;
using System.Collections.Generic;
using oauth_shared.Domain.Services.Communication;
using Newtonsoft.Json;
using oauth_shared.Services.OpenAPI.v3;

namespace oauth_shared.Domain.Services
{
    /// <summary>
    /// Contract for contacts, pseudonyms, contact tokens and item sharing, built on the OpenAPI v3
    /// DTOs. ListContactsAsync, GetPseudoNameAsync and GetPseudoTokenAsync take no argument, so the
    /// user they act for has to come from the implementation's own state, such as the signed-in
    /// session, rather than from the caller. ListContactsAsync returns the ContactDTO sequence
    /// directly instead of a status response, so it is the one member here without a status
    /// wrapper. AddContactAsync takes a ContactTokenDTO rather than contact details, which ties
    /// adding a contact to a token such as the one GetPseudoTokenAsync hands out. GetContactAsync
    /// and DeleteContactsAsync share RequestContactDTO, and the add, update, get and delete calls
    /// all report through ContactStatusResponse. AddOrUpdatePseudoAsync covers both first creation
    /// and later change of the pseudonym in one call.
    /// </summary>
    public interface IUserContactService
    {
    	/// <summary>
        /// The method list contacts async returns a task of type IEnumerable of type ContactDTO.
        /// </summary>
        /// <returns>Return and instance of type IEnumerable of type ContactDTO</returns>
        Task<IEnumerable<ContactDTO>> ListContactsAsync();
        
    	/// <summary>
        /// The method get pseudo name async returns a task of type PseudoStatusResponse.
        /// </summary>
        /// <returns>Return an insctance of type PseudoStatusResponse</returns>
        Task<PseudoStatusResponse> GetPseudoNameAsync();
        
    	/// <summary>
        /// The method add or update pseudo async returns a task of type PseudoStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a NewPseudoDTO</param>   
        /// <returns>Return and instance of PseudoStatusResponse</returns>
        Task<PseudoStatusResponse> AddOrUpdatePseudoAsync(NewPseudoDTO dto);
        
    	/// <summary>
        /// The method get pseudo token async returns a task of type PseudoTokenStatusResponse.
        /// </summary>
        /// <returns>Return an instance of PseudoTokenStatusResponse</returns>
        Task<PseudoTokenStatusResponse> GetPseudoTokenAsync();

    	/// <summary>
        /// The method get contact async returns a task of type ContactStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a RequestContactDTO</param>   
        /// <returns>Return an instance of ContactStatusResponse</returns>
        Task<ContactStatusResponse> GetContactAsync(RequestContactDTO dto);
 
    	/// <summary>
        /// The method add contact async returns a task of type ContactStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a ContactTokenDTO</param>   
        /// <returns>Return an instance of ContactStatusResponse</returns>
        Task<ContactStatusResponse> AddContactAsync(ContactTokenDTO dto);
        
    	/// <summary>
        /// The method update contact async returns a task of type ContactStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a ContactDTO</param>   
        /// <returns>Return an instance of ContactStatusResponse</returns>
        Task<ContactStatusResponse> UpdateContactAsync(ContactDTO dto);
        
    	/// <summary>
        /// The method delete contacts async returns a task of type ContactStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a RequestContactDTO</param>   
        /// <returns>Return an instance of type ContactStatusResponse</returns>
        Task<ContactStatusResponse> DeleteContactsAsync(RequestContactDTO dto);
    	
        /// <summary>
        /// The method share with contacts async returns a task of type ShareWithStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a SharingItemDTO</param>   
        /// <returns>Return an instance of ShareWithstatusResponse</returns>
        Task<ShareWithStatusResponse> ShareWithContactsAsync(SharingItemDTO dto);        
    }
}
