/*
 * Code-behind for a MAUI ContentView whose visuals come from its XAML.
 */
using Microsoft.Maui.Controls;

namespace NordaVo.Views;

public partial class MelleliaGifLoadingIndicator : ContentView
{
    public MelleliaGifLoadingIndicator()
    {
        // Loads the elements declared in the paired XAML file.
        InitializeComponent();
    }
}
