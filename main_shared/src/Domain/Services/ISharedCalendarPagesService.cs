using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Calendar;
using sync_shared.Services.OpenAPI.v1;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    /// <summary>
    /// Reads agendas and their day pages; one agenda is active at a time.
    /// </summary>
    public interface ISharedCalendarPagesService
    {
        Task<IEnumerable<AgendaDTO>> ListOfAgenda();
        Task<AgendaDTO> GetActiveAgenda();
        Task<bool> SetActiveAgenda(string agendaID);
        Task<bool> UpdateAgendaTitle(string agendaID, string title);
        Task<CalendarPageDTO> GetCalendarPagesById(string calendarPageId);
        Task<CalendarPageDTO> GetCalendarPagesForDay(string agendaid, int year, int month, int day);
        /// <summary>
        /// This overload takes only a month, so the year must come from the agenda or the current
        /// date.
        /// </summary>
        Task<IEnumerable<CalendarPageDTO>> GetCalendarPagesForMonth(string agendaid, int month);
        /// <summary>
        /// The item form takes the month from a diary home item.
        /// </summary>
        Task<IEnumerable<CalendarPageDTO>> GetCalendarPagesForMonth(HomeItemDTO item);
        Task<bool> DeleteCalendarPage(string calendarPageId);

        /// <summary>
        /// One page, with its image path when asked (downloaded first when missing or forced). A
        /// page in the trash is found only with trash set. The store holds no text for a scanned
        /// page, so Content stays empty.
        /// </summary>
        Task<ProcessResult<CalendarPageContentDTO>> GetSingleCalendarPage(string calendarPageId, bool withContent, bool withImage, bool trash, CancellationToken? token, bool forceDownload);

        /// <summary>
        /// Writes the page's image in the format asked under the file name given, in the device's
        /// cache folder (the temporary folder); the value is the file's full path.
        /// </summary>
        Task<ProcessResult<string>> ShareAsImage(string calendarPageId, ImageFormatDef format, string sharedImagePath);

        /// <summary>
        /// The page by its id, with Success or NotFound.
        /// </summary>
        async Task<(CalendarPageResult, CalendarPageDTO)> GetItemById(string calendarPageId)
        {
            var page = await GetCalendarPagesById(calendarPageId);
            return (page == null ? CalendarPageResult.NotFound : CalendarPageResult.Success, page);
        }
    }

    public enum CalendarPageResult
    {
        Success,
        NotFound
    }
}
