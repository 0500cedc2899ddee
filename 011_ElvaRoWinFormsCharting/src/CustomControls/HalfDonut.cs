using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Views;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.CustomControls
{   
    /// <summary>
    /// Creates a HalfDonut User Control.
    /// </summary>
    [ToolboxBitmap(typeof(LightningChart), "HalfDonut.bmp")]
    public partial class HalfDonut : UserControl
    {
        /// <summary>
        /// Defines the color scale used by the HalfDonut UserControl.
        /// </summary>
        public enum ColorScale
        {
            /// <summary>
            /// Saturation and alpha are always set to 1.
            /// </summary>
            HSV,
            /// <summary>
            /// Saturation and alpha can be manually changed.
            /// </summary>
            HSVA,
            /// <summary>
            /// Slices are added with their own color when AddSlice is used.
            /// </summary>
            Slice
        }

        //private Part1 of the code
        #region
        //the internal chart itself
        /// <summary>
        /// Object of LanneRen type which is the underlying control used by the HalfDonut.
        /// Does not need to be called upon external use of the control.
        /// </summary>
        private LightningChart HDChart = null;

        /// <summary>
        /// List of Slices used to store the SectorSeries in a Polar Chart.
        /// </summary>
        private SectorList HDSliceSeries = null;

        /// <summary>
        /// List of the slice values (percentages).
        /// </summary>
        private List<double> HDSliceValues = null;

        /// <summary>
        /// List of the slice colors, used when color scale is set to Slice.
        /// </summary>
        private List<Color> HDSliceColors = null;

        /// <summary>
        /// Annotation at the start point of the needle indicator.
        /// </summary>
        private AnnotationPolar HDAnnotationLeft;

        /// <summary>
        /// Annotation at the end point of the needle indicator.
        /// </summary>
        private AnnotationPolar HDAnnotationRight;

        /// <summary>
        /// Annotation in the middle of the chart.
        /// </summary>
        private AnnotationPolar HD_AnnotationMiddle;

        /// <summary>
        /// Marker sector (black slice).
        /// </summary>
        private Sector m_Marker = new Sector();

        /// <summary>
        /// Rotation angle of the needle indicator.
        /// </summary>
        private double HD_DEFANGLE = 220;

        /// <summary>
        /// Angular offset of the start and end point annotations.
        /// </summary>
        private double HD_PointerAngle = 15;

        /// <summary>
        /// Amplitude of the start and end point annotations.
        /// </summary>
        private double HD_PointerAmp = 85;

        /// <summary>
        /// Sum of the values of the hidden slices.
        /// </summary>
        private double HD_annotationValue;

        /// <summary>
        /// Starting angle of circumference.
        /// </summary>
        private double HDStartAngle = 0;
        public double StartAngle
        {
            get { return HDStartAngle; }
            set
            {
                // Values outside 0 up to EndAngle (EndAngle excluded) are silently ignored, so
                // StartAngle always stays below EndAngle.
                if (value < HDEndAngle && value >= 0)
                {
                    HDStartAngle = value;
                    HD_AnglesChanged();
                    HD_UpdateSideTextLocation();
                }
            }
        }

        /// <summary>
        /// final angle of circumference.
        /// </summary>
        private double HDEndAngle = 220;
        public double EndAngle
        {
            get { return HDEndAngle; }
            set
            {
                // Values outside StartAngle (excluded) up to 360 are silently ignored, so the arc
                // never has zero or negative width.
                if (value > HDStartAngle && value <=360)
                {
                    HDEndAngle = value;
                    HD_AnglesChanged();
                    HD_UpdateSideTextLocation();
                }
            }
        }

        /// <summary>
        /// Rotation angle of circumference. Only angles from 0 degrees to 360 degrees are allowed.
        /// </summary>
        private double HDAngleOrigin = 160;
        public double AngleOrigin
        {
            get { return HDAngleOrigin; }
            set
            {
                // Values outside 0 to 360 are silently ignored.
                if (value <= 360 && value >= 0)
                {
                    HDAngleOrigin = value;

                    // Rotates the whole polar axis. Sector angles stay relative to this origin.
                    HDChart.ViewPolar.Axes[0].AngleOrigin = HDAngleOrigin;
                    HD_AnglesChanged();
                }
            }
        }

        /// <summary>
        /// Title of the half donut.
        /// </summary>
        private string HDTitle = "HalfDonut";
        public string Title
        {
            get { return HDTitle; }
            set
            {
                HDTitle = value;
                HDChart.Title.Text = HDTitle;
            }
        }

        /// <summary>
        /// Angle start of end point of needle.
        /// </summary>
        private double HD_SectorAnnotation1;

        /// <summary>
        /// Angle end of end point of needle.
        /// </summary>
        private double HD_SectorAnnotation2;

        /// <summary>
        /// Marker value, angle of circumference is calculated based on this.
        /// </summary>
        private double HDMarkerValue = 0;
        public double MarkerValue
        {
            get { return HDMarkerValue; }
            set
            {
                HDMarkerValue = value;
                // Passes true so the slice angles and the needle are recalculated along with the
                // marker.
                HD_MarkerUpdate(true);
            }
        }

        /// <summary>
        /// Sets the amount of digits displayed in the indicator. Default is 3.
        /// </summary>
        private int HDDigits = 3;
        public int Digits
        {
            get { return HDDigits; }
            set
            {
                HDDigits = value;
                HD_IndicatorUpdate();
            }
        }

        /// <summary>
        /// Option to change the MarkerText offset in percentage, which appears when hovering pointer over marker.
        /// </summary>
        private int HDMarkerTextOffsetRadialPercentage = 115;
        public int MarkerTextOffsetRadialPercentage
        {
            get { return HDMarkerTextOffsetRadialPercentage; }
            set
            {
                BeginUpdate();
                HDMarkerTextOffsetRadialPercentage = value;
                // Controls how far from the centre the marker title is drawn, as a percentage.
                m_Marker.Title.RadialOffsetPercentage = HDMarkerTextOffsetRadialPercentage;
                HD_MarkerUpdate();
                EndUpdate();
            }
        }

        /// <summary>
        /// This string is added to the start of the indicator on the donut in the line with the end point indicator.
        /// </summary>
        private string HDIndicatorStartText = "(";
        public string IndicatorStartText
        {
            get { return HDIndicatorStartText; }
            set
            {
                HDIndicatorStartText = value;
                HD_IndicatorUpdate();
            }
        }

        /// <summary>
        /// This string is added to the end of the indicator on the donut in the line with the end point indicator.
        /// </summary>
        private string HDIndicatorEndText = "%)";
        public string IndicatorEndText
        {
            get { return HDIndicatorEndText; }
            set
            {
                HDIndicatorEndText = value;
                HD_IndicatorUpdate();
            }
        }

        /// <summary>
        /// Sets an annotation overlay above the main chart.
        /// </summary>
        private AnnotationPolar HDOverlayAnnotation = new AnnotationPolar()
        {
            Style = AnnotationStyle.Rectangle,
            TargetCoordinateSystem = AnnotationTargetCoordinates.ScreenCoordinates,
            LocationCoordinateSystem = CoordinateSystem.ScreenCoordinates,
            Text = "",
            AllowUserInteraction = false,
            Visible = false
        };
        public AnnotationPolar OverlayAnnotation
        {
            get { return HDOverlayAnnotation; }
            set { HDOverlayAnnotation = value; }
        }

        /// <summary>
        /// Sets the hover text content when cursor is over a slice. Default is Default, which is content of selected slice.
        /// </summary>
        public enum HoverAnnotationText
        {
            Default,
            Custom
        }
        private HoverAnnotationText SelectedHoverAnnotationText = HoverAnnotationText.Default;

        /// <summary>
        /// Text shown when the cursor is over a slice and the hover text is Custom.
        /// </summary>
        private string HDCustomHoverText = "";
        public string CustomHoverText
        {
            get { return HDCustomHoverText; }
            set { HDCustomHoverText = value; }
        }

        /// <summary>
        /// Sets the starting value for color hue of first color. Only for ColorScale HSV.
        /// </summary>
        private double HDStartingColorValue = 0;
        public double StartingColorValue
        {
            get { return HDStartingColorValue; }
            set
            {
                HDStartingColorValue = value;
                HD_SetColor();
            }
        }

        /// <summary>
        /// Sets the stepped difference in color hue of following slices (positive values are clockwise, negative ccw). Only for ColorScale HSV.
        /// </summary>
        private double HDColorStep = 3;
        public double ColorStep
        {
            get { return HDColorStep; }
            set
            {
                HDColorStep = value;
                HD_SetColor();
            }
        }
        #endregion

        //private Part2 of the code
        #region

        /// <summary>
        /// HalfDonut Control constructor.
        /// </summary>
        public HalfDonut()
        {
            // The angle calculation must run before setup, because the needle's initial target
            // angle is read from HD_SectorAnnotation1.
            InitializeComponent();

            HD_AngleCalculation();
            HD_SetupChart();
        }

        /// <summary>
        /// Adds a slice to the half donut.
        /// </summary>
        /// <param name="SliceValue"></param>
        /// <param name="SliceIndicator"></param>
        public void AddSlice(double SliceValue, string SliceIndicator, Color color)
        {
            HD_addSlice(SliceValue, SliceIndicator, color);
        }
        
        /// <summary>
        /// Gets the inner LanneRen reference used for HalfDonut.
        /// </summary>
        /// <returns></returns>
        public LightningChart GetInternalChart()
        {
            return HDChart;
        }

        /// <summary>
        /// Gets the annotation at the start point of the needle indicator.
        /// </summary>
        public AnnotationPolar GetLeftSideText()
        {
            return HDAnnotationLeft;
        }

        /// <summary>
        /// Gets the annotation at the end point of the needle indicator.
        /// </summary>
        public AnnotationPolar GetRightSideText()
        {
            return HDAnnotationRight;
        }

        /// <summary>
        /// Gets the marker sector.
        /// </summary>
        public Sector GetMarker()
        {
            // Sector 0 is always the marker, created first in setup.
            return HDSliceSeries[0];
        }

        /// <summary>
        /// Gets the needle annotation.
        /// </summary>
        public AnnotationPolar GetNeedle()
        {
            // Annotation 0 is the needle, because setup adds it first.
            return HDChart.ViewPolar.Annotations[0];
        }
       
        /// <summary>
        /// Sets the color of the background control of the chart (not the chart background thus slice color).
        /// </summary>
        public Color HalfDonutBackgroundColor
        {
            get { return HDChart.Background.Color; }
            set { HDChart.Background.Color = value;  }
        }

        /// <summary>
        ///Sets the color of the needle indicator.
        /// </summary>
        private Color HDNeedleColor = Color.Gray;
        public Color NeedleColor
        {
            get { return HDNeedleColor; }
            set
            {
                HDNeedleColor = value;
                HD_NeedleColorUpdate();
            }
        }
        
        /// <summary>
        /// Sets the color of the inner circle of the chart (middle grey portion). 
        /// </summary>
        private Color HDInnerCircleColor = Color.Gray;
        public Color InnerCircleColor
        {
            get { return HDInnerCircleColor; }
            set
            {
                HDInnerCircleColor = value;
                HD_CircleFillUpdate();
            }
        }
        /// <summary>
        /// Sets the color of the marker (black portion that displays percentage).
        /// </summary>
        private Color HDMarkerColor = Color.FromArgb(250, 0, 0, 0);
        public Color MarkerColor
        {
            get { return HDMarkerColor; }
            set
            {
                HDMarkerColor = value;
                HD_MarkerColorUpdate();
            }
        }

        /// <summary>
        /// Sets the width of the marker portion on the chart. Maximum is 1.
        /// </summary>
        private double HDMarkerWidth = 0.5;
        public double MarkerWidth
        {
            get { return HDMarkerWidth; }
            set
            {
                HDMarkerWidth = value;
                HD_MarkerUpdate();
            }
        }

        /// <summary>
        /// Sets the visibility of the needle indicator in the chart. Default is TRUE.
        /// </summary>
        private bool HDShowNeedle = true;
        public bool ShowNeedle
        {
            get { return HDShowNeedle; }
            set
            {
                HDShowNeedle = value;
                HD_NeedleVisibilityUpdate();
            }
        }

        /// <summary>
        /// Dispose function to prevent memory leaks of the HalfDonut Control.
        /// </summary>
        public void Dispose()
        {
            // Disposes the inner chart, then the control itself.
            HD_Dispose();
            base.Dispose();
        }
        #endregion

        //public functions
        #region
        /// <summary>
        /// If true shows the LegendBox with the percentage indicator, else just the chart is shown with all its props.
        /// </summary>
        private bool HDShowLegendBox = true;
        public bool ShowLegendBox
        {
            get { return HDShowLegendBox; }
            set
            { 
                HDShowLegendBox = value;
                HDChart.ViewPolar.LegendBox.Visible = HDShowLegendBox;
            }
        }

        /// <summary>
        /// Allows the selection of colors to be used on inner Donut Slices.
        /// Slices can be added externally on slice palette colors (slices can be removed internally). 
        /// </summary>
        private ColorScale HDSelectedColorPalette = ColorScale.HSV;
        public ColorScale SelectedColorPalette
        {
            get { return HDSelectedColorPalette; }
            set
            {
                HDSelectedColorPalette = value;
                HD_SetColor();
            }
        }

        /// <summary>
        /// Determines what happens when a slice is clicked: Disabled - default; Remove - slice is removed from chart; Hides - slice is hidden.
        /// </summary>
        public enum SliceClickFunction
        {
            Disabled,
            Remove,
            Hides
        }
        private SliceClickFunction HDSliceClickFunction = SliceClickFunction.Disabled;
        public SliceClickFunction SliceClick
        {
            get { return HDSliceClickFunction; }
            set { HDSliceClickFunction = value; }
        }

        /// <summary>
        /// Defines if the value displayed in the needle is percentual and the overall value, or a custom string value.
        /// </summary>
        public enum NeedleValueTypes
        {
            PercentualAndOverall,
            Custom
        }
        private NeedleValueTypes HDNeedleValueType = NeedleValueTypes.PercentualAndOverall;
        public NeedleValueTypes NeedleValueType
        {
            get { return HDNeedleValueType; }
            set 
            { 
                HDNeedleValueType = value;
                // Passes true so the slices and marker are also refreshed after the title format
                // changes.
                HD_AngleValueUpdate(true);
            }
        }

        /// <summary>
        /// Needle value.
        /// </summary>
        private double HDNeedleValue = 0;
        public double NeedleValue
        {
            get { return HDNeedleValue; }
            // The value is stored only when at least one slice exists and the needle is shown.
            set { HD_NeedleValueChange(value, true); }
        }

        /// <summary>
        /// Selectable content for annotation of end and start point of needle indicator.
        /// </summary>
        public enum EndAndStartPointTexts
        {
            Default,
            Custom
        }
        private EndAndStartPointTexts HDEndAndStartPointText = EndAndStartPointTexts.Default;
        public EndAndStartPointTexts EndAndStartPointText
        {
            get { return HDEndAndStartPointText; }
            set
            {
                HDEndAndStartPointText = value;
                // The side texts are rebuilt inside the angle recalculation.
                HD_StartAngleChanged(true);
            }
        }

        /// <summary>
        /// String for custom needle indicator for NeedleValueType = Custom.
        /// </summary>
        private string HDCustomNeedleText = "";
        public string CustomNeedleText
        {
            get { return HDCustomNeedleText; }
            set
            {
                HDCustomNeedleText = value;
                HD_AngleValueUpdate();
            }
        }

        /// <summary>
        /// Text placed in front of the marker value. Useful for custom needle value types.
        /// </summary>
        private string HDCustomMarkerText = "";
        public string CustomMarkerText
        {
            get { return HDCustomMarkerText; }
            set
            {
                HDCustomMarkerText = value;
                HD_MarkerUpdate();
            }
        }


        /// <summary>
        /// String for custom start point of needle indicator.
        /// </summary>
        private string HDCustomLeftSideText = "□";
        public string CustomLeftSideText
        {
            get { return HDCustomLeftSideText; }
            set
            {
                HDCustomLeftSideText = value;
                HD_annotationUpdate();
            }
        }

        /// <summary>
        /// String for custom end point of needle indicator.
        /// </summary>
        private string HDCustomRightSideText = "▬";
        public string CustomRightSideText
        {
            get { return HDCustomRightSideText; }
            set
            {
                HDCustomRightSideText = value;
                HD_annotationUpdate();
            }
        }

        /// <summary>
        ///Flag that disables or enables the tooltip inside the donut (also the custom annotation)
        /// </summary>
        private bool HDShowToolTip = true;
        public bool ShowToolTip
        {
            get { return HDShowToolTip; }
            set
            {
                // Only stores the flag. The mouse-move handler reads it on the next move.
                if (HDShowToolTip != value)
                {
                    HDShowToolTip = value;
                }
            }
        }

        /// <summary>
        /// Content of the MiddleText property.
        /// </summary>
        private string HDMiddleText = "";
        public string MiddleText
        {
            get { return HDMiddleText; }
            set
            {
                HDMiddleText = value;
                // Setup must have run before this, because the middle annotation is created there.
                HD_AnnotationMiddle.Text = HDMiddleText;
            }
        }

        /// <summary>
        ///  Location of the middle text (amplitude cannot exceed 50).
        /// </summary>
        private PointPolar HDMiddleTextLocation = new PointPolar(290, 35, null);
        public PointPolar MiddleTextLocation
        {
            get { return HDMiddleTextLocation; }
            set
            {
                HDMiddleTextLocation = value;
                HD_AnnotationMiddle.LocationAxisValues = HDMiddleTextLocation;
            }
        }

        /// <summary>
        /// Removes a slice from the DonutChart.
        /// </summary>
        /// <param name="i"> Index of slice to removed (1st slice is 0)</param>
        /// <returns></returns>
        public bool RemoveSlice(int i)
        {
            return HD_removeIndex(i);
        }

        /// <summary>
        /// Hides a specific slice.
        /// </summary>
        /// <param name="i">Index of slice to hide (1st slice is 0).</param>
        /// <param name="Visible">If false, the operation is reversed.</param>
        /// <returns></returns>
        public bool HideSlice(int i, bool Visible = false)
        {
            return HD_hideIndex(i, Visible);
        }

        /// <summary>
        /// Gets the slice count of the half donut chart.
        /// </summary>
        /// <returns></returns>
        public int SliceCount()
        {
            // Subtracts the marker and inner circle, which are always the first two sectors.
            return HDSliceSeries.Count - 2;
        }

        /// <summary>
        /// Changes the color of a specific slice. If color scale is applied it wont work.
        /// </summary>
        /// <param name="slice">Index of color to change (first slice is 0).</param>
        /// <param name="color">Color to apply to the slice.</param>
        /// <returns></returns>
        public bool ChangeSliceColor(int slice, Color color)
        {
            if (HD_checkRange(slice))
            {
                // Public slice index 0 is sector 2. The colour list has no fixed entries, so it
                // uses the index directly.
                HDSliceSeries[slice + 2].Fill.Color = color;
                HDSliceColors[slice] = color;
                return true;
            }
            return false;
        }
        #endregion

        //private Part3 of the code
        #region
        /// <summary>
        /// Suspends the drawing of the chart so that drawing does not occur while multiple properties have not been updated. Only used in the beginning.
        /// </summary>
        public void BeginUpdate()
        {
            HDChart.BeginUpdate();
        }

        /// <summary>
        /// Resumes the painting of the chart.
        /// </summary>
        public void EndUpdate()
        {
            HDChart.EndUpdate();
        }

        /// <summary>
        /// Calculates the angle range of the needle indicator.
        /// </summary>
        private void HD_AngleCalculation()
        {
            // The needle uses angles shifted by 180 from the slice angles. With the defaults of 0
            // and 220, it sweeps from 180 to 400.
            HD_SectorAnnotation1 = 180 + HDStartAngle;
            HD_SectorAnnotation2 = 180 + HDEndAngle;
        }

        /// <summary>
        /// Creates the default color, title, and title offset of slices.
        /// </summary>
        private void HD_SetupChart()
        {
            /***************************************************************/
            /**********************   Create Chart   ***********************/
            /***************************************************************/
            HDChart = new LightningChart();

            HDChart.Title.Text = HDTitle;

            // Reverses the axis so amplitude 50 is the outer edge that the needle reaches.
            HDChart.ViewPolar.Axes[0].AmplitudeReversed = true; //reverses ( (-amplitude; outer ring) to ( (+amplitude; outer ring) )
            HDChart.ViewPolar.Axes[0].Reversed = true; //reverses (45; Start_quadrant 3) to (45; Start_quadrant 4)
            
            HDChart.ViewPolar.Axes[0].AngleOrigin = HDAngleOrigin; //locations of outer ring that point to each other, base = 160

            // Drawing stays suspended until the matching call after all setup steps, so no
            // half-built chart is painted.
            HD_ChartUpdate(true);

            /******************************************************************/
            /**********************  Create SectorSerie  **********************/
            /******************************************************************/
            HDSliceSeries = new SectorList();
            HDSliceValues = new List<double>();
            HDSliceColors = new List<Color>();

            //First sector - black slice
            if (m_Marker!=null) m_Marker.Dispose();
            m_Marker = new Sector()
            {
                EndAngle = HDStartAngle + 1,
                BeginAngle = HDStartAngle,
                MaxAmplitude = 20,
                AllowUserInteraction = false,
                ShowInLegendBox = false,
                Fill = { Color = HDMarkerColor, GradientColor = HDMarkerColor },
                Behind = false
            };
            // Must be added first. Index 0 is treated as the marker throughout.
            HDSliceSeries.Add(m_Marker);
            HDSliceSeries[0].Title.Visible = true;
            HDSliceSeries[0].Title.RadialOffsetPercentage = HDMarkerTextOffsetRadialPercentage;

            //Second sector - gravish circle
            HDSliceSeries.Add(new Sector()
            {
                EndAngle = HDEndAngle,
                BeginAngle = HDStartAngle,
                MaxAmplitude = 40,
                MinAmplitude = 35,
                AllowUserInteraction = false,
                ShowInLegendBox = false,
                Fill = { Color = Color.LightGray }
            });

            //titles (marker and inner circle) of slices
            HDSliceSeries[1].Title.Visible = true;
            HDSliceSeries[0].Title.AllowUserInteraction = false;
            HDSliceSeries[1].Title.AllowUserInteraction = false;

            // A negative offset draws the needle title inside the inner circle rather than outside
            // it.
            HDSliceSeries[1].Title.RadialOffsetPercentage = -30;

            //add sector series to chart
            HDChart.ActiveView = ActiveView.ViewPolar;
            HDChart.Background.GradientFill = GradientFill.Solid;
            HDChart.Background.Color = System.Drawing.Color.White;
            HDChart.ViewPolar.Axes[0].Visible = false;
            // Fixes the radius scale. Sector amplitudes of 20 and 40, and the needle's 50 and 95,
            // are read against it.
            HDChart.ViewPolar.Axes[0].MaxAmplitude = 50;

            //disabling zoom pan 
            HDChart.ViewPolar.ZoomPanOptions.WheelZooming = false;
            HDChart.ViewPolar.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
            HDChart.ViewPolar.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
            HDChart.ViewPolar.ZoomPanOptions.DeviceTertiaryButtonAction = UserInteractiveDeviceButtonAction.None;
            HDChart.ViewPolar.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionRound.Off;
            HDChart.ViewPolar.ZoomPanOptions.RectangleZoomAboutOrigin = false;

            //transparency of graph inner background of chart
            HDChart.ViewPolar.GraphBackground.Color = HDChart.ViewPolar.GraphBackground.GradientColor = Color.Transparent;

            //assign sectors to chart
            HDChart.ViewPolar.Sectors = HDSliceSeries;

            //chance center of chart since it has an half circle shape
            HDChart.ViewPolar.ZoomCenter = new PointUnitCircle(0, 0.3, null);

            //creation of the needle indicator
            HDChart.ViewPolar.Annotations.Add(new AnnotationPolar()
            {
                Style = AnnotationStyle.Arrow,
                ArrowLineStyle = { Width = 5, Color = HDNeedleColor },
                ArrowEndAspectRatio = 10, //length of needle
                RotateAngle = HD_DEFANGLE,

                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                LocationAxisValues = new PointPolar { Amplitude = 50 },
                TargetAxisValues = new PointPolar { Amplitude = 95, Angle = HD_SectorAnnotation1 },
                Text = "",
                AllowUserInteraction = false
            });

            //annotation used as tooltip when hovering over a slice
            HDChart.ViewPolar.Annotations.Add(HDOverlayAnnotation);

            //annotation text on start point of needle indicator
            HDChart.ViewPolar.Annotations.Add(HDAnnotationLeft = new AnnotationPolar()
            {
                Style = AnnotationStyle.Rectangle,
                BorderVisible = false,
                CornerRoundRadius = 0,
                Fill = { Color = Color.Transparent, GradientColor = Color.Transparent, Style = RectFillStyle.None },
                Shadow = { Visible = false },
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                Text = HDCustomLeftSideText + "▬",
                AllowUserInteraction = false,
                Visible = true,
                LocationAxisValues = new PointPolar(HDStartAngle - 180 - HD_PointerAngle, HD_PointerAmp, null)
            });

            //annotation text on end point of needle indicator
            HDChart.ViewPolar.Annotations.Add(HDAnnotationRight = new AnnotationPolar()
            {
                Style = AnnotationStyle.Rectangle,
                BorderVisible = false,
                CornerRoundRadius = 0,
                Fill = { Color = Color.Transparent, GradientColor = Color.Transparent, Style = RectFillStyle.None },
                Shadow = { Visible = false },
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                Text = HDCustomRightSideText + "▬",
                AllowUserInteraction = false,
                Visible = true,
                LocationAxisValues = new PointPolar(HDEndAngle + 180 + HD_PointerAngle, HD_PointerAmp, null)
            });

            //annotation in middle of chart.
            HDChart.ViewPolar.Annotations.Add(HD_AnnotationMiddle = new AnnotationPolar()
            {
                Style = AnnotationStyle.Rectangle,
                BorderVisible = false,
                CornerRoundRadius = 0,
                Fill = { Color = Color.Transparent, GradientColor = Color.Transparent, Style = RectFillStyle.None },
                Shadow = { Visible = false },
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                Text = "",
                AllowUserInteraction = false,
                Visible = true,
                LocationAxisValues = HDMiddleTextLocation
            });
            HD_AnnotationMiddle.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;

            //Set LegendBox layout
            HDChart.ViewPolar.LegendBox.Layout = LegendBoxLayout.HorizontalRowSpan;

            //Event handler in case some donut slices are removed
            HDChart.ViewPolar.LegendBox.CheckBoxStateChanged += (sender, e) => HD_StartAngleChanged(true);

            //updates end and start points depending on content defined
            HD_StartAngleChanged(true);

            //Update tooltips on sectors while moving mouse over a sector (tooltip)
            HDChart.MouseMove += (sender, e) =>
            {
                // Drawing is suspended while the tooltip text and position change, so one move
                // produces one repaint.
                HD_ChartUpdate(true);

                Point p1 = new Point(e.X, e.Y);
                List<Sector> se = HDChart.ViewPolar.Sectors;

                //  Examine all sectors under the mouse pointer
                bool ChkIndex2 = false;
                int mIndex2 = 0;
                // Any sector hit stops the scan. Index 0 is the marker and index 1 is the inner
                // circle, and neither shows a tooltip.
                for (int i = 0; i < se.Count; i++)
                    {
                        if (se[i].IsPositionOver(p1.X, p1.Y, true))
                        {
                            ChkIndex2 = true;
                            mIndex2 = i;
                            break;
                        }
                    }

                //delivers the annotation to hover on top of sector - tooltip message
                if (ChkIndex2 == true && mIndex2 >= 2 && HDShowToolTip == true)
                {
                    // Annotation 1 is the overlay added second in setup. Changing the order
                    // annotations are added in breaks this index and GetNeedle.
                    HDChart.ViewPolar.Annotations[1].Visible = true;

                    if(SelectedHoverAnnotationText == HoverAnnotationText.Default)
                    HDChart.ViewPolar.Annotations[1].Text = HDSliceSeries[mIndex2].Title.Text + " : " + HDSliceValues[mIndex2 - 2].ToString(); //sets the text of the hover over message
                    
                    else if(SelectedHoverAnnotationText == HoverAnnotationText.Custom)
                    HDChart.ViewPolar.Annotations[1].Text = HDCustomHoverText;

                    // Shifts the tooltip 25 units up and left of the pointer, so it sits clear of
                    // the cursor. The value is converted from device-independent units to pixels.
                    HDChart.ViewPolar.Annotations[1].LocationScreenCoords = 
                        new PointDoubleXY(DpiHelper.DipToPx(p1.X - 25, true), DpiHelper.DipToPx(p1.Y - 25, true));//sets the location of the hover over message
                }
                else
                {
                    HDChart.ViewPolar.Annotations[1].Visible = false;
                }

                HD_ChartUpdate(false);
            };

            HD_ChartUpdate(false);

            //place the chart inside the control
            HDChart.Parent = this;
            HDChart.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Disposes of the internal chart.
        /// </summary>
        internal void HD_Dispose()
        {
            // Guards against disposing before setup has created the chart.
            if (HDChart != null)
            { HDChart.Dispose(); }
        }

        /// <summary>
        /// Recalculates the sectors, the needle range and the inner circle after an angle change.
        /// </summary>
        private void HD_AnglesChanged()
        {
            // Steps run inside one drawing update. The needle range is updated before the slices
            // are laid out, so the marker and needle are scaled over the new arc.
            HD_ChartUpdate(true);
            HD_NeedleRangeUpdate();
            HD_StartAngleChanged(true);
            HD_InnerCircleUpdate();
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the location of the start and end point annotations.
        /// </summary>
        internal void HD_UpdateSideTextLocation()
        {
            HD_ChartUpdate(true);
            // Same offsets as the setup: 15 degrees outside each end of the arc, at amplitude 85.
            HDAnnotationLeft.LocationAxisValues.Angle = HDStartAngle - 180 - HD_PointerAngle;
            HDAnnotationLeft.LocationAxisValues.Amplitude = HD_PointerAmp;
            HDAnnotationRight.LocationAxisValues.Angle = HDEndAngle + 180 + HD_PointerAngle;
            HDAnnotationRight.LocationAxisValues.Amplitude = HD_PointerAmp;
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the angles of the inner circle.
        /// </summary>
        private void HD_InnerCircleUpdate()
        {
            HD_ChartUpdate(true);
            if (HDSliceSeries == null || HDSliceSeries.Count < 2)
                return;

            HDSliceSeries[1].BeginAngle = HDStartAngle;
            HDSliceSeries[1].EndAngle = HDEndAngle;
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the angle range of the needle indicator.
        /// </summary>
        private void HD_NeedleRangeUpdate()
        {
            HD_ChartUpdate(true);
            // Same 180-degree shift as HD_AngleCalculation. The needle is repositioned the next
            // time its value is applied.
            HD_SectorAnnotation1 = 180 + HDStartAngle;
            HD_SectorAnnotation2 = 180 + HDEndAngle;
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Creates a new slice, can also be used on the run.
        /// </summary>
        /// <param name="SliceValue">Slice percentage value</param>
        /// <param name="SliceIndicator">Name of the slice</param>.
        /// <param name="color">Only when Color Scale ist set to slice</param>
        private void HD_addSlice(double SliceValue, string SliceIndicator, Color color)
        {
            // Negative values are ignored, so every slice value is zero or more.
            if (SliceValue < 0)
                return;

            HD_ChartUpdate(true);

            // The value and colour are recorded before the sector is created. This way the Slice
            // palette below can read the colour just added at index Count − 2.
            HDSliceValues.Add(SliceValue);
            HDSliceColors.Add(color);
            /********************************************/
            /********  Setup sectors of chart ***********/
            /********************************************/
            if (HDSelectedColorPalette == ColorScale.HSV)
            {
                // The begin and end angles here are provisional. HD_StartAngleChanged below
                // recomputes every slice from the values.
                HDSliceSeries.Add(new Sector() //indicates series of slices that are returned and create a gradient of specific colors
                {
                    BeginAngle = HDSliceSeries.Count > 1 ? HDSliceSeries[HDSliceSeries.Count - 1].EndAngle : HDStartAngle,
                    EndAngle = SliceValue,
                    MaxAmplitude = 20,
                    AllowUserInteraction = true,
                    AllowDragging = false,
                    Highlight = Highlight.Simple,
                    Fill =
                    {   Color = ChartTools.ColorHSVA((HDSliceSeries.Count) * HDColorStep + HDStartingColorValue, 1, 1, 1),
                        GradientColor = Color.FromArgb(50, ChartTools.ColorHSVA((HDSliceSeries.Count) * HDColorStep + HDStartingColorValue, 1, 1, 1).R,
                                                          ChartTools.ColorHSVA((HDSliceSeries.Count) * HDColorStep + HDStartingColorValue, 1, 1, 1).G,
                                                          ChartTools.ColorHSVA((HDSliceSeries.Count) * HDColorStep + HDStartingColorValue, 1, 1, 1).B),
                        GradientFill = GradientFill.Solid
                    }
                });
            }
            else if (HDSelectedColorPalette == ColorScale.HSVA)
            {
                HDSliceSeries.Add(new Sector()
                {
                    BeginAngle = HDSliceSeries.Count > 1 ? HDSliceSeries[HDSliceSeries.Count - 1].EndAngle : HDStartAngle,
                    EndAngle = SliceValue,
                    MaxAmplitude = 20,
                    AllowUserInteraction = true,
                    AllowDragging = false,
                    Highlight = Highlight.Simple,
                    Fill =
                    {
                        Color = ChartTools.ColorHSVA((HDSliceSeries.Count) * HDColorStep + HDStartingColorValue, HDSaturation, HDValue, HDAlpha),
                        GradientColor = Color.FromArgb(50, ChartTools.ColorHSVA((HDSliceSeries.Count) * HDColorStep + HDStartingColorValue, 1, 1, 1).R,
                                                          ChartTools.ColorHSVA((HDSliceSeries.Count) * HDColorStep + HDStartingColorValue, 1, 1, 1).G,
                                                          ChartTools.ColorHSVA((HDSliceSeries.Count) * HDColorStep + HDStartingColorValue, 1, 1, 1).B),
                        GradientFill = GradientFill.Solid
                    }
                });
            }
            else if(HDSelectedColorPalette == ColorScale.Slice)
            {
                // Before returning, the update opened above is closed again, so begin and end
                // calls stay paired.
                if (HDSliceColors == null || HDSliceColors.Count == 0)
                {
                    HD_ChartUpdate(false);
                    return; }
                // The new sector's colour index equals the index of the colour just appended. With
                // two fixed sectors and three slices, it is 3.
                int auxColors = HDSliceSeries.Count-2;
                HDSliceSeries.Add(new Sector()
                {
                    BeginAngle = HDSliceSeries.Count > 1 ? HDSliceSeries[HDSliceSeries.Count - 1].EndAngle : HDStartAngle,
                    EndAngle = SliceValue,
                    MaxAmplitude = 20,
                    AllowUserInteraction = true,
                    AllowDragging = false,
                    Highlight = Highlight.Simple,
                    Fill =
                    {
                        Color = HDSliceColors[auxColors],
                        GradientColor = Color.FromArgb(50, HDSliceColors[auxColors].R,
                                                          HDSliceColors[auxColors].G,
                                                          HDSliceColors[auxColors].B),
                        GradientFill = GradientFill.Solid
                    }
                });
            }

            /********************************************/
            /***********  Title of Sector Series ***********/
            /********************************************/
            HDSliceSeries[HDSliceSeries.Count - 1].Title.Text = SliceIndicator;
            HDSliceSeries[HDSliceSeries.Count - 1].Title.AllowUserInteraction = false;

            /**********************************/
            /******* slice click handling ******/
            /**********************************/
            HDSliceSeries[HDSliceSeries.Count - 1].MouseClick += (sender, e) =>
            {
                if (HDSliceClickFunction == SliceClickFunction.Disabled) return;

                if (HDSliceClickFunction == SliceClickFunction.Remove)
                {
                    for (int i = 0; i < HDSliceSeries.Count; i++)
                    {
                        if (sender as Sector == HDSliceSeries[i]) HD_removeIndex(i - 2);
                    }
                }
                else if (HDSliceClickFunction == SliceClickFunction.Hides)
                {
                    for (int j = 0; j < HDSliceSeries.Count; j++)
                    {
                        if (sender as Sector == HDSliceSeries[j]) HD_hideIndex(j - 2, false);
                    }
                }
            };
            // Recomputes all angles so the new slice takes its share and the existing ones shrink.
            HD_StartAngleChanged();

            HD_ChartUpdate(false);
        }
        
        /// <summary>
        /// Updates the angle of the sectors based on introduced values (important for the legend box correct order of content).
        /// </summary>
        /// <param name="vStartAngle"> True (default) if marker and needle are updated as well</param>
        private void HD_StartAngleChanged(bool vStartAngle = true)
        {
            // Needs both fixed sectors, the marker at index 0 and the inner circle at index 1.
            // User slices start at index 2.
            if (HDSliceSeries.Count <= 1)
                return;

            HD_ChartUpdate(true);

            // Also refreshes the side texts. The returned total counts visible slices only and
            // scales every slice below.
            double SliceValue = HD_annotationUpdate(); //sum of the values of the visible slices

            //Calculates angle of sectors and formats the angle of new sector refreshin chart;
            for (int i = 2; i <= HDSliceSeries.Count - 1; i++)
            {
                // Only visible slices get angles. A hidden slice keeps its old angles and takes no
                // share of the arc, because SliceValue sums visible values only.
                if (HDSliceSeries[i].Visible == true)
                {
                    if (i == 2)
                    {
                        HDSliceSeries[i].BeginAngle = HDStartAngle;
                        // The first slice's share of the arc is its value over the visible total.
                        // With angles 0 to 220 and values 30 and 70, it spans 0 to 66 and the next
                        // slice spans 66 to 220.
                        HDSliceSeries[i].EndAngle = HDStartAngle + ((HDEndAngle - HDStartAngle) * (HDSliceValues[i - 2] / SliceValue));
                    }
                    else
                    {
                        // Walks back to the nearest visible earlier slice so this slice starts
                        // where that one ends. If every earlier slice is hidden, it starts at
                        // StartAngle.
                        for (int j = i; j > 2; j--)
                        {
                            if ((j -1 == 2) && HDSliceSeries[2].Visible == false)
                            {
                                HDSliceSeries[i].BeginAngle = HDStartAngle;
                                HDSliceSeries[i].EndAngle = HDStartAngle + ((HDEndAngle - HDStartAngle) * (HDSliceValues[i - 2] / SliceValue));
                                break;
                            }
                            if (HDSliceSeries[j - 1].Visible == true)
                            {
                                HDSliceSeries[i].BeginAngle = HDSliceSeries[j - 1].EndAngle;
                                HDSliceSeries[i].EndAngle = HDSliceSeries[j - 1].EndAngle + ((HDEndAngle - HDStartAngle) * (HDSliceValues[i - 2] / SliceValue));
                                break;
                            }
                        }
                    }
                }
            }

            //greate angle - in case the black slice (0) is subtituted to the first slice (HDSliceSeries[2])
            if (HDSliceSeries.Count == 3)
            {
                if(HDSliceSeries[2].Visible == true)
                HDSliceSeries[HDSliceSeries.Count - 1].EndAngle = HDEndAngle;
            }

            //refreshes marker and needle angles depending on angles of series slices above
            if (vStartAngle == true)
            {
                HD_MarkerUpdate(false);
                HD_AngleValueUpdate(false);
            }

            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Sums the values of the visible and hidden slices and updates the start and end point annotations.
        /// </summary>
        /// <returns> SliceValue</returns>
        private double HD_annotationUpdate()
        {
            HD_ChartUpdate(true);
            double SliceValue = 0;
            HD_annotationValue = 0;

            //Sums values of visible slices; hidden slices are summed separately
            for (int i = 0; i < HDSliceValues.Count; i++)
            {
                // Slice values at index i belong to the sector at i + 2. Both lists must be added
                // to and removed from together, or this lookup hits the wrong sector.
                if (HDSliceSeries[i+2].Visible == true)
                {
                    SliceValue += HDSliceValues[i];
                }
                else HD_annotationValue += HDSliceValues[i];
            }

            //formats the annotations with the custom text and values provided
            if (HDEndAndStartPointText == EndAndStartPointTexts.Default)
            {
                HDAnnotationLeft.Text = HDCustomLeftSideText + System.Environment.NewLine + //value which annotates the start point
                    HDIndicatorStartText + HD_annotationValue.ToString() + HDIndicatorEndText;
                HDAnnotationLeft.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;

                HDAnnotationRight.Text = HDCustomRightSideText + System.Environment.NewLine +
                    HDIndicatorStartText + SliceValue.ToString() + HDIndicatorEndText; //value which annotates the end point
                HDAnnotationRight.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;
            }

            // Custom mode shows only the custom strings, with no totals.
            if (HDEndAndStartPointText == EndAndStartPointTexts.Custom)
            {
                HDAnnotationLeft.Text = HDCustomLeftSideText;
                HDAnnotationLeft.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;

                HDAnnotationRight.Text = HDCustomRightSideText;
                HDAnnotationRight.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;
            }
            HD_ChartUpdate(false);

            return SliceValue;
        }

        /// <summary>
        /// Updates the marker value of the first series (the black slice).
        /// </summary>
        /// <param name="Value">Parameter from 0 to 1/</param>
        /// <param name="vHD_MarkerValueChange">True if this parameter is changed.</param>
        internal void HD_MarkerValueChange(double Value, bool vHD_MarkerValueChange = true)
        {
            if (HDSliceSeries.Count <= 1)
                return;

            HD_ChartUpdate(true);

            HDMarkerValue = Value;
            // The marker is scaled against the visible total, so hiding a slice moves the marker
            // even when its value stays the same.
            double SliceValue = HD_annotationUpdate();

            // Maps the marker value onto the arc in the same ratio as the slices. With angles 0 to
            // 220, a visible total of 100 and a value of 50, the angle is 110. The marker then
            // spans 109.5 to 110 at the default width of 0.5.
            if (SliceValue == 0 && Value == 0)
            {
                HDChart.ViewPolar.Sectors[0].BeginAngle = HDStartAngle;
                HDChart.ViewPolar.Sectors[0].EndAngle = HDStartAngle + HDMarkerWidth;
            }
            else if (HDStartAngle + ((HDEndAngle - HDStartAngle) * (Value / SliceValue)) > HDEndAngle)
            {
                // Values past the visible total are clamped so the marker sits against EndAngle at
                // full width.
                HDChart.ViewPolar.Sectors[0].BeginAngle = HDEndAngle - HDMarkerWidth;
                HDChart.ViewPolar.Sectors[0].EndAngle = HDEndAngle;
            }
            else if (HDStartAngle + ((HDEndAngle - HDStartAngle) * (Value / SliceValue)) < HDStartAngle)
            {
                HDChart.ViewPolar.Sectors[0].BeginAngle = HDStartAngle;
                HDChart.ViewPolar.Sectors[0].EndAngle = HDStartAngle + HDMarkerWidth;
            }
            else
            {
                // The marker ends at the value angle and extends backwards by MarkerWidth. Its
                // begin never goes below StartAngle, and its end never goes past EndAngle.
                HDChart.ViewPolar.Sectors[0].BeginAngle = ((HDStartAngle + ((HDEndAngle - HDStartAngle) * (Value / SliceValue)) - HDMarkerWidth) < HDStartAngle ? HDStartAngle : HDStartAngle + ((HDEndAngle - HDStartAngle) * (Value / SliceValue)) - HDMarkerWidth);
                HDChart.ViewPolar.Sectors[0].EndAngle = (HDChart.ViewPolar.Sectors[0].BeginAngle + HDMarkerWidth) > HDEndAngle ? HDEndAngle : HDChart.ViewPolar.Sectors[0].BeginAngle + HDMarkerWidth;
            }

            // An empty CustomMarkerText leaves only the indicator brackets around the value.
            if (HDCustomMarkerText != "")
            { HDChart.ViewPolar.Sectors[0].Title.Text = HDCustomMarkerText + " " + HDIndicatorStartText + Value.ToString() + HDIndicatorEndText; }
            else
            { HDChart.ViewPolar.Sectors[0].Title.Text = HDIndicatorStartText + Value.ToString() + HDIndicatorEndText; }

            //recalculates sector angles and the needle when the value changed
            if (vHD_MarkerValueChange)
            {
                HD_StartAngleChanged(false); HD_AngleValueUpdate(false);
            }
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the value of the needle indicator.
        /// </summary>
        /// <param name="Value">Value of the First Slice (percentage).</param>
        /// <param name="vHD_NeedleValueChange">True if this parameter is changed.</param>
        internal void HD_NeedleValueChange(double Value, bool vHD_NeedleValueChange = true)
        {
            // When the needle is hidden, the value passed in is not stored either, so NeedleValue
            // keeps its previous value.
            if (HDSliceSeries.Count <= 1 || HDShowNeedle == false)
                return;

            HD_ChartUpdate(true);

            HDNeedleValue = Value;
            double SliceValue = HD_annotationUpdate();

            // The needle uses the same ratio as the marker, shifted by 180 degrees. With a start
            // of 0, an end of 220, a value of 25 and a visible total of 100, the target angle is
            // 180 + 220 × 0.25 = 235.
            if (SliceValue == 0 && Value == 0)
            {
                HDChart.ViewPolar.Annotations[0].TargetAxisValues.Angle = HD_SectorAnnotation1;
            }
            else if (HD_SectorAnnotation1 + ((HD_SectorAnnotation2 - HD_SectorAnnotation1) * (Value / SliceValue)) > HD_SectorAnnotation2)
            {
                HDChart.ViewPolar.Annotations[0].TargetAxisValues.Angle = HD_SectorAnnotation2;
            }
            else if (HD_SectorAnnotation1 + ((HD_SectorAnnotation2 - HD_SectorAnnotation1) * (Value / SliceValue)) < HD_SectorAnnotation1)
            {
                HDChart.ViewPolar.Annotations[0].TargetAxisValues.Angle = HD_SectorAnnotation1;
            }
            else
            {
                HDChart.ViewPolar.Annotations[0].TargetAxisValues.Angle = HD_SectorAnnotation1 + ((HD_SectorAnnotation2 - HD_SectorAnnotation1) * (HDNeedleValue / SliceValue));
            }

            //changes the percentual value of the needle plus the overall value
            double perVal = Math.Round(HDNeedleValue * 100, 2);
            if (HDMarkerValue != 0)
                perVal =  Math.Round((HDNeedleValue / HDMarkerValue) * 100, 2);

            if (HDNeedleValueType == NeedleValueTypes.PercentualAndOverall)
            {
                // The spaces pad the inner circle title on both sides of the two values. Digits
                // only rounds the overall value, not the percentage.
                HDSliceSeries[1].Title.Text = 
                    "       " + perVal + "%" + //percentage of first circle
                    "       " + HDIndicatorStartText + Math.Round(Value, HDDigits).ToString() + HDIndicatorEndText + //overall value in the first slice - the needle one
                    "       ";   
            }
            else if (HDNeedleValueType == NeedleValueTypes.Custom)
            {
                HDSliceSeries[1].Title.Text = HDCustomNeedleText;
            }
            //recalculates sector angles and the marker when the value changed
            if (vHD_NeedleValueChange)
            {
                HD_StartAngleChanged(false);HD_MarkerValueChange(HDMarkerValue, false);
            }
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the visibility of the needle indicator.
        /// </summary>
        internal void HD_NeedleVisibilityUpdate()
        {
            HD_ChartUpdate(true);
            // Hiding the needle also hides the inner circle and its title.
            HDSliceSeries[1].Visible = HDSliceSeries[1].Title.Visible = HDChart.ViewPolar.Annotations[0].Visible = HDShowNeedle;
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the color of the needle upon its value change.
        /// </summary>
        internal void HD_NeedleColorUpdate()
        {
            HD_ChartUpdate(true);
            HDChart.ViewPolar.Annotations[0].ArrowLineStyle.Color = HDNeedleColor;
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the color of the middle circle upon its changes.
        /// </summary>
        internal void HD_CircleFillUpdate()
        {
            HD_ChartUpdate(true);
            HDChart.ViewPolar.Sectors[1].Fill.Color = HDInnerCircleColor;
            HDChart.ViewPolar.Sectors[1].Fill.GradientColor = HDInnerCircleColor;
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the color of the first slice upon its change.
        /// </summary>
        internal void HD_MarkerColorUpdate()
        {
            HD_ChartUpdate(true);
            HDChart.ViewPolar.Sectors[0].Fill.Color = HDMarkerColor;
            HDChart.ViewPolar.Sectors[0].Fill.GradientColor = HDMarkerColor;
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// BeginUpdate (true) or EndUpdate (false) of the lanneren object (internal chart) of the donut chart.
        /// </summary>
        internal void HD_ChartUpdate(bool vHD_BeginUpdate)
        {
            if (HDChart == null)
                return;

            if (vHD_BeginUpdate)
            {
                // The chart's begin and end update calls are expected to be paired. Each caller
                // here pairs them, so nested calls are balanced.
                HDChart.BeginUpdate();
            }
            else
            {
                HDChart.EndUpdate();
            }
        }

        /// <summary>
        /// Update marker angle initial value of slice upon changes.
        /// </summary>
        internal void HD_UpdateMarkerLocation()
        {
            HD_ChartUpdate(true);

            // Keeps the marker's begin and applies the current width from there.
            HDChart.ViewPolar.Sectors[0].EndAngle = HDChart.ViewPolar.Sectors[0].BeginAngle + HDMarkerWidth;

            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Confirms if a specific slice exists in the donut chart.
        /// </summary>
        /// <param name="index">Index of slice (1st slice is 0).</param>
        /// <returns></returns>
        private bool HD_checkRange(int index)
        {
            // Accepts only public indexes, meaning 0 up to the slice count minus 1. It returns
            // false when there are no slices.
            return (0 <= index) && (HDSliceSeries != null) && (index < HDSliceSeries.Count - 2);
        }

        /// <summary>
        /// Removes a slice on a specific index if it exists.
        /// </summary>
        /// <param name="index">Position of specific slice.</param>
        /// <returns></returns>
        internal bool HD_removeIndex(int index)
        {
            try
            {
                if (HDSliceSeries.Count() - 2 == 0)
                    return false;

                if (HD_checkRange(index))
                {
                    HD_ChartUpdate(true);
                    // The sector, its value and its colour are removed at matching offsets to keep
                    // the three lists aligned.
                    var sector = HDSliceSeries[index + 2];
                    HDSliceSeries.RemoveAt(index + 2);
                    // Disposed only after being removed from the list the chart draws from.
                    sector.Dispose();
                    HDSliceValues.RemoveAt(index);
                    HDSliceColors.RemoveAt(index);
                    // The remaining slices are re-spread over the arc, and the marker and needle
                    // are rescaled to the new total.
                    HD_StartAngleChanged();

                    HD_ChartUpdate(false);
                    return true;
                }
            }
            catch (Exception)
            {
                HD_ChartUpdate(false);
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Hides a slice on a specific index if it exists.
        /// </summary>
        /// <param name="index">Position of specific slice (1st slice is 0).</param>
        /// <param name="Visible">Boolean for visibility.</param>
        /// <returns></returns>
        internal bool HD_hideIndex(int index, bool Visible)
        {
            try
            {
                if (HDSliceSeries.Count() - 2 == 0)
                    return false;

                if (HD_checkRange(index))
                {
                    HD_ChartUpdate(true);

                    // Hiding keeps the slice's value and colour, so passing true restores it in
                    // its old position.
                    HDSliceSeries[index + 2].Visible = Visible;
                    HD_StartAngleChanged();

                    HD_ChartUpdate(false);
                    return true;
                }
            }
            catch (Exception)
            {
                HD_ChartUpdate(false);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Sets the color of the slices if the color function is enable (slice scale or HSV or HSVA are defined)..
        /// </summary>
        internal void HD_SetColor()
        {
            HD_ChartUpdate(true);
            if (HDSelectedColorPalette == ColorScale.Slice)
            {
                // Reapplies the stored per-slice colours. The list is kept aligned with sectors
                // from index 2.
                for (int i = 2; i < HDSliceSeries.Count; i++) //changes the color of the inner circle based on its index
                {
                    HDSliceSeries[i].Fill.Color = HDSliceColors[i - 2];
                }
            }
            else if (HDSelectedColorPalette == ColorScale.HSV)
            {
                for (int i = 2; i < HDSliceSeries.Count; i++)
                {
                    // Hue steps by ColorStep per slice, with saturation, value and alpha fixed at
                    // 1. With a start of 0 and a step of 3, the third slice gets hue 6.
                    HDSliceSeries[i].Fill.Color = ChartTools.ColorHSVA(((i - 2) * HDColorStep) + HDStartingColorValue, 1, 1, 1); //first value of ChartTools changes colors through HUE Value defined
                                                                                                                                //(i-2) * (HDcolorStep) + HDStaringColorValue sets the stepped difference in each slice
                }
            }
            else if (HDSelectedColorPalette == ColorScale.HSVA)
            {
                for (int i = 2; i < HDSliceSeries.Count; i++)
                {
                    // Like HSV, but saturation, value and alpha come from the clamped properties.
                    HDSliceSeries[i].Fill.Color = ChartTools.ColorHSVA(((i - 2) * HDColorStep) + HDStartingColorValue, HDSaturation, HDValue, HDAlpha); //first value of ChartTools changes colors through HUE Value defined
                                                                                                                                //(i-2) * (HDcolorStep) + HDStaringColorValue sets the stepped difference in each slice
                }
            }
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Saturation value
        /// </summary>
        private double HDSaturation = 0.8;
        public double Saturation
        {
            get { return HDSaturation; }
            // Clamped to 0 to 1 before colours are reapplied.
            set { if (value < 0)
                    HDSaturation = 0;
                else if (value > 1)
                    HDSaturation = 1;
                else
                    HDSaturation = value;
                HD_SetColor(); }
        }

        /// <summary>
        /// Value of the color
        /// </summary>
        private double HDValue = 0.78;
        public double Value
        {
            get { return HDValue; }
            set
            {
                // Clamped to 0 to 1 before colours are reapplied.
                if (value < 0)
                    HDValue = 0;
                else if (value > 1)
                    HDValue = 1;
                else
                    HDValue = value;
                HD_SetColor();
            }
        }

        /// <summary>
        /// Alpha parameter value of the slices (0 to 1).
        /// </summary>
        private double HDAlpha = 0.85;
        public double Alpha
        {
            get { return HDAlpha; }
            set
            {
                // Clamped to 0 to 1 before colours are reapplied.
                if (value < 0)
                    HDAlpha = 0;
                else if (value > 1)
                    HDAlpha = 1;
                else
                    HDAlpha = value;
                HD_SetColor();
            }
        }

        /// <summary>
        /// Updates the needle indicator with its current value.
        /// </summary>
        internal void HD_AngleValueUpdate(bool vHD_AngleValueUpdate = false)
        {
            HD_NeedleValueChange(HDNeedleValue, vHD_AngleValueUpdate);
        }

        /// <summary>
        /// Updates the indicator upon changes in the indicator texts.
        /// </summary>
        internal void HD_IndicatorUpdate()
        {
            // The texts show up in the side labels, the needle title and the marker title, so all
            // three are refreshed.
            HD_ChartUpdate(true);
            HD_StartAngleChanged();
            HD_AngleValueUpdate(false);
            HD_MarkerUpdate(false);
            HD_ChartUpdate(false);
        }

        /// <summary>
        /// Updates the inner information of the marker (middle portion with the percentage).
        /// </summary>
        internal void HD_MarkerUpdate(bool VoverrideNeedle = false)
        {
            // False leaves slices and needle untouched. True also recalculates them.
            HD_MarkerValueChange(HDMarkerValue, VoverrideNeedle);
        }
        #endregion
    }
}
