/*
 * One search hit: client name, policy number and product name.
 */
namespace NordaVo.Model
{
    public class SearchResult
    {
        public string ClientName { get; set; }
        public string PolicyNumber { get; set; }
        public string ProductName { get; set; }
    }
}
