/*
 * Quiz result: total folder count, folder quiz score and number of good answers.
 */
using main_shared.Domain.Models;
using sync_shared.Domain.Models;

namespace main_shared.ModelsDTO.Revision
{
	public class QuizScoreDTO
	{
		public int TotalFolderCount { get; set; }

		public int FolderQuizScore { get; set; }

		public int GoodAnswerCount { get; set; }

	}
}
