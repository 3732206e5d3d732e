/*
 * One transfer-company row: serial number, name, account and expected versus received funds as
 * doubles.
 */
namespace NordaVo.Models
{
    public class TransferCompanyInfo
    {
        public int SlNo { get; set; }
        public string CompanyName { get; set; }
        public string AccountNumber { get; set; }
        public double FundExpected { get; set; }
        public double FundReceived { get; set; }
    }
}
