/*
 * Stores a postal address. Zipcode and ZipCode mirror each other: setting either one to a
 * non-blank value also copies it into the other, but only while the other is still blank.
 */
using System;

namespace NordaVo.Model
{
    public class Address
    {
		/// <summary>
		/// Two backing fields, one for each zip spelling, so either name can be filled from input.
		/// </summary>
		private string zipcode;
		private string zipCode;

        public string Type { get; set; }
        public string AddressId { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode
        {
            get
            {
                return zipcode;
            }
            set
            {
                zipcode = value;
                // Example with both fields empty: setting Zipcode to "12345" stores it, then sets
                // ZipCode. The ZipCode setter sees Zipcode is no longer blank and stops, so the
                // recursion ends after one hop. A blank value never clears the other field. Once
                // both are set, a later "67890" on one leaves the other at "12345".
                if (!string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(ZipCode))
                {
                    ZipCode = value;
                }
            }
        }
        public string ZipCode
        {
            get
            {
                return zipCode;
            }
            set
            {
                zipCode = value;
                if (!string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(Zipcode))
                {
                    Zipcode = value;
                }
            }
        }
        public string Country { get; set; }
        public string AddressIdentifier { get; set; }
        public string AddressType { get; set; }
        public string ZipPlusCode { get; set; }
        public string FullAddress { get; set; }
        public DateTime AddressStartDate { get; set; }
        /// <summary>
        /// Typed as object, so callers must check the runtime type before using it as a date.
        /// </summary>
        public object AddressEndDate { get; set; }
        public DateTime AddressUpdateDate { get; set; }
    }
}
