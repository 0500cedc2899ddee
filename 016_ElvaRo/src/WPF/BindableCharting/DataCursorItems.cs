/*
 * Holds the data cursor's per-label state: the closest chart node, the label strings, the label
 * rectangles and colour, the triangle point buffers and the DrawData objects for the labels and
 * their borders. DataCursorItems3D extends it with a Z label and 3D point buffers. Disposal runs
 * from the derived class to the base, so each DrawData field is released.
 */
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// This class holds the DataCursor's DrawData, dimensions of the labels and the label strings.
    /// </summary>
    internal class DataCursorItems2D
    {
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
        /// Label strings start empty and rectangles are allocated, while the four DrawData
        /// references start null.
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
            // Border arrays hold 12 points and fill arrays hold 9, and these lengths are fixed.
            XLabelBorderTriangle = new PointFloat[12];
            YLabelBorderTriangle = new PointFloat[12];
            XLabelFillTriangle = new PointFloat[9];
            YLabelFillTriangle = new PointFloat[9];

        }
        /// <summary>
        /// After the first call, Dispose(Boolean) has nulled every DrawData reference, so a
        /// repeated call disposes nothing twice.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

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
            // References are nulled even when disposing is false, but then they are not disposed.
            XLabelDD = null;
            YLabelDD = null;
            XLabelBorderDD = null;
            YLabelBorderDD = null;
        }
    }

    internal class DataCursorItems3D : DataCursorItems2D
    {
        internal PointDouble3D ClosestDataPoint;
        internal String StrZLabel;
        internal DrawData ZLabelDD;
        internal DrawData ZLabelBorderDD;
        internal RectangleRD RectZLabel;
        /// <summary>
        /// These fields hide the base arrays of the same names: code using a DataCursorItems3D
        /// reference reaches these, while a DataCursorItems2D reference reaches the base arrays.
        /// </summary>
        internal PointFloat3D[] XLabelBorderTriangle;
        internal PointFloat3D[] XLabelFillTriangle;
        internal PointFloat3D[] YLabelBorderTriangle;
        internal PointFloat3D[] YLabelFillTriangle;
        internal PointFloat3D[] ZLabelBorderTriangle;
        internal PointFloat3D[] ZLabelFillTriangle;

        /// <summary>
        /// The base constructor runs first, so the 2D arrays also exist. Only the three 3D fill
        /// arrays of 3 points are allocated here, and the 3D border arrays stay null until
        /// assigned.
        /// </summary>
        public DataCursorItems3D()
        {
            StrZLabel = "";
            ZLabelDD = null;
            ZLabelBorderDD = null;
            RectZLabel = new RectangleRD();

            XLabelFillTriangle = new PointFloat3D[3];
            YLabelFillTriangle = new PointFloat3D[3];
            ZLabelFillTriangle = new PointFloat3D[3];

        }

        /// <summary>
        /// Disposes the Z label DrawData, then calls the base, which handles the X and Y ones.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (ZLabelDD != null)
                {
                    ZLabelDD.Dispose();
                }
                if (ZLabelBorderDD != null)
                {
                    ZLabelBorderDD.Dispose();
                }
            }
            ZLabelDD = null;
            ZLabelBorderDD = null;
            base.Dispose(disposing);
        }

    }
}
