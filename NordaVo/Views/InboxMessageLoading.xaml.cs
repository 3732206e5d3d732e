/*
 * Code-behind for a XAML-defined content view whose constructor only loads its markup layout.
 */
using NordaVo.Controls;

namespace NordaVo.Views
{
    public partial class InboxMessageLoading : ContentView
    {
        public InboxMessageLoading()
        {
            InitializeComponent();
        }
    }
}
