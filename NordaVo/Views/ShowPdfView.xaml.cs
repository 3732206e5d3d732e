/*
 * Shows a PDF in a web view: a DocumentName change on the view model loads the URL the platform
 * helper builds, the share icon passes the name to the platform share action, and back deletes the
 * view model's file.
 */
using NordaVo.Utilities;
using NordaVo.ViewModels;
using System;

namespace NordaVo.Views;

public partial class ShowPdfView : LoggedInBaseView
{
	/// <summary>
	/// When BindingContext is not a ShowPdfViewModel, each access builds a new instance, so reads
	/// never get null.
	/// </summary>
	ShowPdfViewModel ShowPdfVM => BindingContext as ShowPdfViewModel ?? new ShowPdfViewModel();
	IPlatformUtilities platformHelper;

    /// <summary>
    /// Resolved on first use, then cached.
    /// </summary>
    public IPlatformUtilities PlatformHelper => platformHelper ?? (platformHelper = DependencyProvider.Instance.GetInstance<IPlatformUtilities>());

    public ShowPdfView()
	{
		InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        CurrentViewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ShowPdfVM.DocumentName))
        {
            var url = PlatformHelper.GetPdfUrl(ShowPdfVM.DocumentName);
            webview.Source = new UrlWebViewSource { Url = url };
        }
    }

    void OnShareIconTapped(object sender, EventArgs e)
    {
        if(ShowPdfVM.IsDocumentAvailable)
        {
            PlatformHelper.SharePdf("Share", ShowPdfVM.DocumentName);
        }
    }


    protected override bool OnBackButtonPressed()
    {
        // The pattern match keeps a foreign binding context from triggering any deletion.
        if(BindingContext is ShowPdfViewModel showPdfVM && System.IO.File.Exists(showPdfVM.filePath))
        {
            System.IO.File.Delete(showPdfVM.filePath);
        }
        return base.OnBackButtonPressed();
    }

}
