/*
 * Fetches the agent's incentive programmes, credit history and search matches from the incentives
 * service, and turns the raw figures into display strings keyed by label. GetIncentives builds one
 * IncentiveInfo per IncentiveDetail through UpdateIncentiveInfo. That method fills four
 * label-to-value dictionaries covering qualification percentages, quotas, earned credits and extra
 * notes, and which rows appear depends on flags such as IsPresidentsClub, IsCharimansClub and
 * IsEarningsRequirement. GetIncentiveCreditHistory formats a filtered, paged credit list, and
 * GetIncentiveDetailsSearchResults turns search hits into pre-selected ItemCell entries. Each
 * service call is addressed with the encrypted logged-in and downline IDs from
 * BusinessFacade.Instance.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Graphics;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business
{
    public class IncentivesManager : BaseManager, IIncentivesManager
    {
        /// <summary>
        /// These are caption keys for the display dictionaries; within each builder the keys stay
        /// distinct, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        private const string TOTAL = "Total";
        private const string BASE_TOTAL = "Base Total";
        private const string BASE = "Base";
        private const string BUSINESS = "Business";
        private const string BUSINESS_TOTAL = "Business Total";
        private const string TOTAL_CREDITS = "Total Credits";
        private const string LIFE_CREDITS = "Life Credits";
        private const string POLICY = "New Policies";
        private const string POLICIES = "Policies";
        private const string CURRENT = "Current New Policies";
        private const string EARNED_THIS_PERIOD = "Earned this period";

        /// <summary>
        /// Any failed or null response gives the generic error. Otherwise, IncentivesList is
        /// replaced with freshly built entries, and the same result object is returned inside a new
        /// success wrapper.
        /// </summary>
        public async Task<ServiceResponse<IncentivesResponse>> GetIncentives()
        {
            var errorResponse = new ServiceResponse<IncentivesResponse>() { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };

            try
            {
                var response = await FetchIncentives();

                if (!response.IsSuccess || response.Result == null)
                {
                    return errorResponse;
                }

                var incentiveInfoList = new List<IncentiveInfo>();
                // An item whose UpdateIncentiveInfo throws is logged and left out, so the list can
                // be shorter than IncentiveDetails. A null IncentiveDetails throws here and is
                // caught below as a general failure.
                response.Result.IncentiveDetails.ForEach(item =>
                {
                    UpdateIncentiveInfo(incentiveInfoList, item, response.Result.MidYearIncentiveFreezeFlag, response.Result.EndOfYearIncentiveFreezeFlag, response.Result.IncentiveFreezeValue);
                });

                response.Result.IncentivesList = incentiveInfoList;

                return new ServiceResponse<IncentivesResponse>() { IsSuccess = true, Result = response.Result };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Returns one page of credit history for the named programme; a null filter is sent as a
        /// default Filters object.
        /// </summary>
        public async Task<ServiceResponse<IncentiveDetailsResponse>> GetIncentiveCreditHistory(string incentiveName, Filters filters, int pageIndex)
        {
            var errorResponse = new ServiceResponse<IncentiveDetailsResponse>() { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };

            try
            {
                var serviceUrlInfo = new ServiceUrlInfo()
                {
                    Operation = ServiceType.IncentivesCreditInfo,
                    RequestType = WebServiceRequestType.POST,
                    UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                    WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
                };

                var request = new IncentiveDetailsRequest()
                {
                    AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
                    IncentiveProgramName = incentiveName,
                    Filter = filters ?? new Filters(),
                    PageIndex = pageIndex
                };

                var response = await InvokeWebService<IncentiveDetailsResponse>(serviceUrlInfo, "app-agent-incentives/v1/incentiveinfo", request);

                if (!response.IsSuccess || response.Result == null)
                {
                    return errorResponse;
                }

                // A missing history becomes an empty list, so the loop and the result stay
                // non-null. The client and policy block is flagged only when both the name and the
                // policy number are present.
                var incentiveCreditHistory = response.Result.IncentiveCreditHistory ?? [];
                incentiveCreditHistory.ForEach(item =>
                {
                    item.Credits = item.Credits.ToCommaNumberFormat();
                    item.HasClientPolicyInfo = !string.IsNullOrWhiteSpace(item.InsuredOrAnnuitantName) && !string.IsNullOrWhiteSpace(item.PolicyNumber);
                });

                // Only the history and the record count are copied into the new response; other
                // fields of the service result are dropped.
                var incentiveInfo = new IncentiveDetailsResponse() { IncentiveCreditHistory = incentiveCreditHistory, CountOfRecords = response.Result.CountOfRecords };

                return new ServiceResponse<IncentiveDetailsResponse>() { IsSuccess = true, Result = incentiveInfo };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Never returns null: failures, null results and exceptions all give an empty list.
        /// Customer names come before policy numbers, and every entry starts selected.
        /// </summary>
        public async Task<List<ItemCell>> GetIncentiveDetailsSearchResults(string searchText, string incentiveName)
        {
            var filterList = new List<ItemCell>();

            try
            {
                var response = await FetchIncentiveDetailsSearchResults(searchText, incentiveName);

                if (!response.IsSuccess || response.Result == null)
                {
                    return filterList;
                }

                var searchResultList = new List<string>();
                if (response.Result.CustomerNames.HasValidItem(true))
                    searchResultList.AddRange(response.Result.CustomerNames!);
                if (response.Result.PolicyNumbers.HasValidItem(true))
                    searchResultList.AddRange(response.Result.PolicyNumbers!);

                foreach (var item in searchResultList)
                {
                    filterList.Add(new ItemCell() { Text = item, IsSelected = true });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return filterList;
        }

        private async Task<ServiceResponse<IncentivesResponse>> FetchIncentives()
        {
            var serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.GetIncentives,
                RequestType = WebServiceRequestType.GET,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            // This is a GET with no body, so the agent is identified only through ServiceUrlInfo.
            return await InvokeWebService<IncentivesResponse>(serviceUrlInfo, "app-agent-incentives/v1/getIncentiveSumaryData", null);
        }

        /// <summary>
        /// Builds one IncentiveInfo and appends it to the list. The four builders run after the
        /// basic fields are set and read the programme flags from incentiveInfo itself. An
        /// exception is logged and the item is skipped, so one bad detail does not stop the others.
        /// </summary>
        private void UpdateIncentiveInfo(List<IncentiveInfo> incentiveInfoList, IncentiveDetail item, bool midYearIncentiveFreezeFlag, bool endOfYearIncentiveFreezeFlag, string freezeNote)
        {
            try
            {
                var incentiveInfo = new IncentiveInfo()
                {
                    IncentiveName = item.IncentiveProgramName,
                    IncentiveColor = Color.FromArgb("#3D9B35"), // GREEN - rgba(61, 155, 53, 1)
                    Target = item.Requirement.ToCommaNumberFormat(),
                    Achieved = item.TotalCredits.ToCommaNumberFormat()
                };

                incentiveInfo.IncentiveSummary = GetIncentiveQualificationData(incentiveInfo, item);
                incentiveInfo.QuotaInfo = GetIncentiveQuotaData(incentiveInfo, item);
                incentiveInfo.CreditsInfo = GetIncentiveCreditsData(incentiveInfo, item);
                incentiveInfo.CreditsAdditionalInfo = GetIncentiveAdditionalData(incentiveInfo, item);
                // IsCharimansClub programmes show the freeze note only when the mid-year flag is
                // set, and all others depend on the end-of-year flag; without the matching flag
                // the note is empty.
                incentiveInfo.FreezeNote = incentiveInfo.IsCharimansClub ? (midYearIncentiveFreezeFlag ? freezeNote : string.Empty) : (endOfYearIncentiveFreezeFlag ? freezeNote : string.Empty);
                incentiveInfoList.Add(incentiveInfo);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Returns the data as per the type of incentive - President's Club, Conference of Champions, Charimans Club
        /// </summary>
        private Dictionary<string, string> GetIncentiveQualificationData(IncentiveInfo incentiveInfo, IncentiveDetail item)
        {
            // President's Club and Conference of Champions label the headline row Total Credits;
            // every other programme labels it Base.
            var key = incentiveInfo.IsPresidentsClub || incentiveInfo.IsConferenceOfChampions ? TOTAL_CREDITS : BASE;
            var percentage = incentiveInfo.IsPresidentsClub ? Helpers.GetPercentage(item.TotalCredits, item.Requirement).ToString() : item.PercentageAchieved; // If it's President's Club then calculate the percentage else take it from result. 
            var dictionary = new Dictionary<string, string>() { { (key), percentage + " %" } };

            // A Life row is added for President's Club, for earnings-requirement programmes, and
            // for IsCharimansClub programmes that are IsNLFC or whose agent channel is NLFA.
            // President's Club labels this row Life Credits.
            if (incentiveInfo.IsPresidentsClub || incentiveInfo.IsEarningsRequirement || (incentiveInfo.IsCharimansClub && (incentiveInfo.IsNLFC || BusinessFacade.Instance.AgentProfile.DistributionChannel == "NLFA")))
            {
                var lifeKey = incentiveInfo.IsPresidentsClub ? LIFE_CREDITS : "Life";
                var lifePercentage = Helpers.GetPercentage(item.LifeCredits, item.LifeQuota);
                dictionary.Add((lifeKey), $"{lifePercentage} %");
            }

            if (incentiveInfo.IsCharimansClub)
            {
                dictionary.Add((BUSINESS), $"{item.BusinessPctAchieved} %");
            }

            // Earnings-requirement programmes get no policy row; all others show NewPolicyCount
            // measured against NewPolicyQuota.
            if (!incentiveInfo.IsEarningsRequirement)
            {
                var newPolicyPercentage = Helpers.GetPercentage(item.NewPolicyCount, item.NewPolicyQuota);
                dictionary.Add((POLICIES), $"{newPolicyPercentage} %");
            }

            return dictionary;
        }

        private Dictionary<string, string> GetIncentiveQuotaData(IncentiveInfo incentiveInfo, IncentiveDetail item)
        {
            // Mirrors the qualification rows with raw quotas: the same condition decides the Life
            // row, IsCharimansClub adds the business quota with null treated as an empty string,
            // and programmes without an earnings requirement add the policy quota.
            var key = incentiveInfo.IsCharimansClub ? BASE_TOTAL : TOTAL;
            var dictionary = new Dictionary<string, string>() { { key, item.Requirement.ToCommaNumberFormat() } };

            if (incentiveInfo.IsPresidentsClub || incentiveInfo.IsEarningsRequirement || (incentiveInfo.IsCharimansClub && (incentiveInfo.IsNLFC || BusinessFacade.Instance.AgentProfile.DistributionChannel == "NLFA")))
            {
                dictionary.Add(("Life"), item.LifeQuota.ToCommaNumberFormat());
            }

            if (incentiveInfo.IsCharimansClub)
            {
                dictionary.Add((BUSINESS_TOTAL), (item.BusinessQuotas ?? "").ToCommaNumberFormat());
            }

            if (!incentiveInfo.IsEarningsRequirement)
            {
                dictionary.Add((POLICY), item.NewPolicyQuota.ToCommaNumberFormat());
            }

            return dictionary;
        }

        private Dictionary<string, string> GetIncentiveCreditsData(IncentiveInfo incentiveInfo, IncentiveDetail item)
        {
            // Credit amounts use the rounded comma format, while the policy count below uses the
            // plain comma format.
            var dictionary = new Dictionary<string, string>()
            {
                { "Life", item.LifeCredits.ToCommaNumberFormatRounded() },
                { "Annuity", item.AnnuityCredits.ToCommaNumberFormatRounded() },
                { "PIP", item.PIPAnnuityCredits.ToCommaNumberFormatRounded() },
                { TOTAL, item.TotalCredits.ToCommaNumberFormatRounded() }
            };

            if (!incentiveInfo.IsEarningsRequirement)
            {
                dictionary.Add((CURRENT), item.NewPolicyCount.ToCommaNumberFormat());
            }

            return dictionary;
        }

        private Dictionary<string, string> GetIncentiveAdditionalData(IncentiveInfo incentiveInfo, IncentiveDetail item)
        {
            var dictionary = new Dictionary<string, string>();

            // The earned-amount row appears only for programme names that start with CIQ or
            // contain CASH 5X, both matched without regard to case.
            if ((!string.IsNullOrWhiteSpace(item.IncentiveProgramName) && item.IncentiveProgramName.StartsWith("CIQ", StringComparison.InvariantCultureIgnoreCase)) || item.IncentiveProgramName.Contains("CASH 5X", StringComparison.InvariantCultureIgnoreCase))
            {
                dictionary.Add((EARNED_THIS_PERIOD), item.EarnedthisPeriod.ToAmountFormat());
            }

            // This row is always added; a null start or end date leaves its side of the hyphen
            // empty.
            dictionary.Add("Qualification Period", $"{item?.ProgramStartDate?.ToDate().ToString("MMM dd, yyyy")}-{item?.ProgramEndDate?.ToDate().ToString("MMM dd, yyyy")}");

            return dictionary;
        }

        private async Task<ServiceResponse<CustomerPolicySearchResponse>> FetchIncentiveDetailsSearchResults(string searchText, string incentiveName)
        {
            var serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.IncentivesSearchResults,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            // The search covers the named programme across all of the agent's active agent
            // numbers.
            var request = new IncentiveDetailsSearchRequest()
            {
                AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
                IncentiveProgramName = incentiveName,
                SearchString = searchText
            };

            return await InvokeWebService<CustomerPolicySearchResponse>(serviceUrlInfo, "app-agent-incentives/v1/search", request);
        }
    }
}
