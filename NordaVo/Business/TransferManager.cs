/*
 * Builds the transfer reports for the signed-in agent and the selected downline agent. Each public
 * method calls a private fetch helper, and each helper posts a request to one web service endpoint
 * through the inherited InvokeWebService. The public method then turns the reply into view data:
 * pie-chart slices and legend rows, per-transfer detail dictionaries, filter cells or search
 * cells. Every request carries the logged-in and downline encrypted user ids from
 * BusinessFacade.Instance. GetBaseFilters supplies the default prompt values whenever the caller
 * passes no filters. Failures and exceptions are logged and turned into an error response, null,
 * or an empty list, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NordaVo.Models;
using NordaVo.Utilities;
using Helpers = NordaVo.Utilities.Helpers;

namespace NordaVo.Business
{
    /// <summary>
    /// Turns transfer web-service replies into report, chart and filter data, and holds no state of
    /// its own between calls.
    /// </summary>
    public class TransferManager : BaseManager, ITransferManager
    {
        /// <summary>
        /// Sent as the search text when the caller passes blank text, so the search endpoint
        /// returns its default category lists instead of matches.
        /// </summary>
        private const string CATEGORY = "CATEGORY";

        /// <summary>
        /// Get the Transfer origin report
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResponse<Dictionary<string, object>>> GetNBTransferOriginReport()
        {
            // The same apology message is returned when the fetch fails, when it returns no
            // result, or when any step throws.
            var errorResponse = new ServiceResponse<Dictionary<string, object>>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                // The request carries only the base filters, so the chart always covers the
                // default age range for the agent's active agent numbers.
                var transferOriginReportData = await FetchNBTransferOriginReport();
                if (!transferOriginReportData.IsSuccess || transferOriginReportData.Result is null)
                    return errorResponse;

                // An empty transfer list still counts as success, with a single TotalTransfers
                // entry of 0 and no chart or legend keys.
                if (!transferOriginReportData.Result.TransferList.HasValidItem())
                    return new ServiceResponse<Dictionary<string, object>>
                    { IsSuccess = true, Result = new Dictionary<string, object> { { "TotalTransfers", 0 } } };

                // Groups the transfers by replaced company and orders the groups by transfer
                // count, largest first, so the later Take(5) keeps the five biggest companies.
                var transferCompanyGroupedDataList = transferOriginReportData.Result.TransferList.GroupBy(x => x.ReplacedCompany).
                    Select(g => new { Key = g.Key, Count = g.Count() }).OrderByDescending(x => x.Count).ToList();

                // Includes the transfers from blank and "Other" groups, so each company's
                // percentage is taken against every transfer.
                var totalTransfers = transferCompanyGroupedDataList.Sum(x => x.Count);
                // Holds the color index of the last top company, so the "Other Carriers" slice
                // gets the next color.
                int currentIndex = 0;
                // Running sum of the truncated company percentages, used to give the leftover
                // percentage to another slice so the pie adds up to 100.
                var totalValue = 0;
                var chartDataList = new List<ChartData>();
                var transferOriginDataList = new List<TransferOriginInfo>();

                // Blank or "Other" company names are left out of the named slices, and their
                // transfers are counted later under "Other Carriers".
                var companyList = transferCompanyGroupedDataList.Where(item => !string.IsNullOrWhiteSpace(item.Key) && item.Key != "Other");
                if (companyList.HasValidItem())
                {
                    // Keeps at most five named companies. Any groups beyond these five are counted
                    // later under "Other Carriers".
                    var topCompanyList = (companyList.Count() > 5 ? companyList.Take(5) : companyList).ToList();
                    foreach (var item in topCompanyList)
                    {
                        // GroupBy keys are unique, so this matches the item's position in the
                        // list: 0 for the largest company, 1 for the next.
                        currentIndex = topCompanyList.FindIndex(f => f.Key == item.Key);
                        var color = Helpers.GetRandomColor(currentIndex);
                        // Integer division truncates. For example, 2 of 3 transfers gives 200/3 =
                        // 66, not 66.67, which is why totalValue can fall short of 100.
                        var portionValue = item.Count * 100 / totalTransfers;
                        totalValue += portionValue;
                        // A single company with every transfer is drawn as two 50-point slices of
                        // the same color rather than one 100-point slice. totalValue still reaches
                        // 100, so no remainder is added later.
                        if (portionValue == 100)
                        {
                            chartDataList.Add(new ChartData(50, color, ""));
                            chartDataList.Add(new ChartData(50, color, ""));
                        }
                        else
                        {
                            chartDataList.Add(new ChartData(portionValue, color, ""));
                        }
                        // The legend row keeps the raw count and the same color as the company's
                        // slice, so the chart and the list match.
                        transferOriginDataList.Add(new TransferOriginInfo { CompanyName = item.Key, TransferCount = item.Count, IdentifierColor = color });
                    }

                    // Covers transfers outside the top five, plus those under blank or "Other"
                    // names.
                    var otherTransferCount = totalTransfers - topCompanyList.Sum(item => item.Count);
                    if (otherTransferCount > 0)
                    {
                        var otherColor = Helpers.GetRandomColor(++currentIndex);
                        // The leftover slice takes whatever the truncated company percentages did
                        // not use. For example, 66 + 20 leaves 14, so the slices total exactly
                        // 100.
                        var otherCarrierValue = 100 - totalValue;
                        chartDataList.Add(new ChartData(otherCarrierValue, otherColor, ""));
                        transferOriginDataList.Add(new TransferOriginInfo
                        { CompanyName = "Other Carriers", TransferCount = otherTransferCount, IdentifierColor = otherColor });
                    }
                    else if (totalValue < 100)
                    {
                        // With no "Other" transfers, the truncation remainder goes to the largest
                        // slice. For example, counts 2 and 1 give 66 + 33 = 99, so the first slice
                        // becomes 67.
                        var previousValue = chartDataList[0].Value;
                        var updatedValue = previousValue + 100 - totalValue;
                        chartDataList[0] = new ChartData(updatedValue, chartDataList[0].Color, "");
                    }
                }
                else
                {
                    // With no named company at all, every transfer is shown as one "Other
                    // Carriers" entry, drawn as two 50-point halves of the first color.
                    var otherCarrierColor = Helpers.GetRandomColor(0);
                    chartDataList.Add(new ChartData(50, otherCarrierColor, ""));
                    chartDataList.Add(new ChartData(50, otherCarrierColor, ""));
                    transferOriginDataList.Add(new TransferOriginInfo
                    { CompanyName = "Other Carriers", TransferCount = totalTransfers, IdentifierColor = otherCarrierColor });
                }

                // The dictionary keys are what callers read: the total count, the legend rows, and
                // the chart slices, in descending-count order with "Other Carriers" last.
                return new ServiceResponse<Dictionary<string, object>>
                {
                    IsSuccess = true,
                    Result = new Dictionary<string, object>
                    {
                        { "TotalTransfers", totalTransfers },
                        { "TransferOriginData", transferOriginDataList },
                        { "TransferOriginChartData", chartDataList }
                    }
                };
            }
            catch (Exception e)
            {
                // The exception is logged, and the caller sees only the generic error response.
                Logger.LogError(e);
                return errorResponse;
            }
        }

        /// <summary>
        /// Fetches one page of the transfer report and prepares each row for display. The rows are
        /// changed in place, and the same response object is returned.
        /// </summary>
        public async Task<ServiceResponse<TransferReportResponse>> GetNBTransferReport(TransferFilters filters, int pageIndex)
        {
            var errorResponse = new ServiceResponse<TransferReportResponse>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };
            try
            {
                // A null filters argument makes the fetch send the base filters instead of the
                // caller's selections.
                var transferReportResponse = await FetchNBTransferReport(filters, pageIndex);
                if (!transferReportResponse.IsSuccess || transferReportResponse.Result is null)
                    return errorResponse;
                // An empty page is returned unchanged, including whatever paging data the service
                // sent.
                if (!transferReportResponse.Result.TransferList.HasValidItem())
                    return transferReportResponse;

                transferReportResponse.Result.TransferList.ForEach(item =>
                {
                    // A blank multi-transfer count is shown as "1".
                    if (string.IsNullOrWhiteSpace(item.MultiTransferCount))
                        item.MultiTransferCount = "1";
                    // Only when comments exist are their contact dates formatted into CommentDate,
                    // and the separator is hidden on the last comment so the list ends without a
                    // trailing divider.
                    if (item.Comments.HasValidItem(true))
                    {
                        item.Comments.ForEach(a =>
                        {
                            a.CommentDate = a.ContactDate.ToDateString();
                        });
                        item.Comments.LastOrDefault()!.IsSeparatorHidden = true;
                    }
                    // Builds the sectioned detail dictionary each row needs for its detail view.
                    FillTransferDetailsDictionary(item);
                });
                return transferReportResponse;
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return errorResponse;
            }
        }

        /// <summary>
        /// Get transfer search filter list
        /// </summary>
        /// <returns>filters list</returns>
        public async Task<Dictionary<string, List<ItemCell>>> GetTransferCategoryFiltersList()
        {
            // Returns null on a failed or empty fetch and on any exception, so callers must
            // null-check. A successful call always contains both category keys, even when their
            // lists are empty.
            try
            {
                var categoryFilters = new Dictionary<string, List<ItemCell>>();
                // Called with no search text, so the request sends the CATEGORY constant and gets
                // the full policy status and company lists.
                var transferReportData = await FetchTransferSearchResults();
                if (!transferReportData.IsSuccess || transferReportData.Result is null)
                    return null;
                var policyStatusList = new List<ItemCell>();
                if (transferReportData.Result.PolicyStatusList.HasValidItem(true))
                {
                    transferReportData.Result.PolicyStatusList.ForEach(item =>
                    {
                        // Each policy status string becomes a filter cell of the more-filters
                        // type.
                        policyStatusList.Add(new(item, ItemCellType.MoreFilterCell));
                    });
                }
                categoryFilters.Add("POLICY STATUS", policyStatusList);
                var transferOriginList = new List<ItemCell>();
                if (transferReportData.Result.CompanyList.HasValidItem(true))
                {
                    transferReportData.Result.CompanyList.ForEach(item =>
                    {
                        // The company names here become the transfer origin options, built the
                        // same way as the status cells.
                        transferOriginList.Add(new(item, ItemCellType.MoreFilterCell));
                    });
                }
                categoryFilters.Add("TRANSFER ORIGIN", transferOriginList);
                return categoryFilters;
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return null;
            }
        }

        /// <summary>
        /// Performs search for transfer client name and policy numbers
        /// </summary>
        /// <param name="searchText">search text</param>
        /// <returns>List of filters</returns>
        public async Task<List<ItemCell>> GetTransferSearchResults(string searchText)
        {
            // Starts empty so that a failed call or an exception still returns an empty list
            // rather than null.
            List<ItemCell> filterList = [];
            try
            {
                var searchResults = await FetchTransferSearchResults(searchText);
                if (!searchResults.IsSuccess || searchResults.Result is null)
                    return filterList;
                // Client names come first, then policy numbers, in the order the service sends
                // them.
                var tempSearchData = new List<string>();
                if (searchResults.Result.ClientNameList.HasValidItem(true))
                    tempSearchData.AddRange(searchResults.Result.ClientNameList!);
                if (searchResults.Result.PolicyNumberList.HasValidItem(true))
                    tempSearchData.AddRange(searchResults.Result.PolicyNumberList!);
                tempSearchData.ForEach(item =>
                {
                    // Results from a typed search start selected. Results from the blank default
                    // query start unselected.
                    filterList.Add(new ItemCell { Text = item, IsSelected = !string.IsNullOrWhiteSpace(searchText) });
                });
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
            return filterList;
        }

        /// <summary>
        /// Get the applications policy details
        /// </summary>
        /// <param name="transferDetails">Transfer Information metadata</param>
        /// <returns>Policy details metadata</returns>
        public async Task<ServiceResponse<TransferPolicyDetailsResponse>> GetTransferPolicyDetails(TransferInfo transferDetails)
        {
            // Used only when an exception is thrown. A failed web-service reply is returned as
            // InvokeWebService gives it.
            var errorResponse = new ServiceResponse<TransferPolicyDetailsResponse>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };
            try
            {
                var serviceUrl = new ServiceUrlInfo
                {
                    Operation = ServiceType.GetTransferPolicyReport,
                    RequestType = WebServiceRequestType.Post,
                    UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                    WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
                };
                // Inforce policies are looked up by their admin policy number with type "Inforce".
                // Any other value, including null, is sent as "NewBusiness" with the regular
                // policy number.
                var requestData = new TransferPolicyDetailsRequest
                {
                    PolicyNumber = transferDetails.InforceNBPolicyType == "Inforce" ?
                    transferDetails.AdminPolicyNumber : transferDetails.PolicyNumber,
                    PolicyType = transferDetails.InforceNBPolicyType == "Inforce" ?
                        "Inforce" : "NewBusiness"
                };
                return await InvokeWebService<TransferPolicyDetailsResponse>(serviceUrl, "app-agent-newbusiness/v1/getpolicydetails", requestData);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return errorResponse;
            }
        }

        /// <summary>
        /// Default prompt values sent whenever no user filters are chosen: an age range from "0" to
        /// "180" and the active agent numbers joined with commas. The agent entry is null when the
        /// profile has no active agent numbers.
        /// </summary>
        public Dictionary<string, string> GetBaseFilters()
        {
            var baseFilters = new Dictionary<string, string>
            {
                { "TransferStartAge", "0" },
                { "TransferEndAge", "180" },
                { "WritingAgentNumber", BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers?.ToCommaSeparatedString() }
            };
            // A new dictionary is built on each call, so callers can add to it without affecting
            // later requests.
            return baseFilters;
        }

        #region Private Methods

        /// <summary>
        /// Invokes the Transfer policy origin report web service to get the deatils based on the categories
        /// </summary>
        /// <returns></returns>
        private async Task<ServiceResponse<TransferReportResponse>> FetchNBTransferOriginReport()
        {
            var serviceUrl = new ServiceUrlInfo
            {
                Operation = ServiceType.GetTransferOriginsReport,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            // No paging info is passed here, unlike the paged report request.
            var request = new TransferReportRequest(BusinessFacade.Instance.LoggedInAgentUserId, null);
            var baseFilters = GetBaseFilters();
            // Copies each base filter into the request's prompt key-values, keeping the same key
            // names.
            baseFilters.Keys.ToList().ForEach(key =>
            {
                request.PromptKeyValue!.Add(key, baseFilters[key]);
            });
            return await InvokeWebService<TransferReportResponse>(serviceUrl, "app-agentservices/newbusiness/gettransferoriginschartdata", request);
        }

        /// <summary>
        /// Invokes transfer report web service to get associate transfer details based on selected filters and pagination index
        /// </summary>
        /// <param name="filters">filter category metadata</param>
        /// <param name="pageIndex">page index</param>
        /// <returns>details list and pagination count metadata</returns>
        private async Task<ServiceResponse<TransferReportResponse>> FetchNBTransferReport(TransferFilters filters, int pageIndex)
        {
            var serviceUrl = new ServiceUrlInfo
            {
                Operation = ServiceType.GetTransferReport,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            // The page index is wrapped in the record set info so the service returns only that
            // page.
            var request = new TransferReportRequest(BusinessFacade.Instance.LoggedInAgentUserId, new RecordSetInfo { PageIndex = pageIndex });
            // Base filters are used only when no filters object is given. With filters, only the
            // caller's MoreFilters go into the prompt values, so the default age range and agent
            // numbers are not added.
            if (filters is null)
            {
                var baseFilters = GetBaseFilters();
                baseFilters.Keys.ToList().ForEach(key =>
                {
                    request.PromptKeyValue!.Add(key, baseFilters[key]);
                });
            }
            else
            {
                // The selected transfer status is sent as the report name.
                request.ReportName = filters.TransferStatus;
                request.SearchFilterList = filters.SearchFilterList;
                request.PolicyStatusList = filters.PolicyStatusList;
                request.CompanyList = filters.CompanyList;
                filters.MoreFilters.Keys.ToList().ForEach(key =>
                {
                    request.PromptKeyValue!.Add(key, filters.MoreFilters[key]);
                });
            }
            return await InvokeWebService<TransferReportResponse>(serviceUrl, "app-agentservices/newbusiness/gettransferagentreport", request);
        }

        /// <summary>
        /// Create metadata with specific directory for transfer details
        /// </summary>
        /// <param name="transferDetails">Tranfer details metadata</param>
        private void FillTransferDetailsDictionary(TransferInfo transferDetails)
        {
            // Replaces any existing detail dictionary on the row. Outer keys are the section
            // titles and inner keys are the field labels, kept in insertion order.
            transferDetails.TransferDetailsDict = new()
            {
                {
                    "Agent information",
                    new Dictionary<string, string>()
                    {
                        { "Received On", Helpers.ReplaceIfNull(transferDetails.ReceivedDate) },
                        { "Agency", transferDetails.AgencyName },
                        { "Agent", transferDetails.AgentName }
                    }
                },
                {
                    "Insured Details",
                    new Dictionary<string, string>()
                    {
                        { "Insured / Annuitant", transferDetails.InsuredOrAnnuitantName },
                        { "Policy #", transferDetails.PolicyNumber }
                    }
                },
                {
                    "Transfer Details",
                    new Dictionary<string, string>()
                    {
                        { "Transfer Status", transferDetails.TransferStatus },
                        { "Fund Expected", transferDetails.FundExpected },
                        { "Fund Received", transferDetails.FundReceived },
                        { "Fund Received On", Helpers.ReplaceIfNull(transferDetails.ReceivedDate) }
                    }
                },
                {
                    "Product Details",
                    new Dictionary<string, string>()
                    {
                        { "Product", transferDetails.ProductName },
                        { "AAP", transferDetails.AnticipatedAnnualPremium },
                        { "Transfer Company", transferDetails.ReplacedCompany },
                        { "Status", transferDetails.PolicyStatus },
                        { "LOB", transferDetails.LineOfBusiness },
                        { "Account #", transferDetails.AccountNumber },
                        { "Closed Reason", Helpers.ReplaceIfNull(transferDetails.ClosedReason) },
                        { "Closed Date", Helpers.ReplaceIfNull(transferDetails.DateClosed) }
                    }
                }
            };
        }

        /// <summary>
        /// Calls Web service to fetch association transfer client name and policy number list
        /// </summary>
        /// <param name="searchText">Search Text (empty displays default list)</param>
        /// <returns>Response metadata (success, error, result)</returns>
        private async Task<ServiceResponse<TransferFilters>> FetchTransferSearchResults(string searchText = "")
        {
            var serviceUrl = new ServiceUrlInfo
            {
                Operation = ServiceType.GetTransferSearchResults,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };
            // Blank or whitespace search text is replaced with the CATEGORY constant, so the same
            // endpoint serves both the filter lists and the text search.
            var request = new SearchFilterRequest(string.IsNullOrWhiteSpace(searchText) ? CATEGORY : searchText);
            return await InvokeWebService<TransferFilters>(serviceUrl, "app-agentservices/newbusiness/getsearchtransferreport", request);
        }

        #endregion
    }
}
