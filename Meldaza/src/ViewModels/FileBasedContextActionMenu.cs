/*
 * Builds context menus for file and folder home items. FileBasedContextActionHelper resolves a
 * handler, records an analytics event for the menu opening when an analytic service is registered,
 * and shows an options popup styled with the item's type and color. FileBasedContextActionMenu
 * matches items by comparing their home item type with a declared list, and picks a card or note
 * service adapter by type. FolderContextActionMenuBase builds the rename, delete and move options
 * for folders. Its delete flow asks for confirmation, looks up the parent and deletes in one
 * blocking call, then checks the returned list before telling listeners about the change.
 */
using DryIoc;
using Meldaza.ViewModels;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using mixpanel_shared.Domain.Services;
using Prism.Navigation;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.ViewModels.Popups;
using sync_shared.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
	public abstract class FileBasedContextActionHelper<TItem> : ContextActionHelper<TItem> where TItem : class
	{
		public FileBasedContextActionHelper(IPopupNavigation popupNavigation, params ContextActionMenu<TItem>[] handlers) : base(popupNavigation, handlers)
		{
		}

		/// <summary>
		/// Unlike the base overloads, this reports nothing back about whether an option was chosen.
		/// </summary>
		public async Task DisplayItemOptions(TItem item)
		{

			var itemType = GetItemType(item);
			var handler = ResolveHandler(item);
			if (handler != null)
			{
				// Tracking happens only when a container exists, IAnalyticService is registered
				// and the item type has an analytics label; otherwise the menu still opens.
				var container = BlockingBase.GetContainerService();
				if (container != null)
				{
					if(container.IsRegistered<IAnalyticService>())
                    {
						var analyticService = container.Resolve<IAnalyticService>();
						
						
						var producType = GetProducTypeFromItemtype(itemType);
						if(!string.IsNullOrEmpty(producType))
                        {
							analyticService.TrackItemMenuOpen(producType);
						}
					}

				}
				var title = handler.CustomTitle ?? GetItemTitle(item);

				var options = await handler.GetOptions(item);
				// This popup overload also receives the item's type and color.
				var result = await OptionsPopupPage.Show(GetItemType(item), title, options, _popupNavigation, GetItemColor(item));
				if (result != null)
				{
					await result.ExecuteAction();
				}
			}

		}
		protected abstract main_shared.ModelsDTO.Attributes.HomeItemType GetItemType(TItem item);

		protected abstract int? GetItemColor(TItem item);

        #region Mixpannel
        /// <summary>
        /// Maps a home item type to the product label sent to analytics. FlashcardsFolder and
        /// FlashCardSetFolder share one label, as do DairyFolder and DairyCategory; unlisted types
        /// return null, which skips tracking.
        /// </summary>
        private string GetProducTypeFromItemtype(main_shared.ModelsDTO.Attributes.HomeItemType homeItem)
        {
			string producType = null;
			switch (homeItem)
			{
				case main_shared.ModelsDTO.Attributes.HomeItemType.IndexCardsFolder:
					producType = "Index Cards Folders";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.NoteFolder:
					producType = "Note Folders";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.NoteFile:
					producType = "Notes";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.IndexCardsFile:
					producType = "Index Cards";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.FlashcardsFile:
					producType = "Flashcards";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.FlashcardsFolder:
					producType = "Flashcards Folders";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.FlashCardSetFolder:
					producType = "Flashcards Folders";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.DairyFile:
					producType = "Dairy Pages";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.DairyFolder:
					producType = "Dairy Folders";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.DairyCategory:
					producType = "Dairy Folders";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.Dairy:
					producType = "Dairy";
					break;
				case main_shared.ModelsDTO.Attributes.HomeItemType.MemoFile:
					producType = "Memos";
					break;
				default:
					break;
			}
			return producType;
        }
        #endregion



    }

	public abstract class FileBasedContextActionMenu<TItem> : ContextActionMenu<TItem> where TItem : class
	{
		/// <summary>
		/// The home item types this menu handles; an empty array makes Match reject every item.
		/// </summary>
		public abstract HomeItemType[] ItemTypes
		{
			get;
		}

		public abstract HomeItemType GetItemType(TItem item);

		public override bool Match(TItem item)
		{
			var type = GetItemType(item);

			foreach (var itemType in ItemTypes)
			{
				if (itemType == type)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Side-A, file and folder types of index cards get the card adapter, the same three for
		/// notes get the note adapter, and any other type throws.
		/// </summary>
		public ICardOrNoteService GetCardOrNoteServiceFor(HomeItemType type)
		{
			if (type == HomeItemType.IndexCardsSideA || type == HomeItemType.IndexCardsFile || type == HomeItemType.IndexCardsFolder)
			{
				return new CardOrNoteServiceCardAdapter(CardService);
			}
			else if (type == HomeItemType.NoteSideA || type == HomeItemType.NoteFile || type == HomeItemType.NoteFolder)
			{
				return new CardOrNoteServiceNoteAdapter(NoteService);
			}
			else
			{
				throw new ArgumentOutOfRangeException(nameof(type));
			}
		}
	}

	public abstract partial class FolderContextActionMenuBase : FileBasedContextActionMenu<FolderItemViewModel>
	{
		protected abstract bool AllowEditFolderColor { get; }

		protected IPopupNavigation PopupNavigationService { get; }

		public FolderContextActionMenuBase(IPopupNavigation popupNavigationService)
		{
			PopupNavigationService = popupNavigationService;
		}

		/// <summary>
		/// Title precedence: the caller's title, then, for the dairy types only, the agenda edit
		/// message, then the rename default.
		/// </summary>
		protected OptionsPopupItem GetEditOption(FolderItemViewModel item, string title = null)
		{
			var defaultTitle = AppResources.FolderContextActionMenuBaseRenameFolder;
			if (item.HomeTypeDef == HomeItemType.DairyCategory || item.HomeTypeDef == HomeItemType.DairyFolder || item.HomeTypeDef == HomeItemType.Dairy)
			{
				title = title ?? AppResources.FolderContextActionMenuBaseAgendasPageEditAgendaMessage;
			}

			return new OptionsPopupItem
			{
				Icon = "\uE918",
				Title = title ?? defaultTitle,
				AssociatedActionAsync = () => EditFolderName(item)
			};
		}


		/// <summary>
		/// Marked destructive; the action itself asks for confirmation before deleting.
		/// </summary>
		protected virtual OptionsPopupItem GetDeleteOption(FolderItemViewModel item, string title = null)
		{
			title = title ?? AppResources.StringDelete;
			return new OptionsPopupItem
			{
				Icon = "\uE942",
				Title = title,
				IsDestructive = true,
				AssociatedActionAsync = () => DeleteFolder(item)
			};
		}

		protected virtual string GetDeleteConfirmationMessage(FolderItemViewModel item)
		{
			return string.Format(AppResources.FolderContextActionMenuBaseConfirmationText, item.Title);
		}

		protected virtual string GetDeleteSucceedMessage(FolderItemViewModel item)
		{
			return AppResources.FolderContextActionMenuBaseFolderDeleted;
		}

		/// <summary>
		/// Nothing happens if the user declines, and a failed blocking call shows nothing here.
		/// </summary>
		protected async Task DeleteFolder(FolderItemViewModel item)
		{
			if (await DialogServices.DisplayDeleteConfirmationAlertAsync(GetDeleteConfirmationMessage(item)))
			{
				var result = await ExecuteBlocking(GetParentFolderAndDelete, item.GetDto());
				if (result.Succeeded)
				{
					// Item2 lists the items that were not deleted. The folder counts as deleted
					// when that list is null or lacks its id; if it holds the folder's id, the
					// error toast is shown.
					var isDeleted = result.Result.Item2?.Any(notDeleted => notDeleted.HomeItemId == item.HomeItemId) != true;

					if (isDeleted)
					{
						// The item is removed from its parent first, then the deletion is
						// announced with the parent's id (null when there is none), and the main
						// category refresh comes last, after the toast.
						item.DeleteItemFromParent();
						ModelChangeNotifier.NotifyDeleted(item.HomeItemId, result.Result.Item1?.HomeItemId);
						await DialogServices.ShowSuccesToast(GetDeleteSucceedMessage(item));

						ModelChangeNotifier.NotifyMainCategoryChanged();
					}
					else
					{
						await DialogServices.ShowErrorToast(AppResources.FolderContextActionMenuBaseErrorDeleteFolder);
					}
				}
			}
		}

		/// <summary>
		/// The parent is fetched before the delete so its id is available for the deletion notice.
		/// </summary>
		private async Task<(HomeItemDTO, IEnumerable<HomeItemDTO>)> GetParentFolderAndDelete(HomeItemDTO item)
		{
			var parentFolder = await MainPageService.GetHomeItemParentFolder(item);
			var result = await MainPageService.DeleteListOfHomeItems(new List<HomeItemDTO> { item });

			return (parentFolder, result);
		}

		/// <summary>
		/// Defaults to the flash card subfolder move text when the caller gives no title.
		/// </summary>
		protected virtual OptionsPopupItem GetMoveOption(FolderItemViewModel item, string title = null)
		{
			title = title ?? AppResources.MoveFlashCardSubFolder;
			return new OptionsPopupItem
			{
				Icon = "\uE92F",
				Title = title,
				AssociatedActionAsync = () => MoveFolder(item)
			};
		}
    }
}
