/*
 * Turns web-service responses about one in-force policy into data ready for display: tabs, cards,
 * lists, rows and chart slices. Most methods that call a service build a ServiceUrlInfo from the
 * signed-in agent held by BusinessFacade.Instance, call InvokeWebService and then reshape the
 * result. Failures are logged and returned as a ServiceResponse carrying a fixed apology message,
 * or as an empty list. GetClientPolicyDetails walks the tab, card and field tree, hiding entries
 * and sending multi-valued fields to the beneficiary, rider, owner and agent builders. Fund data
 * flows from GetFundAllocationsList into GetAllocationsChartData and
 * UpdateFundLevelInterestCreditedInfo, while the Is…Required and eligibility checks decide which
 * tabs appear.
 */
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using NordaVo.Models;
using NordaVo.Utilities;
using Constants = NordaVo.Utilities.Constants;

namespace NordaVo.Business
{
    public class ClientPolicyManager : BaseManager, IClientPolicyManager
    {
        #region Constants
        /// <summary>
        /// Product classes, compared against the upper-cased ProductClass, for which
        /// IsAllocationsTabRequired returns false.
        /// </summary>
        private static readonly List<string> RESTRICTED_PRODUCT_CLASS_LIST = new()
        {
            "UNIVERSAL LIFE",
            "SURVIVORSHIP UNIVERSAL LIFE",
            "WHOLE LIFE",
            "TERM LIFE"
        };

        /// <summary>
        /// Annuity product classes; IsAllocationsTabRequired hides the allocations tab for these
        /// when InterestType is exactly "F".
        /// </summary>
        private static readonly List<string> ANNUITY_PRODUCT_CLASS_LIST = new()
        {
            "ANNUITY",
            "VARIABLE ANNUITY"
        };

        /// <summary>
        /// Compared with the raw PaymentMethod in GetPolicyTransactions, before that field is
        /// rewritten with the From/To prefix.
        /// </summary>
        private const string RETURNED_PAYMENT = "Returned Payment";
        /// <summary>
        /// Format strings applied to PaymentMethod: From is used when AmountFrom is positive and To
        /// otherwise, so a method "Check" becomes "From: Check" or "To: Check".
        /// </summary>
        private const string POSTED_FROM = "From: {0}";
        private const string POSTED_TO = "To: {0}";
        /// <summary>
        /// Matched, together with LOAN_COLLATERAL, as substrings of the trimmed, upper-cased fund
        /// name by IsRequestedAllocationVisible.
        /// </summary>
        private const string BASIC_STRATEGY = "BASIC STRATEGY";
        /// <summary>
        /// GetFundAllocationsList drops a fund only when it has this name and fund number 199; the
        /// name is compared upper-cased but not trimmed.
        /// </summary>
        private const string LN_ACCUMULATION = "LN ACCUMULATION";
        private const string LOAN_COLLATERAL = "LOAN COLLATERAL";

        #endregion

        #region Overrides

        /// <summary>
        /// Fetches the policy detail tree and reshapes it in place. Hidden tabs are dropped and
        /// each remaining tab gets its position in Index. Cards and fields are flagged Hidden
        /// rather than removed. Multi-valued fields get a KeyValueListCollection, and FootNote
        /// cards become the tab's FootNotes. A failed or empty fetch, or any exception, yields the
        /// generic error response.
        /// </summary>
        public async Task<ServiceResponse<ClientPolicyDetailsResponse>> GetClientPolicyDetails(InforcePolicyInformation policyInfo)
        {
            // Built up front so every failure path below returns the same message.
            var errorResponse = new ServiceResponse<ClientPolicyDetailsResponse>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time.",
            };

            try
            {
                var policyDetailsResponse = await FetchClientPolicyDetails(policyInfo);

                // A missing result or an empty section list counts as a failure, so later code can
                // read Sections without null checks on the list itself.
                if (!policyDetailsResponse.IsSuccess || policyDetailsResponse.Result == null || !policyDetailsResponse.Result.Sections.HasValidItem())
                {
                    return errorResponse;
                }


                #region For Adding Insured Agency details From Header Box to Basic Info.

                // Only the first section titled Policy receives the Basic Info card.
                var policySection = policyDetailsResponse.Result.Sections.FirstOrDefault(item => item.Title == "Policy");

                if (policySection != null)
                {
                    var subSectionsList = policySection.SubSections ?? new List<SubSection>();

                    var headerSection = policyDetailsResponse.Result.Sections.FirstOrDefault(item => item.Hidden && item.Title == "Header Box");

                    // The Header Box section is hidden, so its fields reach the screen only by
                    // being copied into a new first "Basic Info" card of the Policy tab.
                    // Without a hidden Header Box section, no Basic Info card is added.
                    if (headerSection != null)
                    {
                        subSectionsList.Insert(0, new SubSection
                        {
                            Title = "Basic Info",
                            Fields = headerSection.Fields
                        });
                    }
                }

                #endregion


                #region For Removing Hidden Sections and SubSections

                // Hidden tabs are removed before indexing, so Index counts visible tabs only.
                var sections = policyDetailsResponse.Result.Sections.Where(item => !item.Hidden).ToList();
                List<string> titleList = sections.Select(item => item.Title).ToList();

                sections.ForEach(tab =>
                {
                    // Index is the position of the first visible tab with this title. With visible
                    // Policy, Values and a third tab, the indices are 0, 1 and 2; two tabs with
                    // the same title would share the first one's index.
                    tab.Index = titleList.IndexOf(tab.Title);

                    // Tabs without any visible sub-section are left untouched, footnotes included.
                    if (tab.SubSections.HasValidItem(true) && tab.SubSections.Any(item => !item.Hidden))
                    {
                        // FootNote cards are left out here and handled after the card loop.
                        List<SubSection> card = tab.SubSections.Where(item => !item.Hidden && item.Title != "FootNote").ToList();

                        if (card != null)
                        {
                            // Only the first visible non-FootNote card opens expanded, when there
                            // is one.
                            if (card.Count > 0) card[0].IsExpanded = true;

                            //To Avoid restricted cards data
                            card.ForEach(card =>
                            {
                                // A card is processed only when it has at least one visible field;
                                // otherwise the else branch hides the whole card.
                                if (card.Fields.HasValidItem(true) && card.Fields.Any(item => !item.Hidden))
                                {
                                    List<Field> fieldsList = card.Fields.Where(item => !item.Hidden).ToList();


                                    fieldsList.ForEach(field =>
                                    {
                                        // HasMultipleValues decides below whether the field goes
                                        // to a list builder or is treated as a single value.
                                        field.HasMultipleValues = field.FieldValueDictionaryList.HasValidItem(true);

                                        //Hide Separate Fund Values and Strategy Values cards if exists
                                        if (tab.Title == "Values")
                                        {
                                            // The return only leaves this field's lambda. The card
                                            // stays hidden while its remaining fields still pass
                                            // through the same lambda.
                                            if (card.Title == "Fund Values" || card.Title == "Strategy Values")
                                            {
                                                card.Hidden = true;
                                                return;
                                            }
                                        }


                                        #region For Riders

                                        if (tab.Title == "Policy" && card.Title == "Riders" && field.FieldName == "Rider Type")
                                        {
                                            //Hide Riders Card, when RiderType is "-" OR empty
                                            if (string.IsNullOrWhiteSpace(field.FieldValue) || field.FieldValue.Trim() == "-")
                                            {
                                                // Only a single-valued Rider Type can hide the card
                                                // this way. A dash or blank value that comes with a
                                                // dictionary list still goes on to the rider builder
                                                // further down.
                                                if (!field.HasMultipleValues)
                                                {
                                                    card.Hidden = true;
                                                    return;
                                                }
                                            }
                                        }

                                        #endregion


                                        // Branch order matters. Beneficiary fields come first,
                                        // then riders, then named Customer Information and Agent
                                        // Information fields. A field in those two cards with any
                                        // other name falls through to the generic key/value
                                        // builder, because its branch does not return.
                                        if (field.HasMultipleValues)
                                        {
                                            #region For Beneficiaries
                                            // Beneficiary dictionaries are merged into one list,
                                            // de-duplicated by name, and then rendered as a single
                                            // Primary Beneficiary entry by SetBeneficiaryDetails.
                                            if (IsBeneficiaryNode(tab.Title, card.Title, field.FieldName))
                                            {
                                                var beneficiaryList = new List<BeneficiaryDetails>();

                                                field.FieldValueDictionaryList.ForEach(dicItem => { GetBeneficiaryDetails(dicItem, beneficiaryList); });

                                                SetBeneficiaryDetails(card, field, beneficiaryList);
                                                return;
                                            }

                                            #endregion


                                            #region For Riders

                                            else if (tab.Title == "Policy" && card.Title == "Riders" && field.FieldName == "Rider Type")
                                            {
                                                // Each dictionary becomes a RiderDetails entry
                                                // through GetRiderDetails, which may also set the
                                                // card's FootNote. SetRiderDetails then hides the
                                                // field or fills one key/value list from those
                                                // entries.
                                                var ridersList = new List<RiderDetails>();

                                                field.FieldValueDictionaryList.ForEach(dicItem => { GetRiderDetails(card, dicItem, ridersList); });


                                                SetRiderDetails(field, ridersList);
                                                return;
                                            }
                                            #endregion


                                            #region For Insured & Owner Details

                                            else if (tab.Title == "Policy" && card.Title == "Customer Information")
                                            {
                                                // Annuitant, Insured and Owner share
                                                // SetInsuredOwnerDetails, which hides the field when
                                                // no entry survives.
                                                if (field.FieldName == "Annuitant" || field.FieldName == "Insured" || field.FieldName == "Owner")
                                                {
                                                    SetInsuredOwnerDetails(field);
                                                    return;
                                                }
                                            }
                                            #endregion


                                            #region For Split Agents Details

                                            else if (tab.Title == "Policy" && card.Title == "Agent Information")
                                            {
                                                // SetSplitAgentsDetails labels agents outside the
                                                // user's first agency as Other Agency.
                                                if (field.FieldName == "Agents")
                                                {
                                                    SetSplitAgentsDetails(field);
                                                    return;
                                                }
                                            }
                                            #endregion


                                            #region For Others

                                            // Generic case: each dictionary in
                                            // FieldValueDictionaryList becomes one
                                            // KeyValueListItem whose entries follow the
                                            // dictionary's key enumeration, and a null value stays
                                            // null instead of becoming text. The dictionaries
                                            // {a:1, b:2} and {a:3} give two lists, [a=1, b=2] and
                                            // [a=3].
                                            var KeyValueListCollection = new List<KeyValueListItem>();

                                            field.FieldValueDictionaryList.ForEach(dicItem =>
                                            {
                                                var keyValueList = new List<KeyValueItem>();

                                                if (dicItem.Keys.HasValidItem())
                                                {
                                                    dicItem.Keys.ToList().ForEach(item =>
                                                    {
                                                        keyValueList.Add(new KeyValueItem
                                                        {
                                                            Key = item,
                                                            Value = dicItem[item]?.ToString()
                                                        });
                                                    });
                                                }


                                                KeyValueListCollection.Add(new KeyValueListItem
                                                {
                                                    KeyValueList = keyValueList
                                                });
                                            });


                                            field.KeyValueListCollection = KeyValueListCollection;
                                            #endregion
                                        }
                                        else
                                        {
                                            // A single-valued beneficiary field gets the same
                                            // placeholder that SetBeneficiaryDetails uses for an
                                            // empty list.
                                            if (IsBeneficiaryNode(tab.Title, card.Title, field.FieldName))
                                            {
                                                field.FieldName = "Beneficiary";
                                                field.FieldValue = "SEE SIGNED FORM";
                                            }
                                        }
                                    });


                                    // Checked after the field loop so that fields hidden by the
                                    // helpers above also count; a card left with nothing visible
                                    // is hidden.
                                    if (card.Fields.All(item => item.Hidden))
                                    {
                                        card.Hidden = true;
                                    }

                                }
                                else
                                {
                                    card.Hidden = true;
                                }
                            });


                            #region For Notes (FootNote Tabs )

                            // Note cards are read again from the tab's sub-sections, because the
                            // card list above excluded them.
                            var notes = tab.SubSections.Where(item => !item.Hidden && item.Title == "FootNote").ToList();

                            if (notes.HasValidItem(true))
                            {
                                List<string> notesList = new List<string>();

                                // Every note card is hidden whether or not it added text, so its
                                // content appears only through tab.FootNotes.
                                notes.ForEach(noteCard =>
                                {
                                    if (noteCard.Fields.HasValidItem())
                                    {
                                        if (noteCard.Fields.Where(item => !item.Hidden && !string.IsNullOrWhiteSpace(item.FieldValue)).HasValidItem())
                                        {
                                            noteCard.Fields.ForEach(item =>
                                            {
                                                notesList.Add(item.FieldValue);
                                            });
                                        }
                                    }

                                    noteCard.Hidden = true;
                                });

                                // When the tab has note cards, FootNotes is replaced even if no
                                // text was gathered; HasFootNotes then stays false.
                                tab.FootNotes = notesList;
                                tab.HasFootNotes = notesList.HasValidItem();
                            }

                            #endregion
                        }
                    }
                });

                #endregion


                // PolicyDetails passes through unchanged, and Sections holds only the visible tabs
                // with the flags and lists set above.
                var response = new ClientPolicyDetailsResponse { PolicyDetails = policyDetailsResponse.Result.PolicyDetails, Sections = sections };
                return new ServiceResponse<ClientPolicyDetailsResponse> { IsSuccess = true, Result = response };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Decides whether the GLIR tab is shown. Each validation below can only rule the policy
        /// out, and only the LSWVTG system code can get past the first one. A policy that passes
        /// every check is shown only if IsGlirActive finds an active GLIR or EDB rider.
        /// </summary>
        public bool IsGlirTabRequired(InforcePolicyDetails policyDetails)
        {
            if (policyDetails == null) { return false; }

            #region Validations

            if (policyDetails.SystemCode != "LSWVTG") { return false; }

            // ContractType is upper-cased but not trimmed, while ProductClass is both trimmed and
            // upper-cased before comparing.
            if (policyDetails.ContractType?.ToUpper() == "S" || policyDetails.ProductClass?.Trim().ToUpper() == "SINGLE_PREMIUM_DEFERRED_ANNUITY") { return false; }

            // InterestType is checked null-safely, like the other fields checked here.
            if (policyDetails.InterestType?.ToUpper() == "FIXED") { return false; }

            // Plan codes are matched exactly, with no case or whitespace changes.
            if (Constants.UI.GLIR_RESTRICTED_PLAN_CODES.Contains(policyDetails.PlanCode)) { return false; }

            if (policyDetails.BenefitResponsiveRiderIndicator?.Trim().ToUpper() == "Y") { return false; }

            // Only a parsed value of zero or less blocks the tab. "0.00" returns false here, while
            // a null or unparseable amount such as "abc" lets the checks continue.
            if (double.TryParse(policyDetails.IncomeBaseAmount, out double incomeBaseAmount) && incomeBaseAmount <= 0) { return false; }

            #endregion

            return IsGlirActive(policyDetails);
        }

        /// <summary>
        /// Decides whether the allocations tab is shown. It rules out restricted product classes,
        /// fixed annuities and empty non-annuity policies, then requires at least one fund with a
        /// name.
        /// </summary>
        public bool IsAllocationsTabRequired(InforcePolicyDetails policyDetails)
        {
            if (policyDetails == null) { return false; }

            // Upper-cased but not trimmed. A null class matches neither list and counts as
            // non-ANNUITY below.
            var prodectClass = policyDetails.ProductClass?.ToUpper();

            if (RESTRICTED_PRODUCT_CLASS_LIST.Contains(prodectClass)) { return false; }

            if (ANNUITY_PRODUCT_CLASS_LIST.Contains(prodectClass) && policyDetails.InterestType == "F") { return false; }

            // Only the exact class ANNUITY is exempt from the zero-value check. A VARIABLE
            // ANNUITY, or a null class, with AccumulatedValue 0 returns false.
            if (prodectClass != "ANNUITY" && policyDetails.AccumulatedValue == 0) { return false; }

            if (!policyDetails.FundInfo.HasValidItem()) { return false; }

            return policyDetails.FundInfo.Any(item => !string.IsNullOrWhiteSpace(item.FundName));
        }

        /// <summary>
        /// Fetches one page of correspondence and returns it as a one-entry dictionary. The key is
        /// the document list and the value says whether another page may exist.
        /// </summary>
        public async Task<ServiceResponse<Dictionary<List<CorrespondenceDocument>, bool>>> GetCorrespondenceDocuments(Filters filters, string policyNumber, string systemCode, int pageIndex)
        {
            var errorResponse = new ServiceResponse<Dictionary<List<CorrespondenceDocument>, bool>>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var response = await FetchCorrespondenceDocuments(filters, policyNumber, systemCode, pageIndex);

                // A failed call or a null list is an error, while an empty list is a success.
                if (!response.IsSuccess || response.Result == null) { return errorResponse; }

                //Update only Document Date in 'MM/dd/yyyy' format
                var documents = response.Result.HasValidItem() ? response.Result : new List<CorrespondenceDocument>();
                // A successful call with no documents still returns an empty list, with
                // hasMoreItems false.
                documents.ForEach(item => { item.DocumentDateFormatted = item.DocumentDate.ToDateString("MM/dd/yyyy", true); });

                // FetchCorrespondenceDocuments asks for pages of 20, so a full page signals that
                // more may follow. A last page of exactly 20 items still reports true, and the
                // next request then comes back empty.
                bool hasMoreItems = documents.Count == 20;

                return new ServiceResponse<Dictionary<List<CorrespondenceDocument>, bool>>
                {
                    IsSuccess = true,
                    Result = new Dictionary<List<CorrespondenceDocument>, bool>
                    {
                        { documents, hasMoreItems }
                    }
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Returns the document type names as ItemCell rows for a filter list. Any exception is
        /// logged, and the list built so far, usually empty, is returned instead of an error.
        /// </summary>
        public async Task<List<ItemCell>> GetCorrespondenceDocumentTypes(string policyNumber)
        {
            var filterList = new List<ItemCell>();

            try
            {
                var serviceUrlInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.CorrespondenceDocumentTypes,
                    RequestType = WebServiceRequestType.Get,
                    UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                    WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
                };

                // This GET request carries the policy number in the URL path rather than in a
                // body.
                var url = string.Format("app-agentservices/correspondence/getdocumenttypes/{0}/v1", policyNumber);

                //Fetch Types list 
                var response = await InvokeWebService<List<string>>(serviceUrlInfo, url);

                // Only Result is checked; a null or empty result leaves the list empty.
                if (response.Result.HasValidItem())
                {
                    response.Result.ForEach(item =>
                    {
                        filterList.Add(new ItemCell
                        {
                            Text = item
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return filterList;
        }

        /// <summary>
        /// Fetches one page of transactions and formats each one's date, amount and payment method
        /// label. The result has the same one-entry dictionary shape as GetCorrespondenceDocuments.
        /// </summary>
        public async Task<ServiceResponse<Dictionary<List<PolicyTransaction>, bool>>> GetPolicyTransactions(Filters filters, string policyNumber, int pageIndex)
        {
            var errorResponse = new ServiceResponse<Dictionary<List<PolicyTransaction>, bool>>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var response = await FetchPolicyTransactions(filters, policyNumber, pageIndex);

                if (!response.IsSuccess || response.Result == null) { return errorResponse; }


                //Update only Posting Date in 'MM/dd/yyyy' format
                var transactions = response.Result.TransactionHistoryDetails.HasValidItem(true) ? response.Result.TransactionHistoryDetails : new List<PolicyTransaction>();

                transactions.ForEach(item =>
                {
                    item.PostingDateFormatted = item.PostingDate.ToDateString("MM/dd/yyyy", true);

                    /* Update Amount of Payment Method */

                    item.IsAmountFrom = item.AmountFrom > 0;
                    // The From amount wins when it is positive; otherwise the To amount is shown.
                    // AmountFrom 0 with AmountTo 150 gives 150 and the To label.
                    var amount = item.IsAmountFrom ? item.AmountFrom : item.AmountTo;
                    // Must run before PaymentMethod is rewritten at the end of this lambda,
                    // because the added prefix would stop the comparison from matching.
                    item.IsReturnedPayment = item.PaymentMethod == RETURNED_PAYMENT;

                    // A returned payment flips the chosen amount's sign, so the 150 above becomes
                    // -150.
                    if (item.IsReturnedPayment)
                    {
                        amount *= -1;   //To back to original amount sign
                    }

                    //Format Payment Amount
                    item.PaymentAmount = amount.ToAmountFormat(true, 0);
                    item.PaymentMethod = string.Format(item.IsAmountFrom ? POSTED_FROM : POSTED_TO, item.PaymentMethod);
                });

                // More pages are assumed only when exactly 20 transactions came back.
                bool hasMoreItems = transactions.Count == 20;

                return new ServiceResponse<Dictionary<List<PolicyTransaction>, bool>>
                {
                    IsSuccess = true,
                    Result = new Dictionary<List<PolicyTransaction>, bool>
                    {
                        { transactions, hasMoreItems }
                    }
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Works like GetCorrespondenceDocumentTypes, but posts the policy number in the request
        /// body and reads the names from TransactionFilterList.
        /// </summary>
        public async Task<List<ItemCell>> GetTransactionTypes(string policyNumber)
        {
            var filterList = new List<ItemCell>();

            try
            {
                var serviceUrlInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.TransactionTypes,
                    RequestType = WebServiceRequestType.Post,
                    UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                    WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
                };

                //Request Params
                var requestParams = new { PolicyNumber = policyNumber };

                //Fetch Types list 
                var response = await InvokeWebService<TransactionTypesResponse>(serviceUrlInfo, "app-agentservices/inforce/gettransactiontypes", requestParams);

                if (response.Result != null && response.Result.TransactionFilterList.HasValidItem())
                {
                    response.Result.TransactionFilterList.ForEach(item =>
                    {
                        filterList.Add(new ItemCell
                        {
                            Text = item
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return filterList;
        }

        /// <summary>
        /// Groups transactions under one key per distinct PostingDateFormatted, so posting dates A,
        /// B, A give two keys, with A holding the first and third items. It relies on
        /// GetPolicyTransactions having set the formatted dates. On an exception, the groups built
        /// so far are returned.
        /// </summary>
        public Dictionary<string, List<PolicyTransaction>> GetGroupedTransactionsList(List<PolicyTransaction> transactionList)
        {
            var groupedTransactionsList = new Dictionary<string, List<PolicyTransaction>>();

            try
            {
                transactionList.Select(item => item.PostingDateFormatted).Distinct().ToList().ForEach(item =>
                {
                    groupedTransactionsList.Add(item, transactionList.Where(transaction => transaction.PostingDateFormatted == item).ToList());
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return groupedTransactionsList;
        }


        /// <summary>
        /// Fetches GLIR income projections and prepares bar heights. A failed fetch returns the
        /// service's own response, error message included, while projections that fail validation
        /// return the generic error.
        /// </summary>
        public async Task<ServiceResponse<GLIRProjectionsResponse>> GetProjectionsData(GLIRProjectionsRequest projectionsRequest)
        {
            var errorResponse = new ServiceResponse<GLIRProjectionsResponse>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var response = await FetchGLIRProjections(projectionsRequest);

                if (!response.IsSuccess || response.Result == null)
                {
                    return response;
                }

                var projections = UpdateProjectionsUIElements(response.Result);

                if (projections == null)
                {
                    return errorResponse;
                }

                return new ServiceResponse<GLIRProjectionsResponse> { IsSuccess = true, Result = projections };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Builds the fund list for the allocations tab in a fixed order. It filters and sorts by
        /// value, drops empty life funds, fetches pending allocations for annuities, merges
        /// strategies 154 and 107, and fills display fields and colors. It then drops empty annuity
        /// funds without pending changes and moves the basic strategy last. Any exception yields an
        /// empty list.
        /// </summary>
        public async Task<List<FundInformation>> GetFundAllocationsList(InforcePolicyDetails policyDetails, string policyNumber, string productCode)
        {
            try
            {
                if (!policyDetails.FundInfo.HasValidItem())
                {
                    return new List<FundInformation>();
                }

                // Funds without a name are dropped, as is a fund that is both number 199 and named
                // LN ACCUMULATION; a fund matching only one of the two stays. Sorting by
                // FundValue, largest first, also sets the color order below.
                var fundInfoList = policyDetails.FundInfo
                    .Where(item => !string.IsNullOrWhiteSpace(item.FundName) && (item.FundNumber != 199 || item.FundName.ToUpper() != LN_ACCUMULATION))
                    .OrderByDescending(item => item.FundValue)
                    .ToList();

                if (!fundInfoList.HasValidItem())
                {
                    return new List<FundInformation>();
                }


                // The LSWVTG system code selects the annuity path throughout this method.
                var isAnnuity = policyDetails.SystemCode == "LSWVTG";

                #region Remove 0.00 Allocations (except when funds value is fond in Annuity)

                if (!isAnnuity)
                {
                    // A life fund is removed only when both its value and its allocation
                    // percentage are zero. Annuity funds wait until pending allocations are known.
                    fundInfoList.RemoveAll(item => item.FundValue == 0 && item.FundAllocationPercentage == 0);
                }

                #endregion


                // Pending allocations are fetched only for annuities; FillAnnuityFundDetails
                // accepts the null used otherwise.
                var pendingAllocations = isAnnuity ? await FetchPendingAllocations(policyNumber) : null;


                #region Remove First Strategy when second is available

                // When fund 154 is present, fund 107 is removed, and the loop below renames 154 to
                // Indexed Strategy 3.
                if (fundInfoList.Any(item => item.FundNumber == 154) && fundInfoList.Any(item => item.FundNumber == 107))
                {
                    fundInfoList.RemoveAll(item => item.FundNumber == 107);
                }

                #endregion


                fundInfoList.ForEach(item =>
                {
                    item.FundName = item.FundNumber == 154 ? "Indexed Strategy 3" : item.FundName.Trim();
                    // The allocation is the fund's share of AccumulatedValue as a percentage
                    // string, as worked out in GetFundAllocation.
                    item.FundAllocation = GetFundAllocation(item.FundValue, policyDetails.AccumulatedValue);

                    //Get Color from static list for funds
                    var itemIndex = fundInfoList.FindIndex(f => f.FundName == item.FundName);
                    // The color index is that of the first fund with the same name, so funds with
                    // equal names share a color. Colors are set before the later removals and the
                    // basic strategy move, so each color follows its fund, not its final position.
                    item.IdentifierColor = Helpers.GetRandomColor(itemIndex);


                    if (isAnnuity)
                    {
                        // Annuity and life funds get different detail fields; the return skips the
                        // life filler for annuities.
                        FillAnnuityFundDetails(item, pendingAllocations, policyDetails.InterestType);
                        return;
                    }

                    FillLifeFundDetails(item, policyDetails, productCode);
                });


                #region Remove Allocations (only when not any Pending Allocation on them for Annuity)

                if (isAnnuity)
                {
                    // FillAnnuityFundDetails gives every annuity fund an AnnuityFundDetails
                    // dictionary above, so this lookup always has one to read. A zero fund stays
                    // when it carries a differing pending allocation.
                    fundInfoList.RemoveAll(item =>
                        item.FundValue == 0 &&
                        item.FundAllocationPercentage == 0 &&
                        !item.AnnuityFundDetails.ContainsKey("Pending Allocation"));
                }

                #endregion


                #region Adjust Index of Base Strategy (move Basic Strategy to last always)

                // Only the first basic strategy fund is moved. This step runs after all removals,
                // so that fund ends up last.
                var basicStrategy = fundInfoList.FirstOrDefault(item => item.IsBasicStrategy);

                if (basicStrategy != null)
                {
                    fundInfoList.Remove(basicStrategy);
                    fundInfoList.Add(basicStrategy);
                }

                #endregion

                return fundInfoList;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new List<FundInformation>();
            }
        }

        /// <summary>
        /// Turns fund allocations into ring chart slices, counting only funds whose FundAllocation
        /// parses to a positive number. With none, two equal gray halves are returned; with one,
        /// two halves in that fund's color fill the ring. Otherwise each fund gets a slice of its
        /// percentage and any remainder up to 100 is gray, so 60 and 30 give slices of 60, 30 and
        /// gray 10.
        /// </summary>
        public List<ChartData> GetAllocationsChartData(List<FundInformation> fundInfoList)
        {
            try
            {
                //Filter Funds that has valid Allocation
                var filteredList = fundInfoList.Where(item =>
                    double.TryParse(item.FundAllocation, out double allocation) && allocation > 0);


                //Add static Chart data if no Funds found
                if (!filteredList.HasValidItem())
                {
                    return new List<ChartData>
                    {
                        new ChartData(50, Color.FromArgb("#D4D8E1"), ""),
                        new ChartData(50, Color.FromArgb("#D4D8E1"), ""),
                    };
                }


                //Add static Chart data if single Funds only found
                if (filteredList.Count() == 1)
                {
                    return new List<ChartData>
                    {
                        new ChartData(50, filteredList.FirstOrDefault().IdentifierColor, ""),
                        new ChartData(50, filteredList.FirstOrDefault().IdentifierColor, ""),
                    };
                }

                double totalPercentage = 0;
                var chartDataList = new List<ChartData>();


                // filteredList is a deferred query, so the filter and parse run again here; items
                // that passed the filter always parse.
                filteredList.ToList().ForEach(item =>
                {
                    double.TryParse(item.FundAllocation, out double allocation);
                    chartDataList.Add(new ChartData(allocation, item.IdentifierColor, ""));
                    totalPercentage += allocation;
                });

                // Add the remaining percentage as gray color using static gray silver color value in hex
                if (totalPercentage <= 100)
                {
                    // A total of exactly 100 still adds a gray slice of size 0, while a total
                    // above 100, such as 50.01 plus 50.00, adds none.
                    chartDataList.Add(new ChartData(100 - totalPercentage, Color.FromArgb("#D4D8E1"), ""));
                }

                return chartDataList;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);

                //Add static Chart data if nothing found
                return new List<ChartData>
                {
                    new ChartData(50, Color.FromArgb("#D4D8E1"), ""),
                    new ChartData(50, Color.FromArgb("#D4D8E1"), ""),
                };
            }
        }


        /// <summary>
        /// The system code, an InterestType other than exactly "Indexed" and a restricted plan code
        /// each rule the policy out. After that, VTG policies depend on their funds and all others
        /// depend on the loan count.
        /// </summary>
        public bool IsEligibleForInterestCredited(InforcePolicyDetails policyDetails, List<FundInformation> fundInfoList)
        {
            if (policyDetails.SystemCode == "INS" || policyDetails.SystemCode == "FAST") { return false; }
            if (policyDetails.InterestType != "Indexed") { return false; }
            if (Constants.UI.RESTRICTED_PLAN_CODES.Contains(policyDetails.PlanCode)) { return false; }

            if (policyDetails.SystemCode == "VTG")
            {
                // For VTG, the presence of a fixed strategy fund anywhere makes the policy
                // ineligible. A fund with no name is not one.
                return !fundInfoList.Any(item => item.FundNumber == 105 || item.FundName?.ToUpper() == "FIXED STRATEGY");
            }

            // Eleven or more loans make the policy ineligible, while exactly ten still passes.
            return policyDetails.TotalNumberOfLoans <= 10; //Skip interest credited data if total number of loans exceeds 10
        }

        /// <summary>
        /// Posts the request as given and returns the service response without reshaping it or
        /// catching errors. The URL carries CurrentAgentUserId, whereas FetchGLIRProjections uses
        /// LoggedInAgentUserId.
        /// </summary>
        public async Task<ServiceResponse<InterestCreditedResponse>> FetchInterestCreditedInformation(InterestCreditedRequest interestCreditedRequest)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.InterestCredited,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var url = string.Format("customers/{0}/policies/creditinterestdetails/v1", BusinessFacade.Instance.CurrentAgentUserId);


            return await InvokeWebService<InterestCreditedResponse>(serviceUrlInfo, url, interestCreditedRequest);
        }

        /// <summary>
        /// Copies fund-level interest figures onto the fund with the same FundNumber and returns
        /// the same instance; basic strategy funds come back untouched. A matching entry with a
        /// positive earned total and a credit of 3.2 sets CreditedInterest to "3.2%" and marks
        /// interest as available. If either value is zero, nothing changes.
        /// </summary>
        public FundInformation UpdateFundLevelInterestCreditedInfo(FundInformation fund,
            List<FundCreditInterestInfo> fundLevelInterestCreditedList, string systemCode)
        {
            if (fund.IsBasicStrategy)
            {
                return fund;
            }

            // The zero placeholders below are added only when the whole list is missing or empty.
            // A non-empty list that lacks this fund leaves the fund unchanged.
            if (fundLevelInterestCreditedList.HasValidItem())
            {
                //Match fund from Fundlevel Interest list by FundNumber to Fund
                var fundLevelInterestInfo = fundLevelInterestCreditedList.FirstOrDefault(item => item.FundNumber == fund.FundNumber);

                if (fundLevelInterestInfo != null)
                {
                    if (fundLevelInterestInfo.TotalInterestEarnedFundlevel > 0 && fundLevelInterestInfo.CreditInterestPercentageFundlevel > 0)
                    {
                        // As for the zero values below, the earned total is an amount and the
                        // credit a percentage.
                        fund.InterestEarned = fundLevelInterestInfo.TotalInterestEarnedFundlevel.ToAmountFormat();
                        fund.CreditedInterest = fundLevelInterestInfo.CreditInterestPercentageFundlevel + "%";
                        fund.IsInterestCreditedAvailable = true;
                    }
                }
            }
            //Add zero values to VTG Funds with indicator "I", when no Fundlevel Interest list is found from backend
            else if (systemCode == "VTG" && fund.FundIndicator == "I")
            {
                fund.CreditedInterest = "0%";
                fund.InterestEarned = "$0";
                fund.IsInterestCreditedAvailable = true;
            }

            return fund;
        }

        /// <summary>
        /// Fetches one page of commissions and returns a string-keyed dictionary. It holds
        /// CommissionList, with each row's CommissionDetails filled, plus the total record count,
        /// the formatted total amount, and the start and end dates as MM/dd/yyyy.
        /// </summary>
        public async Task<ServiceResponse<Dictionary<string, object>>> GetCommissions(Filters filters, string policyNumber, int pageIndex)
        {
            var errorResponse = new ServiceResponse<Dictionary<string, object>>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var response = await FetchCommissions(filters, policyNumber, pageIndex);

                if (!response.IsSuccess || response.Result == null)
                {
                    return errorResponse;
                }

                // A missing row list becomes empty, while the totals and dates are still returned.
                var commissionList = response.Result.CommissionPolicySearchResult.HasValidItem(true) ? response.Result.CommissionPolicySearchResult : new List<InforceCommissionInfo>();

                commissionList.ForEach(item =>
                {
                    // CommissionDetails is rebuilt for every row, replacing any earlier value,
                    // with the labels in display order.
                    item.CommissionDetails = new Dictionary<string, string>
                    {
                        { "Agent Number", item.WritingAgentNumber },
                        { "Agent Name", item.WritingAgentName },
                        { "Premium", item.PremiumAmount },
                        { "Commission Rate", item.CommissionRate },
                        { "Part %", item.PartPercentage }
                    };
                });

                var responseParams = new Dictionary<string, object>
                {
                    { "CommissionList", commissionList },
                    { "TotalRecordCount", response.Result.TotalRecords.ToString() },
                    { "TotalCommissionAmount", response.Result.CommissionsTotal.ToAmountFormat() },
                    { "CommissionStartDate", response.Result.CommissionStartDate.ToDate().ToDateString("MM/dd/yyyy", false) },
                    { "CommissionEndDate", response.Result.CommissionEndDate.ToDate().ToDateString("MM/dd/yyyy", false) }
                };

                return new ServiceResponse<Dictionary<string, object>>
                {
                    IsSuccess = true,
                    Result = responseParams
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Downloads a document by id with the current authentication and session and copies it
        /// into a MemoryStream. A null or empty stream gives the generic error.
        /// </summary>
        public async Task<ServiceResponse<MemoryStream>> DownloadDocument(string documentId)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                AuthenticationInfo = BusinessFacade.Instance.AuthenticationInfo.Clone(),
                Operation = ServiceType.DownloadDocument,
                RequestType = WebServiceRequestType.Post,
                SessionID = BusinessFacade.Instance.SessionID,
                Timeout = 120000,   //Extending to long time as Some documents consume more time
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            };

            var url = "app-agent-newbusiness/v1/renderdocument";
            // The id is passed through the Encrypt extension and then serialised into the JSON
            // body as Id.
            var requestData = JsonConvert.SerializeObject(new { Id = documentId.Encrypt() });

            var stream = await WebServiceHandler.GetDataStreamAsync(url, serviceUrlInfo, requestData);

            if (stream == null || stream.Length <= 0)
            {
                return new ServiceResponse<MemoryStream>
                {
                    ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
                };
            }

            var memoryStream = new MemoryStream();
            // CopyTo leaves the MemoryStream's Position at its end, so a reader starting from the
            // beginning has to rewind it first.
            stream.CopyTo(memoryStream);

            return new ServiceResponse<MemoryStream>
            {
                IsSuccess = true,
                Result = memoryStream
            };
        }

        /// <summary>
        /// Downloads from a full URI with no agent or session info attached. It uses the same
        /// empty-stream check and copy as the id-based overload.
        /// </summary>
        public async Task<ServiceResponse<MemoryStream>> DownloadDocument(Uri uri)
        {
            var stream = await WebServiceHandler.GetDataStreamAsync(uri.ToString());

            if (stream == null || stream.Length <= 0)
            {
                return new ServiceResponse<MemoryStream>
                {
                    ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
                };
            }

            var memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);

            return new ServiceResponse<MemoryStream>
            {
                IsSuccess = true,
                Result = memoryStream
            };
        }
        #endregion

        #region Private Services

        /// <summary>
        /// Fetch Client policy details from webservice
        /// </summary>
        /// <param name="policyInfo"></param>
        /// <returns></returns>
        private async Task<ServiceResponse<ClientPolicyDetailsResponse>> FetchClientPolicyDetails(InforcePolicyInformation policyInfo)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.InForcePolicyDetails,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            // The agent role is read from LoggedInAgentInfo by key, and the policy identifiers
            // come from policyInfo unchanged.
            var requestParam = new ClientPolicyDetailsRequest
            {
                AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
                AgentRole = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_ROLE"],
                PolicyNumber = policyInfo.PolicyNumber,
                ProductCode = policyInfo.ProductCode,
                SystemCode = policyInfo.SystemCode,
                CompanyCode = policyInfo.CompanyCode
            };

            return await InvokeWebService<ClientPolicyDetailsResponse>(serviceUrlInfo, "app-agent-enterprise/v1/inforcepolicydetails", requestParam);
        }


        #region Client Policy Details Related

        /// <summary>
        /// True only for the BeneficiaryDetails field in the Customer Information card of the
        /// Policy tab, with titles compared exactly.
        /// </summary>
        private bool IsBeneficiaryNode(string tabTitle, string cardTitle, string fieldName)
        {
            return tabTitle == "Policy" && cardTitle == "Customer Information" && fieldName == "BeneficiaryDetails";
        }

        /// <summary>
        /// Adds one beneficiary per distinct name, so repeated rows with the same name keep only
        /// the first row's flags and line number. A missing name becomes an empty string, so only
        /// one nameless entry can be kept. Missing indicator and line-number keys default to 0.
        /// </summary>
        private static void GetBeneficiaryDetails(Dictionary<string, object> dicItem, List<BeneficiaryDetails> beneficiaryList)
        {
            if (!dicItem.HasValidItem()) { return; }

            // As we need multiple beneficiaries, we've to check Name alone not with other details
            string beneficiaryName = dicItem.ContainsKey("primaryBeneficiaryName") ? (string)dicItem["primaryBeneficiaryName"] : "";

            //Skip if beneficiary is already added
            if (!beneficiaryList.Any(item => item.PrimaryBeneficiaryName == beneficiaryName))
            {
                beneficiaryList.Add(new BeneficiaryDetails
                {
                    PrimaryBeneficiaryName = beneficiaryName,
                    SecondaryBeneficaryFlag = dicItem.ContainsKey("secondaryBeneficaryFlag") ? (string)dicItem["secondaryBeneficaryFlag"] : "",
                    BeneficiaryTextIndicator = dicItem.ContainsKey("beneficiaryTextIndicator") ? Convert.ToInt16(dicItem["beneficiaryTextIndicator"]) : 0,
                    TextLineNumber = dicItem.ContainsKey("textLineNo") ? Convert.ToInt16(dicItem["textLineNo"]) : 0
                });
            }
        }

        /// <summary>
        /// Collapses all beneficiaries into one Primary Beneficiary entry. Text-line records
        /// (indicator 1) are joined in line order with no separator, and every other name follows
        /// on its own line. Text lines "SPOUSE " and "AND CHILDREN" plus a plain name "TRUST" give
        /// "SPOUSE AND CHILDREN\nTRUST". An empty list falls back to the signed-form placeholder
        /// and clears HasMultipleValues.
        /// </summary>
        private static void SetBeneficiaryDetails(SubSection card, Field field, List<BeneficiaryDetails> beneficiaryList)
        {
            if (!beneficiaryList.HasValidItem())
            {
                field.FieldName = "Beneficiary";
                field.FieldValue = "SEE SIGNED FORM";
                field.HasMultipleValues = false;
                return;
            }

            //Binding Single Node for Name and Sub Key Values for details
            string beneficiaryName = "";

            // To get TextLine records (BeneficiaryTextIndicator = 1) ordered by line number
            var beneficiaryInfo = beneficiaryList.Where(b => b.BeneficiaryTextIndicator == 1).OrderBy(b => b.TextLineNumber);

            //If TextLine Records present in the list
            if (beneficiaryInfo.HasValidItem())
            {
                beneficiaryInfo.ToList()
                    .ForEach(b => { beneficiaryName += b.PrimaryBeneficiaryName; });
            }

            foreach (var item in beneficiaryList.Where(b => b.BeneficiaryTextIndicator != 1).ToList())
            {
                // No newline is added while the name is still blank, so no newline comes before
                // the first name.
                beneficiaryName = beneficiaryName + (string.IsNullOrWhiteSpace(beneficiaryName) ? "" : "\n") + item.PrimaryBeneficiaryName;
            }

            var keyValueList = new List<KeyValueItem>
            {
                new KeyValueItem
                {
                    Key = "Primary Beneficiary",
                    Value = beneficiaryName.Trim()
                }
            };


            field.FieldName = "Beneficiary";
            field.KeyValueListCollection = new List<KeyValueListItem>
                {
                    new KeyValueListItem
                    {
                        KeyValueList = keyValueList
                    }
                };


            //Add Special Footnote
            if (beneficiaryList.Any(b => b.SecondaryBeneficaryFlag == "Y"))
            {
                // The footnote is set on the card, not the field, so it applies to the whole
                // Customer Information card.
                card.FootNote = "* Additional beneficiaries exist on file.";
            }
        }

        /// <summary>
        /// Builds one key/value list per distinct name for an Annuitant, Insured or Owner field.
        /// Each list keeps Name, DOB and Address in the dictionary's key order and ignores other
        /// keys. Dictionaries without a name key are skipped. If nothing is built, the field is
        /// hidden, which can later hide the whole card.
        /// </summary>
        private static void SetInsuredOwnerDetails(Field field)
        {
            var KeyValueListCollection = new List<KeyValueListItem>();
            List<string> nameList = new List<string>();

            field.FieldValueDictionaryList.ForEach(dicItem =>
            {
                if (dicItem.HasValidItem() && dicItem.ContainsKey("name") && !nameList.Contains(dicItem["name"]))
                {
                    var keyValueList = new List<KeyValueItem>();

                    dicItem.Keys.ToList().ForEach(key =>
                    {
                        if (key == "name")
                        {
                            keyValueList.Add(new KeyValueItem
                            {
                                Key = "Name",
                                Value = (string)dicItem["name"]
                            });
                        }

                        if (key == "dob")
                        {
                            keyValueList.Add(new KeyValueItem
                            {
                                Key = "DOB",
                                Value = ((string)dicItem["dob"]).ToDateFormat(),
                            });
                        }

                        if (key == "stdzAddress")
                        {
                            var address = (string)dicItem["stdzAddress"];

                            // Spaces are removed before the %OWNER check, so "% OWNER" is caught
                            // too; such addresses are left out, as are blank ones.
                            if (!string.IsNullOrWhiteSpace(address) && !address.Replace(" ", "").Contains("%OWNER"))
                            {
                                keyValueList.Add(new KeyValueItem
                                {
                                    Key = "Address",
                                    Value = address,
                                });
                            }
                        }
                    });


                    if (keyValueList.HasValidItem())
                    {
                        // A name is recorded only after its entry is added, so later dictionaries
                        // with the same name are skipped.
                        nameList.Add((string)dicItem["name"]);

                        KeyValueListCollection.Add(new KeyValueListItem
                        {
                            KeyValueList = keyValueList
                        });
                    }
                }
            });


            if (!KeyValueListCollection.HasValidItem())
            {
                field.Hidden = true;
            }
            else
            {
                field.KeyValueListCollection = KeyValueListCollection;
            }
        }

        /// <summary>
        /// Builds one single-item list per agent split, counting only dictionaries that have all
        /// three keys. When the agent profile has no agency numbers, every entry is skipped and the
        /// field ends up hidden.
        /// </summary>
        private static void SetSplitAgentsDetails(Field field)
        {
            var KeyValueListCollection = new List<KeyValueListItem>();

            field.FieldValueDictionaryList.ForEach(dicItem =>
            {
                if (dicItem.ContainsKey("servicingAgentName") && dicItem.ContainsKey("servicingAgencyNumber") && dicItem.ContainsKey("agentPart"))
                {
                    if (!BusinessFacade.Instance.AgentProfile.AgencyNumbers.HasValidItem(true)) return;

                    // Only the profile's first agency number is compared. A matching servicing
                    // agency shows the agent's name and any other shows Other Agency; with
                    // agentPart 50 the value reads "50%".
                    string AgentName = (string)dicItem["servicingAgencyNumber"] == BusinessFacade.Instance.AgentProfile.AgencyNumbers[0] ? (string)dicItem["servicingAgentName"] : "Other Agency";

                    List<KeyValueItem> keyValueList = new List<KeyValueItem>
                    {
                        new KeyValueItem
                        {
                            Key = AgentName,
                            Value = dicItem["agentPart"]?.ToString() + "%"
                        }
                    };

                    KeyValueListCollection.Add(new KeyValueListItem
                    {
                        KeyValueList = keyValueList
                    });
                }
            });


            if (!KeyValueListCollection.HasValidItem())
            {
                field.Hidden = true;
            }
            else
            {
                field.KeyValueListCollection = KeyValueListCollection;
            }
        }

        /// <summary>
        /// Adds one RiderDetails per dictionary that has a riderPlan key, with no de-duplication. A
        /// missing face value or value defaults to 0 and a missing indicator to an empty string.
        /// </summary>
        private static void GetRiderDetails(SubSection card, Dictionary<string, object> dicItem, List<RiderDetails> ridersList)
        {
            if (!dicItem.HasValidItem() || !dicItem.ContainsKey("riderPlan")) { return; }

            var riderName = (string)dicItem["riderPlan"] ?? "";

            #region Update Rider Details when Other Insured or Enhanced Death Rider exists

            if (riderName == "Other Insured Rider")
            {
                object FirstName = dicItem.ContainsKey("riderFirstName") ? dicItem["riderFirstName"] : "";
                object LastName = dicItem.ContainsKey("riderLastName") ? dicItem["riderLastName"] : "";

                // The rider's first and last names are appended, and an absent key adds empty
                // text.
                riderName = $"Other Insured Rider {FirstName} {LastName}";
            }
            else if (riderName == "Enhanced Death Benefit")
            {
                riderName = "Enhanced Death Benefit Rider*";

                // The asterisk added to the name points to this card-level footnote, which
                // replaces any FootNote already set on the card.
                card.FootNote = "* This rider will automatically terminate at attained age 81.";
            }

            #endregion


            ridersList.Add(new RiderDetails
            {
                RiderName = riderName,
                RiderFaceValue = dicItem.ContainsKey("riderFaceValue") ? Convert.ToDouble(dicItem["riderFaceValue"]) : 0,
                RiderValue = dicItem.ContainsKey("riderValue") ? Convert.ToDouble(dicItem["riderValue"]) : 0,
                RiderIndicator = dicItem.ContainsKey("riderIndicator") ? (string)dicItem["riderIndicator"] : ""
            });
        }

        /// <summary>
        /// Turns riders into one key/value list headed Benefit Amount, or hides the field when
        /// there are none. The APB rider with indicator APB shows fixed text, the waiver rider
        /// shows RiderValue, and every other rider shows RiderFaceValue. A zero or negative amount
        /// shows as blank.
        /// </summary>
        private static void SetRiderDetails(Field field, List<RiderDetails> ridersList)
        {
            if (!ridersList.HasValidItem())
            {
                field.Hidden = true;
            }
            else
            {
                var keyValueList = new List<KeyValueItem>();

                ridersList.ForEach(rider =>
                {
                    var fieldValue = "";

                    if (rider.RiderName == "Additional Protection Benefit Rider" && rider.RiderIndicator == "APB")
                    {
                        fieldValue = "Included in Total Face Amount";
                    }
                    else if (rider.RiderName == "Waiver of Target Premium Rider")
                    {
                        fieldValue = rider.RiderValue > 0 ? rider.RiderValue.ToAmountFormat(true) : "";
                    }
                    else
                    {
                        fieldValue = rider.RiderFaceValue > 0 ? rider.RiderFaceValue.ToAmountFormat(true) : "";
                    }

                    keyValueList.Add(new KeyValueItem
                    {
                        Key = rider.RiderName,
                        Value = fieldValue
                    });
                });


                field.KeyValueListCollection = new List<KeyValueListItem>
                {
                    new KeyValueListItem
                    {
                        KeyValueList = keyValueList
                    }
                };

                field.ValueTitle = "Benefit Amount";
            }
        }

        #endregion


        #region GLIR Related

        /// <summary>
        /// Requires a rider name and an RBStatus that is not blank and not on the inactive list. A
        /// name containing EDB is active without further checks. Otherwise the name must contain
        /// GLIR, and RBGWPEligibleDate must be neither blank nor "0". The Contains checks are
        /// case-sensitive.
        /// </summary>
        private bool IsGlirActive(InforcePolicyDetails policyDetails)
        {
            if (string.IsNullOrWhiteSpace(policyDetails.RiderName)) { return false; }

            if (string.IsNullOrWhiteSpace(policyDetails.RBStatus) || Constants.UI.GLIR_INACTIVE_STATUS_LIST.Contains(policyDetails.RBStatus))
            {
                return false;
            }

            //Return as true if EDB (No age validation required)
            if (policyDetails.RiderName.Contains("EDB")) { return true; }

            var riderNameChecking = policyDetails.RiderName.Contains("GLIR");
            var dateChecking = !string.IsNullOrWhiteSpace(policyDetails.RBGWPEligibleDate) && policyDetails.RBGWPEligibleDate != "0";

            return riderNameChecking && dateChecking;
        }

        #endregion

        /// <summary>
        /// Requests one page of 20 documents for the policy, choosing the annuity or client
        /// endpoint by system code. Of the filters, only CategoryFilter is used, and it becomes
        /// DocumentTypes.
        /// </summary>
        private async Task<ServiceResponse<List<CorrespondenceDocument>>> FetchCorrespondenceDocuments(Filters filters, string policyNumber, string systemCode, int pageIndex)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.CorrespondenceDocuments,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var url = systemCode == "LSWVTG" ? "app-agentservices/correspondence/getannuitycorrespondence" : "app-agentservices/correspondence/getclientcorrespondence";

            var requestParams = new CorrespondenceDocumentsRequest
            {
                AgencyNumbers = BusinessFacade.Instance.AgentProfile.AgencyNumbers,
                AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
                FilterType = 1,
                FilterValue = policyNumber,
                DocumentType = "ALL",
                SortField = "DocumentDate",
                SortDirection = 1,
                PageNumber = pageIndex,
                PageSize = 20,
                ViewedStatus = (int)CorrespondenceDocument.DocumentFilterType.Both, //To Get all Viewed and Unviewed Documents
                IsFetchPolicyDocuments = true
            };

            //Update User's selected Filters
            if (filters != null)
            {
                requestParams.DocumentTypes = filters.CategoryFilter;
            }

            return await InvokeWebService<List<CorrespondenceDocument>>(serviceUrlInfo, url, requestParams);
        }

        /// <summary>
        /// Posts the policy number and page index. With filters, it also sends PaymentMethod
        /// (CategoryFilter through ToCommaSeparatedString), PostingDateFrom and PostingDateTo;
        /// without filters the map is empty.
        /// </summary>
        private async Task<ServiceResponse<PolicyTransactionsResponse>> FetchPolicyTransactions(Filters filters, string policyNumber, int pageIndex)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.PolicyTransactions,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            //Fetch only required Filter items and add to Request parameter 
            Dictionary<string, string> requestParamList = new Dictionary<string, string>();

            if (filters != null)
            {
                requestParamList.Add("PaymentMethod", filters.CategoryFilter.ToCommaSeparatedString());
                requestParamList.Add("PostingDateFrom", filters.StartDate);
                requestParamList.Add("PostingDateTo", filters.EndDate);
            }

            var requestParams = new PolicyTransactionsRequest(policyNumber, requestParamList, new RecordSetInfo { PageIndex = pageIndex });

            return await InvokeWebService<PolicyTransactionsResponse>(serviceUrlInfo, "app-agentservices/inforce/getpolicytransactionhistory", requestParams);
        }

        private async Task<ServiceResponse<GLIRProjectionsResponse>> FetchGLIRProjections(GLIRProjectionsRequest projectionsRequest)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.FetchGLIRProjections,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            var url = string.Format("customers/{0}/policies/projections/v1", BusinessFacade.Instance.LoggedInAgentUserId);

            return await InvokeWebService<GLIRProjectionsResponse>(serviceUrlInfo, url, projectionsRequest);
        }

        /// <summary>
        /// Returns null when any income is blank, any age or income fails to parse, or every income
        /// is zero. Otherwise the income fields are replaced by their formatted text and each bar
        /// is scaled against the largest income, so 1000, 2000, 3000 and 4000 give heights 30, 60,
        /// 90 and 120.
        /// </summary>
        private GLIRProjectionsResponse UpdateProjectionsUIElements(GLIRProjectionsResponse projections)
        {
            if (NullCheckForIncomes(projections))
            {
                return null;
            }

            // CheckIncomes returns true on failure, so true here means the projections are
            // invalid.
            if (CheckIncomes(projections, out double income1, out double income2, out double income3, out double income4))
            {
                return null;
            }

            projections.IncomeAtAge1 = income1.ToAmountFormat(false);
            projections.IncomeAtAge2 = income2.ToAmountFormat(false);
            projections.IncomeAtAge3 = income3.ToAmountFormat(false);
            projections.IncomeAtAge4 = income4.ToAmountFormat(false);

            double maxIncome = Math.Max(income1, Math.Max(income2, Math.Max(income3, income4)));

            // Rejecting a zero maximum keeps CalculateBarHeight from dividing by zero.
            if (maxIncome == 0)
            {
                return null;
            }

            projections.BarHeightAge1 = CalculateBarHeight(income1, maxIncome);
            projections.BarHeightAge2 = CalculateBarHeight(income2, maxIncome);
            projections.BarHeightAge3 = CalculateBarHeight(income3, maxIncome);
            projections.BarHeightAge4 = CalculateBarHeight(income4, maxIncome);

            return projections;
        }

        private static bool NullCheckForIncomes(GLIRProjectionsResponse projections)
        {
            return string.IsNullOrWhiteSpace(projections.IncomeAtAge1) ||
                string.IsNullOrWhiteSpace(projections.IncomeAtAge2) ||
                string.IsNullOrWhiteSpace(projections.IncomeAtAge3) ||
                string.IsNullOrWhiteSpace(projections.IncomeAtAge4);
        }

        /// <summary>
        /// Returns true when any value fails to parse. Ages are only checked and their values
        /// discarded. Because the || chain stops at the first failure, incomes after that point
        /// keep the zero assigned first.
        /// </summary>
        private static bool CheckIncomes(GLIRProjectionsResponse projections, out double income1, out double income2, out double income3, out double income4)
        {
            income1 = income2 = income3 = income4 = 0;

            return !double.TryParse(projections.Age1, out _) ||
                !double.TryParse(projections.Age2, out _) ||
                !double.TryParse(projections.Age3, out _) ||
                !double.TryParse(projections.Age4, out _) ||
                !double.TryParse(projections.IncomeAtAge1, out income1) ||
                !double.TryParse(projections.IncomeAtAge2, out income2) ||
                !double.TryParse(projections.IncomeAtAge3, out income3) ||
                !double.TryParse(projections.IncomeAtAge4, out income4);
        }

        /// <summary>
        /// Scales income to a height of up to 120 relative to maxIncome; an income equal to the
        /// maximum gives 120.
        /// </summary>
        private static double CalculateBarHeight(double income, double maxIncome)
        {
            return income / maxIncome * 120;
        }

        /// <summary>
        /// Returns the fund's share of accumulatedValue as a percentage with two decimals, so 2500
        /// of 10000 gives "25.00". An equal value, or a total of zero or less, returns "100"
        /// without dividing.
        /// </summary>
        private static string GetFundAllocation(double fundValue, double accumulatedValue)
        {
            if (fundValue == accumulatedValue || accumulatedValue <= 0)
            {
                return "100";
            }

            return $"{(double)(fundValue / accumulatedValue) * 100:0.00}";
        }

        /// <summary>
        /// Returns the pending fund records, or null when the call fails, any level of the response
        /// is missing, or the list is empty.
        /// </summary>
        private async Task<List<FundInfo>> FetchPendingAllocations(string policyNumber)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.PendingAllocation,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            //Request and Response Params
            var requestParams = new { PolicyNumber = policyNumber };

            var response = await InvokeWebService<InforcePendingAllocationsResponse>(serviceUrlInfo, "customers/funds/getPendingAllocationRecords/v1", requestParams);

            if (!response.IsSuccess || response.Result?.FundValues == null || !response.Result.FundValues.FundInfo.HasValidItem())
            {
                return null;
            }

            return response.Result.FundValues.FundInfo;
        }

        /// <summary>
        /// Builds the detail rows for an annuity fund. The value row is always added and the four
        /// rate rows only for Indexed interest. A Pending Allocation row is added when a pending
        /// record with the same fund number has a different percentage: pending 50 against a
        /// current 40 adds "50%", and pending 40 adds nothing.
        /// </summary>
        private void FillAnnuityFundDetails(FundInformation item, List<FundInfo> pendingAllocations, string interestType)
        {
            //Fill data for Funds Detail
            var annuityDetailsDictionary = new Dictionary<string, string>
            {
                { "Interest Account Value", item.FundValue.ToAmountFormat() }
            };


            //For Indexed only
            if (interestType == "Indexed")
            {
                annuityDetailsDictionary.Add("Participation Rate", item.ParticipationRate.GetRatePercentage());
                // Cap rate and threshold go through ValidateRateValue, which maps their special
                // values to N/A or blank; participation and floor rates are formatted directly.
                annuityDetailsDictionary.Add("Index Cap Rate", ValidateRateValue(item.IndexCapRate));
                annuityDetailsDictionary.Add("Index Floor Rate", item.IndexFloorRate.GetRatePercentage());
                annuityDetailsDictionary.Add("Threshold", ValidateRateValue(item.Threshold));
            }


            //Add pending Allocation if exists and Matches with Fund
            var pendingFund = pendingAllocations?.FirstOrDefault(p => p.FundNumberInt == item.FundNumber);

            // FundPercent is converted to a number only for the comparison; it is shown as
            // received.
            if (pendingFund != null && Convert.ToDouble(pendingFund.FundPercent) != item.FundAllocationPercentage)
            {
                annuityDetailsDictionary.Add("Pending Allocation", pendingFund.FundPercent + "%");
            }


            item.AnnuityFundDetails = annuityDetailsDictionary;
            item.IsAnnuity = true;
        }

        /// <summary>
        /// Sets the display fields for a life fund; IsFundUnitsVisible is true only for product
        /// codes A2 and U2.
        /// </summary>
        private void FillLifeFundDetails(FundInformation item, InforcePolicyDetails policyDetails, string productCode)
        {
            // Update Allocation Percentage
            item.RequestedAllocation = GetRequestedAllocation(policyDetails.SystemCode, item.FundAllocationPercentage);
            item.IsRequestedAllocationVisible = IsRequestedAllocationVisible(item);
            item.IsBasicStrategyDescVisible = IsBasicStrategyVisible(policyDetails.ProductClass, item.IsBasicStrategy);
            item.IsFundUnitsVisible = productCode == "A2" || productCode == "U2";
        }

        /// <summary>
        /// Turns the stored allocation into a whole-number percentage. LSWVTG and FAST values are
        /// used as they are, and others are multiplied by 100, so 0.4 becomes "40".
        /// </summary>
        private static string GetRequestedAllocation(string systemCode, double allocation)
        {
            // Multiply by 100 for Life
            int divider = systemCode == "LSWVTG" || systemCode == "FAST" ? 1 : 100;
            return $"{(double)(allocation * divider):0}";
        }

        /// <summary>
        /// Visible for a blank name; otherwise hidden when the trimmed, upper-cased name contains
        /// BASIC STRATEGY or LOAN COLLATERAL.
        /// </summary>
        private bool IsRequestedAllocationVisible(FundInformation fundInfo)
        {
            return string.IsNullOrWhiteSpace(fundInfo.FundName) ||
                (!fundInfo.FundName.Trim().ToUpper().Contains(BASIC_STRATEGY) &&
                    !fundInfo.FundName.Trim().ToUpper().Contains(LOAN_COLLATERAL));
        }

        /// <summary>
        /// Shown only for basic strategy funds whose product class, trimmed and upper-cased, is
        /// INDEX UNIVERSAL LIFE.
        /// </summary>
        private bool IsBasicStrategyVisible(string productClass, bool isBasicStrategy)
        {
            return isBasicStrategy && productClass?.Trim().ToUpper() == "INDEX UNIVERSAL LIFE";
        }

        /// <summary>
        /// Maps exact special values to display text: 0 and 999.99 give N/A, 99999999 gives an
        /// empty string, and anything else gives its rate percentage. The comparisons are exact, so
        /// 999.98 is formatted as a rate.
        /// </summary>
        private string ValidateRateValue(double value)
        {
            if (value == 0)
            {
                return "N/A";
            }

            if (value == 999.99)
            {
                return "N/A";
            }

            if (value == 99999999)
            {
                return string.Empty;
            }

            return value.GetRatePercentage().ToString();
        }

        /// <summary>
        /// Posts a commission search for the policy. UserID, the comma-joined active agent numbers
        /// and the policy number are always sent. With filters, the minimum and maximum amounts are
        /// always added, and the dates only when they are not blank.
        /// </summary>
        private async Task<ServiceResponse<InforceCommissionHistoryResponse>> FetchCommissions(Filters filters, string policyNumber, int pageIndex)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.UplineCommission,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };

            //Fetch only required Filter items and add to Request parameter 
            Dictionary<string, string> requestParams = new Dictionary<string, string>
            {
                { "UserID", BusinessFacade.Instance.LoggedInAgentUserId },
                { "LoginAgentNumber", BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers.ToCommaSeparatedString() },
                { "Policy Number", policyNumber }
            };

            if (filters != null)
            {
                requestParams.Add("MinCommissionAmount", filters.MinPremium.ToString());
                requestParams.Add("MaxCommissionAmount", filters.MaxPremium.ToString());

                if (!string.IsNullOrWhiteSpace(filters.StartDate))
                {
                    requestParams.Add("PaymentStartDate", filters.StartDate);
                }

                if (!string.IsNullOrWhiteSpace(filters.EndDate))
                {
                    requestParams.Add("PaymentEndDate", filters.EndDate);
                }
            }


            var serviceRequest = new InforceCommissionHistoryRequest(BusinessFacade.Instance.LoggedInAgentUserId, requestParams, new RecordSetInfo { PageIndex = pageIndex });

            return await InvokeWebService<InforceCommissionHistoryResponse>(serviceUrlInfo, "app-agentservices/commission/getcommissionpolicysearch", serviceRequest);
        }
        #endregion
    }
}
