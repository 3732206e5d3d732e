/*
 * Holds one search hit: client name, policy number and product name.
 */
namespace NordaVo.Models
{
    public class SearchResult
    {
        public string ClientName { get; set; }
        public string PolicyNumber { get; set; }
        public string ProductName { get; set; }
    }
}
