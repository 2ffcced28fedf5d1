/*
 * Wraps a contact repository so that each write is followed by a commit through a unit of work.
 * The constructor takes both the context and the unit of work from one AppDbStore, and builds the
 * repository over that context. Reads pass straight through. Updates load the contact by id,
 * change its fields, hand it back with the current UTC time and then commit. An unknown id returns
 * null without committing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Persistences;
using sync_shared.Persistences.Contexts;

namespace sync_shared.Services
{
    public class ContactService: IContactService
    {
        private readonly AppDbContext _dbContext;
        private readonly IUnitOfWork _unitwork;
        private readonly IContactRepository _contactRepository;


        public ContactService(AppDbStore _dbStore)
        {
            _dbContext = _dbStore.GetContext();
            _unitwork = _dbStore.GetUnitOfWork();
            // The repository is built over the context from the same store as _unitwork, so the
            // changes it makes belong to that store's unit of work.
            _contactRepository = new ContactRepository(_dbContext);
        }


        public IEnumerable<Contact> ListOrderedByCreationDate(int index, int range, CloudOperationType cloudop, bool ascendant = false)
        {
            return _contactRepository.ListOrderedByCreationDate(index, range, cloudop, ascendant);
        }

        public IEnumerable<Contact> ListOrderedByPseudo(int index, int range, bool ascendant = false)
        {
            return _contactRepository.ListOrderedByPseudo(index, range, ascendant);
        }


        private static readonly Object _monitor = new Object();

        public async Task<Contact> GetByIdAsync(string contactid, bool isuser)
        {
            var contact = await _contactRepository.GetByIdAsync(contactid);
            // A contact whose IsUser flag differs from isuser counts as missing: asking with
            // isuser=true for a contact stored with IsUser=false returns null.
            return (contact != null && contact.IsUser == isuser) ? contact : null;
        }

        public async Task<Contact> AddAsync(string contactid, string pseudoname, bool isuser, CloudOperationType cloudOp, BlobImageType blobType, int priority)
        {
            var contact = new Contact
            {
                ContactId = contactid,
                PseudoName = pseudoname,
                IsUser = isuser,
                CloudOpType = cloudOp,
                Deleted = false,
                Priority = priority,
                BlobType = blobType
            };
            // The repository gets the current UTC time as the timestamp, and the save only happens
            // through CompleteAsync on the next line.
            var item = await _contactRepository.AddAsync(contactid, contact, DateTimeOffset.UtcNow);
            await _unitwork.CompleteAsync();
            return item;
        }


        public async Task<Contact> UpdateOperationAsync(string contactid, CloudOperationType cloudOp, int priority, CloudErrorType error, DateTimeOffset? updatedAt)
        {
            var item = await _contactRepository.GetByIdAsync(contactid);
            // This is a null check: for an unknown id, the update and commit are skipped and null
            // is returned.
            if(item is object)
            { 
                item.CloudOpType = cloudOp;
                item.Priority = priority;
                item.CloudErrType = error;
                // updatedAt may be null and is stored as given, separate from the UTC time passed
                // to UpdateAsync below.
                item.UpdatedAt = updatedAt;
                await _contactRepository.UpdateAsync(contactid, item, DateTimeOffset.UtcNow);
                await _unitwork.CompleteAsync();
            }
            return item;
        }

        public async Task<Contact> UpdatePseudonameAsync(string contactid, string pseudoname)
        {
            var item = await _contactRepository.GetByIdAsync(contactid);
            if (item is object)
            {
                item.PseudoName = pseudoname;
                await _contactRepository.UpdateAsync(contactid, item, DateTimeOffset.UtcNow);
                await _unitwork.CompleteAsync();
            }
            return item;
        }

        public async Task<Contact> RemoveAsync(string contactid)
        {
            var item = await _contactRepository.RemoveAsync(contactid);
            // The commit runs whatever the repository returned, and its result is passed back
            // unchanged.
            await _unitwork.CompleteAsync();
            return item;
        }

    }
}
