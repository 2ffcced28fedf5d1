/*
 * Backs a popup where the user picks the revision state of a card or note, or edits the labels
 * shown for the states. OnInitialize must run first to build States: four rows, three of which
 * share EditMode, while the Inactive row gets its own instance that stays off. Outside edit mode,
 * tapping a row closes the popup with that state, and cancel closes it with null. In edit mode,
 * taps are ignored and the terms can be reset or saved through TranslationServices. Each row's
 * text change calls back into the popup so that IsSomethingModified is raised again.
 */
using Main = main_shared.ModelsDTO;
using Meldaza.Contracts;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Mvvm;

namespace Meldaza.ViewModels
{
    using Resources = Meldaza.Resx.AppResources;
    public class RevisionStatusPopupViewModel : BlockingBase
    {
        public class StateViewModel : BindableBase
        {
            /// <summary>
            /// This callback is supplied by the popup, and a tap passes the row itself back so the
            /// popup can read its RevisionValue.
            /// </summary>
            private readonly Func<StateViewModel, Task> _onTap;
            /// <summary>
            /// This is the baseline the row is compared and reset against; it changes only on
            /// construction and in UpdateTerm.
            /// </summary>
            private string _originalTerm;
            private bool _isCurrentRevision;
            private string _term;
            public StateViewModel(Main.Attributes.RevisionStateType revisionValue, Main.Attributes.RevisionStateType currentState, string term, string defaultTerm, Func<StateViewModel, Task> onTap, EditActivated editMode, Action notifyTextChanged)
            {
                RevisionValue = revisionValue;
                IsCurrentRevision = revisionValue == currentState;
                // Term is set before NotifyTextChanged is assigned, so this first set notifies
                // nobody, and the null-conditional call in the setter covers that case.
                _originalTerm = Term = term;
                DefaultTerm = defaultTerm;
                _onTap = onTap;
                NotifyTextChanged = notifyTextChanged;
                EditMode = editMode;
                TapCommand = new XCommand(OnTap);
            }
            public Main.Attributes.RevisionStateType RevisionValue { get; }
            public ICommand TapCommand { get; }
            public Action NotifyTextChanged { get; }
            public bool IsCurrentRevision { get => _isCurrentRevision; set => SetProperty(ref _isCurrentRevision, value); }
            /// <summary>
            /// Each real change tells the popup, which then raises IsSomethingModified again.
            /// </summary>
            public string Term { get => _term; set { if (SetProperty(ref _term, value)) { NotifyTextChanged?.Invoke(); } } }
            public string DefaultTerm { get; }
            public EditActivated EditMode { get; }
            public bool IsModified { get => Term != _originalTerm; }
            /// <summary>
            /// A blank term is saved as the default, so it counts only when the baseline differs
            /// from that default. For example, with default "Done", clearing baseline "Great" gives
            /// true, while clearing baseline "Done" gives false.
            /// </summary>
            public bool IsMeaningfullModification { get => string.IsNullOrWhiteSpace(Term) ? _originalTerm != DefaultTerm : IsModified; }
            public void ResetTerm() => Term = _originalTerm;
            /// <summary>
            /// This is called after saving so the new text becomes the baseline and IsModified
            /// turns false.
            /// </summary>
            public void UpdateTerm() => _originalTerm = Term;
            /// <summary>
            /// Writes this row's text into the matching field, the default for a blank one. Inactive
            /// has no case, so its term is never written.
            /// </summary>
            public void LoadTerm(RevisionTerms terms)
            {
                var text = string.IsNullOrWhiteSpace(Term) ? DefaultTerm : Term;
                switch (RevisionValue)
                {
                    case Main.Attributes.RevisionStateType.Revised:
                        terms.RevisedTerm = text;
                        break;

                    case Main.Attributes.RevisionStateType.OnRevised:
                        terms.OnRevisedTerm = text;
                        break;

                    case Main.Attributes.RevisionStateType.NotRevised:
                        terms.NotRevisedTerm = text;
                        break;
                }
            }
            private Task OnTap() => _onTap.Invoke(this);
        }

        public class EditActivated : BindableBase
        { 
            private bool _isActive;
            public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }
        }

        public RevisionStatusPopupViewModel(Main.Attributes.RevisionStateType currentState, bool isNote, PopupHelper<Main.Attributes.RevisionStateType?> helper)
        {
            EditCommand = new XCommand(OnEditCommand);
            CancelCommand = new XCommand(OnCancelCommand);
            CancelEditCommand = new XCommand(OnCancelEditCommand);
            SaveCommand = new XCommand(OnSaveCommand);
            ReverseChangesCommand = new XCommand(OnReverseChangesCommand);
            NotifyTextChangedCommand = new XCommand(OnNotifyTextChangedCommand);
            EditMode = new EditActivated();

            CurrentState = currentState;
            IsNote = isNote;
            PopupHelper = helper;
        }

        /// <summary>
        /// Receives the chosen state when the popup closes, or null on cancel.
        /// </summary>
        PopupHelper<Main.Attributes.RevisionStateType?> PopupHelper { get; }
        public ICommand EditCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand CancelEditCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand ReverseChangesCommand { get; }
        public ICommand RevisionStateChangedCommand { get; }
        public ICommand NotifyTextChangedCommand { get; }
        public Main.Attributes.RevisionStateType CurrentState { get; }
        public bool IsNote { get; }
        /// <summary>
        /// States stays null until OnInitialize has run, so this property and the commands that
        /// loop over States depend on it.
        /// </summary>
        public bool IsSomethingModified => States.Any(s => s.IsMeaningfullModification);
        public StateViewModel[] States { get; private set; }
        public EditActivated EditMode { get; }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool OnInitialize()
        {
            var (defaults, terms) = GetTerms();

            // Only the Inactive row gets a private EditActivated, so toggling the shared EditMode
            // never puts that row into edit mode.
            States = new StateViewModel[]
            {
                new StateViewModel(Main.Attributes.RevisionStateType.Revised, CurrentState, terms.RevisedTerm, defaults.RevisedTerm, OnStateTap, EditMode, OnNotifyTextChangedCommand),
                new StateViewModel(Main.Attributes.RevisionStateType.OnRevised, CurrentState, terms.OnRevisedTerm, defaults.OnRevisedTerm, OnStateTap, EditMode, OnNotifyTextChangedCommand),
                new StateViewModel(Main.Attributes.RevisionStateType.NotRevised, CurrentState, terms.NotRevisedTerm, defaults.NotRevisedTerm, OnStateTap, EditMode, OnNotifyTextChangedCommand),
                new StateViewModel(Main.Attributes.RevisionStateType.Inactive, CurrentState, terms.InactiveTerm, defaults.InactiveTerm, OnStateTap, new EditActivated() { IsActive = false}, OnNotifyTextChangedCommand)
            };

            return true;
        }

        private (RevisionTerms defaults, RevisionTerms terms) GetTerms()
        {
            // Holds the stored terms; neither object gets an Inactive term set here.
            var textsBackup = new RevisionTerms();
            var defaults = new RevisionTerms();

            if (IsNote)
            {
                defaults.RevisedTerm = Resources.StringRevisedNotesTerm;
                defaults.NotRevisedTerm = Resources.StringNotRevisedNotesTerm;
                defaults.OnRevisedTerm = Resources.StringOnRevisedNotesTerm;
                // A stored text equal to the fixed English label is replaced by the localized
                // resource, so an unchanged default shows in the user's language; any other stored
                // text is kept as written.
                textsBackup.RevisedTerm = string.Equals(TranslationServices.NoteRevisedText , "Nailed it!") ? Resources.StringRevisedNotesTerm : TranslationServices.NoteRevisedText;
                textsBackup.NotRevisedTerm = string.Equals(TranslationServices.NoteNotRevisedText , "Had a look") ? Resources.StringNotRevisedNotesTerm : TranslationServices.NoteNotRevisedText;
                textsBackup.OnRevisedTerm = string.Equals(TranslationServices.NoteOnRevisedText , "Nearly there") ? Resources.StringOnRevisedNotesTerm : TranslationServices.NoteOnRevisedText;
            } 
            else
            {
                defaults.RevisedTerm = Resources.StringRevisedCardsTerm;
                defaults.NotRevisedTerm = Resources.StringNotRevisedCardsTerm;
                defaults.OnRevisedTerm = Resources.StringOnRevisedCardsTerm;
                // Cards use the same substitution as notes, with the card texts and resources.
                textsBackup.RevisedTerm = string.Equals(TranslationServices.CardRevisedText , "Nailed it!") ? Resources.StringRevisedCardsTerm : TranslationServices.CardRevisedText;
                textsBackup.NotRevisedTerm = string.Equals(TranslationServices.CardNotRevisedText , "Had a look") ? Resources.StringNotRevisedCardsTerm : TranslationServices.CardNotRevisedText;
                textsBackup.OnRevisedTerm = string.Equals(TranslationServices.CardOnRevisedText , "Nearly there") ? Resources.StringOnRevisedCardsTerm : TranslationServices.CardOnRevisedText;
            }
            return (defaults, textsBackup);
        }

        private void OnEditCommand()
        {
            // The command toggles rather than sets, so the same command both enters and leaves
            // edit mode.
            EditMode.IsActive = !EditMode.IsActive;
        }

        private async Task OnStateTap(StateViewModel state)
        {
            // While editing, taps are ignored and the popup stays open.
            if (EditMode.IsActive) return;

            await PopupHelper.ClosePopupAsync(state.RevisionValue);
        }

        private async Task OnCancelCommand()
        {
            await PopupHelper.ClosePopupAsync(null);
        }

        private async Task OnCancelEditCommand()
        {
            foreach (var s in States)
            {
                s.ResetTerm();
            }
            // The edits are dropped and edit mode is toggled, which leaves edit mode when the
            // command is run from it.
            EditMode.IsActive = !EditMode.IsActive;

            await Task.FromResult(true);
        }

        private async Task OnSaveCommand()
        {
            var res = await ExecuteBlocking(async () =>
            {
                var terms = new RevisionTerms();
                // Every row is written into terms, as the save takes the three terms together.
                foreach (var state in States)
                {
                    // LoadTerm writes the default for a blank row, and UpdateTerm then makes the
                    // row's own text, blank or not, its new baseline.
                    state.LoadTerm(terms);
                    state.UpdateTerm();
                }

                if (IsNote)
                {
                    // The service takes the terms in the order not revised, on revised, revised.
                    await TranslationServices.UpdateNoteTermsAsync(terms.NotRevisedTerm, terms.OnRevisedTerm, terms.RevisedTerm);
                }
                else
                {
                    await TranslationServices.UpdateCardTermsAsync(terms.NotRevisedTerm, terms.OnRevisedTerm, terms.RevisedTerm);
                }

                await Task.FromResult(true);
            });

            // Edit mode is toggled after the blocking call returns, whatever its result.
            EditMode.IsActive = !EditMode.IsActive;
        }

        private void OnReverseChangesCommand()
        {
            // Unlike cancel edit, this restores the baselines without leaving edit mode.
            foreach (var s in States)
            {
                s.ResetTerm();
            }
        }

        private void OnNotifyTextChangedCommand()
        {
            // This method serves both as a bindable command and as the Action each row calls when
            // its text changes.
            RaisePropertyChanged(nameof(IsSomethingModified));
        }
    }
}
