/*
 * Defines a surface mesh series that keeps a grid of SurfacePoint cells in m_data, indexed [x][z],
 * and draws it with selectable fill, wireframe, contour lines, shading and lit side. Each
 * dependency property has a static change callback that copies the new value into a backing field.
 * When that value differs from the field, the callback asks the chart to redraw through
 * InvalidateChart with a draw-flag mask. The internal Is... overrides answer style questions from
 * those fields alone. InsertColumnBack and InsertRowBack scroll the grid by one column or row,
 * write new points at the far edge, mark cached data dirty and redraw at once if the chart
 * reference is valid.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Linq;
using System.Windows;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.EventMarkers;

using ElvaRo.WPF.BindableCharting.Series3D;

using ElvaRo.WPF.BindableCharting.Titles;
using System.Windows.Threading;









using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting;


namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// Surface mesh series.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Surface mesh series.")]
    public class SurfaceMeshSeries3D : SurfaceSeries3DBase
    {

        /// <summary>
        /// Mirrors ContourLineType; its initial value equals that property's registered default, so
        /// the contour predicates agree with the property before any change callback has run.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
        /// <summary>
        /// Mirrors SmoothShading; it starts true to match the registered default of that dependency
        /// property.
        /// </summary>
        internal bool m_bSmoothShading = true;

        #region Class constructors
        /// <summary>
        /// Constructor for SurfaceMeshSeries3D.
        /// </summary>
        public SurfaceMeshSeries3D()
            : base(null, (Axis3DBinding.Primary), (Axis3DBinding.Primary), (Axis3DBinding.Primary))
        {
            // Runs after the base constructor, so base fields such as m_title and m_bitmapFill are
            // already in place when Construct uses them.
            Construct();
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public SurfaceMeshSeries3D(ElvaRo.WPF.BindableCharting.Views.View3D.View3D owner,
                                   Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner,  xAxis, yAxis,  zAxis)
        {
                // Shares the same setup as the parameterless constructor, so both ways of creating
                // the series end with the same title and bitmap fill state.
                Construct();
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">
        /// Value "True" means that this method is called from the Dispose method.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Releases nothing of its own; all cleanup is left to the base class.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Common constructor method.
        /// </summary>
        private void Construct()
        {
            m_title.m_strTitleText = "Surface mesh";
            
            // SetCurrentValue pushes the existing fill into the property without replacing a
            // binding. If the callback runs, it finds the field already equal and returns without
            // redrawing.
            SetCurrentValue(BitmapFillProperty, m_bitmapFill);

         
            // Keeps the title's Text dependency property equal to the field, so readers of either
            // one see the same string.
            m_title.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.TextProperty, m_title.m_strTitleText);
        }
        #endregion
        #region Protected methods
        /// <summary>
        /// Used by BitmapFillChanged. A non-null fill gets this series set as owner of its
        /// sub-nodes, while null simply clears the fill.
        /// </summary>
        private void SetBitmapFill(BitmapFill3D value)
        {
            m_bitmapFill = value;

            if (m_bitmapFill != null)
            {
                m_bitmapFill.SetSubNodeOwners(this);
            }
        }

        #endregion

        /// <summary>
        /// The field is updated only by SmoothShadingChanged, so this reflects the last value that
        /// differed from the field.
        /// </summary>
        internal override bool IsSmoothShading()
        {
            return this.m_bSmoothShading;
        }

        /// <summary>
        /// Four wireframe styles count as line wireframes: plain, paletted by Y, source-point
        /// colored and paletted by value. Dot styles are tested separately.
        /// </summary>
        internal override bool IsRegularWireframeStyle()
        {
            return m_wireframeType == SurfaceWireframeType3D.Wireframe || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY || m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue;
        }

        /// <summary>
        /// This test cuts across both groups, taking the line variant and the dot variant of
        /// source-point coloring.
        /// </summary>
        internal override bool IsWireframeSourcePointColoring()
        {
            return m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored;
        }


        /// <summary>
        /// The dot counterparts of the four line styles tested in IsRegularWireframeStyle.
        /// </summary>
        internal override bool IsDottedWireframeStyle()
        {
            return m_wireframeType == SurfaceWireframeType3D.Dots || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue;
        }


        /// <summary>
        /// Only the two fast zone types qualify; these never count as regular contour lines.
        /// </summary>
        internal override bool IsFastContourZoneLines()
        {
            return m_contourLineType == ContourLineType3D.FastColorZones || m_contourLineType == ContourLineType3D.FastPalettedZones;

        }

        /// <summary>
        /// These are the four line-based contour types, colored or paletted, by Y or by value.
        /// </summary>
        internal override bool IsRegularContourLines()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY || m_contourLineType == ContourLineType3D.PalettedLineByY || m_contourLineType == ContourLineType3D.ColorLineByValue || m_contourLineType == ContourLineType3D.PalettedLineByValue;

        }

        /// <summary>
        /// A subset of IsRegularContourLines, keeping only the two types keyed on Y.
        /// </summary>
        internal override bool IsRegularContourLinesBasedOnY()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY || m_contourLineType == ContourLineType3D.PalettedLineByY;
        }

        /// <summary>
        /// Paletted types span both families: the fast paletted zones and the two paletted line
        /// types.
        /// </summary>
        internal override bool IsPalettedContourLines()
        {
            return m_contourLineType == ContourLineType3D.FastPalettedZones || m_contourLineType == ContourLineType3D.PalettedLineByY || m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }



        /// <summary>
        /// Insert column to back.
        /// </summary>
        /// <param name="columnPoints">Column values for new column.</param>
        /// <returns></returns>
        public bool InsertColumnBack(SurfacePoint[] columnPoints)
        {
            // Without a grid nothing is shifted and no redraw is requested. columnPoints must be
            // non-null, since its Length is read below.
            if (m_data == null)
            {
                return false;
            }
            
            // Sizes come from the stored grid dimensions, not from columnPoints. The grid shape
            // never changes; one column is dropped and one is replaced.
            int xSize = m_iSizeX;
            int zSize = m_iSizeZ;
            int length = columnPoints.Length;
            // Extra input points beyond the column height are ignored. With fewer points, the
            // unwritten tail of the last column keeps its previous values, which the shift has
            // also copied one column left.
            if (zSize < length)
            {
                length = zSize;
            }

            // Scrolls toward x = 0, dropping column 0. Example with xSize 3: columns c0, c1, c2
            // become c1, c2, c2, and then the last column is overwritten.
            for (int x = 0; x < (xSize - 1); x++)
            {
                for (int z = 0; z < zSize; z ++)
                {
                    m_data[x][z] = m_data[x + 1][z];
                }
            }
            for (int z = 0; z < length; z++)
            {
                m_data[xSize - 1][z] = columnPoints[z];
            }
            // Reassigns the same grid to the Data dependency property without replacing a binding
            // on it.
            SetCurrentValue(DataProperty, m_data);
            // Clearing these two flags makes the next draw recompute the data range and rebuild
            // drawing data from the changed grid.
            m_bMinMaxCalculated = false;
            m_bIsDrawDataDirty = true;
            // The redraw happens only when the chart reference is valid; otherwise the dirty flags
            // wait for a later draw.
            if (m_chart.IsValidRef(false))
            {
                m_chart.DrawChart();
            }

            // Returns true even when columnPoints is empty, because the shift has still happened.
            return true;
        }

        
        /// <summary>
        /// Insert row to back.
        /// </summary>
        /// <param name="rowPoints">Row values for new rows.</param>
        /// <returns></returns>
        public bool InsertRowBack(SurfacePoint[] rowPoints)
        {
            // Same guard and precondition as InsertColumnBack: with no grid nothing happens, and
            // rowPoints must be non-null.
            if (m_data == null)
            {
                return false;
            }
            
            int xSize = m_iSizeX;
            int zSize = m_iSizeZ;
            int length = rowPoints.Length;
            // Caps the write at the row width. Shorter input leaves the tail of row zSize-1
            // holding the values it had before.
            if (xSize < length)
            {
                length = xSize;
            }

            if (m_data != null)
            {
                // Scrolls toward z = 0, dropping row 0. Example with zSize 3: rows r0, r1, r2
                // become r1, r2, r2 before the last row is written.
                for (int z = 0; z < (zSize - 1); z++)
                {
                    for (int x = 0; x < xSize; x++)
                    {
                        m_data[x][z] = m_data[x][z + 1];
                    }
                }
                for (int x = 0; x < length; x++)
                {
                    m_data[x][zSize - 1] = rowPoints[x];
                }
                // As in InsertColumnBack, the modified grid is written back to the Data property.
                SetCurrentValue(DataProperty, m_data);
            }
            m_bMinMaxCalculated = false;
            m_bIsDrawDataDirty = true;
            if (m_chart.IsValidRef(false))
            {
                m_chart.DrawChart();
            }

            // Returns true whenever a grid exists, however many points were supplied.
            return true;
        }

        internal override string GetTitleText()
        {
            // Gives an empty string rather than null when no title object exists.
            if (m_title == null)
            {
                return "";
            }

            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Reads the four corners of grid cell (column, row): bottom-left [column][row], top-left
        /// [column][row+1], top-right [column+1][row+1], bottom-right [column+1][row]. column must
        /// be below sizeX-1 and row below sizeZ-1. Example: cell (2,5) reads [2][5], [2][6],
        /// [3][6], [3][5].
        /// </summary>
        internal override void GetValuesFromDataAs3DRectangle(int column, int row,
                                                              out double bottomLeftX, out double bottomLeftY, out double bottomLeftZ,
                                                              out double topLeftX, out double topLeftY, out double topLeftZ,
                                                              out double bottomRightX, out double bottomRightY, out double bottomRightZ,
                                                              out double topRightX, out double topRightY, out double topRightZ,
                                                              out double bottomLeftValue, out double topLeftValue, out double topRightValue, out double bottomRightValue)
        {
            SurfacePoint point1 = m_data[column][row];
            SurfacePoint point2 = m_data[column][row + 1];
            SurfacePoint point3 = m_data[column + 1][row + 1];
            SurfacePoint point4 = m_data[column + 1][row];

            bottomLeftValue = point1.Value;
            topLeftValue = point2.Value;
            topRightValue = point3.Value;
            bottomRightValue = point4.Value;

            bottomLeftX = point1.X;
            bottomLeftY = point1.Y;
            bottomLeftZ = point1.Z;
            topLeftX = point2.X;
            topLeftY = point2.Y;
            topLeftZ = point2.Z;
            bottomRightX = point4.X;
            bottomRightY = point4.Y;
            bottomRightZ = point4.Z;
            topRightX = point3.X;
            topRightY = point3.Y;
            topRightZ = point3.Z;
        }

        /// <summary>
        /// Override ToString() method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string whatever the title or data.
            return "";
        }

        internal static void LightedSurfaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceMeshSeries3D series = (SurfaceMeshSeries3D)d;
            // Top maps to true and any other side maps to false, so only that boolean is stored.
            bool lightedSurfaceViewingSide = (LightedSurfaceSide)e.NewValue == LightedSurfaceSide.Top;
            // Check if a changed
            if (series.m_bPrimarySurfaceSideLit == lightedSurfaceViewingSide)
                return;
            // Update values
            series.m_bPrimarySurfaceSideLit = lightedSurfaceViewingSide;
            // Update chart
            series.InvalidateChart(Chart3DDrawFlagsConstants.DEFAULT_FOR_SURFACE_SERIES, null);
        }

        /// <summary>
        /// Follows the same pattern as the other callbacks. The double is compared exactly, so any
        /// change in value triggers a redraw with the default surface flags.
        /// </summary>
        internal static void ContourLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceMeshSeries3D series = (SurfaceMeshSeries3D)d;
            double contourLineWidth = (double)e.NewValue;
            // Check if a changed
            if (series.m_dContourLineWidth == contourLineWidth)
                return;
            // Update values
            series.m_dContourLineWidth = contourLineWidth;
            // Update chart
            series.InvalidateChart(Chart3DDrawFlagsConstants.DEFAULT_FOR_SURFACE_SERIES, null);
        }

        internal static void ContourLineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceMeshSeries3D series = (SurfaceMeshSeries3D)d;
            // Unlike most callbacks here, this one redraws with mask 64u instead of the default
            // surface flags.
            ContourLineType3D contourLineType = (ContourLineType3D)e.NewValue;
            // Check if a changed
            if (series.m_contourLineType == contourLineType)
                return;
            // Update values
            series.m_contourLineType = contourLineType;
            // Update chart
            series.InvalidateChart(64u, null);
        }

        internal static void WireframeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceMeshSeries3D series = (SurfaceMeshSeries3D)d;
            // Uses the same mask 64u as the contour type change.
            SurfaceWireframeType3D wireframeType = (SurfaceWireframeType3D)e.NewValue;
            // Check if wireframeType changed
            if (series.m_wireframeType == wireframeType)
                return;
            // Update values
            series.m_wireframeType = wireframeType;
            // Update chart
            series.InvalidateChart(64u, null);
        }

        internal static void SmoothShadingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceMeshSeries3D series = (SurfaceMeshSeries3D)d;
            // Redraws with mask 96u, a mask different from the one the other style changes use.
            bool smoothShading = (bool)e.NewValue;
            // Check if smoothShading changed
            if (series.m_bSmoothShading == smoothShading)
                return;
            // Update values
            series.m_bSmoothShading = smoothShading;
            // Update chart
            series.InvalidateChart(96u, null);
        }

        internal static void DrawWireframeThroughChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceMeshSeries3D series = (SurfaceMeshSeries3D)d;
            // The redraw uses the default surface-series flags.
            bool drawWireframeThrough = (bool)e.NewValue;
            // Check if drawWireframeThrough changed
            if (series.m_bDrawWireframeThrough == drawWireframeThrough)
                return;
            // Update values
            series.m_bDrawWireframeThrough = drawWireframeThrough;
            // Update chart
            series.InvalidateChart(Chart3DDrawFlagsConstants.DEFAULT_FOR_SURFACE_SERIES, null);
        }

        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceMeshSeries3D series = (SurfaceMeshSeries3D)d;
            // Passes a flag mask of 0 to InvalidateChart.
            SurfaceFillStyle fill = (SurfaceFillStyle)e.NewValue;
            // Check if fill changed
            if (series.m_fillStyle == fill)
                return;
            // Update values
            series.m_fillStyle = fill;
            // Update chart
                series.InvalidateChart(0, null);
        }

        internal static void BitmapFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceMeshSeries3D series = (SurfaceMeshSeries3D)d;
            // Compares by reference, so a different fill object with equal content still counts as
            // a change.
            BitmapFill3D bitmapFill = (BitmapFill3D)e.NewValue;
            // Check if bitmapFill changed
            if (series.m_bitmapFill == bitmapFill)
                return;
            // Update values
            series.SetBitmapFill(bitmapFill);
            // Update chart
            series.InvalidateChart(0, null);
        }

        #region Properties

        /// <summary>
        /// Surface side which is being lit.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface side which is being lit. This is a dependency property.")]
        public LightedSurfaceSide LightedSurface
        {
            // Getters read the dependency property, not the backing field. The field catches up
            // only through the change callback.
            get { return (LightedSurfaceSide)GetValue(LightedSurfaceProperty); }
            // SetValue triggers LightedSurfaceChanged when the effective value changes.
            set { SetValue(LightedSurfaceProperty, value); }
        }

        /// <summary>
        /// Contour line width.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets contour line width. This is a dependency property.")]
        public double ContourLineWidth
        {
            get { return (double)GetValue(ContourLineWidthProperty); }
            set { SetValue(ContourLineWidthProperty, value); }
        }

        /// <summary>
        /// Contour line type.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets contour line type. This is a dependency property.")]
        public ContourLineType3D ContourLineType
        {
            get { return (ContourLineType3D)GetValue(ContourLineTypeProperty); }
            set { SetValue(ContourLineTypeProperty, value); }
        }

        /// <summary>
        /// Wireframe type.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets wireframe type. This is a dependency property.")]
        public SurfaceWireframeType3D WireframeType
        {
            get { return (SurfaceWireframeType3D)GetValue(WireframeTypeProperty); }
            set { SetValue(WireframeTypeProperty, value); }
        }

        /// <summary>
        /// Smooth shading.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.")]
        public bool SmoothShading
        {
            get { return (bool)GetValue(SmoothShadingProperty); }
            set { SetValue(SmoothShadingProperty, value); }
        }

        /// <summary>
        /// Draw wireframe through the filled surface.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if draws wireframe through the filled surface. This is a dependency property.")]
        public bool DrawWireframeThrough
        {
            get { return (bool)GetValue(DrawWireframeThroughProperty); }
            set { SetValue(DrawWireframeThroughProperty, value); }
        }

        /// <summary>
        /// Surface fill.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface fill. This is a dependency property.")]
        public SurfaceFillStyle Fill
        {
            get { return (SurfaceFillStyle)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Surface bitmap fill.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface Bitmap fill style fill. This is a dependency property.")]
        public BitmapFill3D BitmapFill
        {
            get { return (BitmapFill3D)GetValue(BitmapFillProperty); }
            set { SetValue(BitmapFillProperty, value); }
        }

        #endregion

        /// <summary>
        /// Implement abstract method from Freezable.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable copies start from a fresh instance built with the parameterless
            // constructor, which also runs Construct.
            return new SurfaceMeshSeries3D();
        }

        #region Dependency properties

        /// <summary>
        /// LightedSurface dependency property.
        /// </summary>
        public static readonly DependencyProperty LightedSurfaceProperty =
            DependencyProperty.Register("LightedSurface", typeof(LightedSurfaceSide), typeof(SurfaceMeshSeries3D), new PropertyMetadata(LightedSurfaceSide.Top, new PropertyChangedCallback(LightedSurfaceChanged)));
        /// <summary>
        /// ContourLineWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ContourLineWidthProperty =
            DependencyProperty.Register("ContourLineWidth", typeof(double), typeof(SurfaceMeshSeries3D), new PropertyMetadata(1.0, new PropertyChangedCallback(ContourLineWidthChanged)));
        /// <summary>
        /// ContourLineType dependency property.
        /// </summary>
        public static readonly DependencyProperty ContourLineTypeProperty =
            DependencyProperty.Register("ContourLineType", typeof(ContourLineType3D), typeof(SurfaceMeshSeries3D), new PropertyMetadata(ContourLineType3D.FastColorZones, new PropertyChangedCallback(ContourLineTypeChanged)));
        /// <summary>
        /// WireframeType dependency property.
        /// </summary>
        public static readonly DependencyProperty WireframeTypeProperty =
            DependencyProperty.Register("WireframeType", typeof(SurfaceWireframeType3D), typeof(SurfaceMeshSeries3D), new PropertyMetadata(SurfaceWireframeType3D.Wireframe, new PropertyChangedCallback(WireframeTypeChanged)));
        /// <summary>
        /// SmoothShading dependency property.
        /// </summary>
        public static readonly DependencyProperty SmoothShadingProperty =
            DependencyProperty.Register("SmoothShading", typeof(bool), typeof(SurfaceMeshSeries3D), new PropertyMetadata(true, new PropertyChangedCallback(SmoothShadingChanged)));
        /// <summary>
        /// DrawWireframeThrough dependency property.
        /// </summary>
        public static readonly DependencyProperty DrawWireframeThroughProperty =
            DependencyProperty.Register("DrawWireframeThrough", typeof(bool), typeof(SurfaceMeshSeries3D), new PropertyMetadata(false, new PropertyChangedCallback(DrawWireframeThroughChanged)));
        /// <summary>
        /// Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(SurfaceFillStyle), typeof(SurfaceMeshSeries3D), new PropertyMetadata(SurfaceFillStyle.PalettedByY, new PropertyChangedCallback(FillChanged)));
        /// <summary>
        /// BitmapFill dependency property.
        /// </summary>
        public static readonly DependencyProperty BitmapFillProperty =
            DependencyProperty.Register("BitmapFill", typeof(BitmapFill3D), typeof(SurfaceMeshSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(BitmapFillChanged)));

        #endregion
    }

    /// <summary>
    /// SurfaceMeshSeries3DCollection
    /// </summary>
    public class SurfaceMeshSeries3DCollection : ChildObjectCollection<SurfaceMeshSeries3D>
    {

        /// <summary>
        /// Class constructor
        /// </summary>
        public SurfaceMeshSeries3DCollection()
        {
            
        }

    }

}
