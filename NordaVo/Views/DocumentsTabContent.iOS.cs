/*
 * Shows a scrollable documents list bound to a client policy details view model, passing scroll
 * events and filter taps on to the parent and loading the next page of documents as the user nears
 * the bottom. Document taps run the view model's click command with the tap's parameter.
 */
using Foundation;
using UIKit;
using ModelLibrary = NordaVo.Model;
using ViewModels = NordaVo.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DocumentsTabContent : ContentView
{
    public ScrollView ContentScrollView
    {
        get => scrollView;
    }

    ViewModels.ClientPolicyDetailsViewModel ClientPolicyDetailsVM
    {
        get => (BindingContext as ViewModels.ClientPolicyDetailsViewModel) ?? new ViewModels.ClientPolicyDetailsViewModel();
    }

    public DocumentsTabContent()
    {
        InitializeComponent();
    }

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    async void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        ContentScrolled?.Invoke(sender, e);

        // Fires once ScrollY is within 10 units of the bottom: with content 1000 tall and a 400
        // viewport, at ScrollY 590 or more.
        if (scrollView.ScrollY >= (scrollView.ContentSize.Height - scrollView.Height - 10))
        {
            await ClientPolicyDetailsVM.FillNextDocumentsRecordSet();
        }
    }

    public event EventHandler FilterTapped;

    void OnFilterTapped(object sender, EventArgs e)
    {
        if (!ClientPolicyDetailsVM.IsDocumentsLoading)
        {
            FilterTapped?.Invoke(sender, e);
        }
    }

    void OnDocumentTapped(object sender, TappedEventArgs e)
    {
        ClientPolicyDetailsVM.DocumentClickCommand.Execute(e.Parameter);
    }
}
