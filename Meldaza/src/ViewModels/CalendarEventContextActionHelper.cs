/*
 * Adapts the generic context-action helper to calendar appointments. The popup service and menu
 * handlers go straight to the base class, and an appointment's Subject becomes its item title.
 */
using Meldaza.Models;

namespace Meldaza.ViewModels
{
    public class CalendarEventContextActionHelper : ContextActionHelper<ExtendedScheduleAppointment>
    {
        public CalendarEventContextActionHelper(IPopupNavigation popupNavigation, params ContextActionMenu<ExtendedScheduleAppointment>[] handlers) : base(popupNavigation, handlers)
        {

        }

        protected override string GetItemTitle(ExtendedScheduleAppointment item)
        {
            return item.Subject;
        }
    }
}
