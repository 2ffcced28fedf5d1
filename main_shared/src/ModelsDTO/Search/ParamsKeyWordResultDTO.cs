/*
 * Search result for one keyword: its mean score and color.
 */
using main_shared.ModelsDTO.Attributes;
using System;

namespace main_shared.ModelsDTO.Search
{
	public class ParamsKeyWordResultDTO
	{
		/// <summary>
		/// A new result starts at score 0 with RED until it is filled in.
		/// </summary>
		public ParamsKeyWordResultDTO()
		{
			Score = 0;
			Color = ColorResultType.RED;
		}

		// KeyWords mean score
		public Single Score { get; set; }

		public ColorResultType Color { get; set; }
	}
}
