using Microsoft.Extensions.DependencyInjection;

namespace NordaVo.Utilities
{
    /// <summary>
    /// Resolves the app's services from the container that MauiProgram builds.
    /// </summary>
    public class DependencyProvider
    {
        #region fieldvariables

        private IServiceProvider serviceProvider;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the one instance.
        /// </summary>
        public static DependencyProvider Instance { get; } = new DependencyProvider();

        #endregion

        #region Public methods

        /// <summary>
        /// Hands in the app's service container.
        /// </summary>
        public void Initialize(IServiceProvider services)
        {
            serviceProvider = services;
        }

        /// <summary>
        /// Gets the registered service of type T.
        /// </summary>
        public T GetInstance<T>() where T : class
        {
            return (serviceProvider ?? throw new InvalidOperationException("The service container is not handed in yet.")).GetRequiredService<T>();
        }

        #endregion
    }
}
