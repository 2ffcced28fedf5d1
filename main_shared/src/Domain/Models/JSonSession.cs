/*
 * Holds one parsed session: its id and the documents read from it.
 */
using System.Collections.Generic;

namespace main_shared.Domain.Models
{
	public class JSonSession
	{
		public short IDSession { get; set; }
		public List<JsonDocument> documents { get; set; }
	}
}
