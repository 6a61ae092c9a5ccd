/*
 * Immutable latitude and longitude pair that every map position in the program carries.
 */
namespace Torrimex.Navsuite.Geo
{
    public struct GlobePoint
    {
        public GlobePoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
