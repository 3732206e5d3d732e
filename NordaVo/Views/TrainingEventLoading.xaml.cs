/*
 * A content view whose layout and content come entirely from its XAML markup.
 */
using NordaVo.Controls;

namespace NordaVo.Views
{
    public partial class TrainingEventLoading : ContentView
    {
        public TrainingEventLoading()
        {
            InitializeComponent();
        }
    }
}
