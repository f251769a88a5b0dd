// Stands in for Xamarin.Forms.Maps: the map is a view that keeps its region, type and pins (no
// tiles are drawn); a pin's tap raises Clicked.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public readonly struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public readonly struct Distance
    {
        public Distance(double meters) => Meters = meters;
        public double Meters { get; }
        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    public class MapSpan
    {
        const double EarthCircumferenceKm = 40075.0;

        /// <summary>
        /// The degrees are kept as given, whereas Xamarin.Forms.Maps clamps latitude degrees to at
        /// most 90 and longitude degrees to at most 180.
        /// </summary>
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Meters / 1000 / EarthCircumferenceKm * 360;
            return new MapSpan(center, latitudeDegrees, latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180));
        }
    }

    public class Pin
    {
        public string Label { get; set; }
        public Position Position { get; set; }

        public event EventHandler Clicked;

        /// <summary>The user taps the pin.</summary>
        public void SendMarkerClick() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Map : View
    {
        public Map() { }
        public Map(MapSpan region) => MoveToRegion(region);

        public MapType MapType { get; set; }
        public bool HasScrollEnabled { get; set; } = true;
        public bool HasZoomEnabled { get; set; } = true;
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// VisibleRegion changes at once here, whereas in Xamarin.Forms.Maps it follows only when
        /// the platform map reports its new region.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
    }
}
