/*
 * Holds one policy's summary for a list. IsInactivePolicy and StatusTagColorSet are stored values,
 * not derived from PolicyStatus, so callers must set them together. The two dates are
 * non-nullable, so an unset date reads as DateTime.MinValue.
 */
using System;
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class InforcePolicyInformation
    {
        public string PolicyNumber { get; set; }
        public string PolicyStatus { get; set; }
        public string ProductLine { get; set; }
        public string ProductClass { get; set; }
        public string ProductName { get; set; }
        public string ProductCode { get; set; }
        public string SystemCode { get; set; }
        public string CompanyCode { get; set; }
        public string InsuredFullName { get; set; }
        public string OwnerFullName { get; set; }
        public DateTime PolicyIssueDate { get; set; }
        public DateTime LastStatusChangeDate { get; set; }
        public string PartyRole { get; set; }
        public string RestrictionCode { get; set; }
        public bool IsInactivePolicy { get; set; }
        public NameTagColorSet StatusTagColorSet { get; set; }
    }
}
