// Stand-in for the Xamarin.Forms.Maps package (not served here): a map view that keeps its pins
// and the region it was last moved to, and a geocoder that stands in for the phone's by looking
// the text up in places.txt, the small list of places shipped beside it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street }

    public enum PinType { Place }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * 1609.344);
        }
    }

    public class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan { Center = center, Radius = radius };
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }

        public event EventHandler Clicked;

        /// <summary>
        /// What the phone's map does when the user taps the pin.
        /// </summary>
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Map : View
    {
        public bool IsShowingUser { get; set; }
        public MapType MapType { get; set; }
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Here VisibleRegion takes the span at once and null is accepted; Xamarin.Forms.Maps
        /// throws on null and sets VisibleRegion only when the native map reports its move.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }

    public class Geocoder
    {
        static readonly Dictionary<string, Position> Places = Load();

        static Dictionary<string, Position> Load()
        {
            var places = new Dictionary<string, Position>(StringComparer.OrdinalIgnoreCase);
            using (var reader = new StreamReader(typeof(Geocoder).Assembly.GetManifestResourceStream("places.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Split('|');
                    if (parts.Length == 3)
                        places[parts[0].Trim()] = new Position(
                            double.Parse(parts[1], CultureInfo.InvariantCulture),
                            double.Parse(parts[2], CultureInfo.InvariantCulture));
                }
            }
            return places;
        }

        /// <summary>
        /// Looks the trimmed text up in the shipped list, ignoring case, instead of asking the
        /// platform's geocoder; unlisted text gives no positions.
        /// </summary>
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            IEnumerable<Position> found = Places.TryGetValue(address.Trim(), out var position)
                ? new[] { position }
                : Enumerable.Empty<Position>();
            return Task.FromResult(found);
        }
    }
}
