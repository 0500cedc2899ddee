/*
 * Holds the geometry and drawing resources of one rendered shape. These are a primary point list
 * with parallel per-point colors, a secondary point list with its own lazily created color list, a
 * System.Drawing pen and brush, an optional image and a few numeric settings. Points arrive
 * through the rbhks and rbhkt overloads or through SetValues, which append or overwrite in place.
 * The shape treats its pen and brush as owned: replacing them disposes the old ones, Dispose
 * releases them, and Copy clones them.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows;

namespace ElvaRo.WPF.Charting.Primitives
{
    using PointFloat = global::ElvaRo.RenderingDefinitions.PointFloat;
    internal class tawab : global::ElvaRo.RenderingEngine.DrawData
    {
        /// <summary>
        /// Lists start with room for 100 entries and the pen and brush start black. Only the rbgur
        /// kind switches the pen to round line joins.
        /// </summary>
        public tawab(hsgym kind)
        {
            this.rbhkk = kind;
            this.rbhkh = new List<PointFloat>(100);
            this.rbhki = new List<PointFloat>(100);
            this.m_colors = new List<ColorRD>(100);
            this.rbhkl = new Pen(System.Drawing.Color.Black);
            this.rbhkm = new SolidBrush(System.Drawing.Color.Black);
            bool flag = kind == hsgym.rbgur;
            if (flag)
            {
                this.rbhkl.LineJoin = LineJoin.Round;
            }
        }

        /// <summary>
        /// Point and color lists are copied into new lists, and the pen, brush and image are
        /// cloned. The kind and the four scalar fields are copied by value.
        /// </summary>
        public override global::ElvaRo.RenderingEngine.DrawData Copy()
        {
            var cloneShape = new tawab(this.rbhkk);
            cloneShape.rbhkh.AddRange(this.rbhkh);
            cloneShape.rbhki.AddRange(this.rbhki);
            cloneShape.m_colors.AddRange(this.m_colors);
            bool flag = this.rbhkj != null;
            if (flag)
            {
                // The secondary color list stays null in the copy when it was never created in the
                // source.
                cloneShape.rbhkj = new List<ColorRD>(this.rbhkj);
            }
            bool flag2 = this.rbhkl != null;
            if (flag2)
            {
                cloneShape.rbhkl = (Pen)this.rbhkl.Clone();
            }
            bool flag3 = this.rbhkm != null;
            if (flag3)
            {
                cloneShape.rbhkm = (Brush)this.rbhkm.Clone();
            }
            bool flag4 = this.rbhkn != null;
            if (flag4)
            {
                cloneShape.rbhkn = (Image)this.rbhkn.Clone();
            }
            cloneShape.rbhko = this.rbhko;
            cloneShape.rbhkp = this.rbhkp;
            cloneShape.rbhkq = this.rbhkq;
            cloneShape.rbhkr = this.rbhkr;
            return cloneShape;
        }

        /// <summary>
        /// Resources are released only when disposing is true. tawae.rbhmm receives the shape
        /// before its brush and pen are disposed and nulled, and the base class runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            bool flag = disposing;
            if (flag)
            {
                tawae.rbhmm(this);
                bool flag2 = this.rbhkm != null;
                if (flag2)
                {
                    this.rbhkm.Dispose();
                    this.rbhkm = null;
                }
                bool flag3 = this.rbhkl != null;
                if (flag3)
                {
                    this.rbhkl.Dispose();
                    this.rbhkl = null;
                }
            }
            base.Dispose(disposing);
        }

        public void rbhks(IList<PointFloat> points)
        {
            this.rbhkh.AddRange(points);
        }

        /// <summary>
        /// Points and colors are appended independently, so the two lists stay index-aligned only
        /// if callers pass equal counts.
        /// </summary>
        public void rbhks(IList<PointFloat> points, IList<ColorRD> colors)
        {
            this.rbhkh.AddRange(points);
            this.m_colors.AddRange(colors);
        }

        /// <summary>
        /// Fills the secondary list. Its color list is created on first use, so it remains null for
        /// shapes that never call this.
        /// </summary>
        public void rbhkt(IList<PointFloat> points, IList<ColorRD> colors)
        {
            this.rbhki.AddRange(points);
            bool flag = this.rbhkj == null;
            if (flag)
            {
                this.rbhkj = new List<ColorRD>(100);
            }
            this.rbhkj.AddRange(colors);
        }

        internal void rbhks(PointFloat[] points)
        {
            this.rbhkh.AddRange(points);
        }

        internal void rbhks(PointFloat[] points, ColorRD[] colors)
        {
            this.rbhkh.AddRange(points);
            this.m_colors.AddRange(colors);
        }

        /// <summary>
        /// The loop runs over points.Length, so colors needs at least that many entries or indexing
        /// throws, and any extra colors are ignored. Both lists are built first and then appended
        /// in bulk.
        /// </summary>
        public void rbhks(PointFloat[] points, System.Drawing.Color[] colors)
        {
            int count = points.Length;
            List<PointFloat> pointList = new List<PointFloat>(count);
            List<ColorRD> colorList = new List<ColorRD>(count);
            for (int i = 0; i < count; i++)
            {
                pointList.Add(new PointFloat(points[i].X, points[i].Y));
                colorList.Add(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(colors[i]));
            }
            this.rbhkh.AddRange(pointList);
            this.m_colors.AddRange(colorList);
        }

        public void rbhks(System.Drawing.PointF[] points)
        {
            int count = points.Length;
            List<PointFloat> pointList = new List<PointFloat>(count);
            for (int i = 0; i < count; i++)
            {
                pointList.Add(new PointFloat(points[i].X, points[i].Y));
            }
            this.rbhkh.AddRange(pointList);
        }

        public void rbhks(System.Drawing.PointF[] points, System.Drawing.Color[] colors)
        {
            int count = points.Length;
            List<PointFloat> pointList = new List<PointFloat>(count);
            List<ColorRD> colorList = new List<ColorRD>(count);
            for (int i = 0; i < count; i++)
            {
                pointList.Add(new PointFloat(points[i].X, points[i].Y));
                colorList.Add(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(colors[i]));
            }
            this.rbhkh.AddRange(pointList);
            this.m_colors.AddRange(colorList);
        }

        /// <summary>
        /// Takes ownership of the given pen. The previous pen is disposed unless it is the same
        /// instance, so passing the current pen again keeps it alive.
        /// </summary>
        public void rbhku(Pen pen)
        {
            bool flag = this.rbhkl != null && this.rbhkl != pen;
            if (flag)
            {
                this.rbhkl.Dispose();
            }
            this.rbhkl = pen;
        }

        /// <summary>
        /// Applies the same ownership rule as rbhku, this time to the brush.
        /// </summary>
        public void rbhkv(Brush brush)
        {
            bool flag = this.rbhkm != null && this.rbhkm != brush;
            if (flag)
            {
                this.rbhkm.Dispose();
            }
            this.rbhkm = brush;
        }

        /// <summary>
        /// Setting List.Capacity below Count throws, so a list longer than capacity is cleared
        /// first. For example, 80 points with capacity 50 are discarded and the capacity becomes
        /// 50, while 30 points with capacity 50 are kept. The secondary lists are not touched.
        /// </summary>
        public void rbhkw(int capacity)
        {
            bool flag = this.rbhkh.Count > capacity;
            if (flag)
            {
                this.rbhkh.Clear();
            }
            bool flag2 = this.m_colors.Count > capacity;
            if (flag2)
            {
                this.m_colors.Clear();
            }
            this.rbhkh.Capacity = capacity;
            this.m_colors.Capacity = capacity;
        }

        /// <summary>
        /// Writes a point and a color at index, padding both lists with default values when index
        /// lies past the end. With 2 points and index 5, three defaults fill indices 2 to 4 and the
        /// point is appended at 5. With 7 points and index 3, entry 3 is overwritten. A negative
        /// index reaches the indexer and throws.
        /// </summary>
        public void SetValues(int index, PointFloat point, ColorRD color = default(ColorRD))
        {
            while (this.rbhkh.Count < index)
            {
                this.rbhkh.Add(default(PointFloat));
            }
            while (this.m_colors.Count < index)
            {
                this.m_colors.Add(default(ColorRD));
            }
            bool flag = this.rbhkh.Count == index;
            if (flag)
            {
                this.rbhkh.Add(point);
            }
            else
            {
                this.rbhkh[index] = point;
            }
            bool flag2 = this.m_colors.Count == index;
            if (flag2)
            {
                this.m_colors.Add(color);
            }
            else
            {
                this.m_colors[index] = color;
            }
        }

        /// <summary>
        /// Primary points; m_colors holds their colors at matching indices.
        /// </summary>
        internal List<PointFloat> rbhkh;

        /// <summary>
        /// Secondary points filled by rbhkt, whose colors go into rbhkj.
        /// </summary>
        internal List<PointFloat> rbhki;

        internal List<ColorRD> m_colors;

        internal List<ColorRD> rbhkj;

        internal hsgym rbhkk;

        internal Pen rbhkl;

        internal Brush rbhkm;

        internal Image rbhkn;

        internal float rbhko;

        internal int rbhkr;

        /// <summary>
        /// rbhkp and rbhkq default to 1, while rbhko and rbhkr default to zero.
        /// </summary>
        internal float rbhkp = 1f;

        internal float rbhkq = 1f;

        /// <summary>
        /// Shape kinds. The constructor treats only rbgur specially, and the derived classes in
        /// this document use rbguq.
        /// </summary>
        internal enum hsgym
        {
            rbgup,
            rbhkx,
            rbhky,
            rbguq,
            rbgur,
            rbgus,
            rbhkz,
            rbhla,
            rbhlb,
            rbekd,
            rbgtf
        }
    }
}
