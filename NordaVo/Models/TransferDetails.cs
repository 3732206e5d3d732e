/*
 * Describes one transfer for display, with amounts and dates kept as strings and further fields in
 * a string dictionary.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class TransferDetails : BaseModel
    {
        public string TransferCompany { get; set; }

        public string TransferInsuredName { get; set; }
        public string TransferStatus { get; set; }
        public string TransferDateReceived { get; set; }
        public string TransferAmtExpected { get; set; }
        public string TransferAmtReceived { get; set; }

        private bool isFirstItem;
        public Dictionary<string, string> TransferData { get; set; }

        /// <summary>
        /// The setter raises OnPropertyChanged on every set, even when the value is unchanged; the
        /// other properties here raise no notification.
        /// </summary>
        public bool IsFirstItem
        {
            get => isFirstItem;
            set
            {
                isFirstItem = value;
                OnPropertyChanged(nameof(IsFirstItem));
            }
        }
    }
}
