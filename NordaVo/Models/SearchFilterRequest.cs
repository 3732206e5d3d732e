namespace NordaVo.Models
{
    /// <summary>
    /// Request body of a search that returns filter lists.
    /// </summary>
    public class SearchFilterRequest
    {
        /// <summary>
        /// Initializes a new instance with the text searched for.
        /// </summary>
        public SearchFilterRequest(string searchText)
        {
            SearchText = searchText;
        }

        /// <summary>
        /// Gets or sets the text searched for.
        /// </summary>
        public string SearchText { get; set; }
    }
}
