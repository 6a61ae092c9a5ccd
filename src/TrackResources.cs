/*
 * Holds one process-wide set of brushes and pens for drawing tracks, each picked by a
 * TrackColorEnum value used as an index. The static constructor builds the single instance,
 * recording the pending and then the created state in SingletonRegistry, and Dispose records the
 * destroyed state. The constructor and SetPalette both build the pens through CreatePens, so the
 * widths and dash style are applied again whenever the pens are remade.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;

using Torrimex.Navsuite.SingletonManagement;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.SharedLocalModules;

namespace Torrimex.Navsuite.SharedUI
{
    [Obfuscation(Feature = "renaming")]
    public enum TrackColorEnum
    {
        // Track points.
        TrackPointFill = 0,
        /// <summary>
        /// TrackPointPerimeter shares 0 with TrackPointFill because the fill indexes the brush set
        /// and the perimeter indexes the pen set; the members after it continue from 1, so Track is
        /// 1, Rubberband 2, OldTrackPerimeter 3 and OldTrack 4, matching the five pen entries.
        /// </summary>
        TrackPointPerimeter = 0,

        Track,
        Rubberband,
        
        OldTrackPerimeter,
        OldTrack,
    }

    public class TrackResources : IDisposable
    {
        #region Singleton Properties
        private static TrackResources _Instance;
        public static TrackResources Instance { get { return _Instance; } }
        #endregion

        /// <summary>
        /// Private so the static constructor is the only creator; the brush list has one entry and
        /// the pen list five, in the order of the enum values that index them.
        /// </summary>
        private TrackResources()
        {
            // Allocate the shared brushes.
            _BrushSet = new BrushSet(new int[] {
                    162
            });
            _BrushSet.CreateBrushes();

            _PenSet = new PenSet(new int[] {
                163,
                164,
                165,
                166,
                167
            });
            CreatePens();
        }

        /// <summary>
        /// Width and dash are set after CreatePens, so SetPalette rebuilds the pens through here too.
        /// </summary>
        private void CreatePens()
        {
            _PenSet.CreatePens();
            Pen p = _PenSet[(int)TrackColorEnum.Rubberband];
            p.Width = 2;
            p.DashStyle = DashStyle.DashDot;
            // Track and OldTrack are widened to 2 as well; the two perimeter pens are left as
            // PenSet creates them.
            _PenSet[(int)TrackColorEnum.Track].Width = 2;
            _PenSet[(int)TrackColorEnum.OldTrack].Width = 2;
        }
        #region IDisposable Members

        private bool _Disposed;
        private BrushSet _BrushSet;
        private PenSet _PenSet;

        static TrackResources()
        {
            // Pending is recorded before the constructor runs and created only after it returns,
            // so an exception in the constructor leaves the state at pending.
            SingletonRegistry.SetInstantiationState(
                MethodInfo.GetCurrentMethod().DeclaringType, InstantiationState.SINGLETON_PENDING
                );
            _Instance = new TrackResources();
            SingletonRegistry.SetInstantiationState(
                MethodInfo.GetCurrentMethod().DeclaringType, InstantiationState.SINGLETON_CREATED
                );
        }

        public Brush GetSharedBrush(TrackColorEnum i)
        {
            return _BrushSet[(int)i];
        }

        public Pen GetSharedPen(TrackColorEnum i)
        {
            return _PenSet[(int)i];
        }

        /// <summary>
        /// Pens are rebuilt first, through CreatePens, so the new pens get their widths and dash
        /// style; then the brushes are rebuilt.
        /// </summary>
        public void SetPalette()
        {
            CreatePens();
            _BrushSet.CreateBrushes();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// appCall is true when called from Dispose, and only then are the brush and pen sets
        /// disposed and released; the _Disposed flag makes later calls do nothing, so the registry
        /// is marked destroyed once.
        /// </summary>
        private void Dispose(bool appCall)
        {
            if (!_Disposed)
            {
                SingletonRegistry.SetInstantiationState(
                    MethodInfo.GetCurrentMethod().DeclaringType, InstantiationState.SINGLETON_DESTROYED
                );

                if (appCall)
                {
                    _BrushSet.Dispose();
                    _PenSet.Dispose();
                    _BrushSet = null;
                    _PenSet = null;
                }

                _Disposed = true;
            }
        }

        #endregion
    }
}
