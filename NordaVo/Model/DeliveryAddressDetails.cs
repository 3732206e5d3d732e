/*
 * Holds one delivery address with separate annuity and life choices. Both selection flags call
 * OnPropertyChanged, while the visibility flags are plain.
 */
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class DeliveryAddressDetails : BaseModel
    {
        public string AddressOwner { get; set; }
        public string MailingOptionId { get; set; }
        public string FullAddress { get; set; }
        /// <summary>
        /// The visibility flags do not notify, so changing them after binding is not seen through
        /// change notifications.
        /// </summary>
        public bool IsAnnuityVisible { get; set; }
        public bool IsLifeVisible { get; set; }

        private bool isAnnuitySelected;
        public bool IsAnnuitySelected
        {
            get
            {
                return isAnnuitySelected;
            }
            set
            {
                // Notifies on every assignment, even when the value is the same as before.
                isAnnuitySelected = value;
                OnPropertyChanged("IsAnnuitySelected");
            }
        }

        private bool isLifeSelected;
        public bool IsLifeSelected
        {
            get
            {
                return isLifeSelected;
            }
            set
            {
                isLifeSelected = value;
                OnPropertyChanged("IsLifeSelected");
            }
        }
    }
}
