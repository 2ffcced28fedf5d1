/*
 * Six counts sent with event_note_attach: notes, index cards, flashcards, and folders of each of
 * those three kinds, passed through unchanged.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class EventNoteAttachEvent:BaseEvent
    {
        public int NbOfNote { get; set; }
        public int NbOfIndexCard { get; set; }
        public int NbOfFlashcard { get; set; }
        public int NbOfNoteFolder { get; set; }
        public int NbOfIndexCardFolder { get; set; }
        public int NbOfFlashcardFolder { get; set; }
    }
}
