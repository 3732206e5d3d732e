/*
 * Passes a tapped things-to-do item to the bound home view model, which performs that item's
 * action.
 */
using NordaVo.Models;
using NordaVo.ViewModels;

namespace NordaVo.Views;
public partial class ThingsToDoWidget : ContentView
{
    /// <summary>
    /// When the binding context is not a HomeViewModel, each read creates a new instance.
    /// </summary>
    private HomeViewModel HomeVM => BindingContext as HomeViewModel ?? new HomeViewModel();

    public ThingsToDoWidget()
    {
        InitializeComponent();
    }

    private async void OnThingsToDoItemSelected(object sender, TappedEventArgs e)
    {
        // Taps whose parameter is not a ThingsToDoItem are ignored.
        if (e.Parameter is ThingsToDoItem thingsToDo)
        {
            await HomeVM.PerformActionForThingsToDo(thingsToDo);
        }
    }
}
