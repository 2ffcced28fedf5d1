namespace Meldaza.Models
{
    /// <summary>
	/// Defines the filtering type of a category.
	/// </summary>
	public enum CategoryType
    {
        /// <summary>
        /// Filter used when browsing categories; AllItems is the default value.
        /// </summary>
        AllItems,
        DairyPages,
        FlashCards,
        Cards,
        Memos,
        Notes,
        Recent,
        Shared,
        Unfiled,
        Reminders,
        Deleted,
        // The category a note or card edit changes, as the edit page names it
        NotesLastSeen = Notes,
        CardsLastSeen = Cards
    }
}
