/*
 * Edits the list of a calendar event's attachments on a separate page. The list arrives as a
 * navigation parameter and each item is wrapped in a FolderItemViewModel with tap, options and
 * delete callbacks. New items come from a popup. On leaving the page, the current list and a flag
 * telling whether the last note-based attachment was deleted are handed back in the navigation
 * parameters.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Services;
using sync_shared.Dialogs;
using Xamarin.Forms;


namespace Meldaza.ViewModels
{
    public class CalendarEventAttachmentsViewModel : ViewModelBase
    {

        public const string AttachmentsParameter = "Attachments";
        public const string AttachmentsReturnParameter = "AttachmentsRet";
        public const string AllAttachementsDeleted = "AllAttachmentDeleted";
        
        private ObservableCollection<FolderItemViewModel> _attachments;
        /// <summary>
        /// Set by DeleteItem and reset by any addition; sent back under AllAttachementsDeleted.
        /// </summary>
        public bool AttachementListDeleted = false;

        private FolderItemContextActionHelper ItemContextActionHelper { get; }

        public CalendarEventAttachmentsViewModel(INavigationService navigationService) : base(navigationService)
        {
            AddNotesCommand = new XCommand(OnAddNotesCommand);
            ItemContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService, new EventAttachmentActionMenu());
        }
        
        public ICommand AddNotesCommand { get; }

        /// <summary>
        /// Is true when at least one wrapped item is selected, and false when Attachments is null.
        /// </summary>
        public bool SomethingSelected => Attachments != null && Attachments.Where(x => x.IsSelected).Count() > 0;

        public ObservableCollection<FolderItemViewModel> Attachments
        {
            get => _attachments;
            // The change is raised under AttachmentsParameter, whose value matches this property's
            // name.
            set => SetProperty(ref _attachments, value, AttachmentsParameter);
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // The caller must pass the attachment list under AttachmentsParameter.
            var initialAttachments = parameters.GetValue<List<HomeItemDTO>>(AttachmentsParameter);
            Attachments = new ObservableCollection<FolderItemViewModel>(initialAttachments.Select(x => CreateViewModel(x)));
        }

        private FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            var viewModel = new FolderItemViewModel(item, OnItemTapCommand, ItemContextActionHelper.DisplayItemOptions, (itemViewModel) => DeleteItem(itemViewModel));
            return viewModel;
        }

        /// <summary>
        /// The flag is true only when exactly one item remains and the item being removed has a
        /// NoteEventId. Example: deleting one of two attachments leaves it false, and deleting the
        /// last one, taken from a note, sets it true. Any other deletion clears it.
        /// </summary>
        private Task DeleteItem(FolderItemViewModel item)
        {
            // check if the last remaining attachment comes from a note
            if (Attachments?.Count() == 1 && item.GetDto().NoteEventId != null)
            {
                AttachementListDeleted = true;
            }
            else
            {
                AttachementListDeleted = false;
            }
            
            return Task.FromResult(Attachments.Remove(item));
        }

        private Task OnItemTapCommand(FolderItemViewModel item)
        {
            var parameters = new NavigationParameters();
            parameters.Add(IsReadOnlyWorkflowParameter, IsReadOnlyWorkflow);
            // The item page opens with this page's read-only setting.
            return NavigationHelper.Instance.NavigateToItemPage(item.GetDto(), NavigationService, parameters);
        }
        
        protected override Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            // The caller receives plain DTOs, unwrapped from the view models, in the current
            // order.
            parameters.Add(AttachmentsReturnParameter, Attachments.Select(item => item.GetDto()).ToList());
            parameters.Add(AllAttachementsDeleted, AttachementListDeleted);
            return base.OnNavigatedFromAsync(parameters);
        }

        private async Task OnAddNotesCommand()
        {
            // The popup is given the attachments already present; a null result leaves the list
            // and the flag untouched.
            var newAttachments = await AddAttachmentsPopupPage.Show(_attachments.Select(a => a.GetDto()), PopupNavigationService);
            if (newAttachments != null)
            {
                foreach (var att in newAttachments)
                {
                    _attachments.Add(CreateViewModel(att));
                }

                AttachementListDeleted = false;
            }
        }
    }
}
