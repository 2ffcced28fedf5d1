/*
 * Popups built in code around a view model: each page takes the view model as binding context,
 * stacks labels, entries, lists and buttons bound to its properties and commands, and is closed
 * through a PopupHelper it shares with that view model. Each static Show makes the helper first
 * and hands the same instance to the view model and the page. Where the view model has an
 * initialization step, Show runs it before pushing the page. It then awaits the helper for the
 * value the popup closes with. The static classes without a page only forward to other popups,
 * reordering or filling in arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Resx;
using Meldaza.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The popups whose view models the app has but whose pages it lacks, built in code on one
    /// pattern: the view model as binding context, a title, the fields or the list of items, the
    /// buttons bound to its commands; the popup closes through the view model's PopupHelper, and
    /// back closes it with the default result.
    /// </summary>
    public abstract class ViewModelPopupPage<TResult> : PopupPage
    {
        /// <summary>
        /// The same helper instance the view model was given; the page only tells it that the popup
        /// disappeared or closes it on back, while the view model closes it with its real result.
        /// </summary>
        private readonly PopupHelper<TResult> _helper;

        protected ViewModelPopupPage(object viewModel, PopupHelper<TResult> helper)
        {
            _helper = helper;
            BindingContext = viewModel;
            // Subclass constructors append to this stack in call order, so the order of their Add
            // calls is the order on screen, top to bottom.
            Layout = new StackLayout { VerticalOptions = LayoutOptions.Center, BackgroundColor = Color.White, Padding = 10 };
            Content = Layout;
        }

        protected StackLayout Layout { get; }

        /// <summary>
        /// The result comes from the helper's PopupClosesWithResult, awaited after the push, so the
        /// caller receives whatever value the popup was closed with.
        /// </summary>
        protected static async Task<TResult> Show(PopupPage page, PopupHelper<TResult> helper, IPopupNavigation navigation)
        {
            await navigation.PushAsync(page, true);
            return await helper.PopupClosesWithResult();
        }

        protected Label AddLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            Layout.Children.Add(label);
            return label;
        }

        protected Entry AddEntry(string path, Keyboard keyboard = null)
        {
            var entry = new Entry { Keyboard = keyboard ?? Keyboard.Default };
            // TwoWay, so text typed here is written back to the view model property, where the
            // view model's own enabling properties can react to it.
            entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay));
            Layout.Children.Add(entry);
            return entry;
        }

        /// <summary>
        /// Unlike the page builder's AddButton, the third argument here binds IsEnabled, not
        /// visibility; with null the button is governed by its command alone.
        /// </summary>
        protected Button AddButton(string text, string commandPath, string isEnabledPath = null)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, commandPath);
            if (isEnabledPath != null)
            {
                button.SetBinding(IsEnabledProperty, isEnabledPath);
            }
            Layout.Children.Add(button);
            return button;
        }

        /// <summary>
        /// The folder items of the list: their title, a tap runs the item's tap command.
        /// </summary>
        protected CollectionView AddItems(string path)
        {
            var list = new CollectionView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var title = new Label();
                    title.SetBinding(Label.TextProperty, nameof(FolderItemViewModel.Title));
                    var tap = new TapGestureRecognizer();
                    // The command path is resolved on each item (a FolderItemViewModel), not on
                    // the popup's view model, and "." passes that item itself as the parameter.
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(FolderItemViewModel.ItemTappedCommand));
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                    title.GestureRecognizers.Add(tap);
                    return title;
                })
            };
            list.SetBinding(ItemsView.ItemsSourceProperty, path);
            Layout.Children.Add(list);
            return list;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Reports the disappearance to the helper whatever removed the popup, not only the
            // view model's own close.
            _helper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Back closes with default(TResult): null for the reference and nullable results,
            // (null, false) for the revision-count tuple.
            _helper.ClosePopup(default(TResult));
            // Returning true marks back as handled, so the platform does not act on it as well.
            return true;
        }
    }

    /// <summary>
    /// Picks the folder items are moved to (MoveItemPopupViewModel).
    /// </summary>
    public class MoveItemPopupPage : ViewModelPopupPage<HomeItemDTO>
    {
        private MoveItemPopupPage(MoveItemPopupViewModel vm, PopupHelper<HomeItemDTO> helper) : base(vm, helper)
        {
            AddLabel(nameof(MoveItemPopupViewModel.Title));
            AddButton("<", nameof(MoveItemPopupViewModel.BackCommand));
            AddItems(nameof(MoveItemPopupViewModel.Items));
            // Enabled only while CanCreateFolder is true; the move button below follows
            // CanMoveHere in the same way.
            AddButton(AppResources.AddFolderPopupPageAddFolder, nameof(MoveItemPopupViewModel.AddFolderCommand), nameof(MoveItemPopupViewModel.CanCreateFolder));
            AddButton(AppResources.MoveItemPopupPageMoveHereButton, nameof(MoveItemPopupViewModel.MoveHereCommand), nameof(MoveItemPopupViewModel.CanMoveHere));
            AddButton(AppResources.StringCancel, nameof(MoveItemPopupViewModel.CloseCommand));
        }

        public static async Task<HomeItemDTO> Show(HomeItemType folderType, string rootTitle, string[] currentParentIds, IPopupNavigation navigation,
            Func<HomeItemDTO, IEnumerable<HomeItemDTO>, Task<bool>> onDestinationPicked = null, bool allowCreatingHomeFolder = true)
        {
            var helper = new PopupHelper<HomeItemDTO>(navigation);
            var vm = new MoveItemPopupViewModel(folderType, rootTitle, currentParentIds, helper, onDestinationPicked, allowCreatingHomeFolder);
            var page = new MoveItemPopupPage(vm, helper);
            // The view model loads its items before the push, so the popup appears only after
            // InitializeAsync finishes; the page is already its binding context by then and picks
            // up the loaded values.
            await vm.InitializeAsync();
            return await Show(page, helper, navigation);
        }
    }

    /// <summary>
    /// Asks for the user's pseudonym (UserNamePopupViewModel).
    /// </summary>
    public class UserNamePopupPage : ViewModelPopupPage<string>
    {
        private UserNamePopupPage(UserNamePopupViewModel vm, PopupHelper<string> helper) : base(vm, helper)
        {
            AddLabel(nameof(UserNamePopupViewModel.Title));
            AddLabel(nameof(UserNamePopupViewModel.Description));
            AddEntry(nameof(UserNamePopupViewModel.Username));
            // The save text is read once from the view model here, not bound, so later changes to
            // SaveButtonText would not show.
            AddButton(vm.SaveButtonText, nameof(UserNamePopupViewModel.AcceptCommand), nameof(UserNamePopupViewModel.IsSaveEnabled));
            AddButton(AppResources.StringCancel, nameof(UserNamePopupViewModel.CancelCommand));
        }

        public static Task<string> Show(IPopupNavigation navigation, string username, string title, string description, string saveButtonText)
        {
            var helper = new PopupHelper<string>(navigation);
            var vm = new UserNamePopupViewModel(helper, username, title, description, saveButtonText);
            return Show(new UserNamePopupPage(vm, helper), helper, navigation);
        }
    }

    /// <summary>
    /// Picks the items attached to an event (AddAttachmentsPopupViewModel).
    /// </summary>
    public class AddAttachmentsPopupPage : ViewModelPopupPage<List<HomeItemDTO>>
    {
        private AddAttachmentsPopupPage(AddAttachmentsPopupViewModel vm, PopupHelper<List<HomeItemDTO>> helper) : base(vm, helper)
        {
            AddLabel(nameof(AddAttachmentsPopupViewModel.Title));
            AddButton("<", nameof(AddAttachmentsPopupViewModel.BackCommand));
            AddButton(AppResources.MainPageCategoriesTitle, nameof(AddAttachmentsPopupViewModel.FilterCommand), nameof(AddAttachmentsPopupViewModel.ShowFilters));
            AddItems(nameof(AddAttachmentsPopupViewModel.Items));
            // Built with no text; the binding then fills it from AddCommandText, and the button is
            // enabled only while SomethingSelected is true.
            AddButton(null, nameof(AddAttachmentsPopupViewModel.AddCommand), nameof(AddAttachmentsPopupViewModel.SomethingSelected))
                .SetBinding(Button.TextProperty, nameof(AddAttachmentsPopupViewModel.AddCommandText));
            AddButton(AppResources.StringCancel, nameof(AddAttachmentsPopupViewModel.CloseCommand));
        }

        public static async Task<List<HomeItemDTO>> Show(IEnumerable<HomeItemDTO> currentAttachments, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<List<HomeItemDTO>>(navigation);
            var vm = new AddAttachmentsPopupViewModel(currentAttachments, helper);
            var page = new AddAttachmentsPopupPage(vm, helper);
            await vm.InitializeAsync();
            return await Show(page, helper, navigation);
        }
    }

    /// <summary>
    /// Picks a day, or a year first (CalendarDatePickerPopupViewModel).
    /// </summary>
    public class CalendarDatePickerPopupPage : ViewModelPopupPage<DateTime?>
    {
        private CalendarDatePickerPopupPage(CalendarDatePickerPopupViewModel vm, PopupHelper<DateTime?> helper) : base(vm, helper)
        {
            var picker = new DatePicker();
            // TwoWay, so the date picked is written to SelectedDate, which the save command then
            // closes with.
            picker.SetBinding(DatePicker.DateProperty, new Binding(nameof(CalendarDatePickerPopupViewModel.SelectedDate), BindingMode.TwoWay));
            Layout.Children.Add(picker);
            AddButton(AppResources.StringSave, nameof(CalendarDatePickerPopupViewModel.SaveCommand));
            AddButton(AppResources.StringCancel, nameof(CalendarDatePickerPopupViewModel.CancelCommand));
        }

        public static Task<DateTime?> Show(DateTime date, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<DateTime?>(navigation);
            var vm = new CalendarDatePickerPopupViewModel(date, helper);
            return Show(new CalendarDatePickerPopupPage(vm, helper), helper, navigation);
        }
    }

    /// <summary>
    /// Asks how many flash cards a study session takes (SetReviseNumberPopupViewModel).
    /// </summary>
    public class ReviseNumberPopupPage : ViewModelPopupPage<(int? NewFolderRevisionCount, bool IsDefaultValue)>
    {
        private ReviseNumberPopupPage(SetReviseNumberPopupViewModel vm, PopupHelper<(int? NewFolderRevisionCount, bool IsDefaultValue)> helper) : base(vm, helper)
        {
            // The numeric keyboard only shapes input; the entry still binds text to
            // FlashCardCount.
            AddEntry(nameof(SetReviseNumberPopupViewModel.FlashCardCount), Keyboard.Numeric);
            AddLabel(nameof(SetReviseNumberPopupViewModel.ErrorMessage))
                .SetBinding(IsVisibleProperty, nameof(SetReviseNumberPopupViewModel.ShowValidationMessage));
            AddButton(AppResources.StringSave, nameof(SetReviseNumberPopupViewModel.AcceptCommand), nameof(SetReviseNumberPopupViewModel.IsValidNumber));
            AddButton(AppResources.StringCancel, nameof(SetReviseNumberPopupViewModel.CancelCommand));
        }

        /// <summary>
        /// The count chosen and true, or the default and false on cancel.
        /// </summary>
        public static async Task<(int? count, bool success)> Show(IPopupNavigation navigation, string folderId = null, int sessionMax = 0)
        {
            var helper = new PopupHelper<(int? NewFolderRevisionCount, bool IsDefaultValue)>(navigation);
            var vm = new SetReviseNumberPopupViewModel(helper);
            // Without a folder id the view model is left uninitialized, and sessionMax goes
            // unused.
            if (folderId != null)
            {
                await vm.OnInitialize(folderId, sessionMax);
            }
            // Deconstructs the helper's tuple: a count, and whether the default was taken.
            var (count, isDefault) = await Show(new ReviseNumberPopupPage(vm, helper), helper, navigation);
            // Success when a count came back or the default was chosen. For example (5, false)
            // gives (5, true), (null, true) gives (null, true), and back, which yields (null,
            // false), gives (null, false).
            return (count, count != null || isDefault);
        }
    }

    /// <summary>
    /// The reminder popup under the name and argument order the study session uses.
    /// </summary>
    public static class ReminderDatePopupPage
    {
        /// <summary>
        /// Forwards with the arguments swapped into ReminderPopupPage's order.
        /// </summary>
        public static Task<DateTime?> Show(DateTime date, IPopupNavigation navigation) => ReminderPopupPage.Show(navigation, date);
    }

    /// <summary>
    /// Creates a folder under the given parent: its name (and colour) from the folder popup, then
    /// the folder itself through the home page service. Null on cancel or failure.
    /// </summary>
    public static class AddNewFolderPopupPage
    {
        public static async Task<HomeItemDTO> Show(string title, string placeholder, HomeItemType type, string parentId, IPopupNavigation navigation)
        {
            // The folder popup supplies name and colour; null means the user cancelled.
            var folder = await AddFolderPopupPage.ShowCreate(navigation, type);
            if (folder == null)
            {
                // Nothing is created on cancel.
                return null;
            }
            // The service is resolved from the container at call time, and its result is returned
            // as it is, so a null from it also reaches the caller.
            return await BlockingBase.GetContainerService().Resolve<ISharedMainPageService>().CreateSubHomeItem(folder, parentId);
        }
    }

    /// <summary>
    /// The confirmation alert under the name and argument order the event page uses.
    /// </summary>
    public static class ConfirmationPopupPage
    {
        /// <summary>
        /// Forwards with no title; only the message and the two button texts are shown.
        /// </summary>
        public static Task<bool> Show(string message, string yes, string no, IPopupNavigation navigation) =>
            AlertPopupPage.ShowConfirmation(navigation, null, message, yes, no);
    }

    /// <summary>
    /// Warns that the event edited is kept in an external calendar too; true goes on.
    /// </summary>
    public static class WarningPopupPage
    {
        /// <summary>
        /// Title, message and button texts are fixed here; verticalLayout is passed straight
        /// through.
        /// </summary>
        public static Task<bool> Show(IPopupNavigation navigation, bool verticalLayout) =>
            AlertPopupPage.ShowConfirmation(navigation, AppResources.CalendarEventPageEdit, AppResources.CalendarEventPageExternalCalendar,
                AppResources.StringOK, AppResources.StringCancel, null, verticalLayout);
    }

    /// <summary>
    /// Picks the revision state of a note or card (RevisionStatusPopupViewModel): a row a state,
    /// with the user's name for it.
    /// </summary>
    public class RevisionStatusPopupPage : ViewModelPopupPage<RevisionStateType?>
    {
        private RevisionStatusPopupPage(RevisionStatusPopupViewModel vm, PopupHelper<RevisionStateType?> helper) : base(vm, helper)
        {
            var list = new CollectionView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var term = new Label();
                    // nameof on the nested type yields only "Term", so the path binds to each
                    // state row, not to the popup's view model.
                    term.SetBinding(Label.TextProperty, nameof(RevisionStatusPopupViewModel.StateViewModel.Term));
                    var tap = new TapGestureRecognizer();
                    // The tap command also comes from the row, with the row itself passed as the
                    // parameter.
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(RevisionStatusPopupViewModel.StateViewModel.TapCommand));
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                    term.GestureRecognizers.Add(tap);
                    return term;
                })
            };
            list.SetBinding(ItemsView.ItemsSourceProperty, nameof(RevisionStatusPopupViewModel.States));
            Layout.Children.Add(list);
            AddButton(AppResources.StringCancel, nameof(RevisionStatusPopupViewModel.CancelCommand));
        }

        public static Task<RevisionStateType?> Show(RevisionStateType currentState, bool isNote, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<RevisionStateType?>(navigation);
            var vm = new RevisionStatusPopupViewModel(currentState, isNote, helper);
            // Runs synchronously before the page exists, so the states are in place when the list
            // first binds.
            vm.OnInitialize();
            return Show(new RevisionStatusPopupPage(vm, helper), helper, navigation);
        }
    }

    /// <summary>
    /// Picks the contacts an item is shared with (ContactListPopupViewModel): a row a contact, a
    /// tap ticks it; share closes with the contacts ticked.
    /// </summary>
    public class ContactListPopupPage : ViewModelPopupPage<List<oauth_shared.Services.OpenAPI.v3.ContactDTO>>
    {
        private ContactListPopupPage(ContactListPopupViewModel vm, PopupHelper<List<oauth_shared.Services.OpenAPI.v3.ContactDTO>> helper) : base(vm, helper)
        {
            var list = new CollectionView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var name = new Label();
                    name.SetBinding(Label.TextProperty, nameof(ContactViewModel.Name));
                    var tap = new TapGestureRecognizer();
                    // No command parameter is bound here, unlike the other lists; the contact's
                    // own ItemTapCommand acts on that contact, which is how a tap ticks it.
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ContactViewModel.ItemTapCommand));
                    name.GestureRecognizers.Add(tap);
                    return name;
                })
            };
            list.SetBinding(ItemsView.ItemsSourceProperty, nameof(ContactListPopupViewModel.Contacts));
            Layout.Children.Add(list);
            // Share stays disabled until at least one contact is ticked, as HasContactSelected
            // reports.
            AddButton(AppResources.StringShare, nameof(ContactListPopupViewModel.ShareCommand), nameof(ContactListPopupViewModel.HasContactSelected));
            AddButton(AppResources.StringCancel, nameof(ContactListPopupViewModel.CloseCommand));
        }

        public static async Task<List<oauth_shared.Services.OpenAPI.v3.ContactDTO>> Show(HomeItemDTO sharedItem, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<List<oauth_shared.Services.OpenAPI.v3.ContactDTO>>(navigation);
            var vm = new ContactListPopupViewModel(helper);
            var page = new ContactListPopupPage(vm, helper);
            // The contacts are loaded for the shared item after the page is built and before the
            // push, so the popup opens with its list already filled.
            await vm.OnInitializeAsync(sharedItem);
            return await Show(page, helper, navigation);
        }
    }
}
