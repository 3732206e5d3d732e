/*
 * Holds one beneficiary text line. The secondary flag is a string and the indicator is an int.
 */
namespace NordaVo.Model
{
    public class BeneficiaryDetails
    {
        public string PrimaryBeneficiaryName { get; set; }
        public string SecondaryBeneficaryFlag{ get; set; }
        public int TextLineNumber { get; set; }
        public int BeneficiaryTextIndicator { get; set; }
    }
}
