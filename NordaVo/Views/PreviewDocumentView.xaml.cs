/*
 * Code-behind that, on a delete click, hands the carousel's currently shown page to the bound view
 * model for deletion.
 */
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class PreviewDocumentView : BaseView
{
    public PreviewDocumentView()
    {
        InitializeComponent();
    }

    private async void OnDeletePageClicked(object sender, EventArgs e)
    {
        // A click does nothing unless the binding context is a PreviewDocumentViewModel.
        if (BindingContext is PreviewDocumentViewModel previewDocumentViewModel)
        {
            await previewDocumentViewModel.DeleteCurrentPage((DocumentPageInfo)carouselView.CurrentItem);
        }
    }
}
