/*
 * Builds the swipeable tab carousel for a client policy details page once the view model reports
 * the policy as active, and reacts to other view model flags by scrolling the page or the message
 * thread. SetCarouselView first adds one tab per section returned by the view model, then appends
 * the fixed tabs, numbers their positions and gives the list to the carousel. Every tab routes its
 * scroll events to OnCarouselTabContentScrolled, and some route filter or date taps to shared
 * handlers. Flipping to a tab loads its data lazily by title, so the titles tie tab construction
 * to data loading.
 */
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.Utilities;
using NordaVo.ViewModels;
using Microsoft.Maui.Controls.Xaml;
using System.ComponentModel;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ClientPolicyDetailsView : LoggedInBaseView
{
	/// <summary>
	/// These titles are both the tab header text and the keys matched in LoadTabData and
	/// OnCarouselFlipped, so renaming one changes both.
	/// </summary>
	private const string TITLE_DOCUMENTS = "DOCUMENTS";
	private const string TITLE_TRANSACTIONS = "TRANSACTIONS";
	private const string TITLE_GLIR = "GLIR";
	private const string TITLE_ALLOCATIONS = "ALLOCATIONS";
	private const string TITLE_COMMISSIONS = "COMMISSIONS";
	private const string TITLE_CASE_ARCHIVE = "CASE ARCHIVE";

	/// <summary>
	/// Rebuilt on each SetCarouselView call; list order is the tab order shown by the carousel.
	/// </summary>
	private List<CarouselItemInfo> itemSource;
	/// <summary>
	/// Only assigned when HasCaseMessages returns true, which is also the only case in which a CASE
	/// ARCHIVE tab exists to flip to.
	/// </summary>
	private CaseArchiveTabContent caseArchiveTabContent;

	#region Public Properties
	/// <summary>
	/// When BindingContext is not a ClientPolicyDetailsViewModel, each read returns a fresh unbound
	/// instance, so state set through it is not kept.
	/// </summary>
	private ClientPolicyDetailsViewModel ClientPolicyDetailsVM => BindingContext as ClientPolicyDetailsViewModel ?? new ClientPolicyDetailsViewModel();
	#endregion

	#region Constructors
	public ClientPolicyDetailsView()
	{
		InitializeComponent();
	}
	#endregion

	#region Private Methods
	public override void InitializeControls()
    {
		base.InitializeControls();
		CurrentViewModel.PropertyChanged += OnClientPolicyDetailsViewModelPropertyChanged;
	}

	async void OnClientPolicyDetailsViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// The carousel is built each time IsPolicyActive is raised with a true value, replacing
		// the previous tab list.
		if (e.PropertyName == nameof(ClientPolicyDetailsVM.IsPolicyActive) && ClientPolicyDetailsVM.IsPolicyActive)
			await SetCarouselView();

		if (e.PropertyName == nameof(ClientPolicyDetailsVM.ScrollToTop) &&
			ClientPolicyDetailsVM.ScrollToTop)
		{
			await CurrentPageScrollView.ScrollToAsync(0, 0, animated: true);
			// Clearing the flag lets the view model request another scroll later; the
			// PropertyChanged this raises matches no branch because the value is now false.
			ClientPolicyDetailsVM.ScrollToTop = false;
		}

		if (e.PropertyName == nameof(ClientPolicyDetailsVM.IsCaseMessageThreadVisible)
			&& ClientPolicyDetailsVM.IsCaseMessageThreadVisible)
		{
			caseMessageThread.ScrollToEnd();
		}
	}

	private async Task SetCarouselView()
	{
		itemSource = new List<CarouselItemInfo>();

		await SetDynamicCarouselTabs();
		await SetFixedCarouselTabs();

		if (itemSource.Count == 0)
			return;

		// Stores each tab's index in itself; for sections SUMMARY and VALUES followed by
		// ALLOCATIONS and DOCUMENTS, positions are 0, 1, 2 and 3.
		itemSource.ForEach(item => item.Position = itemSource.IndexOf(item)); // set position of each tab

		carouselView.ItemSource = new System.Collections.ObjectModel.ObservableCollection<CarouselItemInfo>(itemSource);
		carouselView.CarouselFlipped += OnCarouselFlipped;
	}

	private async Task SetDynamicCarouselTabs()
	{
		try
		{
			// If this call or building a section tab throws, the error is logged and the carousel
			// continues with any section tabs already added plus the fixed tabs.
			var sections = await ClientPolicyDetailsVM.GetClientPolicyDetails();
			sections.ForEach(item =>
			{
				// Each section tab is bound to its own section, while the fixed tabs are bound to
				// the page's view model.
				var tab = new InforcePolicyDetailsTabTemplate() { BindingContext = item };
				tab.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);

				itemSource.Add(new CarouselItemInfo
				{
					Title = item.Title.ToUpper(),
					CarouselItemTemplate = tab,
					ContentScrollView = tab.ContentScrollView
				});
			});
		}
		catch (Exception ex)
		{
			DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex, false);
		}
	}

	private async Task SetFixedCarouselTabs()
	{
		if (ClientPolicyDetailsVM.IsAllocationsTabRequired())
		{
			var allocationsTabContent = new AllocationsTabContent() { BindingContext = BindingContext };
			allocationsTabContent.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
			allocationsTabContent.StartDateClicked += OnFilterStartDateClicked;
			allocationsTabContent.EndDateClicked += OnFilterEndDateClicked;

			var allocationsTabItem = new CarouselItemInfo
			{
				Title = TITLE_ALLOCATIONS,
				CarouselItemTemplate = allocationsTabContent,
				ContentScrollView = allocationsTabContent.ContentScrollView,
				TabWidth = 160
			};

			// Allocations is placed directly after the VALUES section tab, which works because
			// section titles were uppercased. For tabs SUMMARY, VALUES, FUNDS it is inserted at
			// index 2. With no VALUES tab it is not added, though the chart is still loaded.
			var findTab = itemSource.FirstOrDefault(item => item.Title == "VALUES");
			if (findTab != null)
			{
				var currentIndex = itemSource.IndexOf(findTab);
				if (currentIndex == itemSource.Count - 1) // last in the list of tabs
				{
					itemSource.Add(allocationsTabItem);
				}
				else
				{
					itemSource.Insert(currentIndex + 1, allocationsTabItem);
				}
			}

			await ClientPolicyDetailsVM.LoadFundAllocationChart();
		}

		// Documents, transactions and commissions are always appended, in that order, after any
		// section and allocations tabs.
		var documentsTab = new DocumentsTabContent() { BindingContext = BindingContext };
		documentsTab.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
		documentsTab.FilterTapped += OnFilterTapped;

		itemSource.Add(new CarouselItemInfo
		{
			Title = TITLE_DOCUMENTS,
			CarouselItemTemplate = documentsTab,
			ContentScrollView = documentsTab.ContentScrollView,
			TabWidth = 140
		});

		var transactionsTab = new TransactionsTabContent() { BindingContext = BindingContext };
		transactionsTab.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
		transactionsTab.FilterTapped += OnFilterTapped;

		itemSource.Add(new CarouselItemInfo
		{
			Title = TITLE_TRANSACTIONS,
			CarouselItemTemplate = transactionsTab,
			ContentScrollView = transactionsTab.ContentScrollView,
			TabWidth = 160
		});

		if (ClientPolicyDetailsVM.IsGlirTabRequired())
		{
			var projectionsTab = new ProjectionsTabContent() { BindingContext = BindingContext };
			projectionsTab.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);

			itemSource.Add(new CarouselItemInfo
			{
				Title = TITLE_GLIR,
				CarouselItemTemplate = projectionsTab,
				ContentScrollView = projectionsTab.ContentScrollView,
				TabWidth = 80
			});
		}

		var commissionsTab = new CommissionsTabContent() { BindingContext = BindingContext };
		commissionsTab.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
		commissionsTab.FilterTapped += OnFilterTapped;

		itemSource.Add(new CarouselItemInfo
		{
			Title = TITLE_COMMISSIONS,
			CarouselItemTemplate = commissionsTab,
			ContentScrollView = commissionsTab.ContentScrollView,
			TabWidth = 160
		});

		// The case archive tab, when present, is always the last tab.
		if (await ClientPolicyDetailsVM.HasCaseMessages())
		{
			caseArchiveTabContent = new CaseArchiveTabContent() { BindingContext = BindingContext };
			caseArchiveTabContent.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);

			itemSource.Add(new CarouselItemInfo
			{
				Title = TITLE_CASE_ARCHIVE,
				CarouselItemTemplate = caseArchiveTabContent,
				ContentScrollView = caseArchiveTabContent.ContentScrollView,
				TabWidth = 150
			});
		}
	}

	async void OnCarouselFlipped(object sender, CurrentItemChangedEventArgs e)
	{
		// Current-item changes that are not carousel tabs are ignored.
		if (e.CurrentItem is not CarouselItemInfo currentTabItem)
		{
			return;
		}

		//reset scroll positions of other tabs
		if (currentTabItem.CarouselItemTemplate is InforcePolicyDetailsTabTemplate existingTabTemplate)
			existingTabTemplate.OnOverlayTapped(this, null);

		//reset current view scrollers
		SetPageScrollOnCarouselFlipped(currentTabItem);

		UserActivityLogHandler.LogUserActivity(UserActivityType.SWIPE_CAROUSEL_VIEW, currentTabItem.Title);

		//set tab data
		await LoadTabData(currentTabItem.Title);

		// Safe to dereference here because this title only appears when caseArchiveTabContent was
		// created.
		if (currentTabItem.Title == TITLE_CASE_ARCHIVE)
			caseArchiveTabContent.ScrollToEnd();
	}

	/// <summary>
	/// Titles without a case, such as section tabs and CASE ARCHIVE, load nothing here; a section
	/// whose uppercased title equals a fixed title would trigger that tab's fill method.
	/// </summary>
	async Task LoadTabData(string title)
	{
		switch (title)
		{
			case TITLE_DOCUMENTS:
				await ClientPolicyDetailsVM.FillDocumentsTab();
				break;
			case TITLE_TRANSACTIONS:
				await ClientPolicyDetailsVM.FillTransactionsTab();
				break;
			case TITLE_GLIR:
				await ClientPolicyDetailsVM.FillProjectionsTab();
				break;
			case TITLE_ALLOCATIONS:
				await ClientPolicyDetailsVM.FillAllocationsTab();
				break;
			case TITLE_COMMISSIONS:
				await ClientPolicyDetailsVM.FillCommissionsTab();
				break;
		}
	}
	#endregion
}
