/*
 * Reusable view whose private tap handler re-raises the tap as its public FilterTapped event,
 * keeping the original sender and arguments.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FilterButtonLayout : ContentView
{
    public FilterButtonLayout()
    {
        InitializeComponent();
    }

    public event EventHandler FilterTapped;

    private void OnFilterTapped(object sender, EventArgs e)
    {
        // The null-conditional call skips raising the event when nothing has subscribed to
        // FilterTapped.
        FilterTapped?.Invoke(sender, e);
    }
}
