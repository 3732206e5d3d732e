/*
 * Supplies the app's first view model, a LoginViewModel resolved from the IoC container.
 */
using NordaVo.Utility;

namespace NordaVo.ViewModel
{
    public class RootViewModel : BaseViewModel
    {
        public BaseViewModel GetFirstViewModel()
        {
            return IocContainer.Instance.Resolve<LoginViewModel>();
        }

    }
}
