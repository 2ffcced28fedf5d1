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

	}
}
