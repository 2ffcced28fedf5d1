/*
 * Adapts calendar pages to the file-based context action helper. Every page reports the AgendaPage
 * type, which is the one type DiaryPageContextActionMenu declares. Every page also reports an
 * empty title and no colour.
 */
using main_shared.ModelsDTO.Attributes;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.ViewModels
{
    public class DiaryPageContextActionHelper : FileBasedContextActionHelper<CalendarPageDTO>
    {
        public DiaryPageContextActionHelper(IPopupNavigation popupNavigation, params ContextActionMenu<CalendarPageDTO>[] handlers) : base(popupNavigation, handlers)
        {
        }

        protected override HomeItemType GetItemType(CalendarPageDTO item) => HomeItemType.AgendaPage;

        protected override string GetItemTitle(CalendarPageDTO item) => string.Empty;

        protected override int? GetItemColor(CalendarPageDTO item) => null;
    }
}
