using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting;
using SharpDX;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Series3D
{
    /// <summary>
    /// Waterfall series. Shows multiple waterfall areas stacked Z direction.
    /// As a specialty, the strips can be freely bent, in X and Z directions.
    /// </summary>
    [Serializable]
    [Description("Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the strips can be freely bent, in X and Z directions.")]
    public class WaterfallSeries3D : SurfaceSeries3DBase
    {
        internal double m_dBaseLevel;
        internal WaterfallContourLineType m_contourLineStyle = WaterfallContourLineType.FastColorZones;
        internal WaterfallWireframeType m_wireframeStyle = WaterfallWireframeType.WireframePalettedByY;

        public WaterfallSeries3D() : this(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {

        }

        public WaterfallSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis)
        {
        
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void CreatePalette()
        {
            base.CreatePalette();
            m_palette.m_type = PaletteType.Gradient;
        }

        protected override void CreateTitle()
        {
            base.CreateTitle();
            m_title.m_strTitleText = "Waterfall Series 3D";
        }

        protected override void CreateWireframeOffset()
        {
            base.CreateWireframeOffset();
            m_wireframeOffset.SetValues(0.0, 0.0, -0.10f);
        }

        /// <summary>
        /// Gets boolean indicating weather wireframes should be used.
        /// </summary>
        /// <returns></returns>
        internal override bool AreWireframesUsed()
        {
            if (m_wireframeStyle == WaterfallWireframeType.Wireframe ||
                m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY ||
                m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored ||
                m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
                return true;
            return false;
        }

        /// <summary>
        /// Gets boolean indicating weather source point colouring should be used.
        /// </summary>
        /// <returns></returns>
        internal override bool AreSourcePointsUsed()
        {
            if (m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
                return true;
            return false;
        }

        /// <summary>
        /// Gets boolean indicating weather color-zones should be used.
        /// </summary>
        /// <returns></returns>
        internal override bool AreColorZonesUsed()
        {
            return m_contourLineStyle == WaterfallContourLineType.FastColorZones || m_contourLineStyle == WaterfallContourLineType.FastPalettedZones;
        }

        /// <summary>
        /// Gets boolean indicating weather palette can be used.
        /// </summary>
        /// <returns></returns>
        internal override bool IsPaletteUsed()
        {
            return m_contourLineStyle == WaterfallContourLineType.FastPalettedZones;
        }

        /// <summary>
        /// Gets title of the series.
        /// </summary>
        /// <returns></returns>
        internal override string GetTitle()
        {
            if (m_title == null) return "";
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Gets the bottom (base level) and top coordinates and the values of the point
        /// at the given row and column, and of the point at the same column in the next row.
        /// </summary>
        internal override void GetPointsData(int _iFirstPointIndex, int _iLastPointIndex,
            out double dXOut, out double dYOut, out double dZOut,
            out double dXTopOut, out double dYTopOut, out double dZTopOut,
            out double dXNextOut, out double dYNextOut, out double dZNextOut,
            out double dXNextTopOut, out double dYNextTopOut, out double dZNextTopOut,
            out double dValueOut, out double dValueTopOut, out double dValueNextOut, out double dValueNextTopOut)
        {
            double dBottomLevel = m_dBaseLevel;

            SurfacePoint p1 = m_data[_iFirstPointIndex, _iLastPointIndex];
            SurfacePoint p2 = m_data[_iFirstPointIndex + 1, _iLastPointIndex];

            dXOut = p1.X;
            dYOut = dBottomLevel;
            dZOut = p1.Z;

            dXTopOut = p1.X;
            dYTopOut = p1.Y;
            dZTopOut = p1.Z;

            dValueOut = dValueTopOut = p1.Value;

            dXNextOut = p2.X;
            dYNextOut = dBottomLevel;
            dZNextOut = p2.Z;

            dXNextTopOut = p2.X;
            dYNextTopOut = p2.Y;
            dZNextTopOut = p2.Z;

            dValueNextOut = dValueNextTopOut = p2.Value;
        }

        // The waterfall's rebuild (the chart's surface pass calls it through SurfaceSeries3DBase). Names: m_chart = m_Chart,
        // m_owner = m_Parent, the axes from the owning view = PullNodesViewInL, m_data[column][row] = m_data[column, row],
        // m_bMinMaxCalculated = m_bDataMinMaxValid, SurfacePoints3DToCoordsW = View3D.dgneb, m_ddSurface/m_ddWireframe =
        // nauoh/nauoi, IsRegularWireframeStyle/IsWireframeSourcePointColoring = AreWireframesUsed/AreSourcePointsUsed,
        // LineStyle3D m_color = m_iARGB, m_bIsDrawDataDirty = natsc.
        internal override void _generateOglZValues()
        {
            DisposeStaticBuffers(true, true, true);
            if (m_Chart == null)
                return;
            if (m_XAxis == null || m_YAxis == null || m_ZAxis == null)
                PullNodesViewInL();
            if (m_data == null || m_data.GetLength(0) == 0 || m_data.GetLength(1) == 0)
                return;

            int iColumns = m_data.GetLength(0);
            int iRows = m_data.GetLength(1);
            m_bDataMinMaxValid = false;
            int iSurfaceCoordsSize = iColumns - 1;
            if (iSurfaceCoordsSize < 1)
                return;

            View3D v = m_Parent as View3D;
            Vector3[][] vSurfaceCoords = v.dgneb(m_data, this);
            // The base level replaces Y only, so the lower edge follows the same bent X/Z path as the data.
            SurfacePoint[,] bottomData = new SurfacePoint[iColumns, iRows];
            ElvaRo.RenderingDefinitions.PointDouble3DColored[,] caller_pointer = new ElvaRo.RenderingDefinitions.PointDouble3DColored[iColumns, iRows];
            for (int iRow = 0; iRow < iRows; iRow++)
            {
                for (int iColumn = 0; iColumn < iColumns; iColumn++)
                {
                    SurfacePoint col = m_data[iColumn, iRow];
                    bottomData[iColumn, iRow].X = col.X;
                    bottomData[iColumn, iRow].Y = m_dBaseLevel;
                    bottomData[iColumn, iRow].Z = col.Z;
                    caller_pointer[iColumn, iRow].X = col.X;
                    caller_pointer[iColumn, iRow].Y = col.Y;
                    caller_pointer[iColumn, iRow].Z = col.Z;
                    caller_pointer[iColumn, iRow].Color = col.Color.ToArgb();
                }
            }
            Vector3[][] vBottomCoords = v.dgneb(bottomData, this);
            Vector3 vWfOffsetColor = new Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
            m_Chart.m_rd.MakeWaterfallSeriesDrawData3D(ref nauoh, ref m_ddSurfaceCache, ref nauoi,
                (ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle)m_fillStyle,
                (ElvaRo.RenderingDefinitions.WaterfallWireframeType)m_wireframeStyle,
                AreWireframesUsed(), AreSourcePointsUsed(), m_lineStyleWireframe.m_iARGB, (float)m_lineStyleWireframe.m_dWidth,
                (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleWireframe.m_enumPattern, m_lineStyleWireframe.m_iPatternScale,
                vWfOffsetColor, (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyleWireframe.m_enumLineOptimization,
                iSurfaceCoordsSize, iRows, ref vSurfaceCoords, ref vBottomCoords, ref caller_pointer, m_dBaseLevel, m_baseColor,
                m_bPrimarySurfaceSideLit, m_bSuppressLighting, ref m_vbStaticSurface, ref m_ibStaticSurface, ref m_staticSurfaceDrawDataType);
            natsc = false;
        }
        #region override ToString()

        /// <summary>
        /// Override of the ToString() method.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty LightedSurfaceProperty = DependencyProperty.Register(StringTable.Get(90375), typeof(LightedSide), typeof(WaterfallSeries3D), new PropertyMetadata(LightedSide.Front, new PropertyChangedCallback(LightedSurfaceChanged)));

        public static readonly DependencyProperty BaseLevelProperty = DependencyProperty.Register(StringTable.Get(90422), typeof(double), typeof(WaterfallSeries3D), new PropertyMetadata(0.0, new PropertyChangedCallback(BaseLevelChanged)));

        public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register(StringTable.Get(90424), typeof(WaterfallContourLineType), typeof(WaterfallSeries3D), new PropertyMetadata(WaterfallContourLineType.FastColorZones, new PropertyChangedCallback(ContourLineTypeChanged)));

        public static readonly DependencyProperty WireframeTypeProperty = DependencyProperty.Register(StringTable.Get(90408), typeof(WaterfallWireframeType), typeof(WaterfallSeries3D), new PropertyMetadata(WaterfallWireframeType.WireframePalettedByY, new PropertyChangedCallback(WireframeTypeChanged)));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(StringTable.Get(90462), typeof(IntensityFillStyle), typeof(WaterfallSeries3D), new PropertyMetadata(IntensityFillStyle.Paletted, new PropertyChangedCallback(FillChanged)));

        /// <summary>
        /// Gets or sets surface side which is being lit correctly.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface side which is being lit correctly. This is a dependency property.")]
        [DefaultValue(LightedSide.Front)]
        public LightedSide LightedSurface
        {
            get
            {
                return (LightedSide)base.GetValue(LightedSurfaceProperty);
            }
            set
            {
                base.SetValue(LightedSurfaceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets base level (Y value).
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets base level (Y value). This is a dependency property.")]
        [DefaultValue(0.0)]
        public double BaseLevel
        {
            get
            {
                return (double)base.GetValue(BaseLevelProperty);
            }
            set
            {
                base.SetValue(BaseLevelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets contour line type.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets contour line type. This is a dependency property.")]
        [DefaultValue(WaterfallContourLineType.FastColorZones)]
        public WaterfallContourLineType ContourLineType
        {
            get
            {
                return (WaterfallContourLineType)base.GetValue(ContourLineTypeProperty);
            }
            set
            {
                base.SetValue(ContourLineTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets wireframe style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets wireframe style. This is a dependency property.")]
        [DefaultValue(WaterfallWireframeType.WireframePalettedByY)]
        public WaterfallWireframeType WireframeType
        {
            get
            {
                return (WaterfallWireframeType)base.GetValue(WireframeTypeProperty);
            }
            set
            {
                base.SetValue(WireframeTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets surface fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface fill. This is a dependency property.")]
        [DefaultValue(IntensityFillStyle.Paletted)]
        public IntensityFillStyle Fill
        {
            get
            {
                return (IntensityFillStyle)base.GetValue(FillProperty);
            }
            set
            {
                base.SetValue(FillProperty, value);
            }
        }

        #endregion

        #region internal methods

        internal static void LightedSurfaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D view = (WaterfallSeries3D)d;

            bool isFrontSurfaceLit = (LightedSide)e.NewValue == LightedSide.Front;

            if (view.m_bPrimarySurfaceSideLit == isFrontSurfaceLit) return;

            view.m_bPrimarySurfaceSideLit = isFrontSurfaceLit;

            view.InvalidateChart(32u, null);
        }

        internal static void BaseLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D view = (WaterfallSeries3D)d;
            double value = (double)e.NewValue;
            if (view.m_dBaseLevel == value) return;
            view.m_dBaseLevel = value;
            view.InvalidateChart(32u, null);
        }

        internal static void ContourLineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D view = (WaterfallSeries3D)d;
            WaterfallContourLineType value = (WaterfallContourLineType)e.NewValue;
            if (view.m_contourLineStyle == value) return;
            view.m_contourLineStyle = value;
            view.InvalidateChart(64u, null);
        }

        internal static void WireframeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D view = (WaterfallSeries3D)d;

            WaterfallWireframeType value = (WaterfallWireframeType)e.NewValue;

            if (view.m_wireframeStyle == value) return;

            view.m_wireframeStyle = value;

            view.InvalidateChart(64u, null);
        }

        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D view = (WaterfallSeries3D)d;

            SurfaceFillStyle value = GetSurfaceFillStyle((IntensityFillStyle)e.NewValue);

            if (view.m_fillStyle == value) return;

            view.m_fillStyle = value;

            view.InvalidateChart(96u, null);
        }

        #endregion

        #region Freezable

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the
        /// <see cref="T:System.Windows.Freezable"></see> derived class.
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            return new WaterfallSeries3D();
        }

        #endregion
    }
}
