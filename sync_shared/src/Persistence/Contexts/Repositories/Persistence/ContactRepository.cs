/*
 * Reads and writes Contact rows through the shared AppDbContext, looked up by contact id. The list
 * methods sort and page in memory because each query is held as IEnumerable<Contact>. Writes only
 * stage changes in the context. SetDeletedAsync keeps the row, while RemoveAsync deletes it.
 */
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Repositories;
using sync_shared.Persistence.Contexts.Repositories;
using sync_shared.Persistences.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class ContactRepository : BaseRepository, IContactRepository
    {
        public ContactRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Only contacts with the given CloudOpType are fetched from the database, then sorted by
        /// CreatedAt and paged in memory. For example, index 1 with range 25 returns the 26th to
        /// 50th matches.
        /// </summary>
        public IEnumerable<Contact> ListOrderedByCreationDate(int index, int range,
     CloudOperationType cloudop, bool ascendant = false)
        {
            IEnumerable<Contact> contact = _context.Contacts.Where(p => p.CloudOpType == cloudop).AsNoTracking();
            if (contact == null)
            {
                return null;
            }
            IEnumerable<Contact> ents = null;
            if (ascendant)
            {
                ents = contact.OrderBy(p => p.CreatedAt);
            }
            else
            {
                ents = contact.OrderByDescending(p => p.CreatedAt);
            }
            return ents.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Pages through every contact by PseudoName, descending unless ascendant is set.
        /// </summary>
        public IEnumerable<Contact> ListOrderedByPseudo(int index, int range, bool ascendant = false)
        {
            IEnumerable<Contact> queryable = _context.Contacts.AsNoTracking();
            if (queryable == null)
            {
                return null;
            }
            IEnumerable<Contact> cards = null;
            if (!ascendant)
            {
                cards = queryable.OrderByDescending(p => p.PseudoName);
            }
            else
            {
                cards = queryable.OrderBy(p => p.PseudoName);
            }
            return cards.Skip(index * range).Take(range);
        }

        public async Task<Contact> GetByIdAsync(string contactid)
        {
            return await _context.Contacts.FindAsync(contactid);
        }

        /// <summary>
        /// Returns null when copy is null or contactid is null or empty. Otherwise the contact is
        /// keyed by contactid and starts with no UpdatedAt, Deleted false and no cloud error,
        /// whatever the source held.
        /// </summary>
        public async Task<Contact> AddAsync(string contactid, Contact copy, DateTimeOffset createdAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = new Contact(copy);
            if (string.IsNullOrEmpty(contactid))
            {
                return null;
            }
            item.ContactId = contactid;
            item.CreatedAt = createdAt;
            item.UpdatedAt = null;
            item.BlobType = copy.BlobType;
            item.IsUser = copy.IsUser;
            item.PseudoName = copy.PseudoName;
            item.Priority = copy.Priority;
            item.Deleted = false;
            item.CloudErrType = CloudErrorType.CLOUD_NO_ERROR;
            item.CloudOpType = copy.CloudOpType;
            await _context.Contacts.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Only UpdatedAt, IsUser, PseudoName, CloudOpType, Priority and CloudErrType change, while
        /// BlobType, CreatedAt and Deleted keep their stored values. Returns null for a null copy
        /// or an unknown id.
        /// </summary>
        public async Task<Contact> UpdateAsync(string contactid, Contact copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            Contact item = await _context.Contacts.FindAsync(contactid);
            if (item != null)
            {
                item.UpdatedAt = updatedAt;
                item.IsUser = copy.IsUser;
                item.PseudoName = copy.PseudoName;
                item.CloudOpType = copy.CloudOpType;
                item.Priority = copy.Priority;
                item.CloudErrType = copy.CloudErrType;
                _context.Contacts.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Sets the Deleted flag on the contact whose key is blobid and keeps its row. Returns null
        /// when no contact matches.
        /// </summary>
        public async Task<Contact> SetDeletedAsync(string blobid, bool value)
        {
            Contact item = await _context.Contacts.FindAsync(blobid);
            if (item != null)
            {
                item.Deleted = value;
                _context.Contacts.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Stages a hard delete and returns the removed contact, or null when the id is unknown.
        /// </summary>
        public async Task<Contact> RemoveAsync(string contactid)
        {
            Contact item = await _context.Contacts.FindAsync(contactid);
            if (item != null)
            {
                _context.Contacts.Remove(item);
            }
            return item;
        }

    }
}
