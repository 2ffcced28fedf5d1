/*
 * Drives a popup that lists external calendars and reports which one the user picked. The
 * constructor finds the entry matching the caller's current calendar by MobileCalendarId. Choosing
 * a different calendar stores it in ProfileService and closes the popup with it. Choosing the same
 * one, passing nothing or closing returns null.
 */
using System.Collections.Generic;
using System.Linq;
using Meldaza.Helpers;
using Meldaza.Popups;
using main_shared.ModelsDTO.Calendar;

namespace Meldaza.ViewModels
{
    public class SelectCalendarPopupViewModel : BlockingBase
    {
        private List<ExternalCalendarDTO> _calendars;
        private ExternalCalendarDTO _previouslySelectedCalendar;

        public SelectCalendarPopupViewModel(List<ExternalCalendarDTO> calendars, ExternalCalendarDTO selectedCalendar, PopupHelper<ExternalCalendarDTO> helper)
        {
            PopupHelper = helper;
            Calendars = calendars;

            ExternalCalendarDTO c = null;

            if (selectedCalendar is not null)
            {
                // The match is looked up inside Calendars, so PreviouslySelectedCalendar refers to
                // a list item rather than the caller's object. With no match it stays null.
                c = Calendars.Where(x => x.MobileCalendarId == selectedCalendar.MobileCalendarId).FirstOrDefault();
            }

            PreviouslySelectedCalendar = c;

            SelectCalendarCommand = new XCommand<ExternalCalendarDTO>(OnSelectCalendarCommand);
            CloseCommand = new XCommand(() => { PopupHelper.ClosePopup(null); });
        }

        private PopupHelper<ExternalCalendarDTO> PopupHelper { get; }

        public System.Windows.Input.ICommand CloseCommand { get; }

        public System.Windows.Input.ICommand SelectCalendarCommand { get; }

        public ExternalCalendarDTO PreviouslySelectedCalendar
        {
            get { return _previouslySelectedCalendar; }
            set { SetProperty(ref _previouslySelectedCalendar, value); }
        }

        public List<ExternalCalendarDTO> Calendars
        {
            get { return _calendars; }
            set { SetProperty(ref _calendars, value); }
        }

        private void OnSelectCalendarCommand(ExternalCalendarDTO calendarSelected)
        {
            // A null result therefore means no change, not only cancellation: tapping the calendar
            // that is already selected also closes without updating ProfileService.
            if (calendarSelected is not null && calendarSelected != PreviouslySelectedCalendar)
            {
                ProfileService.SetCurrentExternalCalendar(calendarSelected);
                PopupHelper.ClosePopup(calendarSelected);
            }
            else
            {
                PopupHelper.ClosePopup(null);
            }
        }
    }
}
