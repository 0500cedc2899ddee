// DataCursorItems2D: the 2D data cursor items (DataCursorXY writes 9-point fill arrays). The label frame points are the
// engine's points (PointFloat below).
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

    /// <summary>
    /// This class holds the DataCursor's DrawData, dimensions of the labels and the label strings.
    /// </summary>
    internal class DataCursorItems2D
    {
        /// <summary>
        /// Holds the chart node the cursor currently points at; null until one is found.
        /// </summary>
        internal ChartNode ClosestItem;
        internal String StrXLabel;
        internal String StrYLabel;
        internal String StrTag;
        internal DrawData XLabelDD;
        internal DrawData YLabelDD;
        internal DrawData XLabelBorderDD;
        internal DrawData YLabelBorderDD;
        internal RectangleRD RectXLabel;
        internal RectangleRD RectYLabel;
        internal ColorRD LabelColor;
        internal PointFloat[] XLabelBorderTriangle;
        internal PointFloat[] YLabelBorderTriangle;
        internal PointFloat[] XLabelFillTriangle;
        internal PointFloat[] YLabelFillTriangle;

        /// <summary>
        /// Strings start empty and draw data starts null, so label drawing can skip anything not
        /// yet built.
        /// </summary>
        public DataCursorItems2D()
        {
            ClosestItem = null;
            StrXLabel = "";
            StrYLabel = "";
            StrTag = "";
            XLabelDD = null;
            YLabelDD = null;
            XLabelBorderDD = null;
            YLabelBorderDD = null;
            RectXLabel = new RectangleRD();
            RectYLabel = new RectangleRD();
            LabelColor = ColorRD.White;
            // Border triangles take 12 points and fill triangles 9; code that writes into them
            // must stay within these lengths.
            XLabelBorderTriangle = new PointFloat[12];
            YLabelBorderTriangle = new PointFloat[12];
            XLabelFillTriangle = new PointFloat[9];
            YLabelFillTriangle = new PointFloat[9];

        }
        /// <summary>
        /// Finalization is suppressed before the disposing pass, and the draw data is disposed here
        /// rather than by a finalizer.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Each draw data field is disposed only when set, then nulled, so a second call finds
        /// nothing left to dispose.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (XLabelDD != null)
                {
                    XLabelDD.Dispose();
                }
                if (YLabelDD != null)
                {
                    YLabelDD.Dispose();
                }
                if (XLabelBorderDD != null)
                {
                    XLabelBorderDD.Dispose();
                }
                if (YLabelBorderDD != null)
                {
                    YLabelBorderDD.Dispose();
                }
            }
            XLabelDD = null;
            YLabelDD = null;
            XLabelBorderDD = null;
            YLabelBorderDD = null;
        }
    }
}
