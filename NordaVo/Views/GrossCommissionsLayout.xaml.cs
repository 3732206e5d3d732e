/*
 * Shows a total gross figure and a list of commissions, both set through bindable properties and
 * copied into named child controls on change. It re-raises inner scroll events to the host, and a
 * tapped item makes the parent's view model open gross details titled by the parent's type.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class GrossCommissionsLayout : ContentView
{
    public static readonly BindableProperty TotalGrossProperty = BindableProperty.Create(nameof(TotalGross),
																								typeof(string),
																								typeof(GrossCommissionsLayout));

    public static readonly BindableProperty GrossCommissionListProperty = BindableProperty.Create(nameof(GrossCommissionList),
    																								typeof(List<Models.Commission>),
    																								typeof(GrossCommissionsLayout));


    public ScrollView ContentScrollView => scrollView;


    public string TotalGross
    {
        get => (string)GetValue(TotalGrossProperty);
        set => SetValue(TotalGrossProperty, value);
    }

    public List<Models.Commission> GrossCommissionList
    {
        get => (List<Models.Commission>)GetValue(GrossCommissionListProperty);
        set => SetValue(GrossCommissionListProperty, value);
    }

    public GrossCommissionsLayout()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Copies each changed bindable property into its child control by hand; other property names
    /// pass through untouched.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(TotalGross))
            totalGrossLabel.Text = TotalGross;

        if (propertyName == nameof(GrossCommissionList))
            grossCommissionList.ItemSource = GrossCommissionList;
    }

    public event EventHandler<ScrolledEventArgs> ContentScrolled;
    private void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        ContentScrolled?.Invoke(sender, e);
    }

    private async void OnGrossSummaryItemSelected(object sender, TappedEventArgs e)
    {
        // Nothing happens unless the tap parameter is a Commission and the direct parent's binding
        // context is a CommissionsViewModel.
        if (e.Parameter is Models.Commission item
            && this.Parent.BindingContext is CommissionsViewModel cvm)
        {
            // Only a PendingGrossTab parent gives "Pending Gross"; any other parent type gets
            // "Payable Gross".
            string title =   this.Parent.GetType() == typeof(PendingGrossTab) ? "Pending Gross" : "Payable Gross";


            await cvm.NavigateToGrossDetails(item, title);
        }
    }
}
