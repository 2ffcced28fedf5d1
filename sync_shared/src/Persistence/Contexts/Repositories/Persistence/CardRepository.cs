/*
 * Reads and writes Card rows through the shared AppDbContext from BaseRepository. A card with a
 * non-null DeletedDate counts as trashed, and one with a null DeletedDate counts as live. Most
 * list methods filter in the database and then hold the query as IEnumerable<Card>, so the later
 * ordering, paging, date filtering and counting run in memory on the returned rows. Add, update
 * and remove only stage changes in the context, and those changes reach the database when the
 * context is saved.
 */
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;
using sync_shared.Domain.Repositories;
using sync_shared.Persistence.Contexts.Repositories;
using sync_shared.Persistences.Contexts;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class CardRepository : BaseRepository, ICardRepository
    {
        public CardRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Pages through all cards, trashed ones included, newest first unless ascendant is set.
        /// Pages are zero-based, so index 2 with range 10 skips 20 cards and returns the 21st to
        /// 30th.
        /// </summary>
        public IEnumerable<Card> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            // Typing the query as IEnumerable makes OrderBy, Skip and Take below LINQ to Objects
            // calls, so every card is loaded on enumeration and sorted client-side.
            IEnumerable<Card> queryable = _context.Cards.AsNoTracking();
            if (queryable == null)
            {
                return null;
            }
            IEnumerable<Card> cards = null;
            if (!ascendant)
            {
                cards = queryable.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                cards = queryable.OrderBy(p => p.CreationDate);
            }
            return cards.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Works like ListOrderedByCreationDate but is keyed on LastUpdatedDate. With includeTrash
        /// false, only cards with a null DeletedDate are fetched, filtered in the database because
        /// the Where is built on the DbSet.
        /// </summary>
        public IEnumerable<Card> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true)
        {
            IEnumerable<Card> queryable = _context.Cards.AsNoTracking();
            if (includeTrash)
            {
                queryable = _context.Cards.AsNoTracking();
            }
            else
            {
                queryable = _context.Cards.Where(p => p.DeletedDate == null).AsNoTracking();
            }
            if (queryable == null)
            {
                return null;
            }
            IEnumerable<Card> cards = null;
            if (!ascendant)
            {
                cards = queryable.OrderByDescending(p => p.LastUpdatedDate);
            }
            else
            {
                cards = queryable.OrderBy(p => p.LastUpdatedDate);
            }
            return cards.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Returns a folder's trashed cards or its live cards, never both. The result is a deferred
        /// query, so the context must still be alive when it is enumerated.
        /// </summary>
        public IEnumerable<Card> ListByParentIdAsync(string id, bool trash)
        {
            if (trash)
            {
                return _context.Cards.Where(p => p.CardFolderId == id && p.DeletedDate != null).AsNoTracking();
            }
            return _context.Cards.Where(p => p.CardFolderId == id && p.DeletedDate == null).AsNoTracking();
        }

        public IEnumerable<Card> ListOrderedByCreationDateDesc(bool trash)
        {
            IEnumerable<Card> queryable = null;
            if (trash)
            {
                queryable = _context.Cards.Where(p => p.DeletedDate != null).AsNoTracking();
            }
            else
            {
                queryable = _context.Cards.Where(p => p.DeletedDate == null).AsNoTracking();
            }
            if (queryable == null)
            {
                return null;
            }
            return queryable.OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// The projection runs inside the database query, so only these columns of live cards are
        /// read. Each item is tagged TableTypeDef.Card, with the folder id carried as
        /// ParentFolderId.
        /// </summary>
        public IEnumerable<SearchItem> ListAllForSearch()
        {
            return _context.Cards.Where(p => p.DeletedDate == null).Select(p => new SearchItem()
            {
                Id = p.Id,
                Title = p.Title,
                Type = TableTypeDef.Card,
                CreationDate = p.CreationDate,
                ColorValue = p.ColorValue,
                PagesCount = p.PagesCount,
                ParentFolderId = p.CardFolderId,
                NoteEventId = p.NoteEventId,
            }).AsNoTracking();
        }

        public IEnumerable<Card> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            if (trash)
            {
                return _context.Cards.Where(p => p.NoteEventId == noteeventid && p.DeletedDate != null).AsNoTracking();
            }
            return _context.Cards.Where(p => p.NoteEventId == noteeventid && p.DeletedDate == null).AsNoTracking();
        }

        /// <summary>
        /// Only ids are selected, and Count on the IEnumerable enumerates them in memory rather
        /// than issuing a SQL COUNT.
        /// </summary>
        public int AllCount(string folderid, bool trash = false)
        {
            IEnumerable<string> fcards = null;
            if (trash)
            {
                fcards = _context.Cards.Where(p => p.CardFolderId == folderid && p.DeletedDate != null).Select(p => p.Id).AsNoTracking();
            }
            else
            {
                fcards = _context.Cards.Where(p => p.CardFolderId == folderid && p.DeletedDate == null).Select(p => p.Id).AsNoTracking();
            }
            var count = 0;
            if (fcards != null)
            {
                count = fcards.Count();
            }
            return count;
        }

        public IEnumerable<string> ListAllTitles()
        {
            return _context.Cards.Select(p => p.Title).AsNoTracking();
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.Cards.Select(p => p.Id).AsNoTracking();
        }

        /// <summary>
        /// Unlike the folder overload, the live count leaves out cards with no folder while the
        /// trash count includes them. For example, live cards in folder A and in no folder give
        /// AllCount() = 1.
        /// </summary>
        public int AllCount(bool trash = false)
        {
            IEnumerable<string> fcards = null;
            if (trash)
            {
                fcards = _context.Cards.Where(p => p.DeletedDate != null).Select(p => p.Id).AsNoTracking();
            }
            else
            {
                fcards = _context.Cards.Where(p => p.DeletedDate == null && p.CardFolderId != null).Select(p => p.Id).AsNoTracking();
            }
            var count = 0;
            if (fcards != null)
            {
                count = fcards.Count();
            }
            return count;
        }

        public async Task<Card> GetAnyActiveAsync()
        {
            // No ordering is given, so which matching card comes back depends on the database. The
            // entity is tracked, so edits to it can be saved.
            return await _context.Cards.FirstOrDefaultAsync(p => p.RevisionValue != 0 && p.DeletedDate == null);
        }

        public async Task<Card> GetAnyRevisedAsync()
        {
            return await _context.Cards.FirstOrDefaultAsync(p => p.RevisionValue == 3 && p.DeletedDate == null);
        }

        public async Task<Card> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _context.Cards.FirstOrDefaultAsync(p => p.NoteEventId == noteeventid && p.DeletedDate == null);
        }

        /// <summary>
        /// Runs synchronously and returns the newest card in the folder created strictly after
        /// startDate, or null if there is none. With startDate 10:00 and cards created at 09:00,
        /// 10:00 and 11:30, the 10:00 card fails the strict comparison and the 11:30 card is
        /// returned.
        /// </summary>
        public Card GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false)
        {
            IEnumerable<Card> cards = null;
            if (trash)
            {
                cards = _context.Cards.Where(p => p.DeletedDate != null && p.CardFolderId == parentId).AsNoTracking();
            }
            else
            {
                cards = _context.Cards.Where(p => p.DeletedDate == null && p.CardFolderId == parentId).AsNoTracking();
            }
            if (cards == null)
            {
                return null;
            }
            return cards.Where(p => startDate < p.CreationDate).OrderByDescending(p => p.CreationDate).FirstOrDefault();
        }

        public async Task<Card> GetByIdAsync(string id)
        {
            // FindAsync returns an entity the context already tracks without querying, and
            // otherwise loads it. It returns null when no card has this key.
            return await _context.Cards.FindAsync(id);
        }

        /// <summary>
        /// Returns null for a null source. Otherwise it stages a new Card built from the source and
        /// returns it, so the caller sees its Id before saving.
        /// </summary>
        public async Task<Card> AddAsync(Card copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = new Card(copy);
            // A fresh GUID string is assigned only when the source Id is null or empty, so a
            // caller can insert a card under a known Id.
            if (string.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            // The caller-supplied timestamps override the dates on the source.
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            await _context.Cards.AddAsync(item);
            return item;
        }

        public async Task<Card> UpdateAsync(string id, Card copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            // Id and CreationDate are not copied, so they keep their stored values, and
            // LastUpdatedDate comes from updatedAt. The method returns null for an unknown id.
            Card item = await _context.Cards.FindAsync(id);
            if (item != null)
            {
                item.Title = copy.Title;
                item.GeoLocation = copy.GeoLocation;
                item.Latitude = copy.Latitude;
                item.Longitude = copy.Longitude;
                item.PagesCount = copy.PagesCount;
                item.ColorValue = copy.ColorValue;
                item.RevisionValue = copy.RevisionValue;
                // Copying DeletedDate is how a card moves into or out of the trash, whereas
                // RemoveAsync deletes the row.
                item.DeletedDate = copy.DeletedDate;
                item.CardFolderId = copy.CardFolderId;
                item.NoteEventId = copy.NoteEventId;
                item.HasAnnotation = copy.HasAnnotation;
                item.LastUpdatedDate = updatedAt;
                _context.Cards.Update(item);
            }
            return item;
        }

        public async Task<Card> RemoveAsync(string id)
        {
            // Hard delete, removed from the table on save. Returns null and stages nothing when
            // the id is unknown.
            Card item = await _context.Cards.FindAsync(id);
            if (item != null)
            {
                _context.Cards.Remove(item);
            }
            return item;
        }
    }
}
