/*
 * Wraps one ContactDTO for a list row, exposing its id, its name and a selection flag. A row tap
 * marks the row selected and tells the shared MultiSelectionDelegate, so the owning list can react
 * through its callback. An options tap forwards the row to the callback its owner supplied, or
 * does nothing when none was given.
 */
using System;
using System.Windows.Input;
using Prism.Mvvm;
using oauth_shared.Services;
using oauth_shared.Services.OpenAPI.v3;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public class ContactViewModel : BindableBase
    {
        /// <summary>
        /// The key under which a contact is handed to the contact's page.
        /// </summary>
        public const string Contact = nameof(Contact);

        private readonly Func<ContactViewModel, Task> _itemOptionsTappedAction;
        private bool _isSelected;

        /// <summary>
        /// The options callback is optional; without it OptionsTappedCommand completes without
        /// doing anything.
        /// </summary>
        public ContactViewModel(ContactDTO contact, MultiSelectionDelegate multiSelect, Func<ContactViewModel, Task> itemOptionsTappedAction = null)
        {
            Dto = contact;
            MultiSelectionDelegate = multiSelect;
            _itemOptionsTappedAction = itemOptionsTappedAction;

            ItemTapCommand = new Helpers.XCommand(OnItemTapCommand);
            OptionsTappedCommand = new Helpers.XCommand(OnOptionsTappedCommand);
        }

        public ICommand ItemTapCommand { get; }

        public ICommand OptionsTappedCommand { get; }

        public MultiSelectionDelegate MultiSelectionDelegate { get; }

        public ContactDTO Dto { get; }

        /// <summary>
        /// Id and Name read through to the DTO on every access, so they follow any change made to
        /// it.
        /// </summary>
        public string Id => Dto.ContactID;

        public string Name => Dto.PseudoName;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        private void OnItemTapCommand()
        {
            // A tap only ever sets the flag to true, and the delegate is notified only after the
            // new value is in place, so its callback sees the updated selection.
            IsSelected = true;
            MultiSelectionDelegate?.NotifySelectionChanged();
        }

        private async Task OnOptionsTappedCommand()
        {
            // The callback receives this row, which lets the owner show options for the right
            // contact.
            if (_itemOptionsTappedAction is { })
            {
                // do specific display options
                await _itemOptionsTappedAction(this);
            }
        }
    }
}
