namespace NordaVo
{
    /// <summary>
    /// The app: its resources.
    /// </summary>
    public partial class App : Application
    {
        #region Constructor

        public App()
        {
            InitializeComponent();
        }

        #endregion
    }
}
