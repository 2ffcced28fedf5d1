/*
 * Drives a popup that names, and optionally colours, a new or existing home item, then closes the
 * popup with the resulting DTO or with null. The new-item constructor sets up the type, the
 * optional colour list and the commands. The edit constructor chains to it, keeps the given item,
 * pre-fills Title and then replaces the page title according to the item type. Saving fills in
 * either the kept item or a fresh DTO, while cancelling returns null. Colour taps keep at most one
 * colour selected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Common;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using Xamarin.Forms.Internals;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// View model used for bindings on Add Folder Popup
    /// </summary>
    public class AddFolderPopupViewModel : BlockingBase
    {
        /// <summary>
        /// Stays null for the new-item path; OnSaveCommand updates this object when it is set and
        /// builds a fresh DTO when it is not.
        /// </summary>
        readonly HomeItemDTO _editedDto = null;

        /// <summary>
        /// New folder constructor
        /// </summary>
        /// <param name="helper">Helper with PopupNavigationService</param>
        /// <param name="type">Home item type</param>
        /// <param name="showColors">Show color picker</param>
        /// <param name="selectedColor">Selected color</param>
        public AddFolderPopupViewModel(PopupHelper<HomeItemDTO> helper, HomeItemType type, bool showColors = false, int? selectedColor = null)
        {
            _itemType = type;

            if (showColors)
            {
                // Colors is assigned only here, so without showColors it stays null, which
                // OnSaveCommand and the MemoLessonFolder branch check for.
                Colors = ColorHelper.GetColors(true);

                if (selectedColor != null)
                {
                    // Marks only matching entries, for example selectedColor 5 selects the item
                    // whose ColorValue is 5 and clears every other one.
                    Colors.ForEach(x => x.IsSelected = x.ColorValue == selectedColor);
                }
            }

            // This is the title for new items; the edit constructor overwrites it by type after
            // this constructor has finished.
            PageTitle = AppResources.AddFolderPopupPageNewFolder;
            SaveCommand = new XCommand<string>(OnSaveCommand);
            CancelCommand = new XCommand(OnCancelCommand);
            ColorTappedCommand = new XCommand<ColorItem>(OnColorTappedCommand);
            this.PopupHelper = helper;
        }

        /// <summary>
        /// Edit folder constructor
        /// </summary>
        /// <param name="helper">Helper with PopupNavigationService</param>
        /// <param name="dto">Editable item</param>
        /// <param name="showColors">Show color picker</param>
        public AddFolderPopupViewModel(PopupHelper<HomeItemDTO> helper, HomeItemDTO dto, bool showColors = false)
            : this(helper, dto.HomeTypeDef, showColors, dto.ColorValue)
        {
            // Runs after the chained constructor, so Colors and the commands already exist here.
            _editedDto = dto.Clone();
            Title = dto.Title;

            switch (dto.HomeTypeDef)
            {
                case HomeItemType.Note:
                    PageTitle = AppResources.AddFolderPopupPageEditNote;
                    break;
                case HomeItemType.NoteFolder:
                    PageTitle = AppResources.AddFolderPopupPageEditNoteFolder;
                    break;
                case HomeItemType.Card:
                    PageTitle = AppResources.AddFolderPopupPageEditCard;
                    break;
                case HomeItemType.CardFolder:
                    PageTitle = AppResources.AddFolderPopupPageEditCardFolder;
                    break;
                case HomeItemType.Flashcard:
                    PageTitle = AppResources.AddFolderPopupPageEditFlashcard;
                    break;
                case HomeItemType.FlashcardFolder:
                    PageTitle = AppResources.AddFolderPopupPageEditFlashcardFolder;
                    break;
                case HomeItemType.MemoLessonFolder:
                    PageTitle = AppResources.AddFolderPopupPageNewFolder;
                    // This call is skipped if showColors was false, because Colors is null in that
                    // case.
                    Colors?.ForEach(x => x.IsSelected = x.ColorValue == dto.ColorValue);
                    break;
                case HomeItemType.DairyFolder:
                    PageTitle = AppResources.AddFolderPopupPageAddFolder;
                    break;
                default:
                    PageTitle = AppResources.AddFolderPopupPageNewFolder;
                    break;
            }
        }

        private PopupHelper<HomeItemDTO> PopupHelper { get; }
        readonly HomeItemType _itemType;

        string _title;
        /// <summary>
        /// Title property
        /// </summary>
        public string Title
        {
            get => _title; set
            {
                // Also raises a change for IsSaveEnabled, because that value is computed from
                // Title and is never set on its own.
                this.SetProperty(ref _title, value, nameof(Title), new[] { nameof(IsSaveEnabled) });
            }
        }

        /// <summary>
        /// Bindable page title
        /// </summary>
        public string PageTitle { get; }

        /// <summary>
        /// Available colors
        /// </summary>
        public ColorItem[] Colors { get; }

        /// <summary>
        /// Is save button enabled
        /// </summary>
        public bool IsSaveEnabled
        {
            get
            {
                // Needs at least three characters and not only whitespace: "ab" gives false, "   "
                // gives false and "a b" gives true.
                return !string.IsNullOrEmpty(Title)
                && Title.Length > 2
                && !string.IsNullOrWhiteSpace(Title);
            }
        }


        /// <summary>
        /// Save command
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Color tapped command
        /// </summary>
        public ICommand ColorTappedCommand { get; }

        /// <summary>
        /// Cancel command
        /// </summary>
        public ICommand CancelCommand { get; }


        private async Task OnSaveCommand(string title)
        {
            // The new-item path creates the DTO with the type given to the constructor and a UTC
            // creation time.
            var editedDto = _editedDto ?? new HomeItemDTO()
            {
                HomeTypeDef = _itemType,
                CreationDate = DateTime.UtcNow    
            };

            // The title comes from the command parameter, not from the Title property.
            editedDto.Title = title;

            if(Colors != null)
            {
                // If no colour is selected, ColorValue is set to null.
                editedDto.ColorValue = Colors.FirstOrDefault(x => x.IsSelected)?.ColorValue;
            }
            
            // The DTO is handed back to the code awaiting the popup.
            await PopupHelper.ClosePopupAsync(editedDto);
        }

        private async Task OnCancelCommand()
        {
            // Null tells the caller that nothing was saved.
            await PopupHelper.ClosePopupAsync(null);
        }

        void OnColorTappedCommand(ColorItem color)
        {
            // Tapping the selected colour clears it and leaves none selected; tapping another one
            // clears all and selects only that one.
            if (color.IsSelected)
            {
                color.IsSelected = false;
                return;
            }
            else
            {
                Colors.ForEach(x => x.IsSelected = false);
                color.IsSelected = true;
            }
        }
    }
}
