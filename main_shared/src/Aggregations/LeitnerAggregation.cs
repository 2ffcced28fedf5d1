/*
 * Runs Leitner-box revision sessions for one flashcard folder and keeps a daily score history for
 * week and month charts. Each card sits in box 1 to 5 and carries SessionSequence, a string of
 * digits naming the session indices (mod 10) at which the card is due; each answer moves the card
 * between boxes and rewrites those digits. Changed cards collect in _flashCardDictionnary and the
 * folder in _currentFlashCardFolder until SaveStatusInDB writes and clears them.
 * DefineStatusRevision is what first creates that dictionary, so it has to run before the methods
 * that add to it or read from it, such as InitRevisionFolder, StartNewSession and RegisterAnswer.
 * The folder's SessionTrackerJson holds up to 35 daily scores ending at a stored date, and the
 * progression methods decode it into dated entries grouped by week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using leitner_shared;
using DryIoc;
using Newtonsoft.Json;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using main_shared.Domain.Aggregations;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using sync_shared.Services.OpenAPI.v1;
using main_shared.Aggregations;
using main_shared.ModelsDTO.Revision;

namespace main_shared.Aggregations
{
    public class LeitnerAggregation : ILeitnerAggregation
    {
        /// <summary>
        /// Used only in SaveStatusInDB, which resolves the card and folder services from it at save
        /// time.
        /// </summary>
        private readonly IContainer _containerService;
        private readonly IMapperAggregation _mapperAggregation;

        public SessionStatus _currentSessionStatus;

        #region Private Global Variables

        /// <summary>
        /// Box weights for GetFolderScore: a card in box 2 counts a quarter, box 3 a half, box 4
        /// three quarters and box 5 a whole card, while box 1 adds nothing.
        /// </summary>
        private double _sessionBox2Value = 0.25;
        private double _sessionBox3Value = 0.50;
        private double _sessionBox4Value = 0.75;
        private int _sessionBox5Value = 1;
        /// <summary>
        /// Turns the 0 to 1 fractions of GetFolderScore and RegisterAnswer into percentages.
        /// </summary>
        private int _sessionPercentMultiplier = 100;
        /// <summary>
        /// Field separator for EncodeScoreDataToString.
        /// </summary>
        private String Separator = "/";
        #endregion

        #region Industry Dictionnary
        /// <summary>
        /// Cards picked for the current session, keyed by Id; GetSessionFlashCards and
        /// StartNewSession rebuild it each time.
        /// </summary>
        private Dictionary<string, FlashCard> _flashCardSessionDictionnary;
        /// <summary>
        /// Every card changed since the last save, keyed by Id. RegisterAnswer looks cards up here
        /// rather than in the list it is given, and SaveStatusInDB writes each entry and then
        /// empties it.
        /// </summary>
        private Dictionary<string, FlashCard> _flashCardDictionnary;
        /// <summary>
        /// Folder that SaveStatusInDB writes; several methods set it and the save sets it back to
        /// null.
        /// </summary>
        private FlashCardFolder _currentFlashCardFolder;
        #endregion


        #region Public Methods

        #region Constructors

        /// <summary>
        /// The mapper is created directly, while the container is kept for resolving services
        /// later.
        /// </summary>
        public LeitnerAggregation(IContainer container)
        {
            _containerService = container;
            _mapperAggregation = new MapperAggregation();
        }

        #endregion

        /// <summary>
        /// Compute flashCard folder Score for the current session
        /// </summary>
        /// <param name="userFlashcards"></param>
        /// <returns></returns>
        public int GetFolderScore(List<FlashCard> userFlashcards)
        {
            // Weighted mean of the box weights, as a percentage. For example, four cards in boxes
            // 1, 2, 4 and 5 give 0 + 0.25 + 0.75 + 1 = 2.0, then 2.0 / 4 * 100 = 50. Cards with a
            // box outside 2 to 5 add nothing but still count in the divisor.
            var score2 = (float)(_sessionBox2Value * userFlashcards.Where(x => x.SessionBox == 2).Count());
            var score3 = (float)(_sessionBox3Value * userFlashcards.Where(x => x.SessionBox == 3).Count());
            var score4 = (float)(_sessionBox4Value * userFlashcards.Where(x => x.SessionBox == 4).Count());
            var score5 = _sessionBox5Value * userFlashcards.Where(x => x.SessionBox == 5).Count();
            // Convert.ToInt32 on a float rounds half to even, so 62.5 becomes 62. An empty list
            // gives 0 / 0, which is NaN, and Convert.ToInt32 throws OverflowException.
            int score = Convert.ToInt32(((score2 + score3 + score4 + score5) / userFlashcards.Count) * _sessionPercentMultiplier);
            return score;
        }

        /// <summary>
        /// Identify list of flashCard the user need to revise for the actual session
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="flashcards"></param>
        /// <param name="isNextSession"></param>
        /// <returns></returns>
        public List<FlashCard> GetSessionFlashCards(FlashCardFolder folder, List<FlashCard> flashcards, bool isNextSession = false)
        {
            // Walks session indices from the folder's current one (or the one after it), gathering
            // due cards until the limit is reached or the indices run out. The chosen cards become
            // the session dictionary and are added to the pending-save dictionary.
            List<FlashCard> sessionFlashcards = new List<FlashCard>();
            // A missing index is treated as 0 and written back to the folder, so the .Value reads
            // below cannot meet null.
            folder.SessionIndex = folder.SessionIndex ?? 0;
            int i = isNextSession ? folder.SessionIndex.Value + 1 : folder.SessionIndex.Value;
            int count = folder.SessionMaxCard;
            // For the current session, cards already viewed count against the limit. For example,
            // SessionMaxCard 15 with 4 viewed leaves room for 11 more. If more are viewed than the
            // limit allows, count drops to zero or below and the loop does not run.
            if (isNextSession == false)
            {
                int inSessionFlashcard = flashcards.Where(x => x.SessionViewed == true).ToList().Count;
                count = folder.SessionMaxCard - inSessionFlashcard;
            }
            // Stops after the index reaches SessionIndex + 10: that is ten indices starting from
            // SessionIndex, or nine starting from SessionIndex + 1 when isNextSession is set. i
            // keeps growing, and the % 10 maps it back onto the digits 0 to 9.
            while (sessionFlashcards.Count < count && i != folder.SessionIndex + 10)
            {
                // One card's sequence can hold several digits, so cards already gathered at an
                // earlier index are filtered out by Id.
                List<FlashCard> tmp = GetSessionFlashCardsFromIndex(flashcards, i % 10, isNextSession)
                    .Where(x => !sessionFlashcards.Select(y => y.Id).Contains(x.Id)).ToList();
                sessionFlashcards.AddRange(tmp);
                i++;
            }

            // A single index can add more cards than are still needed, so the list is cut to
            // count.
            var tmp2 = sessionFlashcards.Count > count ? sessionFlashcards.Take(count).ToList() : sessionFlashcards;
            // ToDictionary throws if two cards share an Id. The filter above prevents that unless
            // the input list itself holds duplicates.
            _flashCardSessionDictionnary = tmp2.ToDictionary(x => x.Id, x => x);
            foreach (FlashCard card in tmp2)
            {
                _UpdateFlashCardInDict(card.Id, card);
            }
            return tmp2;
        }

        /// <summary>
        /// Return list of flashCard of the session to revise from index
        /// </summary>
        public List<FlashCard> GetSessionFlashCardsFromIndex(List<FlashCard> flashcards, int index, bool sessionIsDone = false)
        {
            // A card is due when it is in box 1 to 4 (box 5 cards are learnt), its SessionSequence
            // contains the index digit, and it has not been viewed, unless sessionIsDone lets
            // viewed cards through. For example, sequence "926" is due at indices 9, 2 and 6.
            int sessionNumberMod10 = index % 10;
            return flashcards.Where(x => (x.SessionBox >= 1 && x.SessionBox <= 4) && x.SessionSequence.Contains(sessionNumberMod10.ToString()) && (!x.SessionViewed || sessionIsDone)).ToList();
        }

        /// <summary>
        /// Init folder progression to sart the session
        /// </summary>
        /// 
        public async Task<(FlashCardFolder, List<FlashCard>)> InitRevisionFolder(FlashCardFolder folder, List<FlashCard> userFlashcards)
        {
            // Resets the folder's counters and puts every card back in box 1 with sequence "0", so
            // all cards are due at index 0. The result is already complete when it is returned.
            initFolderSessionParameters(folder);
            _currentFlashCardFolder = folder;

            foreach (FlashCard flashCard in userFlashcards)
            {
                initFlashCardSessionParameters(flashCard);
                _UpdateFlashCardInDict(flashCard.Id, flashCard);
            }

            return await Task.FromResult((folder, userFlashcards));
        }

        /// <summary>
        /// Set folder session parameters
        /// </summary>
        /// <param name="folder"></param>
        private void initFolderSessionParameters(FlashCardFolder folder)
        {
            // Clears the session position, date, score and learnt counters. SessionMaxCard is kept
            // unless it is 0.
            folder.SessionIndex = 0;
            folder.SessionAt = null;
            folder.SessionScore = 0;
            folder.SessionFullyLearnt = 0;
            //Brand new session max cards
            if (folder.SessionMaxCard == 0)
            {
                //Set max cards - set to 15 if number of cards in folder is greater than 15
                folder.SessionMaxCard = folder.FlashCardsCount >= 15 ? 15 : folder.FlashCardsCount;
            }
            // Caps the session size by the folder size. For example, SessionMaxCard 0 with 8 cards
            // becomes 8, and then the current count is 8; a kept SessionMaxCard of 20 with 40
            // cards gives 20.
            folder.SessionCurrentCount = Math.Min(folder.SessionMaxCard, folder.FlashCardsCount);
            folder.SessionCurrentLearnt = 0;
        }


        /// <summary>
        /// Set flash card session parameters
        /// </summary>
        /// <param name="flashCard"></param>
        private void initFlashCardSessionParameters(FlashCard flashCard)
        {
            // Box 1 with sequence "0" makes the card due at session index 0 and not yet viewed.
            flashCard.SessionBox = 1;
            flashCard.SessionSequence = "0";
            flashCard.SessionViewed = false;
        }

        /// <summary>
        /// Compute and return the number of flashcard review for the session;
        /// </summary>
        /// <param name="userFlashcards"></param>
        /// <returns></returns>
        private int GetSessionRevised(List<FlashCard> userFlashcards)
        {
            // Counts the viewed cards, which is the numerator of the session progression in
            // RegisterAnswer.
            return userFlashcards.Where(fc => fc.SessionViewed == true).Count();
        }

        /// <summary>
        /// Register user answer and update flashCards and session progression
        /// </summary>
        /// <param name="flashCardId"></param>
        /// <param name="correct"></param>
        /// <returns></returns>
        public async Task<StudySessionAnswerDTO> RegisterAnswer(FlashCardFolder flashCardFolder, string flashCardId, List<FlashCard> flashcards, bool correct)
        {
            // The card object held in the pending-save dictionary is the one that changes. An Id
            // missing from that dictionary, or a null folder, gives the -1 markers and changes
            // nothing.
            FlashCard flashCard = _GetFlashCardInDict(flashCardId);
            if (flashCard == null || flashCardFolder == null)
            {
                return new StudySessionAnswerDTO()
                {
                    Score = -1,
                    SessionProgression = -1,
                    FlashCardFolder = flashCardFolder,
                    ListFlashcards = flashcards
                };
            }
            try
            {
                //---------Update flash card session progression ----------------------
                //Update FlashCard as session viewed
                flashCard.SessionViewed = true;
                // On a correct answer the card moves up one box, and its sequence is rewritten so
                // that it comes due again at later indices.
                if (correct)
                {
                    if (flashCard.SessionBox == 1)
                    {
                        // Leaving box 1 schedules three future indices. For example, SessionIndex
                        // 7 gives (7+2)%10, (7+5)%10 and (7+9)%10, so the sequence is "926". Each
                        // later correct answer in box 2 or 3 drops the first digit, giving "26"
                        // and then "6".
                        int num = flashCardFolder.SessionIndex.Value % 10;
                        flashCard.SessionSequence = ((num + 2) % 10).ToString() + ((num + 5) % 10).ToString() + ((num + 9) % 10).ToString();
                    }
                    else if (flashCard.SessionBox == 4)
                    {
                        // A correct answer from box 4 moves the card to box 5. The empty sequence
                        // matches no index, so the card leaves future sessions.
                        flashCardFolder.SessionFullyLearnt += 1;
                        flashCard.SessionSequence = String.Empty;
                    }
                    else
                    {
                        flashCard.SessionSequence = flashCard.SessionSequence.ToString().Substring(1);
                    }
                    flashCard.SessionBox += 1;

                    // Counts correct answers in this session. Wrong answers leave it unchanged.
                    flashCardFolder.SessionCurrentLearnt += 1;

                }
                //if uncorrect / incorrect response
                else
                {
                    // A wrong answer sends the card back to box 1, due at the next index. For
                    // example, SessionIndex 9 gives sequence "0".
                    flashCard.SessionBox = 1;
                    flashCard.SessionSequence = ((flashCardFolder.SessionIndex + 1) % 10).ToString();
                }

                //change flashcard in the list of flashcards
                FlashCard flashCardToUpdate = flashcards.Find(f => f.Id == flashCard.Id);
                // Puts the updated card into the caller's list at the same position. If the Id is
                // not in that list, Find returns null, IndexOf returns -1, and the indexer throws,
                // which the catch turns into the -1 result.
                flashcards[flashcards.IndexOf(flashCardToUpdate)] = flashCard;

                //Update folder score for the session
                _UpdateFlashCardInDict(flashCard.Id, flashCard);
                // The score covers every card in the pending-save dictionary, not only the session
                // cards.
                flashCardFolder.SessionScore = GetFolderScore(_flashCardDictionnary.Values.ToList());

                // Progress is the share of the folder's viewed cards among SessionCurrentCount (a
                // resumed session's list holds only the cards not answered yet), as a
                // percentage. For example, 6 viewed of 15 gives 40. If SessionCurrentCount is 0,
                // the division yields infinity and Convert throws, so the catch returns the -1
                // result. Only exactly 100 writes the daily tracker entry.
                int sessionProgression = Convert.ToInt32((float)GetSessionRevised(_flashCardDictionnary.Values.ToList()) / (float)flashCardFolder.SessionCurrentCount * _sessionPercentMultiplier);

                if (sessionProgression == 100)
                {
                    // If the tracker update fails, the helper returns the folder with its tracker as
                    // it was.
                    flashCardFolder = _UpdateSessionScoreProgression(flashCardFolder);
                }

                _currentFlashCardFolder = flashCardFolder;

                // ListFlashcardsInFolder is a new list built from the dictionary's values at this
                // moment.
                return await Task.FromResult(new StudySessionAnswerDTO()
                {
                    Score = flashCardFolder.SessionScore,
                    SessionProgression = sessionProgression,
                    FlashCardFolder = flashCardFolder,
                    ListFlashcards = flashcards,
                    ListFlashcardsInFolder = _flashCardDictionnary.Values.ToList()
                });
            }
            catch (Exception e)
            {
                // Any changes made to the card and folder before the exception stay in place, and
                // they are still saved by a later SaveStatusInDB.
                return new StudySessionAnswerDTO()
                {
                    Score = -1,
                    SessionProgression = -1,
                    FlashCardFolder = flashCardFolder,
                    ListFlashcards = flashcards
                };
            }
        }

        /// <summary>
        /// Save all leitner changes on flashcards and progression folder(session tracker,score, session index etc)
        /// </summary>
        /// <returns></returns>
        public async Task SaveStatusInDB()
        {
            // Services are resolved on each save, not held between calls.
            IFlashCardService flashCarService = _containerService.Resolve<IFlashCardService>();
            IFlashCardFolderService flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

            // The null-conditional makes a missing dictionary compare as false, so nothing is
            // written. Cards are updated one at a time, each awaited before the next.
            if (_flashCardDictionnary?.Count() > 0)
            {
                foreach (KeyValuePair<string, FlashCard> item in _flashCardDictionnary)
                {
                    await flashCarService.UpdateAsync(item.Key, item.Value);
                }
                // An empty dictionary replaces the saved one, so later upserts still have a target
                // and the next save writes only newer changes.
                _flashCardDictionnary = new Dictionary<string, FlashCard>();
            }

            // The folder is written after the cards and then cleared, so a second save with no new
            // activity writes nothing.
            if (_currentFlashCardFolder != null)
            {
                await flashCardFolderService.UpdateAsync(_currentFlashCardFolder.Id, _currentFlashCardFolder);
                _currentFlashCardFolder = null;
            }
        }

        /// <summary>
        /// Update Session flashCard in flashcard session dictionnary
        /// </summary>
        /// <param name="flashCardId"></param>
        /// <param name="flashCardUpdated"></param>
        private void _UpdateFlashCardSessionInDict(string flashCardId, FlashCard flashCardUpdated)
        {
            // Only replaces entries that already exist; an unknown Id is ignored rather than
            // added.
            if (!_flashCardSessionDictionnary.TryGetValue(flashCardId, out FlashCard flashCard))
            {
                return;
            }
            else
            {
                _flashCardSessionDictionnary[flashCardId] = flashCardUpdated;
            }
        }

        /// <summary>
        /// Update list of flashCard in flashcard dictionnary
        /// </summary>
        /// <param name="flashCardList"></param>
        private void _UpdateListFlashCardInDict(List<FlashCard> flashCardList)
        {
            // Upserts each card of the list into the pending-save dictionary, in list order.
            foreach (FlashCard flashCard in flashCardList)
            {
                _UpdateFlashCardInDict(flashCard.Id, flashCard);
            }
        }

        /// <summary>
        /// Update flashCard in flashcard dictionnary
        /// </summary>
        /// <param name="flashCardId"></param>
        /// <param name="flashCardUpdated"></param>
        private void _UpdateFlashCardInDict(string flashCardId, FlashCard flashCardUpdated)
        {
            // Adds the card when its Id is new and replaces it otherwise. The dictionary must
            // already exist.
            if (!_flashCardDictionnary.TryGetValue(flashCardId, out FlashCard flashCard))
            {
                _flashCardDictionnary.Add(flashCardId, flashCardUpdated);
                return;
            }

            _flashCardDictionnary[flashCardId] = flashCardUpdated;
        }

        /// <summary>
        /// Retrieve flashCard from flashcard dictionnary
        /// </summary>
        /// <param name="flashCardId"></param>
        /// <returns></returns>
        private FlashCard _GetFlashCardInDict(string flashCardId)
        {
            // Returns null when the Id is absent, which RegisterAnswer checks before touching the
            // card.
            FlashCard result = null;
            if (!_flashCardDictionnary.TryGetValue(flashCardId, out FlashCard flashCard))
            {
                return result;
            }
            result = flashCard;
            return result;
        }

        /// <summary>
        /// Update folder session progression
        /// </summary>
        /// <param name="flashCardFolder"></param>
        /// <returns></returns>
        private FlashCardFolder _UpdateSessionScoreProgression(FlashCardFolder flashCardFolder)
        {
            // Writes today's session score into the folder's tracker JSON for the day of
            // SessionAt. A null folder returns null.
            FlashCardFolder result = null;
            try
            {
                var dateT = flashCardFolder.SessionAt;

                if (flashCardFolder != null)
                {
                    //get traker
                    JsonStudySession session = _GetFlashCardFolderSessionTracker(flashCardFolder.SessionTrackerJson);
                    //get folder encodeDateSession && decode it
                    DateTime lastSessionDate = _DecodeSessionDate(session.date);
                    DateTime currentSessionDate = flashCardFolder.SessionAt.Value.Date;
                    // DateTimeOffset.Date takes the calendar day in the offset's own time. That
                    // day decides whether the score goes into a new tracker slot or replaces the
                    // last one.
                    flashCardFolder.SessionTrackerJson = _UpdateTracker(session, flashCardFolder.SessionAt.Value.Date, flashCardFolder.SessionScore);

                    result = flashCardFolder;
                }
                return result;
            }
            catch (Exception e)
            {
                // Returns the folder with the changes made so far, so a failed tracker update does
                // not lose the session result.
                return flashCardFolder;
            }

        }

        /// <summary>
        /// Update Tracker with the current score/progression
        /// </summary>
        /// <param name="traker"></param>
        /// <param name="currentSessionDate"></param>
        /// <param name="newScore"></param>
        /// <returns></returns>
        private string _UpdateTracker(JsonStudySession traker, DateTime currentSessionDate, int newScore)
        {
            // vals holds one score per day, the last one being for traker.date. On a new day,
            // missing days are filled with zeros and the score is appended; on the same day, the
            // last value is overwritten.
            int daysDifference = 0;
            DateTime lastSessionDate = _DecodeSessionDate(traker.date);
            if (lastSessionDate != currentSessionDate)
            {
                // For example, a last session three days before the current one gives
                // daysDifference 3, so two zeros stand for the skipped days and the new score
                // follows.
                daysDifference = (currentSessionDate - lastSessionDate.Date).Days;
                //add empty value in the progression tracker
                for (int i = 0; i < daysDifference - 1; i++)
                {
                    traker.vals.Add(0);
                }

                //Update date of the last session
                traker.date = this._EncodeSessionDate(currentSessionDate);

                traker.vals.Add(newScore);

                //Update trcker
                if (traker.vals.Count > 35)
                {
                    int toDelete = traker.vals.Count - 35;
                    traker.vals.RemoveRange(0, toDelete);
                }

            }

            else
            {
                // Same day: the newest slot takes the latest score. An empty list gets its first
                // value.
                if (traker.vals.Count > 0)
                {
                    traker.vals[traker.vals.Count - 1] = newScore;
                }
                else
                {
                    traker.vals.Add(newScore);
                }
            }
            return JsonConvert.SerializeObject(traker);
        }

        /// <summary>
        /// Encode date separate by "-"
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private string _EncodeSessionDate(DateTime date)
        {
            // Day-month-year without zero padding, the form that _DecodeSessionDate reads back.
            return date.Day.ToString() + "-" + date.Month.ToString() + "-" + date.Year.ToString();
        }

        /// <summary>
        /// Decode date from date session
        /// </summary>
        /// <param name="encodeDate"></param>
        /// <returns></returns>
        private DateTime _DecodeSessionDate(string encodeDate)
        {
            // Accepts day-month-year with either "-" or "/" between the parts. Any other shape, a
            // null string or an unparseable part gives today's date, with no time part.
            try
            {
                string[] dateList = encodeDate.Split("-".ToCharArray());
                if (dateList.Count() == 3)
                {
                    return new DateTime(int.Parse(dateList[2]), int.Parse(dateList[1]), int.Parse(dateList[0]));
                }
                else
                {
                    dateList = encodeDate.Split("/".ToCharArray());
                    if (dateList.Count() == 3)
                    {
                        return new DateTime(int.Parse(dateList[2]), int.Parse(dateList[1]), int.Parse(dateList[0]));
                    }
                    return DateTime.Today;
                }
            }
            catch (Exception e)
            {
                return DateTime.Today;
            }
        }

        /// <summary>
        /// Get flashCard folder session tracker in database from json
        /// </summary>
        /// <param name="folderSessionTracker"></param>
        /// <returns></returns>
        private JsonStudySession _GetFlashCardFolderSessionTracker(string folderSessionTracker)
        {
            try
            {
                // A null JSON string yields an empty tracker dated today, so the first score
                // starts a new history.
                JsonStudySession result = new JsonStudySession();
                result.vals = new List<int>();
                result.date = _EncodeSessionDate(DateTime.Today);
                if (folderSessionTracker != null)
                {
                    result = JsonConvert.DeserializeObject<JsonStudySession>(folderSessionTracker);
                }
                return result;
            }
            catch (Exception e)
            {
                // Malformed JSON gives 35 zero days and no date. _DecodeSessionDate then reads the
                // missing date as today.
                return new JsonStudySession()
                {
                    //5 by 7 (week)
                    vals = new List<int>(new int[35])
                };
            }
        }

        /// <summary>
        /// Define if it is start/resume/end session
        /// </summary>
        /// <param name="flashCards"></param>
        /// <returns></returns>
        public SessionStatus DefineStatusRevision(FlashCardFolder folder, List<FlashCard> flashCards)
        {
            // Also stores the score on the folder and records the folder and cards for later
            // saving. Every card Id must be unique, or ToDictionary throws.
            SessionStatus sessionStatus = SessionStatus.START;
            folder.SessionScore = GetFolderScore(flashCards);
            //First time we call this method so make reference FlashCard - KeyValue -> key = id
            if (_flashCardDictionnary == null)
            {
                // The first call builds the pending-save dictionary from these cards; later calls
                // upsert into it.
                _flashCardDictionnary = flashCards.ToDictionary(x => x.Id, x => x);
            }
            //Update FlashCard dictionnary reference
            else
            {
                _UpdateListFlashCardInDict(flashCards);
            }
            _currentFlashCardFolder = folder;

            int inSessionFlashcard = flashCards.Where(f => f.SessionViewed == true).Count();
            int score = GetFolderScore(flashCards);
            // Checks run in this order. A zero score with nothing viewed is START. A score that
            // rounds to 100 is END. Otherwise the session is RESUME while the viewed count differs
            // from SessionCurrentCount, and END_SESSION when they match. For example, 6 viewed of
            // 15 at score 30 is RESUME, and 15 of 15 is END_SESSION.
            if (folder.SessionScore == 0 && inSessionFlashcard == 0)
            {
                sessionStatus = SessionStatus.START;
            }
            else if (score == 100)
            {
                sessionStatus = SessionStatus.END;
            }
            else if (folder.SessionCurrentCount != inSessionFlashcard)
            {
                sessionStatus = SessionStatus.RESUME;
            }
            else if (folder.SessionCurrentCount == inSessionFlashcard)
            {
                sessionStatus = SessionStatus.END_SESSION;
            }

            return sessionStatus;
        }

        /// <summary>
        /// Update folder and flashcards list for a new session
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="flashcards"></param>
        /// <returns></returns>
        public async Task<StudySessionDTO> StartNewSession(FlashCardFolder folder, List<FlashCard> flashcards)
        {

            // Every card becomes unviewed and is recorded for saving, so GetSessionFlashCards
            // below counts no viewed cards and uses the full SessionMaxCard.
            for (int i = 0; i < flashcards.Count; i++)
            {
                flashcards[i].SessionViewed = false;
                _UpdateFlashCardInDict(flashcards[i].Id, flashcards[i]);
            }

            folder.SessionCurrentLearnt = 0;
            int lastFolderIndex = folder.SessionIndex.Value;
            List<FlashCard> tmpFlashCards = GetSessionFlashCardsFromIndex(flashcards, ((int)folder.SessionIndex), false);

            // Moves SessionIndex forward until some card is due, trying at most ten indices. For
            // example, from index 3 with nothing due at 3 or 4 but cards due at 5, SessionIndex
            // becomes 5. If nothing is due at all, it ends at the old value + 10. The index is not
            // wrapped, because lookups apply % 10 themselves.
            while (tmpFlashCards.Count() == 0 && lastFolderIndex + 10 != folder.SessionIndex)
            {
                folder.SessionIndex++;
                tmpFlashCards = GetSessionFlashCardsFromIndex(flashcards, folder.SessionIndex.Value, false);
            }
            List<FlashCard> flashCardsToRevise = GetSessionFlashCards(folder, flashcards, false);
            // The actual number of cards chosen becomes the denominator of the progression
            // percentage in RegisterAnswer.
            folder.SessionCurrentCount = flashCardsToRevise.Count();
            // SessionAt gives the day under which _UpdateSessionScoreProgression records this
            // session's score.
            folder.SessionAt = DateTimeOffset.Now;

            // Tracker JSON without a "vals" key is dropped, so _GetFlashCardFolderSessionTracker
            // starts a fresh history instead of reading one with no list.
            if (folder.SessionTrackerJson != null && !folder.SessionTrackerJson.Contains("vals"))
            {
                folder.SessionTrackerJson = null;
            }
            _currentFlashCardFolder = folder;
            _flashCardSessionDictionnary = flashCardsToRevise.ToDictionary(x => x.Id, x => x);

            return await Task.FromResult(new StudySessionDTO()
            {
                flashCardFolder = folder,
                flashCards = flashcards,
                flashCardsToRevise = flashCardsToRevise
            });
        }

        public List<T> Shuffle<T>(List<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            // Shuffles in place from the end, swapping each position with the index returned by
            // Next(n + 1), the Fisher–Yates pattern. The same list object is returned.
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = ThreadSafeRandom.Instance.Next(n + 1);
                (list[n], list[k]) = (list[k], list[n]);
            }

            return list;
        }

        /// <summary>
        /// Get current week progression
        /// </summary>
        /// <param name="sessionTracker"></param>
        /// <returns></returns>
        public List<int> GetWeekProgression(JsonStudySession sessionTracker)
        {
            try
            {
                // Returns seven scores for the current week number, ordered by DayOfWeek from
                // Sunday (0) to Saturday (6). Days without data, and any exception, give 0.
                List<int> listscore = new List<int>(new int[7]);
                List<ScoreData> scoreLists = new List<ScoreData>();
                DateTime now = DateTime.Now;
                int actualWeekNumber = GetWeekNumber(now);

                scoreLists = DecodeSessionTracker(sessionTracker);

                if (scoreLists.Count() > 0)
                {
                    // Week numbers carry no year. With at most 35 tracker days, two entries with
                    // the same week number cannot fall a year apart.
                    var oneWeekData = scoreLists.Where(p => p.WeekNumber == actualWeekNumber);
                    if (oneWeekData != null)
                    {
                        listscore = GetListScoreOrderByWeekDays(oneWeekData);
                    }
                }
                return listscore;
            }
            catch (Exception e)
            {
                return new List<int>(new int[7]);
            }
        }

        /// <summary>
        /// Get previous week progression
        /// </summary>
        /// <param name="sessionTracker"></param>
        /// <returns></returns>
        public List<int> GetLastWeekProgression(JsonStudySession sessionTracker)
        {
            try
            {
                List<int> listscore = new List<int>(new int[7]);
                List<ScoreData> scoreLists = new List<ScoreData>();
                DateTime now = DateTime.Now;
                int actualWeekNumber = GetWeekNumber(now);
                // Week 1, or the 0 that GetWeekNumber can return, falls back to week 52.
                int lastWeekNumber = actualWeekNumber > 1 ? GetWeekNumber(now) - 1 : 52;

                scoreLists = DecodeSessionTracker(sessionTracker);

                if (scoreLists.Count() > 0)
                {
                    var oneWeekData = scoreLists.Where(p => p.WeekNumber == lastWeekNumber);
                    if (oneWeekData != null)
                    {
                        listscore = GetListScoreOrderByWeekDays(oneWeekData);
                    }
                }
                return listscore;
            }
            catch (Exception e)
            {
                return new List<int>(new int[7]);
            }

        }

        /// <summary>
        /// Get previous month progression
        /// </summary>
        /// <param name="sessionTracker"></param>
        /// <returns></returns>
        public List<int> GetLastMonthProgression(JsonStudySession sessionTracker)
        {
            try
            {
                // Returns five weekly averages for the month before the current one, with the
                // weeks taken from the Mondays of that month.
                List<int> listscore = new List<int>(new int[5]);
                List<ScoreData> scoreLists = new List<ScoreData>();
                DateTime date = DateTime.Now;
                // January maps to December of the previous year.
                int month = date.Month == 1 ? 12 : date.Month - 1;
                int year = date.Year;

                if (month == 12)
                {
                    //if current month is 1 we get previous december
                    year -= 1;
                }

                List<int> tempListMonth = GetPreviousMonthWeekNumbers(month, year);



                scoreLists = DecodeSessionTracker(sessionTracker);

                if (scoreLists.Count() > 0)
                {
                    listscore = GetListScoreOrderByMonthWeek(scoreLists, tempListMonth);
                }
                return listscore;
            }
            catch (Exception e)
            {
                return new List<int>(new int[5]);
            }
        }

        /// <summary>
        /// Get score of the week
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public List<int> GetListScoreOrderByWeekDays(IEnumerable<ScoreData> dataList)
        {
            // Builds one value per weekday from 0 to 6, taking the first matching entry or 0.
            // DecodeSessionTracker lists the newest entries first, so the newest entry wins if a
            // day repeats.
            List<int> result = new List<int>();
            for (int i = 0; i <= 6; i++)
            {
                var score = dataList.Where(p => p.DayOfWeek == i).FirstOrDefault();
                if (score != null)
                {
                    result.Add(score.Score);
                }
                else
                {
                    result.Add(0);
                }
            }
            return result;
        }
        public List<int> GetListScoreOrderByMonthWeek(IEnumerable<ScoreData> dataList, IEnumerable<int> weekList)
        {
            List<int> listscore = new List<int>();
            // For each requested week, averages the daily scores found for that week, or adds 0
            // when there are none. Zero days count in the average, and integer division truncates.
            // For example, 80, 0 and 40 give 120 / 3 = 40.
            var dataGroupByMonth = dataList.GroupBy(p => p.WeekNumber);
            if (dataGroupByMonth != null)
            {
                foreach (var weekNumber in weekList)
                {
                    var score = dataGroupByMonth.Where(p => p.Key == weekNumber).ToList();
                    if (score != null && score.Count() > 0)
                    {
                        foreach (var day in score)
                        {
                            //For one week
                            int temporayScore = 0;
                            foreach (var sc in day)
                            {
                                temporayScore += sc.Score;
                            }
                            if (temporayScore != 0)
                            {
                                temporayScore = temporayScore / day.Count();
                            }
                            listscore.Add(temporayScore);
                        }
                    }
                    else
                    {
                        listscore.Add(0);
                    }
                }
            }
            // The result always has exactly five values. A month with four Mondays is padded with
            // a trailing 0, and a longer list keeps its last five.
            if (listscore.Count() < 5)
            {
                var diff = 5 - listscore.Count();
                for (int i = 0; i < diff; i++)
                {
                    //Add value 0 equals to week number
                    listscore.Add(0);
                }

            }
            else
            {
                listscore = listscore.GetRange(Math.Max(0, listscore.Count() - 5), 5).ToList();
            }
            return listscore;
        }
        /// <summary>
        /// Get Month week numbers
        /// </summary>
        /// <param name="month"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        private List<int> GetPreviousMonthWeekNumbers(int month, int year)
        {
            // Lists the week numbers of every Monday in the given month, so four or five values.
            List<int> listOfWeek = new List<int>();
            DateTime dateTime = new DateTime(year, month, 1);
            var allMonday = Enumerable.Range(1, DateTime.DaysInMonth(dateTime.Year, dateTime.Month))
                      .Select(n => new DateTime(dateTime.Year, dateTime.Month, n))
                      .Where(d => d.DayOfWeek == DayOfWeek.Monday);

            foreach (var d in allMonday)
            {
                listOfWeek.Add(GetWeekNumber(d));
            }

            return listOfWeek;
        }

        /// <summary>
        /// Get week number from date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private int GetWeekNumber(DateTime date)
        {
            // Integer division with Sunday as 0. For example, day 1 on a Monday gives (1 - 1 + 10)
            // / 7 = 1, and day 1 on a Saturday gives (1 - 6 + 10) / 7 = 0. A Sunday falls into the
            // week of the Monday after it: day 7 on a Sunday gives 17 / 7 = 2, the same as the
            // Monday of day 8.
            return (date.DayOfYear - GetWeekday(date.DayOfWeek) + 10) / 7;
        }

        /// <summary>
        /// Return week day enum from int
        /// </summary>
        private int GetWeekday(DayOfWeek dayOfWeek)
        {
            // Sunday is 0 through Saturday 6, the System.DayOfWeek values.
            return (int)dayOfWeek;
        }

        #region Encode / Decode Score
        // Encode score data as dayofyear/year/score
        private string EncodeScoreDataToString(ScoreData scoreData, bool score = true)
        {
            // For example, day 45 with score 70 gives "45/<year>/70". With score false, the string
            // ends in the separator and has no score.
            string result = string.Empty;
            if (score)
            {
                result = scoreData.DayOfYear.ToString() + Separator + scoreData.Year.ToString() + Separator + scoreData.Score.ToString();
            }
            else
            {
                result = scoreData.DayOfYear.ToString() + Separator + scoreData.Year.ToString() + Separator;
            }

            return result;
        }
        private List<ScoreData> DecodeSessionTracker(JsonStudySession traker)
        {
            List<ScoreData> result = new List<ScoreData>();

            // The last value belongs to the tracker's date, and each earlier value to one day
            // before the one after it. For example, vals [10, 0, 50] gives 50 on that date, 0 the
            // day before and 10 two days before. Output is newest first.
            DateTime lastSessionDate = _DecodeSessionDate(traker.date);
            int tLength = traker.vals.Count;
            int index = 0;
            for (int i = tLength - 1; i >= 0; i--)
            {
                DateTime date = lastSessionDate.AddDays(-index);
                ScoreData data = new ScoreData();
                data.Score = traker.vals[i];
                data.DayOfYear = date.DayOfYear;
                data.Year = date.Year;
                data.Month = date.Month;
                data.DayOfWeek = GetWeekday(date.DayOfWeek);
                data.WeekNumber = this.GetWeekNumber(date);
                result.Add(data);
                index++;
            }
            return result;

        }
        private ScoreData UpdateDataScore(ScoreData scoreData)
        {
            // Rebuilds the month, weekday and week number from Year and DayOfYear. For example,
            // day 32 is the first of February, so Month becomes 2.
            DateTime theDate = new DateTime(scoreData.Year, 1, 1).AddDays(scoreData.DayOfYear - 1);
            scoreData.Month = theDate.Month;
            scoreData.DayOfWeek = GetWeekday(theDate.DayOfWeek);
            scoreData.WeekNumber = this.GetWeekNumber(theDate);
            return scoreData;
        }

        #endregion

        #endregion
    }
}
