/*
 * Backs the client policy details page by loading a policy's sections and then filling separate
 * tabs: documents, transactions, GLIR projections, fund allocations with interest credited,
 * commissions and case messages. Init stores the policy summary and GetClientPolicyDetails stores
 * PolicyDetails, and the later tab methods read both without null checks, so those two must run
 * first. The documents, transactions and commissions tabs share one filter screen whose values
 * live in inherited properties; currentTab says which tab that screen serves, and each tab keeps
 * its last applied criteria in its own Filters object so the screen can be rebuilt when the user
 * returns. A page-0 fetch replaces a tab's list, and the FillNext methods append further pages
 * whose index is the loaded count divided by 20.
 */
using NordaVo.Models;
using NordaVo.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

namespace NordaVo.ViewModels
{
    public class ClientPolicyDetailsViewModel : BaseViewModel
    {
        #region Private variables
        /// <summary>
        /// Tab the shared filter screen currently serves. FillDocumentsTab, FillTransactionsTab and
        /// FillCommissionsTab set it, and the apply, validate, rearrange and reset methods read it
        /// to choose which criteria to touch. FillProjectionsTab and FillAllocationsTab leave it
        /// unchanged, so the filter screen keeps pointing at the last list tab.
        /// </summary>
        private CarouselViewTab currentTab;

        /// <summary>
        /// First-load guards. Once a Fill...Tab call finishes its load, later calls skip the fetch
        /// and return false; the list tabs only resync the filter screen on those later calls.
        /// </summary>
        private bool isDocumentsTabLoaded;
        private bool isTransactionsTabLoaded;

        /// <summary>
        /// Set from the flag that comes back beside each documents or transactions page; the
        /// FillNext methods fetch another page only while it is true.
        /// </summary>
        private bool hasMoreDocuments;
        private bool hasMoreTransactions;

        private bool isProjectionsTabLoaded;

        private bool isCommissionsTabLoaded;

        public bool isAllocationsTabLoaded;

        /// <summary>
        /// Total read from the first commissions page; FillNextCommissionsRecordSet keeps paging
        /// only while fewer commissions than this are shown.
        /// </summary>
        private int totalCommissionsRecordCount;

        /// <summary>
        /// Accumulated lists behind the bound collections. A page-0 fetch replaces each list and
        /// the FillNext methods append to it, so its Count also decides the next page index.
        /// </summary>
        private List<CorrespondenceDocument> documentsList;
        private List<PolicyTransaction> tranactionsList;
        private List<InforceCommissionInfo> commissionsList;
        /// <summary>
        /// Flat message list kept by HasCaseMessages; DisplaySelectedMessageThread looks up parent
        /// messages in it.
        /// </summary>
        private List<MessageDetails> caseMessageDetailsList;

        /// <summary>
        /// Last applied criteria for each list tab, passed to every fetch for that tab. Null means
        /// no filter, and it also makes the reset methods clear the filter screen.
        /// </summary>
        private Filters documentFilters;
        private Filters transactionFilters;
        private Filters commissionFilters;
        #endregion

        #region Public properties
        private InforcePolicyInformation policyInfo;
        public InforcePolicyInformation PolicyInfo
        {
            get
            {
                return policyInfo;
            }
            set
            {
                SetProperty(ref policyInfo, value);
            }
        }

        private InforcePolicyDetails policyDetails;
        /// <summary>
        /// Filled by GetClientPolicyDetails. The GLIR, allocations and interest credited code reads
        /// members of it without a null check, so that call has to finish before any of those paths
        /// run.
        /// </summary>
        public InforcePolicyDetails PolicyDetails
        {
            get
            {
                return policyDetails;
            }
            set
            {
                SetProperty(ref policyDetails, value);
            }
        }

        private bool isPolicyActive;
        public bool IsPolicyActive
        {
            get
            {
                return isPolicyActive;
            }
            set
            {
                SetProperty(ref isPolicyActive, value);
            }
        }

        private bool isInactivePolicy;
        public bool IsInactivePolicy
        {
            get
            {
                return isInactivePolicy;
            }
            set
            {
                SetProperty(ref isInactivePolicy, value);
            }
        }

        private bool isRestrictedPolicy;
        public bool IsRestrictedPolicy
        {
            get
            {
                return isRestrictedPolicy;
            }
            set
            {
                SetProperty(ref isRestrictedPolicy, value);
            }
        }

        private string terminationType;
        public string TerminationType
        {
            get
            {
                return terminationType;
            }
            set
            {
                SetProperty(ref terminationType, value);
            }
        }

        private string terminationDate;
        public string TerminationDate
        {
            get
            {
                return terminationDate;
            }
            set
            {
                SetProperty(ref terminationDate, value);
            }
        }

        #region Documents Tab

        private bool isDocumentsLoading;
        /// <summary>
        /// The setter also copies the value to Animate. The transactions and commissions loading
        /// flags do the same, so Animate follows whichever of the three was set last.
        /// </summary>
        public bool IsDocumentsLoading
        {
            get
            {
                return isDocumentsLoading;
            }
            set
            {
                SetProperty(ref isDocumentsLoading, value);
                Animate = value;
            }
        }

        private ObservableCollection<CorrespondenceDocument> documentCollection;
        public ObservableCollection<CorrespondenceDocument> DocumentCollection
        {
            get
            {
                return documentCollection;
            }
            set
            {
                SetProperty(ref documentCollection, value);
            }
        }

        private bool hasDocuments;
        public bool HasDocuments
        {
            get
            {
                return hasDocuments;
            }
            set
            {
                SetProperty(ref hasDocuments, value);
            }
        }

        private bool isDocumentsFilterNotApplicable;
        /// <summary>
        /// True when the first documents load found nothing. On later visits the tab then switches
        /// the filter off instead of rebuilding the filter screen.
        /// </summary>
        public bool IsDocumentsFilterNotApplicable
        {
            get
            {
                return isDocumentsFilterNotApplicable;
            }
            set
            {
                SetProperty(ref isDocumentsFilterNotApplicable, value);
            }
        }

        private List<CorrespondenceDocument> policyDocumentList;
        /// <summary>
        /// Shortcut entries that FillDocumentsTab builds from the first page of documents; it holds
        /// at most two items.
        /// </summary>
        public List<CorrespondenceDocument> PolicyDocumentList
        {
            get
            {
                return policyDocumentList;
            }
            set
            {
                SetProperty(ref policyDocumentList, value);
            }
        }

        private bool hasPolicyDocuments;
        public bool HasPolicyDocuments
        {
            get
            {
                return hasPolicyDocuments;
            }
            set
            {
                SetProperty(ref hasPolicyDocuments, value);
            }
        }
        #endregion

        #region Transaction Tab

        private bool isTransactionsLoading;
        public bool IsTransactionsLoading
        {
            get
            {
                return isTransactionsLoading;
            }
            set
            {
                SetProperty(ref isTransactionsLoading, value);
                Animate = value;
            }
        }

        private Dictionary<string, List<PolicyTransaction>> groupedTransactionsList;
        /// <summary>
        /// Transactions grouped by the handler under string keys. The whole accumulated list is
        /// regrouped after every page.
        /// </summary>
        public Dictionary<string, List<PolicyTransaction>> GroupedTransactionsList
        {
            get
            {
                return groupedTransactionsList;
            }
            set
            {
                SetProperty(ref groupedTransactionsList, value);
            }
        }

        private bool hasTransactions;
        public bool HasTransactions
        {
            get
            {
                return hasTransactions;
            }
            set
            {
                SetProperty(ref hasTransactions, value);
            }
        }

        private bool isTransactionsFilterNotApplicable;
        public bool IsTransactionsFilterNotApplicable
        {
            get
            {
                return isTransactionsFilterNotApplicable;
            }
            set
            {
                SetProperty(ref isTransactionsFilterNotApplicable, value);
            }
        }

        private bool isOutOfBalance;
        /// <summary>
        /// Taken from the first transaction's InBalanceFlag. When it is true, FillTransactionsTab
        /// sets BillingEmailId and lists no transactions.
        /// </summary>
        public bool IsOutOfBalance
        {
            get
            {
                return isOutOfBalance;
            }
            set
            {
                SetProperty(ref isOutOfBalance, value);
            }
        }

        private string billingEmailId;
        public string BillingEmailId
        {
            get
            {
                return billingEmailId;
            }
            set
            {
                SetProperty(ref billingEmailId, value);
            }
        }
        #endregion

        #region GLIR Projections Tab

        private bool isProjectionsLoading;
        /// <summary>
        /// Unlike the documents, transactions and commissions loading flags, this one does not
        /// drive Animate.
        /// </summary>
        public bool IsProjectionsLoading
        {
            get
            {
                return isProjectionsLoading;
            }
            set
            {
                SetProperty(ref isProjectionsLoading, value);
            }
        }

        private string monthlyContribution;
        /// <summary>
        /// Holds formatted text. It starts as "$0", is replaced by the projection response's
        /// amount, and is stripped back to a number before being sent.
        /// </summary>
        public string MonthlyContribution
        {
            get
            {
                return monthlyContribution;
            }
            set
            {
                SetProperty(ref monthlyContribution, value);
            }
        }

        private string retirementAge;
        public string RetirementAge
        {
            get
            {
                return retirementAge;
            }
            set
            {
                SetProperty(ref retirementAge, value);
            }
        }

        private List<string> ageOfRetirementList;
        /// <summary>
        /// Retirement ages offered for selection, built by FillAgeOfRetirementList from the
        /// policy's minimum age.
        /// </summary>
        public List<string> AgeOfRetirementList
        {
            get
            {
                return ageOfRetirementList;
            }
            set
            {
                SetProperty(ref ageOfRetirementList, value);
            }
        }

        private string retirementIncome;
        public string RetirementIncome
        {
            get
            {
                return retirementIncome;
            }
            set
            {
                SetProperty(ref retirementIncome, value);
            }
        }

        private GLIRProjectionsResponse projections;
        public GLIRProjectionsResponse Projections
        {
            get
            {
                return projections;
            }
            set
            {
                SetProperty(ref projections, value);
            }
        }

        private bool scrollToTop;
        /// <summary>
        /// Set to true before each Calculate request; nothing in this class sets it back to false.
        /// </summary>
        public bool ScrollToTop
        {
            get
            {
                return scrollToTop;
            }
            set
            {
                SetProperty(ref scrollToTop, value);
            }
        }
        #endregion

        #region Allocations Tab

        private List<FundInformation> fundInfoList;
        public List<FundInformation> FundInfoList
        {
            get
            {
                return fundInfoList;
            }
            set
            {
                SetProperty(ref fundInfoList, value);
            }
        }

        private List<ChartData> allocationsChartData;
        public List<ChartData> AllocationsChartData
        {
            get
            {
                return allocationsChartData;
            }
            set
            {
                SetProperty(ref allocationsChartData, value);
            }
        }

        private bool isInterestCreditedDetailsAvailable;
        /// <summary>
        /// Set from the handler's eligibility check in FillAllocationsTab and gates the interest
        /// credited request.
        /// </summary>
        public bool IsInterestCreditedDetailsAvailable
        {
            get
            {
                return isInterestCreditedDetailsAvailable;
            }
            set
            {
                SetProperty(ref isInterestCreditedDetailsAvailable, value);
            }
        }

        private bool isNextInterestCreditedDateVisible;
        public bool IsNextInterestCreditedDateVisible
        {
            get
            {
                return isNextInterestCreditedDateVisible;
            }
            set
            {
                SetProperty(ref isNextInterestCreditedDateVisible, value);
            }
        }

        private bool isInterestCreditedLoading;
        /// <summary>
        /// Wraps the interest credited request. FillAllocationsTab also checks it to refuse a
        /// second load, and it does not drive Animate.
        /// </summary>
        public bool IsInterestCreditedLoading
        {
            get
            {
                return isInterestCreditedLoading;
            }
            set
            {
                SetProperty(ref isInterestCreditedLoading, value);
            }
        }

        private double weightedAverageCredit;
        public double WeightedAverageCredit
        {
            get
            {
                return weightedAverageCredit;
            }
            set
            {
                SetProperty(ref weightedAverageCredit, value);
            }
        }

        private double interestEarned;
        public double InterestEarned
        {
            get
            {
                return interestEarned;
            }
            set
            {
                SetProperty(ref interestEarned, value);
            }
        }

        private string nextInterestCreditedDate;
        public string NextInterestCreditedDate
        {
            get
            {
                return nextInterestCreditedDate;
            }
            set
            {
                SetProperty(ref nextInterestCreditedDate, value);
            }
        }

        private string insuredOrAnnuitantTitle;
        public string InsuredOrAnnuitantTitle
        {
            get
            {
                return insuredOrAnnuitantTitle;
            }
            set
            {
                SetProperty(ref insuredOrAnnuitantTitle, value);
            }
        }
        #endregion

        #region Commissions Tab

        private bool isCommissionsLoading;
        public bool IsCommissionsLoading
        {
            get
            {
                return isCommissionsLoading;
            }
            set
            {
                SetProperty(ref isCommissionsLoading, value);
                Animate = value;
            }
        }

        private bool hasCommissions;
        public bool HasCommissions
        {
            get
            {
                return hasCommissions;
            }
            set
            {
                SetProperty(ref hasCommissions, value);
            }
        }

        private string totalCommissionAmount;
        public string TotalCommissionAmount
        {
            get
            {
                return totalCommissionAmount;
            }
            set
            {
                SetProperty(ref totalCommissionAmount, value);
            }
        }

        private string commissionStartDate;
        public string CommissionStartDate
        {
            get
            {
                return commissionStartDate;
            }
            set
            {
                SetProperty(ref commissionStartDate, value);
            }
        }

        private string commissionEndDate;
        public string CommissionEndDate
        {
            get
            {
                return commissionEndDate;
            }
            set
            {
                SetProperty(ref commissionEndDate, value);
            }
        }

        private ObservableCollection<InforceCommissionInfo> commissionsHistory;
        public ObservableCollection<InforceCommissionInfo> CommissionsHistory
        {
            get
            {
                return commissionsHistory;
            }
            set
            {
                SetProperty(ref commissionsHistory, value);
            }
        }

        private bool isCommissionsFilterNotApplicable;
        public bool IsCommissionsFilterNotApplicable
        {
            get
            {
                return isCommissionsFilterNotApplicable;
            }
            set
            {
                SetProperty(ref isCommissionsFilterNotApplicable, value);
            }
        }
        #endregion

        #region Case Messages
        private List<MessageDetails> caseMessageList;
        /// <summary>
        /// Thread summaries built by the handler from the flat message list; these are the items
        /// that come back to DisplaySelectedMessageThread.
        /// </summary>
        public List<MessageDetails> CaseMessageList
        {
            get
            {
                return caseMessageList;
            }
            set
            {
                SetProperty(ref caseMessageList, value);
            }
        }

        private List<MessageDetails> selectedMessageThread;
        public List<MessageDetails> SelectedMessageThread
        {
            get
            {
                return selectedMessageThread;
            }
            set
            {
                SetProperty(ref selectedMessageThread, value);
            }
        }

        private bool isCaseMessageThreadVisible;
        public bool IsCaseMessageThreadVisible
        {
            get
            {
                return isCaseMessageThreadVisible;
            }
            set
            {
                SetProperty(ref isCaseMessageThreadVisible, value);
            }
        }
        #endregion
        #endregion

        #region ICommand Methods
        /// <summary>
        /// Each command is created on its first read and then cached in these fields.
        /// </summary>
        private ICommand documentClickCommand;
        private ICommand calculateGLIRCommand;
        private ICommand interestCreditedCommand;


        public ICommand DocumentClickCommand
        {
            get
            {
                return documentClickCommand ?? (documentClickCommand = new Command<object>(async (obj) =>
                {
                    await ExecuteDocumentClickCommand(obj);
                }));
            }
        }
        #endregion

        #region Initialization
        /// <summary>Initalizes the View model with the given arguments.</summary>
        /// <param name="args">An arguments list contains data for the View model to build the content with. Generally, this list vary from one View model to another, each view will collect what it needs to create its own Content screen.</param>
        public override void Init(params object[] args)
        {
            // Any exception during setup, including a failed cast of the first argument, is logged
            // and leaves the remaining fields at their defaults.
            try
            {
                base.Init(args);

                // Back navigation is enabled before the argument check, so it holds even when the
                // check below returns early.
                HasBackNavigation = true;

                // When the argument list fails the HasValidItem check, PolicyInfo stays unset and
                // nothing else is initialised.
                if (!args.HasValidItem(true))
                {
                    return;
                }

                // The first argument must be an InforcePolicyInformation; any other type throws
                // here and the exception is logged.
                PolicyInfo = (InforcePolicyInformation)args[0];

                PageTitle = PolicyInfo.PolicyNumber;

                // Any restriction code other than "N", including null, marks the policy
                // restricted. The return below then leaves the status flags, termination date and
                // insured title at their defaults.
                IsRestrictedPolicy = PolicyInfo.RestrictionCode != "N";

                if (IsRestrictedPolicy)
                {
                    return;
                }

                IsPolicyActive = !PolicyInfo.IsInactivePolicy;

                IsInactivePolicy = PolicyInfo.IsInactivePolicy;

                // LastStatusChangeDate is shown as the termination date, formatted as two-digit
                // month and day with a four-digit year.
                TerminationDate = PolicyInfo.LastStatusChangeDate.ToString("MM/dd/yyyy");

                // Only the exact product line "Annuity" gets the Annuitant title; every other
                // value, including null, gets Insured.
                InsuredOrAnnuitantTitle = PolicyInfo.ProductLine == "Annuity" ? "Annuitant" : "Insured";
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance: it records this page as the navigator's current page, then
            // logs the screen name together with PageTitle, which Init set to the policy number.
            Navigator.CurrentPage = PageName.PolicyDetailsClientView;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Client_Policy_Details " + PageTitle);
        }
        #endregion

        #region Client Policy Details Page
        /// <summary>
		/// Returns the sections of the client policy details.
		/// </summary>
		/// <returns></returns>
		public async Task<List<Section>> GetClientPolicyDetails()
        {
            // The finally block clears IsLoading on every exit, including both early returns of an
            // empty list.
            IsLoading = true;

            try
            {
                var result = await ClientPolicyHandler.GetClientPolicyDetails(PolicyInfo);

                // When the service call fails, the caller gets an empty section list and
                // PolicyDetails keeps whatever value it had before.
                if (!HandleServiceCallErrors(result))
                {
                    return new List<Section>();
                }

                PolicyDetails = result.Result.PolicyDetails;

                // A null section list in a successful response is also turned into an empty list,
                // so callers never receive null.
                return result.Result.Sections != null ? result.Result.Sections : new List<Section>();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new List<Section>();
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion

        #region Documents Tab

        /// <summary>
        /// Fills the documents.
        /// </summary>
        /// <returns><c>true</c>, if documents was filled, <c>false</c> otherwise.</returns>
        public async Task<bool> FillDocumentsTab()
        {
            // currentTab is set first so that both the rearrange below and any later filter apply
            // act on documents.
            currentTab = CarouselViewTab.Documents;

            // On a repeat visit the shared filter screen may still hold another tab's settings.
            // With no documents the filter is switched off; otherwise the screen is rebuilt for
            // documents and this tab's saved criteria are restored.
            if (isDocumentsTabLoaded)
            {
                if (IsDocumentsFilterNotApplicable)
                {
                    IsFilterApplied = false;
                }
                else
                {
                    await RearrangeFilterScreen();
                }
            }

            // A load that is running or already finished makes this return false without fetching,
            // so only the first completed load returns true.
            if (IsDocumentsLoading || isDocumentsTabLoaded)
            {
                return false;
            }

            try
            {
                // HasDocuments is raised before the fetch so the tab does not show an empty state
                // while loading; FillDocuments then sets the real value.
                HasDocuments = IsDocumentsLoading = true;

                var documentsAvailable = await FillDocuments();

                if (documentsAvailable)
                {
                    // Fill Policy Documents
                    var policyDocuments = new List<CorrespondenceDocument>();

                    // Only the first CUSTOMER POLICY PACKAGE document becomes the CUSTOMER POLICY
                    // shortcut, reusing its handle. Like the lookup below, this searches only the
                    // first page, because later pages are appended afterwards.
                    var policyDoc = documentsList.FirstOrDefault(item => item.DocumentType == "CUSTOMER POLICY PACKAGE");
                    if (policyDoc != null)
                    {
                        policyDocuments.Add(new CorrespondenceDocument()
                        {
                            DocumentType = "CUSTOMER POLICY",
                            DocumentIcon = "policydoc_icon.png",
                            DocumentHandle = policyDoc.DocumentHandle
                        });
                    }

                    // The first POLICY CERTIFICATE document becomes the POLICY PROMISE shortcut in
                    // the same way.
                    var policyPromiseDoc = documentsList.FirstOrDefault(item => item.DocumentType == "POLICY CERTIFICATE");
                    if (policyPromiseDoc != null)
                    {
                        policyDocuments.Add(new CorrespondenceDocument()
                        {
                            DocumentType = "POLICY PROMISE",
                            DocumentIcon = "promisedoc_icon.png",
                            DocumentHandle = policyPromiseDoc.DocumentHandle
                        });
                    }

                    PolicyDocumentList = policyDocuments;
                    // The section flag is taken from the shortcut list, so documents without
                    // either type leave it off.
                    HasPolicyDocuments = policyDocuments.HasValidItem(false);

                    // Document types for the filter come from a separate handler call, made only
                    // when documents exist.
                    await SetupDocumentsFilterScreen();
                }
                else
                {
                    // With nothing found, the filter screen stays off for this tab on every later
                    // visit.
                    IsDocumentsFilterNotApplicable = true;
                }

                // The tab counts as loaded even when nothing was found, so revisiting does not
                // fetch again. An exception skips this line, which allows a later visit to retry.
                isDocumentsTabLoaded = true;

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
            finally
            {
                IsDocumentsLoading = false;
            }
        }

        /// <summary>
        /// Fills the documents.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> FillDocuments()
        {

            try
            {
                // Always fetches page 0 with the current documentFilters, replacing the whole list
                // and restarting paging. It is used both for the first load and after filters are
                // applied.
                documentsList = await FetchDocuments();

                HasDocuments = documentsList.HasValidItem(false);

                // A new collection is bound each time rather than the old one being cleared and
                // refilled.
                DocumentCollection = new ObservableCollection<CorrespondenceDocument>(documentsList);

            }
            catch (Exception ex)
            {
                // Logged here instead of rethrown, so a failed fetch reaches the caller only as a
                // false result.
                Logger.LogError(ex);
                // Callers set HasDocuments to true just before this call, so a fetch that throws
                // reports no documents.
                HasDocuments = false;
            }

            return HasDocuments;
        }

        /// <summary>
        /// Fills the next set of Documents to the View if the amount of Correspondence Documents displayed to the user is 
        /// less than the total amount of Correspondence Documents available
        /// </summary>
        /// <returns>The next documents record set.</returns>
        public async Task FillNextDocumentsRecordSet()
        {
            // There are three guards: no further page was reported, another load that uses
            // IsLoading is running, or a full documents reload is in progress.
            if (!hasMoreDocuments)
            {
                return;
            }

            if (IsLoading)
            {
                return;
            }

            if (IsDocumentsLoading)
            {
                return;
            }

            IsLoading = true;

            try
            {
                // The page index is the loaded count divided by 20 with integer division: 20
                // loaded gives page 1, 40 gives page 2, and 45 gives page 2.
                var nextPageDocs = await FetchDocuments(documentsList.Count / 20);

                if (nextPageDocs.HasValidItem(true))
                {
                    // Only a page that passes the HasValidItem check is appended; the list is
                    // rebound either way.
                    documentsList.AddRange(nextPageDocs);
                }

                DocumentCollection = new ObservableCollection<CorrespondenceDocument>(documentsList);

                // The half-second pause keeps IsLoading set a little longer, so repeated
                // end-of-list triggers in that window return at the guard above.
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Fetches the documents.
        /// </summary>
        /// <returns>The documents.</returns>
        /// <param name="pageIndex">Page index.</param>
        private async Task<List<CorrespondenceDocument>> FetchDocuments(int pageIndex = 0)
        {
            // documentFilters is null when no filter is applied, and the call is keyed by policy
            // number and system code.
            var result = await ClientPolicyHandler.GetCorrespondenceDocuments(documentFilters, PolicyInfo.PolicyNumber, PolicyInfo.SystemCode, pageIndex);

            // Both extra flags are true only for page 0, so later pages are handled with both
            // flags false. On failure an empty list is returned and hasMoreDocuments keeps its old
            // value.
            if (!HandleServiceCallErrors(result, pageIndex == 0, pageIndex == 0))
            {
                return new List<CorrespondenceDocument>();
            }

            // The response is a dictionary: its first value is the more-pages flag and its first
            // key is the page of documents. An empty dictionary gives false and null.
            hasMoreDocuments = result.Result.Values.FirstOrDefault();

            return result.Result.Keys.FirstOrDefault();
        }

        /// <summary>
        /// Executes the document click command.
        /// </summary>
        /// <returns>The document click command.</returns>
        /// <param name="obj">Object.</param>
        private async Task ExecuteDocumentClickCommand(object obj)
        {
            // Taps are ignored while any navigation is busy, so a double tap opens only one
            // document.
            if (Navigator.IsBusy)
            {
                return;
            }

            var item = obj as CorrespondenceDocument;

            // This return happens before the busy flags are set, so there is nothing to clear.
            if (item == null)
            {
                // Only CorrespondenceDocument parameters are handled; anything else makes the tap
                // do nothing.
                return;
            }

            // The navigator and page busy flags are raised together and cleared together in the
            // finally block.
            Navigator.IsBusy = IsLoading = true;

            AnalyticsHelper.LogEventsToGoogleAnalytics("Documents Click", "Documents Tab", item.DocumentType, 0);

            try
            {
                // The viewer page receives a Document whose name is the item's type and whose ID
                // is its handle converted to text.
                var tappedDoc = new Document()
                {
                    DocumentName = item.DocumentType,
                    DocumentID = item.DocumentHandle.ToString()
                };

                await Navigator.NavigateTo(PageName.DocumentViewPage, new object[] { tappedDoc });
                // Activity is logged only when NavigateTo completes without throwing.
                UserActivityLogHandler.LogUserActivity((int)UIControls.DocumentsClick, tappedDoc.DocumentName);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion

        #region Transactions Tab
        /// <summary>
        /// Fills the Transactions.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> FillTransactionsTab()
        {
            // Follows the same pattern as FillDocumentsTab: set the tab, resync the filter screen
            // on repeat visits, then load only once.
            currentTab = CarouselViewTab.Transactions;

            if (isTransactionsTabLoaded)
            {
                if (IsTransactionsFilterNotApplicable)
                {
                    IsFilterApplied = false;
                }
                else
                {
                    await RearrangeFilterScreen();
                }
            }

            if (IsTransactionsLoading || isTransactionsTabLoaded)
            {
                return false;
            }

            try
            {
                // HasTransactions is raised so the tab shows a loading state rather than an empty
                // one while FillTransactions runs.
                HasTransactions = IsTransactionsLoading = true;

                var transactionsAvailable = await FillTransactions();

                if (transactionsAvailable)
                {
                    // Only the first transaction's InBalanceFlag is checked, and the value "N"
                    // marks the policy out of balance.
                    IsOutOfBalance = tranactionsList[0].InBalanceFlag == "N";

                    if (IsOutOfBalance)
                    {
                        // System code "LSWVTG" selects the first billing address and every other
                        // code the second. The filter is then disabled and the grouped list
                        // emptied, so no transactions are listed.
                        BillingEmailId = PolicyInfo.SystemCode == "LSWVTG" ? "billing@insurer.example" : "lifebilling@insurer.example";
                        IsTransactionsFilterNotApplicable = true;
                        GroupedTransactionsList = new Dictionary<string, List<PolicyTransaction>>();
                    }
                    else
                    {
                        // A balanced policy gets the transactions filter screen, which needs a
                        // service call for payment types.
                        await SetupTransactionsFilterScreen();
                    }
                }
                else
                {
                    IsTransactionsFilterNotApplicable = true;
                }

                // Set even when nothing was found or the policy is out of balance, so neither case
                // is fetched again on a revisit.
                isTransactionsTabLoaded = true;

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
            finally
            {
                IsTransactionsLoading = false;
            }
        }

        /// <summary>
        /// Fills the Transactions.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> FillTransactions()
        {

            try
            {
                // Fetches page 0 under transactionFilters, which replaces the list and restarts
                // paging, and then has the handler group the whole list.
                tranactionsList = await FetchTransactions();

                HasTransactions = tranactionsList.HasValidItem(false);

                GroupedTransactionsList = ClientPolicyHandler.GetGroupedTransactionsList(tranactionsList);

            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            // Returns whatever HasTransactions holds after the fetch; the catch leaves it
            // unchanged.
            return HasTransactions;
        }

        /// <summary>
        /// Fills the next set of Transactions to the View if more Transactions are available.
        /// </summary>
        /// <returns>The next transactions record set.</returns>
        public async Task FillNextTransactionsRecordSet()
        {
            // These guards match FillNextDocumentsRecordSet, using the transactions flags.
            if (!hasMoreTransactions)
            {
                return;
            }

            if (IsLoading)
            {
                return;
            }

            if (IsTransactionsLoading)
            {
                return;
            }

            IsLoading = true;

            try
            {
                // Same page arithmetic as documents: for example, 60 loaded transactions request
                // page 3.
                var transList = await FetchTransactions(tranactionsList.Count / 20);

                if (transList.HasValidItem(true))
                {
                    tranactionsList.AddRange(transList);
                }

                // The full accumulated list is regrouped, not just the new page, so the grouping
                // covers every loaded page.
                GroupedTransactionsList = ClientPolicyHandler.GetGroupedTransactionsList(tranactionsList);

                // Keeps IsLoading raised briefly so repeated scroll triggers are dropped by the
                // guard above.
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Fetches the transactions.
        /// </summary>
        /// <returns>The transactions.</returns>
        /// <param name="pageIndex">Page index.</param>
        private async Task<List<PolicyTransaction>> FetchTransactions(int pageIndex = 0)
        {
            // transactionFilters carries the selected payment methods and the posting date range,
            // or is null when no filter is applied.
            var result = await ClientPolicyHandler.GetPolicyTransactions(transactionFilters, PolicyInfo.PolicyNumber, pageIndex);

            if (!HandleServiceCallErrors(result, pageIndex == 0, pageIndex == 0))
            {
                return new List<PolicyTransaction>();
            }

            // Same dictionary shape as the documents response: the first value is the more-pages
            // flag and the first key is the page.
            hasMoreTransactions = result.Result.Values.FirstOrDefault();

            return result.Result.Keys.FirstOrDefault();
        }
        #endregion

        #region GLIR Projections Tab

        public bool IsGlirTabRequired()
        {
            // The handler decides from PolicyDetails, so the answer is meaningful only after
            // GetClientPolicyDetails has finished.
            return ClientPolicyHandler.IsGlirTabRequired(PolicyDetails);
        }

        /// <summary>
        /// Fills the Projections Screen with required data.
        /// </summary>
        /// <returns><c>true</c>, if projections tab was filled, <c>false</c> otherwise.</returns>
        public async Task<bool> FillProjectionsTab()
        {
            // Unlike the list tabs, this neither changes currentTab nor touches the filter screen.
            if (IsProjectionsLoading || isProjectionsTabLoaded)
            {
                return false;
            }

            // The first request is sent as RESET, so this starting text is not sent and is
            // replaced by the response's amount.
            MonthlyContribution = "$0";

            FillAgeOfRetirementList();

            await CalculateGLIRProjections();

            // Marked loaded even if the projection request failed, so revisiting the tab does not
            // retry; the Calculate command can still send a new request.
            isProjectionsTabLoaded = true;

            return true;
        }

        /// <summary>
        /// Dynamically creates the List of Retirement Ages according to the Minimum Age value.
        /// </summary>
        private void FillAgeOfRetirementList()
        {
            var minAgeStr = PolicyDetails.GlirMinAge;

            // A blank, non-numeric, zero or negative minimum age falls back to 55.
            if (string.IsNullOrWhiteSpace(minAgeStr) || !int.TryParse(minAgeStr, out int minAge) || minAge <= 0)
            {
                minAge = 55;
            }

            var ageList = new List<string>();

            // Ages step by 5 up to 85 inclusive. A minimum of 55 gives 55, 60 and so on to 85,
            // seven items; 62 gives 62, 67, 72, 77 and 82, because 87 exceeds the cap; a minimum
            // above 85 gives an empty list.
            for (int i = minAge; i <= 85; i += 5)
            {
                ageList.Add(i.ToString());
            }

            AgeOfRetirementList = ageList;
        }
        #endregion

        #region ICommand
        public ICommand CalculateGLIRCommand
        {
            get
            {
                return calculateGLIRCommand ?? (calculateGLIRCommand = new Command<object>(async (obj) =>
                {
                    await ExecuteCalculateGLIRCommand(obj);
                }));
            }
        }

        /// <summary>
        /// Executes the Calculate command.
        /// </summary>
        /// <returns>The calculate GLIR command.</returns>
        /// <param name="obj">Calculation type.</param>
        private async Task ExecuteCalculateGLIRCommand(object obj)
        {
            // Shares Navigator.IsBusy with the other commands, so a Calculate tap during
            // navigation or during another calculation is dropped.
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = true;

            try
            {
                // Raised before the request so the view can react while the new figures load.
                ScrollToTop = true;

                // The parameter is cast to string and used as the request type. A null parameter
                // counts as a non-RESET type, so the entered values are sent; a non-string
                // parameter throws and is logged.
                await CalculateGLIRProjections((string)obj);

                UserActivityLogHandler.LogUserActivity((int)UIControls.GLIRCalculateClick);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        /// <summary>
        /// Calculates the GLIR Projections.
        /// </summary>
        /// <param name="requestType">Request type.</param>
        private async Task CalculateGLIRProjections(string requestType = "RESET")
        {
            IsProjectionsLoading = true;

            try
            {
                // TrimSpecialCharacters strips the formatted text before it is parsed.
                var cleanedMonthlyIncome = MonthlyContribution.TrimSpecialCharacters(false, true);

                // For RESET both income and age are sent as 0; otherwise unparseable text also
                // becomes 0. The currency style with the invariant culture accepts grouping commas
                // and a decimal point, so "1,250.50" parses to 1250.5.
                var monthlyIncome = requestType != "RESET" && double.TryParse(cleanedMonthlyIncome, NumberStyles.Currency, CultureInfo.InvariantCulture, out double result) ? result : 0;

                var retirementAge = requestType != "RESET" && int.TryParse(RetirementAge, out int retAge) ? retAge : 0;

                // The issue date is sent as year-month-day text, and the rider name travels as
                // RBPlanCode.
                var requestObj = new GLIRProjectionsRequest()
                {
                    PolicyNumber = PolicyInfo.PolicyNumber,
                    CompanyCode = PolicyInfo.CompanyCode,
                    MonthlyIncome = monthlyIncome,
                    RetirementAge = retirementAge,
                    PolicyIssueDate = PolicyInfo.PolicyIssueDate.ToDateString("yyyy-MM-dd", true),
                    RBPlanCode = PolicyDetails.RiderName,
                    PolicyIssueState = PolicyDetails.PolicyIssueState
                };

                var response = await ClientPolicyHandler.GetProjectionsData(requestObj);

                // When the response fails, the screen keeps its previous projection and input
                // values.
                if (!HandleServiceCallErrors(response))
                {
                    return;
                }

                Projections = response.Result;
                // The response's contribution and age overwrite the inputs, so a later Calculate
                // sends what the service returned unless the user edits them.
                MonthlyContribution = Projections.MonthlyContribution.ToAmountFormat(true, 1);

                RetirementAge = Projections.RetirementAge.ToString();
                // RetirementAge has to be set before this call, because GetRetirementIncome
                // matches it against the response's ages.
                RetirementIncome = GetRetirementIncome();

            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsProjectionsLoading = false;
            }
        }

        /// <summary>
        /// Gets the retirement income according to the selected retirement age.
        /// </summary>
        /// <returns>The retirement income.</returns>
        private string GetRetirementIncome()
        {
            // Compares the selected age text exactly against the four ages in the projection and
            // takes the income for the first match. An age equal to none of them gives an empty
            // string.
            var retirementIncomeAmount = string.Empty;

            if (RetirementAge == Projections.Age1)
            {
                retirementIncomeAmount = Projections.IncomeAtAge1;
            }
            else if (RetirementAge == Projections.Age2)
            {
                retirementIncomeAmount = Projections.IncomeAtAge2;
            }
            else if (RetirementAge == Projections.Age3)
            {
                retirementIncomeAmount = Projections.IncomeAtAge3;
            }
            else if (RetirementAge == Projections.Age4)
            {
                retirementIncomeAmount = Projections.IncomeAtAge4;
            }

            return retirementIncomeAmount;
        }
        #endregion

        #region Allocations Tab

        public bool IsAllocationsTabRequired()
        {
            // The handler decides from PolicyDetails, so this is meaningful only after
            // GetClientPolicyDetails has finished.
            return ClientPolicyHandler.IsAllocationsTabRequired(PolicyDetails);
        }

        /// <summary>
        /// Loads the fund allocation chart.
        /// </summary>
        /// <returns>The fund allocation chart.</returns>
        public async Task LoadFundAllocationChart()
        {
            try
            {
                // FillAllocationsTab and GetInterestCreditedInformation both read FundInfoList, so
                // this load needs to finish before them. Any exception is only logged.
                FundInfoList = await ClientPolicyHandler.GetFundAllocationsList(PolicyDetails, policyInfo.PolicyNumber, policyInfo.ProductCode);

                // The chart data is derived from the fund list that was just loaded.
                AllocationsChartData = ClientPolicyHandler.GetAllocationsChartData(FundInfoList);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public async Task<bool> FillAllocationsTab()
        {

            // Returns false while an interest credited request is running or once the tab has
            // loaded.
            if (IsInterestCreditedLoading || isAllocationsTabLoaded)
            {
                return false;
            }

            try
            {
                // Both flags start true so the section shows while eligibility is decided; the
                // next line then replaces availability with the handler's answer.
                IsNextInterestCreditedDateVisible = IsInterestCreditedDetailsAvailable = true;

                IsInterestCreditedDetailsAvailable = ClientPolicyHandler.IsEligibleForInterestCredited(PolicyDetails, FundInfoList);

                if (IsInterestCreditedDetailsAvailable)
                {
                    var xDaysAgo = 1;
                    // The default range starts at the later of the issue date and one year before
                    // now. A policy issued three months ago starts at its issue date; one issued
                    // five years ago starts one year back.
                    var startDate = PolicyInfo.PolicyIssueDate >= DateTime.Now.AddYears(-xDaysAgo) ? PolicyInfo.PolicyIssueDate : DateTime.Now.AddYears(-xDaysAgo);

                    // These write the shared filter date properties, which
                    // ExecuteInterestCreditedCommand later reads back and parses.
                    FilterStartDate = startDate.ToString("dd MMM, yyyy");
                    FilterEndDate = DateTime.Now.ToString("dd MMM, yyyy");

                    // Called without dates, so the request computes its own default start and
                    // sends an empty end date.
                    await GetInterestCreditedInformation();
                }
                else
                {
                    // An ineligible policy hides the next-date row and makes no request.
                    IsNextInterestCreditedDateVisible = false;
                }

                isAllocationsTabLoaded = true;

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);

                return false;
            }
            finally
            {
                IsInterestCreditedLoading = false;
            }
        }
        #endregion

        #region ICommand
        public ICommand InterestCreditedCommand
        {
            get
            {
                return interestCreditedCommand ?? (interestCreditedCommand = new Command(async () =>
                {
                    await ExecuteInterestCreditedCommand();
                }));
            }
        }

        private async Task ExecuteInterestCreditedCommand()
        {
            try
            {
                // Both dates come from the shared filter properties. A MinValue result from ToDate
                // is treated as unreadable, and the search is skipped without a message.
                var startDate = FilterStartDate.ToDate();
                var endDate = FilterEndDate.ToDate();

                if (startDate == DateTime.MinValue || endDate == DateTime.MinValue)
                {
                    return;
                }

                // Equal start and end dates are allowed; only a start after the end raises the
                // alert.
                if (startDate > endDate)
                {
                    DisplayAlertPopup("", "Start Date cannot be higher than End Date.");
                    return;
                }

                // The service receives year-month-day text.
                var startDateFilter = startDate.ToString("yyyy-MM-dd");
                var endDateFilter = endDate.ToString("yyyy-MM-dd");

                await GetInterestCreditedInformation(startDateFilter, endDateFilter);

                UserActivityLogHandler.LogUserActivity((int)UIControls.GLIRInterestCreditedSearchClick);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Gets the interest credited information.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private async Task GetInterestCreditedInformation(string startDate = "", string endDate = "")
        {
            IsInterestCreditedLoading = true;

            try
            {
                // With no start date, the later of the issue date and one year ago is used; an
                // unset issue date (MinValue) also falls back to one year ago.
                if (string.IsNullOrWhiteSpace(startDate))
                {
                    var policyIssueDate = (PolicyInfo.PolicyIssueDate != DateTime.MinValue && PolicyInfo.PolicyIssueDate >= DateTime.Now.AddYears(-1))
                                          ? PolicyInfo.PolicyIssueDate
                                          : DateTime.Now.AddYears(-1);

                    startDate = policyIssueDate.ToString("yyyy-MM-dd");
                }

                // EndDate may be empty, as it is when FillAllocationsTab makes the call.
                var request = new InterestCreditedRequest()
                {
                    PolicyNumber = PolicyInfo.PolicyNumber,
                    SystemCode = PolicyDetails.SystemCode,
                    StartDate = startDate,
                    EndDate = endDate
                };

                var response = await ClientPolicyHandler.FetchInterestCreditedInformation(request);

                if (!HandleServiceCallErrors(response))
                {
                    // When the response fails, the previous figures and the next-date row stay as
                    // they were.
                    return;
                }

                WeightedAverageCredit = response.Result.CreditInterestpercentagePolicylevel;
                InterestEarned = response.Result.TotalInterestEarnedPolicylevel;

                // For system code "LSWVTG", compared after upper-casing, the date comes from this
                // response; for any other code it comes from PolicyDetails.
                var nextInterestDate = PolicyDetails.SystemCode.ToUpper() == "LSWVTG" ? response.Result.NextInterestCreditedDate : PolicyDetails.NextInterestCreditedDate;
                NextInterestCreditedDate = GetNextInterestCreditedDate(nextInterestDate);
                // The row shows only when formatting produced text, which includes the TBD case.
                IsNextInterestCreditedDateVisible = !string.IsNullOrWhiteSpace(NextInterestCreditedDate);

                var fundLevelInterestCreditedList = response.Result.FundCreditInterestInfoList;
                // Each fund is passed to the handler together with the response's fund-level list
                // and the system code.
                FundInfoList.ForEach(fund =>
                {
                    fund = ClientPolicyHandler.UpdateFundLevelInterestCreditedInfo(fund, fundLevelInterestCreditedList, PolicyDetails.SystemCode);
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsInterestCreditedLoading = false;
            }
        }

        /// <summary>
        /// Processes the next interest credited Date
        /// </summary>
        /// <param name="input">Next interest credited date string.</param>
        /// <returns>The processed date string</returns>
        private string GetNextInterestCreditedDate(string input)
        {
            // Repeats the choice of source, this time keyed on PolicyInfo.SystemCode rather than
            // PolicyDetails.SystemCode.
            var nextInterestDate = PolicyInfo.SystemCode.ToUpper() == "LSWVTG" ? input : PolicyDetails.NextInterestCreditedDate;

            // This exact string is returned as "TBD" without any attempt to parse it.
            if (nextInterestDate == "99999999")
            {
                return "TBD";
            }

            // Text that ToDate cannot read yields MinValue and an empty string, which hides the
            // row; a readable date is shown as day, short month name and year.
            var nextDate = nextInterestDate.ToDate();
            return nextDate != DateTime.MinValue ? nextDate.ToString("dd MMM, yyyy") : string.Empty;
        }
        #endregion

        #region Commissions Tab

        /// <summary>
        /// Fills the commissions.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> FillCommissionsTab()
        {
            // Same repeat-visit and single-load pattern as the documents and transactions tabs.
            currentTab = CarouselViewTab.Commissions;

            if (isCommissionsTabLoaded)
            {
                if (IsCommissionsFilterNotApplicable)
                {
                    IsFilterApplied = false;
                }
                else
                {
                    await RearrangeFilterScreen();
                }
            }

            if (IsCommissionsLoading || isCommissionsTabLoaded)
            {
                return false;
            }

            try
            {
                // HasCommissions is raised so the tab shows loading rather than empty while the
                // first page loads.
                HasCommissions = IsCommissionsLoading = true;

                var documentsAvailable = await FillCommissions();

                // The filter screen applies only when commissions were found.
                IsCommissionsFilterNotApplicable = !documentsAvailable;

                if (documentsAvailable)
                {
                    // Runs synchronously, because the commissions filter screen needs no service
                    // call.
                    SetupCommissionsFilterScreen();
                }

                // Set whether or not anything was found, so an empty result is not fetched again
                // on a revisit.
                isCommissionsTabLoaded = true;

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
            finally
            {
                IsCommissionsLoading = false;
            }
        }

        /// <summary>
        /// Fills the Commissions.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> FillCommissions()
        {
            try
            {
                // Fetches page 0 under commissionFilters, which replaces the list and refreshes
                // the summary totals.
                commissionsList = await FetchCommissions();

                HasCommissions = commissionsList.HasValidItem(false);

                // A new collection is bound instead of the old one being modified.
                CommissionsHistory = new ObservableCollection<InforceCommissionInfo>(commissionsList);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return HasCommissions;
        }

        /// <summary>
        /// Fills the next set of Commissions to the View if the amount of Commissions displayed to the user is 
        /// less than the total amount of Commissions available
        /// </summary>
        /// <returns>The next commissions record set.</returns>
        public async Task FillNextCommissionsRecordSet()
        {
            // Paging here is driven by the total from page 0 rather than a per-page flag. With 45
            // in total and 40 shown, the next fetch is page 40 / 20 = 2.
            if (!(HasCommissions && CommissionsHistory.Count < totalCommissionsRecordCount))
            {
                return;
            }

            if (IsLoading)
            {
                return;
            }

            if (IsCommissionsLoading)
            {
                return;
            }

            IsLoading = true;

            try
            {
                var commissions = await FetchCommissions(commissionsList.Count / 20);

                if (commissions.HasValidItem(true))
                {
                    // Only a page that passes the HasValidItem check is appended; the collection
                    // is rebound either way.
                    commissionsList.AddRange(commissions);
                }

                CommissionsHistory = new ObservableCollection<InforceCommissionInfo>(commissionsList);

                // Keeps IsLoading raised briefly so repeated scroll triggers are dropped by the
                // guard above.
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Fetches the commissions.
        /// </summary>
        /// <returns>The commissions.</returns>
        /// <param name="pageIndex">Page index.</param>
        private async Task<List<InforceCommissionInfo>> FetchCommissions(int pageIndex = 0)
        {
            // commissionFilters carries the amount range and the month/day/year dates, or is null
            // when no filter is applied.
            var result = await ClientPolicyHandler.GetCommissions(commissionFilters, PolicyInfo.PolicyNumber, pageIndex);

            // Later pages are handled with both flags false, and a failure returns an empty list.
            if (!HandleServiceCallErrors(result, pageIndex == 0, pageIndex == 0))
            {
                return new List<InforceCommissionInfo>();
            }

            // Summary values are read only from page 0, so they reflect the filter that was in
            // force at the last full load.
            if (pageIndex == 0)
            {
                // The count is parsed from the value's text. Text that is not a number throws, and
                // the callers' catch blocks log it.
                totalCommissionsRecordCount = int.Parse(result.Result["TotalRecordCount"].ToString());
                TotalCommissionAmount = result.Result["TotalCommissionAmount"].ToString();
                CommissionStartDate = result.Result["CommissionStartDate"].ToString();
                CommissionEndDate = result.Result["CommissionEndDate"].ToString();
            }

            // The page must be stored under "CommissionList" as a list of InforceCommissionInfo,
            // or this cast throws.
            return (List<InforceCommissionInfo>)result.Result["CommissionList"];
        }
        #endregion

        public async Task<bool> HasCaseMessages()
        {
            // The finally block clears IsLoading on every exit, including the early return for
            // products that are not Life.
            IsLoading = true;

            try
            {
                // Only the product line "Life" is checked for case messages; every other line
                // returns false without a request.
                if (PolicyInfo.ProductLine != "Life")
                {
                    return false;
                }

                var result = await NewBusinessHandler.GetInforceCaseArchive(PolicyInfo.PolicyNumber, PolicyInfo.SystemCode);

                // There are three ways to return false: a failed call, a null result, or a
                // communication list that fails HasValidItem.
                if (!HandleServiceCallErrors(result, true, false) || result.Result == null || !result.Result.CommunicationResponseList.HasValidItem(false))
                {
                    return false;
                }

                // The flat list is kept so DisplaySelectedMessageThread can look up parent
                // messages in it.
                caseMessageDetailsList = result.Result.CommunicationResponseList;
                CaseMessageList = NewBusinessHandler.CreateMessageThreadList(caseMessageDetailsList, true, false);

                // The answer depends on the built thread list, not on the raw list.
                return CaseMessageList.HasValidItem(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
            finally
            {
                IsLoading = false;
            }
        }

        public void DisplaySelectedMessageThread(MessageDetails latestMessageInThread)
        {
            // Expects HasCaseMessages to have filled caseMessageDetailsList. For a thread with
            // replies, the parent is found by its id in that list and shown first, followed by its
            // reply list.
            if (latestMessageInThread.HasMessageReplies)
            {
                var parentMessage = caseMessageDetailsList.FirstOrDefault(item => item.MessageId == latestMessageInThread.ParentMessage.MessageId);

                var threadMessages = new List<MessageDetails>() { parentMessage };
                threadMessages.AddRange(parentMessage.MessageReplyList);

                // Each message in the thread goes to UpdateNBMessage with a null second argument
                // and true before it is shown.
                threadMessages.ForEach(message => NewBusinessHandler.UpdateNBMessage(message, null, true));

                SelectedMessageThread = new List<MessageDetails>(threadMessages);
            }
            else
            {
                // A message with no replies is shown on its own.
                SelectedMessageThread = new List<MessageDetails>() { latestMessageInThread };
            }

            // Both the thread and the detail content flags are raised together.
            IsCaseMessageThreadVisible = OpenDetailContent = true;
        }

        /// <summary>
        /// Apply Filters according to the given <paramref name="obj"/>.
        /// </summary>
        /// <returns></returns>
        /// <param name="obj">The command option.</param>
        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            try
            {
                // Errors from the previous attempt are cleared before the new input is checked.
                IsFilterDateErrorVisible = false;
                FilterRangeError = string.Empty;

                var command = obj as string;
                // CLEAR empties the filter screen and then continues through the same validate,
                // apply and reload path.
                if (command == "CLEAR")
                {
                    ClearAllFilters();
                }

                // Invalid input returns before any reload; the finally block still clears the busy
                // and loading flags.
                if (!ValidateFilterValues())
                {
                    return;
                }

                ApplyFilterCriteria();

                // For the current tab: raise its flags, build its Filters from the screen, then
                // refetch page 0. The Filters have to be built first because the fetch reads them.
                if (currentTab == CarouselViewTab.Documents)
                {
                    HasDocuments = IsDocumentsLoading = true;
                    FillDocumentsFilterItems();
                    await FillDocuments();
                }
                else if (currentTab == CarouselViewTab.Transactions)
                {
                    HasTransactions = IsTransactionsLoading = true;
                    FillTransactionsFilterItems();
                    await FillTransactions();
                }
                else if (currentTab == CarouselViewTab.Commissions)
                {
                    HasCommissions = IsCommissionsLoading = true;
                    FillCommissionsFilterItems();
                    await FillCommissions();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Clears Navigator.IsBusy and all three loading flags on every exit, whichever tab
                // was active.
                Navigator.IsBusy = IsDocumentsLoading = IsTransactionsLoading = IsCommissionsLoading = false;
            }
        }

        /// <summary>
        /// Validates the filter values
        /// </summary>
        /// <returns></returns>
        private bool ValidateFilterValues()
        {
            var isFilterDataValid = true;

            // The documents screen has no date filter, so dates are checked only on the other
            // tabs.
            if (currentTab != CarouselViewTab.Documents)
            {
                // Get and check Start and End dates
                var startDate = string.IsNullOrWhiteSpace(FilterStartDate) ? DateTime.MinValue : FilterStartDate.ToDate();
                var endDate = string.IsNullOrWhiteSpace(FilterEndDate) ? DateTime.MinValue : FilterEndDate.ToDate();

                // An error needs both dates present and readable, with the start after the end; a
                // single date or an unreadable one passes.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
                {
                    IsFilterDateErrorVisible = true;
                    isFilterDataValid = false;
                }
            }

            // Amounts are compared only when both are filled in, and unparseable text becomes 0.
            // Min "500" with max "100" fails, while min "abc" with max "100" passes as 0 against
            // 100.
            if (currentTab == CarouselViewTab.Commissions && !String.IsNullOrWhiteSpace(FilterRangeMin) && !String.IsNullOrWhiteSpace(FilterRangeMax))
            {
                //Min and Max amount Filter Validations
                double.TryParse(FilterRangeMin, out double minAmount);
                double.TryParse(FilterRangeMax, out double maxAmount);
                if (minAmount > maxAmount)
                {
                    FilterRangeError =  "Maximum Amount should be greater than the Minimum Amount.";
                    isFilterDataValid = false;
                }
            }

            return isFilterDataValid;
        }

        private void FillDateFilterValues(Filters filters, string dateFormat)
        {
            // Copies the screen dates into filters in the given format, and a blank screen date
            // becomes an empty string. Transactions pass year-month-day and commissions pass
            // month/day/year.
            var startDate = !string.IsNullOrWhiteSpace(FilterStartDate) ? FilterStartDate.ToDate().ToString(dateFormat) : string.Empty;
            var endDate = !string.IsNullOrWhiteSpace(FilterEndDate) ? FilterEndDate.ToDate().ToString(dateFormat) : string.Empty;

            filters.StartDate = startDate;
            filters.EndDate = endDate;
        }

        /// <summary>
        /// Prepares FilterValues by validating and rearranging the filters in Filter Screen
        /// </summary>
        /// <returns></returns>
        private async Task RearrangeFilterScreen()
        {
            // Rebuilds the screen for currentTab and then restores that tab's saved criteria. The
            // order matters, because setup empties the screen values that ResetFilters fills back
            // in.
            IsLoading = true;
            try
            {
                if (currentTab == CarouselViewTab.Documents)
                {
                    await SetupDocumentsFilterScreen();
                }
                else if (currentTab == CarouselViewTab.Transactions)
                {
                    await SetupTransactionsFilterScreen();
                }
                else if (currentTab == CarouselViewTab.Commissions)
                {
                    SetupCommissionsFilterScreen();
                }

                ResetFilters();
                // wait to complete binding of filter values
                await Task.Delay(100);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Resets the filters.
        /// </summary>
        public override void ResetFilters()
        {
            // Restores the screen from the current tab's saved Filters, or clears it when none are
            // saved.
            try
            {
                if (currentTab == CarouselViewTab.Documents)
                {
                    ResetDocumentFilters();
                }
                else if (currentTab == CarouselViewTab.Transactions)
                {
                    ResetTransactionFilters();
                }
                else if (currentTab == CarouselViewTab.Commissions)
                {
                    ResetCommissionFilters();
                }

                // Apply filter criteria to match with what is shown after ResetFilters()
                ApplyFilterCriteria();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #region Documents Filters
        /// <summary>
        /// Sets up the document filter values for the UI and data.
        /// </summary>
        private async Task SetupDocumentsFilterScreen()
        {
            // Documents use only the DOCUMENT TYPE category, so the date and amount filters are
            // switched off and their values emptied.
            FilterType = "documents";

            FilterStartDate = FilterEndDate = string.Empty;
            IsDateFilterAvailable = false;

            FilterRangeMin = FilterRangeMax = string.Empty;
            IsRangeFilterAvailable = false;

            // Document types are fetched by policy number every time the screen is set up,
            // including on each revisit of the tab.
            var documentTypeList = await ClientPolicyHandler.GetCorrespondenceDocumentTypes(PolicyInfo.PolicyNumber);
            FilterCategoryList = new List<FilterCategory>()
            {
                new FilterCategory
                {
                    CategoryTitle = "DOCUMENT TYPE",
                    CategoryItemsList = documentTypeList
                }
            };

            SetInitialFilterValues(true);
        }

        /// <summary>
        /// Fills the document filter items.
        /// </summary>
        private void FillDocumentsFilterItems()
        {
            // With no filter applied, documentFilters becomes null so the next fetch is
            // unfiltered.
            if (!IsFilterApplied)
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Documents", "ExecuteApplyFilterCommand", "Inforce Documents Tab - Clear filter");

                documentFilters = null;
                return;
            }

            AnalyticsHelper.LogEventsToGoogleAnalytics("Documents", "ApplyFilterCommand", "Inforce Documents - Apply filter");

            // The category is found by the title string set in SetupDocumentsFilterScreen, and the
            // filter keeps the Text of each selected item.
            var selectedDocumentTypes = FilterCategoryList.FirstOrDefault(item => item.CategoryTitle == "DOCUMENT TYPE").CategoryItemsList.Where(item => item.IsSelected);

            documentFilters = new Filters()
            {
                CategoryFilter = selectedDocumentTypes.Select(item => item.Text).ToList()
            };
        }

        /// <summary>
        /// Resets the document filters.
        /// </summary>
        private void ResetDocumentFilters()
        {
            // With nothing saved the screen is cleared; otherwise the saved type names are
            // selected again.
            if (documentFilters == null)
            {
                ClearAllFilters();
                return;
            }

            ResetCategoryFilters(documentFilters.CategoryFilter, "DOCUMENT TYPE");
        }
        #endregion

        #region Transactions Filters
        /// <summary>
        /// Sets up the transactions filter values for the UI and data.
        /// </summary>
        private async Task SetupTransactionsFilterScreen()
        {
            // Transactions offer a posting date range and a PAYMENT METHOD category, with the
            // amount range switched off.
            FilterType = "transactions";

            DateFilterTitle = "POSTING DATE";
            FilterStartDate = FilterEndDate = string.Empty;
            IsDateFilterAvailable = true;

            FilterRangeMin = FilterRangeMax = string.Empty;
            IsRangeFilterAvailable = false;

            // Payment types are fetched by policy number each time the screen is set up.
            var paymentTypeList = await ClientPolicyHandler.GetTransactionTypes(PolicyInfo.PolicyNumber);
            FilterCategoryList = new List<FilterCategory>()
            {
                new FilterCategory
                {
                    CategoryTitle = "PAYMENT METHOD",
                    CategoryItemsList = paymentTypeList
                }
            };

            SetInitialFilterValues(true);
        }

        /// <summary>
        /// Fills the transaction filter items.
        /// </summary>
        private void FillTransactionsFilterItems()
        {
            if (!IsFilterApplied)
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Transactions", "ExecuteApplyFilterCommand", "Inforce Transactions Tab - Clear filter");

                transactionFilters = null;
                return;
            }

            AnalyticsHelper.LogEventsToGoogleAnalytics("Transactions", "ApplyFilterCommand", "Inforce Transactions - Apply filter");

            // Looked up by the same PAYMENT METHOD title that the setup method uses.
            var selectedPaymentTypes = FilterCategoryList.FirstOrDefault(item => item.CategoryTitle == "PAYMENT METHOD").CategoryItemsList.Where(item => item.IsSelected);

            transactionFilters = new Filters()
            {
                CategoryFilter = selectedPaymentTypes.Select(item => item.Text).ToList()
            };

            // Dates are stored as year-month-day text, which ResetTransactionFilters passes back
            // through UpdateFilterDate.
            FillDateFilterValues(transactionFilters, "yyyy-MM-dd");
        }

        /// <summary>
        /// Resets the transaction filters.
        /// </summary>
        private void ResetTransactionFilters()
        {
            if (transactionFilters == null)
            {
                ClearAllFilters();
                return;
            }

            // The saved payment methods are selected again and the saved dates copied back to the
            // screen.
            ResetCategoryFilters(transactionFilters.CategoryFilter, "PAYMENT METHOD");

            FilterStartDate = UpdateFilterDate(transactionFilters.StartDate);
            FilterEndDate = UpdateFilterDate(transactionFilters.EndDate);
        }
        #endregion

        #region Commissions Filters
        /// <summary>
        /// Sets up the commissions page filters in the filter screen.
        /// </summary>
        private void SetupCommissionsFilterScreen()
        {
            // Commissions use a date range and an amount range, with an empty category list.
            FilterType = "commission details";

            DateFilterTitle = "DATE RANGE";
            FilterStartDate = FilterEndDate = string.Empty;
            IsDateFilterAvailable = true;

            RangeFilterTitle = "COMMISSION AMOUNT";
            FilterRangeMinTitle = "Min Amount";
            FilterRangeMaxTitle = "Max Amount";
            FilterRangeMin = FilterRangeMax = string.Empty;
            IsRangeFilterAvailable = true;

            FilterCategoryList = new List<FilterCategory>();

            SetInitialFilterValues(true);
        }

        /// <summary>
        /// Fills the Commissions filter items.
        /// </summary>
        private void FillCommissionsFilterItems()
        {
            if (!IsFilterApplied)
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Commissions", "ExecuteApplyFilterCommand", "Inforce Commissions Tab - Clear filter");

                commissionFilters = null;
                return;
            }

            AnalyticsHelper.LogEventsToGoogleAnalytics("Commissions", "ApplyFilterCommand", "Inforce Commissions - Apply filter");

            // Blank or unreadable amounts become 0.
            double.TryParse(FilterRangeMin, out double filterMinPremium);
            double.TryParse(FilterRangeMax, out double filterMaxPremium);

            commissionFilters = new Filters()
            {
                MinPremium = filterMinPremium,
                MaxPremium = filterMaxPremium
            };

            // Commission dates are stored as month/day/year text.
            FillDateFilterValues(commissionFilters, "MM/dd/yyyy");
        }

        /// <summary>
        /// Resets the Commission filters.
        /// </summary>
        private void ResetCommissionFilters()
        {
            if (commissionFilters == null)
            {
                ClearAllFilters();
                return;
            }

            // A saved amount of 0 or less is shown as blank, so a filter amount of 0 comes back as
            // an empty field.
            FilterRangeMin = commissionFilters.MinPremium > 0 ? commissionFilters.MinPremium.ToString() : string.Empty;
            FilterRangeMax = commissionFilters.MaxPremium > 0 ? commissionFilters.MaxPremium.ToString() : string.Empty;

            FilterStartDate = UpdateFilterDate(commissionFilters.StartDate);
            FilterEndDate = UpdateFilterDate(commissionFilters.EndDate);
        }
        #endregion
    }
}
