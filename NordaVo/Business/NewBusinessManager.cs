/*
 * Builds the data behind an agent app's new-business screens. It calls the new-business web
 * services for policy lists, search filters, the case tracker, policy details, documents and
 * two-way case messages. Each result is then reshaped into display-ready fields such as formatted
 * dates, stage numbers, status images, colors and ordered label dictionaries. Public methods build
 * a ServiceUrlInfo from the logged-in agent held on BusinessFacade.Instance, pass it to
 * InvokeWebService, and then private helpers annotate the returned models in place. Most methods
 * that return a ServiceResponse catch exceptions, log them and return a generic error response
 * instead of throwing. For the AGENTDEMO user, requirements and messages are cached in
 * dictionaries on BusinessFacade.Instance, and posting a message or an upload changes that cache
 * instead of calling a service.
 */
using iText.IO.Image;
using iText.Kernel.Pdf;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business;

/// <summary>
/// The class keeps no instance state beyond constants. Everything shared, such as the agent
/// identity, the profile and the demo caches, lives on BusinessFacade.Instance, so each call reads
/// the current agent at the moment it runs, and demo-user calls change state that other methods
/// here read back later.
/// </summary>
public class NewBusinessManager : BaseManager, INewBusinessManager
{
    /// <summary>
    /// Sent as the SearchString whenever FetchNewBusinessSearchResults gets blank text.
    /// GetNBCategoryFiltersList relies on that default and reads the status, delivery and company
    /// code lists from the reply.
    /// </summary>
    private const string CATEGORY = "CATEGORY";
    /// <summary>
    /// Marks content as coming from this app. It is set as Source on demo messages, as
    /// SourceInfoName on outgoing messages, and as ApplicationName and a keyword on uploads.
    /// IsAgentMessage and GetMessageSenderText compare against it to decide that a message was
    /// written by an agent.
    /// </summary>
    private const string AGENT_PORTAL = "AgentPortal";
    /// <summary>
    /// Both suffixes start with a space because they are appended directly to the reply count, so a
    /// count of 1 reads "1 Reply" and a count of 3 reads "3 Replies".
    /// </summary>
    private const string REPLY = " Reply";
    private const string REPLIES = " Replies";
    /// <summary>
    /// UpdateNBMessage shows this link text for attachments on the agent's own messages and
    /// DOWNLOAD_ATTACHED_FORM for attachments on messages from anyone else.
    /// </summary>
    private const string VIEW_UPLOADED_FORMS = "View Uploaded Forms";
    private const string DOWNLOAD_ATTACHED_FORM = "Download Attached Form";

    #region NB_INTERFACE_METHODS

    /// <summary>
    /// Unlike the other service calls here, this one checks the network first and goes straight to
    /// WebServiceHandler.RequestDataAsync with a 120000 timeout and a plain-text body. The body
    /// must parse as a whole integer: "7" gives Result 7, while "7.0", an empty body or a null body
    /// all give the generic error response.
    /// </summary>
    public async Task<ServiceResponse<int>> GetNBCountWithNewMessages()
    {
        // Built before the try so that every failure path, including a parse failure and a caught
        // exception, returns the same message with IsSuccess left at its default.
        var errorResponse = new ServiceResponse<int>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            if (!Helpers.IsNetworkAvailable())
            {
                // Returns a different message from the generic one so the caller can tell that the
                // request never left the device.
                return new ServiceResponse<int> { ErrorMessage = "No Network Available." };
            }
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.GetNBCountWithNewMessages,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId,
                AuthenticationInfo = BusinessFacade.Instance.AuthenticationInfo,
                SessionID = BusinessFacade.Instance.SessionID,
                Timeout = 120000
            };

            var response = await WebServiceHandler.RequestDataAsync("app-agent-newbusiness/v1/countofureadmessagepolicies", request);
            // int.TryParse with the default style accepts surrounding whitespace and a leading
            // sign, so " 12 " still counts as 12.
            if (string.IsNullOrWhiteSpace(response) || !int.TryParse(response, out int count))
            {
                return errorResponse;
            }

            return new ServiceResponse<int>
            {
                IsSuccess = true,
                Result = count
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// Runs a global search through GetNBPolicyList, using only page 1. It returns null when the
    /// call fails, the list has no valid items, or an exception is thrown. On success the
    /// dictionary has two keys: "PolicySummarySearchResult" holds the whole page as returned, and
    /// "SearchResult" holds the entries matched locally against the typed text.
    /// </summary>
    public async Task<Dictionary<string, object>> GetNBGlobalSearchResults(string searchText)
    {
        try
        {
            // Only the filter sent to the service has extra spaces trimmed. The local matching
            // below still uses the raw searchText.
            var response = await GetNBPolicyList(new NewBusinessFilters { GlobalSearch = searchText.TrimExtraSpaces() }, 1);
            if (!response.IsSuccess || response.Result == null || !response.Result.NBPolicyList.HasValidItem(false))
            {
                return null;
            }

            var resultDictionary = new Dictionary<string, object> { { "PolicySummarySearchResult", response.Result.NBPolicyList } };
            var searchResults = new List<SearchResult>();

            // A row is kept when the insured name passes HasInexactNameMatch or the policy number
            // contains the text in any case, so "ab12" matches "AB1234". A name and policy number
            // pair already added is skipped, so a policy listed twice yields one suggestion.
            response.Result.NBPolicyList.ForEach(item =>
            {
                // only display value if search text match with client name or policy number

                if (item.InsuredFullName.HasInexactNameMatch(searchText) || item.PolicyNumber.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!searchResults.Any(c => c.ClientName == item.InsuredFullName && c.PolicyNumber == item.PolicyNumber))
                    {
                        searchResults.Add(new SearchResult { ClientName = item.InsuredFullName, PolicyNumber = item.PolicyNumber, ProductName = item.Product });
                    }
                }
            });

            // Suggestions are sorted by client name in ascending order, so their order does not
            // follow the service's row order.
            resultDictionary.Add("SearchResult", searchResults.Distinct().OrderBy(item => item.ClientName).ToList());
            return resultDictionary;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return null;
        }
    }

    /// <summary>
    /// Posts the agent's active agent numbers, the filters and the page index. A null filter object
    /// is replaced with an empty NewBusinessFilters, so the body always carries one. Unsuccessful
    /// responses from InvokeWebService are returned as they are; only an exception produces the
    /// local generic error.
    /// </summary>
    public async Task<ServiceResponse<NBPolicyListResponse>> GetNBPolicyList(NewBusinessFilters filters, int pageIndex)
    {
        var errorResponse = new ServiceResponse<NBPolicyListResponse>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.GetNBPolicyList,
                RequestType = WebServiceRequestType.PostWithString,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var requestString = new NBPolicyListRequest
            {
                AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
                Filters = filters ?? new NewBusinessFilters(),
                PageIndex = pageIndex,
                UserId = BusinessFacade.Instance.CurrentAgentUserId
            };

            var response = await InvokeWebService<NBPolicyListResponse>(request, "app-agent-newbusiness/v1/policydetails", requestString);
            // The rows are changed in place only when the call succeeded and returned valid rows,
            // so a failed or empty response reaches the caller untouched.
            if (response.IsSuccess && response.Result != null && response.Result.NBPolicyList.HasValidItem(false))
            {
                response.Result.NBPolicyList.ForEach(item =>
                {
                    item.InsuredFullName = item.InsuredFullName.ToTitleCase(true);
                    // The format is "MM/dd/yyyy hh:mmtt": a 12-hour clock with the AM/PM marker
                    // directly after the minutes. A null LastUpdatedDate leaves the formatted
                    // value null because of the ?. operator.
                    item.LastUpdatedDateFormatted = item.LastUpdatedDate?.ToDate().ToDateString("MM/dd/yyyy hh:mmtt");
                });
            }

            return response;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// A pass-through call: the caller's policy number list and the current agent's user id are
    /// posted, and the service response is returned as it arrives unless an exception occurs.
    /// </summary>
    public async Task<ServiceResponse<NBPolicyUnreadStatusResponse>> GetNBPolicyUnreadStatus(List<string> policyNumbers)
    {
        var errorResponse = new ServiceResponse<NBPolicyUnreadStatusResponse>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.GetNBPolicyUnreadStatus,
                RequestType = WebServiceRequestType.PostWithString,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var requestString = new NBPolicyUnreadStatusRequest
            {
                UserId = BusinessFacade.Instance.CurrentAgentUserId,
                PolicyNumbers = policyNumbers
            };

            return await InvokeWebService<NBPolicyUnreadStatusResponse>(request, "app-agent-newbusiness/v1/unreadmessagestatusforpolicies", requestString);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// Makes a single filters call with the default search text and returns a dictionary with three
    /// keys, added in the order CASE STATUS, DELIVERY, COMPANY CODE. Each key is present even when
    /// the service sent no values for it, and then holds an empty list. The method returns null
    /// only when the call fails or throws.
    /// </summary>
    public async Task<Dictionary<string, List<ItemCell>>> GetNBCategoryFiltersList()
    {
        try
        {
            var categoryFilters = new Dictionary<string, List<ItemCell>>();
            var searchResponse = await FetchNewBusinessSearchResults();
            if (!searchResponse.IsSuccess || searchResponse.Result == null)
            {
                return null;
            }

            // filter through CASE STATUS
            var policyStatusList = new List<ItemCell>();
            if (searchResponse.Result.StatusList.HasValidItem(true))
            {
                searchResponse.Result.StatusList.ForEach(item =>
                {
                    // Each raw value becomes an ItemCell through its constructor, one cell per
                    // value with no de-duplication.
                    policyStatusList.Add(new ItemCell(item));
                });
            }

            categoryFilters.Add("CASE STATUS", policyStatusList);

            // filter through DELIVERY
            var deliveryStatusList = new List<ItemCell>();
            if (searchResponse.Result.DeliveryStatusList.HasValidItem(true))
            {
                searchResponse.Result.DeliveryStatusList.ForEach(item =>
                {
                    deliveryStatusList.Add(new ItemCell(item));
                });
            }

            categoryFilters.Add("DELIVERY", deliveryStatusList);

            // filter through COMPANY CODE
            var companyCodeList = new List<ItemCell>();
            if (searchResponse.Result.CompanyCodeList.HasValidItem(true))
            {
                searchResponse.Result.CompanyCodeList.ForEach(item =>
                {
                    companyCodeList.Add(new ItemCell(item));
                });
            }

            categoryFilters.Add("COMPANY CODE", companyCodeList);

            return categoryFilters;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return null;
        }
    }

    /// <summary>
    /// Turns the filters service's suggestions into one flat list: client names first, then policy
    /// numbers, with no de-duplication. The method never returns null; a failed call or an
    /// exception gives an empty list.
    /// </summary>
    public async Task<List<ItemCell>> GetNBSearchResults(string searchText)
    {
        var filterList = new List<ItemCell>();
        try
        {
            var response = await FetchNewBusinessSearchResults(searchText);
            if (!response.IsSuccess || response.Result == null)
            {
                return filterList;
            }

            var combinedList = new List<string>();

            // adding client name list
            if (response.Result.ClientnameList.HasValidItem(true))
            {
                combinedList.AddRange(response.Result.ClientnameList);
            }

            // adding policy number list
            if (response.Result.PolicyNumberlist.HasValidItem(true))
            {
                combinedList.AddRange(response.Result.PolicyNumberlist);
            }

            combinedList.ForEach(item =>
            {
                filterList.Add(new ItemCell
                {
                    Text = item,
                    IsSelected = !string.IsNullOrWhiteSpace(searchText)
                });
            });
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
        }

        return filterList;
    }

    /// <summary>
    /// Rebuilds a policy summary from a string dictionary of named values. A missing key leaves
    /// that property at its default. The dictionary itself must not be null, because TryGetValue is
    /// called on it directly.
    /// </summary>
    public NBPolicySummary GetNBPolicyInformation(Dictionary<string, string> parameterDict)
    {
        var policyInfo = new NBPolicySummary();
        if (parameterDict.TryGetValue("PolicyNumber", out string policyNumber))
        {
            policyInfo.PolicyNumber = policyNumber;
        }

        if (parameterDict.TryGetValue("InsuredFullName", out string insuredFullName))
        {
            // Only the insured name is title-cased here. The other text values are copied as
            // given.
            policyInfo.InsuredFullName = insuredFullName.ToTitleCase(true);
        }

        if (parameterDict.TryGetValue("LineOfBusiness", out string lineOfBusiness))
        {
            policyInfo.LineOfBusiness = lineOfBusiness;
        }

        if (parameterDict.TryGetValue("FaceAmount", out string faceAmount))
        {
            policyInfo.FaceAmount = Convert.ToDouble(faceAmount);
        }

        if (parameterDict.TryGetValue("StatusCode", out string statusCode))
        {
            policyInfo.StatusCode = statusCode;
        }

        if (parameterDict.TryGetValue("FedexTrackingNo", out string fedexTrackingNo))
        {
            policyInfo.FedexTrackingNo = fedexTrackingNo;
        }

        if (parameterDict.TryGetValue("FedexTrackingUrl", out string fedexTrackingUrlNo))
        {
            policyInfo.FedexTrackingUrl = fedexTrackingUrlNo;
        }

        if (parameterDict.TryGetValue("LastUpdatedDate", out string lastUpdatedDate))
        {
            policyInfo.LastUpdatedDate = lastUpdatedDate;
        }

        if (parameterDict.TryGetValue("Informal", out string informalName))
        {
            policyInfo.Informal = informalName;
        }

        if (parameterDict.TryGetValue("IsResonantPolicy", out string isResonantPolicy))
        {
            // Upper-cases before comparing, so "true", "True" and "TRUE" all give true and any
            // other value gives false.
            policyInfo.IsResonantPolicy = isResonantPolicy.ToUpper() == "TRUE";
        }

        // Formatting runs after every key has been read, from the raw LastUpdatedDate string. When
        // that key was absent the formatted value stays null.
        policyInfo.LastUpdatedDateFormatted = policyInfo.LastUpdatedDate?.ToDate().ToDateString("MM/dd/yyyy hh:mmtt");
        return policyInfo;
    }

    /// <summary>
    /// Fetches the case tracker for one policy. Null sections in the response are replaced with
    /// empty objects, so callers can read all three sections without null checks. Stage numbering
    /// and images are then added in place. Any failure returns the generic error response rather
    /// than the service's own error.
    /// </summary>
    public async Task<ServiceResponse<NBCaseTrackerResponse>> GetNBCaseTracker(string policyNumber, string systemCode, string statusCode)
    {
        var errorResponse = new ServiceResponse<NBCaseTrackerResponse>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.GetNBCaseTracker,
                RequestType = WebServiceRequestType.PostWithString,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var requestString = new NBCaseTrackerRequest
            {
                UserId = BusinessFacade.Instance.CurrentAgentUserId,
                PolicyNumber = policyNumber
            };

            var response = await InvokeWebService<NBCaseTrackerResponse>(request, "app-agent-newbusiness/v1/lorverous", requestString);
            if (!response.IsSuccess || response.Result == null)
            {
                return errorResponse;
            }

            var nbBannerDetails = response.Result.DeliveryBannerDetails ?? new NBBannerDetails();
            var nbLorveRousList = response.Result.CaseTrackerStatusDetails ?? new List<NBLorveRousInfo>();
            var nbDeliveryDetails = response.Result.DeliveryStatusDetails ?? new DeliveryDetails();
            // When e-delivery stages exist, this is the same list object held inside
            // nbDeliveryDetails. The annotations made below therefore reach the caller through
            // DeliveryStatusDetails. The empty fallback list is used only for numbering and is not
            // returned.
            var eDeliveryTrackerList = nbDeliveryDetails.EDeliveryStatusDetails.HasValidItem(false) ? nbDeliveryDetails.EDeliveryStatusDetails : new List<NBLorveRousInfo>();
            // Mutates both lists in place. The response built next holds the same list objects, so
            // it carries the stage numbers and images.
            UpdateCaseTrackerStatusList(nbLorveRousList, eDeliveryTrackerList);

            var caseTrackerResponse = new NBCaseTrackerResponse
            {
                DeliveryBannerDetails = nbBannerDetails,
                CaseTrackerStatusDetails = nbLorveRousList,
                DeliveryStatusDetails = nbDeliveryDetails
            };

            return new ServiceResponse<NBCaseTrackerResponse>
            {
                IsSuccess = true,
                Result = caseTrackerResponse
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// Returns one color per stage: case stages first, then delivery stages. This is the same order
    /// UpdateCaseTrackerStatusList numbers them in, so the Nth color belongs to stage N. Delivery
    /// stages are skipped when HasValidItem(true) finds no usable items.
    /// </summary>
    public List<Color> GetStatusIndicatorColors(List<NBLorveRousInfo> lorveRousList, List<NBLorveRousInfo> deliveryStatusList)
    {
        var colorList = new List<Color>();
        lorveRousList.ForEach(item =>
        {
            var resultColor = GetStatusItemColor(item);
            colorList.Add(Color.FromArgb(resultColor));
        });

        if (!deliveryStatusList.HasValidItem(true))
        {
            return colorList;
        }

        deliveryStatusList.ForEach(item =>
        {
            var resultColor = GetStatusItemColor(item);
            colorList.Add(Color.FromArgb(resultColor));
        });

        return colorList;
    }

    /// <summary>
    /// Fetches a policy's details, with the policy number encrypted into the query string. The
    /// returned model is then annotated in a fixed order. First the outstanding requirements are
    /// annotated or, for the demo user, taken from the cache. They are then split into
    /// action-required and in-progress lists. After that the satisfied requirements, the transfer
    /// rows and the additional-insured rows are built.
    /// </summary>
    public async Task<ServiceResponse<NBPolicyDetailsResponse>> GetNBPolicyDetails(NBPolicySummary nbPolicySummary)
    {
        var errorResponse = new ServiceResponse<NBPolicyDetailsResponse>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.GetNBPolicyDetails,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var url = $"app-agent-newbusiness/v1/policy?policyNumber={nbPolicySummary.PolicyNumber.Encrypt(true)}";
            var response = await InvokeWebService<NBPolicyDetailsResponse>(request, url);
            if (!response.IsSuccess || response.Result == null)
            {
                return errorResponse;
            }

            // There are Multiple addtionl insureds for OIR
            var hasMultipleInsured = response.Result.OIRPolicyList.HasValidItem(true);

            if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!BusinessFacade.Instance.NBPendingRequirementsForDemoUser.HasValidItem(false))
                {
                    // The demo cache dictionary is created lazily on the first demo policy load.
                    BusinessFacade.Instance.NBPendingRequirementsForDemoUser = new Dictionary<string, List<NBPolicyRequirement>>();
                }

                if (!BusinessFacade.Instance.NBPendingRequirementsForDemoUser.ContainsKey(nbPolicySummary.PolicyNumber))
                {
                    // The list is annotated before it is cached, so the cached copy already
                    // carries display fields. Later loads of the same policy reuse it without
                    // annotating it again.
                    UpdateOutstandingRequirements(response.Result.ActionOutstandingList, nbPolicySummary, hasMultipleInsured);
                    BusinessFacade.Instance.NBPendingRequirementsForDemoUser.Add(nbPolicySummary.PolicyNumber, response.Result.ActionOutstandingList);
                }
                else
                {
                    // The cached list replaces the fresh one. Segregation still runs on it below,
                    // so a requirement that UploadDocumentsByDemoUser moved to "IN REVIEW" no
                    // longer matches REQUESTED and moves from ActionRequiredList to
                    // ActionInProgressList.
                    response.Result.ActionOutstandingList = BusinessFacade.Instance.NBPendingRequirementsForDemoUser[nbPolicySummary.PolicyNumber];
                }
            }
            else
            {
                UpdateOutstandingRequirements(response.Result.ActionOutstandingList, nbPolicySummary, hasMultipleInsured);
            }

            // categorize the requirements under separate list based in the response party
            SegregateOutstandingRequirements(response.Result);
            UpdateSatisfiedRequirement(response.Result.ActionCompletedList, hasMultipleInsured);
            // The multiple-insured flag is worked out again with the same test as
            // hasMultipleInsured above, so transfer rows follow the same rule as requirement rows.
            UpdateNBTransferData(response.Result, response.Result.OIRPolicyList.HasValidItem(true));
            UpdateOIRPolicyDetailsList(response.Result);
            return new ServiceResponse<NBPolicyDetailsResponse>
            {
                IsSuccess = true,
                Result = response.Result
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// Produces the label-to-value rows for the policy summary section, in the order they are added
    /// here. A null policy gives an empty dictionary. Amounts go through ToAmountFormat and text
    /// values through ReplaceIfNull. "Rewrite" is "Yes" only when RewriteIndicator is exactly "1";
    /// any other value, including null, gives "No".
    /// </summary>
    public Dictionary<string, string> GetNBPolicySummary(NBPolicyDetailsResponse policy)
    {
        if (policy == null)
        {
            return new Dictionary<string, string>();
        }

        return new Dictionary<string, string>
        {
            {"AAP", policy.AnticipatedAnnualPremium.ToAmountFormat(true)},
            {"CTP", policy.CTPAmount.ToAmountFormat(true)},
            {"Modal Premium", policy.ModalPremium.ToAmountFormat(true)},
            {"Face Amount", policy.FaceAmount.ToAmountFormat(true) },
            {"Product Name", policy.Product.ReplaceIfNull()},
            {"Owner Name", policy.OwnerFullName.ToTitleCase(true).ReplaceIfNull() },
            {"Policy Status", policy.Status.ReplaceIfNull()},
            {"Status Change Date", policy.StatusChangeDate.ReplaceIfNull()},
            {"Case Manager", policy.CaseManager.ReplaceIfNull()},
            {"Underwriter", policy.Underwriter.ReplaceIfNull()},
            {"Underwriting Class", policy.UnderWritingClass.ReplaceIfNull()},
            {"Underwriting Decision", policy.UnderwritingDecision.ReplaceIfNull()},
            {"Rewrite", policy.RewriteIndicator == "1" ? "Yes" : "No" },
            {"Submit Date", policy.SubmitDate.ReplaceIfNull()},
            {"Mailed Date", policy.MailedDate.ReplaceIfNull()},
            {"Rider Info", policy.RiderInfo.ReplaceIfNull()},
            {"Issue Age", policy.IssueAge.ToString()}
        };
    }

    /// <summary>
    /// Builds the message categories offered for a policy from the user-level configuration. "Issue
    /// Instructions" appears only while the status is in, or starts with an entry of, the pre-issue
    /// list, and "Policy Delivery" only for the issued list. Every other configured category is
    /// always included. Each included category is added as a clone. "Requirement Details" is then
    /// put first.
    /// </summary>
    public async Task<List<MessageCategory>> GetNewMessageCategoryList(NBPolicyDetailsResponse nbPolicyDetails)
    {
        var messageCategories = new List<MessageCategory>();
        string policyStatus = nbPolicyDetails.Status;
        // When the configuration is null a new NewBusinessConfiguration is used instead. If its
        // MessageCategories is null, the ?. skips the loop and only "Requirement Details" is
        // returned.
        var configuration = await ConfigurationHandler.GetSitecoreUserLevelConfiguration();

        (configuration?.NewBusinessConfiguration ?? new NewBusinessConfiguration()).MessageCategories?.ForEach(item =>
        {
            switch (item.Category)
            {
                case "Issue Instructions":
                    // only available while the policy is in a pre-issue status
                    if (Constants.UI.NB_STATUS_PRE_ISSUE_LIST.Contains(policyStatus.ToUpper()) ||
                        Constants.UI.NB_STATUS_PRE_ISSUE_LIST.Any(b => policyStatus.ToUpper().StartsWith(b)))
                    {
                        messageCategories.Add(item.Clone());
                    }
                    break;
                case "Policy Delivery":
                    // only available once the policy is in an issued status
                    if (Constants.UI.NB_STATUS_ISSUED_LIST.Contains(policyStatus.ToUpper()) ||
                        Constants.UI.NB_STATUS_ISSUED_LIST.Any(c => policyStatus.ToUpper().StartsWith(c)))
                    {
                        messageCategories.Add(item.Clone());
                    }
                    break;
                default:
                    messageCategories.Add(item.Clone());
                    break;
            }
        });

        // remove stop draft category
        var paymentCategory = messageCategories.FirstOrDefault(item => item.Category == "Payment Details");
        // "Stop Draft" is removed from the payment subcategories unless the policy status is
        // issued by the same exact-or-prefix rule used above. When the category lacks that
        // subcategory, List.Remove does nothing.
        if (paymentCategory != null)
        {
            var isPolicyIssued = Constants.UI.NB_STATUS_ISSUED_LIST.Contains(policyStatus.ToUpper()) || Constants.UI.NB_STATUS_ISSUED_LIST.Any(item => policyStatus.ToUpper().StartsWith(item));
            if (!isPolicyIssued)
            {
                paymentCategory.SubCategories.Remove("Stop Draft");
            }
        }

        // Requirement Details list based on policy outstanding requirements
        var requirementMappingList = GetNBMessageRequirementsMappingList(nbPolicyDetails.ActionOutstandingList);
        // Inserted at index 0 after every other change, so "Requirement Details" is always the
        // first category, whatever the configuration's order.
        messageCategories.Insert(0, new MessageCategory
        {
            Category = "Requirement Details",
            SubCategories = requirementMappingList
        });

        return messageCategories;
    }

    /// <summary>
    /// A pass-through call with no try/catch, so exceptions reach the caller. The body is an
    /// anonymous object holding the logged-in user id and a single document request, with the
    /// policy number passed through Encrypt(false). Other calls in this class use Encrypt(true).
    /// </summary>
    public async Task<ServiceResponse<CorrespondenceDocs>> GetNBPolicyDocuments(string policyNumber, string systemCode)
    {
        var request = new ServiceUrlInfo
        {
            Operation = ServiceType.GetNBPolicyDocuments,
            RequestType = WebServiceRequestType.PostWithString,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        var documentRequest = new
        {
            UserId = BusinessFacade.Instance.LoggedInAgentUserId,
            DocRequest = new List<PolicyDocumentRequest>
            {
                new PolicyDocumentRequest
                {
                    PolicyNumber = policyNumber.Encrypt(false),
                    SystemCode = systemCode
                }
            }
        };

        return await InvokeWebService<CorrespondenceDocs>(request, "customers/policies/getpolicydocuments/v2", documentRequest);
    }

    /// <summary>
    /// Fetches the third-party requirement history, with the policy number placed in the URL path
    /// as given. A failure, an empty result or an exception gives an empty list, never null. Each
    /// row gets StatusEventDate formatted as "MM/dd/yyyy" from StatusEventDateTime.
    /// </summary>
    public async Task<List<NBThirdPartyRequirement>> GetNBThirdPartyRequirementHistory(string policyNumber)
    {
        try
        {
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.GetNBThirdPartyRequirementHistory,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var url = $"app-agent-newbusiness/v1/{policyNumber}/getthirdpartyrequirementstatushistory";
            var response = await InvokeWebService<List<NBThirdPartyRequirement>>(request, url);
            if (!response.IsSuccess || !response.Result.HasValidItem(false))
            {
                return new List<NBThirdPartyRequirement>();
            }

            response.Result.ForEach(item =>
            {
                item.StatusEventDate = item.StatusEventDateTime.ToDate().ToDateString("MM/dd/yyyy");
            });

            return response.Result;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return new List<NBThirdPartyRequirement>();
        }
    }

    /// <summary>
    /// A pass-through with no try/catch. Unlike most calls here it sets no WritingAgentUserId, so
    /// only the logged-in agent is identified.
    /// </summary>
    public async Task<ServiceResponse<PolicyRoleResponse>> RequestPolicyRole(PolicyRoleRequest policyRoleRequest)
    {
        var request = new ServiceUrlInfo
        {
            Operation = ServiceType.RequestPolicyRole,
            RequestType = WebServiceRequestType.PostWithString,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
        };

        return await InvokeWebService<PolicyRoleResponse>(request, "app-agent-enterprise/v1/getpolicyroles", policyRoleRequest);
    }

    /// <summary>
    /// A pass-through with no try/catch that sends the caller's request object itself.
    /// </summary>
    public async Task<ServiceResponse<PolicyPromiseResponse>> RequestPolicyPromise(PolicyPromiseRequest policyPromiseRequest)
    {
        var request = new ServiceUrlInfo
        {
            Operation = ServiceType.RequestPolicyPromise,
            RequestType = WebServiceRequestType.PostWithString,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        if (string.IsNullOrWhiteSpace(policyPromiseRequest.Address.Country))
        {
            // A blank country is replaced with "US" on the caller's own object, so the caller sees
            // the default afterwards.
            policyPromiseRequest.Address.Country = "US";
        }

        return await InvokeWebService<PolicyPromiseResponse>(request, "app-agent-enterprise/v1/requestedeliverycertificate", policyPromiseRequest);
    }

    /// <summary>
    /// A pass-through with no try/catch that posts the caller's request unchanged.
    /// </summary>
    public async Task<ServiceResponse<NBUnlockResendResponse>> UnlockOrResendEnvelop(NBUnlockResendRequest nbUnlockResendRequest)
    {
        var request = new ServiceUrlInfo
        {
            Operation = ServiceType.NBUnlockOrResendReqeust,
            RequestType = WebServiceRequestType.PostWithString,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        return await InvokeWebService<NBUnlockResendResponse>(request, "app-agent-newbusiness/v1/unlockorresendenvelope", nbUnlockResendRequest);
    }

    /// <summary>
    /// Fetches a policy's message threads. For a normal view, each message and reply is flagged new
    /// when it did not come from the agent's own email address and is unread. Archive requests and
    /// empty results skip the flagging and are returned as they are. For the demo user the first
    /// successful fetch is cached by SaveNBMessageListForDemoUser.
    /// </summary>
    public async Task<ServiceResponse<TwoWayMessageListResponse>> GetNBMessages(string policyNumber, bool isArchive = false)
    {
        var errorResponse = new ServiceResponse<TwoWayMessageListResponse>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            // This demo check ignores case, like the other AGENTDEMO checks. The cached list is
            // returned without a service call once a policy's messages have been stored.
            if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.InvariantCultureIgnoreCase))
            {
                if (BusinessFacade.Instance.NBMessageListForDemoUser.HasValidItem(false) && BusinessFacade.Instance.NBMessageListForDemoUser.ContainsKey(policyNumber))
                {
                    var demoUserMessages = new TwoWayMessageListResponse
                    {
                        CommunicationResponseList = BusinessFacade.Instance.NBMessageListForDemoUser[policyNumber]
                    };

                    return new ServiceResponse<TwoWayMessageListResponse>
                    {
                        IsSuccess = true,
                        Result = demoUserMessages
                    };
                }
            }

            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.GetNBMessages,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
            };

            var url = $"app-agent-newbusiness/v1/{policyNumber}/getcasecommunication";
            var response = await InvokeWebService<TwoWayMessageListResponse>(request, url);
            if (!response.IsSuccess)
            {
                return errorResponse;
            }

            // An archive view returns the response before flags are set, so nothing there is
            // marked new.
            if (response.Result == null || !response.Result.CommunicationResponseList.HasValidItem(false) || isArchive)
            {
                return response;
            }

            // Both sides are lowercased so the sender comparison ignores case. A message with a
            // null MessageFrom counts as not from the agent, so it is new whenever it is unread.
            var agentEmailId = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_EMAIL"].ToLower();
            response.Result.CommunicationResponseList.ForEach(item =>
            {
                item.IsNewMessage = item.MessageFrom?.ToLower() != agentEmailId && !item.IsRead;
                if (item.MessageReplyList.HasValidItem(false))
                {
                    item.MessageReplyList.ForEach(reply =>
                    {
                        reply.IsNewMessage = reply.MessageFrom?.ToLower() != agentEmailId && !reply.IsRead;
                    });
                }
            });

            // demo user messages updation
            if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only reached when the cache had no entry for this policy, because a cache hit
                // returns early above. Each policy is therefore stored once, on its first real
                // fetch.
                SaveNBMessageListForDemoUser(policyNumber, response.Result.CommunicationResponseList);
            }

            return response;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// Fetches archived communication for an in-force policy by policy number and system indicator.
    /// A successful response is returned unchanged, with no new-message flags and no thread
    /// building. Failures and exceptions give the generic error response.
    /// </summary>
    public async Task<ServiceResponse<TwoWayMessageListResponse>> GetInforceCaseArchive(string policyNumber, string systemCode)
    {
        var errorResponse = new ServiceResponse<TwoWayMessageListResponse>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.GetInforceCaseArchive,
                RequestType = WebServiceRequestType.PostWithString,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var requestString = new
            {
                PolicyNumber = policyNumber,
                SystemIndicator = systemCode
            };

            var response = await InvokeWebService<TwoWayMessageListResponse>(request, "app-agent-newbusiness/v1/inforcecasecommunication", requestString);
            if (!response.IsSuccess)
            {
                return errorResponse;
            }

            return response;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// Turns flagged messages into one display entry per thread. getNewMessageList chooses which
    /// threads to keep: true keeps only threads with something new, false keeps only threads with
    /// nothing new, so the two calls split a list with no overlap. A thread with replies is
    /// represented by its last reply, with the parent attached. An exception is logged and the
    /// threads built so far are returned.
    /// </summary>
    public List<MessageDetails> CreateMessageThreadList(List<MessageDetails> messageList, bool isCommunicationAllowed = true, bool getNewMessageList = false)
    {
        var messageThreadList = new List<MessageDetails>();
        try
        {
            // filter the messages based on new messages/archive messages
            // create a child list if that particular message has replies
            var messages = new List<MessageDetails>();

            messageList.ForEach(item =>
            {
                bool isReplyNew = item.IsNewMessage || (item.MessageReplyList.HasValidItem(false) && item.MessageReplyList.Any(reply => reply.IsNewMessage));
                // A thread counts as new when the parent or any reply is new. For example, a read
                // parent with one new reply is kept only when getNewMessageList is true.
                if ((getNewMessageList && isReplyNew) || (!getNewMessageList && !isReplyNew))
                {
                    messages.Add(item);
                }
            });

            messages.ForEach(parent =>
            {
                if (parent.MessageReplyList.HasValidItem(true))
                {
                    // The last reply in the list stands for the whole thread, so this relies on
                    // MessageReplyList being ordered oldest to newest.
                    MessageDetails child = parent.MessageReplyList.LastOrDefault();
                    UpdateNBMessage(child, parent, isCommunicationAllowed);
                    messageThreadList.Add(child);
                }
                else
                {
                    UpdateNBMessage(parent, null, isCommunicationAllowed);
                    messageThreadList.Add(parent);
                }
            });
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
        }

        return messageThreadList;
    }

    /// <summary>
    /// Fills the display fields of one message. When a parent is given, it also fills the reply
    /// count, the unread summary and a ParentMessage preview. The parent's IsAgentMessage is set
    /// here as a side effect. Any exception is logged and swallowed, which can leave the message
    /// only partly updated.
    /// </summary>
    public void UpdateNBMessage(MessageDetails message, MessageDetails parent = null, bool isCommunicationAllowed = true)
    {
        try
        {
            // UI Status
            message.IsAgentMessage = IsAgentMessage(message.Source, message.MessageTo);
            message.SenderIdentifierColor = GetResponsiblePartyColor(message.IsAgentMessage);
            // The sender text must be set before GetMessageType runs, because that method returns
            // an empty type for "Other Response".
            message.MessageSender = GetMessageSenderText(message);
            message.MessageType = GetMessageType(message.MessageSender, message.InReplyToId);
            // This is a 24-hour "MM/dd HH:mm" time, unlike the 12-hour format used for policy list
            // dates.
            message.MessageTime = message.Date.ToDate().ToDateString("MM/dd HH:mm");
            message.IsMessageTitleVisible = ShouldDisplayMessageTitle(message);
            message.IsMessageBodyVisible = ShouldDisplayMessageBody(message);
            message.IsCommunicationAllowed = isCommunicationAllowed;

            // Message content
            message.MessageBody.FormattedBodyText = Helpers.GetHtmlFormattedText(message.MessageBody.HTMLData, 12);

            if (message.Attachments.HasValidItem(false))
            {
                // Documents is rebuilt from Attachments on every call, so calling this twice does
                // not duplicate entries. DocumentID carries the attachment's DocumentContent.
                message.Documents = new List<Document>();
                message.Attachments.ForEach(doc =>
                {
                    message.Documents.Add(new Document
                    {
                        DocumentName = doc.DocumentName,
                        DocumentID = doc.DocumentContent
                    });
                });

                message.AttachmentLinkText = message.IsAgentMessage ? VIEW_UPLOADED_FORMS : DOWNLOAD_ATTACHED_FORM;
            }
            else if (message.AttachmentCount > 0)
            {
                // A positive AttachmentCount with no attachment details present marks the
                // attachments as still being processed, and no link text is set.
                message.IsAttachmentsProcessing = true;
            }

            // Reply content
            if (parent != null)
            {
                parent.IsAgentMessage = IsAgentMessage(parent.Source, parent.MessageTo);
                message.HasMessageReplies = true;
                message.ReplyCountText = parent.MessageReplyList.Count.ToString() + (parent.MessageReplyList.Count == 1 ? REPLY : REPLIES);
                // True when the parent is new and at least one reply is new, or when more than one
                // reply is new. A read parent with exactly one new reply gives false; a read
                // parent with two new replies gives true.
                message.HasMoreUnreadMessages = (parent.IsNewMessage && parent.MessageReplyList.Any(item => item.IsNewMessage)) || parent.MessageReplyList.Where(item => item.IsNewMessage).Count() > 1;
                string parentSenderName = GetMessageSenderText(parent);
                FormattedString parentBodyText = Helpers.GetHtmlFormattedText(parent.MessageBody.HTMLData, 10);

                message.ParentMessage = new ParentMessage
                {
                    MessageId = parent.MessageId,
                    SenderIdentifierColor = GetResponsiblePartyColor(parent.IsAgentMessage),
                    MessageSender = parentSenderName,
                    MessageType = GetMessageType(parentSenderName),
                    MessageTitle = parent.MessageTitle,
                    FormattedBodyText = parentBodyText,
                    IsMessageTitleVisible = ShouldDisplayMessageTitle(parent),
                    IsMessageBodyVisible = ShouldDisplayMessageBody(parent),
                };
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
        }
    }

    /// <summary>
    /// Collects the ids of every new message: all new parents first, then the new replies of each
    /// thread in list order. Ids are not de-duplicated. An exception is logged and the ids gathered
    /// so far are returned.
    /// </summary>
    public List<string> GetUnreadMessageIds(List<MessageDetails> messageList)
    {
        var messageIds = new List<string>();
        try
        {
            var parentMessageIds = messageList.Where(item => item.IsNewMessage).Select(item => item.MessageId);
            if (parentMessageIds.HasValidItem(false))
            {
                messageIds.AddRange(parentMessageIds);
            }

            // adding reply messages to list
            messageList.ForEach(item =>
            {
                if (item.MessageReplyList.HasValidItem(false))
                {
                    var newReplyMessageIds = item.MessageReplyList.Where(item => item.IsNewMessage).Select(item => item.MessageId);
                    if (newReplyMessageIds.HasValidItem(false))
                    {
                        messageIds.AddRange(newReplyMessageIds);
                    }
                }
            });
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
        }

        return messageIds;
    }

    /// <summary>
    /// Writes a PDF to the platform location for documentName, with one centered image element per
    /// entry in imageList, in list order. Each image file is read fully into memory before it is
    /// added.
    /// </summary>
    public async Task GeneratePdfFromImages(List<string> imageList, string documentName)
    {
        try
        {
            var documentLocation = PlatformHelper.GetPdfFileLocation(documentName);
            // The document is closed before the writer is disposed, which writes out the PDF. An
            // exception while adding images is logged and passed on, so no upload names the
            // partial file.
            using var writer = new PdfWriter(documentLocation);
            PdfDocument pdfDocument = new PdfDocument(writer);
            iText.Layout.Document document = new iText.Layout.Document(pdfDocument);
            foreach (var imageLocation in imageList)
            {
                // ImageDataFactory.Create works out the image format from the bytes, so the files
                // need no particular extension.
                iText.Layout.Element.Image pageImage = new iText.Layout.Element.Image(ImageDataFactory.Create(await GetImageStream(imageLocation)));
                pageImage.SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.CENTER);
                document.Add(pageImage);
            }
            document.Close();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            throw;
        }
    }

    /// <summary>
    /// Posts one new message or reply. GetMessageRequest runs before the demo branch on purpose: it
    /// sets newMessage's ThreadId, MessageId and other fields, and PostNBMessageByDemoUser relies
    /// on that ThreadId to find the thread a reply belongs to. The call succeeds only when the
    /// service succeeds and the first result reports SubmitStatus.
    /// </summary>
    public async Task<ServiceResponse<SendCaseCommunicationResponse>> PostNBMessage(MessageDetails newMessage, MessageDetails latestReply, NBPolicySummary nbPolicyInfo, NBPolicyDetailsResponse nbPolicyDetails)
    {
        var errorResponse = new ServiceResponse<SendCaseCommunicationResponse>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.PostNBMessage,
                RequestType = WebServiceRequestType.PostWithString,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
            };

            var messageRequest = GetMessageRequest(newMessage, latestReply, nbPolicyInfo, nbPolicyDetails);
            var requestString = new List<SendMessageRequest> { messageRequest };

            if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.InvariantCultureIgnoreCase))
            {
                return await PostNBMessageByDemoUser(newMessage, nbPolicyInfo.PolicyNumber, latestReply == null);
            }

            var response = await InvokeWebService<List<SendCaseCommunicationResponse>>(request, "app-agent-newbusiness/v1/addupdatecasecommunication", requestString);
            // HasValidItem(true) is checked before Result[0] is indexed. Any of the three failures
            // gives the generic error rather than the service's message.
            if (!response.IsSuccess || !response.Result.HasValidItem(true) || !response.Result[0].SubmitStatus)
            {
                return errorResponse;
            }

            return new ServiceResponse<SendCaseCommunicationResponse>
            {
                IsSuccess = true,
                Result = response.Result[0]
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// Posts a message together with uploaded PDFs in one request. The demo branch returns before
    /// GetUploadRequest, so no files are base64-encoded for the demo user. The requirement name
    /// becomes the upload's document name and, except for "Miscellaneous", its document type.
    /// </summary>
    public async Task<ServiceResponse<SendCaseCommunicationResponse>> PostNBMessageWithUpload(MessageDetails newMessage, MessageDetails latestReply, List<DocumentInfo> uploadDocumentList, NBPolicySummary nbPolicyInfo, NBPolicyDetailsResponse nbPolicyDetails, string requirement)
    {
        var errorResponse = new ServiceResponse<SendCaseCommunicationResponse>
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            var request = new ServiceUrlInfo
            {
                Operation = ServiceType.PostNBMessageWithUpload,
                RequestType = WebServiceRequestType.PostWithString,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
            };

            var messageRequest = GetMessageRequest(newMessage, latestReply, nbPolicyInfo, nbPolicyDetails);
            if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.InvariantCultureIgnoreCase))
            {
                return await PostNBMessageByDemoUser(newMessage, nbPolicyInfo.PolicyNumber, latestReply == null, uploadDocumentList, requirement);
            }

            var uploadRequest = GetUploadRequest(uploadDocumentList, requirement, nbPolicyInfo.PolicyNumber);

            // Each list holds exactly one entry: the single message and the single upload request
            // that carries every file.
            var requestString = new SendCaseCommunicationRequest
            {
                CaseCommunicationMessages = new List<SendMessageRequest>(1) { messageRequest },
                DocHandleRequest = new List<UploadDocumentRequest>(1) { uploadRequest }
            };

            var response = await InvokeWebService<List<SendCaseCommunicationResponse>>(request, "app-agent-newbusiness/v1/sendcasecommunication", requestString);
            // return upload error if response fail in service
            if (!response.IsSuccess)
            {
                // Only a failure flagged DisplayError passes the service's own message through.
                // Other failures fall through to the generic error below.
                if (response.DisplayError)
                {
                    return new ServiceResponse<SendCaseCommunicationResponse>
                    {
                        ErrorMessage = response.ErrorMessage
                    };
                }
            }

            // As for a message alone, a reply that is successful overall is still treated as
            // failed unless the first result reports SubmitStatus.
            if (!response.IsSuccess || !response.Result.HasValidItem(true) || !response.Result[0].SubmitStatus)
            {
                return errorResponse;
            }

            return new ServiceResponse<SendCaseCommunicationResponse>
            {
                IsSuccess = true,
                Result = response.Result[0]
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, false);
            return errorResponse;
        }
    }

    /// <summary>
    /// Encodes text as UTF-8 and then base64, so "Hi" becomes "SGk=". For the demo user the text is
    /// returned unchanged.
    /// </summary>
    public string GetBase64EncodedString(string text)
    {
        if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.InvariantCultureIgnoreCase))
        {
            return text;
        }
        var bytes = System.Text.Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(bytes);
    }

    #endregion

    #region PRIVATE_METHODS

    /// <summary>
    /// A blank or null search text is sent as CATEGORY. Any other text is sent as given, without
    /// trimming.
    /// </summary>
    private async Task<ServiceResponse<NBPolicyFilterSearchResponse>> FetchNewBusinessSearchResults(string searchText = "")
    {
        // while placing a new search that is not a policy number, should send searchedText param as "CATEGORY"
        var request = new ServiceUrlInfo
        {
            Operation = ServiceType.FetchNewBusinessSearchResults,
            RequestType = WebServiceRequestType.PostWithString,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        var requestString = new NBPolicyFilterSearchRequest
        {
            AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
            SearchString = string.IsNullOrWhiteSpace(searchText) ? CATEGORY : searchText
        };

        return await InvokeWebService<NBPolicyFilterSearchResponse>(request, "app-agent-newbusiness/v1/filters", requestString);
    }

    /// <summary>
    /// Numbers every stage as "position/total", where the total counts both case stages and
    /// delivery stages, and sets each stage's image. With 4 case stages and 2 delivery stages, the
    /// case stages read 1/6 to 4/6. The progress line is hidden on the very last stage shown: the
    /// last delivery stage when there are any, otherwise the last case stage.
    /// </summary>
    private void UpdateCaseTrackerStatusList(List<NBLorveRousInfo> lorveRousList, List<NBLorveRousInfo> deliveryStatusList)
    {
        // setting stage index and images in stage items
        int deliveryCount = deliveryStatusList.HasValidItem(false) ? deliveryStatusList.Count : 0;
        int totalCount = lorveRousList.Count + deliveryCount;
        lorveRousList.ForEach(item =>
        {
            // The position is the 1-based index that FindIndex returns for the item's
            // TrackerStage.
            int index = lorveRousList.FindIndex(t => t.TrackerStage == item.TrackerStage);
            item.TrackerStageIndex = $"{index + 1}/{totalCount}";
            item.StatusImage = GetStatusItemImage(item);
            if (item.HasSubStatusDetails)
            {
                item.SubStatusDetails.ForEach(subItem =>
                {
                    // The current status wins over completed, and a sub-status that is neither
                    // uses the same pending image as a pending stage.
                    subItem.SubStatusImage = subItem.IsCurrentStatus ? "substatus_progress.png" : subItem.IsCompleted ? "substatus_done.png" : "status_pending.png";
                });
            }
        });

        // hide progress line in UI for last item
        if (!deliveryStatusList.HasValidItem(true))
        {
            var lastLorveRous = lorveRousList.LastOrDefault();
            if (lastLorveRous != null)
            {
                lastLorveRous.IsProgressLineHidden = true;
            }
            return;
        }

        deliveryStatusList.ForEach(item =>
        {
            int index = deliveryStatusList.FindIndex(t => t.TrackerStage == item.TrackerStage);
            // Delivery stages are numbered after the case stages. The offset is
            // lorveRousList.Count, so the first delivery stage of 4 case stages and 2 delivery
            // stages reads 5/6.
            item.TrackerStageIndex = $"{lorveRousList.Count + index + 1}/{totalCount}";
            item.StatusImage = GetStatusItemImage(item);
            // A delivery stage shows its status date as its description text.
            item.Description = item.StatusDate;
            // LastOrDefault is compared by reference, so only the final delivery item hides its
            // line.
            item.IsProgressLineHidden = item == deliveryStatusList.LastOrDefault();
        });
    }

    /// <summary>
    /// Flags are checked in priority order: rejected, then completed, then current, then the
    /// pending color. A stage that is both completed and current therefore gets the completed
    /// color. GetStatusItemImage uses the same order, so color and image always agree.
    /// </summary>
    private string GetStatusItemColor(NBLorveRousInfo item)
    {
        // item colors based on status
        if (item.IsRejected)
        {
            return "#D0021B";
        }

        if (item.IsCompleted)
        {
            return "#3D9B35";
        }

        if (item.IsCurrentStatus)
        {
            return "#E07424";
        }

        return "#D4D8E1";
    }

    private string GetStatusItemImage(NBLorveRousInfo item)
    {
        // item images based on status
        if (item.IsRejected)
        {
            return "status_error.png";
        }

        if (item.IsCompleted)
        {
            return "status_done.png";
        }

        if (item.IsCurrentStatus)
        {
            return "status_progress.png";
        }

        return "status_pending.png";
    }

    /// <summary>
    /// Builds an ordered label-to-value dictionary for each transfer. The insured name row appears
    /// only when the policy has multiple insureds. Amounts go through ToAmountFormat and text
    /// values through ReplaceIfNull. Nothing is set when HasValidItem(true) finds no transfers.
    /// </summary>
    private void UpdateNBTransferData(NBPolicyDetailsResponse policy, bool hasMultipleInsured)
    {
        if (!policy.TransferDetailsList.HasValidItem(true))
        {
            return;
        }

        policy.TransferDetailsList.ForEach(transfer =>
        {
            var transferData = new Dictionary<string, string>
            {
                { "Company Name", transfer.TransferCompany.ReplaceIfNull() }
            };

            // display insured name only if policy has multiple insureds
            if (hasMultipleInsured)
            {
                transferData.Add("Insured Name", transfer.TransferInsuredName.ToTitleCase(true).ReplaceIfNull());
            }

            transferData.Add("Status of Transfer", transfer.TransferStatus.ReplaceIfNull());
            transferData.Add("Date Received", transfer.TransferDateReceived.ReplaceIfNull());
            transferData.Add("Expected Transfer Amount", transfer.TransferAmtExpected.ToAmountFormat(true));
            transferData.Add("Actual Received Amount", transfer.TransferAmtReceived.ToAmountFormat(true));

            transfer.TransferData = transferData;
        });

        // hide seperator in UI for first item
        policy.TransferDetailsList[0].IsFirstItem = true;
    }

    /// <summary>
    /// Adds display fields to each outstanding requirement in place. The agent actions apply only
    /// to a policy flagged IsResonantPolicy whose responsible party is "AGENT" in any case. Reply
    /// needs ReplyFlag "Y". Upload needs the reply flag not to be "Y" and IsDocFormAvailable to be
    /// "Y", so reply and upload never apply together. Download needs a non-blank DocumentUrl.
    /// </summary>
    private void UpdateOutstandingRequirements(List<NBPolicyRequirement> requirementList, NBPolicySummary nbPolicySummary, bool hasMultipleInsured)
    {
        if (!requirementList.HasValidItem(false))
        {
            return;
        }

        requirementList.ForEach(item =>
        {
            var isPartyAgent = item.ResponsibleParty?.ToUpper() == "AGENT";
            // A requirement code that appears more than once, for example one medical form for
            // each of two insureds, shows the insured name on every copy, so the rows can be told
            // apart.
            var repeatRequirement = requirementList.Count(r => r.RequirementCode == item.RequirementCode) > 1;

            item.IsOutstanding = true;
            item.HasResponsibleParty = !string.IsNullOrWhiteSpace(item.ResponsibleParty);
            item.ResponsiblePartyText = "Responsible";
            item.ResponsiblePartyColor = Color.FromArgb(isPartyAgent ? "#78468F" : "#6AB800");
            item.RequiredInsuredName = item.RequiredInsuredName.ToTitleCase(true);
            item.ShowInsuredName = hasMultipleInsured || repeatRequirement;
            item.CanReply = nbPolicySummary.IsResonantPolicy && isPartyAgent && item.ReplyFlag == "Y";
            item.CanUploadForms = nbPolicySummary.IsResonantPolicy && isPartyAgent && item.ReplyFlag != "Y" && item.IsDocFormAvailable == "Y";
            item.CanDownloadForms = nbPolicySummary.IsResonantPolicy && isPartyAgent && !string.IsNullOrWhiteSpace(item.DocumentUrl);
            item.IsDueDateVisible = !string.IsNullOrWhiteSpace(item.RequiredDate);

            // The due date is compared with the local DateTime.Today. Today gives DueDays "New"
            // and leaves DueText unset. Three days ahead gives "Due In" with "3 days", and three
            // days past gives "Due Since" with "3 days".
            if (item.IsDueDateVisible)
            {
                var dueDate = item.RequiredDate.ToDate().Date;
                if (dueDate == DateTime.Today.Date)
                {
                    item.DueDays = "New";
                }
                else
                {
                    item.DueText = dueDate > DateTime.Today.Date ? "Due In" : "Due Since";
                    item.DueDays = Math.Abs((dueDate - DateTime.Today.Date).Days) + " days";
                }
            }
        });
    }

    /// <summary>
    /// Splits the outstanding list into two new lists. Action-required holds items where the agent
    /// is responsible and the status is REQUESTED, compared without regard to case. In-progress
    /// holds the exact complement, so every item lands in exactly one list. A null party or status
    /// counts as in progress. When the outstanding list has no items, neither list is assigned.
    /// </summary>
    private void SegregateOutstandingRequirements(NBPolicyDetailsResponse nbPolicy)
    {
        if (!nbPolicy.ActionOutstandingList.HasValidItem(false))
        {
            return;
        }

        var actionRequiredRequirements = nbPolicy.ActionOutstandingList.Where(item => item.ResponsibleParty?.ToUpper() == "AGENT" && item.Status?.ToUpper() == "REQUESTED");
        nbPolicy.ActionRequiredList = actionRequiredRequirements.HasValidItem(false) ? actionRequiredRequirements.ToList() : new List<NBPolicyRequirement>();

        var actionInProgressRequirements = nbPolicy.ActionOutstandingList.Where(item => item.ResponsibleParty?.ToUpper() != "AGENT" || item.Status?.ToUpper() != "REQUESTED");
        nbPolicy.ActionInProgressList = actionInProgressRequirements.HasValidItem(false) ? actionInProgressRequirements.ToList() : new List<NBPolicyRequirement>();
    }

    /// <summary>
    /// Marks each completed requirement as "Waived" or "Completed" and clears ResponsibleParty, so
    /// the label shows the outcome instead of a party. All such items share one neutral color. The
    /// satisfied date is shown, with DueText "Date Satisfied" and DueDays holding the raw date
    /// string, only when the item is not waived and has a date.
    /// </summary>
    private void UpdateSatisfiedRequirement(List<NBPolicyRequirement> requirementList, bool hasMultipleInsured)
    {
        if (!requirementList.HasValidItem(false))
        {
            return;
        }

        requirementList.ForEach(item =>
        {
            var isPartyWaived = item.Status?.ToUpper() == "WAIVED";
            var repeatRequirement = requirementList.Count(r => r.RequirementCode == item.RequirementCode) > 1;

            item.HasResponsibleParty = true;
            item.ResponsiblePartyText = isPartyWaived ? "Waived" : "Completed";
            item.ResponsibleParty = string.Empty;
            item.ResponsiblePartyColor = Color.FromArgb("#D4D8E1");
            item.RequiredInsuredName = item.RequiredInsuredName.ToTitleCase(true);
            item.ShowInsuredName = hasMultipleInsured || repeatRequirement;

            item.IsDueDateVisible = !isPartyWaived && !string.IsNullOrWhiteSpace(item.SatisfiedDate);
            if (item.IsDueDateVisible)
            {
                item.DueText = "Date Satisfied";
                item.DueDays = item.SatisfiedDate;
            }
        });
    }

    /// <summary>
    /// Builds one display entry per additional insured. When the parent policy's product contains
    /// "SurvivorLife" in any case, every rider uses the fixed six-row layout. Otherwise the layout
    /// depends on whether the rider's product contains "CMC", compared with case.
    /// </summary>
    private void UpdateOIRPolicyDetailsList(NBPolicyDetailsResponse nbPolicy)
    {
        if (!nbPolicy.OIRPolicyList.HasValidItem(true))
        {
            return;
        }

        var oirPolicyDetailsList = new List<OIRPolicyDetails>();
        nbPolicy.OIRPolicyList.ForEach(rider =>
        {
            var insuredName = rider.InsuredFullName.ToTitleCase(true);
            var policyDetailsForCMCOIR = new Dictionary<string, string>();
            var policyDetailsForSIUL = new Dictionary<string, string>();
            // A null parent product counts as not SurvivorLife, so its riders use the CMC/OIR
            // layout.
            if (!(nbPolicy.Product?.Contains("SurvivorLife", StringComparison.InvariantCultureIgnoreCase) ?? false))
            {
                policyDetailsForCMCOIR.Add("Face Amount", rider.FaceAmount.ToAmountFormat(true));
                bool isComboOIRPolicy = rider.Product?.Contains("CMC") ?? false;
                if (isComboOIRPolicy)
                {
                    // A combo rider's display name gets a prefix, and the rider shows term length
                    // and relationship rows instead of the rider info row.
                    insuredName = $"Combo MultiChoice for {insuredName}";
                    policyDetailsForCMCOIR.Add("Term Length", rider.RiderDuration.ReplaceIfNull());
                }
                policyDetailsForCMCOIR.Add("Issue Age", rider.IssueAge.ToString());
                if (isComboOIRPolicy)
                {
                    policyDetailsForCMCOIR.Add("Relationship", rider.RiderRoleCode.ReplaceIfNull());
                }
                else
                {
                    policyDetailsForCMCOIR.Add("Rider Info", rider.RiderInfo.ReplaceIfNull());
                }
                policyDetailsForCMCOIR.Add("Underwriting Class", rider.UnderWritingClass.ReplaceIfNull());
                policyDetailsForCMCOIR.Add("Rated", rider.Rated.ReplaceIfNull());
                policyDetailsForCMCOIR.Add("Underwriting Decision", rider.UnderwritingDecision.ReplaceIfNull());
                policyDetailsForCMCOIR.Add("Comments", rider.Comments.ReplaceIfNull());
            }
            else
            {
                policyDetailsForSIUL = GetPolicyInsuredDetailsForSIUL(rider);
            }
            oirPolicyDetailsList.Add(new OIRPolicyDetails
            {
                InsuredFullName = insuredName,
                PolicyDetails = policyDetailsForSIUL.Count > 0 ? policyDetailsForSIUL : policyDetailsForCMCOIR
            });
        });

        nbPolicy.OIRPolicyDetailsList = oirPolicyDetailsList;
    }

    /// <summary>
    /// Returns six rows in a fixed order: underwriting class, issue age, DOB, gender, rated and
    /// underwriting decision.
    /// </summary>
    private static Dictionary<string, string> GetPolicyInsuredDetailsForSIUL(OIRPolicySummary rider)
    {
        return new Dictionary<string, string>
        {
            {"Underwriting Class", rider.UnderWritingClass.ReplaceIfNull()},
            {"Issue Age", rider.IssueAge.ToString() },
            {"DOB", rider.DOB.ReplaceIfNull()},
            {"Gender", rider.Gender.ReplaceIfNull()},
            {"Rated", rider.Rated.ReplaceIfNull()},
            {"Underwriting Decision", rider.UnderwritingDecision.ReplaceIfNull()}
        };
    }

    /// <summary>
    /// Builds the subcategories for "Requirement Details". With no outstanding items the default
    /// constant list is returned as it is. Otherwise each requirement gives one label, with " -
    /// insured name" appended when ShowInsuredName is set, which GetNBPolicyDetails has already
    /// filled in. Duplicate labels are then removed, so two plain "Medical Exam" rows yield one
    /// label before "EFT Form" and "Illustration".
    /// </summary>
    private List<string> GetNBMessageRequirementsMappingList(List<NBPolicyRequirement> outstandingRequirements)
    {
        if (!outstandingRequirements.HasValidItem(true))
        {
            return Constants.UI.DEFAULT_NB_UPLOAD_REQUIREMENT_LIST;
        }

        var requirementsList = new List<string>();
        outstandingRequirements.ForEach(item =>
        {
            requirementsList.Add(item.ShowInsuredName ? item.Requirement + " - " + item.RequiredInsuredName : item.Requirement);
        });

        // Adding static NB requirements if list doesn't already have them
        if (!requirementsList.Any(item => item.Contains("EFT Form", StringComparison.InvariantCultureIgnoreCase)))
        {
            requirementsList.Add("EFT Form");
        }

        if (!requirementsList.Any(item => item.Contains("Illustration", StringComparison.InvariantCultureIgnoreCase)))
        {
            requirementsList.Add("Illustration");
        }

        return requirementsList.Distinct().ToList();
    }

    /// <summary>
    /// A message counts as the agent's when it came from this app or is addressed to the
    /// new-business mailbox, with the mailbox matched as a substring in any case.
    /// </summary>
    private bool IsAgentMessage(string source, string messageTo)
    {
        return source == AGENT_PORTAL || messageTo.Contains("newbusiness@insurer.example", StringComparison.InvariantCultureIgnoreCase);
    }

    private Color GetResponsiblePartyColor(bool isAgent)
    {
        return Color.FromArgb(isAgent ? "#78468F" : "#6AB800");
    }

    /// <summary>
    /// Resolves the sender label in three steps. A message from this app shows "You" when its
    /// sender name matches the logged-in agent's name in any case, and the sender's name otherwise.
    /// A message to the mailbox shows "You" when it came from the agent's email contact, and "Other
    /// Response" otherwise. Anything else shows its sender name, or a fixed label when the name is
    /// blank or "SYSTEM".
    /// </summary>
    private string GetMessageSenderText(MessageDetails item)
    {
        if (item.Source == AGENT_PORTAL)
        {
            var agentName = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_NAME"];
            return item.AdditionalDetails.SenderName.Equals(agentName, StringComparison.InvariantCultureIgnoreCase) ? "You" : item.AdditionalDetails.SenderName;
        }

        if (item.MessageTo.Contains("newbusiness@insurer.example", StringComparison.InvariantCultureIgnoreCase))
        {
            var agentEmailContact = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "Email");
            return item.MessageFrom.Equals(agentEmailContact, StringComparison.InvariantCultureIgnoreCase) ? "You" : "Other Response";
        }

        return string.IsNullOrWhiteSpace(item.AdditionalDetails.SenderName) || item.AdditionalDetails.SenderName.ToUpper() == "SYSTEM" ? "MELLELIA" : item.AdditionalDetails.SenderName;
    }

    /// <summary>
    /// The text begins with a space because it is shown right after the sender name. A blank reply
    /// id means the message opened a thread.
    /// </summary>
    private string GetMessageType(string sender, string replyToId = "")
    {
        if (sender == "Other Response")
        {
            return string.Empty;
        }

        return string.IsNullOrWhiteSpace(replyToId) ? " Started a New Conversation" : " Replied";
    }

    /// <summary>
    /// The title is shown only on the message that opened the thread, where MessageId equals
    /// ThreadId, and only when it is non-blank and not the generic "New Business" title, compared
    /// in any case.
    /// </summary>
    private bool ShouldDisplayMessageTitle(MessageDetails message)
    {
        return message.MessageId == message.ThreadId && !string.IsNullOrWhiteSpace(message.MessageTitle) && message.MessageTitle.ToUpper() != "New Business".ToUpper();
    }

    private static bool ShouldDisplayMessageBody(MessageDetails message)
    {
        // hiding message body if the message is system generated and doesn't have a human written text
        return !string.IsNullOrWhiteSpace(message.MessageBody.HTMLData) && !message.MessageBody.HTMLData.Equals("New document(s) uploaded.", StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Opens the file read-only and copies all of it into memory. Both streams are disposed when
    /// the method returns, so only the byte array outlives the call.
    /// </summary>
    private static async Task<byte[]> GetImageStream(string imageLocation)
    {
        using var stream = new MemoryStream();
        using var imageStream = new FileStream(imageLocation, FileMode.Open, FileAccess.Read);
        await imageStream.CopyToAsync(stream);
        return stream.ToArray();
    }

    /// <summary>
    /// Fills in newMessage in place and wraps it in a send request. One fresh GUID serves as the
    /// MessageId, the TransRefGUID and, for a new thread, the ThreadId. A reply instead takes the
    /// ThreadId from latestReply, records latestReply's MessageId as InReplyToId, and copies its
    /// agency, servicing agent and transaction type. A line of business of "J" is sent as
    /// "Annuity"; any other value is sent as "Life".
    /// </summary>
    private SendMessageRequest GetMessageRequest(MessageDetails newMessage, MessageDetails latestReply, NBPolicySummary nbPolicyInfo, NBPolicyDetailsResponse nbPolicyDetails)
    {
        var uuid = Guid.NewGuid().ToString();
        // The clock is read once, so the message Date, CreationDate and CreationTime all describe
        // the same moment in local time.
        var timestamp = DateTime.Now;
        var customInfo = new Custom
        {
            UserId = BusinessFacade.Instance.LoggedInAgentUserId,
            UserRole = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_ROLE"],
            SenderName = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_NAME"],
            ServicingAgentName = nbPolicyDetails.AgentName,
            OwnerName = nbPolicyDetails.OwnerFullName,
            LineOfBusiness = nbPolicyInfo.LineOfBusiness == "J" ? "Annuity" : "Life",
            BusinessArea = "NewBusiness"
        };

        if (latestReply == null)
        {
            newMessage.ThreadId = uuid;
            customInfo.AgencyNumber = nbPolicyDetails.AgencyNumber;
            customInfo.ServicingAgentNumber = nbPolicyDetails.AgentNumber;
            customInfo.TransactionType = "Action Required";
        }
        else
        {
            newMessage.ThreadId = latestReply.ThreadId;
            newMessage.InReplyToId = latestReply.MessageId;
            customInfo.AgencyNumber = latestReply.AdditionalDetails.AgencyNumber;
            customInfo.ServicingAgentNumber = latestReply.AdditionalDetails.ServicingAgentNumber;
            customInfo.TransactionType = latestReply.AdditionalDetails.TransactionType;
        }

        // A null HoAssignedAppNumber is sent as an empty string, not omitted.
        newMessage.HOAssignedAppNumber = nbPolicyDetails.HoAssignedAppNumber ?? "";
        newMessage.MessageId = uuid;
        newMessage.Date = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
        newMessage.PolicyNumber = nbPolicyInfo.PolicyNumber;
        newMessage.MessageFrom = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_EMAIL"];
        newMessage.MessageTo = "newbusiness@insurer.example";
        newMessage.AdditionalDetails = customInfo;

        var requestString = new SendMessageRequest
        {
            EmailRequest = new MessageRequest
            {
                Email = newMessage,
                TransRefGUID = uuid,
                SourceInfo = new SourceInfo
                {
                    CreationDate = timestamp.ToString("yyyy-MM-dd"),
                    CreationTime = timestamp.ToString("HH:mm:ss"),
                    SourceInfoName = AGENT_PORTAL
                }
            }
        };

        return requestString;
    }

    /// <summary>
    /// Base64-encodes each document on its own task, waits for all of them, and then builds one
    /// upload request that carries every file as a PDF. The wait blocks the calling thread until
    /// encoding finishes. "Miscellaneous" is sent as document type "New Business"; any other
    /// requirement is used as the type directly.
    /// </summary>
    private UploadDocumentRequest GetUploadRequest(List<DocumentInfo> uploadDocumentList, string requirement, string policyNumber)
    {
        var uploadTaskList = new List<Task>();
        var uploadList = new List<UploadFile>();
        uploadDocumentList.ForEach(item =>
        {
            // The task kept in the list is the continuation returned by ContinueWith. Once it
            // completes, its UploadFile has been added. GetBase64EncodedString(item) resolves to
            // the DocumentInfo overload, and .Result blocks inside the worker task.
            uploadTaskList.Add(Task.Factory.StartNew(() => GetBase64EncodedString(item).Result).ContinueWith((response) =>
            {
                var response64 = response.Result;
                uploadList.Add(new UploadFile
                {
                    FileType = "PDF",
                    FileName = item.FileName,
                    FileContent = response64,
                    FileOrder = uploadDocumentList.IndexOf(item)
                });
            }));
        });

        if (uploadTaskList.Any(item => item != null && !item.IsCompleted))
        {
            // Only unfinished tasks are waited on. When WaitAll returns, every continuation has
            // run, so uploadList holds one entry per document.
            Task.WaitAll(uploadTaskList.Where(item => item != null && !item.IsCompleted).ToArray());
        }

        var documentType = requirement == "Miscellaneous" ? "New Business" : requirement;
        var keywords = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("PolicyNumber", policyNumber),
            new KeyValuePair<string, string>("Source", AGENT_PORTAL)
        };

        return new UploadDocumentRequest
        {
            UserId = BusinessFacade.Instance.LoggedInAgentUserId,
            ApplicationName = AGENT_PORTAL,
            BusinessArea = "NewBusiness",
            TransactionName = "Action Required",
            DocumentType = documentType,
            DocumentName = requirement,
            UploadedFiles = uploadList,
            UploadedFileCount = uploadList.Count,
            Keywords = keywords
        };
    }

    // these methods are only used for agent uploaded part
    private async Task<string> GetBase64EncodedString(DocumentInfo documentInfo)
    {
        // Reads the whole stream into a buffer sized from its Length and returns that buffer as
        // base64. A stream that cannot report its Length cannot be used here.
        var documentFile = await GetPdfStream(documentInfo);
        var bytes = new byte[documentFile.Length];
        documentFile.Read(bytes, 0, (int)documentFile.Length);
        return Convert.ToBase64String(bytes);
    }

    private async Task<Stream> GetPdfStream(DocumentInfo documentInfo)
    {
        // A picked FileResult is used when present; otherwise the file at FileLocation is opened
        // read-only. The caller receives the open stream.
        return documentInfo.FileResult == null ? new FileStream(documentInfo.FileLocation, FileMode.Open, FileAccess.Read) : await documentInfo.FileResult.OpenReadAsync();
    }

    /// <summary>
    /// Stores a policy's fetched messages in the demo cache, creating the dictionary first when it
    /// has no items. Dictionary.Add throws if the policy is already stored. GetNBMessages calls
    /// this only after a cache miss.
    /// </summary>
    private void SaveNBMessageListForDemoUser(string policyNumber, List<MessageDetails> messageList)
    {
        if (!BusinessFacade.Instance.NBMessageListForDemoUser.HasValidItem(false))
        {
            BusinessFacade.Instance.NBMessageListForDemoUser = new Dictionary<string, List<MessageDetails>>();
        }

        // mark the inbox messages as read too, if the inbox is loaded initially
        if (BusinessFacade.Instance.IsInboxLoadedForDemoUser && !BusinessFacade.Instance.InboxMessageListForDemoUser.HasValidItem(false))
        {
            // The new flags are cleared on this list itself before it is stored, so later demo
            // views show these messages as read.
            messageList.ForEach(item =>
            {
                item.IsNewMessage = false;
                if (item.MessageReplyList.HasValidItem(false))
                {
                    item.MessageReplyList.ForEach(reply =>
                    {
                        reply.IsNewMessage = false;
                    });
                }
            });
        }

        // adding message details to cache for the demouser
        BusinessFacade.Instance.NBMessageListForDemoUser.Add(policyNumber, messageList);
    }

    /// <summary>
    /// Simulates sending for the demo user without any service call. Any upload becomes a single
    /// attachment whose content is "AGENTDEMO". The message is added either as a new thread or as a
    /// reply to the thread found by its ThreadId, which GetMessageRequest has already set. The
    /// result always reports success with an empty response.
    /// </summary>
    private async Task<ServiceResponse<SendCaseCommunicationResponse>> PostNBMessageByDemoUser(MessageDetails newMessage, string policyNumber, bool isNewThread, List<DocumentInfo> uploadDocumentList = null, string requirement = "")
    {
        if (uploadDocumentList.HasValidItem(false))
        {
            var documentName = await UploadDocumentsByDemoUser(uploadDocumentList, requirement, policyNumber);
            var attachments = new List<Attachment> { new Attachment { DocumentContent = "AGENTDEMO", DocumentName = documentName } };
            newMessage.Attachments = attachments;
        }

        if (!BusinessFacade.Instance.NBMessageListForDemoUser.HasValidItem(false))
        {
            BusinessFacade.Instance.NBMessageListForDemoUser = new Dictionary<string, List<MessageDetails>>();
        }

        var demoUserMesageList = BusinessFacade.Instance.NBMessageListForDemoUser.ContainsKey(policyNumber) ? BusinessFacade.Instance.NBMessageListForDemoUser[policyNumber] : new List<MessageDetails>(); // fetch the demo user message list fro dictionry

        // The Source is set to this app so IsAgentMessage and GetMessageSenderText treat the
        // message as the agent's own. Subject and body are copied into the title and body fields
        // the thread display reads.
        newMessage.Source = AGENT_PORTAL;
        newMessage.MessageTitle = newMessage.Subject;
        newMessage.MessageBody = newMessage.Body;

        if (isNewThread)
        {
            demoUserMesageList.Add(newMessage);
        }
        else
        {
            // For a reply, the ThreadId came from latestReply, so this finds the thread's parent
            // message in the cached list.
            var threadMessage = demoUserMesageList.FirstOrDefault(item => item.ThreadId == newMessage.ThreadId);
            if (threadMessage.MessageReplyList.HasValidItem(false))
            {
                threadMessage.MessageReplyList.Add(newMessage);
            }
            else
            {
                threadMessage.MessageReplyList = new List<MessageDetails> { newMessage };
            }
        }

        // When the policy already had a list, this stores the same list object again. Otherwise it
        // adds the newly created list under the policy number.
        if (BusinessFacade.Instance.NBMessageListForDemoUser.ContainsKey(policyNumber))
        {
            BusinessFacade.Instance.NBMessageListForDemoUser[policyNumber] = demoUserMesageList;
        }
        else
        {
            BusinessFacade.Instance.NBMessageListForDemoUser.Add(policyNumber, demoUserMesageList);
        }

        return new ServiceResponse<SendCaseCommunicationResponse>
        {
            IsSuccess = true,
            Result = new SendCaseCommunicationResponse()
        };
    }

    /// <summary>
    /// Saves the first document locally through PlatformHelper.SavePdf. If the policy has cached
    /// pending requirements, it sets the one whose Requirement equals requirementName exactly to
    /// "IN REVIEW". It then waits 2000 milliseconds and returns the file name, which becomes the
    /// demo attachment's name.
    /// </summary>
    private async Task<string> UploadDocumentsByDemoUser(List<DocumentInfo> documentInfoList, string requirementName, string policyNumber)
    {
        // Static delay and save for one document only as because agent can upload one document at a time in UI
        var document = documentInfoList[0];
        var file = await GetPdfStream(document);
        var stream = new MemoryStream();
        file.CopyTo(stream);
        PlatformHelper.SavePdf(stream, document.FileName);

        // Change requirement status to "In Review" if pending requirements list has the policy number
        if (BusinessFacade.Instance.NBPendingRequirementsForDemoUser.HasValidItem(false) && BusinessFacade.Instance.NBPendingRequirementsForDemoUser.ContainsKey(policyNumber))
        {
            var requirementFound = BusinessFacade.Instance.NBPendingRequirementsForDemoUser[policyNumber].FirstOrDefault(item => item.Requirement == requirementName);
            if (requirementFound != null)
            {
                // This changes the cached list that GetNBPolicyDetails reuses for the demo user,
                // so on the next load of the policy this requirement moves into
                // ActionInProgressList.
                requirementFound.Status = "IN REVIEW";
            }
        }

        // The fixed delay happens after the file is saved and the status is changed, so the wait
        // imitates a real upload without holding up those steps.
        await Task.Delay(2000);
        return document.FileName;
    }

    #endregion
}
