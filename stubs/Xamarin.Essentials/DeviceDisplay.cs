// Stand-in for Xamarin.Essentials' DeviceDisplay, whose netstandard build throws off-device: only the members this app calls.
// The display is read from Xamarin.Forms' Device.Info, which the running platform (or host) supplies.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        /// <summary>Width in pixels.</summary>
        public double Width { get; }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }

        /// <summary>Pixels per device-independent unit.</summary>
        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                DeviceInfo info = Device.Info;
                DeviceOrientation orientation = info.CurrentOrientation;
                return new DisplayInfo(info.PixelScreenSize.Width, info.PixelScreenSize.Height, info.ScalingFactor,
                    orientation.IsPortrait() ? DisplayOrientation.Portrait
                    : orientation.IsLandscape() ? DisplayOrientation.Landscape
                    : DisplayOrientation.Unknown);
            }
        }
    }
}
