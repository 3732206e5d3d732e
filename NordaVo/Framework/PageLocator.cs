/*
 * Builds a page from a view-model type by naming convention: the view type's name is derived from
 * the view model's name, looked up next to BaseView, created together with its view model, and the
 * two are bound before the view model gets its arguments.
 */
using NordaVo.ViewModels;
using NordaVo.Utilities;
using NordaVo.Views;
using System;
using Microsoft.Maui.Controls;

namespace NordaVo.Framework
{
    public class PageLocator : IPageLocator
    {
        /// <summary>
        /// The assembly-qualified name of BaseView; view names are spliced into it, so every view
        /// must sit in the same namespace and assembly as BaseView.
        /// </summary>
        private readonly string BaseViewAssemblyName;
        private const string VIEW_MODEL = "ViewModel";
        private const string VIEW = "View";
        private const string BASE_VIEW = "BaseView";
        private const string TYPE_NOT_EXIST = "TYPE_NOT_EXIST";

        public PageLocator()
        {
            BaseViewAssemblyName = typeof(BaseView).AssemblyQualifiedName!;
        }

        public Page ResolvePage(IViewModel viewModel, params object[]? args)
        {
            var viewModelType = viewModel.GetType();
            return ResolvePage(viewModelType, args);
        }

        public Page ResolvePage(Type viewModelType, params object?[]? args)
        {
            var viewType = FindPageForViewModel(viewModelType);
            return InitializePage(viewType!, viewModelType, args);
        }

        protected virtual Type FindPageForViewModel(Type viewModelType)
        {
            // Example: HomeViewModel becomes HomeView, and a name of the form Namespace.BaseView,
            // Assembly becomes Namespace.HomeView, Assembly. Every "ViewModel" in the name is
            // replaced, not just a suffix.
            var viewTypeName = viewModelType.Name.Replace(VIEW_MODEL, VIEW);
            var viewTypeFullName = BaseViewAssemblyName.Replace(BASE_VIEW, viewTypeName);
            // A missing type throws here, outside InitializePage's catch, so the exception reaches
            // the caller; Navigate<T> catches it and logs it.
            return Type.GetType(viewTypeFullName)
                ?? throw new ArgumentException(viewTypeFullName + TYPE_NOT_EXIST, string.Empty);
        }


        private BaseView InitializePage(Type viewType, Type viewModelType, params object?[]? args)
        {
            BaseView? page = null;

            try
            {
                page = CreateView(viewType);
                var viewModel = CreateViewModel(viewModelType);

                // The binding context is set before InitializeControls, and Init runs last, so
                // controls are already bound when the view model receives args.
                page.BindingContext = viewModel;
                page.InitializeControls();
                viewModel.Init(args!);

                return page;
            }
            catch (Exception ex)
            {
                DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex, true);
            }

            // Any failure while creating or initialising the page is logged and gives null, and
            // Navigate<T> then pushes nothing.
            return null;
        }

        protected virtual BaseView CreateView(Type viewType)
        {
            // A type that is not a BaseView gives null, which fails when the binding context is
            // set and lands in InitializePage's catch.
            return Activator.CreateInstance(viewType) as BaseView;
        }

        protected virtual IViewModel CreateViewModel(Type viewModelType)
        {
            return Activator.CreateInstance(viewModelType) as IViewModel;
        }
    }
}
