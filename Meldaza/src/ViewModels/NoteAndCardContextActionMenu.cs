/*
 * Builds the context menu for a single note or card and runs the chosen action. GetOptions
 * assembles the option list: rename, open, share with contact, PDF export and delete are always
 * offered, move only when a multi-selection delegate exists, and annotated PDF and event linking
 * only after a blocking lookup reports those flags. Each option's closure calls one private
 * action. Most service calls go through ExecuteBlocking, whose Succeeded and Result values decide
 * which toast or change notification follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UXDivers.Grial;
using main_shared.Models;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Navigation;
using Meldaza.Localization;
using Meldaza.Models;
using Meldaza.Resx;
using oauth_shared.Services.OpenAPI.v3;
using Meldaza.Services;
using main_shared.Services.OpenAPI.v3;

namespace Meldaza.ViewModels
{
    public class NoteAndCardContextActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
        /// <summary>
        /// Leaves CurrentFolder and MultiSelectionDelegate null, so the move option is hidden and a
        /// delete resolves the parent through MainPageService.
        /// </summary>
        public NoteAndCardContextActionMenu(INavigationService navigationService,
            IPopupNavigation popupNavigation) : this(null, null, navigationService, popupNavigation) { }

        public NoteAndCardContextActionMenu(FolderItemViewModel currentFolder,
            MultiSelectionDelegate multiSelectionDelegate,
            INavigationService navigationService,
            IPopupNavigation popupNavigation
            )
        {
            CurrentFolder = currentFolder;
            MultiSelectionDelegate = multiSelectionDelegate;
            NavigationService = navigationService;
            PopupNavigationService = popupNavigation;
        }

        /// <summary>
        /// When set, its id is reported as the parent after a delete instead of asking the service.
        /// </summary>
        protected FolderItemViewModel CurrentFolder { get; }

        /// <summary>
        /// Optional; when null, the move option is left out of the menu.
        /// </summary>
        protected MultiSelectionDelegate MultiSelectionDelegate { get; }
        protected INavigationService NavigationService { get; }
		protected IPopupNavigation PopupNavigationService { get; }

		/// <summary>
		/// Lists Note and Card as the handled types, and GetItemType returns HomeTypeDef unchanged.
		/// </summary>
		public override HomeItemType[] ItemTypes => new HomeItemType[] { HomeItemType.Note, HomeItemType.Card };

        public override HomeItemType GetItemType(FolderItemViewModel item) => item.HomeTypeDef;

        public override string CustomTitle => null;

        public override async Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            // Set true when the item is a Note; it picks between the two wordings of the move and
            // open titles below.
            var isCard = item.HomeTypeDef == HomeItemType.Note;

            var options = new List<OptionsPopupItem>()
            {
                new OptionsPopupItem 
                {
                    Icon = "\uE918",
                    Title = AppResources.NoteAndCardContextActionMenuRenameNote,
                    AssociatedActionAsync = () => EditCardOrNoteName(item),
                }
            };

            // Moving works through the host's multi-selection state, so it is offered only when a
            // delegate was passed in.
            if (MultiSelectionDelegate != null)
            {
                options.Add(
                    new OptionsPopupItem
                    {
                        Icon = "\uE92F",
                        Title = isCard ? AppResources.NoteAndCardContextActionMenuMoveNote : AppResources.NoteAndCardContextActionMenuMoveCard,
                        AssociatedAction = () => MoveCardOrNote(item),
                    }
                );
            }

            options.AddRange(new[]
            {
				new OptionsPopupItem
                {
                    Icon = "\uE91B",
                    Title = isCard ? AppResources.NoteAndCardContextActionMenuOpenNote : AppResources.NoteAndCardContextActionMenuOpenCard,
                    AssociatedActionAsync = () => OpenCardOrNote(item),
				},
				new OptionsPopupItem
				{
					Icon = "\uE915",
					Title = AppResources.StringSharedWithContact,
					AssociatedActionAsync = () => ShareWithContact(item),
				},
				new OptionsPopupItem
                {
                    Icon = "\uE91C",
                    Title = AppResources.NoteAndCardContextActionMenuShareAsPDF,
                    AssociatedActionAsync = () => ShareAsPDF(item, false),
                },
            });

            // Awaited before the array is returned, so GetOptions completes only after the note or
            // card fetch and the calendar check finish.
            var (hasAnnotation, isAnyCalendarEventAvailable) = await GetConditionalFlagsBlocking(item);
			if (hasAnnotation)
			{
				options.Add(
					new OptionsPopupItem
					{
						Icon = "\uE91C",
						Title = AppResources.NoteAndCardContextActionMenuShareAsPDFAnnotations,
						AssociatedActionAsync = () => ShareAsPDF(item, true),
					}
				);
			}

			if (isAnyCalendarEventAvailable)
            {
                options.Add(new OptionsPopupItem
                {
                    Icon = "\uE905",
                    Title = AppResources.NoteAndCardContextActionMenuModelLink,
                    AssociatedActionAsync = () => LinkCardOrNoteToAnEvent(item),
                });
            }

            // Added after every optional entry, so delete is always the last item in the returned
            // array.
            options.Add(
	            new OptionsPopupItem
	            {
		            Icon = "\uE942",
		            Title = AppResources.StringDelete,
		            AssociatedActionAsync = () => Delete(item),
		            IsDestructive = true,
	            }
            );

			return options.ToArray();
        }

        /// <summary>
        /// Opens the edit popup on the item's DTO; a null result means nothing was confirmed, and
        /// an unchanged title skips the service call entirely. A failed blocking call shows nothing
        /// here, while a false Result shows the rename error toast.
        /// </summary>
        async Task EditCardOrNoteName(FolderItemViewModel item)
        {
            var editedItem = await AddFolderPopupPage.ShowEdit(PopupNavigationService, item.GetDto(), false);
            if (editedItem != null)
            {
                ICardOrNoteService cardOrNoteService = GetCardOrNoteServiceFor(item.HomeTypeDef);
                if (item.Title != editedItem.Title)
                {
                    // The rename service is chosen by item type, and the view model title changes
                    // only after the service returns true; ModelChangeNotifier then passes the new
                    // title on by id.
                    var result = await ExecuteBlocking(cardOrNoteService.RenameCardOrNote, item.GetDto(), editedItem.Title);
					if (result.Succeeded)
					{
						if (result.Result)
						{
							item.Title = editedItem.Title;
							ModelChangeNotifier.NotifyRename(item.HomeItemId, editedItem.Title);

							// Only Note and Card get a success toast; any other type gets none.
							if (item.HomeTypeDef == HomeItemType.Note)
								await DialogServices.ShowSuccesToast(AppResources.NoteRenameSuccess);
							else if (item.HomeTypeDef == HomeItemType.Card)
								await DialogServices.ShowSuccesToast(AppResources.IndexCardRenameSuccess);
						}
						else
						{
							await DialogServices.ShowErrorToast(AppResources.FolderContextActionMenuBaseErrorRenameFolder);
						}
					}
                }
            }
        }

        /// <summary>
        /// Toggles selection mode; when it turns on, this item is preselected and flagged as chosen
        /// from the context menu before listeners are notified. Turning it off leaves the item's
        /// flags as they are.
        /// </summary>
        void MoveCardOrNote(FolderItemViewModel item)
        {
            MultiSelectionDelegate.IsSelectionActive = !MultiSelectionDelegate.IsSelectionActive;

            if (MultiSelectionDelegate.IsSelectionActive)
            {
                item.IsSelected = true;
                item.SelectedFromContextMenu = true;
                MultiSelectionDelegate.NotifySelectionChanged();
            }
        }

        async Task OpenCardOrNote(FolderItemViewModel item)
        {
            // The detail page gets the DTO plus a flag that is true only for a Note.
            var parameters = new NavigationParameters { { "IsNoteWorkflow", item.HomeTypeDef == HomeItemType.Note }, { "CardOrNote", item.GetDto() } };
            await NavigationService.NavigateAsync("CardOrNoteDetailViewModel", parameters);
		}
		
		async Task ShareWithContact(FolderItemViewModel item)
		{
			// The contacts are picked in the contact list popup; with no contact to pick from, an
			// explanatory alert is shown instead.
			var contacts = await SharingToContactService.ListOfContacts();

			// A null or empty contact list skips the picker and shows the explanatory alert.
			if (contacts != null && contacts.Any())
			{
				var picked = await ContactListPopupPage.Show(item.GetDto(), PopupNavigationService);
				// A cancelled or empty pick returns without calling the sharing service.
				if (picked == null || picked.Count == 0)
				{
					return;
				}

				// Notes and cards use separate share calls; the choice is made inside the lambda,
				// so ExecuteBlocking wraps whichever one runs.
				var dialogResult = await ExecuteBlocking(() => item.HomeTypeDef == HomeItemType.Note
					? SharingToContactService.ShareNoteToContactAsync(item.HomeItemId, picked, default)
					: SharingToContactService.ShareCardToContactAsync(item.HomeItemId, picked, default));

				// A failed call or a false Result ends without any toast.
				if (dialogResult.Succeeded)
				{
					if (dialogResult.Result)
					{
						await DialogServices.ShowSuccesToast("Note or card successfully shared");
					}
				}
			}
			else
			{
				await DialogServices.ShowAlertAsync(AppResources.AlertPopupPageTitleShareCardNoteWithContacts,
					AppResources.AlertPopupPageMessageShareCardNoteWithContacts);
			}
		}

        async Task ShareAsPDF(FolderItemViewModel item, bool withAnnotations)
        {
            // Both PDF entries share this path and differ only by the annotations. A failed
            // preparation shows the generator error toast.
            var result = await ExecuteBlocking(() => item.HomeTypeDef == HomeItemType.Note
                ? SharingPDFServices.PreparePDFContentForNote(item.HomeItemId, withAnnotations)
                : SharingPDFServices.PreparePDFContentForCard(item.HomeItemId, withAnnotations));

            // Succeeded is read null-safely, and a null Result also counts as failure, so only
            // prepared content reaches ExportAsync.
            if ((result?.Succeeded ?? false) && result.Result != null)
            {
                await PDFService.ExportAsync(result.Result);
            }
			else
			{
				await DialogServices.ShowErrorToast(AppResources.ErrorToastPDFGeneratorMessage);
			}
        }

        async Task LinkCardOrNoteToAnEvent(FolderItemViewModel item)
        {
            // The DTO goes under the Note key for both notes and cards.
            var parameters = new NavigationParameters { { "Note", item.GetDto() } };
            await NavigationService.NavigateAsync("LinkCardOrNoteToEventViewModel", parameters);
        }

        /// <summary>
        /// Asks for confirmation with a type-specific title, then deletes through
        /// GetParentIdAndDelete inside ExecuteBlocking. Success needs a null or empty list of
        /// failed deletes; then the item leaves its parent view model, the deletion and category
        /// change are broadcast, and a toast is shown.
        /// </summary>
        async Task Delete(FolderItemViewModel item)
        {
            var isNoteWorkflow = item.HomeTypeDef == HomeItemType.Note;

            var shouldDelete = await DialogServices.DisplayDeleteConfirmationAlertAsync(isNoteWorkflow ? AppResources.AlertPopupPageTitleDeleteNote : AppResources.AlertPopupPageTitleDeleteCard);
            if (shouldDelete)
            {
                var result = await ExecuteBlocking<HomeItemDTO, (string, List<HomeItemDTO>)>
                    (GetParentIdAndDelete, item.GetDto());

				if (result.Succeeded)
				{
					var (parentId, failedDeletes) = result.Result;

					if (failedDeletes == null || failedDeletes.Count == 0)
					{
						item.DeleteItemFromParent();
						// parentId may be null when there is no CurrentFolder and the service
						// finds no parent.
						ModelChangeNotifier.NotifyDeleted(item.HomeItemId, parentId);
						await DialogServices.ShowSuccesToast(item.HomeTypeDef == HomeItemType.Note ? AppResources.DeletionNoteSuccesfully : AppResources.DeletionCardSuccesfully);

						ModelChangeNotifier.NotifyMainCategoryChanged(isNoteWorkflow ? CategoryType.Notes : CategoryType.Cards);
					}
					else
					{
						await DialogServices.ShowErrorToast(isNoteWorkflow ? AppResources.ErrorToastCannotDeleteNote : AppResources.ErrorToastCannotDeleteCard);
					}
				}
            }

            // null when is not launched from the Multiincrement view
            if (MultiSelectionDelegate != null)
            {
                // We disable the selection flow
                MultiSelectionDelegate.IsSelectionActive = false;
            }
        }

        #region HELPERS

        /// <summary>
        /// Resolves the parent id before deleting: CurrentFolder wins, otherwise the service is
        /// asked, and a missing parent gives null. The item is deleted as a one-element list, and
        /// the service's list of failed items is returned together with the id.
        /// </summary>
        async Task<(string ParentId, List<HomeItemDTO>FailedDeletes)> GetParentIdAndDelete(HomeItemDTO item)
        {
            // Use the provided CurrentFolder parameter
            string parentId;
            if (CurrentFolder != null)
            {
                parentId = CurrentFolder.HomeItemId;
            }
            else
            {
                // Try to get parent from service
                var parentFolder = await MainPageService.GetHomeItemParentFolder(item);
                parentId = parentFolder?.HomeItemId;
            }

            var result = await GetCardOrNoteServiceFor(item.HomeTypeDef).DeleteCardsOrNotes(new System.Collections.Generic.List<HomeItemDTO>() { item });

            return (parentId, result);
        }

        async Task<(bool hasAnnotation, bool isAnyCalendarEventAvailable)> GetConditionalFlagsBlocking(FolderItemViewModel item)
        {
            var dialogResult = await ExecuteBlocking<FolderItemViewModel,(bool hasAnnotation, bool isAnyCalendarEventAvailable)>
                (GetConditionalFlags, item);

			if (dialogResult.Succeeded)
				return dialogResult.Result;

			// Any failure of the blocking call yields (false, false), which hides both conditional
			// options.
			return (false, false);
        }

        /// <summary>
        /// The annotation flag comes from fetching the full note or card by id; other item types
        /// keep it false. The calendar check runs for every item.
        /// </summary>
        async Task<(bool hasAnnotation, bool isAnyCalendarEventAvailable)> GetConditionalFlags(FolderItemViewModel item)
        {
            bool hasAnnotation = false;

            if(item.HomeTypeDef == HomeItemType.Note)
            {
                hasAnnotation = (await NoteService.GetByIdAsync(item.HomeItemId)).HasAnnotation;
            }
            else if (item.HomeTypeDef == HomeItemType.Card)
            {
                hasAnnotation = (await CardService.GetByIdAsync(item.HomeItemId)).HasAnnotation;
            }

            bool isAnyCalendarEventAvailable = await CalendarEventService.IsAnyCalendarEventToLink();
            
            return (hasAnnotation, isAnyCalendarEventAvailable);
        }


        #endregion
    }
}
