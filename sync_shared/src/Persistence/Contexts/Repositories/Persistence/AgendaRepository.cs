using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    /// <summary>
    /// Reads and stages changes of the agendas on the shared context; nothing is written until the
    /// caller saves it.
    /// </summary>
    public class AgendaRepository : BaseRepository, IAgendaRepository
    {
        public AgendaRepository(AppDbContext context) : base(context)
        {
        }

        public IEnumerable<Agenda> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            // index is a zero-based page number and range the page size: index 2 with range 10
            // skips 20 agendas and returns the 21st to 30th. Because the list is an IEnumerable,
            // the ordering, skip and take run in memory over every agenda read, each time the
            // result is enumerated.
            return ListAllAgendaByCreationDate(ascendant).Skip(index * range).Take(range);
        }

        public IEnumerable<Agenda> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            // Untracked, so edits to the returned agendas are not saved with the context. Typed as
            // IEnumerable, so the sort and paging below run in memory, not in the query.
            IEnumerable<Agenda> list = _context.Agendas.AsNoTracking();
            IEnumerable<Agenda> items = ascendant ? list.OrderBy(p => p.LastUpdatedDate) : list.OrderByDescending(p => p.LastUpdatedDate);
            return items.Skip(index * range).Take(range);
        }

        public IEnumerable<Agenda> ListAllAgendaByCreationDate(bool ascendant = false)
        {
            IEnumerable<Agenda> list = _context.Agendas.AsNoTracking();
            return ascendant ? list.OrderBy(p => p.CreationDate) : list.OrderByDescending(p => p.CreationDate);
        }

        public IEnumerable<Agenda> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate)
        {
            IEnumerable<Agenda> list = _context.Agendas.AsNoTracking();
            // The bound is inclusive: an agenda last updated exactly at startDate is listed.
            return list.Where(p => startDate <= p.LastUpdatedDate);
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.Agendas.Select(p => p.Id).AsNoTracking();
        }

        public async Task<Agenda> FindBySubTitleAsync(string subtitle, int paperid)
        {
            // Tracked, unlike the list methods, so changes to the result are saved with the
            // context. Null when no agenda matches both the subtitle and the paper.
            return await _context.Agendas.FirstOrDefaultAsync(p => p.SubTitle == subtitle && p.PaperId == paperid);
        }

        /// <summary>
        /// The agenda marked current, if any.
        /// </summary>
        public async Task<Agenda> FindByActiveAsync()
        {
            // No ordering is given, so if several agendas are marked current, which one comes back
            // is not fixed. Null when none is.
            return await _context.Agendas.FirstOrDefaultAsync(p => p.IsCurrent);
        }

        public async Task<Agenda> GetByIdAsync(string id)
        {
            return await _context.Agendas.FindAsync(id);
        }

        public async Task<Agenda> AddAsync(Agenda copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
            {
                return null;
            }
            // The context gets a new Agenda built from the DTO form of copy, not the caller's
            // object.
            var item = new Agenda((AgendaDTO)copy);
            // A null or empty Id gets a fresh GUID; otherwise the Id stays as the constructor set
            // it.
            if (string.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            // The dates are the caller's and override whatever copy carried.
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            // Only staged; the row is written when the caller saves the context.
            await _context.Agendas.AddAsync(item);
            return item;
        }

        public async Task<Agenda> UpdateAsync(string id, Agenda copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            // Null when copy is null or no agenda has this id. Id and CreationDate are never
            // changed here.
            var item = await _context.Agendas.FindAsync(id);
            if (item != null)
            {
                item.Title = copy.Title;
                item.SubTitle = copy.SubTitle;
                item.Millesim = copy.Millesim;
                item.PaperId = copy.PaperId;
                item.IsCurrent = copy.IsCurrent;
                item.PagesCount = copy.PagesCount;
                item.LastUpdatedDate = updatedAt;
                _context.Agendas.Update(item);
            }
            return item;
        }

        public async Task<Agenda> RemoveAsync(string id)
        {
            // Null when the id is unknown; the delete is staged until the caller saves.
            var item = await _context.Agendas.FindAsync(id);
            if (item != null)
            {
                _context.Agendas.Remove(item);
            }
            return item;
        }
    }
}
