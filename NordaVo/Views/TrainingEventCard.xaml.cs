/*
 * Card view whose OnRegisterTapped handler re-raises each call as the public RegisterTapped event.
 */
using NordaVo.Controls;

namespace NordaVo.Views;

public partial class TrainingEventCard : ContentView
{
    public TrainingEventCard()
    {
        InitializeComponent();
    }

    public event EventHandler RegisterTapped;

    private void OnRegisterTapped(object sender, EventArgs e)
    {
        // With no subscribers this does nothing; the incoming sender passes through unchanged
        // rather than this card.
        RegisterTapped?.Invoke(sender, e);
    }
}
