using System;
using System.Drawing;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.UICanvas
{
    public interface IShape
    {
        bool Contains(IGlobeContext g, GlobePoint pos);
        void OnRemove();
        string Label { get; set; }
        void Move(GlobePoint pos);
        Guid ID { get; }
        void Draw(IGlobeContext g);
    }

    public interface IMapCanvas
    {
        bool ShowTrackPoints { get; }
    }

    public interface IGlobeContext
    {
        Graphics Graphics { get; }
        Pen Pen { get; set; }
        /// <summary>
        /// Null for a plain line.
        /// </summary>
        ArrowParam Arrow { get; set; }
        IGraphicsSettings Save();
        void Restore(IGraphicsSettings settings);
        Point ToDev(GlobePoint pos);
        void DrawLine(GlobePoint from, GlobePoint to, int flags);
    }

    /// <summary>
    /// The state that IGlobeContext.Save hands out and Restore takes back.
    /// </summary>
    public interface IGraphicsSettings
    {
    }

    /// <summary>
    /// Length and half width of the head are in device pixels; a negative length puts the barbs
    /// behind the tip, so the head points along the line. Position places the tip on the line, from
    /// 0 at its start to 1 at its end.
    /// </summary>
    public class ArrowParam
    {
        public ArrowParam(float length, float halfWidth, float position)
        {
            Length = length;
            HalfWidth = halfWidth;
            Position = position;
        }

        public float Length { get; }
        public float HalfWidth { get; }
        public float Position { get; }
    }

    public class Layer
    {
        public interface ISearch
        {
            bool Match(IShape shape);
        }
    }

    public static class Palette
    {
        /// <summary>
        /// Colours by palette index; a program that switches palettes replaces the table.
        /// </summary>
        public static Color[] Current { get; set; } = Default();

        private static Color[] Default()
        {
            Color[] colors = new Color[256];
            colors[162] = Color.Yellow;
            colors[163] = Color.DarkRed;
            colors[164] = Color.Red;
            colors[165] = Color.Magenta;
            colors[166] = Color.DimGray;
            colors[167] = Color.SteelBlue;
            return colors;
        }
    }

    /// <summary>
    /// One item for each palette index, made from the current palette.
    /// </summary>
    public abstract class PaletteSet<T> : IDisposable where T : IDisposable
    {
        private int[] _PaletteIndexes;
        private T[] _Items;

        protected PaletteSet(int[] paletteIndexes)
        {
            _PaletteIndexes = paletteIndexes;
        }

        public T this[int i]
        {
            get
            {
                return _Items[i];
            }
        }

        protected void Create(Func<Color, T> make)
        {
            Dispose();
            _Items = Array.ConvertAll(_PaletteIndexes, i => make(Palette.Current[i]));
        }

        public void Dispose()
        {
            if(_Items != null)
            {
                foreach(T item in _Items)
                    item.Dispose();
                _Items = null;
            }
        }
    }

    public class BrushSet : PaletteSet<Brush>
    {
        public BrushSet(int[] paletteIndexes) : base(paletteIndexes) { }

        public void CreateBrushes()
        {
            Create(c => new SolidBrush(c));
        }
    }

    public class PenSet : PaletteSet<Pen>
    {
        public PenSet(int[] paletteIndexes) : base(paletteIndexes) { }

        public void CreatePens()
        {
            Create(c => new Pen(c, 1));
        }
    }
}
