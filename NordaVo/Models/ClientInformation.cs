using System;
namespace NordaVo.Models
{
    /// <summary>
    /// Client information.
    /// </summary>
    public class ClientInformation
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the client identifier.
        /// </summary>
        public int ClientID { get; set; }
        /// <summary>
        /// Gets or sets the name of the client full.
        /// </summary>
        public string ClientFullName { get; set; }
        /// <summary>
        /// Gets or sets the first name of the client.
        /// </summary>
        public string ClientFirstName { get; set; }
        /// <summary>
        /// Gets or sets the last name of the client.
        /// </summary>
        public string ClientLastName { get; set; }
        /// <summary>
        /// Gets or sets the middle name of the client.
        /// </summary>
        public string ClientMiddleName { get; set; }
        /// <summary>
        /// Gets or sets the name of the client.
        /// </summary>
        public string ClientName { get; set; }
        /// <summary>
        /// Gets or sets the client role.
        /// </summary>
        public string ClientRole { get; set; }
        /// <summary>
        /// Gets or sets the client date of birth.
        /// </summary>
        public DateTime ClientDOB { get; set; }
        /// <summary>
        /// Gets or sets the client dob formatted.
        /// </summary>
        public string ClientDOBFormatted { get; set; }
        /// <summary>
        /// Gets or sets the client SSN fed tax identifier.
        /// </summary>
        public string ClientSsnFedTaxID { get; set; }
        /// <summary>
        /// Gets or sets the agent number.
        /// </summary>
        public string AgentNumber { get; set; }
        /// <summary>
        /// Gets or sets the day phone.
        /// </summary>
        public string DayPhone { get; set; }
        /// <summary>
        /// Gets or sets the evening phone.
        /// </summary>
        public string EveningPhone { get; set; }
        /// <summary>
        /// Gets or sets the cell phone.
        /// </summary>
        public string CellPhone { get; set; }
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Gets or sets the client full address.
        /// </summary>
        public string ClientFullAddress { get; set; }
        /// <summary>
        /// Gets or sets the client address line1.
        /// </summary>
        public string ClientAddressLine1 { get; set; }
        /// <summary>
        /// Gets or sets the client address line2.
        /// </summary>
        public string ClientAddressLine2 { get; set; }
        /// <summary>
        /// Gets or sets the client address line3.
        /// </summary>
        public string ClientAddressLine3 { get; set; }
        /// <summary>
        /// Gets or sets the client address line4.
        /// </summary>
        public string ClientAddressLine4 { get; set; }
        /// <summary>
        /// Gets or sets the client suit number.
        /// </summary>
        public string ClientSuitNumber { get; set; }
        /// <summary>
        /// Gets or sets the client po box.
        /// </summary>
        public string ClientPOBox { get; set; }
        /// <summary>
        /// Gets or sets the client city.
        /// </summary>
        public string ClientCity { get; set; }
        /// <summary>
        /// Gets or sets the client state.
        /// </summary>
        public string ClientState { get; set; }
        /// <summary>
        /// Gets or sets the client zip.
        /// </summary>
        public string ClientZip { get; set; }
        /// <summary>
        /// Gets or sets the client country.
        /// </summary>
        public string ClientCountry { get; set; }
        /// <summary>
        /// Gets or sets the type of the client.
        /// </summary>
        public string ClientType { get; set; }
        /// <summary>
        /// Gets or sets the party role.
        /// </summary>
        public string PartyRole { get; set; }
        /// <summary>
        /// Gets or sets the number of policies.
        /// </summary>
        public int PolicyCount { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is client dob available.
        /// </summary>
        public bool IsDOBAvailable => ClientDOB != DateTime.MinValue;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is client day phone available.
        /// </summary>
        public bool IsDayPhoneAvailable => !string.IsNullOrWhiteSpace(DayPhone);
        /// <summary>
        /// Gets or sets a value indicating whether this instance is client evening phone available.
        /// </summary>
        public bool IsEveningPhoneAvailable => !string.IsNullOrWhiteSpace(EveningPhone);
        /// <summary>
        /// Gets or sets a value indicating whether this instance is client cell phone available.
        /// </summary>
        public bool IsCellPhoneAvailable => !string.IsNullOrWhiteSpace(CellPhone);
        /// <summary>
        /// Gets or sets a value indicating whether this instance is client email available.
        /// </summary>
        public bool IsEmailAvailable => !string.IsNullOrWhiteSpace(Email); 
        #endregion
    }
}
