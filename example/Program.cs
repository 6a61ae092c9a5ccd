/*
 * Renders two sample tracks into a PNG. Main registers the tracks with the shared track handler,
 * sets the voyage to monitor the newer one, and has TrackShape draw each track through
 * BitmapCanvas. BitmapCanvas maps positions to pixels by their offset from a top-left corner times
 * a fixed scale. Save and Restore snapshot and put back the canvas's pen and arrow.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedUI;

namespace Torrimex.Navsuite.Example
{
    /// <summary>
    /// Plays the map canvas's part: draws onto a Bitmap, with latitude and longitude mapped linearly
    /// to pixels, north up.
    /// </summary>
    class BitmapCanvas : IGlobeContext, IMapCanvas
    {
        private class Settings : IGraphicsSettings
        {
            public Pen Pen;
            public ArrowParam Arrow;
        }

        private Graphics _Graphics;
        private GlobePoint _TopLeft;
        private double _PixelsPerDegree;

        public BitmapCanvas(Bitmap bitmap, GlobePoint topLeft, double pixelsPerDegree)
        {
            _Graphics = Graphics.FromImage(bitmap);
            _Graphics.Clear(Color.LightBlue);
            _TopLeft = topLeft;
            _PixelsPerDegree = pixelsPerDegree;
        }

        public Graphics Graphics { get { return _Graphics; } }
        public Pen Pen { get; set; }
        public ArrowParam Arrow { get; set; }
        public bool ShowTrackPoints { get { return true; } }

        public IGraphicsSettings Save()
        {
            return new Settings { Pen = Pen, Arrow = Arrow };
        }

        /// <summary>
        /// The argument must come from Save on this class; any other IGraphicsSettings makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public void Restore(IGraphicsSettings settings)
        {
            Pen = ((Settings)settings).Pen;
            Arrow = ((Settings)settings).Arrow;
        }

        /// <summary>
        /// X grows eastward and Y southward; at 1000 pixels per degree, a point 0.05° east and
        /// 0.15° south of the corner lands near (50, 150), and the int cast truncates toward zero.
        /// </summary>
        public Point ToDev(GlobePoint pos)
        {
            return new Point((int)((pos.Longitude - _TopLeft.Longitude) * _PixelsPerDegree),
                (int)((_TopLeft.Latitude - pos.Latitude) * _PixelsPerDegree));
        }

        public void DrawLine(GlobePoint from, GlobePoint to, int flags)
        {
            Point a = ToDev(from);
            Point b = ToDev(to);
            _Graphics.DrawLine(Pen, a, b);
            // Length is taken between rounded pixel endpoints, so a segment that collapses to one
            // pixel gets no arrow and no division by zero below.
            float length = (float)Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
            if(Arrow == null || length == 0)
                return;
            // Unit vector along the line, and the point behind the tip where the barbs stand.
            float dx = (b.X - a.X) / length, dy = (b.Y - a.Y) / length;
            PointF tip = new PointF(a.X + (b.X - a.X) * Arrow.Position, a.Y + (b.Y - a.Y) * Arrow.Position);
            // From (0,0) to (10,0) with position 0.5, length −4 and half width 3, the tip is (5,0)
            // and the barbs are (1,3) and (1,−3), so the head points toward the end.
            float x = tip.X + dx * Arrow.Length, y = tip.Y + dy * Arrow.Length, w = Arrow.HalfWidth;
            _Graphics.DrawLines(Pen, new[] { new PointF(x - dy * w, y + dx * w), tip, new PointF(x + dy * w, y - dx * w) });
        }
    }

    static class Program
    {
        static TrackLocal AddTrack(double latitude, double longitude, int points)
        {
            TrackLocal track = new TrackLocal();
            for(int i = 0; i < points; i++)
                track.Points.Add(new GlobePoint(latitude - 0.01 * i, longitude + 0.02 * i + 0.01 * Math.Sin(i)));
            SharedModuleManager.TrackHandler.Add(track);
            return track;
        }

        static void Main(string[] args)
        {
            TrackLocal old = AddTrack(50.20, -4.20, 12);
            old.ShowDirection = true;
            TrackLocal current = AddTrack(50.10, -4.20, 8);

            VoyageHandler voyage = SharedModuleManager.VoyageHandler;
            voyage.TrackStatus = TrackStatus.Monitoring;
            voyage.CurrentTrackID = current.ID;
            voyage.Position = new GlobePoint(50.02, -4.03);

            using(Bitmap bitmap = new Bitmap(400, 300))
            {
                // At this scale the 400×300 bitmap spans 0.4° of longitude east from −4.25 and
                // 0.3° of latitude south from 50.25, enough for both tracks and the boat.
                BitmapCanvas canvas = new BitmapCanvas(bitmap, new GlobePoint(50.25, -4.25), 1000);
                new TrackShape(canvas, old.ID).Draw(canvas);
                new TrackShape(canvas, current.ID).Draw(canvas);
                // args[0] is the output path; running with no argument throws.
                bitmap.Save(args[0], ImageFormat.Png);
            }
        }
    }
}
