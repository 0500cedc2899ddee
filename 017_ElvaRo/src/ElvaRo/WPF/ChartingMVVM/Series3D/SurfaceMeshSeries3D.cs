/*
 * Keeps a surface as a grid `m_data` of `SurfacePoint` values indexed `[x, z]` and exposes its
 * look through WPF dependency properties. Each property's change callback copies the new value
 * into an internal field, returns early when the field already holds it, and otherwise calls
 * `MarkChanged`. The internal `Get...` overrides turn the stored contour line type and wireframe
 * type into yes/no answers about filling, lines, dots and palettes. `InsertColumnBack` and
 * `InsertRowBack` scroll the grid by one column or row, write new points at the far edge, clear
 * the min/max flag and notify `m_vaesSurface` if it is defined.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// Surface mesh series.
    /// </summary>

    [Serializable]
    [System.ComponentModel.Description("Surface mesh series.")]
    public class SurfaceMeshSeries3D : SurfaceSeries3DBase
    {
        /// <summary>
        /// Starts at the same value as the `ContourLineType` property default, so the `Get...`
        /// overrides answer correctly before any callback has run; callbacks fire only when the
        /// property actually changes.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
        /// <summary>
        /// Matches the `SmoothShading` property default of true; if the two differed,
        /// `GetSmoothShading` would give the wrong answer until the property was first changed.
        /// </summary>
        internal bool m_bSmoothShading = true;

        #region Public methods.

        /// <summary>
        /// Has no owner and binds all three axes to `Primary`; `CreateInstanceCore` also uses this
        /// constructor.
        /// </summary>
        public SurfaceMeshSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            DoDefaultSetup();
        }

        /// <summary>
        /// Passes the owning view and the three axis bindings to the base class, then applies the
        /// same default setup as the parameterless constructor.
        /// </summary>
        public SurfaceMeshSeries3D(ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            DoDefaultSetup();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Empties the title text and pushes the current field values into their dependency
        /// properties so that the fields and the properties agree.
        /// </summary>
        void DoDefaultSetup()
        {
            m_title.m_strTitleText = "";

            // `SetCurrentValue` changes the effective value without replacing a binding or local
            // value. If `m_bitmapFill` is non-null, the callback finds it equal to the field and
            // returns, so `SetOwner` is not called here.
            SetCurrentValue(BitmapFillProperty, m_bitmapFill);

            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
                   
        }

        /// <summary>
        /// Stores the fill and, when it is non-null, makes this series its owner; a null value
        /// simply clears the fill.
        /// </summary>
        void SetBitmapFill(BitmapFill3D value)
        {
            m_bitmapFill = value;

            if (m_bitmapFill != null)
                m_bitmapFill.SetOwner(this);
        }

        internal override bool GetSmoothShading()
        {
            return m_bSmoothShading;
        }

        /// <summary>
        /// True for the four wireframe variants; each dots variant gives false.
        /// </summary>
        internal override bool GetWireframe()
        {
            return ((m_wireframeType == SurfaceWireframeType3D.Wireframe) ||
                    (m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY) ||
                    (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored) ||
                    (m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue));
        }
        /// <summary>
        /// True for both source-point-coloured variants, whether they draw wires or dots.
        /// </summary>
        internal override bool GetFixedWireColors()
        {
            return ((m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored) ||
                    (m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored));
        }

        /// <summary>
        /// True for the four dots variants; the counterpart of `GetWireframe`.
        /// </summary>
        internal override bool GetDots()
        {
            return ((m_wireframeType == SurfaceWireframeType3D.Dots) ||
                     (m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY) ||
                     (m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored) ||
                     (m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue));
        }

        /// <summary>
        /// Removes this series from the view's mesh series list only when the
        /// `m_bNodeResiteredToCollection` flag is set and every link from owner to list is
        /// non-null. The node is cast to `SurfaceMeshSeries3D`, so a node of another type throws
        /// `InvalidCastException`.
        /// </summary>
        internal override void RemoveSeriesFromRegisteredCollection(ChartNode node)
        {
            if (m_bNodeResiteredToCollection == true && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_view3D.m_listSurfaceMeshSeries3D != null)
            {
                m_owner.Chart.m_view3D.m_listSurfaceMeshSeries3D.Remove((SurfaceMeshSeries3D)node);
            }
        }

        /// <summary>
        /// Among the contour types named in this file, only the two Fast zone types fill the
        /// surface; the four line types give false here and true in `GetContourLines`.
        /// </summary>
        internal override bool GetFilledSurface()
        {
            return ((m_contourLineType == ContourLineType3D.FastColorZones) ||
                   (m_contourLineType == ContourLineType3D.FastPalettedZones));
        }

        internal override bool GetContourLines()
        {
            return ((m_contourLineType == ContourLineType3D.ColorLineByY) ||
                    (m_contourLineType == ContourLineType3D.PalettedLineByY) ||
                    (m_contourLineType == ContourLineType3D.ColorLineByValue) ||
                    (m_contourLineType == ContourLineType3D.PalettedLineByValue));
        }

        /// <summary>
        /// True for the two line types that colour by Y; the by-value line types give false.
        /// </summary>
        internal override bool GetContourLinesPalettedByY()
        {
            return ((m_contourLineType == ContourLineType3D.ColorLineByY) ||
                    (m_contourLineType == ContourLineType3D.PalettedLineByY));
        }

        /// <summary>
        /// True for the three paletted types, whether they are zones or lines.
        /// </summary>
        internal override bool GetPaletted()
        {
            return ((m_contourLineType == ContourLineType3D.FastPalettedZones) ||
                    (m_contourLineType == ContourLineType3D.PalettedLineByY) ||
                    (m_contourLineType == ContourLineType3D.PalettedLineByValue));
        }

        /// <summary>
        /// Drops column 0, moves every other column one step toward x = 0 and writes `columnPoints`
        /// into the last column. For example, with 3 columns, column 1 moves to 0, column 2 moves
        /// to 1 and the new points go into column 2. Returns false only when there is no data. The
        /// method relies on `m_iSizeX` and `m_iSizeZ` matching the dimensions of `m_data`.
        /// </summary>
        public bool InsertColumnBack(SurfacePoint[] columnPoints)
        {
            if (m_data == null)
                return false;

            int nSizeX = m_iSizeX;
            int nSizeZ = m_iSizeZ;

            // A null `columnPoints` throws here. An array longer than `nSizeZ` is cut to `nSizeZ`.
            // An array shorter than that leaves the upper cells of the last column holding their
            // old values, which were also copied into the column before it.
            int nColumnPointsLen = columnPoints.Length;

            if (nSizeZ < nColumnPointsLen)
                nColumnPointsLen = nSizeZ;

            // Shifts run upward in x, so each source column is read before it is overwritten.
            for (int x = 0; x < nSizeX - 1; x++)
            {
                for (int z = 0; z < nSizeZ; z++)
                    m_data[x, z] = m_data[x + 1, z];
            }

            // With `nSizeX` of 0 and a non-empty array this indexes column -1 and throws.
            for (int z = 0; z < nColumnPointsLen; z++)
                m_data[nSizeX - 1, z] = columnPoints[z];

            // Hands the same array reference back to the dependency property after it was changed
            // in place.
            SetCurrentValue(DataProperty, m_data);

            // The cached minimum and maximum no longer match the shifted data, so they must be
            // calculated again.
            m_bMinMaxCalculated = false;

            m_bDataMaxSizeChanged = true;

            // Tells the surface renderer the data changed, but only when `m_vaesSurface` is
            // defined.
            if (LogicUtils.IsRefDefined(m_vaesSurface, false))
                m_vaesSurface.DataChanged();

            return true;
        }

        /// <summary>
        /// The same scroll along z: drops row 0, moves rows toward z = 0 and writes `rowPoints`
        /// into row `nSizeZ - 1`. A longer array is cut to `nSizeX`; a shorter one leaves the
        /// remaining cells with the old values of that row.
        /// </summary>
        public bool InsertRowBack(SurfacePoint[] rowPoints)
        {
            if (m_data == null)
                return false;

            int nSizeX = m_iSizeX;
            int nSizeZ = m_iSizeZ;

            // A null `rowPoints` throws here, before any data is moved.
            int nRowPointsLen = rowPoints.Length;

            if (nSizeX < nRowPointsLen)
                nRowPointsLen = nSizeX;

            if (m_data != null)
            {
                // Iterates z upward so that row z + 1 is read before it is overwritten.
                for (int z = 0; z < nSizeZ - 1; z++)
                {
                    for (int x = 0; x < nSizeX; x++)
                        m_data[x, z] = m_data[x, z + 1];
                }

                for (int x = 0; x < nRowPointsLen; x++)
                    m_data[x, nSizeZ - 1] = rowPoints[x];

                SetCurrentValue(DataProperty, m_data);
            }

            // As for columns, the min/max cache is cleared and the renderer is notified after the
            // shift.
            m_bMinMaxCalculated = false;

            m_bDataMaxSizeChanged = true;

            if (LogicUtils.IsRefDefined(m_vaesSurface, false))
                m_vaesSurface.DataChanged();

            return true;
        }

        /// <summary>
        /// Returns an empty string rather than null when there is no title object.
        /// </summary>
        internal override string GetTitleText()
        {
            if (m_title == null)
                return "";

            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Returns the four corners of grid cell (`nX`, `nZ`), taken around the cell: p0 (`nX`,
        /// `nZ`), p1 (`nX`, `nZ` + 1), p2 (`nX` + 1, `nZ` + 1), p3 (`nX` + 1, `nZ`). For cell (0,
        /// 0) these are (0,0), (0,1), (1,1) and (1,0). Valid cells therefore run up to `nX` = size
        /// X - 2 and `nZ` = size Z - 2; larger indexes throw.
        /// </summary>
        internal override void GetCorners(int nX, int nZ,
            out double dX0, out double dY0, out double dZ0,
            out double dX1, out double dY1, out double dZ1,
            out double dX2, out double dY2, out double dZ2,
            out double dX3, out double dY3, out double dZ3,
            out double dValue0, out double dValue1,
            out double dValue2, out double dValue3)
        {
            SurfacePoint p0 = m_data[nX, nZ];
            SurfacePoint p1 = m_data[nX, nZ + 1];
            SurfacePoint p2 = m_data[nX + 1, nZ + 1];
            SurfacePoint p3 = m_data[nX + 1, nZ];

            // Each corner's `Value` is returned separately from its X, Y and Z coordinates.
            dValue0 = p0.Value;
            dValue1 = p1.Value;
            dValue2 = p2.Value;
            dValue3 = p3.Value;

            dX0 = p0.X;
            dY0 = p0.Y;
            dZ0 = p0.Z;

            dX1 = p1.X;
            dY1 = p1.Y;
            dZ1 = p1.Z;

            dX3 = p3.X;
            dY3 = p3.Y;
            dZ3 = p3.Z;

            dX2 = p2.X;
            dY2 = p2.Y;
            dZ2 = p2.Z;
        }

        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets surface side which is being lit. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface side which is being lit. This is a dependency property.")]
        public LightedSurfaceSide LightedSurface
        {
            get
            {
                return (LightedSurfaceSide)GetValue(LightedSurfaceProperty);
            }
            set
            {
                SetValue(LightedSurfaceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets contour line width. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets contour line width. This is a dependency property.")]
        public double ContourLineWidth
        {
            get
            {
                return (double)GetValue(ContourLineWidthProperty);
            }
            set
            {
                SetValue(ContourLineWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets contour line type. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets contour line type. This is a dependency property.")]
        public ContourLineType3D ContourLineType
        {
            get
            {
                return (ContourLineType3D)GetValue(ContourLineTypeProperty);
            }
            set
            {
                SetValue(ContourLineTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets wireframe type. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets wireframe type. This is a dependency property.")]
        public SurfaceWireframeType3D WireframeType
        {
            get
            {
                return (SurfaceWireframeType3D)GetValue(WireframeTypeProperty);
            }
            set
            {
                SetValue(WireframeTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.")]
        public bool SmoothShading
        {
            get
            {
                return (bool)GetValue(SmoothShadingProperty);
            }
            set
            {
                SetValue(SmoothShadingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if draws wireframe through the filled surface. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if draws wireframe through the filled surface. This is a dependency property.")]
        public bool DrawWireframeThrough
        {
            get
            {
                return (bool)GetValue(DrawWireframeThroughProperty);
            }
            set
            {
                SetValue(DrawWireframeThroughProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets surface fill. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface fill. This is a dependency property.")]
        public SurfaceFillStyle Fill
        {
            get
            {
                return (SurfaceFillStyle)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets surface Bitmap fill style fill. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface Bitmap fill style fill. This is a dependency property.")]
        public BitmapFill3D BitmapFill
        {
            get
            {
                return (BitmapFill3D)GetValue(BitmapFillProperty);
            }
            set
            {
                SetValue(BitmapFillProperty, value);
            }
        }

        #endregion

        #region DependencyProperty

        /// <summary>
        /// Registers the properties with their defaults and change callbacks; the getters and
        /// setters above only wrap `GetValue` and `SetValue`.
        /// </summary>
        public static readonly DependencyProperty LightedSurfaceProperty = DependencyProperty.Register("LightedSurface", typeof(LightedSurfaceSide), typeof(SurfaceMeshSeries3D),
            new PropertyMetadata(LightedSurfaceSide.Top, LightedSurfacePropertyChangedCallback));

        public static readonly DependencyProperty ContourLineWidthProperty = DependencyProperty.Register("ContourLineWidth", typeof(Double), typeof(SurfaceMeshSeries3D),
            new PropertyMetadata(1.0, ContourLineWidthPropertyChangedCallback));

        /// <summary>
        /// The default `FastColorZones` matches the initial value of `m_contourLineType`.
        /// </summary>
        public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register("ContourLineType", typeof(ContourLineType3D), typeof(SurfaceMeshSeries3D),
            new PropertyMetadata(ContourLineType3D.FastColorZones, ContourLineTypePropertyChangedCallback));

        public static readonly DependencyProperty WireframeTypeProperty = DependencyProperty.Register("WireframeType", typeof(SurfaceWireframeType3D), typeof(SurfaceMeshSeries3D),
            new PropertyMetadata(SurfaceWireframeType3D.Wireframe, WireframeTypePropertyChangedCallback));

        public static readonly DependencyProperty SmoothShadingProperty = DependencyProperty.Register("SmoothShading", typeof(bool), typeof(SurfaceMeshSeries3D),
            new PropertyMetadata(true, SmoothShadingPropertyChangedCallback));

        public static readonly DependencyProperty DrawWireframeThroughProperty = DependencyProperty.Register("DrawWireframeThrough", typeof(bool), typeof(SurfaceMeshSeries3D),
            new PropertyMetadata(false, DrawWireframeThroughPropertyChangedCallback));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(SurfaceFillStyle), typeof(SurfaceMeshSeries3D),
            new PropertyMetadata(SurfaceFillStyle.PalettedByY, FillPropertyChangedCallback));

        /// <summary>
        /// The default is null, so a series starts with no bitmap fill until one is set.
        /// </summary>
        public static readonly DependencyProperty BitmapFillProperty = DependencyProperty.Register("BitmapFill", typeof(BitmapFill3D), typeof(SurfaceMeshSeries3D),
            new PropertyMetadata(null, BitmapFillPropertyChangedCallback));
        
        #endregion

        #region Internal static methods

        /// <summary>
        /// Sets `m_bTurnOnRedryTemps` to true only for `LightedSurfaceSide.Top`; every other side
        /// gives false. Nothing is marked when the derived flag is unchanged.
        /// </summary>
        internal static void LightedSurfacePropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)obj;

            bool bTurnOnRedryTemps = ((LightedSurfaceSide)args.NewValue == LightedSurfaceSide.Top);

            if (s.m_bTurnOnRedryTemps == bTurnOnRedryTemps)
                return;

            s.m_bTurnOnRedryTemps = bTurnOnRedryTemps;

            s.MarkChanged(32, null);
        }

        /// <summary>
        /// The pattern shared by all these callbacks is to cast the sender, compare, store and
        /// mark; the comparison avoids marking a change when the field already holds the value.
        /// </summary>
        internal static void ContourLineWidthPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)obj;

            double dVal = (double)args.NewValue;

            // This is an exact double comparison, so any difference, however small, counts as a
            // change.
            if (s.m_dContourLineWidth == dVal)
                return;

            s.m_dContourLineWidth = dVal;

            s.MarkChanged(32, null);
        }

        /// <summary>
        /// Changing the type alters the answers of `GetFilledSurface`, `GetContourLines`,
        /// `GetContourLinesPalettedByY` and `GetPaletted`.
        /// </summary>
        internal static void ContourLineTypePropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)obj;

            ContourLineType3D value = (ContourLineType3D)args.NewValue;

            if (s.m_contourLineType == value)
                return;

            s.m_contourLineType = value;

            s.MarkChanged(64, null);
        }

        /// <summary>
        /// Stores the value read by `GetWireframe`, `GetDots` and `GetFixedWireColors`.
        /// </summary>
        internal static void WireframeTypePropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)obj;

            SurfaceWireframeType3D value = (SurfaceWireframeType3D)args.NewValue;

            if (s.m_wireframeType == value)
                return;

            s.m_wireframeType = value;

            s.MarkChanged(64, null);
        }

        /// <summary>
        /// Keeps `m_bSmoothShading` in step with the property, because `GetSmoothShading` reads
        /// only the field.
        /// </summary>
        internal static void SmoothShadingPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)obj;

            Boolean value = (Boolean)args.NewValue;

            if (s.m_bSmoothShading == value)
                return;

            s.m_bSmoothShading = value;

            s.MarkChanged(96, null);
        }

        internal static void DrawWireframeThroughPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)obj;

            Boolean value = (Boolean)args.NewValue;

            if (s.m_bDrawWireframeThrough == value)
                return;

            s.m_bDrawWireframeThrough = value;

            s.MarkChanged(32, null);
        }

        /// <summary>
        /// Stores the fill style in `m_fillStyle`.
        /// </summary>
        internal static void FillPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)obj;

            SurfaceFillStyle value = (SurfaceFillStyle)args.NewValue;

            if (s.m_fillStyle == value)
                return;

            s.m_fillStyle = value;

            s.MarkChanged(0, null);
        }

        /// <summary>
        /// Goes through `SetBitmapFill` so that a new non-null fill gets this series as its owner.
        /// The comparison is by reference, so assigning the same instance again does nothing.
        /// </summary>
        internal static void BitmapFillPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SurfaceMeshSeries3D s = (SurfaceMeshSeries3D)obj;

            BitmapFill3D value = (BitmapFill3D)args.NewValue;

            if (s.m_bitmapFill == value)
                return;

            s.SetBitmapFill(value);

            s.MarkChanged(0, null);
        }

        #endregion

        #region Freezable

        /// <summary>
        /// Creates a new instance to satisfy Freezable requirements.
        /// </summary>
        /// <returns>
        /// A new instance.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this instance, so a clone begins with no owner and the
            // default setup before property values are copied onto it.
            return new SurfaceMeshSeries3D();
        }
        #endregion
    }
}
