// Stand-in for the phone's GPS (the Xam.Plugin.Geolocator package, not served here): the position
// comes from the TELVELIX_GPS setting ("lat,lon"); with none set, location is off.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new SettingGeolocator();
    }

    class SettingGeolocator : IGeolocator
    {
        static string Setting => Environment.GetEnvironmentVariable("TELVELIX_GPS");

        /// <summary>
        /// Always true in this stub, whereas the plugin reports whether the device can locate at
        /// all; here only IsGeolocationEnabled varies.
        /// </summary>
        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => !string.IsNullOrWhiteSpace(Setting);

        public double DesiredAccuracy { get; set; }

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            if (!IsGeolocationEnabled)
                throw new InvalidOperationException("Location permission was not granted.");
            var parts = Setting.Split(',');
            return Task.FromResult(new Position
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null);
    }

    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
