/*
 * Filter set for transfer lists: a status string, several value lists, and a string map for
 * further named filters.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
	public class TransferFilters
	{
		public string TransferStatus { get; set; }
		public List<string> SearchFilterList { get; set; }
		public List<string> ClientNameList { get; set; }
		public List<string> PolicyNumberList { get; set; }
		public List<string> CompanyList { get; set; }
		public List<string> PolicyStatusList { get; set; }
		public Dictionary<string, string> MoreFilters { get; set; }
	}
}
