/*
 * Builds 3D waterfall geometry from the inherited m_data grid, where dimension 0 indexes X columns
 * and dimension 1 indexes Z bins. rbmkd pairs each data point, the lead point at its own Y, with a
 * flat copy dropped to m_dBaseLevel. It converts both grids to world coordinates through the
 * parent View3D and passes them, with fill, wireframe, lighting and contour settings, to the chart
 * renderer's MakeWaterfallSeriesDrawData3D. The wireframe and contour overrides turn the two style
 * enums into booleans, some of which feed that same call. findSurfacePointCoordinates returns the
 * same flat and lead pairs for one column and its next neighbour. Property setters store a value
 * and raise OnPropertyChanged with a numeric code.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Series3D
{
    /// <summary>
    /// Waterfall series.
    /// </summary>
    [Serializable()]
    [Description("Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the strips can be freely bent, in X and Z directions.")]
    public class WaterfallSeries3D : SurfaceSeries3DBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool rbofr;

        /// <summary>
        /// Base level of the waterfall area.
        /// </summary>
        internal double m_dBaseLevel;

        /// <summary>
        /// Contour line style.
        /// </summary>
        internal WaterfallContourLineType m_contourLineStyle = WaterfallContourLineType.FastColorZones;

        /// <summary>
        /// The chosen wireframe style, affects rendering method.
        /// </summary>
        internal WaterfallWireframeType m_wireframeStyle = WaterfallWireframeType.WireframePalettedByY;

		#region Constructors & Destructors

		/// <summary>
        /// Constructor.
        /// </summary>
		public WaterfallSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
		{
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        public WaterfallSeries3D(ElvaRo.WPF.Charting.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
		{
		}

        #endregion Constructors & Destructors

        #region Other Functionality

        /// <summary>
        /// Adds no disposal steps of its own; all release work for the series runs in the base
        /// implementation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Inits palette with constructor settings.
        /// </summary>
        protected override void CreatePalette()
        {
            // The base call runs first, so the Gradient type is applied on top of whatever palette
            // the base created.
            base.CreatePalette();

            // Initialize palette with necessary values to have linear series.
            this.m_palette.m_type = PaletteType.Gradient;
        }
        
        /// <summary>
        /// Inits title with constructor settings.
        /// </summary>
        protected override void CreateTitle()
        {
            // m_title exists once the base call returns, and the text set here is what
            // GetDescriptionText later returns.
            base.CreateTitle();

            // Initialize title.
            this.m_title.m_strTitleText = "Waterfall";
        }

        /// <summary>
        /// Inits wireframe offset.
        /// </summary>
        protected override void CreateWireframeOffset()
        {
            // The base creates the offset object; the values set afterwards are what rbmkd narrows
            // to a Vector3 and hands to the renderer.
            base.CreateWireframeOffset();
            // Initialize with default value.
            this.m_wireframeOffset.SetValues(0.0, 0.0, -0.10f);
        }

        /// <summary>
        /// True for exactly four wireframe styles; any other WaterfallWireframeType value yields
        /// false, and rbmkd passes the result to the renderer.
        /// </summary>
        internal override bool surfaceHasWireframe()
        {
            if (this.m_wireframeStyle == WaterfallWireframeType.Wireframe ||
                this.m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY ||
                this.m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored ||
                this.m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the node from the view's waterfall list only when the series is flagged as
        /// disposed by its owner and the parent and chart both exist.
        /// </summary>
        internal override void rbriy(ChartNode node)
        {
            if (this.m_bIsDisposedByOwner && this.m_Parent != null && this.m_Parent.Chart != null)
            {
                if (this.m_Parent.Chart.m_view3D.m_listWaterfallSeries3D != null)
                {
                    // The cast requires node to be a WaterfallSeries3D; any other node type throws
                    // InvalidCastException here.
                    this.m_Parent.Chart.m_view3D.m_listWaterfallSeries3D.Remove((WaterfallSeries3D)node);
                }
            }
        }

        /// <summary>
        /// WireframeSourcePointColored is also one of the four styles accepted by
        /// surfaceHasWireframe, so whenever this returns true that method does too.
        /// </summary>
        internal override bool surepeHasWireframeDotSourcePointColored()
        {
            //should draw wireframes based on source point color?
            if (this.m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
                return true;
            return false;
        }

        /// <summary>
        /// Only the two Fast styles count as contour lines on; with the default FastColorZones,
        /// contours are on for a new series.
        /// </summary>
        internal override bool isContourLinesOn()
        {
            return (this.m_contourLineStyle == WaterfallContourLineType.FastColorZones ||
                    this.m_contourLineStyle == WaterfallContourLineType.FastPalettedZones);
        }

        /// <summary>
        /// True only for FastPalettedZones, so a true result here always implies isContourLinesOn
        /// is true as well.
        /// </summary>
        internal override bool usesPaletteForContourLinesNonFast()
        {
            return (this.m_contourLineStyle == WaterfallContourLineType.FastPalettedZones);
        }

        internal override void rbmkd()
        {
            // Runs before every early return below, so a series with no chart or no data ends up
            // with its previous static buffers released.
            this.DisposeStaticBuffers(true, true, true);

            if (m_Chart == null)
                return;

            // If any of the three axes is missing, the series is reattached to the chart's View3D
            // before any geometry is built.
            if (m_axisX == null || m_axisY == null || m_axisZ == null)
                this.SetNewParent(this.m_Chart.m_view3D);

            //create the triangle buffer for the waterfall chart.
            if (this.m_data == null || this.m_data.GetLength(0) == 0 || this.m_data.GetLength(1) == 0)
                return;

            int nbPosBinsX = 0;
            int nbPosBinsZ = 0;

            //compute the result buffer size
            nbPosBinsX = this.m_data.GetLength(0);
            // Dimension 0 is the X column count and dimension 1 the Z bin count, matching the [ix,
            // iz] indexing used throughout.
            nbPosBinsZ = this.m_data.GetLength(1);

            //clear old min max value calculation flags
            this.m_bMinMaxCalculated = false;

            // get the number of "flat series" = XZ plates
            int numberOfSeries = nbPosBinsX - 1;
            // Strips are built between consecutive X columns, so a 5 by 20 grid gives 4 strips of
            // 20 Z bins each, while a single X column gives 0 and returns without building
            // anything.
            if (numberOfSeries < 1)
                return;

            // The parent must be a View3D; with any other parent the as-cast gives null and the
            // next call cannot run.
            Views.View3D.View3D me = this.m_Parent as Views.View3D.View3D;

            var surfRaw = me.Convert2DSurfaceTo3DWorldCoords(m_data, this); // has desired color values
          
            // surfFlat keeps each point's X and Z but fixes Y at the base level, so with BaseLevel
            // 0 a point (2, 7.5, 3) yields flat (2, 0, 3) next to lead (2, 7.5, 3).
            var surfFlat = new SurfacePoint[nbPosBinsX, nbPosBinsZ];
            var surfRendering = new PointDouble3DColored[nbPosBinsX, nbPosBinsZ];

            // Each cell is written independently, so the Z-outer, X-inner loop order does not
            // affect the result.
            for (int iz = 0; iz < nbPosBinsZ; iz++)
            {
                for (int ix = 0; ix < nbPosBinsX; ix++)
                {
                    var pt = m_data[ix, iz];

                    surfFlat[ix, iz].X = pt.X;
                    surfFlat[ix, iz].Y = m_dBaseLevel;
                    surfFlat[ix, iz].Z = pt.Z;

                    surfRendering[ix, iz].X = pt.X;
                    surfRendering[ix, iz].Y = pt.Y;  //lead point
                    surfRendering[ix, iz].Z = pt.Z;
                    // Color is stored as a packed ARGB integer, the same form used for the
                    // wireframe color passed to the renderer.
                    surfRendering[ix, iz].Color = pt.Color.ToArgb();
                }
            }

            // The flat grid goes through the same world conversion as surfRaw, so base and lead
            // points end up in one coordinate space.
            var flattened = me.Convert2DSurfaceTo3DWorldCoords(surfFlat, this);

            // The offset components are doubles and are narrowed to float because SharpDX.Vector3
            // holds single-precision values.
            var wireOffsetVec3 = new SharpDX.Vector3(
                (float)this.m_wireframeOffset.m_dX,
                (float)this.m_wireframeOffset.m_dY,
                (float)this.m_wireframeOffset.m_dZ);

            // The enum casts convert by numeric value, so each charting enum and its rendering
            // counterpart must keep the same member values; the buffers are passed by ref so the
            // renderer can replace them.
            this.m_Chart.m_rd.MakeWaterfallSeriesDrawData3D(ref this.rbofg, ref this.rbofn, ref this.rbofh,
                (RenderingEngineBase.SurfaceFillStyle)m_fillStyle, (ElvaRo.RenderingDefinitions.WaterfallWireframeType)this.m_wireframeStyle,
                this.surfaceHasWireframe(), this.surepeHasWireframeDotSourcePointColored(),
                 m_lineStyleWireframe.m_color.ToArgb(),
                (float)m_lineStyleWireframe.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleWireframe.m_enumPattern,
                m_lineStyleWireframe.m_iPatternScale, wireOffsetVec3,
                 (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyleWireframe.m_enumLineOptimization,
                 numberOfSeries, nbPosBinsZ,
                 ref surfRaw, ref flattened, ref surfRendering, this.m_dBaseLevel, this.rbogb, this.rbofr, this.m_bSuppressLighting,
                 ref this.rbofl, ref this.rbofm, ref this.rbofq);

            // rbmdm is cleared only after a successful build; every early return above leaves it
            // as it was.
            this.rbmdm = false;            
        }

        /// <summary>
        /// Returns title object text content.
        /// </summary>
        internal override string GetDescriptionText()
        {
            // A missing title gives an empty description instead of a null dereference.
            if (this.m_title == null)
            {
                return "";
            }
            return this.m_title.m_strTitleText;
        }

        /// <summary>
        /// ix must satisfy ix + 1 &lt; m_data.GetLength(0), so valid ix runs from 0 to
        /// numberOfSeries - 1, and iz must be a valid Z bin; otherwise the array access throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal override void findSurfacePointCoordinates(int ix, int iz,
            out double curFlatX, out double curFlatY, out double curFlatZ,
            out double curLeadX, out double curLeadY, out double curLeadZ,
            out double nextFlatX, out double nextFlatY, out double nextFlatZ,
            out double nextLeadX, out double nextLeadY, out double nextLeadZ,
            out double curFlatValue, out double curLeadValue,
            out double nextFlatValue, out double nextLeadValue)
        {
            //Get vertex positions and values at (x,z) and (x+1,z) 3D waterfall-points.

            double baseLevel = this.m_dBaseLevel;

            var curInd = this.m_data[ix + 0, iz + 0];
            var nextInd = this.m_data[ix + 1, iz + 0];

            // current flat
            curFlatX = curInd.X;
            // Flat and lead points share X and Z; they differ only in Y, which is the base level
            // for flat and the data Y for lead.
            curFlatY = baseLevel;
            curFlatZ = curInd.Z;

            // current lead
            curLeadX = curInd.X;
            curLeadY = curInd.Y;
            curLeadZ = curInd.Z;
            // The flat vertex takes the lead point's value, so a value-based coloring stays
            // constant along each vertical edge.
            curFlatValue = curLeadValue = curInd.Value;

            //next flat
            nextFlatX = nextInd.X;
            nextFlatY = baseLevel;
            nextFlatZ = nextInd.Z;

            //next lead
            nextLeadX = nextInd.X;
            nextLeadY = nextInd.Y;
            nextLeadZ = nextInd.Z;
            // For example, if m_data[2,5].Value is 40 and m_data[3,5].Value is 55, the current
            // flat and lead values are 40 and both next values are 55.
            nextFlatValue = nextLeadValue = nextInd.Value;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Returns an empty string regardless of state; the series' descriptive text comes from
            // GetDescriptionText instead.
            return "";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Define which side is lighted.
        /// </summary>
        [Description("Face side which is being lit.")]
        public LightedSide LightedSurface
        {
            set
            {
                // Front stores true and any other LightedSide value stores false, so the getter
                // reports Back for everything that is not Front.
                this.rbofr = (value == LightedSide.Front) ? true : false;
                // The code is 0x20 here and for BaseLevel, 0x40 for the contour and wireframe
                // types, and 0x60, the bitwise union of the two, for Fill.
                this.OnPropertyChanged(this, this, 0x00000020, "");
               }
            get 
            {
                return (this.rbofr == true) ? LightedSide.Front : LightedSide.Back;
            }
        }

        /// <summary>
        /// Base level (Y value).
        /// </summary>
        [Description("Base level (Y value).")]
        public double BaseLevel
        {
            set
            {
                // No range check is made; the new level takes effect at the next rbmkd and in
                // findSurfacePointCoordinates.
                this.m_dBaseLevel = value;
                this.OnPropertyChanged(this, this, 0x00000020, "");
            }
            get { return this.m_dBaseLevel; }
        }

        /// <summary>
        /// Contour line style.
        /// </summary>
        [Description("Contour line type.")]
        public WaterfallContourLineType ContourLineType
        {
            set
            {
                // Changing this alters what isContourLinesOn and usesPaletteForContourLinesNonFast
                // return.
                this.m_contourLineStyle = value;
                this.OnPropertyChanged(this, this, 0x00000040, "");    
            }
            get { return this.m_contourLineStyle; }
        }

        /// <summary>
        /// Wireframe style.
        /// If set to WaterfallWireframeType.Wireframe, use WireframeLineStyle to modify wireframe color.
        /// If set to something else, select wireframe colors using WaterfallStyle property.
        /// </summary>
        [Description("Wireframe style.")]
        public WaterfallWireframeType WireframeType
        {
            set
            {
                // Changing this alters what surfaceHasWireframe and
                // surepeHasWireframeDotSourcePointColored return, and rbmkd passes the style to
                // the renderer as well.
                this.m_wireframeStyle = value;
                this.OnPropertyChanged(this, this, 0x00000040, "");    
            }
            get { return this.m_wireframeStyle; }
        }

        /// <summary>
        /// Intensity fill type.
        /// </summary>
        [Description("Surface fill.")]
        public IntensityFillStyle Fill
        {
            get 
            { 
                // Both accessors pass through rbogl, and rbmkd later casts the stored m_fillStyle
                // to the renderer's SurfaceFillStyle.
                return rbogl(m_fillStyle); 
            }
            set
            {
                this.m_fillStyle = rbogl(value);
                this.OnPropertyChanged(this, this, 0x00000060, "");
            }
        }

        #endregion
    }
}
