/*
 * Content view whose constructor only builds its XAML-defined layout via InitializeComponent.
 */
using NordaVo.Controls;

namespace NordaVo.Views;

public partial class NBPolicyRequirementLoading : ContentView
{
    public NBPolicyRequirementLoading()
    {
        InitializeComponent();
    }
}
