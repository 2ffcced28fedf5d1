/*
 * Declares local storage access for Contact items, keyed by a caller-supplied contact id and not
 * built on ITableRepository: paging by creation date within a CloudOperationType or by pseudo, and
 * async get, add, update, a deleted-flag setter and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;

namespace sync_shared.Domain.Repositories
{
    public interface IContactRepository
    {
        /// <summary>
        /// The CloudOperationType argument is required and sits before the optional ascendant flag.
        /// </summary>
        IEnumerable<Contact> ListOrderedByCreationDate(int index, int range, CloudOperationType cloudop, bool ascendant = false);
        IEnumerable<Contact> ListOrderedByPseudo(int index, int range, bool ascendant = false);

        Task<Contact> GetByIdAsync(string contactid);

        /// <summary>
        /// The id is passed separately from the copy, and only a creation timestamp is taken.
        /// </summary>
        Task<Contact> AddAsync(string contactid, Contact copy, DateTimeOffset createdAt);
        Task<Contact> UpdateAsync(string contactid, Contact copy, DateTimeOffset updatedAt);
        /// <summary>
        /// Keyed by a parameter named blobid, while the other single-item calls take contactid.
        /// </summary>
        Task<Contact> SetDeletedAsync(string blobid, bool value);
        Task<Contact> RemoveAsync(string contactid);
    }
}
