/*
 * Data shapes for transfer reporting: per-company expected and received fund amounts, per-transfer
 * details, and per-origin transfer counts with an identifier colour. TransferDetails derives from
 * BaseModel and is the only class here that raises change notifications, and it does so only for
 * IsFirstItem.
 */
using System.Collections.Generic;
using Xamarin.Forms;
namespace NordaVo.Model
{
    public class TransferCompanyInfo
    {
        public int SlNo { get; set; }
        public string CompanyName { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// Amounts here are doubles, while TransferDetails keeps its expected and received amounts
        /// as strings.
        /// </summary>
        public double FundExpected { get; set; }
        public double FundReceived { get; set; }
    }

    public class TransferDetails:BaseModel
    {
        public string TransferCompany { get; set; }
        public string TransferInsuredName { get; set; }
        public string TransferStatus { get; set; }
        public string TransferDateReceived { get; set; }
        public string TransferAmtExpected { get; set; }
        public string TransferAmtReceived { get; set; }
        public Dictionary<string,string> TransferData { get; set; }
        bool isFirstItem;
        /// <summary>
        /// The setter always raises OnPropertyChanged("IsFirstItem"), even when the new value
        /// equals the old one. The other TransferDetails properties are auto-properties and raise
        /// nothing when changed.
        /// </summary>
        public bool IsFirstItem
        {
            get
            {
                return isFirstItem;
            }
            set
            {
                isFirstItem = value;
                OnPropertyChanged("IsFirstItem");
            }
        }
    }

    public class TransferOriginInfo
    {
        public string CompanyName { get; set; }
        public int TransferCount { get; set; }
        public Color IdentifierColor { get; set; }
    }
}
