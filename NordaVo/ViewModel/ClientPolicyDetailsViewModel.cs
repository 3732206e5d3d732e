namespace NordaVo.ViewModel
{
    using NordaVo.Model;
    using NordaVo.Utility;
    using Xamarin.Forms;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    /// <summary>
    /// Client Policy Details View Model
    /// </summary>
    /// <seealso cref="NordaVo.ViewModel.BaseViewModel" />
    public class ClientPolicyDetailsViewModel : BaseViewModel
    {
        #region Private Properties

        private CarouselViewTab currentTab;
        private bool isDocumentsTabLoaded;
        private bool isTransactionsTabLoaded;
        private bool hasMoreDocuments;
        private bool hasMoreTransactions;
        private bool isProjectionsTabLoaded;
        private bool isCommissionsTabLoaded;
        public bool isAllocationsTabLoaded;
        private int totalCommissionsRecordCount;
        private List<CorrespondenceDocument> documentsList;
        private List<PolicyTransaction> tranactionsList;
        private List<InforceCommissionInfo> commissionsList;
        private List<MessageDetails> caseMessageDetailsList;
        private Filters documentFilters;
        private Filters transactionFilters;
        private Filters commissionFilters;

        #endregion

        #region Public Properties

        private InforcePolicyInformation policyInfo;
        /// <summary>
        /// Gets or sets the policy information.
        /// </summary>
        /// <value>
        /// The policy information.
        /// </value>
        public InforcePolicyInformation PolicyInfo
        {
            get => this.policyInfo;
            set => this.SetProperty(ref this.policyInfo, value);
        }

        private InforcePolicyDetails policyDetails;
        /// <summary>
        /// Gets or sets the policy details.
        /// </summary>
        /// <value>
        /// The policy details.
        /// </value>
        public InforcePolicyDetails PolicyDetails
        {
            get => this.policyDetails;
            set => this.SetProperty(ref this.policyDetails, value);
        }

        private bool isPolicyActive;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is policy active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is policy active; otherwise, <c>false</c>.
        /// </value>
        public bool IsPolicyActive
        {
            get => this.isPolicyActive;
            set => this.SetProperty(ref this.isPolicyActive, value);
        }

        private bool isInactivePolicy;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is inactive policy.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is inactive policy; otherwise, <c>false</c>.
        /// </value>
        public bool IsInactivePolicy
        {
            get => this.isInactivePolicy;
            set => this.SetProperty(ref this.isInactivePolicy, value);
        }

        private bool isRestrictedPolicy;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is restricted policy.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is restricted policy; otherwise, <c>false</c>.
        /// </value>
        public bool IsRestrictedPolicy
        {
            get => this.isRestrictedPolicy;
            set => this.SetProperty(ref this.isRestrictedPolicy, value);
        }

        private string terminationType;
        /// <summary>
        /// Gets or sets the type of the termination.
        /// </summary>
        /// <value>
        /// The type of the termination.
        /// </value>
        public string TerminationType
        {
            get => this.terminationType;
            set => this.SetProperty(ref this.terminationType, value);
        }

        private string terminationDate;
        /// <summary>
        /// Gets or sets the termination date.
        /// </summary>
        /// <value>
        /// The termination date.
        /// </value>
        public string TerminationDate
        {
            get => this.terminationDate;
            set => this.SetProperty(ref this.terminationDate, value);
        }

        private bool isDocumentsLoading;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is documents loading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is documents loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsDocumentsLoading
        {
            get => this.isDocumentsLoading;
            set
            {
                this.SetProperty(ref this.isDocumentsLoading, value);
                this.Animate = value;
            }
        }

        private ObservableCollection<CorrespondenceDocument> documentCollection;
        /// <summary>
        /// Gets or sets the document collection.
        /// </summary>
        /// <value>
        /// The document collection.
        /// </value>
        public ObservableCollection<CorrespondenceDocument> DocumentCollection
        {
            get => this.documentCollection;
            set => this.SetProperty(ref this.documentCollection, value);
        }

        private bool hasDocuments;
        /// <summary>
        /// Gets or sets a value indicating whether this instance has documents.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has documents; otherwise, <c>false</c>.
        /// </value>
        public bool HasDocuments
        {
            get => this.hasDocuments;
            set => this.SetProperty(ref this.hasDocuments, value);
        }

        private bool isDocumentsFilterNotApplicable;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is documents filter not applicable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is documents filter not applicable; otherwise, <c>false</c>.
        /// </value>
        public bool IsDocumentsFilterNotApplicable
        {
            get => this.isDocumentsFilterNotApplicable;
            set => this.SetProperty(ref this.isDocumentsFilterNotApplicable, value);
        }

        private List<CorrespondenceDocument> policyDocumentList;
        /// <summary>
        /// Gets or sets the policy document list.
        /// </summary>
        /// <value>
        /// The policy document list.
        /// </value>
        public List<CorrespondenceDocument> PolicyDocumentList
        {
            get => this.policyDocumentList;
            set => this.SetProperty(ref this.policyDocumentList, value);
        }

        private bool hasPolicyDocuments;
        /// <summary>
        /// Gets or sets a value indicating whether this instance has policy documents.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has policy documents; otherwise, <c>false</c>.
        /// </value>
        public bool HasPolicyDocuments
        {
            get => this.hasPolicyDocuments;
            set => this.SetProperty(ref this.hasPolicyDocuments, value);
        }

        private bool isTransactionsLoading;
        /// <summary>
        /// Gets or sets a value indicating whether [is transactions loading].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is transactions loading]; otherwise, <c>false</c>.
        /// </value>
        public bool IsTransactionsLoading
        {
            get => this.isTransactionsLoading;
            set
            {
                this.SetProperty(ref this.isTransactionsLoading, value);
                this.Animate = value;
            }
        }

        private Dictionary<string, List<PolicyTransaction>> groupedTransactionsList;
        /// <summary>
        /// Gets or sets the grouped transactions list.
        /// </summary>
        /// <value>
        /// The grouped transactions list.
        /// </value>
        public Dictionary<string, List<PolicyTransaction>> GroupedTransactionsList
        {
            get => this.groupedTransactionsList;
            set => this.SetProperty(ref this.groupedTransactionsList, value);
        }

        private bool hasTransactions;
        /// <summary>
        /// Gets or sets a value indicating whether this instance has transactions.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has transactions; otherwise, <c>false</c>.
        /// </value>
        public bool HasTransactions
        {
            get => this.hasTransactions;
            set => this.SetProperty(ref this.hasTransactions, value);
        }

        private bool isTransactionsFilterNotApplicable;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is transactions filter not applicable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is transactions filter not applicable; otherwise, <c>false</c>.
        /// </value>
        public bool IsTransactionsFilterNotApplicable
        {
            get => this.isTransactionsFilterNotApplicable;
            set => this.SetProperty(ref this.isTransactionsFilterNotApplicable, value);
        }

        private bool isOutOfBalance;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is out of balance.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is out of balance; otherwise, <c>false</c>.
        /// </value>
        public bool IsOutOfBalance
        {
            get => this.isOutOfBalance;
            set => this.SetProperty(ref this.isOutOfBalance, value);
        }

        private string billingEmailId;
        /// <summary>
        /// Gets or sets the billing email identifier.
        /// </summary>
        /// <value>
        /// The billing email identifier.
        /// </value>
        public string BillingEmailId
        {
            get => this.billingEmailId;
            set => this.SetProperty(ref this.billingEmailId, value);
        }

        private bool isProjectionsLoading;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is projections loading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is projections loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsProjectionsLoading
        {
            get => this.isProjectionsLoading;
            set => this.SetProperty(ref this.isProjectionsLoading, value);
        }

        private string monthlyContribution;
        /// <summary>
        /// Gets or sets the monthly contribution.
        /// </summary>
        /// <value>
        /// The monthly contribution.
        /// </value>
        public string MonthlyContribution
        {
            get => this.monthlyContribution;
            set => this.SetProperty(ref this.monthlyContribution, value);
        }

        private string retirementAge;
        /// <summary>
        /// Gets or sets the retirement age.
        /// </summary>
        /// <value>
        /// The retirement age.
        /// </value>
        public string RetirementAge
        {
            get => this.retirementAge;
            set => this.SetProperty(ref this.retirementAge, value);
        }

        private List<string> ageOfRetirementList;
        /// <summary>
        /// Gets or sets the age of retirement list.
        /// </summary>
        /// <value>
        /// The age of retirement list.
        /// </value>
        public List<string> AgeOfRetirementList
        {
            get => this.ageOfRetirementList;
            set => this.SetProperty(ref this.ageOfRetirementList, value);
        }

        private string retirementIncome;
        /// <summary>
        /// Gets or sets the retirement income.
        /// </summary>
        /// <value>
        /// The retirement income.
        /// </value>
        public string RetirementIncome
        {
            get => this.retirementIncome;
            set => this.SetProperty(ref this.retirementIncome, value);
        }

        private GLIRProjectionsResponse projections;
        /// <summary>
        /// Gets or sets the projections.
        /// </summary>
        /// <value>
        /// The projections.
        /// </value>
        public GLIRProjectionsResponse Projections
        {
            get => this.projections;
            set => this.SetProperty(ref this.projections, value);
        }

        private bool scrollToTop;
        /// <summary>
        /// Gets or sets a value indicating whether [scroll to top].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [scroll to top]; otherwise, <c>false</c>.
        /// </value>
        public bool ScrollToTop
        {
            get => this.scrollToTop;
            set => this.SetProperty(ref this.scrollToTop, value);
        }

        private List<FundInformation> fundInfoList;
        /// <summary>
        /// Gets or sets the fund information list.
        /// </summary>
        /// <value>
        /// The fund information list.
        /// </value>
        public List<FundInformation> FundInfoList
        {
            get => this.fundInfoList;
            set => this.SetProperty(ref this.fundInfoList, value);
        }

        private List<ChartData> allocationsChartData;
        /// <summary>
        /// Gets or sets the allocations chart data.
        /// </summary>
        /// <value>
        /// The allocations chart data.
        /// </value>
        public List<ChartData> AllocationsChartData
        {
            get => this.allocationsChartData;
            set => this.SetProperty(ref this.allocationsChartData, value);
        }

        private bool isInterestCreditedDetailsAvailable;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is interest credited details available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is interest credited details available; otherwise, <c>false</c>.
        /// </value>
        public bool IsInterestCreditedDetailsAvailable
        {
            get => this.isInterestCreditedDetailsAvailable;
            set => this.SetProperty(ref this.isInterestCreditedDetailsAvailable, value);
        }

        private bool isNextInterestCreditedDateVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is next interest credited date visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is next interest credited date visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsNextInterestCreditedDateVisible
        {
            get => this.isNextInterestCreditedDateVisible;
            set => this.SetProperty(ref this.isNextInterestCreditedDateVisible, value);
        }

        private bool isInterestCreditedLoading;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is interest credited loading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is interest credited loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsInterestCreditedLoading
        {
            get => this.isInterestCreditedLoading;
            set => this.SetProperty(ref this.isInterestCreditedLoading, value);
        }

        private double weightedAverageCredit;
        /// <summary>
        /// Gets or sets the weighted average credit.
        /// </summary>
        /// <value>
        /// The weighted average credit.
        /// </value>
        public double WeightedAverageCredit
        {
            get => this.weightedAverageCredit;
            set => this.SetProperty(ref this.weightedAverageCredit, value);
        }

        private double interestEarned;
        /// <summary>
        /// Gets or sets the interest earned.
        /// </summary>
        /// <value>
        /// The interest earned.
        /// </value>
        public double InterestEarned
        {
            get => this.interestEarned;
            set => this.SetProperty(ref this.interestEarned, value);
        }

        private string nextInterestCreditedDate;
        /// <summary>
        /// Gets or sets the next interest credited date.
        /// </summary>
        /// <value>
        /// The next interest credited date.
        /// </value>
        public string NextInterestCreditedDate
        {
            get => this.nextInterestCreditedDate;
            set => this.SetProperty(ref this.nextInterestCreditedDate, value);
        }

        private string insuredOrAnnuitantTitle;
        /// <summary>
        /// Gets or sets the insured or annuitant title.
        /// </summary>
        /// <value>
        /// The insured or annuitant title.
        /// </value>
        public string InsuredOrAnnuitantTitle
        {
            get => this.insuredOrAnnuitantTitle;
            set => this.SetProperty(ref this.insuredOrAnnuitantTitle, value);
        }

        private bool isCommissionsLoading;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is commissions loading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is commissions loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsCommissionsLoading
        {
            get => this.isCommissionsLoading;
            set
            {
                this.SetProperty(ref this.isCommissionsLoading, value);
                this.Animate = value;
            }
        }

        private bool hasCommissions;
        /// <summary>
        /// Gets or sets a value indicating whether this instance has commissions.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has commissions; otherwise, <c>false</c>.
        /// </value>
        public bool HasCommissions
        {
            get => this.hasCommissions;
            set => this.SetProperty(ref this.hasCommissions, value);
        }

        private string totalCommissionAmount;
        /// <summary>
        /// Gets or sets the total commission amount.
        /// </summary>
        /// <value>
        /// The total commission amount.
        /// </value>
        public string TotalCommissionAmount
        {
            get => this.totalCommissionAmount;
            set => this.SetProperty(ref this.totalCommissionAmount, value);
        }

        private string commissionStartDate;
        /// <summary>
        /// Gets or sets the commission start date.
        /// </summary>
        /// <value>
        /// The commission start date.
        /// </value>
        public string CommissionStartDate
        {
            get => this.commissionStartDate;
            set => this.SetProperty(ref this.commissionStartDate, value);
        }

        private string commissionEndDate;
        /// <summary>
        /// Gets or sets the commission end date.
        /// </summary>
        /// <value>
        /// The commission end date.
        /// </value>
        public string CommissionEndDate
        {
            get => this.commissionEndDate;
            set => this.SetProperty(ref this.commissionEndDate, value);
        }

        private ObservableCollection<InforceCommissionInfo> commissionsHistory;
        /// <summary>
        /// Gets or sets the commissions history.
        /// </summary>
        /// <value>
        /// The commissions history.
        /// </value>
        public ObservableCollection<InforceCommissionInfo> CommissionsHistory
        {
            get => this.commissionsHistory;
            set => this.SetProperty(ref this.commissionsHistory, value);
        }

        private bool isCommissionsFilterNotApplicable;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is commissions filter not applicable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is commissions filter not applicable; otherwise, <c>false</c>.
        /// </value>
        public bool IsCommissionsFilterNotApplicable
        {
            get => this.isCommissionsFilterNotApplicable;
            set => this.SetProperty(ref this.isCommissionsFilterNotApplicable, value);
        }

        private List<MessageDetails> caseMessageList;
        /// <summary>
        /// Gets or sets the case text message list.
        /// </summary>
        /// <value>
        /// The case text message list.
        /// </value>
        public List<MessageDetails> CaseMessageList
        {
            get => this.caseMessageList;
            set => this.SetProperty(ref this.caseMessageList, value);
        }

        private List<MessageDetails> selectedMessageThread;
        /// <summary>
        /// Gets or sets the selected message thread.
        /// </summary>
        /// <value>
        /// The selected message thread.
        /// </value>
        public List<MessageDetails> SelectedMessageThread
        {
            get => this.selectedMessageThread;
            set => this.SetProperty(ref this.selectedMessageThread, value);
        }

        private bool isCaseMessageThreadVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is case message thread visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is case message thread visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsCaseMessageThreadVisible
        {
            get => this.isCaseMessageThreadVisible;
            set => this.SetProperty(ref this.isCaseMessageThreadVisible, value);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Initializes the specified arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public override void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                this.HasBackNavigation = true;
                if (!args.HasValidItem(checkCount: true))
                {
                    return;
                }

                this.PolicyInfo = (InforcePolicyInformation)args[0];
                this.PageTitle = this.PolicyInfo.PolicyNumber;
                this.IsRestrictedPolicy = this.PolicyInfo.RestrictionCode != "N";
                if (this.IsRestrictedPolicy)
                {
                    return;
                }

                this.IsPolicyActive = !this.PolicyInfo.IsInactivePolicy;
                this.IsInactivePolicy = this.PolicyInfo.IsInactivePolicy;
                this.TerminationDate = this.PolicyInfo.LastStatusChangeDate.ToString("MM/dd/yyyy");
                this.InsuredOrAnnuitantTitle = this.PolicyInfo.ProductLine == "Annuity" ? "Annuitant" : "Insured";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On view appearing event.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            this.Navigator.CurrentPage = PageName.ClientPolicyDetailsPage;
            AnalyticsService.LogScreenToGoogleAnalytics($"Client_Policy_Details {this.PageTitle}");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// API call to get the policy details.
        /// </summary>
        /// <returns>List of policy details</returns>
        public async Task<List<Section>> GetClientPolicyDetails()
        {
            this.IsLoading = true;
            try
            {
                var policyDetailsResponse = await ClientPolicyHandler.GetClientPolicyDetails(this.PolicyInfo);
                if (!this.HandleServiceCallErrors(policyDetailsResponse, showAlert: true))
                {
                    return new List<Section>();
                }

                this.PolicyDetails = policyDetailsResponse.Result.PolicyDetails;
                return policyDetailsResponse.Result.Sections ?? new List<Section>();
            }
            catch (Exception)
            {
                return new List<Section>();
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        #endregion

        #region Inforce Documents

        #region Public Properties and Commands

        /// <summary>
        /// Fills the documents tab.
        /// </summary>
        /// <returns>True/False</returns>
        public async Task<bool> FillDocumentsTab()
        {
            // currentTab must be set first; RearrangeFilterScreen, ResetFilters and
            // ExecuteApplyFilterCommand all branch on it.
            this.currentTab = CarouselViewTab.DocumentsTab;
            // Coming back to a tab already loaded rebuilds the shared filter screen for this tab,
            // because the filter screen is shared by documents, transactions and commissions and
            // may have been set up by another tab.
            if (this.isDocumentsTabLoaded)
            {
                if (this.IsDocumentsFilterNotApplicable)
                {
                    this.IsFilterApplied = false;
                }
                else
                {
                    await this.RearrangeFilterScreen().ConfigureAwait(true);
                }
            }

            // A load already running or finished returns false so the caller can tell that no
            // fresh load happened.
            if (this.IsDocumentsLoading || this.isDocumentsTabLoaded)
            {
                return false;
            }

            try
            {
                // HasDocuments is raised with the loading flag so the empty-state view stays
                // hidden until the fetch decides.
                this.HasDocuments = this.IsDocumentsLoading = true;
                if (await this.FillDocuments().ConfigureAwait(true))
                {
                    var policyDocuments = new List<CorrespondenceDocument>();
                    // The package document is shown as the customer policy, and the certificate
                    // below as the policy promise; each keeps its source document's handle.
                    var policyCertificate = this.documentsList.FirstOrDefault(item => item.DocumentType == "CUSTOMER POLICY PACKAGE");
                    if (policyCertificate is not null)
                    {
                        policyDocuments.Add(new CorrespondenceDocument
                        {
                            DocumentType = "CUSTOMER POLICY",
                            DocumentIcon = "policyDocIcon.png",
                            DocumentHandle = policyCertificate.DocumentHandle
                        });
                    }

                    var policyPromise = this.documentsList.FirstOrDefault(item => item.DocumentType == "POLICY CERTIFICATE");
                    if (policyPromise is not null)
                    {
                        policyDocuments.Add(new CorrespondenceDocument
                        {
                            DocumentType = "POLICY PROMISE",
                            DocumentIcon = "promiseDocIcon.png",
                            DocumentHandle = policyPromise.DocumentHandle
                        });
                    }

                    this.PolicyDocumentList = policyDocuments;
                    this.HasPolicyDocuments = policyDocuments.HasValidItem();
                    await this.SetupDocumentsFilterScreen().ConfigureAwait(true);
                }
                else
                {
                    // With no documents, filtering is off and later visits just clear
                    // IsFilterApplied rather than rebuilding the filter screen.
                    this.IsDocumentsFilterNotApplicable = true;
                }

                // Marked loaded even when nothing came back, so an empty tab is not fetched again
                // on every visit; only applying a filter fetches again.
                this.isDocumentsTabLoaded = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                this.IsDocumentsLoading = false;
            }
        }

        /// <summary>
        /// Fills the next documents record set.
        /// </summary>
        /// <returns>Task</returns>
        public async Task FillNextDocumentsRecordSet()
        {
            // Skips while any load is running, which also stops two scroll events from asking for
            // the same page twice.
            if (!this.hasMoreDocuments || this.IsLoading || this.IsDocumentsLoading)
            {
                return;
            }

            this.IsLoading = true;
            try
            {
                // The page index is derived from the rows already held, assuming pages of 20: with
                // 40 documents loaded this asks for page 2. A short last page leaves the count off
                // a multiple of 20, so the index only stays right while every earlier page was
                // full.
                var documents = await this.FetchDocuments(this.documentsList.Count / 20).ConfigureAwait(true);
                if (documents.HasValidItem(checkCount: true))
                {
                    this.documentsList.AddRange(documents);
                }

                // A new collection is assigned rather than items added, so the bound list gets one
                // property change instead of one per row.
                this.DocumentCollection = new ObservableCollection<CorrespondenceDocument>(this.documentsList);
                // The short pause keeps IsLoading raised a little after the rows are bound, so the
                // scroll callback does not fire again at once for the next page.
                await Task.Delay(500).ConfigureAwait(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Gets the document click command.
        /// </summary>
        /// <value>
        /// The document click command.
        /// </value>
        public ICommand DocumentClickCommand => this.documentClickCommand ??= new Command(async (obj) => await this.ExecuteDocumentClickCommand(obj).ConfigureAwait(true));
        private ICommand documentClickCommand;

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the documents.
        /// </summary>
        /// <returns>Task</returns>
        private async Task<bool> FillDocuments()
        {
            try
            {
                // A service error yields an empty list, so HasDocuments turns false and the caller
                // treats the tab as having no documents.
                this.documentsList = await this.FetchDocuments().ConfigureAwait(true);
                this.HasDocuments = this.documentsList.HasValidItem();
                this.DocumentCollection = new ObservableCollection<CorrespondenceDocument>(this.documentsList);
            }
            catch (Exception)
            {
                this.HasDocuments = false;
            }

            return this.HasDocuments;
        }

        /// <summary>
        /// Fetches the documents.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>Documents List</returns>
        private async Task<List<CorrespondenceDocument>> FetchDocuments(int pageIndex = 0)
        {
            var documentsResponse = await ClientPolicyHandler.GetCorrespondenceDocuments(this.documentFilters, this.PolicyInfo.PolicyNumber, this.PolicyInfo.SystemCode, pageIndex)
                                                             .ConfigureAwait(true);
            // Only the first page reports errors and shows alerts, so a failing scroll fetch stays
            // silent and just adds nothing.
            if (!this.HandleServiceCallErrors(documentsResponse, pageIndex == 0, pageIndex == 0))
            {
                return new List<CorrespondenceDocument>();
            }

            // The response is a dictionary whose first key is the page of documents and whose
            // first value is the has-more flag; only the first pair is read.
            this.hasMoreDocuments = documentsResponse.Result.Values.FirstOrDefault();
            return documentsResponse.Result.Keys.FirstOrDefault();
        }

        /// <summary>
        /// Executes the document click command.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// Task
        /// </returns>
        private async Task ExecuteDocumentClickCommand(object obj)
        {
            // Navigator.IsBusy stops a second tap from opening the viewer twice while a navigation
            // is running.
            if (this.Navigator.IsBusy)
            {
                return;
            }

            // The direct cast throws for a non-document parameter; only a null parameter reaches
            // the null check.
            var correspondence = (CorrespondenceDocument)obj;
            if (correspondence is null)
            {
                return;
            }

            this.Navigator.IsBusy = this.IsLoading = true;
            AnalyticsService.LogEventsToGoogleAnalytics("Documents Click", "Documents Tab", correspondence.DocumentType, 0);
            try
            {
                var document = new Document
                {
                    DocumentName = correspondence.DocumentType,
                    DocumentID = correspondence.DocumentHandle.ToString()
                };

                await this.Navigator.NavigateTo(PageName.DocumentViewerPage, document).ConfigureAwait(true);
                // The activity log call is fire-and-forget so the navigation does not wait on it.
                _ = UserActivityLogHandler.LogUserActivity((int)LexisNexisFunctionCategory.InForceDocuments, document.DocumentName);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.Navigator.IsBusy = this.IsLoading = false;
            }
        }

        #endregion

        #endregion

        #region Inforce Transactions

        #region Public Properties and Commands

        /// <summary>
        /// Fills the transactions tab.
        /// </summary>
        /// <returns>True/False</returns>
        public async Task<bool> FillTransactionsTab()
        {
            this.currentTab = CarouselViewTab.TransactionsTab;
            if (this.isTransactionsTabLoaded)
            {
                if (this.IsTransactionsFilterNotApplicable)
                {
                    this.IsFilterApplied = false;
                }
                else
                {
                    await this.RearrangeFilterScreen().ConfigureAwait(true);
                }
            }

            if (this.IsTransactionsLoading || this.isTransactionsTabLoaded)
            {
                return false;
            }

            try
            {
                this.HasTransactions = this.IsTransactionsLoading = true;
                if (await this.FillTransactions().ConfigureAwait(true))
                {
                    // Only the first transaction's flag decides balance state, so this relies on
                    // FillTransactions having returned true, which means the list holds at least
                    // one item.
                    this.IsOutOfBalance = this.tranactionsList[0].InBalanceFlag == "N";
                    if (this.IsOutOfBalance)
                    {
                        // The billing address depends on the system code; every code other than
                        // LSWVTG gets the life billing address.
                        this.BillingEmailId = this.PolicyInfo.SystemCode == "LSWVTG" ? "billing@insurer.example" : "lifebilling@insurer.example";
                        this.IsTransactionsFilterNotApplicable = true;
                        this.GroupedTransactionsList = new Dictionary<string, List<PolicyTransaction>>();
                    }
                    else
                    {
                        await this.SetupTransactionsFilterScreen().ConfigureAwait(true);
                    }
                }
                else
                {
                    this.IsTransactionsFilterNotApplicable = true;
                }

                this.isTransactionsTabLoaded = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                this.IsTransactionsLoading = false;
            }
        }

        /// <summary>
        /// Fills the next transactions record set.
        /// </summary>
        /// <returns>Task</returns>
        public async Task FillNextTransactionsRecordSet()
        {
            if (!this.hasMoreTransactions || this.IsLoading || this.IsTransactionsLoading)
            {
                return;
            }

            this.IsLoading = true;
            try
            {
                // Same page arithmetic as documents: 60 transactions held gives page 3, assuming
                // every earlier page returned exactly 20 rows.
                var transactions = await this.FetchTransactions(this.tranactionsList.Count / 20).ConfigureAwait(true);
                if (transactions.HasValidItem(checkCount: true))
                {
                    this.tranactionsList.AddRange(transactions);
                }

                this.GroupedTransactionsList = ClientPolicyHandler.GetGroupedTransactionsList(this.tranactionsList);
                await Task.Delay(500).ConfigureAwait(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the transactions.
        /// </summary>
        /// <returns>Task</returns>
        private async Task<bool> FillTransactions()
        {
            try
            {
                this.tranactionsList = await this.FetchTransactions().ConfigureAwait(true);
                this.HasTransactions = this.tranactionsList.HasValidItem();
                this.GroupedTransactionsList = ClientPolicyHandler.GetGroupedTransactionsList(this.tranactionsList);
            }
            catch (Exception)
            {
            }

            return this.HasTransactions;
        }

        /// <summary>
        /// Fetches the transactions.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>Transactions List</returns>
        private async Task<List<PolicyTransaction>> FetchTransactions(int pageIndex = 0)
        {
            var filters = this.transactionFilters;
            var transactionsResponse = await ClientPolicyHandler.GetPolicyTransactions(filters, this.PolicyInfo.PolicyNumber, pageIndex)
                                                                .ConfigureAwait(true);
            // Only the first page reports errors and shows alerts, so a failed scroll fetch adds
            // no rows silently.
            if (!this.HandleServiceCallErrors(transactionsResponse, pageIndex == 0, pageIndex == 0))
            {
                return new List<PolicyTransaction>();
            }

            this.hasMoreTransactions = transactionsResponse.Result.Values.FirstOrDefault();
            return transactionsResponse.Result.Keys.FirstOrDefault();
        }

        #endregion

        #endregion

        #region Inforce Projections

        #region Public Properties and Commands

        /// <summary>
        /// Determines whether [is glir tab required].
        /// </summary>
        /// <returns>True/False</returns>
        public bool IsGlirTabRequired() => ClientPolicyHandler.IsGlirTabRequired(this.PolicyDetails);

        /// <summary>
        /// Fills the projections tab.
        /// </summary>
        /// <returns>True/False</returns>
        public async Task<bool> FillProjectionsTab()
        {
            // There is no currentTab change here; projections take no part in the shared filter
            // screen.
            if (this.IsProjectionsLoading || this.isProjectionsTabLoaded)
            {
                return false;
            }

            // Other defaults are set by Calculate Projections API
            this.MonthlyContribution = "$0";
            this.FillAgeOfRetirementList();
            await this.CalculateGLIRProjections("RESET").ConfigureAwait(true);
            this.isProjectionsTabLoaded = true;
            return true;
        }

        /// <summary>
        /// Fills the age of retirement list.
        /// </summary>
        private void FillAgeOfRetirementList()
        {
            // A missing, non-numeric or non-positive minimum age falls back to 55. Ages step by 5
            // up to 85 inclusive, so 55 gives 55, 60, 65, 70, 75, 80, 85; a minimum above 85 gives
            // an empty list.
            var minAge = this.PolicyDetails.GlirMinAge;
            if (string.IsNullOrWhiteSpace(minAge) || !int.TryParse(minAge, out int minAgeValue) || (minAgeValue <= 0))
            {
                minAgeValue = 55;
            }

            var ageList = new List<string>();
            for (int age = minAgeValue; age <= 85; age += 5)
            {
                ageList.Add(age.ToString());
            }

            this.AgeOfRetirementList = ageList;
        }

        /// <summary>
        /// Gets the calculate glir command.
        /// </summary>
        /// <value>
        /// The calculate glir command.
        /// </value>
        public ICommand CalculateGLIRCommand => this.calculateGLIRCommand ??= new Command(async (obj) => await this.ExecuteCalculateGLIRCommand(obj).ConfigureAwait(true));
        private ICommand calculateGLIRCommand;

        #endregion

        #region Private Methods

        /// <summary>
        /// Executes the calculate glir.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>Task</returns>
        private async Task ExecuteCalculateGLIRCommand(object obj)
        {
            if (this.Navigator.IsBusy)
            {
                return;
            }

            this.Navigator.IsBusy = true;
            try
            {
                // ScrollToTop is raised before the recalculation so the view returns to the
                // results area.
                this.ScrollToTop = true;
                // The command parameter is cast to the request type; anything other than "RESET"
                // sends the user's contribution and age.
                await this.CalculateGLIRProjections((string)obj).ConfigureAwait(true);
                _ = UserActivityLogHandler.LogUserActivity((int)LexisNexisFunctionCategory.InForceProjection);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.Navigator.IsBusy = false;
            }
        }

        /// <summary>
        /// Calculates the glir projections.
        /// </summary>
        /// <returns>Task</returns>
        private async Task CalculateGLIRProjections(string requestType = "RESET")
        {
            this.IsProjectionsLoading = true;
            try
            {
                // Currency symbols and separators are trimmed before the invariant-culture parse;
                // a value that still fails to parse is sent as 0.
                var monthlyContributionValue = this.MonthlyContribution.TrimSpecialCharacters();
                double monthlyIncome = 0;
                // A RESET sends 0 for both income and age so the service returns its own defaults,
                // which then replace the screen values.
                if (requestType != "RESET" && double.TryParse(monthlyContributionValue, NumberStyles.Currency, CultureInfo.InvariantCulture, out double parsedMonthlyIncome))
                {
                    monthlyIncome = parsedMonthlyIncome;
                }

                int retirementAge = 0;
                if (requestType != "RESET" && int.TryParse(this.RetirementAge, out int retAge))
                {
                    retirementAge = retAge;
                }

                var projectionRequest = new GLIRProjectionsRequest
                {
                    PolicyNumber = this.PolicyInfo.PolicyNumber,
                    CompanyCode = this.PolicyInfo.CompanyCode,
                    MonthlyIncome = monthlyIncome,
                    RetirementAge = retirementAge,
                    PolicyIssueDate = this.PolicyInfo.PolicyIssueDate.ToDateString("yyyy-MM-dd", true),
                    RBPlanCode = this.PolicyDetails.RiderName,
                    PolicyIssueState = this.PolicyDetails.PolicyIssueState
                };

                var projectionsResponse = await ClientPolicyHandler.GetProjectionsData(projectionRequest).ConfigureAwait(true);
                if (!this.HandleServiceCallErrors(projectionsResponse, showAlert: true))
                {
                    return;
                }

                this.Projections = projectionsResponse.Result;
                // The screen values are overwritten from the response so they show what the
                // service actually used, which can differ from what was typed.
                this.MonthlyContribution = this.Projections.MonthlyContribution.ToAmountFormat(true, 1);
                this.RetirementAge = this.Projections.RetirementAge.ToString();
                this.RetirementIncome = this.GetRetirementIncome();
            }
            catch (Exception)
            {
            }
            finally
            {
                this.IsProjectionsLoading = false;
            }
        }

        /// <summary>
        /// Gets the retirement income.
        /// </summary>
        /// <returns>Amount</returns>
        private string GetRetirementIncome()
        {
            var retirementIncome = string.Empty;
            // Income is matched by comparing the age strings with the four ages in the response;
            // an age matching none of them leaves the income empty.
            if (this.RetirementAge == this.Projections.Age1)
            {
                retirementIncome = this.Projections.IncomeAtAge1;
            }
            else if (this.RetirementAge == this.Projections.Age2)
            {
                retirementIncome = this.Projections.IncomeAtAge2;
            }
            else if (this.RetirementAge == this.Projections.Age3)
            {
                retirementIncome = this.Projections.IncomeAtAge3;
            }
            else if (this.RetirementAge == this.Projections.Age4)
            {
                retirementIncome = this.Projections.IncomeAtAge4;
            }

            return retirementIncome;
        }

        #endregion

        #endregion

        #region Inforce Allocations

        #region Public Properties and Commands

        /// <summary>
        /// Determines whether [is allocations tab required].
        /// </summary>
        /// <returns>True/False</returns>
        public bool IsAllocationsTabRequired() => ClientPolicyHandler.IsAllocationsTabRequired(this.PolicyDetails);
        /// <summary>
        /// Loads the fund allocation chart.
        /// </summary>
        /// <returns>Task</returns>
        public async Task LoadFundAllocationChart()
        {
            try
            {
                // FundInfoList must be filled here before FillAllocationsTab, which passes it to
                // the eligibility check and updates each fund in it.
                this.FundInfoList = await ClientPolicyHandler.GetFundAllocationsList(this.PolicyDetails, this.policyInfo.PolicyNumber, this.policyInfo.ProductCode);
                this.AllocationsChartData = ClientPolicyHandler.GetAllocationsChartData(this.FundInfoList);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the allocations tab.
        /// </summary>
        /// <returns>True/False</returns>
        public async Task<bool> FillAllocationsTab()
        {
            if (this.IsInterestCreditedLoading || this.isAllocationsTabLoaded)
            {
                return false;
            }

            try
            {
                // Both flags start true so the interest section shows while the check runs; the
                // next line overrides availability with the real result.
                this.IsNextInterestCreditedDateVisible = this.IsInterestCreditedDetailsAvailable = true;
                this.IsInterestCreditedDetailsAvailable = ClientPolicyHandler.IsEligibleForInterestCredited(this.PolicyDetails, this.FundInfoList);
                if (this.IsInterestCreditedDetailsAvailable)
                {
                    // The default range covers the last year, starting later at the issue date for
                    // a policy issued within that year.
                    var filterStartDate = this.PolicyInfo.PolicyIssueDate >= DateTime.Now.AddYears(-1) ? this.PolicyInfo.PolicyIssueDate : DateTime.Now.AddYears(-1);
                    this.FilterStartDate = filterStartDate.ToString("dd MMM, yyyy");
                    this.FilterEndDate = DateTime.Now.ToString("dd MMM, yyyy");
                    // No dates are passed, so the start date is rebuilt from the same rule and the
                    // end date goes out empty; the filter fields only set what the screen shows.
                    await this.GetInterestCreditedInformation().ConfigureAwait(true);
                }
                else
                {
                    this.IsNextInterestCreditedDateVisible = false;
                }

                this.isAllocationsTabLoaded = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                this.IsInterestCreditedLoading = false;
            }
        }

        /// <summary>
        /// Gets the interest credited command.
        /// </summary>
        /// <value>
        /// The interest credited command.
        /// </value>
        public ICommand InterestCreditedCommand => this.interestCreditedCommand ??= new Command(async () => await this.ExecuteInterestCreditedCommand().ConfigureAwait(true));
        private ICommand interestCreditedCommand;

        #endregion

        #region Private Methods

        /// <summary>
        /// Executes the interest credited.
        /// </summary>
        /// <returns>Task</returns>
        private async Task ExecuteInterestCreditedCommand()
        {
            try
            {
                var filterStartDate = this.FilterStartDate.ToDate();
                var filterEndDate = this.FilterEndDate.ToDate();
                // ToDate gives DateTime.MinValue for text it cannot read, and then the refresh
                // does nothing without an alert.
                if (filterStartDate == DateTime.MinValue || filterEndDate == DateTime.MinValue)
                {
                    return;
                }

                if (filterStartDate > filterEndDate)
                {
                    _ = this.DisplayAlertPopup("", "Start Date cannot be higher than End Date.");
                    return;
                }

                await this.GetInterestCreditedInformation(filterStartDate.ToString("yyyy-MM-dd"), filterEndDate.ToString("yyyy-MM-dd")).ConfigureAwait(true);
                _ = UserActivityLogHandler.LogUserActivity((int)LexisNexisFunctionCategory.InForceRefresh);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the interest credited information.
        /// </summary>
        /// <returns>Task</returns>
        private async Task GetInterestCreditedInformation(string startDate = "", string endDate = "")
        {
            this.IsInterestCreditedLoading = true;
            try
            {
                if (string.IsNullOrWhiteSpace(startDate))
                {
                    // A MinValue issue date counts as missing, so the range falls back to one year
                    // back.
                    var policyIssueDate = this.PolicyInfo.PolicyIssueDate != DateTime.MinValue && this.PolicyInfo.PolicyIssueDate >= DateTime.Now.AddYears(-1)
                        ? this.PolicyInfo.PolicyIssueDate
                        : DateTime.Now.AddYears(-1);

                    startDate = policyIssueDate.ToString("yyyy-MM-dd");
                }

                var interestCreditedRequest = new InterestCreditedRequest
                {
                    PolicyNumber = this.PolicyInfo.PolicyNumber,
                    SystemCode = this.PolicyDetails.SystemCode,
                    StartDate = startDate,
                    EndDate = endDate
                };

                var interestCreditedResponse = await ClientPolicyHandler.FetchInterestCreditedInformation(interestCreditedRequest).ConfigureAwait(true);
                if (!this.HandleServiceCallErrors(interestCreditedResponse, showAlert: true))
                {
                    return;
                }

                this.WeightedAverageCredit = interestCreditedResponse.Result.CreditInterestpercentagePolicylevel;
                this.InterestEarned = interestCreditedResponse.Result.TotalInterestEarnedPolicylevel;
                // For LSWVTG the next credited date comes from this response; for other systems it
                // comes from the policy details.
                var nextCreditedDate = this.PolicyDetails.SystemCode.ToUpper() == "LSWVTG" ? interestCreditedResponse.Result.NextInterestCreditedDate : this.PolicyDetails.NextInterestCreditedDate;
                this.NextInterestCreditedDate = this.GetNextInterestCreditedDate(nextCreditedDate);
                this.IsNextInterestCreditedDateVisible = !string.IsNullOrWhiteSpace(this.NextInterestCreditedDate);
                var fundLevelInterestCreditedList = interestCreditedResponse.Result.FundCreditInterestInfoList;
                // Reassigning the lambda parameter does not replace the list item, so any change
                // to the funds has to happen inside UpdateFundLevelInterestCreditedInfo itself.
                this.FundInfoList.ForEach(fund =>
                {
                    fund = ClientPolicyHandler.UpdateFundLevelInterestCreditedInfo(fund, fundLevelInterestCreditedList, this.PolicyDetails.SystemCode);
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                this.IsInterestCreditedLoading = false;
            }
        }

        /// <summary>
        /// Gets the next interest credited date.
        /// </summary>
        /// <param name="input">Input String value</param>
        /// <returns>Date</returns>
        private string GetNextInterestCreditedDate(string input)
        {
            // Here the system code is read from the policy info, while the caller reads it from
            // the policy details; the branch only agrees when both codes match.
            var dateString = this.PolicyInfo.SystemCode.ToUpper() == "LSWVTG" ? input : this.PolicyDetails.NextInterestCreditedDate;
            // "99999999" is shown as "TBD"; any other unreadable date gives an empty string, which
            // hides the next-date row.
            if (dateString == "99999999")
            {
                return "TBD";
            }

            var inputDate = dateString.ToDate();
            return inputDate == DateTime.MinValue
                   ? string.Empty
                   : inputDate.ToString("dd MMM, yyyy");
        }

        #endregion

        #endregion

        #region Inforce Commissions

        #region Public Properties and Commands

        /// <summary>
        /// Fills the commissions tab.
        /// </summary>
        /// <returns>True/False</returns>
        public async Task<bool> FillCommissionsTab()
        {
            this.currentTab = CarouselViewTab.CommissionsTab;
            if (this.isCommissionsTabLoaded)
            {
                if (this.IsCommissionsFilterNotApplicable)
                {
                    this.IsFilterApplied = false;
                }
                else
                {
                    await this.RearrangeFilterScreen().ConfigureAwait(true);
                }
            }

            if (this.IsCommissionsLoading || this.isCommissionsTabLoaded)
            {
                return false;
            }

            try
            {
                this.HasCommissions = this.IsCommissionsLoading = true;
                var isCommissionsAvaialble = await this.FillCommissions().ConfigureAwait(true);
                // Filtering is turned off for an empty commissions result, and on revisits
                // IsFilterApplied is cleared instead of rebuilding the filter screen.
                this.IsCommissionsFilterNotApplicable = !isCommissionsAvaialble;
                if (isCommissionsAvaialble)
                {
                    this.SetupCommissionsFilterScreen();
                }

                this.isCommissionsTabLoaded = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                this.IsCommissionsLoading = false;
            }
        }

        /// <summary>
        /// Fills the next commissions record set.
        /// </summary>
        /// <returns>Task</returns>
        public async Task FillNextCommissionsRecordSet()
        {
            // Commissions paging stops on the total record count returned with page 0, not on a
            // has-more flag as documents and transactions do, so that total must be set before
            // this runs.
            if (!this.HasCommissions || this.CommissionsHistory.Count >= this.totalCommissionsRecordCount || this.IsLoading || this.IsCommissionsLoading)
            {
                return;
            }

            this.IsLoading = true;
            try
            {
                // Same page arithmetic as documents: 20 commissions held gives page 1.
                var transactions = await this.FetchCommissions(this.commissionsList.Count / 20).ConfigureAwait(true);
                if (transactions.HasValidItem(checkCount: true))
                {
                    this.commissionsList.AddRange(transactions);
                }

                this.CommissionsHistory = new ObservableCollection<InforceCommissionInfo>(this.commissionsList);
                await Task.Delay(500).ConfigureAwait(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the commissions.
        /// </summary>
        /// <returns>True/False</returns>
        private async Task<bool> FillCommissions()
        {
            try
            {
                this.commissionsList = await this.FetchCommissions().ConfigureAwait(true);
                this.HasCommissions = this.commissionsList.HasValidItem();
                this.CommissionsHistory = new ObservableCollection<InforceCommissionInfo>(this.commissionsList);
            }
            catch (Exception)
            {
            }

            return this.HasCommissions;
        }

        /// <summary>
        /// Fetches the commissions.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>Commissions List</returns>
        private async Task<List<InforceCommissionInfo>> FetchCommissions(int pageIndex = 0)
        {
            var filters = this.commissionFilters;
            var commissionsResponse = await ClientPolicyHandler.GetCommissions(filters, this.PolicyInfo.PolicyNumber, pageIndex)
                                                               .ConfigureAwait(true);
            // Only the first page reports errors and shows alerts; a failed later page returns an
            // empty list and the totals stay as they were.
            if (!this.HandleServiceCallErrors(commissionsResponse, pageIndex == 0, pageIndex == 0))
            {
                return new List<InforceCommissionInfo>();
            }

            if (pageIndex == 0)
            {
                // Totals and the commission date range come only with the first page and are kept
                // for later pages; int.Parse throws if the total is missing or not a number, and
                // the caller's catch then treats the tab as empty.
                this.totalCommissionsRecordCount = int.Parse(commissionsResponse.Result["TotalRecordCount"].ToString());
                this.TotalCommissionAmount = commissionsResponse.Result["TotalCommissionAmount"].ToString();
                this.CommissionStartDate = commissionsResponse.Result["CommissionStartDate"].ToString();
                this.CommissionEndDate = commissionsResponse.Result["CommissionEndDate"].ToString();
            }

            // The direct cast throws if the service puts anything other than a
            // List<InforceCommissionInfo> under this key.
            return (List<InforceCommissionInfo>)commissionsResponse.Result["CommissionList"];
        }

        #endregion

        #endregion

        #region Inforce Case Messages

        #region Public Methods

        /// <summary>
        /// Determines whether this instance has case messages.
        /// </summary>
        /// <returns>True/False</returns>
        public async Task<bool> HasCaseMessages()
        {
            this.IsLoading = true;
            try
            {
                // Case messages are currently available only for Life policies.
                if (this.PolicyInfo.ProductLine != "Life")
                {
                    return false;
                }

                var messageListResponse = await NewBusinessHandler.GetInforceCaseArchive(this.PolicyInfo.PolicyNumber, this.PolicyInfo.SystemCode);
                // The service error check shows no alert here; any failure or an empty list just
                // means the messages tab is not shown.
                if (!this.HandleServiceCallErrors(messageListResponse) || messageListResponse.Result is null || !messageListResponse.Result.CommunicationResponseList.HasValidItem())
                {
                    return false;
                }

                this.caseMessageDetailsList = messageListResponse.Result.CommunicationResponseList;
                // Messages are grouped into threads; the raw list is kept because opening a thread
                // looks up its parent by id.
                this.CaseMessageList = NewBusinessHandler.CreateMessageThreadList(this.caseMessageDetailsList, compose: true);
                return this.CaseMessageList.HasValidItem();
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Display the selected message thread.
        /// </summary>
        /// <param name="latestMessageInThread">Latest Message In Thread</param>
        public void DisplaySelectedMessageThread(MessageDetails latestMessageInThread)
        {
            if (latestMessageInThread.HasMessageReplies)
            {
                // The thread is rebuilt as parent first, then its replies. FirstOrDefault gives
                // null when the parent id is not in the raw list, and the next lines then throw.
                var parentMessage = this.caseMessageDetailsList.FirstOrDefault(item => item.MessageId == latestMessageInThread.ParentMessage.MessageId);
                var selectedList = new List<MessageDetails>() { parentMessage };
                selectedList.AddRange(parentMessage.MessageReplyList);
                selectedList.ForEach(message => NewBusinessHandler.UpdateNBMessage(message));
                this.SelectedMessageThread = new List<MessageDetails>(selectedList);
            }
            else
            {
                this.SelectedMessageThread = new List<MessageDetails> { latestMessageInThread };
            }

            // Setting OpenDetailContent together with the visibility flag opens the detail panel
            // with the thread.
            this.IsCaseMessageThreadVisible = this.OpenDetailContent = true;
        }

        #endregion

        #endregion

        #region Filters

        #region Public Methods

        /// <summary>
        /// Applies the filter criteria.
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            try
            {
                this.IsFilterDateErrorVisible = false;
                this.FilterRangeError = string.Empty;
                // "CLEAR" wipes the filter values first, and the fetch below then runs with them
                // cleared.
                if (obj is string objValue && objValue == "CLEAR")
                {
                    this.ClearAllFilters();
                }

                if (!this.ValidateFilterValues())
                {
                    return;
                }

                // ApplyFilterCriteria runs before the fill methods because they read
                // IsFilterApplied to decide between building filters and nulling them.
                this.ApplyFilterCriteria();
                if (this.currentTab == CarouselViewTab.DocumentsTab)
                {
                    this.HasDocuments = this.IsDocumentsLoading = true;
                    this.FillDocumentsFilterItems();
                    await this.FillDocuments().ConfigureAwait(true);
                }
                else if (this.currentTab == CarouselViewTab.TransactionsTab)
                {
                    this.HasTransactions = this.IsTransactionsLoading = true;
                    this.FillTransactionsFilterItems();
                    await this.FillTransactions().ConfigureAwait(true);
                }
                else if (this.currentTab == CarouselViewTab.CommissionsTab)
                {
                    this.HasCommissions = this.IsCommissionsLoading = true;
                    this.FillCommissionsFilterItems();
                    await this.FillCommissions().ConfigureAwait(true);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Every loading flag is cleared whichever tab ran, and Navigator.IsBusy too,
                // though this method never sets it.
                this.Navigator.IsBusy = this.IsDocumentsLoading = this.IsTransactionsLoading = this.IsCommissionsLoading = false;
            }
        }

        /// <summary>
        /// Validate the filter values based on the tab.
        /// </summary>
        /// <returns>True/False</returns>
        private bool ValidateFilterValues()
        {
            var validFilters = true;
            // Documents have no date filter, so only transactions and commissions check the date
            // order; a blank or unreadable date skips the check.
            if (this.currentTab != CarouselViewTab.DocumentsTab)
            {
                var startDate = string.IsNullOrWhiteSpace(this.FilterStartDate) ? DateTime.MinValue : this.FilterStartDate.ToDate();
                var endDate = string.IsNullOrWhiteSpace(this.FilterEndDate) ? DateTime.MinValue : this.FilterEndDate.ToDate();
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
                {
                    this.IsFilterDateErrorVisible = true;
                    validFilters = false;
                }
            }

            if (this.currentTab == CarouselViewTab.CommissionsTab && !string.IsNullOrWhiteSpace(this.FilterRangeMin) && !string.IsNullOrWhiteSpace(this.FilterRangeMax))
            {
                // An unparsable amount counts as 0, so "abc" against "10" passes the check.
                double.TryParse(this.FilterRangeMin, out double minValue);
                double.TryParse(this.FilterRangeMax, out double maxValue);
                if (minValue > maxValue)
                {
                    this.FilterRangeError = "Maximum Amount should be greater than the Minimum Amount.";
                    validFilters = false;
                }
            }

            return validFilters;
        }

        /// <summary>
        /// Fills the date filter values.
        /// </summary>
        /// <param name="filters">Filters</param>
        /// <param name="dateFormat">Date Format</param>
        private void FillDateFilterValues(Filters filters, string dateFormat)
        {
            // ToDate is applied without a MinValue check, so unreadable text becomes MinValue in
            // the target format instead of an empty string.
            var startDate = !string.IsNullOrWhiteSpace(this.FilterStartDate) ? this.FilterStartDate.ToDate().ToString(dateFormat) : string.Empty;
            var endDate = !string.IsNullOrWhiteSpace(this.FilterEndDate) ? this.FilterEndDate.ToDate().ToString(dateFormat) : string.Empty;
            filters.StartDate = startDate;
            filters.EndDate = endDate;
        }

        /// <summary>
        /// Rearranges the filter screen.
        /// </summary>
        /// <returns>Task</returns>
        private async Task RearrangeFilterScreen()
        {
            this.IsLoading = true;
            try
            {
                // Setup the filter screen
                if (this.currentTab == CarouselViewTab.DocumentsTab)
                {
                    await this.SetupDocumentsFilterScreen().ConfigureAwait(true);
                }
                else if (this.currentTab == CarouselViewTab.TransactionsTab)
                {
                    await this.SetupTransactionsFilterScreen().ConfigureAwait(true);
                }
                else if (this.currentTab == CarouselViewTab.CommissionsTab)
                {
                    this.SetupCommissionsFilterScreen();
                }

                // Reset all filters to previously selected values
                this.ResetFilters();
                // The short pause lets the rebuilt filter screen bind before the loading overlay is
                // dropped.
                await Task.Delay(100).ConfigureAwait(true);
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        #endregion

        #region Documents Filters

        /// <summary>
        /// Resets the filters.
        /// </summary>
        public override void ResetFilters()
        {
            try
            {
                if (this.currentTab == CarouselViewTab.DocumentsTab)
                {
                    this.ResetDocumentFilters();
                }
                else if (this.currentTab == CarouselViewTab.TransactionsTab)
                {
                    this.ResetTransactionFilters();
                }
                else if (this.currentTab == CarouselViewTab.CommissionsTab)
                {
                    this.ResetCommissionFilters();
                }

                this.ApplyFilterCriteria();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the documents filter screen.
        /// </summary>
        private async Task SetupDocumentsFilterScreen()
        {
            this.FilterType = "documents";
            this.FilterStartDate = this.FilterEndDate = string.Empty;
            this.IsDateFilterAvailable = false;
            this.FilterRangeMin = this.FilterRangeMax = string.Empty;
            this.IsRangeFilterAvailable = false;
            var documentCategoryList = await ClientPolicyHandler.GetCorrespondenceDocumentTypes(this.PolicyInfo.PolicyNumber).ConfigureAwait(true);
            this.FilterCategoryList = new List<FilterCategory>
                {
                    new FilterCategory { CategoryTitle = "DOCUMENT TYPE", CategoryItemsList = documentCategoryList }
                };
            this.SetInitialFilterValues(isCategoryOnly: true);
        }

        /// <summary>
        /// Fills the documents filter items.
        /// </summary>
        private void FillDocumentsFilterItems()
        {
            if (!this.IsFilterApplied)
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Documents", "ExecuteApplyFilterCommand", "Inforce Documents Tab - Clear filter");
                // A null filter asks the service for unfiltered documents, and it also makes
                // ResetDocumentFilters clear the screen.
                this.documentFilters = null;
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Documents", "ApplyFilterCommand", "Inforce Documents - Apply filter");
            // This relies on the "DOCUMENT TYPE" category set up by SetupDocumentsFilterScreen;
            // without it FirstOrDefault returns null and this line throws.
            var documentTypes = this.FilterCategoryList.FirstOrDefault(item => item.CategoryTitle == "DOCUMENT TYPE").CategoryItemsList.Where(item => item.IsSelected);
            this.documentFilters = new Filters
            {
                CategoryFilter = documentTypes.Select(item => item.Text).ToList()
            };
        }

        /// <summary>
        /// Resets all the properties for Document filters.
        /// </summary>
        private void ResetDocumentFilters()
        {
            if (this.documentFilters is null)
            {
                this.ClearAllFilters();
                return;
            }

            this.ResetCategoryFilters(this.documentFilters.CategoryFilter, "DOCUMENT TYPE");
        }

        #endregion

        #region Transactions Filters

        /// <summary>
        /// Sets the transactions filter screen.
        /// </summary>
        private async Task SetupTransactionsFilterScreen()
        {
            this.FilterType = "transactions";
            this.DateFilterTitle = "POSTING DATE";
            this.FilterStartDate = this.FilterEndDate = string.Empty;
            this.IsDateFilterAvailable = true;
            this.FilterRangeMin = this.FilterRangeMax = string.Empty;
            this.IsRangeFilterAvailable = false;
            var paymentMethodList = await ClientPolicyHandler.GetTransactionTypes(this.PolicyInfo.PolicyNumber).ConfigureAwait(true);
            this.FilterCategoryList = new List<FilterCategory>
                {
                    new FilterCategory { CategoryTitle = "PAYMENT METHOD", CategoryItemsList = paymentMethodList }
                };
            this.SetInitialFilterValues(isCategoryOnly: true);
        }

        /// <summary>
        /// Fills the transactions filter items.
        /// </summary>
        private void FillTransactionsFilterItems()
        {
            if (!this.IsFilterApplied)
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Transactions", "ExecuteApplyFilterCommand", "Inforce Transactions Tab - Clear filter");
                this.transactionFilters = null;
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Transactions", "ApplyFilterCommand", "Inforce Transactions - Apply filter");
            // This relies on the "PAYMENT METHOD" category from SetupTransactionsFilterScreen;
            // without it this line throws.
            var paymentMethods = this.FilterCategoryList.FirstOrDefault(item => item.CategoryTitle == "PAYMENT METHOD").CategoryItemsList.Where(item => item.IsSelected);
            this.transactionFilters = new Filters
            {
                CategoryFilter = paymentMethods.Select(item => item.Text).ToList()
            };
            this.FillDateFilterValues(this.transactionFilters, "yyyy-MM-dd");
        }

        /// <summary>
        /// Resets all the properties for Transaction filters.
        /// </summary>
        private void ResetTransactionFilters()
        {
            if (this.transactionFilters is null)
            {
                this.ClearAllFilters();
                return;
            }

            this.ResetCategoryFilters(this.transactionFilters.CategoryFilter, "PAYMENT METHOD");

            // Set the date filter fields
            this.FilterStartDate = this.UpdateFilterDate(this.transactionFilters.StartDate);
            this.FilterEndDate = this.UpdateFilterDate(this.transactionFilters.EndDate);
        }

        /// <summary>
        /// Sets the commissions filter screen.
        /// </summary>
        private void SetupCommissionsFilterScreen()
        {
            this.FilterType = "commission details";
            this.DateFilterTitle = "DATE RANGE";
            this.FilterStartDate = this.FilterEndDate = string.Empty;
            this.IsDateFilterAvailable = true;
            this.RangeFilterTitle = "COMMISSION AMOUNT";
            this.FilterRangeMinTitle = "Min Amount";
            this.FilterRangeMaxTitle = "Max Amount";
            this.FilterRangeMin = this.FilterRangeMax = string.Empty;
            this.IsRangeFilterAvailable = true;
            // Commissions have no categories; only the date and amount range filters apply.
            this.FilterCategoryList = new List<FilterCategory>();
            this.SetInitialFilterValues(isCategoryOnly: true);
        }

        /// <summary>
        /// Fills the commissions filter items.
        /// </summary>
        private void FillCommissionsFilterItems()
        {
            if (!this.IsFilterApplied)
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Commissions", "ExecuteApplyFilterCommand", "Inforce Commissions Tab - Clear filter");
                this.commissionFilters = null;
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Commissions", "ApplyFilterCommand", "Inforce Commissions - Apply filter");
            // Unparsable or blank amounts become 0, and ResetCommissionFilters shows a 0 amount as
            // an empty field.
            double.TryParse(this.FilterRangeMin, out double minAmount);
            double.TryParse(this.FilterRangeMax, out double maxAmount);
            this.commissionFilters = new Filters
            {
                MinPremium = minAmount,
                MaxPremium = maxAmount
            };

            // Commission dates go to the service as MM/dd/yyyy, while transaction dates use
            // yyyy-MM-dd.
            this.FillDateFilterValues(this.commissionFilters, "MM/dd/yyyy");
        }

        /// <summary>
        /// Resets all the properties for Commission filters.
        /// </summary>
        private void ResetCommissionFilters()
        {
            if (this.commissionFilters is null)
            {
                this.ClearAllFilters();
                return;
            }

            // Only positive amounts come back into the fields, so a 0 saved from an empty or
            // unparsable field shows as blank.
            this.FilterRangeMin = this.commissionFilters.MinPremium > 0 ? this.commissionFilters.MinPremium.ToString() : string.Empty;
            this.FilterRangeMax = this.commissionFilters.MaxPremium > 0 ? this.commissionFilters.MaxPremium.ToString() : string.Empty;

            // Set the date filter fields
            this.FilterStartDate = this.UpdateFilterDate(this.commissionFilters.StartDate);
            this.FilterEndDate = this.UpdateFilterDate(this.commissionFilters.EndDate);
        }

        #endregion
        #endregion
    }
}
