// Stand-in for Android.Locations (Mono.Android): the device has no location provider switched on, so no provider is
// listed and no last known location is held.
using System.Collections.Generic;

namespace Android.Locations
{
    public enum Accuracy
    {
        Fine = 1,
        Coarse = 2,
    }

    public class Criteria
    {
        public Accuracy Accuracy { get; set; }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationManager
    {
        public IList<string> GetProviders(bool enabledOnly)
        {
            return new List<string>();
        }

        public Location GetLastKnownLocation(string provider)
        {
            return null;
        }
    }
}
