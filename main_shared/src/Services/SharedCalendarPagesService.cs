/*
 * Wraps the calendar-page and agenda services behind one facade whose collaborators come from a
 * DryIoc container. Deleting a page also removes its reminder and lowers the owning agenda's page
 * count. Fetching a page can download its image blob when no local copy exists, and sharing
 * re-encodes that image into a temp file. Every public method catches all exceptions and reports
 * failure as false, null or an unsuccessful ProcessResult, so a missing record and a thrown error
 * look the same to callers. Agenda methods load a whole agenda object, change it and write it
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Aggregations;
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Calendar;
using SkiaSharp;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;

namespace main_shared.Services
{
    public class SharedCalendarPagesService : ISharedCalendarPagesService
    {
        private readonly IContainer _containerService;
        /// <summary>
        /// Resolved once at construction; every other service is resolved from the container inside
        /// each call.
        /// </summary>
        private readonly ICalendarPageService _calendarPageService;

        /// <summary>
        /// Resolution happens outside any try block, so the container must already have
        /// ICalendarPageService registered, or the constructor itself throws.
        /// </summary>
        public SharedCalendarPagesService(IContainer containerService)
        {
            _containerService = containerService;
            _calendarPageService = _containerService.Resolve<ICalendarPageService>();
        }



        /// <summary>
        /// Returns true only when a read-back by the same ID finds nothing after the delete. The
        /// agenda is found through the CalendarId of the page that DeleteAsync returns, so a null
        /// result there throws and ends in false.
        /// </summary>
        public async Task<bool> DeleteCalendarPage(string calendarPageId)
        {

            try
            {

                var sharedReminderService = _containerService.Resolve<ISharedReminderService>();
                var agendaService = _containerService.Resolve<IAgendaService>();
                var calendarpage = await _calendarPageService.DeleteAsync(calendarPageId);

                var agenda = await agendaService.GetByIdAsync(calendarpage.CalendarId);

                // Only a page with an AlertId has a reminder to remove, and the page's own Id is
                // passed rather than the alert's.
                if (calendarpage.AlertId != null)
                {
                    await sharedReminderService.DeleteCalendarPageReminder(calendarpage.Id);
                }

                // Verificando si hemos eliminado la página:

                var itemDeleted = await _calendarPageService.GetByIdAsync(calendarPageId);

                // Si logramos eliminar la página:
                if (itemDeleted == null && agenda != null)
                {
                    // Runs only after the deletion is confirmed and the agenda exists, so a count
                    // of 5 becomes 4 once per removed page. If this update throws, the page stays
                    // deleted but the method returns false.
                    agenda.PagesCount--;
                    await agendaService.UpdateAsync(agenda.Id, agenda);
                }

                return itemDeleted == null;

            }
            catch (Exception e)
            {

            }

            return false;


        }

        /// <summary>
        /// The trash flag must match whether DeletedDate is set, so a live page is also not
        /// returned when trash is true. The image path is filled only when withImage is set, and it
        /// can still be null after a download; the result then still reports success.
        /// </summary>
        public async Task<ProcessResult<CalendarPageContentDTO>> GetSingleCalendarPage(string calendarPageId, bool withContent, bool withImage, bool trash, CancellationToken? token, bool forceDownload)
        {
            try
            {
                var calendarpage = await _calendarPageService.GetByIdAsync(calendarPageId);

                // A page in the trash is found only when the trash is asked for.
                if (calendarpage == null || calendarpage.DeletedDate.HasValue != trash)
                {
                    return new ProcessResult<CalendarPageContentDTO>(false);
                }

                var content = new CalendarPageContentDTO { Page = calendarpage };

                if (withImage)
                {
                    var imageService = _containerService.Resolve<ISharedLocalImageService>();
                    content.ImagePath = await imageService.GetCalendarPageImagePath(calendarpage.BlobImageId);

                    // A missing local image or forceDownload triggers a blob download, after which
                    // the path is looked up again.
                    if (content.ImagePath == null || forceDownload)
                    {
                        // A null token is replaced with CancellationToken.None, and the trash flag
                        // is passed through so the download targets the same page state.
                        await new BlobFileSynchroAggregation(_containerService).DownloadBlobFileForCalendarPageAsync(calendarPageId, trash, token ?? CancellationToken.None);
                        content.ImagePath = await imageService.GetCalendarPageImagePath(calendarpage.BlobImageId);
                    }
                }

                return new ProcessResult<CalendarPageContentDTO>(true, content);
            }
            catch (Exception e)
            {

            }

            return new ProcessResult<CalendarPageContentDTO>(false);
        }

        /// <summary>
        /// Loads a live page with its image but never forces a download. The image is decoded with
        /// SkiaSharp and re-encoded at quality 100: Png yields PNG, and every other format value
        /// yields JPEG. On success the full written path is returned.
        /// </summary>
        public async Task<ProcessResult<string>> ShareAsImage(string calendarPageId, ImageFormatDef format, string sharedImagePath)
        {
            try
            {
                var page = await GetSingleCalendarPage(calendarPageId, false, true, false, null, false);

                // The image is there once the page's blob is synced.
                if (!page.IsSuccess || page.Value.ImagePath == null)
                {
                    return new ProcessResult<string>(false);
                }

                // Path.Combine ignores the temp directory when sharedImagePath is rooted.
                var path = Path.Combine(Path.GetTempPath(), sharedImagePath);

                using (var image = SKBitmap.Decode(page.Value.ImagePath))
                using (var data = image.Encode(format == ImageFormatDef.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 100))
                {
                    // File.WriteAllBytes replaces any existing file at that path.
                    File.WriteAllBytes(path, data.ToArray());
                }

                return new ProcessResult<string>(true, path);
            }
            catch (Exception e)
            {

            }

            return new ProcessResult<string>(false);
        }

        /// <summary>
        /// Returns null both when no agenda is active and when the lookup throws.
        /// </summary>
        public async Task<AgendaDTO> GetActiveAgenda()
        {

            try
            {
                var agendaService = _containerService.Resolve<IAgendaService>();
                return await agendaService.FindByActiveAsync();

            }
            catch (Exception e)
            {

            }

            return null;


        }

        public async Task<CalendarPageDTO> GetCalendarPagesById(string calendarPageId)
        {

            try
            {

                return await _calendarPageService.GetByIdAsync(calendarPageId);

            }
            catch (Exception e)
            {


            }

            return null;
        }

        /// <summary>
        /// An unknown agenda returns null before any page query. An invalid date, such as month 13,
        /// makes the DateTime constructor throw, and that also ends in null.
        /// </summary>
        public async Task<CalendarPageDTO> GetCalendarPagesForDay(string agendaid, int year, int month, int day)
        {

            try
            {
                var agendaService = _containerService.Resolve<IAgendaService>();

                if (await agendaService.GetByIdAsync(agendaid) == null)
                {
                    return null;
                }

                // The range runs from 00:00:00 to 23:59:59 of the given day, so a page stamped in
                // the final fractional second after 23:59:59 falls outside it.
                var beginOfDay = new DateTime(year, month, day, 0, 0, 0);
                var endOfDay = new DateTime(year, month, day, 23, 59, 59);

                // Only the first page of the ordered list is returned, so at most one page per day
                // is exposed.
                return _calendarPageService.ListOrderedInDateRangeFromParentId(agendaid, beginOfDay, endOfDay).FirstOrDefault();

            }
            catch (Exception e)
            {


            }

            return null;
        }

        public async Task<IEnumerable<CalendarPageDTO>> GetCalendarPagesForMonth(string agendaid, int month)
        {

            try
            {

                var agendaService = _containerService.Resolve<IAgendaService>();

                if (await agendaService.GetByIdAsync(agendaid) == null)
                {
                    return null;
                }

              
                // Only the month number is passed, with no year, to the month query.
                return _calendarPageService.ListOrderedInAMonthFromParentId(agendaid,month);

            }
            catch (Exception e)
            {


            }

            return null;
        }


        /// <summary>
        /// Only home items of type DairyMonthFolder are handled, and their HomeItemId is used as
        /// the agenda ID. A null item throws inside the try and returns null.
        /// </summary>
        public async Task<IEnumerable<CalendarPageDTO>> GetCalendarPagesForMonth(HomeItemDTO item)
        {

            try
            {
                if( item.HomeTypeDef != HomeItemType.DairyMonthFolder ) { return null; }

                var agendaid = item.HomeItemId;
                var month = item.AgendaMonth;

                var agendaService = _containerService.Resolve<IAgendaService>();

                if (await agendaService.GetByIdAsync(agendaid) == null)
                {
                    return null;
                }


                return _calendarPageService.ListOrderedInAMonthFromParentId(agendaid, month);

            }
            catch (Exception e)
            {


            }

            return null;
        }



        public async Task<IEnumerable<AgendaDTO>> ListOfAgenda()
        {

            try
            {

                var agendaService = _containerService.Resolve<IAgendaService>();
                // The agenda list comes back synchronously and is wrapped in a completed task.
                return await Task.FromResult(agendaService.ListOrderedByCreationDate());

            }
            catch (Exception e)
            {

            }


            return null;
        }

        

        /// <summary>
        /// An unknown ID returns false before any write, which leaves the current agenda unchanged.
        /// When no agenda is active yet, only the new one is updated.
        /// </summary>
        public async Task<bool> SetActiveAgenda(string agendaID)
        {

            try
            {

                var agendaService = _containerService.Resolve<IAgendaService>();
                var currentAgenda = await agendaService.FindByActiveAsync();

                var agenda = await agendaService.GetByIdAsync(agendaID);

                if(agenda == null) { return false; }

                // The new agenda is marked current before the old one is cleared. If the second
                // update throws, both agendas stay marked current and the method returns false.
                // When the ID is already the active agenda, both objects refer to the same record,
                // so the old one is not cleared.
                agenda.IsCurrent = true;
                await agendaService.UpdateAsync(agenda.Id, agenda);

                if (currentAgenda != null && currentAgenda.Id != agenda.Id)
                {
                    currentAgenda.IsCurrent = false;
                    await agendaService.UpdateAsync(currentAgenda.Id, currentAgenda);
                }

                return true;

            }
            catch (Exception e)
            {

            }


            return false;
        }

        public async Task<bool> UpdateAgendaTitle(string agendaID, string title)
        {
            try
            {
                var agendaService = _containerService.Resolve<IAgendaService>();
                var agenda = await agendaService.GetByIdAsync(agendaID);

                if (agenda == null) { return false; }

                // The title is stored as given, so null or empty strings are written unchanged.
                agenda.Title = title;

                await agendaService.UpdateAsync(agenda.Id, agenda);
                return true;

            }
            catch (Exception e)
            {
            }


            return false;
        }
    }
}
