/*
 * Code-behind whose only work is building its XAML-defined content.
 */
namespace NordaVo.Views
{
    public partial class StatementSummaryCardLoading
    {
        public StatementSummaryCardLoading()
        {
            InitializeComponent();
        }
    }
}
