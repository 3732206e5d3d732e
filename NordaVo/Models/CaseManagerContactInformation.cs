namespace NordaVo.Models
{
    /// <summary>
    /// Case manager contact info
    /// </summary>
    public class CaseManagerContactInformation
    {
        /// <summary>
        /// Gets or sets the case identifier.
        /// </summary>
        public int CaseID { get; set; }
        /// <summary>
        /// Gets or sets the case information.
        /// </summary>
        public string CaseInformation { get; set; }
    }
}
