/*
 * Declares the asynchronous contract for flashcard quiz and revision work, keyed mostly by a
 * folder id string and sometimes by a flashcard id. The quiz members list a folder's cards, mark a
 * card revised or not revised, read a score and reset the quiz. The revision members record good
 * or bad answers, start and end a session, and read or set a per-session card limit. Three members
 * return weekly progress as sequences of integers.
 */
using main_shared.ModelsDTO.Revision;
using System;
using System.Collections.Generic;
using main_shared.ModelsDTO.Attributes;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedFlashCardRevisionService 
    { 
           Task<IEnumerable<FlashCardRevisionDTO>> GetFlashCardsForAQuizTest(string folderId);
        Task<bool> UpdateFlashCardForQuizStatusToRevised(string flashcardId);
        Task<bool> UpdateFlashCardForQuizStatusToNotRevised(string flashcardId);
        Task<QuizScoreDTO> GetFlashCardFolderQuizScore(string folderId);
        Task<bool> ResetFlashCardQuizCompletely(string folderId);

        Task<bool> RegisterFlashCardForRevisionToGoodAnswer(string flashCardid);
        Task<bool> RegisterFlashCardForRevisionToBadAnswer(string flashCardid);
        Task<IEnumerable<FlashCardRevisionDTO>> StartFlashCardForRevisionSession(string folderId);
        Task<bool> EndFlashCardForRevisionSession(string folderId);
        /// <summary>
        /// The result is an int?, so null is a possible answer besides any count, and callers must
        /// handle it before using the value as a limit.
        /// </summary>
        Task<int?> GetMaxFlashCardForRevisionPerSession(string folderId);
        Task<StudyScoreDTO> GetFlashCardFolderStudyScore(string folderId);
        Task<bool> UpdateMaxFlashCardForRevisionPerSession(string folderId, int sessionMaxCard);

        Task<IEnumerable<int>> GetWeekProgressionOfAFlashCardFolderForRevision(string folderId);
        Task<IEnumerable<int>> GetLastWeekProgressionOfAFlashCardFolderForRevision(string folderId);
        Task<IEnumerable<int>> GetLast5WeekProgressionOfAFlashCardFolderForRevision(string folderId);

    
        // The revision steps under the names the app's quiz and study pages use; each gives a
        // result telling whether it went through
        Task<ServiceResult<bool>> ChangeLearnAndRevision(string folderId, string flashCardId, bool goodAnswer);
        Task<ServiceResult<bool>> RegisterRevision(string folderId, bool isQuiz);
        /// <summary>
        /// Unlike UpdateMaxFlashCardForRevisionPerSession, this takes an int?, so null can be
        /// passed as the per-session limit.
        /// </summary>
        Task<ServiceResult<bool>> SetFlashCardsForRevisionPerSession(string folderId, int? sessionMaxCard);
        Task<ServiceResult<DateTimeOffset?>> GetNotificationDay(string folderId);
        /// <summary>
        /// Takes a DateTime while GetNotificationDay returns a DateTimeOffset?, so the caller never
        /// supplies an offset.
        /// </summary>
        Task<ServiceResult<bool>> SetNotificationDay(string folderId, DateTime day);
    }

}
