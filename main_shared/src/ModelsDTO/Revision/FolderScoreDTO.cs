namespace main_shared.ModelsDTO.Revision
{
	/// <summary>
	/// Folder revision scores, total and by card status.
	/// </summary>
	public class FolderScoreDTO
    {
        public float GlobalScore { get; set; }

        public float FinnishedScore { get; set; }

        public float InProgressScore { get; set; }

        public float PendingScore { get; set; }

        public float NoStatusScore { get; set; }

        /// <summary>
        /// The score of a folder none of whose items has a revision state yet.
        /// </summary>
        public static readonly FolderScoreDTO MissingScoreFolderScore = new FolderScoreDTO { NoStatusScore = 100 };

	}
}
