using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;
using Microsoft.EntityFrameworkCore;
using sync_shared.Services.OpenAPI.v1;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence {

    /// <summary>
    /// Class FlashCardRepository
    /// </summary>
    public class FlashCardRepository : BaseRepository, IFlashCardRepository {

        /// <summary>
        /// FlashCardRepository constructor.
        /// </summary>
        /// <param name="context"></param>
        public FlashCardRepository(AppDbContext context) : base(context) { }

        /// <summary>
        /// Get FlashCards with base order by creation date
        /// </summary>
        /// <param name="index"></param>
        /// <param name="range"></param>
        /// <param name="ascendant"></param>
        /// <returns></returns>
        public IEnumerable<FlashCard> ListOrderedByCreationDate(int index, int range, bool ascendant = false) {

            /* read from database */
            IEnumerable<FlashCard> data = _context.FlashCards.AsNoTracking();
            // A DbSet after AsNoTracking is never null here, so this branch does not run; entities
            // come back untracked, so changes to them are not saved.
            if (data == null) return null;

            // Ordering is applied to the whole table before paging so that page boundaries stay
            // stable between calls.
            IEnumerable<FlashCard> collection = null;

            /* filter */
            if (ascendant == false) collection = data.OrderByDescending(p => p.CreationDate);
                else collection = data.OrderBy(p => p.CreationDate);

            // Pages are zero-based: index 2 with range 20 skips 40 rows and takes the next 20. A
            // negative product makes the query fail rather than clamp, and since the query is
            // built as IEnumerable the skip and take run in memory after the whole table is read.
            return collection.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Get FlashCards ordered by Updated Date
        /// </summary>
        /// <param name="index"></param>
        /// <param name="range"></param>
        /// <param name="ascendant"></param>
        /// <param name="includeTrash"></param>
        /// <returns></returns>
        public IEnumerable<FlashCard> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false,
            bool includeTrash = true) 
        {

            /* read from database */
            IEnumerable<FlashCard> data = null;
            // A card counts as trashed when DeletedDate is set; including trash returns both live
            // and trashed rows.
            if (includeTrash == true)
                data = _context.FlashCards.AsNoTracking(); 
            else data = _context.FlashCards.AsNoTracking().Where(p => p.DeletedDate == null);

            if (data == null) return null;

            IEnumerable<FlashCard> collection = null;

            /* filter */
            if (ascendant == false) collection = data.OrderByDescending(p => p.LastUpdatedDate);
                else collection = data.OrderBy(p => p.LastUpdatedDate);

            // Same zero-based paging as the creation-date list, applied after the trash filter so
            // that excluded rows do not take up slots on a page.
            return collection.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Get all FlashCards by parent folder id.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trash"></param>
        /// <returns></returns>
        public IEnumerable<FlashCard> ListByParentId(string id, bool trash) {
            // The trash flag selects one side only: true gives trashed cards in the folder and
            // false gives live ones, never both. A null id compares as SQL equality and does not
            // match cards without a folder.
            if (trash == true) return _context.FlashCards.AsNoTracking()
                .Where(p => p.FlashCardFolderId == id && p.DeletedDate != null);
            else return _context.FlashCards.AsNoTracking()
                .Where(p => p.FlashCardFolderId == id && p.DeletedDate == null);
        }

        /// <summary>
        /// Get all FlashCards ordered by creation date dsc.
        /// </summary>
        /// <param name="trash"></param>
        /// <returns></returns>
        public IEnumerable<FlashCard> ListOrderedByCreationDateDesc(bool trash) {
            IEnumerable<FlashCard> data = null;
            // Only one state is returned, matching the trash flag; the order is newest creation
            // first with no paging.
            if (trash == true) data = _context.FlashCards.AsNoTracking()
                .Where(p => p.DeletedDate != null);
            else data = _context.FlashCards.AsNoTracking()
                .Where(p => p.DeletedDate == null);
            if (data == null) return null;
            return data.OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// Get all entities linked to a note event id
        /// </summary>
        /// <param name="noteeventid"></param> 
        /// <param name="trash"></param>
        /// <returns></returns>
        public IEnumerable<FlashCard> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false) {
            // Cards tied to the note event are split by DeletedDate in the same way as the folder
            // list.
            if (trash == true) return _context.FlashCards.AsNoTracking()
                .Where(p => p.NoteEventId == noteeventid && p.DeletedDate != null);
            else return _context.FlashCards.AsNoTracking()
                .Where(p => p.NoteEventId == noteeventid && p.DeletedDate == null);
        }

        /// <summary>
        /// Get all FlashCards list only with Ids
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> ListAllIds() {
            // Ids come from every row, trashed or not, with no ordering.
            return _context.FlashCards.AsNoTracking()
                .Select(p => p.Id);
        }

        /// <summary>
        /// Get count of all FlashCards
        /// </summary>
        /// <param name="trash"></param>
        /// <returns></returns>
        public int AllCount(bool trash = false) {
            IEnumerable<string> data = null;
            // The two counts are not symmetric: the trashed count includes cards with no folder,
            // while the live count skips cards whose FlashCardFolderId is null.
            if (trash == true) data = _context.FlashCards.AsNoTracking()
                .Where(p => p.DeletedDate != null).Select(p => p.Id);
            else data = _context.FlashCards.AsNoTracking()
                .Where(p => p.DeletedDate == null && p.FlashCardFolderId != null)
                .Select(p => p.Id);
            // Count runs on the IEnumerable after the cast, so the matching ids are loaded and
            // counted in memory.
            int count_returns = 0;
            if (data != null) count_returns = data.Count();
            return count_returns;
        }

        /// <summary>
        /// Get count of all entities with flashCardFolderId foreign key and trash state
        /// </summary>
        /// <param name="folderid"></param>
        /// <param name="trash"></param>
        /// <returns></returns>
        public int AllCount(string folderid, bool trash = false) {
            IEnumerable<string> data = null;
            // This per-folder count uses the same trash split as ListByParentId, so it matches the
            // number of rows that method yields.
            if (trash == true) data = _context.FlashCards.AsNoTracking()
                .Where(p => p.FlashCardFolderId == folderid && p.DeletedDate != null)
                .Select(p => p.Id);
            else data = _context.FlashCards.AsNoTracking()
                .Where(p => p.FlashCardFolderId == folderid && p.DeletedDate == null)
                .Select(p => p.Id);
            int count_returns = 0;
            if (data != null) count_returns = data.Count();
            return count_returns;
        }

        /// <summary>
        /// Get an FlashCard by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<FlashCard> GetByIdAsync(string id) {
            // FindAsync first checks entities the context already tracks and returns a tracked
            // entity, including trashed cards.
            return await _context.FlashCards.FindAsync(id);
        }

        /// <summary>
        /// Get an FlashCard by EventId.
        /// </summary>
        /// <param name="noteeventid"></param>
        /// <returns></returns>
        public async Task<FlashCard> GetAnyNoteEventAsync(string noteeventid) {
            // Only a live card is returned, and it is tracked. When several cards share the event,
            // which one comes back depends on the database, because there is no ordering.
            return await _context.FlashCards.Where(p => p.NoteEventId == noteeventid
                && p.DeletedDate == null).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Get the last element created from start date
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="parentId"></param>
        /// <param name="trash"></param>
        /// <returns></returns>
        public FlashCard GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false) {
            
            IEnumerable<FlashCard> data = null;
            // Despite the Async name this runs synchronously.
            if (trash == true) data = _context.FlashCards.AsNoTracking().Where(p => p.DeletedDate != null
                    && p.FlashCardFolderId == parentId);
            else data = _context.FlashCards.AsNoTracking().Where(p => p.DeletedDate == null
                    && p.FlashCardFolderId == parentId);
            if (data == null) return null;

            /* filter and order */
            return data.Where(p => startDate < p.CreationDate).OrderByDescending(p => p.CreationDate).FirstOrDefault();
        }

        /// <summary>
        /// Get FlashCard for search
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SearchItem> ListAllForSearch() {
            // Trashed cards are left out; Title is always empty because cards carry no title field
            // in this projection.
            return _context.FlashCards.Where(p => p.DeletedDate == null).Select(
                p => new SearchItem {
                    Id = p.Id, Title = "", Type = TableTypeDef.FlashCard,
                    CreationDate = p.CreationDate, ColorValue = p.ColorValue,
                    PagesCount = p.PagesCount, ParentFolderId = p.FlashCardFolderId,
                    NoteEventId = p.NoteEventId
                }).AsNoTracking();
        }

        /// <summary>
        /// Create an FlashCard.
        /// </summary>
        /// <param name="copy"></param>
        /// <param name="createdAt"></param>
        /// <param name="updateAt"></param>
        /// <returns></returns>
        public async Task<FlashCard> AddAsync(FlashCard copy, 
            DateTimeOffset createdAt, DateTimeOffset updateAt) {
            if (copy == null) return null;

            var item = new FlashCard(copy);
            // The caller's Id is kept when present, so adding an existing Id conflicts at save
            // time. The timestamps come from the arguments and override the copied ones.
            if (String.IsNullOrEmpty(copy.Id) == true) item.Id = Guid.NewGuid().ToString();
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            // This only stages the insert; nothing is written until the context saves.
            await _context.FlashCards.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Modify an FlashCard.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="copy"></param>
        /// <param name="updatedAt"></param>
        /// <returns></returns>
        public async Task<FlashCard> UpdateAsync(string id, FlashCard copy, DateTimeOffset updatedAt) {
            if (copy == null) return null;

            // A missing id returns null and nothing changes. CreationDate and Id are left as they
            // were.
            var data = await _context.FlashCards.FindAsync(id);
            if (data != null) {
                /* update fields */
                data.PagesCount = copy.PagesCount;
                data.ColorValue = copy.ColorValue;
                data.RevisionValue = copy.RevisionValue;
                data.GeoLocation = copy.GeoLocation;
                data.Latitude = copy.Latitude;
                data.Longitude = copy.Longitude;
                // Copying DeletedDate is how cards are moved into or out of trash.
                data.DeletedDate = copy.DeletedDate;
                data.FlashCardFolderId = copy.FlashCardFolderId;
                data.NoteEventId = copy.NoteEventId;
                data.SessionBox = copy.SessionBox;
                data.SessionSequence = copy.SessionSequence;
                data.SessionViewed = copy.SessionViewed;
                data.LastUpdatedDate = updatedAt;
                _context.FlashCards.Update(data);
            }
            return data;
        }

        /// <summary>
        /// Remove an FlashCard by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<FlashCard> RemoveAsync(string id) {
            // A hard delete that is staged until save; soft deletion goes through UpdateAsync with
            // DeletedDate.
            var data = await _context.FlashCards.FindAsync(id);
            if (data != null) {
                /* update object */
                _context.FlashCards.Remove(data);
            }
            return data;
        }

    } /* End FlashCard Repository */

} /* End Namespace */
