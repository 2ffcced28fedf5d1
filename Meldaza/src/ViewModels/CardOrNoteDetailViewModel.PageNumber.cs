namespace Meldaza.ViewModels
{
    // The members of the detail view model its other part uses but does not hold.
    public partial class CardOrNoteDetailViewModel
    {
        /// <summary>
        /// The 1-based number of the page shown (0 with no page); PageNumberParameter opens the
        /// detail on such a number.
        /// </summary>
        public int PageNumber => CurrentPage == null || Pages == null ? 0 : Pages.IndexOf(CurrentPage) + 1;
    }
}
