// Stand-in for Xamarin.Essentials DeviceDisplay and DeviceInfo: the NuGet build throws on this
// platform. The display and platform are the ones the host gives Forms (Device.Info and
// Device.RuntimePlatform).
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

        /// <summary>In pixels.</summary>
        public double Width { get; }

        /// <summary>In pixels.</summary>
        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var info = Device.Info;
                var orientation = info.CurrentOrientation switch
                {
                    DeviceOrientation.Portrait or DeviceOrientation.PortraitUp or DeviceOrientation.PortraitDown => DisplayOrientation.Portrait,
                    DeviceOrientation.Landscape or DeviceOrientation.LandscapeLeft or DeviceOrientation.LandscapeRight => DisplayOrientation.Landscape,
                    _ => DisplayOrientation.Unknown
                };
                return new DisplayInfo(info.PixelScreenSize.Width, info.PixelScreenSize.Height, info.ScalingFactor, orientation);
            }
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform(Device.Android);

        public static DevicePlatform iOS { get; } = new DevicePlatform(Device.iOS);

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        internal static DevicePlatform Create(string name) => new DevicePlatform(name);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Create(Device.RuntimePlatform);
    }
}
