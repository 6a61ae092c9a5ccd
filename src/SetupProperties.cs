/*
 * Process-wide settings singleton; the track point cap defaults to 5000.
 */
namespace Torrimex.Navsuite.SetupProperties
{
    public class GlobalProperties
    {
        public static GlobalProperties Instance { get; } = new GlobalProperties();

        public int TracksMaxTrackPoints { get; set; } = 5000;
    }
}
