/*
 * Builds the client and policy views for an agent's book of business: it fetches client and policy
 * rows from remote query services, merges repeated rows, and shapes them into paged lists, search
 * suggestions and detail key/value rows. Public methods call private fetchers. Each fetcher builds
 * a filter query string limited to the agent numbers from GetWritingAgentNumbers, encrypts it and
 * posts it through InvokeWebService. The rows that come back go through UpdateClientInfo or
 * UpdatePolicyRecord, which collapse repeats into one entry and join their party roles. User ids
 * and the agent profile are read from BusinessFacade.Instance on every call. The list and search
 * methods log exceptions and return an error response or null; the registration and paperless
 * lookups turn an unsuccessful response into false.
 */
using NordaVo.Data;
using NordaVo.Models;
using NordaVo.Utilities;
using static NordaVo.Utilities.Constants.PartyRole;
using static NordaVo.Utilities.Constants.Color;
using static NordaVo.Utilities.Constants.UI;

namespace NordaVo.Business
{
    public class ClientInformationManager : BaseManager, IClientInformationManager
    {
        #region Public Methods

        /// <summary>
        /// Returns one page of clients starting at startIndex. RecordCount is the raw row count
        /// from the service before merging, so it can be larger than ClientInfoList.Count when rows
        /// for the same client were merged or rows with blank names were dropped.
        /// </summary>
        public async Task<ServiceResponse<InforceClientListResponse>> GetClientInformation(Filters filters, int startIndex)
        {
            List<ClientInformation> clientInfoList;
            // Built up front so that the unsuccessful-response path and the exception path return
            // the same message, with IsSuccess left unset.
            var errorResponse = new ServiceResponse<InforceClientListResponse>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var response = await FetchClientInformation(filters, startIndex);

                if (!response.IsSuccess || response.Result == null)
                {
                    return errorResponse;
                }

                clientInfoList = new List<ClientInformation>();
                // A null list from the service counts as empty, which gives a successful response
                // with no clients and a RecordCount of 0.
                var clientInfolists = response.Result.ClientInfoList ?? new List<ClientInformation>();

                // Rows are merged in service order, which the query sorts by client last name. The
                // first row for a client becomes the kept record; later rows for the same client
                // can only add roles to it.
                clientInfolists.ForEach(item =>
                {
                    UpdateClientInfo(clientInfoList, item);
                });

                var clientResult = new InforceClientListResponse
                {
                    ClientInfoList = clientInfoList,
                    RecordCount = clientInfolists.Count
                };

                return new ServiceResponse<InforceClientListResponse>
                {
                    IsSuccess = true,
                    Result = clientResult
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Always asks for the first page (start 0, up to 20 rows) in search mode, so the pattern
        /// matches the text anywhere in insured name, owner name or policy number. Returns null
        /// when the call fails, finds no rows or throws. Otherwise it returns the raw rows under
        /// "PolicySummarySearchResult" and a "SearchResult" list whose element type depends on
        /// isGlobalSearch.
        /// </summary>
        public async Task<Dictionary<string, object>?> GetClientSearchResults(string searchText, bool isGlobalSearch = false)
        {
            try
            {
                var clientPolicyListResult = await FetchClientPolicyList(searchText, 0, true);

                if (!clientPolicyListResult.IsSuccess || clientPolicyListResult.Result == null || !clientPolicyListResult.Result.InforcePolicyList.HasValidItem())
                {
                    return null;
                }

                var results = new Dictionary<string, object>
                {
                    { "PolicySummarySearchResult", clientPolicyListResult.Result.InforcePolicyList }
                };

                // Global search yields one SearchResult for each pair of client name and policy
                // number. A name match adds only the matching name. A policy-number match adds
                // both the insured and the owner of that policy.
                if (isGlobalSearch)
                {
                    var searchResults = new List<SearchResult>();

                    clientPolicyListResult.Result.InforcePolicyList.ForEach(item =>
                    {
                        if (item.InsuredClientName.HasInexactNameMatch(searchText))
                        {
                            // The duplicate check uses name plus policy number. One person on two
                            // policies gives two entries, while a person who is both insured and
                            // owner of one policy gives one.
                            if (!searchResults.Any(c => c.ClientName == item.InsuredClientName && c.PolicyNumber == item.PolicyNumber))
                            {
                                searchResults.Add(new SearchResult { ClientName = item.InsuredClientName, PolicyNumber = item.PolicyNumber, ProductName = item.ProductClass });
                            }
                        }

                        if (item.OwnerClientName.HasInexactNameMatch(searchText))
                        {
                            if (!searchResults.Any(c => c.ClientName == item.OwnerClientName && c.PolicyNumber == item.PolicyNumber))
                            {
                                searchResults.Add(new SearchResult { ClientName = item.OwnerClientName, PolicyNumber = item.PolicyNumber, ProductName = item.ProductClass });
                            }
                        }

                        if (item.PolicyNumber.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!searchResults.Any(c => c.ClientName == item.InsuredClientName && c.PolicyNumber == item.PolicyNumber))
                            {
                                searchResults.Add(new SearchResult { ClientName = item.InsuredClientName, PolicyNumber = item.PolicyNumber, ProductName = item.ProductClass });
                            }

                            if (!searchResults.Any(c => c.ClientName == item.OwnerClientName && c.PolicyNumber == item.PolicyNumber))
                            {
                                searchResults.Add(new SearchResult { ClientName = item.OwnerClientName, PolicyNumber = item.PolicyNumber, ProductName = item.ProductClass });
                            }
                        }
                    });

                    // Entries pass through Distinct and are then ordered alphabetically by client
                    // name.
                    results.Add("SearchResult", searchResults.Distinct().OrderBy(item => item.ClientName).ToList());
                }
                else
                {
                    // Non-global search yields flat option cells deduplicated by text alone. A
                    // name that appears on several policies shows once, and a matching policy
                    // number becomes its own cell. Every cell starts selected.
                    var searchResults = new List<ItemCell>();

                    clientPolicyListResult.Result.InforcePolicyList.ForEach(item =>
                    {
                        if (item.InsuredClientName.HasInexactNameMatch(searchText))
                        {
                            if (!searchResults.Any(c => c.Text == item.InsuredClientName))
                            {
                                searchResults.Add(new ItemCell { Text = item.InsuredClientName, IsSelected = true, ItemCellType = ItemCellType.Options });
                            }
                        }

                        if (item.OwnerClientName.HasInexactNameMatch(searchText))
                        {
                            if (!searchResults.Any(c => c.Text == item.OwnerClientName))
                            {
                                searchResults.Add(new ItemCell { Text = item.OwnerClientName, IsSelected = true, ItemCellType = ItemCellType.Options });
                            }
                        }

                        // Policy numbers are checked with a case-insensitive substring test, while
                        // names use HasInexactNameMatch. The server already filtered the rows, so
                        // these checks decide which field of a row produced the hit.
                        if (item.PolicyNumber.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!searchResults.Any(c => c.Text == item.PolicyNumber))
                            {
                                searchResults.Add(new ItemCell { Text = item.PolicyNumber, IsSelected = true, ItemCellType = ItemCellType.Options });
                            }
                        }
                    });

                    results.Add("SearchResult", searchResults.Distinct().OrderBy(item => item.Text).ToList());
                }

                return results;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds label/value rows for a client's detail view. The relationship, registration and
        /// paperless rows carry fixed initial values here. Each contact row shows its value and is
        /// marked as a link only when its availability flag is set; otherwise it reads "Not on
        /// file".
        /// </summary>
        public List<KeyValueItem> GetClientInfoDetailsList(ClientInformation clientInfo)
        {
            var genericKeyValueItemList = new List<KeyValueItem>
            {
                new()
                {
                    Key = "Relationship with MELLELIA",
                    Value = "0 years"
                },
                new()
                {
                    Key = "Registered",
                    Value = string.Empty
                },
                new()
                {
                    Key = "Paperless",
                    Value = string.Empty
                },
                new()
                {
                    Key = "Day Phone",
                    Value = clientInfo.IsDayPhoneAvailable ? clientInfo.DayPhone : "Not on file",
                    IsLink = clientInfo.IsDayPhoneAvailable
                },
                new()
                {
                    Key = "Evening Phone",
                    Value = clientInfo.IsEveningPhoneAvailable ? clientInfo.EveningPhone : "Not on file",
                    IsLink = clientInfo.IsEveningPhoneAvailable
                },
                new()
                {
                    Key = "Cell Phone",
                    Value = clientInfo.IsCellPhoneAvailable ? clientInfo.CellPhone : "Not on file",
                    IsLink = clientInfo.IsCellPhoneAvailable
                },
                new()
                {
                    Key = "Email",
                    Value = clientInfo.IsEmailAvailable ? clientInfo.Email : "Not on file",
                    IsLink = clientInfo.IsEmailAvailable
                }
            };

            // Both rows are inserted at index 0, Age first and then Date of Birth, so the final
            // order is Date of Birth, Age, then the rows above.
            if (clientInfo.IsDOBAvailable)
            {
                // The year difference counts one year too many when this year's birthday is still
                // ahead. Example: born in August and today is a March 34 years later. The
                // difference gives 34, but today minus 34 years still falls before the August
                // birth date, so the age becomes 33.
                var age = DateTime.Now.Year - clientInfo.ClientDOB.Year;
                if (clientInfo.ClientDOB.Date > DateTime.Now.Date.AddYears(-age))
                {
                    age--;
                }

                genericKeyValueItemList.Insert(0,
                    new ()
                    {
                        Key = "Age",
                        Value = $"{age} years"
                    });

                genericKeyValueItemList.Insert(0,
                    new ()
                    {
                        Key = "Date of Birth",
                        Value = clientInfo.ClientDOBFormatted
                    });
            }

            return genericKeyValueItemList;
        }

        /// <summary>
        /// Result is a one-entry dictionary. Its key is the merged policy list for the client and
        /// its value says whether another page may exist. Rows are fetched by name at startIndex
        /// and then kept or dropped by UpdatePolicyRecord using name and date of birth.
        /// </summary>
        public async Task<ServiceResponse<Dictionary<List<InforcePolicyInformation>, bool>>> GetClientPolicyList(string clientName, DateTime clientDob, int startIndex)
        {
            List<InforcePolicyInformation> policyInfoList;

            var errorResponse = new ServiceResponse<Dictionary<List<InforcePolicyInformation>, bool>>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var response = await FetchClientPolicyList(clientName, startIndex);

                if (!response.IsSuccess || response.Result == null)
                {
                    return errorResponse;
                }

                policyInfoList = [];

                // No rows is still a success, with the flag set to false so that callers stop
                // asking for more pages.
                if (!response.Result.InforcePolicyList.HasValidItem())
                {
                    return new ServiceResponse<Dictionary<List<InforcePolicyInformation>, bool>>
                    {
                        IsSuccess = true,
                        Result = new Dictionary<List<InforcePolicyInformation>, bool>
                                {
                                    { policyInfoList, false }
                                }
                    };
                }

                response.Result.InforcePolicyList.ForEach(item =>
				{
					UpdatePolicyRecord(policyInfoList, item, clientName, clientDob);
				});

				// The service is asked for 20 rows per page, so a full page of raw rows is taken
				// as a sign that more may follow. The count is taken before filtering and merging,
				// so the flag can be true while fewer than 20 policies are returned. When the last
				// page holds exactly 20 rows, the next request comes back empty and takes the
				// branch above.
				var isMoreDataAvailableToLoad = response.Result.InforcePolicyList.Count == 20;
                var resultDictionary = new Dictionary<List<InforcePolicyInformation>, bool>
                        {
                            { policyInfoList, isMoreDataAvailableToLoad }
                        };

                return new ServiceResponse<Dictionary<List<InforcePolicyInformation>, bool>>
                {
                    IsSuccess = true,
                    Result = resultDictionary
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Copies the summary fields. The status is trimmed, and any status in
        /// DECEASED_TERMINATION_STATUS becomes "Deceased".
        /// </summary>
        public InforcePolicyInformation GetInforcePolicyInformation(InforcePolicySummary summary)
        {
            var policyStatus = summary.PolicyStatus?.Trim();

            var isTerminationPolicy = TERMINATION_STATUS.Contains(policyStatus);
            if (DECEASED_TERMINATION_STATUS.Contains(policyStatus))
            {
                policyStatus = "Deceased";
            }

            var inforceInformation = new InforcePolicyInformation
            {
                PolicyNumber = summary.PolicyNumber,
                SystemCode = summary.SystemCode,
                ProductClass = summary.ProductClass,
                ProductCode = summary.ProductCode,
                ProductName = summary.ProductName,
                ProductLine = summary.ProductLine,
                CompanyCode = summary.CompanyCode,
                RestrictionCode = summary.RestrictionCode,
                PolicyIssueDate = summary.PolicyIssueDate,
                LastStatusChangeDate = summary.LastStatusChangeDate,
                PolicyStatus = policyStatus
            };

            return inforceInformation;
        }

        /// <summary>
        /// Sets only the keys present in the map; every other field keeps its default. Date strings
        /// are parsed with ToDate. Unlike the summary overload, PolicyStatus is copied as given,
        /// with no trim and no "Deceased" mapping.
        /// </summary>
        public InforcePolicyInformation GetInforcePolicyInformation(Dictionary<string, string> parameterDict)
        {
            var inforceInformation = new InforcePolicyInformation();

            if (parameterDict.ContainsKey("PolicyNumber"))
            {
                inforceInformation.PolicyNumber = parameterDict["PolicyNumber"];
            }

            if (parameterDict.ContainsKey("SystemCode"))
            {
                inforceInformation.SystemCode = parameterDict["SystemCode"];
            }

            if (parameterDict.ContainsKey("ProductCode"))
            {
                inforceInformation.ProductCode = parameterDict["ProductCode"];
            }

            if (parameterDict.ContainsKey("ProductLine"))
            {
                inforceInformation.ProductLine = parameterDict["ProductLine"];
            }

            if (parameterDict.ContainsKey("CompanyCode"))
            {
                inforceInformation.CompanyCode = parameterDict["CompanyCode"];
            }

            if (parameterDict.ContainsKey("RestrictionCode"))
            {
                inforceInformation.RestrictionCode = parameterDict["RestrictionCode"];
            }

            if (parameterDict.ContainsKey("PolicyStatus"))
            {
                inforceInformation.PolicyStatus = parameterDict["PolicyStatus"];
            }

            if (parameterDict.ContainsKey("PolicyIssueDate"))
            {
                inforceInformation.PolicyIssueDate = parameterDict["PolicyIssueDate"].ToDate();
            }

            if (parameterDict.ContainsKey("LastStatusChangeDate"))
            {
                inforceInformation.LastStatusChangeDate = parameterDict["LastStatusChangeDate"].ToDate();
            }

            return inforceInformation;
        }

        /// <summary>
        /// A GET request with the policy number in the request path. False means either not
        /// registered or an unsuccessful lookup. Exceptions from InvokeWebService are not caught
        /// here.
        /// </summary>
        public async Task<bool> GetRegistrationStatus(string policyNumber)
        {
            var urlInfo = new ServiceUrlInfo
            {
				Operation = ServiceType.MELLELIA_CORE_SERVICE,
				RequestType = WebServiceRequestType.GET,
				UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            string restService = $"app-agent-enterprise/v1/{policyNumber}/getpolicyregistration";
            var response = await InvokeWebService<bool>(urlInfo, restService);
            return response.IsSuccess ? response.Result : false;
        }

        /// <summary>
        /// Works the same way as GetRegistrationStatus, except that the policy number travels in a
        /// POST body instead of the path.
        /// </summary>
        public async Task<bool> GetPaperlessPreference(string policyNumber)
        {
            var urlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.MELLELIA_GET_PAPERLESS_PREFERENCE,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var paperlessPreferenceRequest = new
            {
                PolicyNumber = policyNumber
            };

            string restService = "app-agent-appservice/v1/getpaperlesspreference";

            var response = await InvokeWebService<bool>(urlInfo, restService, paperlessPreferenceRequest);
            return response.IsSuccess ? response.Result : false;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The base query asks for 20 rows from startIndex, sorted by client last name ascending.
        /// It is limited to the writing agents and excludes rows with an empty full name. Optional
        /// filter clauses are appended to it, and the whole string is encrypted before it is
        /// posted.
        /// </summary>
        private async Task<ServiceResponse<InforceClientListResponse>> FetchClientInformation(Filters filters, int startIndex)
        {
            var urlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.MELLELIA_APP_CLIENT_INFORMATION,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            // Get Agent List Joined By comma
            var writingAgentNumbers = GetWritingAgentNumbers();

            // Set Condition Values
            var queryParam = $"$start_index={startIndex}&$count=20&$orderby=ClientLastName+ASC&$filter=\"AgentNumber\"+in+({writingAgentNumbers})+AND+\"ClientFullName\"!=''";

            // Get Filter Param
            var filterParam = GetClientFilterQueryParam(filters);

            // Create Encrypted Query 
            var fullQueryParam = $"{queryParam}{filterParam}&$format=JSON".Encrypt();

            var paramObject = new InforceClientListRequest
            {
                QueryParam = fullQueryParam
            };

            var response = await InvokeWebService<InforceClientListResponse>(urlInfo, "app-agent-enterprise/v1/denodo/CustomerNameSearch/views/CustomerNameSearch", paramObject);
            return response;
        }

        /// <summary>
        /// Each clause begins with "+AND+" so it can be appended directly after the base filter;
        /// null filters add nothing. Names are quote-escaped and single-quoted into an in-list.
        /// Dates are rewritten as MM-dd-yyyy, and "%3D" is the URL-encoded "=", so the two date
        /// clauses are inclusive &gt;= and &lt;= bounds on ClientDOB.
        /// </summary>
        private string GetClientFilterQueryParam(Filters? filters)
        {
            var queryParam = string.Empty;
            if(filters == null)
            {
                return queryParam;
            }

            if (filters.SearchFilter.HasValidItem())
            {
                var filteredValue = filters.SearchFilter.Select(name => Helpers.GetQuoteEscapedText(name)).ToList().ToCommaSeparatedString(true, "'");
                queryParam += $"+AND+\"ClientFullName\"+in+({filteredValue})";
            }

            if (filters.CategoryFilter.HasValidItem())
            {
                string searchFilterClientType = GetClientTypeFilterQueryParam(filters.CategoryFilter);
                queryParam += searchFilterClientType;
            }

            if (!string.IsNullOrWhiteSpace(filters.StartDate))
            {
                var formattedStartDate = filters.StartDate.ToDate().ToString("MM-dd-yyyy");
                queryParam += $"+AND+\"ClientDOB\"+>%3D+'{formattedStartDate}'";
            }

            if (!string.IsNullOrWhiteSpace(filters.EndDate))
            {
                var formattedEndDate = filters.EndDate.ToDate().ToString("MM-dd-yyyy");
                queryParam += $"+AND+\"ClientDOB\"+<%3D+'{formattedEndDate}'";
            }

            return queryParam;
        }

        /// <summary>
        /// Three or more selected categories add no role restriction. A single category maps to a
        /// role list plus a client type; 'C' is the type that AddCorporatePartyRole labels
        /// Corporate, and an unknown label adds nothing. Two owner categories drop the type check.
        /// Any pair not handled below leaves the clause empty.
        /// </summary>
        private string GetClientTypeFilterQueryParam(List<string> clientTypeFilter)
        {
            var queryParam = string.Empty;
            if (clientTypeFilter.Count >= 3)
            {
                return queryParam;
            }

            if (clientTypeFilter.Count == 1)
            {
                queryParam = clientTypeFilter[0] switch
                {
                    "Insured/Annuitant" => $"+AND+\"ClientRole\"+in+({CLIENT_ROLES_INSURED_ANNUITANT.ToCommaSeparatedString(true, "'")})+AND+\"ClientType\"='P'",
                    "Individual Owner" => $"+AND+\"ClientRole\"+in+({CLIENT_ROLES_OWNER.ToCommaSeparatedString(true,"'")})+AND+\"ClientType\"='P'",
                    "Corporate Owner" => $"+AND+\"ClientRole\"+in+({CLIENT_ROLES_OWNER.ToCommaSeparatedString(true,"'")})+AND+\"ClientType\"='C'",
                    _ => string.Empty,
                };

                return queryParam;
            }

            if (clientTypeFilter.Contains("Individual Owner") && clientTypeFilter.Contains("Corporate Owner"))
            {
                queryParam = $"+AND+\"ClientRole\"+in+({CLIENT_ROLES_OWNER.ToCommaSeparatedString(true, "'")})";
            }
            else if (clientTypeFilter.Contains("Individual Owner") && clientTypeFilter.Contains("Insured/Annuitant"))
            {
                queryParam = $"+AND+\"ClientRole\"+in+({CLIENT_ROLES.ToCommaSeparatedString(true, "'")})+AND+\"ClientType\"='P'";
            }
            else if (clientTypeFilter.Contains("Insured/Annuitant") && clientTypeFilter.Contains("Corporate Owner"))
            {
                // Insured persons and corporate owners need different client types, so the two
                // role/type groups are joined with OR inside one AND clause. The role codes are
                // the same ones GetClientpartyRoles maps.
                queryParam = "+AND+((\"ClientRole\"+in+('INS','OWN-INS')+AND+\"ClientType\"='P')+OR+(\"ClientRole\"+in+('OWN','OWN-INS')+AND+\"ClientType\"='C'))";
            }

            return queryParam;
        }

        /// <summary>
        /// Merges one row into the list. Rows are matched on formatted name, date of birth and
        /// SSN/tax id together. Rows whose formatted name is blank are dropped. Only the first row
        /// for a client gets its date and phone numbers formatted; later matching rows contribute
        /// only their role.
        /// </summary>
        private void UpdateClientInfo(List<ClientInformation> clientInfoList, ClientInformation clientInfo)
        {
            clientInfo.ClientName = Helpers.GetFormattedClientName(clientInfo);
            if (string.IsNullOrWhiteSpace(clientInfo.ClientName))
            {
                return;
            }
            // The role is computed before the duplicate check because both branches need it.
            clientInfo.PartyRole = GetClientpartyRoles(clientInfo);

            if (!clientInfoList.Any(c => c.ClientName == clientInfo.ClientName && c.ClientDOB == clientInfo.ClientDOB && c.ClientSsnFedTaxID == clientInfo.ClientSsnFedTaxID))
			{
				clientInfo.ClientDOBFormatted = clientInfo.ClientDOB.ToDateString();
				clientInfo.DayPhone = clientInfo.DayPhone.ToPhoneNumberFormat();
				clientInfo.EveningPhone = clientInfo.EveningPhone.ToPhoneNumberFormat();
				clientInfo.CellPhone = clientInfo.CellPhone.ToPhoneNumberFormat();
				clientInfoList.Add(clientInfo);
			}
			else
			{
				var existingRecord = clientInfoList.FirstOrDefault(c => c.ClientName == clientInfo.ClientName && c.ClientDOB == clientInfo.ClientDOB && c.ClientSsnFedTaxID == clientInfo.ClientSsnFedTaxID);
                // A role that contains a comma already names both roles, so it is left as is.
                // Otherwise: existing "Insured" plus incoming "Owner" becomes "Insured, Owner"; an
                // incoming combined role replaces the existing one; an identical incoming role
                // changes nothing.
                if (existingRecord.PartyRole.Contains(','))
                {
                    return;
                }
                if (clientInfo.PartyRole.Contains(','))
				{
					existingRecord.PartyRole = clientInfo.PartyRole;
				}
                else if (existingRecord.PartyRole != clientInfo.PartyRole)
                {
                    existingRecord.PartyRole = $"{existingRecord.PartyRole}, {clientInfo.PartyRole}";
                }
            }
        }

        /// <summary>
        /// Maps the role code to a label, giving an empty label for an unknown code. A combined
        /// label is split at the comma, the Corporate prefix is applied to each half, and the
        /// halves are rejoined. For type "C" and "OWN-INS" the result is "Corporate Insured,
        /// Corporate Owner".
        /// </summary>
        private string GetClientpartyRoles(ClientInformation clientInfo)
        {
            var clientParty = clientInfo.ClientRole switch
            {
                "INS" => "Insured",
                "OWN" => "Owner",
                "OWN-INS" => "Insured, Owner",
                _ => string.Empty,
            };

            if (!clientParty.Contains(','))
            {
                return AddCorporatePartyRole(clientInfo.ClientType, clientParty);
            }

            var roles = clientParty.Split(',').ToList();
            return $"{AddCorporatePartyRole(clientInfo.ClientType, roles[0])}, {AddCorporatePartyRole(clientInfo.ClientType, roles[1])}";
        }

        /// <summary>
        /// The Trim removes the stray space when there is no prefix or the role starts with a
        /// space. ("C", "Owner") gives "Corporate Owner", ("P", " Owner") gives "Owner", and ("C",
        /// "") gives "Corporate".
        /// </summary>
        private string AddCorporatePartyRole(string clientType, string partyRole)
        {
            return $"{(clientType == "C" ? "Corporate" : string.Empty)} {partyRole}".Trim();
        }

        /// <summary>
        /// Search mode ignores startIndex, returns the first 20 rows with no sort order, and wraps
        /// the text as %text% against insured name, owner name and policy number. Normal mode pages
        /// from startIndex, sorts by policy number descending and matches only the two names. Both
        /// modes quote-escape and URL-encode the text, limit rows to the writing agents and encrypt
        /// the full query.
        /// </summary>
        private async Task<ServiceResponse<InforcePolicyListResponse>> FetchClientPolicyList(string searchItem, int startIndex, bool isSearch = false)
        {
            var urlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.MELLELIA_APP_CUSTOMER_POLICY_SEARCH,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            // Check if it contains Quote in the Owner or Insured Name
            var quoteEscapedName = Helpers.GetQuoteEscapedText(searchItem);

            // Get Agent List Joined By comma
            var writingAgentNumbers = GetWritingAgentNumbers();

            string condition = string.Empty;

			if (isSearch)
            {
                var searchPattern = $"%{quoteEscapedName}%".UrlEncode();
                var onlyInsuredOwnerCheck = $"$start_index=0&$count=20&$filter=(\"InsuredClientName\"+like+'{searchPattern}'+OR+\"OwnerClientName\"+like+'{searchPattern}'+OR+\"PolicyNumber\"+like+'{searchPattern}')+AND+\"AgentNumber\"+in+({writingAgentNumbers})";
                condition += onlyInsuredOwnerCheck;
			}
            else
            {
                // Spaces become "%" with no wildcard added at the ends. "Ann Lee" becomes
                // "Ann%Lee", which matches "Ann Marie Lee" but not "Jo Ann Lee".
                var namePattern = quoteEscapedName.Replace(" ", "%").UrlEncode();
                var noralSearchCondition = $"$start_index={startIndex}&$count=20&$orderby=PolicyNumber+DESC&$filter=(\"InsuredClientName\"+like+'{namePattern}'+OR+\"OwnerClientName\"+like+'{namePattern}')+AND+\"AgentNumber\"+in+({writingAgentNumbers})";
                condition += noralSearchCondition;
            }

            var fullParamString = $"{condition}&$format=JSON".Encrypt();

            var paramObject = new InforceClientListRequest
            {
                QueryParam = fullParamString
            };

            var response = await InvokeWebService<InforcePolicyListResponse>(urlInfo, "app-agent-enterprise/v1/denodo/CustomerNamePolicySearch/views/CustomerNamePolicySearch", paramObject);
            return response;
        }

		/// <summary>
		/// Keeps a row only when clientName and the date part of clientDob exactly match the row's
		/// owner or insured. When the current user id is "AGENTDEMO" in any letter case, every row
		/// is kept. Rows with a policy number already in the list merge their roles the same way
		/// UpdateClientInfo does.
		/// </summary>
		private void UpdatePolicyRecord(List<InforcePolicyInformation> policyInfoList, InforcePolicySummary item, string clientName, DateTime clientDob)
		{
			var isOwner = clientName == item.OwnerClientName && clientDob.Date == item.OwnerClientDOB.Date;
			var isInsured = clientName == item.InsuredClientName && clientDob.Date == item.InsuredClientDOB.Date;

            if (!isOwner && !isInsured)
            {
                if (BusinessFacade.Instance.CurrentAgentUserId.ToUpper() != "AGENTDEMO")
                {
                    return;
                }
            }

            var policyRoles = GetPolicyRoles(item, clientName);

			if (policyInfoList.Any(p => p.PolicyNumber == item.PolicyNumber))
			{
				var existingPolicy = policyInfoList.FirstOrDefault(p => p.PolicyNumber == item.PolicyNumber);
                if (existingPolicy.PartyRole.Contains(','))
                {
                    return;
                }
                if (policyRoles.Contains(','))
                {
                    existingPolicy.PartyRole = policyRoles;
                }
                else if (existingPolicy.PartyRole != policyRoles)
                {
                    existingPolicy.PartyRole = $"{existingPolicy.PartyRole}, {policyRoles}";
                }
            }
			else
			{
				var policyStatus = item.PolicyStatus?.Trim();
				// The termination check uses the trimmed service status before the "Deceased"
				// replacement. A deceased status therefore gets inactive styling only if it is
				// also in TERMINATION_STATUS.
				var isTerminationPolicy = TERMINATION_STATUS.Contains(policyStatus);

				if (DECEASED_TERMINATION_STATUS.Contains(policyStatus))
				{
					policyStatus = "Deceased";
				}

				// The inactive flag also chooses between the inactive and active tag color sets.
				var statustagColorSet = isTerminationPolicy ? INACTIVE_POLICY_TAG_COLOR_SET : ACTIVE_POLICY_TAG_COLOR_SET;

				policyInfoList.Add(new InforcePolicyInformation
				{
					PolicyNumber = item.PolicyNumber,
					ProductClass = item.ProductClass,
					ProductName = item.ProductName,
					ProductCode = item.ProductCode,
					SystemCode = item.SystemCode,
					CompanyCode = item.CompanyCode,
					OwnerFullName = item.OwnerClientName,
					InsuredFullName = item.InsuredClientName,
					RestrictionCode = item.RestrictionCode,
					PolicyIssueDate = item.PolicyIssueDate,
					LastStatusChangeDate = item.LastStatusChangeDate,
					PartyRole = policyRoles,
					PolicyStatus = policyStatus,
					IsInactivePolicy = isTerminationPolicy,
					StatusTagColorSet = statustagColorSet,
                    ProductLine = item.ProductLine
				});
			}
		}

        /// <summary>
        /// Matches by name only, not by date of birth. The insured role is labeled "Annuitant" when
        /// SystemCode is "LSWVTG". An insured-only match builds "Insured, " and the trims leave
        /// "Insured"; an owner-only match gives "Owner"; no match gives an empty string. Under
        /// "AGENTDEMO" both roles are always present.
        /// </summary>
        private static string GetPolicyRoles(InforcePolicySummary item, string clientName)
        {
            var owner = clientName == item.OwnerClientName || BusinessFacade.Instance.CurrentAgentUserId.ToUpper() == "AGENTDEMO" ? "Owner" : string.Empty;
            var insured =  clientName == item.InsuredClientName || BusinessFacade.Instance.CurrentAgentUserId.ToUpper() == "AGENTDEMO"  ? item.SystemCode == "LSWVTG" ? "Annuitant" :"Insured" : string.Empty;

            return $"{(string.IsNullOrWhiteSpace(insured) ? owner : $"{insured}, {owner}")}".Trim().Trim(',');
        }

        /// <summary>
        /// The agent numbers whose clients the queries ask for, quoted and joined by commas: the downline agents'
        /// while the agent acts for one of them, else the agent's own.
        /// </summary>
        private static string GetWritingAgentNumbers()
        {
            AgentProfileResponse profile = BusinessFacade.Instance.AgentProfile;
            // Downline numbers arrive as one comma-separated string. They are split, trimmed and
            // cleared of blank entries, and a null string gives an empty list.
            List<string> agentNumbers = string.IsNullOrWhiteSpace(BusinessFacade.Instance.DownlineAgentUserId)
                ? profile.ActiveAgentNumbers
                : (profile.DownlineAgentNumbers ?? string.Empty).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();
            return agentNumbers.ToCommaSeparatedString(true, "'");
        }
        #endregion Private Methods
    }
}
