/*
 * Finds or creates the folder that a new card, flashcard or note is filed in, with one folder per
 * ColorTypeDef, and also handles named note folders and the current agenda. Each colored lookup
 * first searches the local folder service by color. On a miss it asks a remote default-folder
 * endpoint, keeps the server id when one comes back, and otherwise makes a local Guid before
 * storing the folder. Every method ends by clearing DeletedDate and calling UpdateAsync on the
 * found or new record. Folder titles are built from the localized color names that GetColorTitle
 * returns.
 */
using System;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domain.Services;
using http_shared.Domain.Services;
using sync_shared.Services;
using main_shared.Domains.Aggregations;
using sync_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Services.Extension;

namespace main_shared.Aggregations
{
    public class DefaultFolderAggregation : IDefaultFolderAggregation
    {
        /// <summary>
        /// Container used to resolve the per-entity folder and agenda services inside each method
        /// call.
        /// </summary>
        private readonly IContainer _containerService;
        private readonly IHttpClientAccount _httpClientAccount;
        private readonly ISharedTranslationService _sharedTranslationService;
        /// <summary>
        /// Remote client that returns server-side default folders for a color; it is built in the
        /// constructor rather than resolved from the container.
        /// </summary>
        private readonly IDefaultFolderService _defaultFolderService;
        public DefaultFolderAggregation(IContainer containerService, IHttpClientAccount httpClientAccount)
        {
            _containerService = containerService;
            _httpClientAccount = httpClientAccount;
            // The translation service is resolved once here, while the folder services are
            // resolved again on every method call.
            _sharedTranslationService = _containerService.Resolve<ISharedTranslationService>();
            _defaultFolderService = new sync_shared.Services.Extension.DefaultFolderService("https://newdata-eu-mservice.example", httpClientAccount) as IDefaultFolderService;
        }

        /// <summary>
        /// Maps a color to its localized name. Any value without a case leaves the result as an
        /// empty string, so a colored folder title then ends in " - ".
        /// </summary>
        public string GetColorTitle(ColorTypeDef color)
        {
            var titlefolder = "";
            switch (color)
            {
                case ColorTypeDef.White:
                    titlefolder = _sharedTranslationService.PWHITEUText;
                    break;
                case ColorTypeDef.Red:
                    titlefolder = _sharedTranslationService.P1788UText;
                    break;
                case ColorTypeDef.Orange:
                    titlefolder = _sharedTranslationService.P101UText;
                    break;
                case ColorTypeDef.Yellow:
                    titlefolder = _sharedTranslationService.P151UText;
                    break;
                case ColorTypeDef.BloodOrange:
                    titlefolder = _sharedTranslationService.P1775UText;
                    break;
                case ColorTypeDef.Black:
                    titlefolder = _sharedTranslationService.PBLACKUText;
                    break;
                case ColorTypeDef.Brown:
                    titlefolder = _sharedTranslationService.P225UText;
                    break;
                case ColorTypeDef.Green:
                    titlefolder = _sharedTranslationService.P3255UText;
                    break;
                case ColorTypeDef.Greenapple:
                    titlefolder = _sharedTranslationService.P375UText;
                    break;
                case ColorTypeDef.Blue:
                    titlefolder = _sharedTranslationService.P298UText;
                    break;
                case ColorTypeDef.Skyblue:
                    titlefolder = _sharedTranslationService.P307UText;
                    break;
                case ColorTypeDef.Purple:
                    titlefolder = _sharedTranslationService.PPURPLEUText;
                    break;
                case ColorTypeDef.Pink:
                    titlefolder = _sharedTranslationService.P2655UText;
                    break;
                case ColorTypeDef.Gray:
                    titlefolder = _sharedTranslationService.P523UText;
                    break;
            }
            return titlefolder;
        }

        public async Task<string> GetCardFolderIdAsync(ColorTypeDef color)
        {
            // For Red this gives ColorCardFoldernameText + " - " + the red text. White discards
            // this and uses the default card folder name instead.
            var titlefolder = _sharedTranslationService.ColorCardFoldernameText + " - " + GetColorTitle(color);
            if (color == ColorTypeDef.White)
                titlefolder = _sharedTranslationService.DefaultCardFoldernameText;

            var cardfolderService = _containerService.Resolve<ICardFolderService>();

            // Local lookup by numeric color value; only when it finds nothing is the remote
            // service called.
            var cardFolder = await cardfolderService.FindByColorAsync((int)color);
            string cardFolderId = string.Empty;
            if (cardFolder == null)
            {
                // Becomes true only when the server supplied an id, and selects the
                // AddNotTrackAsync path instead of the tracked AddAsync.
                var bNotTracked = false;
                var createresp = await _defaultFolderService.GetDefaultCardFolderAsync(new sync_shared.Services.OpenAPI.v4.ColorFolderDTO { Color = (int)color, Title = titlefolder });
                if (createresp.Success)
                {
                    // A successful reply whose Id is null or empty, and any failed reply, both
                    // fall back to a fresh local Guid and the tracked AddAsync path.
                    if (!string.IsNullOrEmpty(createresp.Item.Id))
                    {
                        cardFolderId = createresp.Item.Id;
                        bNotTracked = true;
                    }
                    else
                        cardFolderId = Guid.NewGuid().ToString();
                }
                else
                    cardFolderId = Guid.NewGuid().ToString();

                // CardsCount starts at zero; the increment below makes it one for the first card
                // filed.
                cardFolder = new CardFolder
                {
                    Id = cardFolderId,
                    Title = titlefolder,
                    ColorValue = (int)color,
                    NotRevised = (int)NotRevisedRateDef.Null,
                    CreationDate = DateTimeOffset.UtcNow,
                    DeletedDate = null,
                    CardsCount = 0,
                    ParentFolderId = null
                };
                if (bNotTracked)
                {
                    // If a record with the server id is already stored, nothing is added here, and
                    // the UpdateAsync below writes this new object over that id.
                    if (await cardfolderService.GetByIdAsync(cardFolderId) == null)
                        await cardfolderService.AddNotTrackAsync(cardFolder);
                }
                else
                    await cardfolderService.AddAsync(cardFolder);
            }
            // For an existing folder this takes its stored id; for a new one it equals the id
            // chosen above.
            cardFolderId = cardFolder.Id;
            // Each call counts one more card, so the method is meant to be called once per card
            // filed.
            cardFolder.CardsCount++;
            // Clearing DeletedDate brings a folder marked as deleted back into use.
            cardFolder.DeletedDate = null;
            await cardfolderService.UpdateAsync(cardFolderId, cardFolder);
            return cardFolderId;
        }
        /// <summary>
        /// Follows the same flow as GetCardFolderIdAsync but for flashcard folders and the
        /// flashcard default endpoint; FlashCardsCount is not changed after the folder is found or
        /// created.
        /// </summary>
        public async Task<string> GetFlashCardFolderIdAsync(ColorTypeDef color)
        {
            var titlefolder = _sharedTranslationService.ColorFlashcardFoldernameText + " - " + GetColorTitle(color);
            if (color == ColorTypeDef.White)
                titlefolder = _sharedTranslationService.DefaultFlashcardFoldernameText;

            var flashcardfolderService = _containerService.Resolve<IFlashCardFolderService>();

            var flashcardFolder = await flashcardfolderService.FindByColorAsync((int)color);
            var flashcardFolderId = string.Empty;
            if (flashcardFolder == null)
            {
                var bNotTracked = false;
                var createresp = await _defaultFolderService.GetDefaultFlashCardFolderAsync(new sync_shared.Services.OpenAPI.v4.ColorFolderDTO { Color = (int)color, Title = titlefolder });
                if (createresp.Success)
                {
                    if (!string.IsNullOrEmpty(createresp.Item.Id))
                    {
                        flashcardFolderId = createresp.Item.Id;
                        bNotTracked = true;
                    }
                    else
                        flashcardFolderId = Guid.NewGuid().ToString();
                }
                else
                    flashcardFolderId = Guid.NewGuid().ToString();
                flashcardFolder = new FlashCardFolder
                {
                    Id = flashcardFolderId,
                    Title = titlefolder,
                    ColorValue = (int)color,
                    NotRevised = (int)NotRevisedRateDef.Null,
                    CreationDate = DateTimeOffset.UtcNow,
                    DeletedDate = null,
                    FlashCardsCount = 0,
                    ParentFolderId = null
                };
                if (bNotTracked)
                {
                    if (await flashcardfolderService.GetByIdAsync(flashcardFolderId) == null)
                        await flashcardfolderService.AddNotTrackAsync(flashcardFolder);
                }
                else
                    await flashcardfolderService.AddAsync(flashcardFolder);
            }
            flashcardFolderId = flashcardFolder.Id;
            flashcardFolder.DeletedDate = null;
            await flashcardfolderService.UpdateAsync(flashcardFolderId, flashcardFolder);
            return flashcardFolderId;
        }

        /// <summary>
        /// Follows the same flow for note folders and increments NotesCount on every call.
        /// </summary>
        public async Task<string> GetNoteFolderIdAsync(ColorTypeDef color)
        {
            var titlefolder = _sharedTranslationService.ColorNoteFoldernameText + " - " + GetColorTitle(color);
            if (color == ColorTypeDef.White)
                titlefolder = _sharedTranslationService.DefaultNoteFoldernameText;

            var notefolderService = _containerService.Resolve<INoteFolderService>();           

            var noteFolder = await notefolderService.FindByColorAsync((int)color);
            string noteFolderId = string.Empty;
            if (noteFolder == null)
            {
                var bNotTracked = false;
                var createresp = await _defaultFolderService.GetDefaultNoteFolderAsync(new sync_shared.Services.OpenAPI.v4.ColorFolderDTO { Color = (int)color, Title = titlefolder });
                if (createresp.Success)
                {
                    if (!string.IsNullOrEmpty(createresp.Item.Id))
                    {
                        noteFolderId = createresp.Item.Id;
                        bNotTracked = true;
                    }
                    else
                        noteFolderId = Guid.NewGuid().ToString();
                }
                else
                    noteFolderId = Guid.NewGuid().ToString();
                noteFolder = new NoteFolder
                {
                    Id = noteFolderId,
                    Title = titlefolder,
                    ColorValue = (int)color,
                    NotRevised = (int)NotRevisedRateDef.Null,
                    CreationDate = DateTimeOffset.UtcNow,
                    DeletedDate = null,
                    NotesCount = 0,
                    ParentFolderId = null
                };
                if (bNotTracked)
                {
                    if (await notefolderService.GetByIdAsync(noteFolderId) == null)
                        await notefolderService.AddNotTrackAsync(noteFolder);
                }
                else
                    await notefolderService.AddAsync(noteFolder);
            }
            noteFolderId = noteFolder.Id;
            noteFolder.NotesCount++;
            noteFolder.DeletedDate = null;
            await notefolderService.UpdateAsync(noteFolderId, noteFolder);
            return noteFolderId;
        }

        /// <summary>
        /// Finds or creates a note folder by title alone, with no remote lookup and no color value.
        /// </summary>
        public async Task<string> GetNamedNoteFolderIdAsync(string foldername, int? folderid, bool updatePageCount = true)
        {
            var notefolderService = _containerService.Resolve<INoteFolderService>();
            var sharedTranslationService = _containerService.Resolve<ISharedTranslationService>();
            // The lookup key is built from folderid, and a null folderid interpolates as nothing
            // after the prefix. A non-null result replaces the caller's foldername.
            var namedFolderValue = await sharedTranslationService.GetSpecialFolderNameFromId($"$S_Ox{folderid}");
            if (namedFolderValue != null)
                foldername = namedFolderValue;
            // Matching is by title only, so any two calls that resolve to the same name share one
            // folder.
            var noteFolder = await notefolderService.FindByTitleAsync(foldername);
            string noteFolderId;
            if (noteFolder == null)
            {
                // New named folders always get a local Guid and are stored through the tracked
                // AddAsync.
                noteFolderId = Guid.NewGuid().ToString();
                noteFolder = new NoteFolder
                {
                    Id = noteFolderId,
                    Title = foldername,
                    NotRevised = (int)NotRevisedRateDef.Null,
                    CreationDate = DateTimeOffset.UtcNow,
                    DeletedDate = null,
                    NotesCount = 0,
                    ParentFolderId = null
                };
                await notefolderService.AddAsync(noteFolder);
            }
            else
                noteFolderId = noteFolder.Id;
            // Passing false reuses or creates the folder and clears DeletedDate without counting a
            // note.
            if (updatePageCount)
                noteFolder.NotesCount++;
            noteFolder.DeletedDate = null;
            await notefolderService.UpdateAsync(noteFolderId, noteFolder);
            return noteFolderId;
        }
        /// <summary>
        /// Returns the agenda for a calendar name, millesim and paper id, creating it if needed. It
        /// makes that agenda current and demotes the previously active agenda when they differ.
        /// </summary>
        public async Task<string> GetAgendaIdAsync(string calendarname, int paperid, short? millesim)
        {
            var agendaService = _containerService.Resolve<IAgendaService>();
            // A null millesim uses a fixed default. A calendarname of "Weekly" with a millesim of
            // 5 gives the subtitle "Weekly - 5", which is also the title of a new agenda.
            var millesimValue = millesim ?? 2022;
            var subtitle = $"{calendarname} - {millesimValue}";
            // The lookup uses both subtitle and paperid, so the same subtitle on different paper
            // ids gives separate agendas.
            var agenda = await agendaService.FindBySubTitleAsync(subtitle, paperid);
            // This read happens before any insert, so a newly added agenda cannot be the one
            // returned here.
            var currentActiveAgenda = await agendaService.FindByActiveAsync();
            string AgendaId;
            if (agenda == null)
            {
                AgendaId = Guid.NewGuid().ToString();
                agenda = new Agenda
                {
                    Id = AgendaId,
                    Title = subtitle,
                    SubTitle = subtitle,
                    Millesim = millesimValue,
                    PaperId = paperid,
                    IsCurrent = true,
                    PagesCount = 0
                };
                await agendaService.AddAsync(agenda);
            }
            else
                AgendaId = agenda. Id;
            // This is also true when no agenda is active, because null?.Id is null. In that case
            // only the found or new agenda is flagged as current.
            if (currentActiveAgenda?.Id != agenda.Id)
            {
                if(currentActiveAgenda != null)
                {
                    currentActiveAgenda.IsCurrent = false;
                    await agendaService.UpdateAsync(currentActiveAgenda.Id, currentActiveAgenda);
                }
                agenda.IsCurrent = true;
            }
            // The agenda is saved even when nothing changed, which persists IsCurrent for a found
            // agenda.
            await agendaService.UpdateAsync(AgendaId, agenda);
            return AgendaId;
        }
    }
}
