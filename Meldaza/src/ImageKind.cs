/*
 * Tags what an image belongs to. Unknown is 0, so default(ImageKind) reads as Unknown.
 */
namespace Meldaza
{
    public enum ImageKind
    {
        Unknown,
        CalendarPage,
        IndexCard,
        IndexCardLayer,
        FlashCard,
        FlashCardSession,
        Notes,
        NotesLayer,
        Memos,
        Contact,
        SharedNotes,
        SharedIndexCard,
        SharedFlashcard,
        NewsThumbnail,
        SmartMarginEvent,
        EditNote,
        EditCard
    }
}
