namespace NordaVo.Models
{
    /// <summary>
    /// Key value item.
    /// </summary>
    public class KeyValueItem : BaseModel
    {
        private string keyValue;

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get => keyValue;
            set
            {
                keyValue = value;
                // Raised on every set. Only Value notifies; Key and IsLink don't refresh bound
                // views if changed later.
                OnPropertyChanged(nameof(Value));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is link.
        /// </summary>
        public bool IsLink { get; set; }
    }
}
