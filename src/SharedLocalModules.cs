using System;
using System.Collections.Generic;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public static class SharedModuleManager
    {
        public static VoyageHandler VoyageHandler { get; } = new VoyageHandler();
        public static TrackHandler TrackHandler { get; } = new TrackHandler();
    }

    public enum TrackStatus
    {
        Stopped,
        Monitoring,
    }

    /// <summary>
    /// Set by whoever runs the voyage and reads the position fixes.
    /// </summary>
    public class VoyageHandler
    {
        public TrackStatus TrackStatus { get; set; }
        public Guid CurrentTrackID { get; set; }
        /// <summary>
        /// The boat's position.
        /// </summary>
        public GlobePoint Position { get; set; }
    }

    public class TrackLocal
    {
        public Guid ID { get; } = Guid.NewGuid();
        /// <summary>
        /// Oldest first; new points are appended.
        /// </summary>
        public List<GlobePoint> Points { get; } = new List<GlobePoint>();
        public bool ShowDirection { get; set; }

        public TrackPointIterator GetIterator(int max)
        {
            return new TrackPointIterator(Points, max);
        }
    }

    /// <summary>
    /// Walks a track's points newest first, at most max of them.
    /// </summary>
    public class TrackPointIterator
    {
        private List<GlobePoint> _Points;
        private int _Count;
        private int _Index;
        private int _End;

        public TrackPointIterator(List<GlobePoint> points, int max)
        {
            _Points = points;
            _Count = Math.Min(points.Count, max);
            _Index = points.Count;
            _End = _Index - _Count;
        }

        public int Count()
        {
            return _Count;
        }

        public bool MoveNext()
        {
            if(_Index == _End)
                return false;
            _Index--;
            return true;
        }

        public GlobePoint CurrentGlobePoint
        {
            get
            {
                return _Points[_Index];
            }
        }
    }

    public class TrackHandler
    {
        private Dictionary<Guid, TrackLocal> _Tracks = new Dictionary<Guid, TrackLocal>();

        public void Add(TrackLocal track)
        {
            _Tracks[track.ID] = track;
        }

        /// <summary>
        /// Null when no track has that ID.
        /// </summary>
        public TrackLocal Track(Guid id)
        {
            TrackLocal track;
            _Tracks.TryGetValue(id, out track);
            return track;
        }
    }
}
