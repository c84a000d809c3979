// Stand-in for Xamarin.Essentials on a device: the members the app calls (DeviceDisplay.MainDisplayInfo,
// Browser.OpenAsync), as the package's platform builds give them, for the console stand-in host and the tests.
// The display is a fixed phone-sized portrait screen; the browser prints the address it is asked to open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation { Unknown = 0, Portrait = 1, Landscape = 2 }

    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Orientation = orientation;
        }

        // in pixels
        public double Width { get; }
        public double Height { get; }
        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        // a 1080 x 2340 phone held upright
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 2340, DisplayOrientation.Portrait);
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("browser: open " + new Uri(uri).AbsoluteUri);
            return Task.CompletedTask;
        }
    }
}
