// DataCursorItems2D / DataCursorItems3D (DataCursorItemsPolar/DataCursorItemsSmith are in
// DataCursor/DataCursorItemsPolar.cs); DataCursor3D keeps its per-frame label state in DataCursorItems3D.
using System;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Stores temporary data cursor variables.
    /// 
    /// Contains closest series, series coordinates and remote orthogonal axis coordinates (end).
    /// </summary>
    internal class DataCursorItems2D
    {
        internal ChartNode ClosestItem;
        internal string StrXLabel;
        internal string StrYLabel;
        internal string StrTag;
        internal DrawData XLabelDD;
        internal DrawData YLabelDD;
        internal DrawData XLabelBorderDD;
        internal DrawData YLabelBorderDD;

        internal RectangleRD RectXLabel;
        internal RectangleRD RectYLabel;

        internal ColorRD LabelColor;

        internal ElvaRo.RenderingDefinitions.PointFloat[] XLabelBorderTriangle;
        internal ElvaRo.RenderingDefinitions.PointFloat[] YLabelBorderTriangle;
        internal ElvaRo.RenderingDefinitions.PointFloat[] XLabelFillTriangle;
        internal ElvaRo.RenderingDefinitions.PointFloat[] YLabelFillTriangle;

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
            // The fixed-size point buffers are allocated once and reused for the label shapes.
            XLabelBorderTriangle = new ElvaRo.RenderingDefinitions.PointFloat[12];
            YLabelBorderTriangle = new ElvaRo.RenderingDefinitions.PointFloat[12];
            XLabelFillTriangle = new ElvaRo.RenderingDefinitions.PointFloat[9];
            YLabelFillTriangle = new ElvaRo.RenderingDefinitions.PointFloat[9];
        }

        /// <summary>
        /// The label draw data fields are nulled after disposal, so calling Dispose again does not
        /// dispose them twice.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (XLabelDD != null)
                    XLabelDD.Dispose();
                if (YLabelDD != null)
                    YLabelDD.Dispose();
                if (XLabelBorderDD != null)
                    XLabelBorderDD.Dispose();
                if (YLabelBorderDD != null)
                    YLabelBorderDD.Dispose();
            }
            // These fields are cleared even when disposing is false, which drops the references
            // without disposing them.
            XLabelDD = null;
            YLabelDD = null;
            XLabelBorderDD = null;
            YLabelBorderDD = null;
        }

    }
    
    /// <summary>
    /// Stores temporary data cursor variables.
    /// 
    /// Contains closest series, series coordinates, remote orthogonal axes coordinates (end)...
    /// </summary>
    internal class DataCursorItems3D : DataCursorItems2D
    {
        internal PointDouble3D ClosestDataPoint;
        internal string StrZLabel;
        internal DrawData ZLabelDD;
        internal DrawData ZLabelBorderDD;

        internal RectangleRD RectZLabel;

        /// <summary>
        /// These 3D arrays hide the inherited 2D arrays of the same names. The base constructor
        /// still allocates the 2D ones. The border triangles are not allocated here and stay null
        /// until assigned.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] XLabelBorderTriangle;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] XLabelFillTriangle;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] YLabelBorderTriangle;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] YLabelFillTriangle;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] ZLabelBorderTriangle;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] ZLabelFillTriangle;


        public DataCursorItems3D() : base()
        {
            StrZLabel = "";
            ZLabelDD = null;
            ZLabelBorderDD = null;
            RectZLabel = new RectangleRD();
            XLabelFillTriangle = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
            YLabelFillTriangle = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
            ZLabelFillTriangle = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
        }

        /// <summary>
        /// Z label draw data is released first, then the base class releases the X and Y items.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ZLabelDD != null)
                    ZLabelDD.Dispose();
                if (ZLabelBorderDD != null)
                    ZLabelBorderDD.Dispose();
            }
            ZLabelDD = null;
            ZLabelBorderDD = null;
            base.Dispose(disposing);
        }
    }
}
