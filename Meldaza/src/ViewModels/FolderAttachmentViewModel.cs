/*
 * View models for home list rows such as folders, decks, memos and diary pages, each wrapping a
 * HomeItemDTO. FolderItemViewModel adapts its typed tap, options and removal callbacks to the
 * untyped ones the base takes, and reads most properties straight from Dto. Its setters write back
 * to Dto and raise notifications only on a real change, including the derived properties that
 * depend on them, such as SvgSource and IsFlashCardRevisted. FolderAttachmentViewModel sends taps
 * on folder-like rows to its own action and leaves other rows to the base.
 * FolderItemViewModel<TPayload> only adds a fixed payload.
 */
using main_shared.ModelsDTO;
using Attributes = main_shared.ModelsDTO.Attributes;
using Prism.Mvvm;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using sync_shared.Services;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using main_shared.ModelsDTO.Attributes;
using main_shared.Domain.Services;

namespace Meldaza.ViewModels
{
	public class FolderItemViewModel : ItemViewModelBase<HomeItemDTO>, ViewModelBase.ITitleUpdate, ViewModelBase.IColorUpdate, ViewModelBase.ICountUpdate, ViewModelBase.IRevisionStatusUpdate
	{
		#region Constructors

		/// <summary>
		/// Each typed callback is wrapped in a lambda that casts the base's item back to
		/// FolderItemViewModel; a null callback stays null, so the base gets no handler for it.
		/// </summary>
		public FolderItemViewModel(
			HomeItemDTO dto,
			Func<FolderItemViewModel, Task> itemTappedAction = null,
			Func<FolderItemViewModel, Task> itemOptionsTappedAction = null,
			Action<FolderItemViewModel> deleteItemFromParent = null,
			MultiSelectionDelegate multiSelectionDelegate = null)
			: base(dto.HomeItemId, dto, itemTappedAction is not null ? (item) => itemTappedAction((FolderItemViewModel)item) : null,
				  itemOptionsTappedAction is not null ? (item) => itemOptionsTappedAction((FolderItemViewModel)item) : null,
				  deleteItemFromParent is not null ? (item) => deleteItemFromParent((FolderItemViewModel)item) : null, multiSelectionDelegate)
		{
		}

		#endregion Constructors

		#region Properties

		#region FlashCard

		public DateTimeOffset CreationDate => Dto.CreationDate;

		public DateTimeOffset LastUpdatedDate => Dto.LastUpdatedDate;

		public DateTimeOffset? SharedDate => Dto.SharedDate;

		public string SharedBy => Dto.SharedBy;

		public string NoteEventID
		{
			get => Dto.NoteEventId;
			set
			{
				if (Dto.NoteEventId != value)
				{
					Dto.NoteEventId = value;
					RaisePropertiesChanged(nameof(NoteEventID));
				}
			}
		}

		public int AgendaYear => Dto.AgendaYear;

		public DateTimeOffset? ReminderDate => Dto.ReminderDate;

		public DateTimeOffset? DeletedDate => Dto.DeletedDate;

		public string[] DeletedItemParentFolders => Dto.DeletedItemParentFolders;

		#endregion FlashCard

		private bool _isProgressVisible;

		private bool _deleteActivated;

		private bool _preSelectedInContextMenu;

		private bool _lastScanUpdated;

		public string Title
		{
			get
			{
				// Decks, memos and diary pages show a fixed localized category name whatever
				// Dto.Title holds; the setter still writes Dto.Title, so for these types a new
				// title is stored but not shown.
				return HomeTypeDef switch
				{
					Attributes.HomeItemType.Deck => AppResources.CategoryFlashCards,
					HomeItemType.Memo => AppResources.CategoryMemos,
					HomeItemType.DiaryPage => AppResources.CategoryDairyPage,
					_ => Dto.Title
				};
			}
			set
			{
				if (Dto.Title != value)
				{
					Dto.Title = value;
					RaisePropertyChanged();
				}
			}
		}

		public int Count
		{
			// Memos and diary pages always report 1; every other type reports the stored Count.
			get => (Dto.HomeTypeDef == Attributes.HomeItemType.Memo || Dto.HomeTypeDef == Attributes.HomeItemType.DiaryPage) ? 1 : Dto.Count;
			set
			{
				if (Dto.Count != value)
				{
					// A negative value keeps the old count: with 5 stored, setting -1 leaves 5 but
					// still raises the notification, because 5 differs from -1.
					var newValue = value >= 0 ? value : Dto.Count;
					Dto.Count = newValue;
					RaisePropertiesChanged(nameof(Count));
				}
			}
		}

		public int? ColorValue
		{
			get => Dto.ColorValue;
			set
			{
				var storedValue = Dto.ColorValue;
				if (storedValue != value)
				{
					Dto.ColorValue = value;
					// SvgSource is built from ColorValue, so it is notified together with it for
					// the icon to be redrawn.
					RaisePropertiesChanged(nameof(ColorValue), nameof(SvgSource));
				}
			}
		}

		public HomeItemType HomeTypeDef => Dto.HomeTypeDef;

		public FFImageLoading.Svg.Forms.SvgImageSource SvgSource => SvgHelper.CreateHomeItemSvg(HomeTypeDef, ColorValue);

		public string HomeItemId => Dto.HomeItemId;

		public int RevisionStatus
		{
			get => Dto.RevisionStatus;
			set
			{
				if (Dto.RevisionStatus != value)
				{
					Dto.RevisionStatus = value;
					// IsFlashCardRevisted is computed from RevisionStatus and would go stale in
					// the view without this second name.
					RaisePropertiesChanged(nameof(RevisionStatus), nameof(IsFlashCardRevisted));
				}
			}
		}

		/// <summary>
		/// Turns the flash card's revised state over (revised to not revised and back) through the
		/// service; once the service took it, the row shows the new state.
		/// </summary>
		public async Task<bool> SwitchRevisionState(ISharedFlashCardRevisionService service)
		{
			var revised = IsFlashCardRevisted;
			var switched = revised
				? await service.UpdateFlashCardForQuizStatusToNotRevised(HomeItemId)
				: await service.UpdateFlashCardForQuizStatusToRevised(HomeItemId);
			if (switched)
			{
				// The row's state changes only when the service reports success; on false it keeps
				// showing the old state, and revised is read before the await, so the flip is
				// based on the state at the start.
				RevisionStatus = (int)(revised ? RevisionStateType.NotRevised : RevisionStateType.Revised);
			}
			return switched;
		}

		public int? RevisionScore => Dto.RevisionScore;

		public List<FlashCardPageDTO> FlashCardsPages => Dto.FlashCardsPages;
		/// <summary>
		/// First page whose IsBack is false; a null page list gives null here and in BackPage.
		/// </summary>
		public FlashCardPageDTO FrontPage => FlashCardsPages?.FirstOrDefault(x => !x.IsBack);
		public FlashCardPageDTO BackPage => FlashCardsPages?.FirstOrDefault(x => x.IsBack);
		/// <summary>
		/// Front only for a front without a back, Back only for a back without a front; everything
		/// else, including a null or empty page list, falls to FrontAndBack.
		/// </summary>
		public FlashcardVisibility FlashcardVisibility => FrontPage is not null && BackPage is null ? FlashcardVisibility.Front :
												FrontPage is null && BackPage is not null ? FlashcardVisibility.Back : FlashcardVisibility.FrontAndBack;

		/// <summary>
		/// True only when RevisionStatus is exactly 3.
		/// </summary>
		public bool IsFlashCardRevisted => RevisionStatus == 3;

		public bool IsProgressVisible
		{
			get => _isProgressVisible;
			set => SetProperty(ref _isProgressVisible, value);
		}

		public bool LastScanUpdated
		{
			get => _lastScanUpdated;
			set => SetProperty(ref _lastScanUpdated, value);
		}

		public bool DeleteActivated
		{
			get => _deleteActivated;
			set => SetProperty(ref _deleteActivated, value);
		}

		public bool SelectedFromContextMenu
		{
			get => _preSelectedInContextMenu;
			set => SetProperty(ref _preSelectedInContextMenu, value);
		}

		#endregion Properties

		/// <summary>
		/// Returns Dto.Clone() rather than the live Dto that the properties write through.
		/// </summary>
		public HomeItemDTO GetDto() => Dto.Clone();

		// What the special folder and trash menus read of the item

		public HomeItemType FolderType => HomeTypeDef;

		/// <summary>
		/// The name of the folder a trashed item was in (the last of its parent folders).
		/// </summary>
		public string CurrentFolder => Dto.DeletedItemParentFolders?.LastOrDefault() ?? string.Empty;

		/// <summary>
		/// An item can be removed for good from the trash only once it carries a deleted date.
		/// </summary>
		public bool CanBeDeletedPermanentlyFromTrash => Dto.DeletedDate != null;

		/// <summary>
		/// After the item was deleted elsewhere (a menu): it leaves the list it is in.
		/// </summary>
		public Task OnFileDeletedAsync()
		{
			// Completes at once; any removal work is whatever the base's DeleteItemFromParent
			// does.
			DeleteItemFromParent();
			return Task.CompletedTask;
		}

		/// <summary>
		/// The ?. makes a null row convert to a null DTO instead of throwing.
		/// </summary>
		public static implicit operator HomeItemDTO(FolderItemViewModel item) => item?.GetDto();
	}

	/// <summary>
	/// A row of the popup that picks an event's attachments: a tap opens a folder or deck, even
	/// while the other rows are being selected.
	/// </summary>
	public class FolderAttachmentViewModel : FolderItemViewModel
	{
		/// <summary>
		/// Kept here because the base is given null as its tap action, so folder taps can only
		/// reach this one.
		/// </summary>
		private readonly Func<FolderAttachmentViewModel, Task> _itemTappedAction;

		public FolderAttachmentViewModel(HomeItemDTO dto, Func<FolderAttachmentViewModel, Task> itemTappedAction, MultiSelectionDelegate multiSelectionDelegate)
			: base(dto, null, null, null, multiSelectionDelegate)
		{
			_itemTappedAction = itemTappedAction;
		}

		/// <summary>
		/// Decks count as folders here alongside the three folder types, so tapping them also opens
		/// them.
		/// </summary>
		public bool IsFolder => HomeTypeDef is HomeItemType.NoteFolder or HomeItemType.CardFolder or HomeItemType.FlashCardFolder or HomeItemType.FlashCardDeck;

		/// <summary>
		/// Folder-like rows run the popup's own action; other rows keep the base tap handling,
		/// which the base's own tap callback is null for.
		/// </summary>
		protected override Task OnItemTapped() => IsFolder ? _itemTappedAction(this) : base.OnItemTapped();
	}

	public class FolderItemViewModel<TPayload> : FolderItemViewModel
	{
		#region Constructors

		public FolderItemViewModel(HomeItemDTO dto, TPayload payload, Func<FolderItemViewModel, Task> itemTappedAction = default, Func<FolderItemViewModel, Task> itemOptionsTappedAction = null, Action<FolderItemViewModel> removed = null, MultiSelectionDelegate multiSelectionDelegate = null) : base(dto, itemTappedAction, itemOptionsTappedAction, removed, multiSelectionDelegate)
		{
			// Set once in the constructor; the property has no setter.
			Payload = payload;
		}

		#endregion Constructors

		#region Properties

		public TPayload Payload { get; }

		#endregion Properties
	}
}
