/*
 * Code-behind whose constructor only builds the view declared in its XAML.
 */
namespace NordaVo.Views;

public partial class IceCreamCustomerRegistration
{
		
	public IceCreamCustomerRegistration()
	{
		InitializeComponent();
	}
}
