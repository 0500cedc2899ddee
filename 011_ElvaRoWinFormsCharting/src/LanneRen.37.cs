/*
 * Collects nested helper types for the LanneRen chart control: a theme settings class and its
 * defaults, 3D wall colours, a renderer configuration struct, and small context classes. The
 * context and blender classes carry all inputs in public fields and expose one method taking only
 * an index, which works on that index's entry of a series list or array. The X and Y axis label
 * classes turn a major-tick value into a pixel position and text, then add, drop or substitute
 * that label against an existing end label in a shared list. The mouse dispatch classes store a
 * chart and event arguments so that a parameterless call can forward them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using ElvaRo.WinForms;
using ElvaRo.WinForms.ChartEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.Primitives;
using ElvaRo.PlatformServices;
using ElvaRo.PublicInterfaces;
using ElvaRo.PublicDefinitions.MathStructures;
using ElvaRo.PublicDefinitions.StyleDefs;
using ElvaRo.Internal;

namespace ElvaRo.WinForms.Charting
{
public sealed partial class LanneRen : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
{ 
    /// <summary>
    /// DebuggerHidden stops the debugger from breaking or stepping inside this one-line wrapper.
    /// </summary>
    [DebuggerHidden()]
    private void CallBaseOnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
    {
        // A non-virtual call to the UserControl handler is only possible inside LanneRen itself.
        // MouseDoubleClickDispatch calls this wrapper because calling OnMouseDoubleClick on the
        // chart from a nested class would dispatch virtually to the most derived override instead.
        base.OnMouseDoubleClick(e);
    }

    #region theme basics
    /// <summary>
    /// Bag of colour and background settings whose only behaviour is the derived masterColor, the
    /// change flag raised by customPaletteSteps, and Dispose. A freshly constructed instance is
    /// fully populated; CustomDynamicBackgroundImage is the one setting that starts out null.
    /// </summary>
    public class ThemeBasics : IDisposable
    {
        /// <summary>
        /// Assigns a default to each settable property, so no property needs a null check after
        /// construction apart from the custom background image.
        /// </summary>
        public ThemeBasics()
        {
            //dynamic background
            this.CustomDynamicBackgroundImage = null;
            this.DynamicBackgroundLayout = BitmapFillLayout.Tile;
                        
            //generals
            this.MultiColorAxis = true;
            this.MultiColorSeries = true;
            // Each theme built here gets its own Wall3DColors instance, so two such themes do not
            // share wall colour settings.
            this.View3DWallsColoring = new Wall3DColors();
            
            #region ################# DEFAULTS #############################

            this.DynamicBackgroundImage = ElvaRo.WinForms.Charting.DynamicBackgroundImage.BrickWall;
            this.DynamicBackgroundFillStyle = RectFillStyle.ColorOverBitmap;
            this.SliceHueStep = (int)23;
            this.AlphaLevel = (int)127;
            this.BorderColor = LanneRen.qbtpm(127, 127, 127, (double)1);
            this.MarkerSingleColor = LanneRen.qbtpm(30, 255, 30, (double)1);
            this.GridColor = LanneRen.qbtpm(200, 200, 200, (double)0.18);
            this.ColorStrength = (double)1;
            // SectorSingleColor is the only ColorHSVA default in this constructor with an alpha
            // below 1.
            this.SectorSingleColor = ChartTools.ColorHSVA((double)80,(double)1,(double)1,(double)0.5);
            // The axis line, axis title and axis label defaults are built from identical qbtpm
            // arguments, so changing only one of these three lines makes those axis parts differ.
            this.AxisColor = LanneRen.qbtpm(254, 231, FeatureNumberTraderPro, (double)1);
            this.ColorSaturation = (double)1;
            this.ZoomRectcolor = LanneRen.qbtpm(255, 255, 255, (double)1);
            this.ForceLabelsWhite = (bool)false;
            this.ColorToGradient = LanneRen.qbtpm(100, 100, 100, (double)1);
            this.GradientStrength = (double)35;
            this.BackgroundColor = LanneRen.qbtpm(0, 0, 0, (double)0.8196078431372549);
            this.BackgroundGradientColor = LanneRen.qbtpm(0, 0, 0, (double)0.7058823529411765);
            this.GraphBackgroundColor = LanneRen.qbtpm(20, 20, 20, (double)0.8196078431372549);
            this.GraphBackgroundGradientColor = LanneRen.qbtpm(0, 0, 0, (double)0.8196078431372549);
            this.LegendFillColor = LanneRen.qbtpm(80, 80, 80, (double)130);
            this.LegendFillGradientColor = LanneRen.qbtpm(30, 30, 30, (double)130);
            // Ten steps above MinValue 0, with MaxValue ascending 1, 20, 30 and so on up to 100.
            // Each step colour is opaque with saturation and value 1, so the steps differ only in
            // hue.
            this.CustomPalette = new ValueRangePalette() {MinValue = (double)0, Steps = new List<PaletteStep>(){ new PaletteStep() {MaxValue = (double)1, Color = ChartTools.ColorHSVA((double)283,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)20, Color = ChartTools.ColorHSVA((double)253,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)30, Color = ChartTools.ColorHSVA((double)219,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)40, Color = ChartTools.ColorHSVA((double)181,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)50, Color = ChartTools.ColorHSVA((double)130,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)60, Color = ChartTools.ColorHSVA((double)77,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)70, Color = ChartTools.ColorHSVA((double)43,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)80, Color = ChartTools.ColorHSVA((double)9,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)90, Color = ChartTools.ColorHSVA((double)353,(double)1,(double)1,(double)1)},new PaletteStep() {MaxValue = (double)100, Color = ChartTools.ColorHSVA((double)326,(double)1,(double)1,(double)1)} } };
            // MasterHueDeg feeds masterColor together with ColorSaturation and ColorStrength,
            // which are set above.
            this.MasterHueDeg = (double)30;
            this.AxisTitleColor = LanneRen.qbtpm(254, 231, FeatureNumberTraderPro, (double)1);
            this.AxisLabelColor = LanneRen.qbtpm(254, 231, FeatureNumberTraderPro, (double)1);
            this.ChartTitleColor = LanneRen.qbtpm(255, 165, 0, (double)1);
            // These four colours each pass a qbtpm colour, a ColorHSVA colour and a fraction to
            // qbtpr. The legend text uses 0.3, while the annotation border and both scroll bar
            // fills use 0.5.
            this.LegendTextColor = LanneRen.qbtpr(LanneRen.qbtpm(255, 255, 255, (double)1), ChartTools.ColorHSVA((double)0,(double)1,(double)1,(double)1),(double)0.3);
            this.AnnotationBorderColor = LanneRen.qbtpr(LanneRen.qbtpm(0, 0, 0, (double)1), ChartTools.ColorHSVA((double)0,(double)1,(double)1,(double)1),(double)0.5);
            this.ScrollBarBackgroundFillColor = LanneRen.qbtpr(LanneRen.qbtpm(0, 0, 0, (double)1), ChartTools.ColorHSVA((double)45,(double)1,(double)1,(double)1),(double)0.5);
            this.ScrollBarFrontFillColor = LanneRen.qbtpr(LanneRen.qbtpm(0, 0, 0, (double)1), ChartTools.ColorHSVA((double)330,(double)1,(double)1,(double)1),(double)0.5);
            this.AnnotationTextColor = LanneRen.qbtpm(255, 255, 255, (double)1);
            this.darkLightBlendColor = LanneRen.qbtpm(255, 255, 255, (double)255);
            this.customPaletteSteps = new Color[]{ChartTools.ColorHSVA((double)-10,(double)1,(double)1,(double)1),ChartTools.ColorHSVA((double)45,(double)0,(double)1,(double)1),ChartTools.ColorHSVA((double)-45,(double)1,(double)1,(double)1)};
            // Assigning customPaletteSteps on the previous line raised this flag through the
            // setter. Clearing it here means a new theme reports unchanged steps, so this line
            // must stay after that assignment.
            this.CustomPaletteStepsChanged = (bool)false;
            // The colour is looked up by its name string.
            this.DataCursorResultTableTextColor = ChartTools.ConvertFromString("DimGray");

            #endregion
        }    
        
        #region colors
        /// <summary>
        /// Within this class, the hue is read only by masterColor.
        /// </summary>
        public double MasterHueDeg { get; set; }
        public int SliceHueStep { get; set; }
        public double ColorStrength { get; set; }
        public double ColorSaturation { get; set; }

        public bool MultiColorAxis { get; set; }
        public bool MultiColorSeries { get; set; }
        public Color SectorSingleColor { get; set; }
        public int AlphaLevel { get; set; }

        /// <summary>
        /// Recomputed on every read, so it follows later changes to its three inputs; alpha is
        /// always 1. With the defaults this is ChartTools.ColorHSVA(30, 1, 1, 1).
        /// </summary>
        public Color masterColor
        {
            get { return ChartTools.ColorHSVA(MasterHueDeg, ColorSaturation, ColorStrength, 1); }
        }

        /// <summary>
        /// Any assignment sets CustomPaletteStepsChanged, including null or the same array again.
        /// Editing elements of the current array does not, because only the setter raises the flag.
        /// </summary>
        public Color[] customPaletteSteps
        {
            get
            { return this._customPaletteSteps; }
            set
            { 
                this._customPaletteSteps = value;
                CustomPaletteStepsChanged = true;
            }
        }

        /// <summary>
        /// Code that writes this internal field directly bypasses the setter and leaves
        /// CustomPaletteStepsChanged untouched.
        /// </summary>
        internal Color[] _customPaletteSteps;

        /// <summary>
        /// Within this class, it is set true only by the customPaletteSteps setter and false only
        /// by the constructor.
        /// </summary>
        internal bool CustomPaletteStepsChanged { get; set; }

        public Color darkLightBlendColor { get; set; }
        #endregion

        #region backgrounds
        /// <summary>
        /// Dynamic Background layout
        /// </summary>
        public BitmapFillLayout DynamicBackgroundLayout { get; set; }

        /// <summary>
        /// Starts null. Dispose sets it back to null without disposing the image.
        /// </summary>
        public Image CustomDynamicBackgroundImage { get; set; }

        /// <summary>
        /// Choose custom dynamic background image type
        /// </summary>
        public DynamicBackgroundImage DynamicBackgroundImage{ get; set; }

        /// <summary>
        /// Choose dynamic background fill mode.
        /// </summary>
        public RectFillStyle DynamicBackgroundFillStyle { get; set; }
        #endregion

        #region specials
        public Color GridColor { get; set; }
        public bool ForceLabelsWhite { get; set; }
        public Color ZoomRectcolor { get; set; }
        public Color ColorToGradient { get; set; }
        public double GradientStrength { get; set; }
        public Color BorderColor { get; set; }
        #endregion

        #region backgrounds and foregrounds
        public Color BackgroundColor { get; set; }
        public Color BackgroundGradientColor { get; set; }
        public Color GraphBackgroundColor { get; set; }
        public Color GraphBackgroundGradientColor { get; set; }
        public Color LegendFillColor { get; set; }
        public Color LegendFillGradientColor { get; set; }

        public Color AxisTitleColor { get; set; }
        public Color AxisLabelColor { get; set; }
        public Color AxisColor { get; set; }
        public Color ChartTitleColor { get; set; }
        public Color LegendTextColor { get; set; }
        public Color AnnotationTextColor { get; set; }
        public Color AnnotationBorderColor { get; set; }
        public Color ScrollBarFrontFillColor { get; set; }
        public Color ScrollBarBackgroundFillColor { get; set; }
        public Color MarkerSingleColor { get; set; }
        #endregion

        /// <summary>
        /// 3D Wall coloring settings.
        /// </summary>
        public Wall3DColors View3DWallsColoring { get; set; }

        /// <summary>
        /// Color palette for pointgrids, maps etc.
        /// </summary>
        public ValueRangePalette CustomPalette { get; set; }

        /// <summary>
        /// Color for data cursor result table rows.
        /// </summary>
        public Color DataCursorResultTableTextColor { get; set; }

        /// <summary>
        /// Disposes the palette at most once: after the first call CustomPalette is null, so a
        /// repeated Dispose skips it. After disposal, CustomPalette and
        /// CustomDynamicBackgroundImage read as null, while every colour setting keeps its value.
        /// </summary>
        public void Dispose()
        { 
            if(CustomPalette != null)
                this.CustomPalette.Dispose();
            this.CustomPalette = null;
            this.CustomDynamicBackgroundImage = null;  
        }
    }

    /// <summary>
    /// Used in 3D -charts.
    /// </summary>
    public class Wall3DColors
    {
        public Color GridStrip1 { get; set; }
        public Color GridStrip2 { get; set; }
        public Color Ambient { get; set; }
        public Color Specular { get; set; }
        public Color Diffuse { get; set; }
        public Color Emissive { get; set; }

        public double SpecularPower { get; set; }

        /// <summary>
        /// Defaults: two translucent grey grid strips with alpha 226 and greys 80 and 30, opaque
        /// black ambient and emissive, light grey specular and diffuse, and specular power 5.
        /// </summary>
        public Wall3DColors()
        {
            GridStrip1 = System.Drawing.Color.FromArgb(226, 80, 80, 80);
            GridStrip2 = System.Drawing.Color.FromArgb(226, 30, 30, 30);
            Ambient = System.Drawing.Color.FromArgb(255, 0, 0, 0);
            Emissive = System.Drawing.Color.FromArgb(255, 0, 0, 0);
            Specular = System.Drawing.Color.FromArgb(255, 169, 169, 169);
            Diffuse = System.Drawing.Color.FromArgb(255, 220, 220, 220);
            SpecularPower = 5;
        }
    }
    #endregion

    #region structs

    /// <summary>
    /// The device choice fixes the minimum feature level and, together with the hardware flag, the
    /// renderer device type. Any eArenaDevice value other than kerwq.ghctk and kerwq.ghctj makes
    /// both members throw NotImplementedException.
    /// </summary>
    private struct ArenaConfiguration
    {
        public LanneRen.kerwq eArenaDevice;
        public bool bHardwareRasterizer;
            
        /// <summary>
        /// ghctk gives 9 and ghctj gives 11; bHardwareRasterizer plays no part in this value.
        /// </summary>
        public int MinFeatureLevel
        {
            get
            {
                if (eArenaDevice == LanneRen.kerwq.ghctk)
                    return 9;
                else if (eArenaDevice == LanneRen.kerwq.ghctj)
                    return 11;
                else
                    throw new NotImplementedException(global::tcxcn.pwimw(48495));
            }
        }

        /// <summary>
        /// Covers four combinations: ghctk selects the D9 types and ghctj the D11 types.
        /// bHardwareRasterizer false picks the SoftwareOnly variant and true the HardwareOnly one,
        /// so ghctj with true returns HardwareOnlyD11.
        /// </summary>
        public RendererDeviceType InferRendererDeviceType()
        {
            switch (eArenaDevice)
            {
                case LanneRen.kerwq.ghctk:
                    if (!this.bHardwareRasterizer)
                        return RendererDeviceType.SoftwareOnlyD9;
                    else
                        return RendererDeviceType.HardwareOnlyD9;

                case LanneRen.kerwq.ghctj:
                    if (!this.bHardwareRasterizer)
                        return RendererDeviceType.SoftwareOnlyD11;
                    else
                        return RendererDeviceType.HardwareOnlyD11;

                default:
                    throw new NotImplementedException(global::tcxcn.pwimw(48453));
            }
        }
    }

    #endregion

    #region methods private

    /// <summary>
    /// Used with Map.
    /// </summary>
    private class MapRenderSettings
    {
        /// <summary>
        /// Plain field holder with no methods; nothing in it checks widthPixels, heightPixels or
        /// margins against each other.
        /// </summary>
        public Map.RenderingOptimization renderingOptimization;
        public int widthPixels;
        public int heightPixels;
        public System.Windows.Forms.Padding margins;

        public ChartUpdateTypes updateType;
        public bool stateFlag1;
        public bool stateFlag2;
        public bool stateFlag3;

        public string text;
        public BitmapAntialiasOptions antialiasOptions;
    }

    /// <summary>
    /// All inputs are fields, so the caller must fill every field before calling PrepareSeries once
    /// per index. That includes segmentInfo and the shared arrays passed by ref.
    /// </summary>
    private sealed class BlockSeriesRenderContext
    {
        public List<BlockSeriesBase> series;
        public double rangeMin;
        public double rangeMax;
        public int pixelWidth;
        public int pixelHeight;
        public RenderingDefinitions.ColorRD[] colors;
        public float[][] bounds;
        public double[][,] values;
        public float[][][] coordinates;
        public float[][][,] meshCoordinates;
        public double[][][,] meshValues;
        public int quality;
        public bool fastMode;
        public LanneRen chart;
        public global::tcxag segmentInfo;

        /// <summary>
        /// The index must be valid for series, for chart.oapkj.dwbwe and for every segmentInfo
        /// array written below, since each is indexed with it directly. The series is flagged
        /// through nvjwn and prepared by wiueh with the shared arrays and true. Its segment
        /// geometry and per-series values are then copied into that index's slots.
        /// </summary>
        internal void PrepareSeries(int index)
        {
            this.series[index].nvjwn = true;
            this.series[index].wiueh(this.rangeMin, this.rangeMax, this.pixelWidth, this.pixelHeight, ref this.colors, ref this.bounds, ref this.values, ref this.coordinates, ref this.meshCoordinates, ref this.meshValues, this.quality, this.fastMode, this.chart.oapkj, true, index);
            // Top and height are read from the series' nvjga after wiueh has run. The top is
            // stored in jdkhu and the height in jdkhv.
            float segmentTop, segmentHeight;
            this.series[index].nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            this.chart.oapkj.dwbwe[index] = this.series[index].nvjes;
            this.segmentInfo.jdkia[index] = this.series[index].m_eLimitYToSegment;
            this.segmentInfo.jdkhv[index] = segmentHeight;
            this.segmentInfo.jdkhu[index] = segmentTop;
            this.segmentInfo.jdkhy[index] = this.series[index].nvjfz;
            this.segmentInfo.jdkhz[index] = this.series[index].nvjga;
            // The range is stored per index, so each slot records the rangeMin and rangeMax this
            // context used for that series.
            this.segmentInfo.jdkhw[index] = this.rangeMin;
            this.segmentInfo.jdkhx[index] = this.rangeMax;
        }
    }

    /// <summary>
    /// Holds one X axis's label inputs plus scratch results. AddMajorTickLabel overwrites
    /// tickCoordinate, tickPixel, labelText, labelWidth and labelLocation on each call, so these
    /// fields describe only the last tick processed.
    /// </summary>
    private sealed class XAxisLabelBuilder
    {
        public int labelGap;
        public float tickCoordinate;
        public AxisX axis;
        public double rangeMin;
        public double rangeMax;
        public double scaleParameter;
        public int scaleMode;
        public float minCoordinate;
        public float maxCoordinate;
        public int tickPixel;
        public bool drawLabels;
        public string labelText;
        public string labelFormat;
        public int widthDivisor;
        public int labelWidth;
        public int fontSize;
        public RenderingDefinitions.PointFloat labelLocation;
        public float labelY;
        public IEllipseStyle labelStyle;
        public RenderingDefinitions.ColorRD labelColor;
        public RenderingDefinitions.RectangleRD labelRect;

        /// <summary>
        /// Two labels centred at position and otherPosition collide when the centre distance is
        /// less than half of each width plus labelGap. With widths 24 and 20 and a gap of 5 the
        /// limit is 27, so centres 25 apart overlap and centres 30 apart do not.
        /// </summary>
        internal bool Overlaps(double position, double width, double otherPosition, double otherWidth)
        {
            return Math.Abs(position - otherPosition) < width / 2 + otherWidth / 2 + this.labelGap;
        }
        /// <summary>
        /// Performs exactly the same test as Overlaps.
        /// </summary>
        internal bool OverlapsEndLabel(double position, double width, double otherPosition, double otherWidth)
        {
            return Math.Abs(position - otherPosition) < width / 2 + otherWidth / 2 + this.labelGap;
        }
        /// <summary>
        /// Converts value to a pixel and builds its text, then adds, drops or substitutes its label
        /// in labels according to the end label at endLabelIndex. The overlaps delegate decides
        /// collisions, so the caller picks the rule; a null endLabel means there is nothing to
        /// compete with.
        /// </summary>
        internal void AddMajorTickLabel(double value, LabelInformation endLabel, int endLabelIndex, Func<double, double, double, double, bool> overlaps, ref List<LabelInformation> labels)
        {
            // ctlmk receives the range, its rimyb values, the scale settings and the coordinate
            // limits, and returns the tick coordinate, which is then rounded to a whole pixel.
            this.tickCoordinate = (float)this.axis.ctlmk(this.rangeMin, this.axis.rimyb(this.rangeMin), this.axis.rimyb(this.rangeMax), value, this.scaleParameter, this.scaleMode, this.minCoordinate, this.maxCoordinate);
            this.tickPixel = MathRoutines.RoundToInt(tickCoordinate);

            if (this.drawLabels && this.axis.m_bLabelsVisible)
            {
                int endLabelWidth = endLabel != null ? this.EstimateTextWidth(endLabel.TextEstimate) : 0;

                bool overlapsEndLabel;
                if (endLabel != null)
                    overlapsEndLabel = overlaps(this.tickPixel, endLabelWidth, endLabel.CenterLocationPixels.X, endLabelWidth);
                else
                    overlapsEndLabel = false;

                // Text from rimyl takes priority. Only when it is null or empty is the value
                // formatted with labelFormat and the hint from rimym.
                this.labelText = this.axis.rimyl(value);
                if (string.IsNullOrEmpty(this.labelText))
                {
                    string formatHint;
                    formatHint = this.axis.rimym(value);
                    this.labelText = this.axis.FormatAxisValue(value, this.labelFormat, formatHint, true);
                }

                // When both sources give an empty string, no label is produced for this tick.
                if (!string.IsNullOrEmpty(this.labelText))
                {
                    // The width estimate is characters times font size divided by widthDivisor,
                    // truncated: 4 characters at size 12 with divisor 2 give 24. A widthDivisor of
                    // zero or less yields 0, which also suppresses the label through the check
                    // below.
                    if (0 < this.widthDivisor)
                    {
                        //always overestimate estimate..
                        this.labelWidth = (int)((float)this.labelText.Length * (float)fontSize / widthDivisor);
                    }
                    else
                        this.labelWidth = 0;

                    // Ticks up to one pixel outside the limits are accepted. With minCoordinate 50
                    // and maxCoordinate 450, pixels 49 through 451 pass and 48 is rejected.
                    if (this.labelWidth > 0 && this.minCoordinate <= this.tickPixel + 1 && this.tickPixel - 1 <= this.maxCoordinate)
                    {
                        this.labelLocation.X = this.tickPixel;
                        this.labelLocation.Y = MathRoutines.RoundToInt(this.labelY);
                        LabelInformation label = new LabelInformation(this.axis.m_majorTickStyle, this.axis.m_title, labelText, this.labelLocation, this.labelStyle, this.labelColor, RectAlignment.TopLeft, (RectAlignment)this.axis.m_enumLabelsPos, this.axis.m_dLabelsAngle, ref this.labelRect);

                        // With no end label, the tick label is appended, keeping the order of the
                        // calls.
                        if (endLabel == null)
                        {
                            labels.Add(label);
                        }
                        else
                        {
                            // On a collision, the tick label replaces the end label's entry when
                            // m_bPreferEndPointLabelsOverNearbyMajorTick is set, and is discarded
                            // otherwise. Without a collision it is inserted at index 0, which
                            // moves every existing entry, the end label included, one place later.
                            int endWidth = this.EstimateTextWidth(endLabel.TextEstimate);
                            if (overlaps(this.tickPixel, this.labelWidth, endLabel.CenterLocationPixels.X, endWidth))
                            {
                                if (this.axis.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                    labels[endLabelIndex] = label;
                            }
                            else
                                labels.Insert(0, label);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// The float product is divided by widthDivisor and truncated: 5 characters at size 10 with
        /// divisor 3 give 16.
        /// </summary>
        internal int EstimateTextWidth(string text)
        {
            return (int)((float)text.Length * (float)this.fontSize / this.widthDivisor);
        }
    }

    /// <summary>
    /// Y-axis counterpart of XAxisLabelBuilder. Positions come from axis.umqef and collisions are
    /// judged on vertical centres alone. Text, format, X position, colour and output list live in
    /// the caller's kerxe state rather than in fields.
    /// </summary>
    private sealed class YAxisLabelBuilder
    {
        public int labelGap;
        public AxisY axis;
        public RenderingDefinitions.PointFloat labelLocation;
        public IEllipseStyle labelStyle;
        public RenderingDefinitions.RectangleRD labelRect;

        /// <summary>
        /// Label sizes play no part: centres closer than labelGap collide. With labelGap 12, pixels
        /// 100 and 111 collide but 100 and 112 do not.
        /// </summary>
        internal bool Overlaps(double position, double otherPosition)
        {
            return Math.Abs(position - otherPosition) < this.labelGap;
        }
        internal bool OverlapsEndLabel(double position, double otherPosition)
        {
            return Math.Abs(position - otherPosition) < this.labelGap;
        }

        /// <summary>
        /// Runs only when layout.rbrio and the axis's m_bLabelsVisible are both true. The text is
        /// written into state.ockkp and the finished label goes into state.ockkt.
        /// </summary>
        internal void AddMajorTickLabel(double value, LabelInformation endLabel, int endLabelIndex, Func<double, double, bool> overlaps, ref kerxd layout, ref kerxe state)
        {
            // umqef turns the value into a coordinate, which is rounded to the whole pixel used as
            // the label's Y.
            int tickPixel = MathRoutines.RoundToInt(this.axis.umqef(value));

            if (layout.rbrio && this.axis.m_bLabelsVisible)
            {
                bool overlapsEndLabel;
                if (endLabel != null)
                    overlapsEndLabel = overlaps(tickPixel, endLabel.CenterLocationPixels.Y);
                else
                    overlapsEndLabel = false;

                // rimyl text has priority; formatting with state.ockkq and the rimym hint is the
                // fallback when that text is null or empty.
                state.ockkp = this.axis.rimyl(value);
                if (string.IsNullOrEmpty(state.ockkp))
                {
                    string formatHint;
                    formatHint = this.axis.rimym(value);
                    state.ockkp = this.axis.FormatAxisValue(value, state.ockkq, formatHint, true);
                }

                if (!string.IsNullOrEmpty(state.ockkp))
                {
                    // Alignment stays Center when the axis has no major tick style.
                    RectAlignment alignment = RectAlignment.Center;
                    if (this.axis.m_majorTickStyle != null)
                        alignment = (RectAlignment)this.axis.m_majorTickStyle.m_enumAlignment;

                    // X comes from state.ockkr and Y from the tick pixel. The same labelLocation
                    // is passed as both the first and the fourth constructor argument.
                    this.labelLocation.X = state.ockkr;
                    this.labelLocation.Y = tickPixel;
                    LabelInformation label = new LabelInformation(this.labelLocation, null, state.ockkp, this.labelLocation, this.labelStyle, state.ockks, alignment, RectAlignment.TopLeft, this.axis.m_dLabelsAngle, ref this.labelRect);

                    if (endLabel == null)
                    {
                        state.ockkt.Add(label);
                    }
                    else
                    {
                        // Same end-label rule as the X builders: replace the end label's entry or
                        // drop the tick label on a collision, otherwise insert at index 0.
                        if (overlaps(tickPixel, endLabel.CenterLocationPixels.Y))
                        {
                            if (this.axis.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                state.ockkt[endLabelIndex] = label;
                        }
                        else
                            state.ockkt.Insert(0, label);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dispatch takes no parameters, so chart and args must both be set before it runs; it passes
    /// args unchanged to qbumo.
    /// </summary>
    private sealed class MouseEventDispatchA
    {
        public LanneRen chart;
        public System.Windows.Forms.MouseEventArgs args;

        internal void Dispatch()
        {
            this.chart.qbumo(this.args);
        }
    }

    /// <summary>
    /// Same stored-field pattern as MouseEventDispatchA, forwarding to qbump.
    /// </summary>
    private sealed class MouseEventDispatchB
    {
        public LanneRen chart;
        public System.Windows.Forms.MouseEventArgs args;

        internal void Dispatch()
        {
            this.chart.qbump(this.args);
        }
    }

    /// <summary>
    /// Same stored-field pattern, forwarding to qbumq.
    /// </summary>
    private sealed class MouseEventDispatchC
    {
        public LanneRen chart;
        public System.Windows.Forms.MouseEventArgs args;

        internal void Dispatch()
        {
            this.chart.qbumq(this.args);
        }
    }

    /// <summary>
    /// Same stored-field pattern, forwarding to qbumr.
    /// </summary>
    private sealed class MouseEventDispatchD
    {
        public LanneRen chart;
        public System.Windows.Forms.MouseEventArgs args;

        internal void Dispatch()
        {
            this.chart.qbumr(this.args);
        }
    }

    /// <summary>
    /// Same stored-field pattern, forwarding to CallBaseOnMouseDoubleClick.
    /// </summary>
    private sealed class MouseDoubleClickDispatch
    {
        public LanneRen chart;
        public System.Windows.Forms.MouseEventArgs args;

        internal void Dispatch()
        {
            this.chart.CallBaseOnMouseDoubleClick(this.args);
        }
    }

    /// <summary>
    /// Prepares only block series bound to axisX, passing false to wiueh and writing no segment
    /// data, unlike BlockSeriesRenderContext.
    /// </summary>
    private sealed class BlockSeriesAxisRenderContext
    {
        public List<BlockSeriesBase> series;
        public AxisX axisX;
        public double rangeMin;
        public double rangeMax;
        public int pixelWidth;
        public int pixelHeight;
        public RenderingDefinitions.ColorRD[] colors;
        public float[][] bounds;
        public double[][,] values;
        public float[][][] coordinates;
        public float[][][,] meshCoordinates;
        public double[][][,] meshValues;
        public int quality;
        public bool fastMode;
        public LanneRen chart;

        internal void PrepareSeries(int index)
        {
            // Series whose nvjfz is not axisX get bounds of four zeros instead, so bounds receives
            // an entry for every index; bounds must therefore already be sized for all series.
            if (this.series[index].nvjfz == this.axisX)
            {
                this.series[index].wiueh(this.rangeMin, this.rangeMax, this.pixelWidth, this.pixelHeight, ref this.colors, ref this.bounds, ref this.values, ref this.coordinates, ref this.meshCoordinates, ref this.meshValues, this.quality, this.fastMode, this.chart.oapkj, false, index);
            }
            else
                this.bounds[index] = new float[4] { 0, 0, 0, 0 };
        }
    }

    /// <summary>
    /// The index refers to chart.m_viewXY.m_listDigitalLineSeries, not to a list stored in this
    /// class.
    /// </summary>
    private sealed class DigitalLineSeriesRenderContext
    {
        public LanneRen chart;
        public AxisX axisX;
        public double rangeMin;
        public double rangeMax;
        public int pixelWidth;
        public int pixelHeight;

        internal void PrepareSeries(int index)
        {
            DigitalLineSeries series = this.chart.m_viewXY.m_listDigitalLineSeries[index];
            // A series is prepared only when it is visible, both axis indices are non-negative,
            // nvjga and nvjfz are both set, and nvjfz is axisX. Any other series is skipped with
            // nothing written, unlike the zero bounds of the block series context.
            if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0 && series.nvjga != null && series.nvjfz != null && series.nvjfz == this.axisX)
            {
                series.sedcb(this.rangeMin, this.rangeMax, this.pixelWidth, this.pixelHeight);
            }
        }
    }

    /// <summary>
    /// Same logic as YAxisLabelBuilder, working on kerxn layout and kerxo state. The gate is
    /// layout.vrwlv, the text goes to state.edfyp, the fallback format is state.edfyq, the X
    /// position is state.edfyr, the colour argument is state.edfys and the output list is
    /// state.edfyt.
    /// </summary>
    private sealed class YAxisLabelPlacer
    {
        public int labelGap;
        public AxisY axis;
        public RenderingDefinitions.PointFloat labelLocation;
        public IEllipseStyle labelStyle;
        public RenderingDefinitions.RectangleRD labelRect;

        internal bool Overlaps(double position, double otherPosition)
        {
            return Math.Abs(position - otherPosition) < this.labelGap;
        }
        internal bool OverlapsEndLabel(double position, double otherPosition)
        {
            return Math.Abs(position - otherPosition) < this.labelGap;
        }

        internal void AddMajorTickLabel(double value, LabelInformation endLabel, int endLabelIndex, Func<double, double, bool> overlaps, ref kerxn layout, ref kerxo state)
        {
            // The rounded umqef coordinate becomes both the collision position and the label's Y.
            int tickPixel = MathRoutines.RoundToInt(this.axis.umqef(value));

            if (layout.vrwlv && this.axis.m_bLabelsVisible)
            {
                bool overlapsEndLabel;
                if (endLabel != null)
                    overlapsEndLabel = overlaps(tickPixel, endLabel.CenterLocationPixels.Y);
                else
                    overlapsEndLabel = false;

                // rimyl text wins; state.edfyq with the rimym hint is used only when it is null or
                // empty.
                state.edfyp = this.axis.rimyl(value);
                if (string.IsNullOrEmpty(state.edfyp))
                {
                    string formatHint;
                    formatHint = this.axis.rimym(value);
                    state.edfyp = this.axis.FormatAxisValue(value, state.edfyq, formatHint, true);
                }

                if (!string.IsNullOrEmpty(state.edfyp))
                {
                    // Center is kept when the axis has no major tick style.
                    RectAlignment alignment = RectAlignment.Center;
                    if (this.axis.m_majorTickStyle != null)
                        alignment = (RectAlignment)this.axis.m_majorTickStyle.m_enumAlignment;

                    this.labelLocation.X = state.edfyr;
                    this.labelLocation.Y = tickPixel;
                    LabelInformation label = new LabelInformation(this.labelLocation, null, state.edfyp, this.labelLocation, this.labelStyle, state.edfys, alignment, RectAlignment.TopLeft, this.axis.m_dLabelsAngle, ref this.labelRect);

                    if (endLabel == null)
                    {
                        state.edfyt.Add(label);
                    }
                    else
                    {
                        // On a collision the end label's entry is replaced only if the axis flag
                        // is set, otherwise the tick label is dropped. A non-colliding label goes
                        // to the front of state.edfyt.
                        if (overlaps(tickPixel, endLabel.CenterLocationPixels.Y))
                        {
                            if (this.axis.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                state.edfyt[endLabelIndex] = label;
                        }
                        else
                            state.edfyt.Insert(0, label);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same fields, text fallback, width estimate, one-pixel window and end-label rules as
    /// XAxisLabelBuilder. The end label's width is estimated only inside the branch that needs it.
    /// </summary>
    private sealed class XAxisLabelPlacer
    {
        public int labelGap;
        public float tickCoordinate;
        public AxisX axis;
        public double rangeMin;
        public double rangeMax;
        public double scaleParameter;
        public int scaleMode;
        public float minCoordinate;
        public float maxCoordinate;
        public int tickPixel;
        public bool drawLabels;
        public string labelText;
        public string labelFormat;
        public int widthDivisor;
        public int labelWidth;
        public int fontSize;
        public RenderingDefinitions.PointFloat labelLocation;
        public float labelY;
        public IEllipseStyle labelStyle;
        public RenderingDefinitions.ColorRD labelColor;
        public RenderingDefinitions.RectangleRD labelRect;

        internal bool Overlaps(double position, double width, double otherPosition, double otherWidth)
        {
            return Math.Abs(position - otherPosition) < width / 2 + otherWidth / 2 + this.labelGap;
        }
        internal bool OverlapsEndLabel(double position, double width, double otherPosition, double otherWidth)
        {
            return Math.Abs(position - otherPosition) < width / 2 + otherWidth / 2 + this.labelGap;
        }
        internal void AddMajorTickLabel(double value, LabelInformation endLabel, int endLabelIndex, Func<double, double, double, double, bool> overlaps, ref List<LabelInformation> labels)
        {
            this.tickCoordinate = (float)this.axis.ctlmk(this.rangeMin, this.axis.rimyb(this.rangeMin), this.axis.rimyb(this.rangeMax), value, this.scaleParameter, this.scaleMode, this.minCoordinate, this.maxCoordinate);
            this.tickPixel = MathRoutines.RoundToInt(tickCoordinate);

            if (this.drawLabels && this.axis.m_bLabelsVisible)
            {
                this.labelText = this.axis.rimyl(value);
                if (string.IsNullOrEmpty(this.labelText))
                {
                    string formatHint = this.axis.rimym(value);
                    this.labelText = this.axis.FormatAxisValue(value, this.labelFormat, formatHint, true);
                }

                if (!string.IsNullOrEmpty(this.labelText))
                {
                    // A widthDivisor of zero or less gives width 0, and the window check below
                    // then rejects the label.
                    if (0 < this.widthDivisor)
                    {
                        //always overestimate estimate..
                        this.labelWidth = (int)((float)this.labelText.Length * (float)this.fontSize / this.widthDivisor);
                    }
                    else
                        this.labelWidth = 0;

                    // Accepts tick pixels from minCoordinate minus 1 to maxCoordinate plus 1.
                    if (this.labelWidth > 0 && this.minCoordinate <= this.tickPixel + 1 && this.tickPixel - 1 <= this.maxCoordinate)
                    {
                        this.labelLocation.X = this.tickPixel;
                        this.labelLocation.Y = MathRoutines.RoundToInt(this.labelY);
                        LabelInformation label = new LabelInformation(this.axis.m_majorTickStyle, this.axis.m_title, labelText, this.labelLocation, this.labelStyle, this.labelColor, RectAlignment.TopLeft, (RectAlignment)this.axis.m_enumLabelsPos, this.axis.m_dLabelsAngle, ref this.labelRect);

                        if (endLabel == null)
                        {
                            labels.Add(label);
                        }
                        else
                        {

                            int endWidth = this.EstimateTextWidth(endLabel.TextEstimate);
                            // A collision substitutes or drops the label depending on
                            // m_bPreferEndPointLabelsOverNearbyMajorTick. Otherwise the label is
                            // inserted at index 0, shifting every existing entry one place.
                            if (overlaps(this.tickPixel, this.labelWidth, endLabel.CenterLocationPixels.X, endWidth))
                            {
                                if (this.axis.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                    labels[endLabelIndex] = label;
                            }
                            else
                                labels.Insert(0, label);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Truncated estimate: 6 characters at size 9 with divisor 4 give 13.
        /// </summary>
        internal int EstimateTextWidth(string text)
        {
            return (int)((float)text.Length * (float)this.fontSize / widthDivisor);
        }
    }

    /// <summary>
    /// Forwards series[index] to qbufy with the stored width, range, scale, quality and fastMode;
    /// series must have an entry at that index.
    /// </summary>
    private sealed class PointLineSeriesRenderContext
    {
        public LanneRen chart;
        public List<PointLineSeriesBase> series;
        public int pixelWidth;
        public double rangeMin;
        public double rangeMax;
        public double scale;
        public int quality;
        public bool fastMode;

        internal void PrepareSeries(int index)
        {
            this.chart.qbufy(this.series[index], this.pixelWidth, this.rangeMin, this.rangeMax, this.scale, this.quality, this.fastMode);
        }
    }

    /// <summary>
    /// Like the point line context but with no fastMode, forwarding to qbugb.
    /// </summary>
    private sealed class HighLowSeriesRenderContext
    {
        public LanneRen chart;
        public IList<HighLowSeriesBase> series;
        public int pixelWidth;
        public double rangeMin;
        public double rangeMax;
        public double scale;
        public int quality;

        internal void PrepareSeries(int index)
        {
            this.chart.qbugb(this.series[index], this.pixelWidth, this.rangeMin, this.rangeMax, this.scale, this.quality);
        }
    }

    /// <summary>
    /// Also passes axisX, placed between the pixel width and the range, to qbufz.
    /// </summary>
    private sealed class StockSeriesRenderContext
    {
        public LanneRen chart;
        public IList<StockSeries> series;
        public int pixelWidth;
        public AxisX axisX;
        public double rangeMin;
        public double rangeMax;
        public double scale;
        public int quality;

        internal void PrepareSeries(int index)
        {
            this.chart.qbufz(this.series[index], this.pixelWidth, this.axisX, this.rangeMin, this.rangeMax, this.scale, this.quality);
        }
    }

    /// <summary>
    /// Replaces values[index] in place with hqdse applied to the old value, target and the constant
    /// 50. Each call touches only its own index, so calls with different indexes never write the
    /// same slot.
    /// </summary>
    private sealed class ValueBlender
    {
        public int[] values;
        public int target;

        internal void Blend(int index)
        {
            this.values[index] = global::tcwxo.hqdse(this.values[index], this.target, 50d);
        }
    }

    /// <summary>
    /// Two arrays handed around together; PairBlender reads and writes only primary.
    /// </summary>
    private sealed class IntArrayPair
    {
        public int[] primary;
        public int[] secondary;
    }

    /// <summary>
    /// Same update as ValueBlender but through arrays.primary, leaving secondary untouched. arrays
    /// must be set before Blend runs.
    /// </summary>
    private sealed class PairBlender
    {
        public int target;
        public IntArrayPair arrays;

        internal void Blend(int index)
        {
            this.arrays.primary[index] = global::tcwxo.hqdse(this.arrays.primary[index], this.target, 50d);
        }
    }

    #endregion

}

}
