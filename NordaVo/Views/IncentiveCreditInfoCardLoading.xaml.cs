/*
 * Constructor does nothing but build the view declared in its XAML.
 */
namespace NordaVo.Views;

public partial class IncentiveCreditInfoCardLoading
{
    public IncentiveCreditInfoCardLoading()
    {
        InitializeComponent();
    }
}
