/*
 * Declares the revision operations over a flash card folder and its cards: choosing the cards for
 * a session, starting a session, recording each answer, scoring a folder and reporting progress
 * per week or month from a JsonStudySession.
 */
using sync_shared.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using main_shared.ModelsDTO.Revision;
using leitner_shared;

namespace main_shared.Domain.Aggregations
{
    public interface ILeitnerAggregation
    {
        /// <summary>
        /// isNextSession defaults to false; the index-based call below takes only the card list and
        /// an index, without the folder.
        /// </summary>
        List<FlashCard> GetSessionFlashCards(FlashCardFolder folder, List<FlashCard> flashcards, bool isNextSession = false);
        List<FlashCard> GetSessionFlashCardsFromIndex(List<FlashCard> flashcards, int index, bool sessionIsDone = false);
        
        Task<StudySessionAnswerDTO> RegisterAnswer(FlashCardFolder flashCardFolder, string flashCardId, List<FlashCard> flashcards, bool correct);
        
        Task<StudySessionDTO> StartNewSession(FlashCardFolder folder, List<FlashCard> flashcards);
        int GetFolderScore(List<FlashCard> userFlashcards);
        Task SaveStatusInDB();

        /// <summary>
        /// Returns the folder and the card list together as a tuple.
        /// </summary>
        Task<(FlashCardFolder, List<FlashCard>)> InitRevisionFolder(FlashCardFolder folder, List<FlashCard> userFlashcards);
        SessionStatus DefineStatusRevision(FlashCardFolder folder, List<FlashCard> flashCards);

        List<T> Shuffle<T>(List<T> list);

        List<int> GetWeekProgression(JsonStudySession sessionTracker);

        List<int> GetLastWeekProgression(JsonStudySession sessionTracker);

        List<int> GetLastMonthProgression(JsonStudySession sessionTracker);
    }
}
