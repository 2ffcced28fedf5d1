/*
 * Opens the flash card quiz or a study session for a deck. Both entry points first read the stored
 * quiz popup date; while it equals a fixed marker date they store a new date and show the
 * flashcard tutorial popup. The quiz and the study session started with shouldStartStudySession
 * set lock the screen to landscape and open the quiz page modally; otherwise the study session
 * page opens modally with the deck and folder.
 */
using System;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Navigation;
using Meldaza.Resx;
using Xamarin.Forms;
using Meldaza.Helpers;
using main_shared.HttpResults;
using Plugin.Media.Abstractions;
using Syncfusion.Pdf.Graphics;
using main_shared.ModelsDTO;
using System.Globalization;
using main_shared.ModelsDTO.Revision;
using Meldaza.Views.GeneralPopups;
using Meldaza.Models;
using Meldaza.Views;

namespace Meldaza.ViewModels
{
	public class StudyQuizHelper : BlockingBase
	{
		public StudyQuizHelper(INavigationService navigationService, IPopupNavigation popupNavigationService)
		{
			NavigationService = navigationService;
			PopupNavigationService = popupNavigationService;
		}

		public INavigationService NavigationService { get; }
		public IPopupNavigation PopupNavigationService { get; }

		public async Task StartQuizMode(HomeItemDTO currentDeck)
		{
			var dateTime = await MobilePlatformHandler.GetQuizPopUpDate();
			// Parsed with the invariant culture so the marker does not depend on the device's date
			// settings.
			var fromDateTime = DateTime.Parse("01/01/2000", CultureInfo.InvariantCulture);
			if (dateTime == fromDateTime)
			{
				// The date is stored before the tutorial is shown.
				await MobilePlatformHandler.SetQuizPopUpDate();
				await FlashcardTutorialPopupPage.Show(PopupNavigationService);
			}

			var parameters = new NavigationParameters();
			parameters.Add(FlashcardQuizViewModel.HomeItemParameterName, currentDeck);
			// The true flag sends the quiz page into quiz mode for this deck.
			parameters.Add(FlashcardQuizViewModel.QuizParameterName, true);

			// Landscape is locked before navigating, so the quiz page opens already turned.
			DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Landscape);
			var navigationResult = await NavigationService.NavigateAsync(nameof(FlashcardQuizViewModel), parameters, useModalNavigation: true);
		}

		public async Task StartStudySession(HomeItemDTO currentFolder, HomeItemDTO currentDeck, bool shouldStartStudySession)
		{
			var popUpDate = await MobilePlatformHandler.GetQuizPopUpDate();
			var firstDate = DateTime.Parse("01/01/2000", CultureInfo.InvariantCulture);
			if (popUpDate == firstDate)
			{
				await MobilePlatformHandler.SetQuizPopUpDate();
				await FlashcardTutorialPopupPage.Show(PopupNavigationService);
			}

			if (shouldStartStudySession)
			{
				var quizParameters = new NavigationParameters();
				// This path passes the deck under the key "Item" rather than
				// HomeItemParameterName, and sets no quiz flag.
				quizParameters.Add("Item", currentDeck);

				DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Landscape);
				await NavigationService.NavigateAsync(nameof(FlashcardQuizViewModel), quizParameters, useModalNavigation: true);
			}
			else
			{
				var sessionParameters = new NavigationParameters();
				sessionParameters.Add("Deck", currentDeck);
				// currentFolder is read only on this path and must be non-null here.
				sessionParameters.Add("FolderId", currentFolder.HomeItemId);
				// Always false here, since this branch runs only when shouldStartStudySession is
				// false.
				sessionParameters.Add("ShouldStartSession", shouldStartStudySession);

				await NavigationService.NavigateAsync("FlashCardStudySessionViewModel", sessionParameters, useModalNavigation: true);
			}
		}
	}
}
