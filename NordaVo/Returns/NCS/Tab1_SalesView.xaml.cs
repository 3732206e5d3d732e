/*
 * Code-behind for the NCS returns sales tab. It takes NCSReturnsData from the bound
 * NCSReturnsMainContentViewModel and builds the sales-row template, whose change and delete
 * commands bind to that data. It also forwards scan and receipt-entry actions to the data. On
 * Android it keeps the nested list sized by recomputing its height when the list loads, resizes or
 * its rows change, and it removes those hooks on unload. Scrolling hides the top area, and a tap
 * toggles the navigation area.
 */
using Microsoft.Extensions.DependencyInjection;
using NordaVo.ServerConstants;
using NordaVo.TypedResourceHelper;
using NordaVo.Utility;
using NordaVo.ViewModel;
using NordaVo.Views.Popups;

namespace NordaVo.Returns.NCS;

public partial class Tab1_SalesView : ReturnsContentView
{
    /// <summary>
    /// Set in OnBindingContextChanged and read by the row template, the collection subscription and
    /// the event handlers. OnHandlerChanging dereferences it, so the binding context must be
    /// assigned before the handler attaches.
    /// </summary>
    NCSReturnsData _viewData;

	public Tab1_SalesView()
	{
		InitializeComponent();

        mainScrollView.Scrolled += MainScrollView_Scrolled;
    }

	protected override void OnBindingContextChanged()
	{
        // Both the view model type and its Data type must match. Otherwise an empty NCSReturnsData
        // is used so later code still has an object to bind to, and the mismatch is reported to
        // analytics.
        if (BindingContext is NCSReturnsMainContentViewModel _viewModel && 
            _viewModel.Data is NCSReturnsData _data)
            _viewData = _data;
        else
        {
            AnalyticsHelper.TrackException(new Exception("Unexpected!  NCSReturnsMainContentViewModel is not as expected on Tab1_SalesView"), nameof(Tab1_SalesView));
            _viewData = new NCSReturnsData();
        }

        base.OnBindingContextChanged();
    }

    protected override void OnHandlerChanging(HandlerChangingEventArgs args)
    {
        base.OnHandlerChanging(args);

        // The factory runs once per row and reads _viewData at that moment, so rows created after
        // a binding-context change bind their commands to the new data.
        lstSales.ItemTemplate = new DataTemplate(() =>
        {
            NCSSalesClassRow slotView = new();
            slotView.SetBinding(DataEntryRow.ItemChangedEventCommandProperty, new Binding(nameof(NCSReturnsData.SalesClassRowValidatingCommand), mode: BindingMode.OneWay, source: _viewData));
            slotView.SetBinding(DataEntryRow.ItemDeleteCommandProperty, new Binding(nameof(NCSReturnsData.SalesClassRowDeleteCommand), mode: BindingMode.OneWay, source: _viewData));

            return slotView;
        });

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            ((ListView)lstSales).Unloaded += ListView_Unloaded;
        }

        // Subscribes to the rows collection present now; replacing _viewData later leaves this
        // subscription on the old collection.
        _viewData.SalesClassRows.CollectionChanged += salesClassRows_CollectionChanged;
    }

    protected override void OnHandlerChanged()
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            // Height work needs a platform view. The Loaded hook fires once, because
            // ListView_Loaded removes itself.
            if (lstSales.Handler != null && lstSales.Handler.PlatformView != null)
            {
                lstSales.Loaded += ListView_Loaded;
                AssignNestedListViewHeight(lstSales);
            }
        }

        base.OnHandlerChanged();
    }

    private void salesClassRows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            if (lstSales.Handler != null && lstSales.Handler.PlatformView != null)
            {
                AssignNestedListViewHeight(lstSales);
            }
        }
    }

    private void MainScrollView_Scrolled(object sender, ScrolledEventArgs e)
    {
        // The threshold is 250 units: at ScrollY 249 the top grid shows, and at 250 or more it is
        // hidden.
        topGrid.IsVisible = e.ScrollY < 250;
    }

    private void arrowToggle_Tapped(object sender, TappedEventArgs e)
    {
        navigationGrid.IsVisible = !navigationGrid.IsVisible;
        // IsVisible is read after the toggle, so the up arrow shows while the navigation area is
        // open.
        arrowToggle.Source = navigationGrid.IsVisible ? "up_arrow_icon.png" : "down_arrow_icon.png";
    }

    private async void btnScanReceiptNumber_Tapped(object sender, TappedEventArgs e)
    {
        await App.ScanBarcodeForManualEntry(entryNCSReceiptNumber);
    }

    private async void btnScanSales_Tapped(object sender, TappedEventArgs e)
    {
        // Scanning is allowed only when no sales rows exist; otherwise a backup reminder is shown
        // and no scan is requested.
        if (_viewData.SalesClassRows.Any())
        {
            await scytheMessage.ShowMessageAlert(
                IServiceProviderExtensions.GetRequiredService<IPopupServices>(this), 
                ResourceStrings.Backup_Reminder, 
                ResourceStrings.Has_Been_Backed_Up_Previously);
            return;
        }

        // The scan result is routed back to _viewData.ScanResultReceived; if nothing handles
        // barcodeRequested, the request is dropped.
        ViewModel.BarcodeRequestedEventArgs saveArgs = new((result) => _viewData.ScanResultReceived(result));

        barcodeRequested?.Invoke(this, saveArgs);
    }

    /// <summary>
    /// Undoes the Android hooks: it removes the height assignment, the size listener when a
    /// platform view is present, and this handler itself.
    /// </summary>
    private void ListView_Unloaded(object sender, EventArgs e)
    {
        UnAssignNestedListViewHeight(lstSales);
        if (lstSales.Handler != null && lstSales.Handler.PlatformView != null)
        {
            lstSales.SizeChanged -= ListView_SizeChanged;
        }
        lstSales.Unloaded -= ListView_Unloaded;
    }

    private void ListView_Loaded(object sender, EventArgs e)
    {
        AssignNestedListViewHeight(lstSales);
        if (lstSales.Handler != null && lstSales.Handler.PlatformView != null)
        {
            lstSales.SizeChanged += ListView_SizeChanged;
        }
        lstSales.Loaded -= ListView_Loaded;
    }

    private void ListView_SizeChanged(object sender, EventArgs e)
    {
        AssignNestedListViewHeight(lstSales);
    }

    /// <summary>
    /// Completing the receipt-number entry runs the commission validation command.
    /// </summary>
    private async void entryNCSReceiptNumber_Completed(object sender, EventArgs e)
    {
        await _viewData.ValidateCommission.ExecuteAsync();
    }
}
