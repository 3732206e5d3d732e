// Stand-in for the phone's window: it draws nothing, and gives the app's views the platform's services
// (the animation manager among them) through its MAUI context, as the phone's window does.
using Microsoft.Maui;
using Microsoft.Maui.Handlers;

namespace NordaVo.Platform
{
    /// <summary>
    /// The handler of the app's window on this host.
    /// </summary>
    public class StandInWindowHandler : ElementHandler<IWindow, object>
    {
        public StandInWindowHandler()
            : base(new PropertyMapper<IWindow, StandInWindowHandler>())
        {
        }

        protected override object CreatePlatformElement() => new object();
    }
}
