/*
 * Checks how TrackShape draws tracks, which shared pens and brushes it uses, and how
 * SearchByTrackID matches. RecordingContext takes the canvas's place: it logs each DrawLine with
 * the pen and arrow in force, maps a point straight to pixel (longitude, latitude), and keeps a
 * small bitmap for point markers. The voyage handler, track handler, palette and global properties
 * are process-wide statics, so Dispose, which xUnit calls after each test, sets the voyage back to
 * Stopped, and tests that change a global put it back in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedUI;
using Xunit;
using Line = System.Tuple<Torrimex.Navsuite.Geo.GlobePoint, Torrimex.Navsuite.Geo.GlobePoint, System.Drawing.Pen, Torrimex.Navsuite.UICanvas.ArrowParam>;

namespace Torrimex.Navsuite.Tests
{
    /// <summary>
    /// Records each line with the pen and arrow in force; a point's longitude and latitude are its
    /// pixel's x and y.
    /// </summary>
    class RecordingContext : IGlobeContext, IMapCanvas, IGraphicsSettings
    {
        public Bitmap Bitmap = new Bitmap(32, 32);
        public List<Line> Lines = new List<Line>();
        public IGraphicsSettings Restored;

        /// <summary>
        /// Each get wraps Bitmap in a new Graphics, so anything drawn through it lands where the
        /// pixel test reads it.
        /// </summary>
        public Graphics Graphics { get { return Graphics.FromImage(Bitmap); } }
        public Pen Pen { get; set; }
        public ArrowParam Arrow { get; set; }
        public bool ShowTrackPoints { get; set; }

        /// <summary>
        /// Returning itself lets a test check through Restored that drawing ends by restoring
        /// exactly what it saved.
        /// </summary>
        public IGraphicsSettings Save() { return this; }
        public void Restore(IGraphicsSettings settings) { Restored = settings; }
        public Point ToDev(GlobePoint pos) { return new Point((int)pos.Longitude, (int)pos.Latitude); }

        public void DrawLine(GlobePoint from, GlobePoint to, int flags)
        {
            // Pen and Arrow are read at each call, so every line records the state in force when
            // it was drawn.
            Lines.Add(Tuple.Create(from, to, Pen, Arrow));
        }
    }

    public class TrackShapeTests : IDisposable
    {
        private VoyageHandler _Voyage = SharedModuleManager.VoyageHandler;

        public void Dispose()
        {
            _Voyage.TrackStatus = TrackStatus.Stopped;
        }

        private static TrackLocal AddTrack(int points)
        {
            TrackLocal track = new TrackLocal();
            for(int i = 0; i < points; i++)
                track.Points.Add(new GlobePoint(10 + 4 * i, 10 + 2 * i));
            SharedModuleManager.TrackHandler.Add(track);
            return track;
        }

        private static RecordingContext Draw(Guid id, bool showTrackPoints = false)
        {
            RecordingContext g = new RecordingContext { ShowTrackPoints = showTrackPoints };
            new TrackShape(g, id).Draw(g);
            return g;
        }

        private void Monitor(TrackLocal track)
        {
            _Voyage.TrackStatus = TrackStatus.Monitoring;
            _Voyage.CurrentTrackID = track.ID;
            _Voyage.Position = new GlobePoint(30, 30);
        }

        private static Pen SharedPen(TrackColorEnum color)
        {
            return TrackResources.Instance.GetSharedPen(color);
        }

        [Fact]
        public void OldTrackDrawsEachSegmentInOldTrackPen()
        {
            TrackLocal track = AddTrack(3);
            RecordingContext g = Draw(track.ID);

            Assert.Equal(2, g.Lines.Count);
            Pen pen = SharedPen(TrackColorEnum.OldTrack);
            // Three points give two segments, drawn newest first, each from the older point to the
            // newer, with no arrow.
            Assert.Equal(new[] { new Line(track.Points[1], track.Points[2], pen, null), new Line(track.Points[0], track.Points[1], pen, null) }, g.Lines);
            Assert.Same(g, g.Restored);
        }

        [Fact]
        public void CurrentTrackDrawsRubberbandFirstAndShortTracksOnlyWhatTheyHave()
        {
            TrackLocal track = AddTrack(3);
            Monitor(track);
            RecordingContext g = Draw(track.ID);
            // While monitoring, the first line runs from the newest point to the boat in the
            // rubberband pen.
            Assert.Equal(new Line(track.Points[2], _Voyage.Position, SharedPen(TrackColorEnum.Rubberband), null), g.Lines[0]);
            Assert.Equal(new[] { SharedPen(TrackColorEnum.Track), SharedPen(TrackColorEnum.Track) }, new[] { g.Lines[1].Item3, g.Lines[2].Item3 });

            TrackLocal single = AddTrack(1);
            Monitor(single);
            Assert.Equal(new Line(single.Points[0], _Voyage.Position, SharedPen(TrackColorEnum.Rubberband), null), Assert.Single(Draw(single.ID).Lines));

            _Voyage.TrackStatus = TrackStatus.Stopped;
            // Once stopped, a one-point track has neither segment nor rubberband; an empty track
            // and an unknown ID draw nothing either.
            Assert.Empty(Draw(single.ID).Lines);
            Assert.Empty(Draw(AddTrack(0).ID).Lines);
            Assert.Empty(Draw(Guid.NewGuid()).Lines);
        }

        [Fact]
        public void TrackPointsAreFilledSquaresOutlinedInLiveOrOldPerimeter()
        {
            TrackLocal track = AddTrack(2);
            Bitmap old = Draw(track.ID, true).Bitmap;
            Monitor(track);
            Bitmap live = Draw(track.ID, true).Bitmap;

            foreach(GlobePoint p in track.Points)
            {
                int x = (int)p.Longitude, y = (int)p.Latitude;
                Assert.Equal(Palette.Current[162].ToArgb(), old.GetPixel(x, y).ToArgb());
                Assert.Equal(Palette.Current[162].ToArgb(), live.GetPixel(x, y).ToArgb());
                // Old points are outlined in index 166 and live ones in 163; the pixel two away
                // carries the outline, while three away stays untouched, which on a new bitmap
                // reads as ARGB 0.
                Assert.Equal(Palette.Current[166].ToArgb(), old.GetPixel(x - 2, y).ToArgb());
                Assert.Equal(Palette.Current[163].ToArgb(), live.GetPixel(x + 2, y + 2).ToArgb());
                Assert.Equal(0, old.GetPixel(x + 3, y).ToArgb());
            }
        }

        [Fact]
        public void DirectionArrowsMarkOnlyTheFourthAndEighthSegments()
        {
            TrackLocal track = AddTrack(10);
            track.ShowDirection = true;
            List<Line> lines = Draw(track.ID).Lines;

            Assert.Equal(9, lines.Count);
            for(int i = 0; i < lines.Count; i++)
                Assert.Equal(i == 3 || i == 7, lines[i].Item4 != null);
        }

        [Fact]
        public void MaxTrackPointsKeepsTheNewestPoints()
        {
            TrackLocal track = AddTrack(10);
            GlobalProperties.Instance.TracksMaxTrackPoints = 3;
            try
            {
                // With the cap at 3 only points 7, 8 and 9 are walked, giving two lines; the
                // second, older one starts at point 7.
                List<Line> lines = Draw(track.ID).Lines;
                Assert.Equal(2, lines.Count);
                Assert.Equal(track.Points[7], lines[1].Item1);
            }
            finally
            {
                // The setting is shared by every test, so the default goes back.
                GlobalProperties.Instance.TracksMaxTrackPoints = 5000;
            }
        }

        [Fact]
        public void SearchByTrackIDMatchesOnlyItsTrackShape()
        {
            Guid id = Guid.NewGuid();
            Layer.ISearch search = new SearchByTrackID(id);

            // Matching needs only the shape's ID, so a null context is enough here.
            Assert.True(search.Match(new TrackShape(null, id)));
            Assert.False(search.Match(new TrackShape(null, Guid.NewGuid())));
            Assert.False(search.Match(null));
        }

        [Fact]
        public void PensKeepTheirWidthsAndDashAfterAPaletteChange()
        {
            Color[] before = Palette.Current;
            try
            {
                for(int round = 0; round < 2; round++)
                {
                    Assert.Equal(Palette.Current[162], ((SolidBrush)TrackResources.Instance.GetSharedBrush(TrackColorEnum.TrackPointFill)).Color);
                    for(int i = 0; i < 5; i++)
                        Assert.Equal(Palette.Current[163 + i], SharedPen((TrackColorEnum)i).Color);
                    Assert.Equal(new[] { 2f, 2f, 2f }, new[] { SharedPen(TrackColorEnum.Track).Width, SharedPen(TrackColorEnum.OldTrack).Width, SharedPen(TrackColorEnum.Rubberband).Width });
                    Assert.Equal(DashStyle.DashDot, SharedPen(TrackColorEnum.Rubberband).DashStyle);

                    // The clone leaves the saved table unchanged; round two then expects each
                    // index from 162 to 167 to carry its new colour, such as 163 becoming ARGB
                    // (255, 163, 0, 92), with widths and dash style kept.
                    Palette.Current = (Color[])before.Clone();
                    for(int i = 162; i < 168; i++)
                        Palette.Current[i] = Color.FromArgb(255, i, 0, 255 - i);
                    TrackResources.Instance.SetPalette();
                }
            }
            finally
            {
                Palette.Current = before;
                // SetPalette is called again so later tests get resources made from the restored
                // table.
                TrackResources.Instance.SetPalette();
            }
        }
    }
}
