#pragma warning disable 

using System;
using System.ComponentModel;
// Contains definitions for our own usercontrols
using System.Drawing;
using System.Windows.Forms;
using ElvaRo;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Data;

namespace ElvaRo.WinForms.Charting.CustomControls
{
/// <summary>
/// This is a customized option class to configure the functionality of ZoomBarPlus embedded chart
/// Here we can select some series to be present on the chart, change some chart properties
/// This class contains a set of subclasses that suit a specifuc type of lightningchart series
/// </summary>
public class ZoomBarOptions
{
    private ActivatedSeries _seriesToUse;
    private int _Zoomlevel = 500;

    //Set the real chart properties manually in the constructor!!!
    private bool _infinteScrolling = true;
    private bool _autoFit = true;
    private bool _showYaxis = true;

    #region events code

    internal event EventHandler<PropertyChangedInOptions> OptionsPropertyChanged;
    protected internal void OnPropertyChanged(PropertyChangedInOptions e)
    {
        // The handler is invoked with a null sender, so subscribers can only tell which option
        // changed from the event args.
        if (OptionsPropertyChanged != null)
            OptionsPropertyChanged(null, e);
    }

    public class PropertyChangedInOptions : EventArgs
    {
        private PropertyToChange _propertyToChange;
        internal PropertyChangedInOptions(PropertyToChange propertyToChange)
        {
            this.PropertyToChange = propertyToChange;
        }

        internal PropertyToChange PropertyToChange { get => _propertyToChange; set => _propertyToChange = value; }
    }

    #endregion

    /// <summary>
    /// Setting the properties through their setters raises OptionsPropertyChanged, but no handler
    /// can be attached yet while the constructor runs.
    /// </summary>
    public ZoomBarOptions()
    {
        // These values replace the defaults from the ActivatedSeries constructor. The line, point
        // and fill flags are set per series type.
        this.SeriesToUse = new ActivatedSeries()
        {
            PointlineSeries = new PointsAndLines() { PointsVisible = false, LineVisible = true },
            AreaSeries = new AreaSeriesBased() { LineVisible = false, PointsVisible = false, FillVisible = true },
            FreeformPointlineSeries = new PointsAndLines() { PointsVisible = false, LineVisible = true },
            HighlowSeries = new AreaSeriesBased() { LineVisible = false, PointsVisible = false, FillVisible = true },

            ChartEventMarkers = true,
            LineCollections = true,
            SampleDataBlockSeries = true,
            SampleDataSeries = true,
            DigitalLineSeries = true,
            StockSeries = true,
            BarSeries = true,
            IntensityGridSeries = true,
            IntensityMeshSeries = true,
            PolygonSeries = true,
            LiteFreeFormLineSeries = true,
            LiteLineSeries = true
            
            
        };
        // Zoomlevel has no change notification, unlike the other options.
        this.Zoomlevel = 500;
        this.AutoFitForAllData = true;
        this.AutoScaleForDataAdding = false;
        this.ShowYaxis = true;
    }

    public ActivatedSeries SeriesToUse
    {
        get { return _seriesToUse; }
        set { this._seriesToUse = value; }
    }

    public int Zoomlevel { get => _Zoomlevel; set => _Zoomlevel = value; }

    public bool AutoFitForAllData { get => _autoFit; set { _autoFit = value; this.OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.AutoFit)); } }


    /// <summary>
    /// This setter reports AutoFit as the changed property, the same as AutoFitForAllData.
    /// </summary>
    public bool AutoScaleForDataAdding { get => _infinteScrolling; set { _infinteScrolling = value; this.OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.AutoFit)); } }

    internal bool ShowYaxis { get => _showYaxis; set { _showYaxis = value; this.OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.ShowYAxisRange)); } }

    /// <summary>
    /// This is a collection of those series that can be selected to activated into the custom pre-build chart
    /// </summary>
    public class ActivatedSeries
    {
        /// <summary>
        /// This property contains selected series to activate
        /// </summary>
        public PointsAndLines PointlineSeries;
        public PointsAndLines FreeformPointlineSeries;
        public AreaSeriesBased AreaSeries;
        public AreaSeriesBased HighlowSeries;
        public bool ChartEventMarkers;
        public bool LineCollections;
        public bool SampleDataBlockSeries;
        public bool SampleDataSeries;
        public bool DigitalLineSeries;
        public bool StockSeries;
        public bool BarSeries;
        public bool IntensityGridSeries;
        public bool IntensityMeshSeries;
        public bool PolygonSeries;
        public bool LiteLineSeries;
        public bool LiteFreeFormLineSeries;
        /// <summary>
        /// A default constructor for ActivatedSeries
        /// </summary>
        public ActivatedSeries()
        {

            this.PointlineSeries = new PointsAndLines();
            this.FreeformPointlineSeries = new PointsAndLines();
            this.AreaSeries = new AreaSeriesBased();
            this.HighlowSeries = new AreaSeriesBased();
            this.ChartEventMarkers = true;
            this.LineCollections = true;
            this.SampleDataBlockSeries = true;
            this.SampleDataSeries = true;
            this.DigitalLineSeries = true;
            this.StockSeries = true;
            this.BarSeries = true;
            this.IntensityGridSeries = true;
            this.IntensityMeshSeries = true;
            this.PolygonSeries = true;
            this.LiteLineSeries = true;
            this.LiteFreeFormLineSeries = true;
        }



    }

    public class PointsAndLines
    {
        private bool _lines;
        private bool _points;

        #region events code

        internal event EventHandler<PropertyChangedInOptions> OptionsPropertyChanged;
        protected internal void OnPropertyChanged(PropertyChangedInOptions e)
        {
            if (OptionsPropertyChanged != null)
                OptionsPropertyChanged(null, e);
        }

        public class PropertyChangedInOptions : EventArgs
        {
            private PropertyToChange _propertyToChange;
            internal PropertyChangedInOptions(PropertyToChange propertyToChange)
            {
                this.PropertyToChange = propertyToChange;
            }

            internal PropertyToChange PropertyToChange { get => _propertyToChange; set => _propertyToChange = value; }
        }

        #endregion
        public PointsAndLines()
        {
            this.LineVisible = true;
            this.PointsVisible = false;
        }
        public bool LineVisible
        {

            get
            {
                return _lines;

            }
            set
            {
                _lines = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Lines));
            }
        }
        public bool PointsVisible
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Points));

            }
        }
    }

    public class AreaSeriesBased
    {
        private bool _line;
        private bool _points;
        private bool _fill;

        #region events code

        internal event EventHandler<PropertyChangedInOptions> OptionsPropertyChanged;
        protected internal void OnPropertyChanged(PropertyChangedInOptions e)
        {
            if (OptionsPropertyChanged != null)
                OptionsPropertyChanged(null, e);
        }

        public class PropertyChangedInOptions : EventArgs
        {
            private PropertyToChange _propertyToChange;
            internal PropertyChangedInOptions(PropertyToChange propertyToChange)
            {
                this.PropertyToChange = propertyToChange;
            }

            internal PropertyToChange PropertyToChange { get => _propertyToChange; set => _propertyToChange = value; }
        }

        #endregion

        /// <summary>
        /// The area-type defaults show only the fill: no line and no points.
        /// </summary>
        public AreaSeriesBased()
        {
            //default constructor
            this.LineVisible = false;
            this.PointsVisible = false;
            this.FillVisible = true;
        }
        public bool LineVisible
        {

            get
            {
                return _line;
            }
            set
            {
                _line = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Lines));

            }
        }
        public bool PointsVisible
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Points));

            }
        }
        public bool FillVisible
        {
            get
            {
                return _fill;
            }
            set
            {
                _fill = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Fill));

            }
        }

    }

}

/// <summary>
/// This class contains the Violin plot functionality
/// </summary>
public class ViolinPlot : UserControl
{
        #region Fields (6) 

    /// <summary>
    /// These start at the opposite extremes so that the first group always replaces them.
    /// </summary>
    private double double_localMaximum = double.MinValue;
    private double double_localMinimum = double.MaxValue;
    private double double_padding = 10;
    private LightningChart lightningChart_mainChart;
    private System.ComponentModel.IContainer components = null;

        #endregion Fields 

        #region Methods (11) 

        // Public Methods (6) 

    /// <summary>
    /// Add group data to the Violin Plot
    /// </summary>
    /// <param name="minimum"></param>
    /// <param name="maximum"></param>
    /// <param name="categoryX"></param>
    /// <param name="widthX"></param>
    /// <param name="caption"></param>
    /// <param name="fillColor"></param>
    /// <param name="labelText"></param>
    /// <param name="KDEprofile"></param>
    public void AddGroupData(double minimum, double maximum, double categoryX, double widthX, string caption, Color fillColor, string labelText, PointDouble2D[] KDEprofile)
    {
        //track overall minimum and maximum of all groups
        if (minimum < double_localMinimum)
        {
            double_localMinimum = minimum;
        }
        if (maximum > double_localMaximum)
        {
            double_localMaximum = maximum;
        }

        //start adding content
        //1. add polygon series representing KDE curve
        PolygonSeries polySeries_KDE = new ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries(lightningChart_mainChart.ViewXY, lightningChart_mainChart.ViewXY.XAxes[0], lightningChart_mainChart.ViewXY.YAxes[0]);
        polySeries_KDE.Fill.Color = fillColor;
        polySeries_KDE.Fill.GradientColor = ChartTools.CalcGradient(fillColor, Color.Black, 20.0);
        polySeries_KDE.Fill.GradientFill = GradientFill.Cylindrical;
        polySeries_KDE.Fill.GradientDirection = 0.0;
        polySeries_KDE.Behind = true;
        polySeries_KDE.Border.Color = Color.White;
        polySeries_KDE.Border.Width = 1;
        polySeries_KDE.AllowUserInteraction = false;
        polySeries_KDE.Title.Visible = true;
        polySeries_KDE.Title.Text = caption;
        polySeries_KDE.Title.Color = ChartTools.CalcGradient(fillColor, Color.White, 70);
        //calculate actual data points
        PointDouble2D[] points = KDEprofile;
        // The outline is doubled: the first half is the KDE profile as given, the second half
        // mirrors it about categoryX in reverse order, so the polygon closes without crossing
        // itself. Example: categoryX 2 and a profile point at X 2.3 gives a mirrored point at X
        // 1.7 with the same Y. An empty profile yields an empty polygon.
        PointDouble2D[] points_Actual = new PointDouble2D[points.Length * 2];
        for (int p = 0; p < points.Length; p++)
        {
            //mirroring
            points_Actual[p] = points[p];
            // The mirrored half walks the profile backwards (index Length-p-1), so the last
            // original point is joined to its own mirror image and the outline continues round to
            // the first point's mirror.
            points_Actual[p + points.Length].X = 2.0 * categoryX - points[points.Length - p - 1].X;
            points_Actual[p + points.Length].Y = points[points.Length - p - 1].Y;
        }
        polySeries_KDE.Points = points_Actual;
        lightningChart_mainChart.ViewXY.PolygonSeries.Add(polySeries_KDE);

        //2. add line series representing max and min points
        LineCollection lineSeries_points = new ElvaRo.WinForms.Charting.SeriesXY.LineCollection(lightningChart_mainChart.ViewXY, lightningChart_mainChart.ViewXY.XAxes[0], lightningChart_mainChart.ViewXY.YAxes[0]);
        lineSeries_points.LineStyle.Color = Color.White;
        lineSeries_points.AllowUserInteraction = false;
        lineSeries_points.LineStyle.Width = 1;
        lineSeries_points.LineStyle.AntiAliasing = LineAntialias.None;
        // Three segments make the whisker: a cap at the maximum, a vertical stem from the maximum
        // to the minimum, and a cap at the minimum. Each cap spans a quarter of widthX, centred on
        // categoryX.
        SegmentLine[] segment_coordinates = { new SegmentLine(categoryX - widthX / 8.0, maximum, categoryX + widthX / 8.0, maximum), new SegmentLine(categoryX, maximum, categoryX, minimum), new SegmentLine(categoryX - widthX / 8.0, minimum, categoryX + widthX / 8.0, minimum) };
        lineSeries_points.Lines = segment_coordinates;
        lightningChart_mainChart.ViewXY.LineCollections.Add(lineSeries_points);

        //3. Add custom ticks
        lightningChart_mainChart.ViewXY.XAxes[0].CustomTicks.Add(new ElvaRo.WinForms.Charting.Axes.CustomAxisTick(lightningChart_mainChart.ViewXY.XAxes[0], (lightningChart_mainChart.ViewXY.XAxes[0].CustomTicks.Count + 1), labelText, 10, true, Color.FromArgb(50, 255, 255, 255), CustomTickStyle.TickAndGrid));

        // Ranges are recomputed after every group so the new tick and the new min/max stay
        // visible.
        this.yPaddingCalc();
    }

    /// <summary>
    /// Begin updating the inner chart.
    /// </summary>
    public void BeginUpdate()
    {
        this.lightningChart_mainChart.BeginUpdate();
    }

    /// <summary>
    /// Finish the updating process.
    /// </summary>
    public void EndUpdate()
    {
        this.lightningChart_mainChart.EndUpdate();
    }

    /// <summary>
    /// Publishes title for X axis.
    /// </summary>
    /// <param name="title"></param>
    public void SetXaxisTitle(string title)
    {
        this.lightningChart_mainChart.ViewXY.XAxes[0].Title.Text = title;
    }

    /// <summary>
    /// Publishes title for Y axis.
    /// </summary>
    /// <param name="title"></param>
    public void SetYaxisTitle(string title)
    {
        this.lightningChart_mainChart.ViewXY.YAxes[0].Title.Text = title;
    }

    /// <summary>
    /// Set up a padding in vertical axis on top and bottom. Controls how big is the margin when chart is showing min-max range.
    /// </summary>
    /// <param name="padding"></param>
    public void YPadding(double padding)
    {
        // The chart is wrapped in Begin/EndUpdate so the X and Y range changes are applied
        // together.
        double_padding = padding;
        this.lightningChart_mainChart.BeginUpdate();
        this.yPaddingCalc();
        this.lightningChart_mainChart.EndUpdate();
    }

    /// <summary>
    /// Returns the inner chart.
    /// </summary>
    public LightningChart GetInnerChart()
    {
        return this.lightningChart_mainChart;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }

        #endregion Methods 

        #region Constructors (1) 

    /// <summary>
    /// Initialization of the user control. Runs first and tunes inner chart appropriately, allowing other methods to work as they should.
    /// </summary>
    public ViolinPlot()
    {
        this.InitializeComponent();

        // The chart is built and configured before it is given its parent and docked.
        this.lightningChart_mainChart = new LightningChart();
        //Chart settings
        this._initializeUserControl();

        //add as parent
        this.lightningChart_mainChart.Parent = this;
        //set dock
        this.lightningChart_mainChart.Dock = System.Windows.Forms.DockStyle.Fill;
    }

    /// <summary>
    /// Initializes the content of the control.
    /// </summary>
    private void _initializeUserControl()
    {
        this.lightningChart_mainChart.BeginUpdate();
        this.lightningChart_mainChart.ViewXY.LegendBoxes[0].Visible = false;
        this.lightningChart_mainChart.ViewXY.XAxes[0].ScrollMode = XAxisScrollMode.None;
        this.lightningChart_mainChart.ViewXY.XAxes[0].ValueType = AxisValueType.Number;
        // Custom ticks must be enabled, and automatic labels turned off, for the group labels
        // added in AddGroupData to be shown in place of numeric labels.
        this.lightningChart_mainChart.ViewXY.XAxes[0].CustomTicksEnabled = true;
        this.lightningChart_mainChart.ViewXY.XAxes[0].AutoFormatLabels = false;
        this.lightningChart_mainChart.EndUpdate();
    }

    /// <summary>
    /// Performs final padding calculation. Is called when chart state changes.
    /// </summary>
    private void yPaddingCalc()
    {
        // The X range runs from 0 to count+1, leaving half-free margins of one unit before the
        // first tick and after the last one.
        this.lightningChart_mainChart.ViewXY.XAxes[0].SetRange(0.0, (this.lightningChart_mainChart.ViewXY.XAxes[0].CustomTicks.Count + 1));
        // Before any group has been added the bounds are still MaxValue and MinValue, so the range
        // they give is inverted.
        this.lightningChart_mainChart.ViewXY.YAxes[0].SetRange(this.double_localMinimum - this.double_padding, this.double_localMaximum + this.double_padding);
    }

        #endregion Constructors 
    }
}

namespace ElvaRo.WinForms.Charting.CoordinateConverters
{

/// <summary>
/// Lightning chart Css 3D coordinate converter between cartesian and cylindrical coordinates
/// </summary>
public static class CylindricalCartesian3D
{
    /// <summary>
    /// Convert from Cylindrical coordinates to Cartesian coordinates
    /// </summary>
    /// <param name="cylindricalPoint"></param>
    /// <example>
    /// <code>
    /// double distance = 10;
    /// double angle = 270;
    /// double y = 0.0;
    /// CylindricalPoint cylindricalPoint = new CylindricalPoint(distance, angle, y);
    /// PointDouble3D cartesianPoint = cylindricalPoint.ToCartesian();
    /// //cartesianPoint.X = 0.0..., cartesianPoint.Z = -10.0...
    /// </code>
    /// </example>
    public static PointDouble3D ToCartesian(this CylindricalPoint cylindricalPoint)
    {
        PointDouble3D cartesianPoint = new PointDouble3D();

        // Angle is in degrees and is measured in the XZ plane from +X toward +Z; Y passes through
        // unchanged. Example: Distance 10 and angle 90 give X about 0 and Z 10.
        double theta = System.Math.PI * cylindricalPoint.Angle / 180.0;

        cartesianPoint.X = cylindricalPoint.Distance * System.Math.Cos(theta);
        cartesianPoint.Z = cylindricalPoint.Distance * System.Math.Sin(theta);
        cartesianPoint.Y = cylindricalPoint.Y;

        return cartesianPoint;
    }

    /// <summary>
    /// Converts a two dimensional array of points in cylindrical coordinates into an array of surface points in Cartesian coordinates.
    /// </summary>
    /// <param name="cylindricalPoints"></param>
    public static SurfacePoint[,] ToCartesian(this CylindricalPoint[,] cylindricalPoints)
    {
        // The output grid has the same shape as the input, and each cell converts on its own, so
        // an empty dimension gives an empty grid.
        int rows = cylindricalPoints.GetLength(0);
        int cols = cylindricalPoints.GetLength(1);
        SurfacePoint[,] cartesianPoints = new SurfacePoint[rows, cols];
        for (int row = 0; row < rows; row++)
            for (int col = 0; col < cols; col++)
            {
                SurfacePoint point = new SurfacePoint();

                PointDouble3D cartesian = cylindricalPoints[row, col].ToCartesian();

                point.X = cartesian.X;
                point.Y = cartesian.Y;
                point.Z = cartesian.Z;
                cartesianPoints[row, col] = point;
            }

        return cartesianPoints;
    }

    /// <summary>
    /// Converts an array of points in cylindrical coordinates into an array of series points in Cartesian coordinates.
    /// </summary>
    /// <param name="cylindricalPoints"></param>
    public static SeriesPoint3D[] ToCartesian(this CylindricalPoint[] cylindricalPoints)
    {
        // The output has exactly the input's length, and index i of the result matches index i of
        // the input.
        int nN = cylindricalPoints.Length;
        SeriesPoint3D[] cartesianPoints = new SeriesPoint3D[nN];

        for (int i = 0; i < nN; ++i)
        {
            SeriesPoint3D point = new SeriesPoint3D();

            PointDouble3D cartesian = cylindricalPoints[i].ToCartesian();

            point.X = cartesian.X;
            point.Y = cartesian.Y;
            point.Z = cartesian.Z;
            cartesianPoints[i] = point;
        }

        return cartesianPoints;
    }

    /// <summary>
    /// Converts single point from Cartesian to Cylindrical coordinate space.
    /// </summary>
    /// <param name="xyz"></param>
    public static CylindricalPoint ToCylindrical(this PointDouble3D xyz)
    {
        CylindricalPoint cylindricalPoint;

        // Only X and Z make up the radius; Y is the cylinder axis and is kept as it is.
        cylindricalPoint.Distance = System.Math.Sqrt((xyz.X * xyz.X) + (xyz.Z * xyz.Z));

        // Atan gives only -PI/2..PI/2, so the quadrant is recovered from the sign of X below. When
        // X and Z are both zero, 0/0 is NaN and the angle is set to 0.
        double theta = System.Math.Atan(xyz.Z / xyz.X);

        if (double.IsNaN(theta))
            theta = 0.0;
        else
            if ((theta == 0.0) && (xyz.X < 0))
            theta = System.Math.PI;
        else
                if (xyz.X < 0.0)
        {
            theta += System.Math.PI;
        }

        // Points with positive X and negative Z come out of Atan as negative angles; adding a full
        // turn keeps the stored angle within 0..360. Example: X 1, Z -1 gives -45 degrees, stored
        // as 315.
        if (theta < 0)
            theta += 2 * System.Math.PI;

        // The modulo only guards the top edge, so the angle stays within 0 up to, but not
        // including, 360.
        cylindricalPoint.Angle = 180.0 * theta / System.Math.PI % 360.0;

        cylindricalPoint.Y = xyz.Y;

        return cylindricalPoint;
    }
}

/// <summary>
/// Lightning chart Css 3D coordinate converter between cartesian and spherical coordinates
/// </summary>
public static class SphericalCartesian3D
{
    /// <summary>
    /// Convert from Spherical coordinates to Cartesian coordinates
    /// </summary>
    /// <param name="sphericalPoint"></param>
    public static PointDouble3D ToCartesian(this SphericalPoint sphericalPoint)
    {
        PointDouble3D cartesianPoint = new PointDouble3D();

        double theta = System.Math.PI * sphericalPoint.HeadingAngle / 180.0;

        // Elevation counts from the horizontal plane, while phi is the angle from the +Y axis, so
        // phi = 90 - elevation. Example: elevation 30 gives phi 60, so Y = Distance * 0.5.
        double v1 = 90.0;
        double v2 = sphericalPoint.ElevationAngle;
        double dV = v1 - v2;

        double phi = System.Math.PI * dV / 180.0;

        // E is the share of the distance lying in the XZ plane; heading then splits it between X
        // (cos) and Z (sin), the same way the cylindrical conversion does.
        double E = System.Math.Sin(phi);

        cartesianPoint.X = sphericalPoint.Distance * E * System.Math.Cos(theta);
        cartesianPoint.Z = sphericalPoint.Distance * E * System.Math.Sin(theta);
        cartesianPoint.Y = sphericalPoint.Distance * System.Math.Cos(phi);

        return cartesianPoint;
    }

        #region ArrayTypes

    /// <summary>
    /// Converts a two dimensional array of points in spherical coordinates into an array of surface points in Cartesian coordinates.
    /// </summary>
    /// <param name="sphericalPoints"></param>
    public static SurfacePoint[,] ToCartesian(this SphericalPoint[,] sphericalPoints)
    {
        // The output grid has the same shape as the input, with each cell converted independently.
        int rows = sphericalPoints.GetLength(0);
        int cols = sphericalPoints.GetLength(1);
        SurfacePoint[,] cartesianPoints = new SurfacePoint[rows, cols];
        for (int row = 0; row < rows; row++)
            for (int col = 0; col < cols; col++)
            {
                SurfacePoint point = new SurfacePoint();

                PointDouble3D cartesian = sphericalPoints[row, col].ToCartesian();
                point.X = cartesian.X;
                point.Y = cartesian.Y;
                point.Z = cartesian.Z;
                cartesianPoints[row, col] = point;
            }

        return cartesianPoints;
    }

    /// <summary>
    /// Converts an array of points in spherical coordinates into an array of series points in Cartesian coordinates.
    /// </summary>
    /// <param name="sphericalPoints"></param>
    public static SeriesPoint3D[] ToCartesian(this SphericalPoint[] sphericalPoints)
    {
        int nN = sphericalPoints.Length;
        SeriesPoint3D[] cartesianPoints = new SeriesPoint3D[nN];

        for (int i = 0; i < nN; ++i)
        {
            SeriesPoint3D point = new SeriesPoint3D();

            PointDouble3D cartesian = sphericalPoints[i].ToCartesian();

            point.X = cartesian.X;
            point.Y = cartesian.Y;
            point.Z = cartesian.Z;
            cartesianPoints[i] = point;
        }

        return cartesianPoints;
    }

        #endregion

    /// <summary>
    /// Converts a single point in Cartesian coordinates into spherical coordinates.
    /// </summary>
    /// <param name="xyz"></param>
    public static SphericalPoint ToSpherical(this PointDouble3D xyz)
    {
        SphericalPoint sphericalPoint = new SphericalPoint();

        sphericalPoint.Distance = System.Math.Sqrt((xyz.X * xyz.X) + (xyz.Y * xyz.Y) + (xyz.Z * xyz.Z));

        // Elevation is measured up from the XZ plane, so the polar angle from +Y found by Acos is
        // turned into 90 minus that angle. At the origin the distance is 0, so Y/0 makes Acos
        // return NaN and the elevation is NaN as well.
        double thetaApprox = System.Math.Acos(xyz.Y / sphericalPoint.Distance);

        double thetaApprox2 = System.Math.PI / 2.0 - thetaApprox;
        sphericalPoint.ElevationAngle = 180.0 * thetaApprox2 / System.Math.PI;

        // Heading uses the same quadrant recovery as the cylindrical conversion, so a point
        // straight above or below the origin (X and Z both 0) gets heading 0.
        double theta = System.Math.Atan(xyz.Z / xyz.X);

        if (double.IsNaN(theta))
            theta = 0.0;
        else
            if ((theta == 0.0) && (xyz.X < 0))
            theta = System.Math.PI;
        else
                if (xyz.X < 0.0)
        {
            theta += System.Math.PI;
        }

        if (theta < 0)
            theta += 2 * System.Math.PI;

        sphericalPoint.HeadingAngle = 180.0 * theta / System.Math.PI % 360.0;

        return sphericalPoint;
    }
}

}
#pragma warning restore
