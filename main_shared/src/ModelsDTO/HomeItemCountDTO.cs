/*
 * A count of home items of one optional type, flagged as deleted or recent.
 */
using main_shared.ModelsDTO.Attributes;

namespace main_shared.ModelsDTO
{
	public class HomeItemCountDTO
	{
		public HomeItemType? HomeTypeDef { get; set; }
		public bool Deleted { get; set; }
		public bool Recent { get; set; }
		public int Count { get; set; }
	}
}
