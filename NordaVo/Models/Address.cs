using System;
namespace NordaVo.Models
{
    /// <summary>
    /// Address class
    /// </summary>
    public class Address
    {
        /// <summary>
        /// The two zip spellings are separate fields. Each setter copies a non-blank value into the
        /// other only while the other is still blank.
        /// </summary>
        private string zipcode;
        private string zipCode;

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Gets or sets the address ID.
        /// </summary>
        public string AddressId { get; set; }
        /// <summary>
        /// Gets or sets the address line1.
        /// </summary>
        public string AddressLine1 { get; set; }
        /// <summary>
        /// Gets or sets the address line2.
        /// </summary>
        public string AddressLine2 { get; set; }
        /// <summary>
        /// Gets or sets the address line3.
        /// </summary>
        public string AddressLine3 { get; set; }
        /// <summary>
        /// Gets or sets the address line4.
        /// </summary>
        public string AddressLine4 { get; set; }
        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Gets or sets the zipcode.
        /// </summary>
        public string Zipcode
        {
            get => zipcode;
            set
            {
                // The field is stored before the cross-copy. The other setter then sees this one
                // as filled and doesn't copy back, so the pair never recurses.
                zipcode = value;
                // Later changes don't flow across. With Zipcode "12345" and ZipCode "67890",
                // setting Zipcode to "11111" leaves ZipCode at "67890". Blank or null values never
                // clear the other field.
                if (!string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(ZipCode))
                {
                    ZipCode = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the Zip code.
        /// </summary>
        public string ZipCode
        {
            get => zipCode;
            set
            {
                zipCode = value;
                if (!string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(Zipcode))
                {
                    Zipcode = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// Gets or sets the address identifier.
        /// </summary>
        public string AddressIdentifier { get; set; }
        /// <summary>
        /// Gets or sets the address type.
        /// </summary>
        public string AddressType { get; set; }
        /// <summary>
        /// Gets or sets the type of the zip plus code.
        /// </summary>
        public string ZipPlusCode { get; set; }
        /// <summary>
        /// Gets or sets the full address.
        /// </summary>
        public string FullAddress { get; set; }
        /// <summary>
        /// Gets or sets the address start date.
        /// </summary>
        public DateTime AddressStartDate { get; set; }
        /// <summary>
        /// Gets or sets the address end date.
        /// </summary>
        public object AddressEndDate { get; set; }
        /// <summary>
        /// Gets or sets the address update date.
        /// </summary>
        public DateTime AddressUpdateDate { get; set; }
    }
}
