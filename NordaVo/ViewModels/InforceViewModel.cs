namespace NordaVo.ViewModels
{
    /// <summary>
    /// An in-force policy section whose fields can be shown or hidden.
    /// </summary>
    public class InforceViewModel : BaseViewModel
    {
        #region fieldvariables

        private bool isExpanded;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the section's fields show.
        /// </summary>
        public bool IsExpanded { get => isExpanded; set => SetProperty(ref isExpanded, value); }

        #endregion
    }
}
