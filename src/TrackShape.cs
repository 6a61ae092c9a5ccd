/*
 * Draws one stored track, found by its Guid, as a shape on the map canvas, and provides a search
 * that finds that shape in a layer by the same Guid. Draw looks the track up on each call, picks
 * current or old pens depending on whether the voyage handler is monitoring this track, and joins
 * each point from the iterator to the one before it. While Draw runs it keeps the point pen and
 * brush in fields for DrawTrackPoint, and its finally block clears them. The shape cannot be hit,
 * moved or relabelled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.SharedLocalModules;

namespace Torrimex.Navsuite.SharedUI
{
    public class TrackShape : IShape
    {
        /// <summary>
        /// Side of the square drawn at each track point, in device pixels.
        /// </summary>
        private const int TRACK_POINT_SIZE = 4;

        private Guid _TrackID;
        private IMapCanvas _Canvas;
        private Brush _TrackPointBrush;
        private Pen _TrackPointPen;
        /// <summary>
        /// Shared by all track shapes and given to the context only for the segment that carries a
        /// direction arrow.
        /// </summary>
        static ArrowParam Arrow = new ArrowParam(-3f, 2f, 0.33f);
        
        public TrackShape(IMapCanvas canvas, Guid id)
        {
            _Canvas = canvas;
            _TrackID = id;
        }

        #region IShape Members

        /// <summary>
        /// Always false, so the shape is never picked by a position.
        /// </summary>
        public bool Contains(IGlobeContext g, GlobePoint pos)
        {
            return false;
        }

        public void OnRemove()
        {

        }

        public string Label
        {
            get
            {
                return null;
            }
            // Assignments are dropped and the getter stays null.
            set
            {
                // Read only.
            }
        }

        public void Move(GlobePoint pos)
        {
            // Tracks can't be moved. Ignore.
        }

        public Guid ID
        {
            get
            {
                return _TrackID;
            }
        }

        public void Draw(IGlobeContext g)
        {
            // Looked up by ID on every draw, so a track the handler no longer returns draws
            // nothing.
            TrackLocal track = Track();
            if(track == null)
                return;

            VoyageHandler voyageHandler = SharedModuleManager.VoyageHandler;

            // Either way, we will be drawing a journey
            IGraphicsSettings oldg = g.Save();

            // The settings saved just above are restored in the finally block, even on the early
            // returns below.
            try
            {
                // Caps how many points the iterator yields, taken from the global setting.
                int n = SetupProperties.GlobalProperties.Instance.TracksMaxTrackPoints;
                TrackPointIterator it = track.GetIterator(n);

                if(it.Count() == 0)
                    return;

                bool bShowTrackPoints = _Canvas.ShowTrackPoints;
                // The track counts as current only while the voyage handler is monitoring and this
                // shape's ID is its current track; otherwise the old-track pens are used.
                bool isCurrentTrack = (voyageHandler.TrackStatus == TrackStatus.Monitoring) && (_TrackID == voyageHandler.CurrentTrackID);
                _TrackPointPen = TrackResources.Instance.GetSharedPen(isCurrentTrack ? TrackColorEnum.TrackPointPerimeter : TrackColorEnum.OldTrackPerimeter);
                _TrackPointBrush = TrackResources.Instance.GetSharedBrush(TrackColorEnum.TrackPointFill);
                g.Pen = TrackResources.Instance.GetSharedPen(TrackColorEnum.Rubberband);

                // With a single point only the current track draws: a rubberband line from that
                // point to the vessel position, plus its square when enabled; an old track with
                // one point draws nothing.
                if(it.Count() == 1)
                {
                    if(isCurrentTrack)
                    {
                        // The boat is the only track point.
                        it.MoveNext();
                        GlobePoint last = it.CurrentGlobePoint;
                        g.DrawLine(last, voyageHandler.Position, 0);
                        if(bShowTrackPoints)
                            DrawTrackPoint(g, last);
                    }
                    return;
                }

                // There is at least two points (one fixed, one boat). Draw a line from
                // the first fixed point to the last.
                it.MoveNext();
                // The first point yielded is the one joined to the vessel position, and each
                // following point is joined back to the one before it.
                GlobePoint lastLocation = it.CurrentGlobePoint;
                if(isCurrentTrack)
                {
                    g.Pen = TrackResources.Instance.GetSharedPen(TrackColorEnum.Rubberband);
                    g.DrawLine(lastLocation, voyageHandler.Position, 0);
                }

                g.Pen = TrackResources.Instance.GetSharedPen(isCurrentTrack ? TrackColorEnum.Track : TrackColorEnum.OldTrack);

                GlobePoint thisLocation;
                int cnt = 0;    // variable to keep track of which track point an arrow is drawn on.
                bool showDirectionArrows = track.ShowDirection;
           
                while(it.MoveNext())
                {
                    thisLocation = it.CurrentGlobePoint;

                    if(showDirectionArrows)
                    {
                        // cnt numbers the segments from 1, and a segment gets an arrow when Count
                        // minus cnt, masked with 3, equals 2. For a count of 10, cnt 4 gives 6 and
                        // cnt 8 gives 2, so those two segments get arrows, one in every four.
                        if(((it.Count() - ++cnt) & 0x03) == 0x02)
                        {
                           g.Arrow = Arrow;
                        }
                    }

                    g.DrawLine(thisLocation, lastLocation, 0);
                    // Cleared right after the line so the arrow appears only on the chosen
                    // segment.
                    g.Arrow = null;
                    // Each point is squared as it starts a segment and the final point after the
                    // loop, so every point gets a square when enabled.
                    if(bShowTrackPoints)
                        DrawTrackPoint(g, lastLocation);
                    lastLocation = thisLocation;
                }

                if(bShowTrackPoints)
                    DrawTrackPoint(g, lastLocation);
            }
            finally
            {
                g.Restore(oldg);
                // These fields are only meaningful during Draw, because DrawTrackPoint reads them.
                _TrackPointBrush = null;
                _TrackPointPen = null;
            }
        }

        private void DrawTrackPoint(IGlobeContext g, GlobePoint pos)
        {
            Point devPoint = g.ToDev(pos);
            // Centres the square on the point: with size 4 the corner is 2 pixels up and left, so
            // a device point at (100, 50) gives a square from (98, 48) to (102, 52).
            Rectangle devRect = new Rectangle(devPoint.X - TRACK_POINT_SIZE / 2, devPoint.Y - TRACK_POINT_SIZE / 2, TRACK_POINT_SIZE, TRACK_POINT_SIZE);
            g.Graphics.FillRectangle(_TrackPointBrush, devRect);
            g.Graphics.DrawRectangle(_TrackPointPen, devRect);
        }
        #endregion

        public TrackLocal Track()
        {
            return SharedModuleManager.TrackHandler.Track(_TrackID);
        }
    }

    public class SearchByTrackID : Layer.ISearch
    {
        private Guid _ID;

        public SearchByTrackID(Guid id) { _ID = id; }

        #region ISearch Members

        /// <summary>
        /// Shapes that are not a TrackShape never match; otherwise the Guids are compared.
        /// </summary>
        public bool Match(IShape shape)
        {
            TrackShape ts = shape as TrackShape;
            if(ts == null)
                return false;

            return _ID == ts.ID;
        }

        #endregion
    }
}
