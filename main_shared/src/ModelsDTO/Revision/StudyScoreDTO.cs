/*
 * Study result: total folder count, score percentage as an int and number of good answers.
 */
using main_shared.Domain.Models;
using sync_shared.Domain.Models;

namespace main_shared.ModelsDTO.Revision
{
	public class StudyScoreDTO
	{
		public int TotalFolderCount { get; set; }

		public int ScorePercentage { get; set; }

		public int GoodAnswerCount { get; set; }

	}
}
