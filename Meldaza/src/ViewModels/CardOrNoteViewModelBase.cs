/*
 * A view-model base that runs either a card or a note workflow, chosen by a boolean navigation
 * parameter read once during initialization. The sealed OnInitializeAsync reads the flag and
 * builds a matching card or note service adapter and a revision service. It then hands off to
 * OnInitializeCardOrNoteAsync, so subclasses see the services already set. CreateNewPage and
 * CreateNewCardOrNote wrap empty DTOs for the current workflow. The nested revision service sends
 * each call to the card or note method of the shared revision and translation services, based on
 * the flag it was built with.
 */
using DryIoc;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using main_shared.Domain.Services;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Revision;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.Shared.Services;
using sync_shared.Services.OpenAPI.v1;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public class CardOrNoteViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Serves both as the navigation parameter key and as the property name raised on change,
        /// so it must stay equal to the property's name for bindings to update.
        /// </summary>
        public const string IsNoteWorkflowParameter = "IsNoteWorkflow";

        private bool _isNoteWorkflow;

        public CardOrNoteViewModelBase(INavigationService navigationService, IEventAggregator eventAggregator = null) : base(navigationService, eventAggregator)
        {
        }

        public bool IsNoteWorkflow
        {
            get => _isNoteWorkflow;
            // The setter is private because the value comes only from the navigation parameter in
            // OnInitializeAsync.
            private set => SetProperty(ref _isNoteWorkflow, value, IsNoteWorkflowParameter);
        }

        /// <summary>
        /// Stays null until OnInitializeAsync finds the workflow parameter, so subclasses must not
        /// read it earlier or when the parameter is absent.
        /// </summary>
        protected ICardOrNoteService CardOrNoteService { get; private set; }

        protected ICardOrNoteRevisionService CardOrNoteRevisionService { get; private set; }

        /// <summary>
        /// Before initialization, or without the parameter, IsNoteWorkflow is false, so this
        /// returns a card page.
        /// </summary>
        protected CardOrNotePage CreateNewPage()
        {
            if (!IsNoteWorkflow)
            {
                return new CardOrNotePage.FromCard(new CardPageDTO());
            }
            else
            {
                return new CardOrNotePage.FromNote(new NotePageDTO());
            }
        }

        protected CardOrNote CreateNewCardOrNote()
        {
            if (!IsNoteWorkflow)
            {
                return new CardOrNote.FromCard(new CardDTO());
            }
            else
            {
                return new CardOrNote.FromNote(new NoteDTO());
            }
        }

        /// <summary>
        /// Sealed so that no subclass can skip the workflow setup; subclasses put their own startup
        /// in OnInitializeCardOrNoteAsync instead.
        /// </summary>
        protected sealed override Task OnInitializeAsync(INavigationParameters parameters)
        {
            if (parameters.TryGetValue(IsNoteWorkflowParameter, out bool isNote))
            {
                IsNoteWorkflow = isNote;

                // The cast gives both branches of the conditional a common type, since the two
                // adapters are different classes.
                CardOrNoteService = isNote ? (ICardOrNoteService)new CardOrNoteServiceNoteAdapter(NoteService) : new CardOrNoteServiceCardAdapter(CardService);
                CardOrNoteRevisionService = new CardOrNoteRevisionServiceImpl(isNote, NoteAndCardRevisionService, TranslationServices);
            }
            else
            {
                // Here isNote holds the out default false, so a missing parameter means the card
                // workflow with both services left null.
                IsNoteWorkflow = isNote;
            }


            // Runs after the services are assigned, so overrides can use them right away.
            return OnInitializeCardOrNoteAsync(parameters);
        }

        protected virtual Task OnInitializeCardOrNoteAsync(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Lets callers update and read revision data without branching on card versus note.
        /// </summary>
        public interface ICardOrNoteRevisionService
        {
            Task<bool> UpdateRevisionState(string id, RevisionStateType newState);
            Task<bool> UpdateRevisionTerms(RevisionTerms terms);
            Task<RevisionTerms> GetRevisionTerms();
            Task<FolderScoreDTO> GetFolderScore(string folderId);
        }

        /// <summary>
        /// The workflow flag is fixed at construction, so a new instance is needed if the workflow
        /// changes.
        /// </summary>
        private class CardOrNoteRevisionServiceImpl : ICardOrNoteRevisionService
        {
            private readonly ISharedNoteAndCardRevisionService _revisionService;
            private readonly ISharedTranslationService _translationServices;
            private readonly bool _isNote;

            public CardOrNoteRevisionServiceImpl(bool isNote, ISharedNoteAndCardRevisionService revisionService, ISharedTranslationService translationServices)
            {
                _isNote = isNote;
                _revisionService = revisionService;
                _translationServices = translationServices;
            }

            public Task<FolderScoreDTO> GetFolderScore(string folderId)
            {
                if (!_isNote)
                {
                    return _revisionService.GetCardFolderRevisionScores(folderId);
                }
                else
                {
                    return _revisionService.GetNoteFolderRevisionScores(folderId);
                }
            }

            /// <summary>
            /// Builds the three terms at once from the translation service's current texts and
            /// wraps them in a completed task; nothing is awaited.
            /// </summary>
            public Task<RevisionTerms> GetRevisionTerms()
            {
                var terms = new RevisionTerms();
                if (_isNote)
                {
                    terms.NotRevisedTerm = _translationServices.NoteNotRevisedText;
                    terms.OnRevisedTerm = _translationServices.NoteOnRevisedText;
                    terms.RevisedTerm = _translationServices.NoteRevisedText;
                }
                else
                {
                    terms.NotRevisedTerm = _translationServices.CardNotRevisedText;
                    terms.OnRevisedTerm = _translationServices.CardOnRevisedText;
                    terms.RevisedTerm = _translationServices.CardRevisedText;
                }
                return Task.FromResult(terms);
            }

            public Task<bool> UpdateRevisionState(string id, RevisionStateType newState)
            {
                if (!_isNote)
                {
                    return _revisionService.UpdateCardRevisionState(id, newState);
                }
                else
                {
                    return _revisionService.UpdateNoteRevisionState(id, newState);
                }
            }

            /// <summary>
            /// Passes the terms in the order not-revised, on-revised, revised, the same order
            /// GetRevisionTerms fills them.
            /// </summary>
            public Task<bool> UpdateRevisionTerms(RevisionTerms terms)
            {
                if (!_isNote)
                {
                    return _translationServices.UpdateCardTermsAsync(terms.NotRevisedTerm, terms.OnRevisedTerm, terms.RevisedTerm);
                }
                else
                {
                    return _translationServices.UpdateNoteTermsAsync(terms.NotRevisedTerm, terms.OnRevisedTerm, terms.RevisedTerm);
                }
            }
        }
    }
}
