namespace NordaVo.Models
{
    /// <summary>
    /// Beneficary details
    /// </summary>
    public class BeneficiaryDetails
    {
        /// <summary>
        /// Gets or sets the name of the primary beneficary.
        /// </summary>
        public string PrimaryBeneficiaryName { get; set; }
        /// <summary>
        /// Gets or sets the secondary benefictary flag.
        /// </summary>
        public string SecondaryBeneficaryFlag { get; set; }
        /// <summary>
        /// Gets or sets the line number of the text line.
        /// </summary>
        public int TextLineNumber { get; set; }
        /// <summary>
        /// Gets or sets the beneficiary text indicator index.
        /// </summary>
        public int BeneficiaryTextIndicator { get; set; }
    }
}
