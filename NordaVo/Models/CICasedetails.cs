/*
 * Models a paged, sorted case-details query and its result. The request's constructor sets paging
 * and sort defaults. The response returns a total count alongside the page of items and a separate
 * action-items list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class CICaseDetailsRequest
    {
        public string UserId { get; set; }
        public List<string> AgencyNumbers { get; set; }
        public List<string> AgentNumbers { get; set; }
        public Filters Filters { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public string SortExpression { get; set; }
        public string SortDirection { get; set; }

        /// <summary>
        /// PageIndex is left at 0. PageSize 20 and a Descending sort on CreatedDate apply unless
        /// the caller overrides them.
        /// </summary>
        public CICaseDetailsRequest()
        {
            PageSize = 20;
            SortExpression = "CreatedDate";
            SortDirection = "Descending";
        }
    }

    public class CICaseDetailsResponse
    {
        public int TotalCount { get; set; }
        public List<CaseDetailsItem> CaseDetailsList { get; set; }
        public List<CaseDetailsItem> CaseDetailsActionItemsList { get; set; }
    }

    public class CaseDetailsItem
    {
        public int CaseDetailsId { get; set; }
        public string PartyId { get; set; }
        public string PolicyNumber { get; set; }
        public string SystemCode { get; set; }
        public string CompanyCode { get; set; }
        public string AgentName { get; set; }
        public string CustomerName { get; set; }
        public string Category { get; set; }
        public string CallReason { get; set; }
        public string Description { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string CommissionImpact { get; set; }
        /// <summary>
        /// CaseDate is a non-nullable DateTime, so an absent value leaves DateTime.MinValue.
        /// </summary>
        public DateTime CaseDate { get; set; }
        public bool IsFollowUp { get; set; }
        public bool CovidFlag { get; set; }
    }
}
