/*
 * Chooses which Xamarin.Forms view displays each calendar entry, based on the entry's Type. The
 * constructor fills all four template properties with default views, and their public setters let
 * a caller replace any of them before selection runs.
 */
using System;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Models;
using Xamarin.Forms;

namespace Meldaza
{
    public class AppointmentDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AlertTemplate { get; set; }
        public DataTemplate AppointmentTemplate { get; set; }
        public DataTemplate NoteEventTemplate { get; set; }

        public DataTemplate EventExtTemplate { get; set; }

        public AppointmentDataTemplateSelector()
        {
            NoteEventTemplate = new DataTemplate(typeof(EventNoteEventTemplate));
            AppointmentTemplate = new DataTemplate(typeof(EventAppointmentTemplate));
            AlertTemplate = new DataTemplate(typeof(EventAlertTemplate));
            EventExtTemplate = new DataTemplate(typeof(EventExtTemplate));
        }



        /// <summary>
        /// The item is cast straight to ExtendedScheduleAppointment, so an item of another type
        /// throws InvalidCastException. A Type outside the four listed cases returns null.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (((ExtendedScheduleAppointment)item).Type)
            {
                case CalendarType.Alert:
                    return AlertTemplate;
                case CalendarType.Event:
                    return AppointmentTemplate;
                case CalendarType.EventExt:
                    return EventExtTemplate;
                case CalendarType.NoteEvent:
                    return NoteEventTemplate;
                default:
                    return null;
            }
        }
    }
}
