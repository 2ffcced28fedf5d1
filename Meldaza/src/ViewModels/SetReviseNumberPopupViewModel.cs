/*
 * Backs a popup for picking how many flash cards to revise per session in a folder. OnInitialize
 * loads the folder's stored maximum into the text field and sets the allowed upper bound from
 * sessionMax. The typed text is checked against the range 1 to FolderCount, and Accept closes with
 * the number and whether it equals the loaded one; Cancel closes with no result.
 */
using Prism.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO;
using main_shared.HttpResults;
using Meldaza.Helpers;
using System;
using Xamarin.Essentials;
using Prism.Navigation;
using Meldaza.Resx;

namespace Meldaza.ViewModels
{
    public class SetReviseNumberPopupViewModel : BlockingBase
    {
		public SetReviseNumberPopupViewModel(PopupHelper<(int? NewFolderRevisionCount, bool IsDefaultValue)> helper)
        {
            AcceptCommand = new XCommand(OnAcceptCommand);
			CancelCommand = new XCommand(OnCancelCommand);

			PopupHelper = helper;
		}

		private PopupHelper<(int? NewFolderRevisionCount, bool IsDefaultValue)> PopupHelper { get; }

        #region Properties

		private int? _originalCount;

		private int _folderCount;
		public int FolderCount
		{
			get => _folderCount;
			// FlashCardCount and ErrorMessage are re-notified, but IsValidNumber and
			// ShowValidationMessage are not, which is why OnInitialize raises those two itself.
			set => SetProperty(ref _folderCount, value, nameof(FlashCardCount), nameof(ErrorMessage));
		}

		private string _flashCardCount;
		public string FlashCardCount
		{
			get => _flashCardCount;
			set => SetProperty(ref _flashCardCount, value, nameof(FlashCardCount), nameof(IsValidNumber), nameof(ShowValidationMessage));
		}

		public string ErrorMessage => string.Format(AppResources.SetReviseNumberPopupPageRange, FolderCount);

		/// <summary>
		/// With FolderCount 20: "5" is valid; "0" and "25" are not and show the message; "abc" or
		/// an empty text are not valid yet show no message, since they fail to parse.
		/// </summary>
		public bool IsValidNumber => int.TryParse(FlashCardCount, out int r) && r > 0 && r <= FolderCount;
		
		public bool ShowValidationMessage => int.TryParse(FlashCardCount, out int r) && (r < 1 || r > FolderCount);

		#endregion Properties

		#region Commands

		public ICommand AcceptCommand { get; }

		public ICommand CancelCommand { get; }

		#endregion Commands

		#region methods

		public async Task OnInitialize(string folderId, int sessionMax)
        {
			_originalCount = await FlashCardRevisionService.GetMaxFlashCardForRevisionPerSession(folderId);
			// A null stored maximum gives an empty text field, which counts as invalid.
			FlashCardCount = _originalCount.ToString();
			FolderCount = sessionMax;
			RaisePropertiesChanged(nameof(IsValidNumber), nameof(ShowValidationMessage));
		}

		private async Task OnAcceptCommand()
		{
			// int.Parse expects FlashCardCount to hold a whole number.
			int result = int.Parse(FlashCardCount);

			// IsDefaultValue is true when the number is unchanged: loaded 10 and accepted "10"
			// closes with (10, true).
			await PopupHelper.ClosePopupAsync((result, _originalCount == result));
		}

		private Task OnCancelCommand() => PopupHelper.ClosePopupAsync();

		#endregion methods
	}
}
