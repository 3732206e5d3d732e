/*
 * Holds one client's identity, contact and address fields. The Is...Available flags are computed
 * on each read and let the view hide missing values.
 */
using System;

namespace NordaVo.Model
{
    public class ClientInformation
    {
        public int ClientID { get; set; }
        
        public string ClientFullName { get; set; }
        
        public string ClientFirstName { get; set; }
        
        public string ClientLastName { get; set; }
        
        public string ClientMiddleName { get; set; }
        
        public string ClientName { get; set; }
        
        public string ClientRole { get; set; }
        
        public DateTime ClientDOB { get; set; }
        
        /// <summary>
        /// A separate display string, not computed from ClientDOB.
        /// </summary>
        public string ClientDOBFormatted { get; set; }
        
        public string ClientSsnFedTaxID { get; set; }
        
        public string AgentNumber { get; set; }
        
        public string DayPhone { get; set; }
        
        public string EveningPhone { get; set; }
        
        public string CellPhone { get; set; }
        
        public string Email { get; set; }
        
        public string ClientFullAddress { get; set; }
        
        public string ClientAddressLine1 { get; set; }
        
        public string ClientAddressLine2 { get; set; }
        
        public string ClientAddressLine3 { get; set; }
        
        public string ClientAddressLine4 { get; set; }
        
        public string ClientSuitNumber { get; set; }
        
        public string ClientPOBox { get; set; }
        
        public string ClientCity { get; set; }
        
        public string ClientState { get; set; }
        
        public string ClientZip { get; set; }
        
        public string ClientCountry { get; set; }
        
        public string ClientType { get; set; }

        public string PartyRole { get; set; }
        
        public int PolicyCount { get; set; }
        
        /// <summary>
        /// DateTime.MinValue marks "no date". Since default(DateTime) equals MinValue, a ClientDOB
        /// that was never set reads as unavailable.
        /// </summary>
        public bool IsDOBAvailable => ClientDOB != DateTime.MinValue;
        
        /// <summary>
        /// Null, empty and whitespace-only numbers count as missing. No placeholder text is checked
        /// here.
        /// </summary>
        public bool IsDayPhoneAvailable => !string.IsNullOrWhiteSpace(DayPhone);
        
        public bool IsEveningPhoneAvailable => !string.IsNullOrWhiteSpace(EveningPhone);
       
        public bool IsCellPhoneAvailable => !string.IsNullOrWhiteSpace(CellPhone);
        
        /// <summary>
        /// Same rule as the phone flags: any non-whitespace text counts as an available email.
        /// </summary>
        public bool IsEmailAvailable => !string.IsNullOrWhiteSpace(Email);
    }
}
