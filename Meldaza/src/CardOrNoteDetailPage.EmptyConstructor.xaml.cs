/*
 * Adds a parameterless constructor to the partial page class that does no setup of its own.
 */
namespace Meldaza
{
	public partial class CardOrNoteDetailPage : ContentPageBase
	{
		#region Constructor
		/// <summary>
		/// Only the implicit ContentPageBase constructor runs here.
		/// </summary>
		public CardOrNoteDetailPage()
		{
	}
		#endregion
	}
}
