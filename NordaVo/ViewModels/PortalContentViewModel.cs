using HtmlAgilityPack;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels;

public class PortalContentViewModel : BaseViewModel
{
	private bool navigateToAnnuityTraining;
	private Task suppressionConfigTask;
	private Dictionary<string, List<string>> suppressionDict;
	private List<PortalContentMenu> contentMenu;
	public List<PortalContentMenu> ContentMenu
	{
		get => contentMenu;
		set => SetProperty(ref contentMenu, value);
	}

	private CancellationToken cancellationToken;

	/// <summary>
	/// Init
	/// </summary>
	/// <param name="args"></param>
	public override async void Init(params object[] args)
	{
		try
		{
			base.Init(args);

			HasBackNavigation = IsGifLoading = true;

			//Setting Page Title
			PageTitle = contentTitle;

			AnalyticsHelper.LogScreenToGoogleAnalytics(contentTitle);

			//Disable Gif
			IsGifLoading = false;

			//Show Progress Loader.
			IsLoading = true;
			await Task.Delay(5);

			// Checking to see if request is coming from Things to do - Annuity Training
			navigateToAnnuityTraining = args.HasValidItem(false) && args.Length == 2;

			// The lookup runs only while no suppression entries are held, so a non-empty result is
			// reused on later Init calls.
			if (!suppressionDict.HasValidItem(false))
			{
				var source = new CancellationTokenSource();
				cancellationToken = source.Token;
				GetPortalContentSuppressionConfig();
			}

			WebSourceUrl = $"{"https://www.portal.example/agent/".Trim('/')}{"?disableua=1&disablega=1"}";
		}
		catch (Exception e)
		{
			Logger.LogError(e);
			IsLoading = IsGifLoading = false;
		}
	}

	/// <summary>
	/// Handle appearing event
	/// </summary>
	public override void OnAppearing()
	{
		base.OnAppearing();
		Navigator.CurrentPage = PageName.PortalContent;
	}

	private void GetPortalContentSuppressionConfig()
	{
		// Runs the lookup on a worker thread and stores its result into suppressionDict in a
		// continuation, which is the value CreateContentMenuFromHtml reads after waiting on this
		// task.
		suppressionConfigTask = Task.Factory.StartNew(() => ConfigurationHandler.GetPortalContentSuppressionConfig().Result, cancellationToken).ContinueWith(serviceResponse =>
		{
			// A failed lookup, or one with no configuration, suppresses nothing, so the menu is
			// still built.
			suppressionDict = (serviceResponse.IsCompletedSuccessfully ? serviceResponse.Result : null) ?? new Dictionary<string, List<string>>();
			if (serviceResponse.Exception is not null)
			{
				Logger.LogError(serviceResponse.Exception);
			}
		});
	}


	/// <summary>
	/// Creates Portal Menu using HTML
	/// </summary>
	/// <param name="html"></param>
	public void CreateContentMenuFromHtml(string html)
	{
		try
		{
			// Blocks until the suppression lookup started in Init finishes, so the menu is never
			// built without the hidden-item list; if Init skipped the lookup the task stays null
			// and no wait happens.
			if (suppressionConfigTask is not null && !suppressionConfigTask.IsCompleted)
			{
				suppressionConfigTask.Wait();
			}

			var title = GetTitle();

			var nodes = Helpers.ExtractContentMenuNodesFromHtml(html, title);

			if (nodes.HasValidItem(false))
			{
				// It will fill the portal menu with title, WEB_Text, URL and check which item need to suppress.
				var data = ConfigurationHandler.FillPortalContentMenu(nodes, suppressionDict);
				// A null result becomes an empty list, so ContentMenu is never null after this
				// method.
				ContentMenu = data ?? new List<PortalContentMenu>();
			}
			else
			{
				ContentMenu = new List<PortalContentMenu>();
			}

			if (navigateToAnnuityTraining)
			{
				DisplayWebContent("Things to Do - Annuity Training", "agent/training/product-training/annuities");
				UserActivityLogHandler.LogUserActivity(UserActivityEvent.ThingsToDo_AnnualTraining);
			}
		}
		catch (Exception e)
		{
			Logger.LogError(e);
		}
		finally
		{
			// Clears the loader on every path, including a failed HTML parse.
			IsLoading = false;
		}
	}

	private string GetTitle()
	{
		// Maps screen titles to the heading text searched for in the page HTML; other titles are
		// used unchanged.
		switch (contentTitle)
		{
			case "Training Resources":
				return "Training";

			case "Sales & Marketing":
				return "Marketing";

			default:
				return contentTitle;
		}
	}

	/// <summary>
	/// Display Web Content
	/// </summary>
	/// <param name="title"></param>
	/// <param name="url"></param>
	public void DisplayWebContent(string title, string url)
	{
		PageTitle = "Back";
		WebSourceUrl = $"https://{"www.portal.example"}/{url.Trim('"').Trim('/')}{"?disableua=1&disablega=1"}";

		AnalyticsHelper.LogEventsToGoogleAnalytics("Portal Content", "View portal content screen", contentTitle + " - " + title);
		UserActivityLogHandler.LogUserActivity(UserActivityEvent.PortalContent,title);
	}

	protected override Task ExecuteNavigateBackCommand()
	{
		// Leaves the screen only from the top-level view; from a sub-page it sets NavigateBack
		// instead.
		if (PageTitle == contentTitle)
		{
			Navigator.NavigateBack();
		}
		else
			NavigateBack = true;

		return Task.Delay(0);
	}
}
