using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Windows.Media;
using System.Drawing;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using System.Collections.Concurrent;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Object that prepared for selection hit
    /// </summary>
    internal class HitObject
    {
        public HitObject()
        {
            // The direction arrays have fixed sizes: 12 points north and south, 9 points east and
            // west.
            this.m_Node = null;
            this.m_text = "";
            this.m_text2 = "";
            this.m_text3 = "";
            this.m_render = null;
            this.m_render2 = null;
            this.m_render3 = null;
            this.m_render4 = null;
            this.m_Rect = new RectangleRD();
            this.m_Rect2 = new RectangleRD();
            this.m_Color = ColorRD.White;
            this.m_pNorth = new ElvaRo.RenderingDefinitions.PointFloat[12];
            this.m_pSouth = new ElvaRo.RenderingDefinitions.PointFloat[12];
            this.m_pEast = new ElvaRo.RenderingDefinitions.PointFloat[9];
            this.m_pWest = new ElvaRo.RenderingDefinitions.PointFloat[9];
        }

        /// <summary>
        /// Render geometry object
        /// </summary>
        internal IRenderObject m_render;

        /// <summary>
        /// Render geometry object
        /// </summary>
        internal IRenderObject m_render2;

        /// <summary>
        /// Render geometry object
        /// </summary>
        internal IRenderObject m_render3;

        /// <summary>
        /// Render geometry object
        /// </summary>
        internal IRenderObject m_render4;

        /// <summary>
        /// Color of selection color
        /// </summary>
        internal ColorRD m_Color;

        /// <summary>
        /// Rectangle of selection outline (main) rectangle
        /// </summary>
        internal RectangleRD m_Rect;

        /// <summary>
        /// 1/8 rectangle sizes
        /// </summary>
        internal RectangleRD m_Rect2;

        internal ChartNode m_Node;
        internal string m_text;
        internal string m_text2;
        internal string m_text3;

        internal ElvaRo.RenderingDefinitions.PointFloat[] m_pNorth;
        internal ElvaRo.RenderingDefinitions.PointFloat[] m_pSouth;
        internal ElvaRo.RenderingDefinitions.PointFloat[] m_pEast;
        internal ElvaRo.RenderingDefinitions.PointFloat[] m_pWest;

        /// <summary>
        /// Redundant dispose function..
        /// </summary>
        public void Dispose()
        {
            // No finalizer is declared here, so SuppressFinalize has no effect. The object is not
            // IDisposable, so callers must invoke Dispose explicitly.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Dispose selection objects
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The render fields are nulled even when disposing is false, so a later Dispose call
            // does not dispose them twice.
            if(disposing)
            {
                if(m_render != null)
                {
                    m_render.Dispose();
                }

                if(m_render2 != null)
                {
                    m_render2.Dispose();
                }

                if(m_render3 != null)
                {
                    m_render3.Dispose();
                }
                if(m_render4 != null)
                {
                    m_render4.Dispose();
                }
            }
            m_render = null;
            m_render2 = null;
            m_render3 = null;
            m_render4 = null;
        }
    }

    /// <summary>
    /// The new fields hide the 2D arrays in the base class. Base code still sees the 2D arrays, and
    /// this class's 3D arrays have separate sizes.
    /// </summary>
    internal class HitObject3D : HitObject
    {
        public HitObject3D()
            :base()
        {
            // This sets the hiding m_text field, not the base class's m_text.
            this.m_text = "";
            this.m_render3D = null;
            this.m_render3D2 = null;
            this.m_Rect3D = new RectangleRD();
            this.m_pEast = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
            // m_pNorth, m_pSouth and m_pUp are not allocated here and stay null.
            this.m_pWest = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
            this.m_pDown = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
        }

        /// <summary>
        /// Position of this object in 3D model coordinates
        /// </summary>
        internal PointDouble3D m_PositionsInWorldCoordinates;

        /// <summary>
        /// Selection object text
        /// </summary>
        internal string m_text;

        /// <summary>
        /// Render geometry object
        /// </summary>
        internal IRenderObject m_render3D;

        /// <summary>
        /// Render geometry object
        /// </summary>
        internal IRenderObject m_render3D2;

        internal RectangleRD m_Rect3D;

        new internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_pNorth;
        new internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_pSouth;
        new internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_pEast;
        new internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_pWest;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_pUp;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_pDown;

        /// <summary>
        /// Dispose selection objects
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The 3D render objects are released first, and then the base class releases its own
            // four.
            if(disposing)
            {
                if(m_render3D != null)
                {
                    m_render3D.Dispose();
                }
                if(m_render3D2 != null)
                {
                    m_render3D2.Dispose();
                }
            }
            m_render3D = null;
            m_render3D2 = null;

            base.Dispose(disposing);
        }
    }

    internal class HitObjectAxis : HitObject
    {
        /// <summary>
        /// Position of this object in 3D model coordinates
        /// </summary>
        internal PointDouble3D m_PositionsInWorldCoordinates;

        public HitObjectAxis()
        {
        }

        /// <summary>
        /// Dispose selection objects
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }


    internal class ScrollScaleHitObject : HitObject
    {

        public ScrollScaleHitObject()
        {
        }

        /// <summary>
        /// Position of this object in 3D model coordinates
        /// </summary>
        internal PointDouble3D m_PositionsInWorldCoordinates;

        /// <summary>
        /// Dispose selection objects
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
