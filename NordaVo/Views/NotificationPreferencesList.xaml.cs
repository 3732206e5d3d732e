/*
 * Code-behind for a view with two tap handlers that change the tapped elements directly: one shows
 * or hides a title grid's detail rows and swaps its arrow image, the other flips a bound
 * notification's selection and swaps its checkbox image.
 */
using NordaVo.Model;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPreferencesList : ContentView
    {
        public NotificationPreferencesList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Depends on the tapped grid's child order: children 2 to 5 are toggled and child 1 must
        /// be an Image.
        /// </summary>
        void OnExpandCollapseTapped(object sender, System.EventArgs e)
        {
            //toggle visibility
            var titleGrid = sender as Grid;
            ((View)titleGrid.Children[2]).IsVisible = !((View)titleGrid.Children[2]).IsVisible;
            ((View)titleGrid.Children[3]).IsVisible = !((View)titleGrid.Children[3]).IsVisible;
            ((View)titleGrid.Children[4]).IsVisible = !((View)titleGrid.Children[4]).IsVisible;
            ((View)titleGrid.Children[5]).IsVisible = !((View)titleGrid.Children[5]).IsVisible;

            //change image
            var grid = titleGrid;
            var toggleImage = grid.Children[1] as Image;
            // The icon follows child 2's new visibility, so collapse.png shows while the details
            // are open.
            toggleImage.Source = ((View)grid.Children[2]).IsVisible ? "collapse.png" : "expand.png";
        }

        void OnCheckboxTapped(object sender, System.EventArgs e)
        {
            var checkbox = sender as Image;
            // Taps from non-Image senders, or from images not bound to a NotificationMessage, are
            // ignored.
            if (checkbox != null)
            {
                var notification = checkbox.BindingContext as NotificationMessage;
                if (notification != null)
                {
                    //toggle
                    notification.IsSelected = !notification.IsSelected;

                    //set checkbox image
                    checkbox.Source = notification.IsSelected ? "checkboxOn.png" : "checkboxOff.png";
                }
            }
        }
    }
}
