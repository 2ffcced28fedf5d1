/*
 * A named tag match with highlight boxes, a score and a result color, which can be sorted by
 * score.
 */
using main_shared.ModelsDTO.Attributes;
using System;
using System.Collections.Generic;

namespace main_shared.ModelsDTO.Search
{
	public class FoundTagWordsDTO : IComparable
	{
		public IList<HightlightDTO> Tags { get; set; }
		public float Score { get; set; }
		public string Name { get; set; }
		public ColorResultType Color { get; set; }

		/// <summary>
		/// Negated, so a sort puts the highest score first; an argument of another type makes the
		/// cast throw.
		/// </summary>
		public int CompareTo(object x)
		{
			FoundTagWordsDTO y = (FoundTagWordsDTO)x;
			return -this.Score.CompareTo(y.Score);
		}
	}
}
