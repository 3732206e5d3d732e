namespace NordaVo.Models
{
    /// <summary>
    /// Delivery address details
    /// </summary>
    public class DeliveryAddressDetails : BaseModel
    {
        #region Private Variables
        /// <summary>
        /// Only the selection flags notify. IsAnnuityVisible and IsLifeVisible are plain and won't
        /// refresh a bound view if changed later.
        /// </summary>
        private bool isAnnuitySelected;
        private bool isLifeSelected;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the name of the address owner.
        /// </summary>
        public string AddressOwner { get; set; }
        /// <summary>
        /// Gets or sets the mailing option identifier.
        /// </summary>
        public string MailingOptionId { get; set; }
        /// <summary>
        /// Gets or sets the full address.
        /// </summary>
        public string FullAddress { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is annuity visible.
        /// </summary>
        public bool IsAnnuityVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is life visible.
        /// </summary>
        public bool IsLifeVisible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is annuity selected.
        /// </summary>
        public bool IsAnnuitySelected
        {
            get => isAnnuitySelected;
            set
            {
                // The annuity and life selections are independent; setting one never clears the
                // other.
                isAnnuitySelected = value;
                OnPropertyChanged(nameof(IsAnnuitySelected));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is life selected.
        /// </summary>
        public bool IsLifeSelected
        {
            get => isLifeSelected;
            set
            {
                isLifeSelected = value;
                // Raised on every set, even for an unchanged value.
                OnPropertyChanged(nameof(IsLifeSelected));
            }
        } 
        #endregion
    }
}
