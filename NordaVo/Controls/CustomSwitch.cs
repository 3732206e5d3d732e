/*
 * On Android only, the switch gets a right margin of -7 while off and 0 while on. The margin is
 * set in the constructor and again on each IsToggled change.
 */
using System.Runtime.CompilerServices;

namespace NordaVo.Controls;

public class CustomSwitch : Switch
{
    public CustomSwitch()
    {
        AdjustAlignment();
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(IsToggled))
        {
            AdjustAlignment();
        }
    }

    private void AdjustAlignment()
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            Margin = this.IsToggled ? new Thickness(0) : new Thickness(0, 0, -7, 0);
        }
    }
}
