/*
 * Runs flash-card revision for a folder in two modes. In quiz mode, cards not yet revised or
 * answered badly are listed, and each answer writes the card's RevisionValue straight to storage.
 * In Leitner study mode, a session is started, answers go through the Leitner aggregation, and the
 * session's folder and card lists are cached in fields until the session ends. Services are
 * resolved from the DryIoc container on each call, and most public methods catch every exception
 * and return null or false. StartFlashCardForRevisionSession must run before study answers are
 * registered, and EndFlashCardForRevisionSession persists and clears that cache.
 */
using DryIoc;
using leitner_shared;
using main_shared.Domain.Aggregations;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO.Revision;
using main_shared.Aggregations;
using Newtonsoft.Json;
using sync_shared;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;
using System;
using main_shared.ModelsDTO.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace main_shared.Services
{
    /// <summary>
    /// All session state lives in instance fields, so one instance tracks one folder's study
    /// session at a time.
    /// </summary>
    public class SharedFlashCardRevisionService : ISharedFlashCardRevisionService
    {
        /// <summary>
        /// Container used to resolve folder, card, page, shared-card and reminder services at the
        /// point of each call.
        /// </summary>
        private readonly IContainer _containerService;
        private readonly IMapperAggregation _mapperAggregation;
        /// <summary>
        /// Receives the cached folder and session list on every answer and returns their updated
        /// versions, which replace the cached fields.
        /// </summary>
        private readonly ILeitnerAggregation _leitnerAggregation;
        /// <summary>
        /// Folder of the open study session. When it is not null, most readers below use it instead
        /// of loading the folder by id, so they see its in-memory state.
        /// </summary>
        private FlashCardFolder _currentSessionFlashCardFolder = null;
        /// <summary>
        /// Shuffled cards of the current session, passed to the aggregation with each answer.
        /// </summary>
        private List<FlashCard> _currentSessionListFlashCards = null;
        /// <summary>
        /// Every card of the session's folder. It is used for the session status and the study
        /// score, and cleared when the session ends.
        /// </summary>
        private List<FlashCard> _currentFolderFlashCardList = null;
        /// <summary>
        /// Good answers registered since the last session start. It is not stored, and it is only
        /// reset by StartFlashCardForRevisionSession.
        /// </summary>
        private int _goodAnswersCount = 0;
        /// <summary>
        /// True from a quiz's card list to the next study session start: answers then set the
        /// cards' quiz status.
        /// </summary>
        private bool _quizOpen = false;


        /// <summary>
        /// The mapper and Leitner aggregation are created per instance rather than resolved, so
        /// each service instance works with its own aggregation.
        /// </summary>
        public SharedFlashCardRevisionService(IContainer containerService)
        {
            _containerService = containerService;
            _mapperAggregation = new MapperAggregation();
            _leitnerAggregation = new LeitnerAggregation(_containerService);
        }


        /// <summary>
        /// Returns null when the folder is missing or any call throws. An existing folder with no
        /// eligible cards gives an empty list.
        /// </summary>
        public async Task<IEnumerable<FlashCardRevisionDTO>> GetFlashCardsForAQuizTest(string folderId)
        {
            try
            {
                List<FlashCardRevisionDTO> listFlashCardRevisionDTOs = new List<FlashCardRevisionDTO>();

                var folderService = _containerService.Resolve<IFlashCardFolderService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var flashCardPageService = _containerService.Resolve<IFlashCardPageService>();

                var flashcardFolder = await folderService.GetByIdAsync(folderId);

                if (flashcardFolder == null) 
                { 
                    return null; 
                }
                // Set before the cards are read, so even an empty quiz switches later answers in
                // ChangeLearnAndRevision to the quiz branch.
                _quizOpen = true;

                // Only cards whose RevisionValue is NotRevised or BadAnswer take part. Cards
                // already marked Revised are left out of the quiz.
                var listFlashCards = flashCardService.ListByParentId(folderId).Where(p => p.RevisionValue == (int)StudyResult.NotRevised || p.RevisionValue == (int)StudyResult.BadAnswer);

                // Count() runs the filter once here, and the mapper enumerates it again.
                if (listFlashCards != null && listFlashCards.Count() > 0 )
                {
                    listFlashCardRevisionDTOs.AddRange(_mapperAggregation.MapperQuizList(listFlashCards));

                    foreach (var flashCardRevisionDTO in listFlashCardRevisionDTOs)
                    {
                        // Pages are attached in page order. A card with no pages keeps whatever
                        // FlashCardsPages the mapper gave it, and the folder id is not set on quiz
                        // DTOs.
                        var listFlashCardPages = flashCardPageService.ListOrderedByPageFromParentId(flashCardRevisionDTO.Id);

                        if(listFlashCardPages != null && listFlashCardPages.Count() > 0)
                        {
                            flashCardRevisionDTO.FlashCardsPages = listFlashCardPages.ToList<FlashCardPageDTO>();
                        }
                    }
                }

                return listFlashCardRevisionDTOs;
            }
            catch (Exception)
            {
                return null;
            }
        }



        /// <summary>
        /// Marks one card Revised in storage after a good quiz answer. It returns false when the
        /// card is missing, the update reports anything, or an exception is thrown.
        /// </summary>
        public async Task<bool> UpdateFlashCardForQuizStatusToRevised(string flashcardId)
        {
            try
            {
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var sharedFlashCardsService = _containerService.Resolve<ISharedFlashCardsService>();

                var flashCardToBeUpdated = await flashCardService.GetByIdAsync(flashcardId);

                if (flashCardToBeUpdated == null) { return false; }

                flashCardToBeUpdated.RevisionValue = (int)StudyResult.Revised;

                // The shared service updates a batch, so the single card is wrapped in a one-item
                // list.
                var flashcardsList = new List<FlashCardDTO>() { flashCardToBeUpdated };

                var addResults = await sharedFlashCardsService.UpdateFlashCards(flashcardsList);

                // Success means a non-null, empty result. Any returned item, or a null result,
                // counts as failure.
                if (addResults != null && addResults.Count() == 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Counterpart of the Revised update: a bad quiz answer puts the card back to NotRevised,
        /// so the next quiz list includes it again.
        /// </summary>
        public async Task<bool> UpdateFlashCardForQuizStatusToNotRevised(string flashcardId)
        {
            try
            {
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var sharedFlashCardsService = _containerService.Resolve<ISharedFlashCardsService>();

                var flashCardToBeUpdated = await flashCardService.GetByIdAsync(flashcardId);

                if (flashCardToBeUpdated == null) { return false; }

                flashCardToBeUpdated.RevisionValue = (int)StudyResult.NotRevised;

                var flashcardsList = new List<FlashCardDTO>() { flashCardToBeUpdated };

                var addResults = await sharedFlashCardsService.UpdateFlashCards(flashcardsList);

                if (addResults != null && addResults.Count() == 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the quiz score from the stored folder's Revised and FlashCardsCount counters. The
        /// cached session folder is not used here.
        /// </summary>
        public async Task<QuizScoreDTO> GetFlashCardFolderQuizScore(string folderId)
        {
            try
            {
                var folderService = _containerService.Resolve<IFlashCardFolderService>();
                var flashFolder = await folderService.GetByIdAsync(folderId);

                if (flashFolder == null) { return null; }

                return QuizScoreDTOForFolder(flashFolder);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private QuizScoreDTO QuizScoreDTOForFolder(FlashCardFolder flashCardFolder)
        {
            QuizScoreDTO quizScoreDTO = new QuizScoreDTO();

            // The percentage of revised cards, guarded so an empty folder scores 0 instead of
            // dividing by zero. Example: 7 revised of 9 cards gives 77.77…, rounded to 78.
            double scoreProgress = (flashCardFolder.FlashCardsCount > 0) ? ((double)flashCardFolder.Revised / (double)flashCardFolder.FlashCardsCount) * 100 : 0;

            // AwayFromZero rounds a midpoint such as 12.5 up to 13, where the default banker's
            // rounding would give 12.
            quizScoreDTO.FolderQuizScore = (int)Math.Round(scoreProgress, MidpointRounding.AwayFromZero);
            quizScoreDTO.GoodAnswerCount = flashCardFolder.Revised;
            quizScoreDTO.TotalFolderCount = flashCardFolder.FlashCardsCount;

            return quizScoreDTO;
        }

        /// <summary>
        /// Resets every card in the folder to NotRevised, not just the quiz cards, and writes them
        /// in one batch update with the same empty-result success rule.
        /// </summary>
        public async Task<bool> ResetFlashCardQuizCompletely(string folderId)
        {
            try
            {
                var folderService = _containerService.Resolve<IFlashCardFolderService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var sharedFlashCardService = _containerService.Resolve<ISharedFlashCardsService>();

                var flashFolder = await folderService.GetByIdAsync(folderId);

                if (flashFolder == null)
                {
                    return false;
                }

                // Cards are read from storage here, so cached session lists are not consulted or
                // changed.
                List<FlashCardDTO> updatedFlashCardList = flashCardService.ListByParentId(folderId).ToList<FlashCardDTO>();

                foreach (FlashCardDTO flashCardDTO in updatedFlashCardList)
                {
                    flashCardDTO.RevisionValue = (int)StudyResult.NotRevised;
                }


                var results = await sharedFlashCardService.UpdateFlashCards(updatedFlashCardList);

                if (results != null && results.Count() == 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A quiz answer sets the card's quiz status; a study answer moves the card in its Leitner box.
        /// </summary>
        public async Task<ServiceResult<bool>> ChangeLearnAndRevision(string folderId, string flashCardId, bool goodAnswer) =>
            _quizOpen
                ? new ServiceResult<bool>(goodAnswer ? await UpdateFlashCardForQuizStatusToRevised(flashCardId) : await UpdateFlashCardForQuizStatusToNotRevised(flashCardId), true)
                : new ServiceResult<bool>(goodAnswer ? await RegisterFlashCardForRevisionToGoodAnswer(flashCardId) : await RegisterFlashCardForRevisionToBadAnswer(flashCardId), true);

        /// <summary>
        /// The folder's score after the answers registered: the quiz score or the study score.
        /// </summary>
        public async Task<ServiceResult<bool>> RegisterRevision(string folderId, bool isQuiz) =>
            new ServiceResult<bool>(isQuiz ? await GetFlashCardFolderQuizScore(folderId) != null : await GetFlashCardFolderStudyScore(folderId) != null, true);

        /// <summary>
        /// A null size becomes 1. UpdateMaxFlashCardForRevisionPerSession still rejects sizes
        /// larger than the folder's card count.
        /// </summary>
        public async Task<ServiceResult<bool>> SetFlashCardsForRevisionPerSession(string folderId, int? sessionMaxCard) =>
            new ServiceResult<bool>(await UpdateMaxFlashCardForRevisionPerSession(folderId, sessionMaxCard ?? 1), true);

        /// <summary>
        /// Reads the folder's reminder through the shared reminder service. Any exception gives a
        /// result built with false and a null date.
        /// </summary>
        public async Task<ServiceResult<DateTimeOffset?>> GetNotificationDay(string folderId)
        {
            try
            {
                return new ServiceResult<DateTimeOffset?>(true, await _containerService.Resolve<ISharedReminderService>().GetFlashCardFolderReminder(folderId));
            }
            catch (Exception)
            {
                return new ServiceResult<DateTimeOffset?>(false, null);
            }
        }

        /// <summary>
        /// Unlike GetNotificationDay, this has no try block, so an exception from the reminder
        /// service propagates to the caller.
        /// </summary>
        public async Task<ServiceResult<bool>> SetNotificationDay(string folderId, DateTime day) =>
            new ServiceResult<bool>(await _containerService.Resolve<ISharedReminderService>().SetFlashCardFolderReminder(folderId, day), true);

        /// <summary>
        /// Registers a good study answer against the cached session. It depends on
        /// StartFlashCardForRevisionSession having filled the folder and session list.
        /// </summary>
        public async Task<bool> RegisterFlashCardForRevisionToGoodAnswer(string flashCardid)
        {
            try
            {
                var success = false;

                if (flashCardid != null)
                {
                    // The aggregation gets the current folder and session list and returns the new
                    // folder, session list and full folder list.
                    var resultStudySession = await _leitnerAggregation.RegisterAnswer(_currentSessionFlashCardFolder, flashCardid, _currentSessionListFlashCards, true);

                    // The three cached values are replaced even when the aggregation reports
                    // failure with a score of -1.
                    _currentSessionListFlashCards = resultStudySession.ListFlashcards;
                    _currentSessionFlashCardFolder = resultStudySession.FlashCardFolder;
                    _currentFolderFlashCardList = resultStudySession.ListFlashcardsInFolder;

                    // A score of -1 is the only failure signal. Only successful good answers
                    // increment the counter that GetFlashCardFolderStudyScore reports.
                    if (resultStudySession.Score != -1)
                    {
                        success = true;
                        //add a good answer
                        _goodAnswersCount++;
                    }
                }

                return success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as the good answer with the answer flag false. No counter changes, so bad
        /// answers show only through the aggregation's folder score.
        /// </summary>
        public async Task<bool> RegisterFlashCardForRevisionToBadAnswer(string flashCardid)
        {
            try
            {
                var success = false;

                if (flashCardid != null)
                {
                    var resultStudySession = await _leitnerAggregation.RegisterAnswer(_currentSessionFlashCardFolder, flashCardid, _currentSessionListFlashCards, false);

                    _currentSessionListFlashCards = resultStudySession.ListFlashcards;
                    _currentSessionFlashCardFolder = resultStudySession.FlashCardFolder;
                    _currentFolderFlashCardList = resultStudySession.ListFlashcardsInFolder;

                    if (resultStudySession.Score != -1)
                    {
                        success = true;
                    }
                }

                return success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the folder is missing or anything throws. It returns an empty list
        /// when the folder has no cards or the status matches no case.
        /// </summary>
        public async Task<IEnumerable<FlashCardRevisionDTO>> StartFlashCardForRevisionSession(string folderId)
        {
            try
            {
                var folderService = _containerService.Resolve<IFlashCardFolderService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();

                List<FlashCardRevisionDTO> listFlashCardRevisionDTO = new List<FlashCardRevisionDTO>();

                // A cached folder wins over folderId, so the argument is only read when no session
                // is cached. EndFlashCardForRevisionSession clears that cache.
                var flashcardFolder = _currentSessionFlashCardFolder ?? await folderService.GetByIdAsync(folderId);
                _currentSessionFlashCardFolder = flashcardFolder;
                // Starting a study session ends quiz mode, so later answers go to the Leitner
                // branch.
                _quizOpen = false;

                if (_currentSessionFlashCardFolder != null)
                {
                    // Reuses the cached full card list when present, so cards changed in storage
                    // during a session are not reloaded.
                    _currentFolderFlashCardList = _currentFolderFlashCardList ?? flashCardService.ListByParentId(_currentSessionFlashCardFolder.Id).ToList();
                    var flCards = flashCardService.ListByParentId(_currentSessionFlashCardFolder.Id).ToList();

                    var sessionListFlashCards = new List<FlashCard>();

                    // An empty folder skips session setup. The counter and session list keep their
                    // previous values, and the method returns an empty list.
                    if (_currentFolderFlashCardList != null && _currentFolderFlashCardList.Count() > 0) 
                    {
                        // The aggregation decides from the folder and its cards whether this is a
                        // first run, a continuation, a new session or a completed cycle.
                        var sessionStatus = _leitnerAggregation.DefineStatusRevision(_currentSessionFlashCardFolder, _currentFolderFlashCardList);

                        switch (sessionStatus)
                        {
                            // On a first run, the folder and cards are initialised for revision
                            // before the first session is started from the initialised pair.
                            case SessionStatus.FirstTime:
                                var initRevisionFolderResult = await _leitnerAggregation.InitRevisionFolder(_currentSessionFlashCardFolder, _currentFolderFlashCardList);
                                var firstTimeSessionResult = await _leitnerAggregation.StartNewSession(initRevisionFolderResult.Item1, initRevisionFolderResult.Item2);

                                _currentSessionFlashCardFolder = firstTimeSessionResult.flashCardFolder;
                                _currentFolderFlashCardList = firstTimeSessionResult.flashCards;
                                sessionListFlashCards = _leitnerAggregation.Shuffle(firstTimeSessionResult.flashCardsToRevise);
                                break;
                            case SessionStatus.ContinueSession:
                                // Continuing takes the cards still pending in the current session.
                                // A non-null empty list means the session is used up, so a new one
                                // is started.
                                var listFlashcardsToBeContinuedInSession = _leitnerAggregation.GetSessionFlashCards(_currentSessionFlashCardFolder, _currentFolderFlashCardList);

                                if (listFlashcardsToBeContinuedInSession != null && listFlashcardsToBeContinuedInSession.Count() == 0)
                                {
                                    var startNewSessionResult = await _leitnerAggregation.StartNewSession(_currentSessionFlashCardFolder, _currentFolderFlashCardList);

                                    listFlashcardsToBeContinuedInSession = startNewSessionResult.flashCardsToRevise;
                                    _currentSessionFlashCardFolder = startNewSessionResult.flashCardFolder;
                                    _currentFolderFlashCardList = startNewSessionResult.flashCards;
                                }

                                sessionListFlashCards = _leitnerAggregation.Shuffle(listFlashcardsToBeContinuedInSession);
                                break;
                            // A new session that yields no cards falls back to reinitialising the
                            // folder and starting again, so the user gets a fresh cycle instead of
                            // an empty session.
                            case SessionStatus.NewSession:
                                var nextSessionResult = await _leitnerAggregation.StartNewSession(_currentSessionFlashCardFolder, _currentFolderFlashCardList);

                                if (nextSessionResult.flashCardsToRevise.Count > 0)
                                {
                                    _currentSessionFlashCardFolder = nextSessionResult.flashCardFolder;
                                    _currentFolderFlashCardList = nextSessionResult.flashCards;
                                    sessionListFlashCards = _leitnerAggregation.Shuffle(nextSessionResult.flashCardsToRevise);
                                }
                                else
                                {
                                    var initRevisionFolder2Result = await _leitnerAggregation.InitRevisionFolder(_currentSessionFlashCardFolder, _currentFolderFlashCardList);
                                    var startNewSessionResult = await _leitnerAggregation.StartNewSession(initRevisionFolder2Result.Item1, initRevisionFolder2Result.Item2);

                                    _currentSessionFlashCardFolder = startNewSessionResult.flashCardFolder;
                                    _currentFolderFlashCardList = startNewSessionResult.flashCards;
                                    sessionListFlashCards = _leitnerAggregation.Shuffle(startNewSessionResult.flashCardsToRevise);
                                }
                                break;
                            // A completed cycle is handled like a first run: reinitialise, then
                            // start a session from the result.
                            case SessionStatus.Completed:
                                var initRevisionFolder3Result = await _leitnerAggregation.InitRevisionFolder(_currentSessionFlashCardFolder, _currentFolderFlashCardList);
                                var firstSessionResult = await _leitnerAggregation.StartNewSession(initRevisionFolder3Result.Item1, initRevisionFolder3Result.Item2);

                                _currentSessionFlashCardFolder = firstSessionResult.flashCardFolder;
                                _currentFolderFlashCardList = firstSessionResult.flashCards;
                                sessionListFlashCards = _leitnerAggregation.Shuffle(firstSessionResult.flashCardsToRevise);
                                break;
                            default:
                                break;
                        }

                        // The shuffled list is cached because the answer methods pass it back to
                        // the aggregation.
                        _currentSessionListFlashCards = sessionListFlashCards;

                        // The good-answer counter restarts with each session start, including
                        // continued sessions.
                        _goodAnswersCount = 0;

                        listFlashCardRevisionDTO.AddRange(_mapperAggregation.MapperSessionList(sessionListFlashCards));
                        // Must run after the folder is cached, since it stamps each DTO with the
                        // cached folder's id.
                        _AddPagesToFlashCardRevisionDTOList(listFlashCardRevisionDTO);
                    }


                }
                else
                {
                    return null;
                }

                return listFlashCardRevisionDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fills pages in page order and sets the folder id on every DTO, including those without
        /// pages.
        /// </summary>
        private void _AddPagesToFlashCardRevisionDTOList(List<FlashCardRevisionDTO> flashCardRevisionDTOsList)
        {
            var flashCardPageService = _containerService.Resolve<IFlashCardPageService>();

            foreach (var flashCardRevisionDTO in flashCardRevisionDTOsList)
            {
                var listFlashCardPages = flashCardPageService.ListOrderedByPageFromParentId(flashCardRevisionDTO.Id);

                if (listFlashCardPages != null && listFlashCardPages.Count() > 0)
                {
                    flashCardRevisionDTO.FlashCardsPages = listFlashCardPages.ToList<FlashCardPageDTO>();
                }

                flashCardRevisionDTO.FlashCardFolderId = _currentSessionFlashCardFolder.Id;
            }
        }

        /// <summary>
        /// Persists the aggregation's state, then drops the cached folder and lists so the next
        /// start reloads from storage. The good-answer count and quiz flag are kept.
        /// </summary>
        public async Task<bool> EndFlashCardForRevisionSession(string folderId)
        {
            try
            {
                await _leitnerAggregation.SaveStatusInDB();

                _currentSessionListFlashCards = null;
                _currentSessionFlashCardFolder = null; 
                _currentFolderFlashCardList = null;

                return await Task.FromResult(true);
            }
            catch (Exception) 
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 0 when the folder is missing and null on an exception. A stored SessionMaxCard
        /// of 0 is treated as unset.
        /// </summary>
        public async Task<int?> GetMaxFlashCardForRevisionPerSession(string folderId)
        {
            try
            {
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                int maxFlashCard = 0;

                var flashCardFolder = _currentSessionFlashCardFolder ?? await flashCardFolderService.GetByIdAsync(folderId);

                if (flashCardFolder != null)
                {
                    if (flashCardFolder.SessionMaxCard == 0)
                    {
                        // The default is the card count capped at 15 and is written back. Example:
                        // 9 cards gives 9, 40 cards gives 15, and an empty folder stays 0 and is
                        // rewritten on each call.
                        flashCardFolder.SessionMaxCard = (flashCardFolder.FlashCardsCount >= 15) ? 15 : flashCardFolder.FlashCardsCount;
                        await flashCardFolderService.UpdateAsync(flashCardFolder.Id, flashCardFolder);
                    }

                    maxFlashCard = flashCardFolder.SessionMaxCard;
                }

                return maxFlashCard;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Combines the aggregation's folder score with the session counter. Outside a session, the
        /// cards are loaded fresh from storage.
        /// </summary>
        public async Task<StudyScoreDTO> GetFlashCardFolderStudyScore(string folderId)
        {
            try
            {
                var folderService = _containerService.Resolve<IFlashCardFolderService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var flashFolder = _currentSessionFlashCardFolder ?? await folderService.GetByIdAsync(folderId);

                StudyScoreDTO studyScoreDTO = null;

                if (flashFolder != null)
                {
                    // Prefers the cached full list, so during a session the score reflects answers
                    // not yet saved to storage.
                    var flashCards = _currentFolderFlashCardList ?? flashCardService.ListByParentId(flashFolder.Id).ToList(); ;
                    var scoreProgress = _leitnerAggregation.GetFolderScore(flashCards);

                    // GoodAnswerCount is the in-memory count since the last session start, while
                    // TotalFolderCount comes from the folder record.
                    studyScoreDTO = new StudyScoreDTO
                    {
                        ScorePercentage = scoreProgress,
                        GoodAnswerCount = _goodAnswersCount,
                        TotalFolderCount = flashFolder.FlashCardsCount
                    };
                }

                return studyScoreDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Stores a new session size only when it does not exceed the folder's card count. Example:
        /// 20 for a folder of 12 cards returns false and stores nothing.
        /// </summary>
        public async Task<bool> UpdateMaxFlashCardForRevisionPerSession(string folderId, int sessionMaxCard)
        {
            try
            {
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var flashCardFolder = _currentSessionFlashCardFolder ?? await flashCardFolderService.GetByIdAsync(folderId);
                bool success = false;
                // Zero passes this check. GetMaxFlashCardForRevisionPerSession would then replace
                // it with the default of up to 15.
                if (flashCardFolder != null && sessionMaxCard <= flashCardFolder.FlashCardsCount)
                {
                    flashCardFolder.SessionMaxCard = sessionMaxCard;

                    var updatedFolder = await flashCardFolderService.UpdateAsync(flashCardFolder.Id, flashCardFolder);
                    // With a session open, the stored result becomes the cached session folder, so
                    // later reads in this session see the new size.
                    if (_currentSessionFlashCardFolder != null)
                    {
                        _currentSessionFlashCardFolder = updatedFolder;
                    }
                    success = true;
                }

                return success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the folder is missing or anything throws. Otherwise it returns daily
        /// values for the week from the folder's session tracker JSON.
        /// </summary>
        public async Task<IEnumerable<int>> GetWeekProgressionOfAFlashCardFolderForRevision(string folderId)
        {
            try
            {
                var returnList = new List<int>();

                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var flashCardFolder = _currentSessionFlashCardFolder ?? await flashCardFolderService.GetByIdAsync(folderId);

                if (flashCardFolder != null)
                {
                    // The tracker is parsed only when it contains the substring "vals". Otherwise
                    // the result is seven zeros.
                    if (flashCardFolder.SessionTrackerJson != null && flashCardFolder.SessionTrackerJson.Contains("vals"))
                    {
                        var progressJson = JsonConvert.DeserializeObject<JsonStudySession>(flashCardFolder.SessionTrackerJson);
                        returnList = _leitnerAggregation.GetWeekProgression(progressJson);
                    }
                    else 
                    {
                        returnList.AddRange(new int[7]);
                    }                    
                }
                else
                {
                    return null;
                }

                return returnList;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as the current week, but asks the aggregation for the previous week's values, with
        /// the same seven-zero fallback.
        /// </summary>
        public async Task<IEnumerable<int>> GetLastWeekProgressionOfAFlashCardFolderForRevision(string folderId)
        {
            try
            {
                var returnList = new List<int>();

                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var flashCardFolder = _currentSessionFlashCardFolder ?? await flashCardFolderService.GetByIdAsync(folderId);

                if (flashCardFolder != null)
                {
                    if (flashCardFolder.SessionTrackerJson != null && flashCardFolder.SessionTrackerJson.Contains("vals"))
                    {

                        var progressJson = JsonConvert.DeserializeObject<JsonStudySession>(flashCardFolder.SessionTrackerJson);
                        returnList = _leitnerAggregation.GetLastWeekProgression(progressJson);
                    }
                    else
                    {
                        returnList.AddRange(new int[7]);
                    }

                }
                else
                {
                    return null;
                }

                return returnList;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns five values from GetLastMonthProgression, and five zeros when the tracker is
        /// missing or lacks "vals".
        /// </summary>
        public async Task<IEnumerable<int>> GetLast5WeekProgressionOfAFlashCardFolderForRevision(string folderId)
        {
            try
            {
                var returnList = new List<int>();

                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var flashCardFolder = _currentSessionFlashCardFolder ?? await flashCardFolderService.GetByIdAsync(folderId);

                if (flashCardFolder != null)
                {
                    if (flashCardFolder.SessionTrackerJson != null && flashCardFolder.SessionTrackerJson.Contains("vals"))
                    {
                        var progressJson = JsonConvert.DeserializeObject<JsonStudySession>(flashCardFolder.SessionTrackerJson);
                        returnList = _leitnerAggregation.GetLastMonthProgression(progressJson);
                    }
                    else
                    {
                        returnList.AddRange(new int[5]);
                    }
                }
                else
                {
                    return null;
                }

                return returnList;

            }
            catch (Exception)
            {
                return null;
            }
        }
    }

}
