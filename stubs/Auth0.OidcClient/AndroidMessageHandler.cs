// Stand-in for the .NET for Android HTTP handler that the sign-in web view handler names: on this host
// the ordinary HttpClientHandler does its work.
namespace Xamarin.Android.Net
{
    /// <summary>
    /// The platform's HTTP handler.
    /// </summary>
    public class AndroidMessageHandler : HttpClientHandler
    {
    }
}
