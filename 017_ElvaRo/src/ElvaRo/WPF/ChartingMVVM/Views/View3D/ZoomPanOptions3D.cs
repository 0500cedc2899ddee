/*
 * Holds the zoom, pan and rotate settings of a 3D view as WPF dependency properties, each with a
 * property-changed callback that copies the new value into an internal field mirroring it.
 * Callbacks for AutoFit, the zoom box colour, both zoom box line styles and the zoom-out cross
 * flag also call InvalidateChart when the value really changes; the others only store the value.
 * The two line styles and the rectangle zooming threshold are sub-objects owned by this instance:
 * replacing one disposes the old one, new ones are attached with SetSubNodeOwners, and Dispose
 * releases them. The constructor runs InitializeDefaults, which builds those sub-objects and
 * writes them back through SetCurrentValue. GetAutoFitRange merges the value ranges of every
 * series of the owning view into one 3D bounding box.
 */
using ElvaRo.WPF.ChartingMVVM.Series3D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Zoom, pan and rotation options for View3D.
    /// </summary>
    [Serializable]
    [Description("Zoom, pan and rotation options for View3D.")]
    public class ZoomPanOptions3D : ZoomPanOptions3DBase
    {
        internal ColorRD m_colorZoomBox = ChartTools.CalcColor(DefaultColors.ZoomRectangleFill);
        #region 3D properties

        #region Dependency properties

        #region DevicePrimaryButtonAction

        /// <summary>
        /// The primary button maps to the left-button field: the callback copies each new value
        /// into m_mouseButtonActionLeft.
        /// </summary>
        public static readonly DependencyProperty DevicePrimaryButtonActionProperty = DependencyProperty.Register(
            "DevicePrimaryButtonAction", typeof(UserInteractiveDeviceButtonAction3D), typeof(ZoomPanOptions3D),
            new PropertyMetadata(UserInteractiveDeviceButtonAction3D.Rotate, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptions = (ZoomPanOptions3D)sender;
                zoomPanOptions.m_mouseButtonActionLeft = (UserInteractiveDeviceButtonAction3D)e.NewValue;
            }));

        /// <summary>
        /// Starts as Rotate, the same as the metadata default, because WPF raises no changed
        /// callback for a property left at its default, so the field must already equal it.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3D.Rotate;

        /// <summary>
        /// Gets or sets user interactive device primary button action. This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device primary button action. This is a dependency property.")]
        public UserInteractiveDeviceButtonAction3D DevicePrimaryButtonAction
        {
            get => (UserInteractiveDeviceButtonAction3D)GetValue(DevicePrimaryButtonActionProperty);
            set => SetValue(DevicePrimaryButtonActionProperty, value);
        }

        #endregion

        #region DeviceTertiaryButtonAction

        /// <summary>
        /// The tertiary button maps to m_mouseButtonActionMiddle and defaults to Pan, like the
        /// secondary button.
        /// </summary>
        public static readonly DependencyProperty DeviceTertiaryButtonActionProperty = DependencyProperty.Register(
            "DeviceTertiaryButtonAction", typeof(UserInteractiveDeviceButtonAction3D), typeof(ZoomPanOptions3D),
            new PropertyMetadata(UserInteractiveDeviceButtonAction3D.Pan, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptions = (ZoomPanOptions3D)sender;
                zoomPanOptions.m_mouseButtonActionMiddle = (UserInteractiveDeviceButtonAction3D)e.NewValue;
            }));

        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3D.Pan;

        [Description("Gets or sets user interactive device tertiary button action. This is a dependency property.")]
        public UserInteractiveDeviceButtonAction3D DeviceTertiaryButtonButtonAction
        {
            get => (UserInteractiveDeviceButtonAction3D)GetValue(DeviceTertiaryButtonActionProperty);
            set => SetValue(DeviceTertiaryButtonActionProperty, value);
        }

        #endregion

        #region DeviceSecondaryButtonAction

        /// <summary>
        /// The secondary button maps to the right-button field m_mouseButtonActionRight, default
        /// Pan.
        /// </summary>
        public static readonly DependencyProperty DeviceSecondaryButtonActionProperty = DependencyProperty.Register(
            "DeviceSecondaryButtonAction", typeof(UserInteractiveDeviceButtonAction3D), typeof(ZoomPanOptions3D),
            new PropertyMetadata(UserInteractiveDeviceButtonAction3D.Pan, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptions = (ZoomPanOptions3D)sender;
                zoomPanOptions.m_mouseButtonActionRight = (UserInteractiveDeviceButtonAction3D)e.NewValue;
            }));

        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3D.Pan;

        [Description("Gets or sets user interactive device secondary button action. This is a dependency property.")]
        public UserInteractiveDeviceButtonAction3D DeviceSecondaryButtonAction
        {
            get => (UserInteractiveDeviceButtonAction3D)GetValue(DeviceSecondaryButtonActionProperty);
            set => SetValue(DeviceSecondaryButtonActionProperty, value);
        }

        #endregion

        #region RightToLeftZoomAction

        /// <summary>
        /// Mirrored into m_rightToLeftZoomAction with default ZoomOut; unlike AutoFit, a change
        /// here triggers no redraw.
        /// </summary>
        public static readonly DependencyProperty RightToLeftZoomActionProperty = DependencyProperty.Register(
            "RightToLeftZoomAction", typeof(RightToLeftZoomAction3D), typeof(ZoomPanOptions3D),
            new PropertyMetadata(RightToLeftZoomAction3D.ZoomOut, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptions = (ZoomPanOptions3D)sender;
                zoomPanOptions.m_rightToLeftZoomAction = (RightToLeftZoomAction3D)e.NewValue;
            }));

        internal RightToLeftZoomAction3D m_rightToLeftZoomAction = RightToLeftZoomAction3D.ZoomOut;

        /// <summary>
        /// Gets or sets right-to-left zoom action. This is a dependency property.
        /// </summary>
        [Description("Gets or sets right-to-left zoom action. This is a dependency property.")]
        public RightToLeftZoomAction3D RightToLeftZoomAction
        {
            get => (RightToLeftZoomAction3D)GetValue(RightToLeftZoomActionProperty);
            set => SetValue(RightToLeftZoomActionProperty, value);
        }

        #endregion

        #region AutoFit

        public static readonly DependencyProperty AutoFitProperty = DependencyProperty.Register(
            "AutoFit", typeof(Boolean), typeof(ZoomPanOptions3D),
            new PropertyMetadata(false, (sender, e) =>
            {
                var zoomPanOptionsObj = (ZoomPanOptions3D)sender;

                Boolean value = (Boolean)e.NewValue;
                // Writing the value m_bAutoFit already holds returns early, so only a real change
                // is stored and causes a redraw.
                if (zoomPanOptionsObj.m_bAutoFit == value)
                    return;

                zoomPanOptionsObj.m_bAutoFit = value;
                // The chart is invalidated with no flags.
                zoomPanOptionsObj.InvalidateChart(0u, null);
            }));

        internal Boolean m_bAutoFit = false;

        /// <summary>
        /// Gets or sets if auto fit axis ranges to added series data values. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if auto fit axis ranges to added series data values. This is a dependency property.")]
        public Boolean AutoFit
        {
            get => (Boolean)GetValue(AutoFitProperty);
            set => SetValue(AutoFitProperty, value);
        }

        #endregion

        #region AxisWheelAction

        /// <summary>
        /// Mirrored into m_mouseWheelAction, which is declared below the wrapper and starts at the
        /// same Pan default.
        /// </summary>
        public static readonly DependencyProperty AxisWheelActionProperty = DependencyProperty.Register(
            "AxisWheelAction", typeof(AxisWheelAction), typeof(ZoomPanOptions3D),
            new PropertyMetadata(AxisWheelAction.Pan, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptions = (ZoomPanOptions3D)sender;
                zoomPanOptions.m_mouseWheelAction = (AxisWheelAction)e.NewValue;
            }));

        /// <summary>
        /// Gets or sets wheel action on axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets wheel action on axis. This is a dependency property.")]
        public AxisWheelAction AxisWheelAction
        {
            get => (AxisWheelAction)GetValue(AxisWheelActionProperty);
            set => SetValue(AxisWheelActionProperty, value);
        }
        internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;
        #endregion

        #region WheelAreaThickness

        /// <summary>
        /// Default thickness 2.0; the callback stores any double, and this class applies no range
        /// check to it.
        /// </summary>
        public static readonly DependencyProperty WheelAreaThicknessProperty = DependencyProperty.Register(
            "WheelAreaThickness", typeof(double), typeof(ZoomPanOptions3D),
            new PropertyMetadata(2.0, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptions = (ZoomPanOptions3D)sender;
                zoomPanOptions.m_dWheelAreaThickness = (double)e.NewValue;
            }));

        /// <summary>
        /// Gets or sets wheel reactive axis thickness. This is a dependency property.
        /// </summary>
        [Description("Gets or sets wheel reactive axis thickness. This is a dependency property.")]
        public double WheelAreaThickness
        {
            get => (double)GetValue(WheelAreaThicknessProperty);
            set => SetValue(WheelAreaThicknessProperty, value);
        }

        internal double m_dWheelAreaThickness = 2.0;

        #endregion

        #region MultiTouchSensitivity

        /// <summary>
        /// Default 1.1, copied into m_dMultiTouchSensitivity; a change causes no redraw.
        /// </summary>
        public static readonly DependencyProperty MultiTouchSensitivityProperty = DependencyProperty.Register(
            "MultiTouchSensitivity", typeof(double), typeof(ZoomPanOptions3D),
            new PropertyMetadata(1.1, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptions = (ZoomPanOptions3D)sender;
                zoomPanOptions.m_dMultiTouchSensitivity = (double)e.NewValue;
            }));

        /// <summary>
        /// Gets or sets touch sensitivity. This is a dependency property.
        /// </summary>
        [Description("Gets or sets touch sensitivity. This is a dependency property.")]
        public double MultiTouchSensitivity
        {
            get => (double)GetValue(MultiTouchSensitivityProperty);
            set => SetValue(MultiTouchSensitivityProperty, value);        
        }
        #endregion

        #region ZoomBoxColor

        public static readonly DependencyProperty ZoomBoxColorProperty = DependencyProperty.Register(
            "ZoomBoxColor", typeof(Color), typeof(ZoomPanOptions3D),
            new PropertyMetadata(DefaultColors.ZoomRectangleFill, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptionsObj = (ZoomPanOptions3D)sender;

                Color value = (Color)e.NewValue;
                // Repeated colours are skipped, such as the SetCurrentValue at the end of
                // InitializeDefaults, which writes the colour m_colorZoomBoxUI already holds.
                if (value != zoomPanOptionsObj.m_colorZoomBoxUI)
                {
                    // Both the UI colour and mtzll are passed by reference, so the two forms of
                    // the zoom box colour change together before the chart is redrawn.
                    ChartTools.SetColorAndUpdateColorRD(ref zoomPanOptionsObj.m_colorZoomBoxUI, value, ref zoomPanOptionsObj.mtzll);
                    zoomPanOptionsObj.InvalidateChart(0u, null);
                }
            }));

        internal Color m_colorZoomBoxUI;

        /// <summary>
        /// Gets or sets zoom box color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets zoom box color. This is a dependency property.")]
        public Color ZoomBoxColor
        {
            get => (Color)GetValue(ZoomBoxColorProperty);
            set => SetValue(ZoomBoxColorProperty, value);
        }
        #endregion

        #region ZoomInBoxLineStyle

        /// <summary>
        /// The metadata default is null, and InitializeDefaults supplies the real style. The chart
        /// is redrawn only when SetZoomInBoxLineStyle reports that a new non-null style was
        /// attached.
        /// </summary>
        public static readonly DependencyProperty ZoomInBoxLineStyleProperty = DependencyProperty.Register(
            "ZoomInBoxLineStyle", typeof(LineStyle3DZoomBox), typeof(ZoomPanOptions3D),
            new PropertyMetadata(null, (sender, e) =>
            {
                var zoomPanOptionsObj = (ZoomPanOptions3D)sender;

                var lineStyle3D = (LineStyle3DZoomBox)e.NewValue;
                if (zoomPanOptionsObj.SetZoomInBoxLineStyle(lineStyle3D))
                    zoomPanOptionsObj.InvalidateChart(0u, null);
            }));

        /// <summary>
        /// Owned by this object: a replaced style is disposed in SetZoomInBoxLineStyle, and the one
        /// still held at the end is disposed in Dispose.
        /// </summary>
        internal LineStyle3DZoomBox m_lineStyleEdgeZoomIn;

        /// <summary>
        /// Gets or sets zoom in box line style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets zoom in box line style. This is a dependency property.")]
        public LineStyle3DZoomBox ZoomInBoxLineStyle
        {
            get => (LineStyle3DZoomBox)GetValue(ZoomInBoxLineStyleProperty);
            set => SetValue(ZoomInBoxLineStyleProperty, value);
        }
        #endregion

        #region ZoomOutBoxLineStyle

        /// <summary>
        /// Behaves like ZoomInBoxLineStyle but for the zoom-out style, delegating to
        /// SetZoomOutBoxLineStyle.
        /// </summary>
        public static readonly DependencyProperty ZoomOutBoxLineStyleProperty = DependencyProperty.Register(
            "ZoomOutBoxLineStyle", typeof(LineStyle3DZoomBox), typeof(ZoomPanOptions3D),
            new PropertyMetadata(null, (sender, e) =>
            {
                var zoomPanOptionsObj = (ZoomPanOptions3D)sender;

                var lineStyle3D = (LineStyle3DZoomBox)e.NewValue;
                if (zoomPanOptionsObj.SetZoomOutBoxLineStyle(lineStyle3D))
                    zoomPanOptionsObj.InvalidateChart(0u, null);
            }));

        internal LineStyle3DZoomBox m_lineStyleEdgeZoomOut;

        /// <summary>
        /// Gets or sets zoom out box line style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets zoom out box line style. This is a dependency property.")]
        public LineStyle3DZoomBox ZoomOutBoxLineStyle
        {
            get => (LineStyle3DZoomBox)GetValue(ZoomOutBoxLineStyleProperty);
            set => SetValue(ZoomOutBoxLineStyleProperty, value);
        }
        #endregion

        #region LimitBoxZoomInsideGraph

        /// <summary>
        /// Mirrored into m_bLimitZoomInsideGraph, default true; no redraw follows a change.
        /// </summary>
        public static readonly DependencyProperty LimitBoxZoomInsideGraphProperty = DependencyProperty.Register(
            "LimitBoxZoomInsideGraph", typeof(Boolean), typeof(ZoomPanOptions3D), new PropertyMetadata(true, (sender, e) =>
            {
                ZoomPanOptions3D zoomPanOptions = (ZoomPanOptions3D)sender;
                zoomPanOptions.m_bLimitZoomInsideGraph = (Boolean)e.NewValue;
            }));

        internal Boolean m_bLimitZoomInsideGraph = true;

        /// <summary>
        /// Limit box zooming inside graph.
        /// </summary>
        [Description("Limit box zooming inside graph.")]
        public Boolean LimitBoxZoomInsideGraph
        {
            get => (Boolean)GetValue(LimitBoxZoomInsideGraphProperty);
            set => SetValue(LimitBoxZoomInsideGraphProperty, value);
        }
        #endregion

        #region BoxZoomingOutCrossVisible

        public static readonly DependencyProperty BoxZoomingOutCrossVisibleProperty = DependencyProperty.Register(
            "BoxZoomingOutCrossVisible", typeof(Boolean), typeof(ZoomPanOptions3D),
            new PropertyMetadata(true, (sender, e) =>
            {
                var zoomPanOptionsObj = (ZoomPanOptions3D)sender;

                var value = (Boolean)e.NewValue;
                // Stores the flag and redraws only when it actually flips.
                if (zoomPanOptionsObj.m_bDrawFrontCrossWhenZoomingOut != value)
                {
                    zoomPanOptionsObj.m_bDrawFrontCrossWhenZoomingOut = value;
                    zoomPanOptionsObj.InvalidateChart(0u, null);
                }
            }));

        internal Boolean m_bDrawFrontCrossWhenZoomingOut = true;

        /// <summary>
        /// Draw cross at zoom box front face when zooming out.
        /// </summary>
        [Description("Draw cross at zoom box front face when zooming out.")]
        public Boolean BoxZoomingOutCrossVisible
        {
            get => (Boolean)GetValue(BoxZoomingOutCrossVisibleProperty);
            set => SetValue(BoxZoomingOutCrossVisibleProperty, value);
        }
        #endregion

        #region BoxZoomOutFactor

        /// <summary>
        /// Registered through ChartNode.RegisterDependencyProperty with
        /// ZoomPanOptions3DBase.CoerceAtLeastOne as the coerce callback, so what reaches this
        /// callback, and then m_dAxisZoomOutFactor, is the coerced value.
        /// </summary>
        public static readonly DependencyProperty BoxZoomOutFactorProperty = ChartNode.RegisterDependencyProperty<double, ZoomPanOptions3D>(
            nameof(BoxZoomOutFactor), 2.0, (sender, e) =>
            {
                var zoomPanOptionsObj = (ZoomPanOptions3D)sender;

                double value = (double)e.NewValue;
                zoomPanOptionsObj.m_dAxisZoomOutFactor = value;
            }, ZoomPanOptions3DBase.CoerceAtLeastOne, null);

        /// <summary>
        /// Starts at 2.0, matching the registered default, since no callback runs for an untouched
        /// default.
        /// </summary>
        internal double m_dAxisZoomOutFactor = 2.0;

        /// <summary>
        /// Zoom out factor. It's used when box-zooming out.
        /// </summary>
        [Description("Zoom out factor. It's used when box-zooming out.")]
        public double BoxZoomOutFactor
        {
            get => (double)GetValue(BoxZoomOutFactorProperty);
            set => SetValue(BoxZoomOutFactorProperty, value);
        }
        #endregion

        #region RectangleZoomingThreshold

        public static readonly DependencyProperty RectangleZoomingThresholdProperty = DependencyProperty.Register(
            "RectangleZoomingThreshold", typeof(PointIntXY), typeof(ZoomPanOptions3D), new PropertyMetadata(null, (sender, e) =>
            {
                var zoomPanOptionsObj = (ZoomPanOptions3D)sender;

                var face3DSize = (PointIntXY)e.NewValue;
                // Besides skipping repeats, this check ends the re-entrant call that happens when
                // SetDefaultRectangleZoomingThreshold writes back the instance it has just stored
                // in the field.
                if (zoomPanOptionsObj.m_rectangleZoomingThreshold == face3DSize)
                    return;

                zoomPanOptionsObj.SetRectangleZoomingThreshold(face3DSize);
            }));

        /// <summary>
        /// Owned by this object and disposed in Dispose; SetRectangleZoomingThreshold keeps it
        /// non-null by substituting a default.
        /// </summary>
        internal PointIntXY m_rectangleZoomingThreshold;

        /// <summary>
        /// Gets or sets rectangle zooming threshold. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rectangle zooming threshold. This is a dependency property.")]
        public PointIntXY RectangleZoomingThreshold
        {
            get => (PointIntXY)GetValue(RectangleZoomingThresholdProperty);
            set => SetValue(RectangleZoomingThresholdProperty, value);
        }
        #endregion

        #endregion

        /// <summary>
        /// Render-form copy of the zoom box colour, kept in step with m_colorZoomBoxUI by the
        /// ZoomBoxColor callback. Being NonSerialized, it has to be rebuilt in OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal ColorRD mtzll = ChartTools.CalcColor(DefaultColors.ZoomRectangleFill);

        #endregion //3D properties        


        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptions3D() : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ZoomPanOptions3D(View3DBase owner) : base(owner)
        {
            // Field initializers run before any constructor body, so mtzll already holds the
            // default fill colour when InitializeDefaults reads it.
            InitializeDefaults();
        }

        /// <summary>
        /// Disposes unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// True if disposing.
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            // Only on explicit disposal are the owned line styles and threshold disposed.
            if (disposing)
            {
                if (m_lineStyleEdgeZoomIn != null)
                    m_lineStyleEdgeZoomIn.Dispose();
                if (m_lineStyleEdgeZoomOut != null)
                    m_lineStyleEdgeZoomOut.Dispose();
                if (m_rectangleZoomingThreshold != null)
                    m_rectangleZoomingThreshold.Dispose();
            }
            // The fields are cleared whether disposing is true or false, and the owner link is
            // dropped before the base class runs its own cleanup.
            m_lineStyleEdgeZoomIn = null;
            m_lineStyleEdgeZoomOut = null;
            m_rectangleZoomingThreshold = null;
            m_owner = null;
            base.Dispose(disposing);
        }

        #region Private methods

        private void SetDefaultRectangleZoomingThreshold()
        {
            // Any existing threshold is released before a new one replaces it.
            if (m_rectangleZoomingThreshold != null)
                m_rectangleZoomingThreshold.Dispose();
            // The default threshold is 4 by 4. The field is assigned before SetCurrentValue so the
            // property callback finds it equal to the incoming value and returns instead of
            // recursing.
            m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
            SetCurrentValue(RectangleZoomingThresholdProperty, m_rectangleZoomingThreshold);
        }

        /// <summary>
        /// Returns true only when a new non-null style is attached. Passing the current instance
        /// returns false and keeps it. Passing a different style disposes the old one, adopts the
        /// new one and returns true. Passing null disposes the old one, leaves the field null and
        /// returns false, so the callback does not redraw.
        /// </summary>
        private Boolean SetZoomInBoxLineStyle(LineStyle3DZoomBox lineStyle)
        {
            if (m_lineStyleEdgeZoomIn != null)
            {
                if (m_lineStyleEdgeZoomIn == lineStyle)
                    return false;
                m_lineStyleEdgeZoomIn.Dispose();
            }
            m_lineStyleEdgeZoomIn = lineStyle;
            if (m_lineStyleEdgeZoomIn != null)
            {
                // SetSubNodeOwners is called with this options object so the adopted style is
                // linked to it.
                m_lineStyleEdgeZoomIn.SetSubNodeOwners(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rules as SetZoomInBoxLineStyle, applied to the zoom-out style field.
        /// </summary>
        private Boolean SetZoomOutBoxLineStyle(LineStyle3DZoomBox lineStyle)
        {
            if (m_lineStyleEdgeZoomOut != null)
            {
                if (m_lineStyleEdgeZoomOut == lineStyle)
                    return false;
                m_lineStyleEdgeZoomOut.Dispose();
            }
            m_lineStyleEdgeZoomOut = lineStyle;
            if (m_lineStyleEdgeZoomOut != null)
            {
                m_lineStyleEdgeZoomOut.SetSubNodeOwners(this);
                return true;
            }
            return false;
        }

        private void SetRectangleZoomingThreshold(PointIntXY threshold)
        {
            // The incoming threshold is stored as is; the old instance is not disposed here.
            m_rectangleZoomingThreshold = threshold;
            // A null threshold is replaced by the 4 by 4 default, so the field is never left null
            // after this call.
            if (m_rectangleZoomingThreshold != null)
                m_rectangleZoomingThreshold.SetSubNodeOwners(this);
            else
                SetDefaultRectangleZoomingThreshold();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds one bounding box over every series of the owning View3DBase. Each axis minimum is
        /// the smallest of the series minima and each maximum is the largest of the series maxima,
        /// and the method returns true if at least one series reported values.
        /// </summary>
        public Boolean GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
        {
            // With no owner the outputs form an inverted box, minimum at Double.MaxValue and
            // maximum at Double.MinValue, and false is returned.
            if (m_owner == null)
            {
                minimum = new PointDouble3D(Double.MaxValue, Double.MaxValue, Double.MaxValue);
                maximum = new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);
                return false;
            }
            // With an owner but no series, these freshly constructed points are returned unchanged
            // together with false.
            minimum = new PointDouble3D();
            maximum = new PointDouble3D();
            List<SeriesBase3D> listSeries = (m_owner as View3DBase).GetAllSeries();
            if (0 < listSeries.Count)
            {
                // The minima start at Double.MaxValue and the maxima at Double.MinValue, so the
                // first series that reports values replaces all six.
                Double dMin0 = Double.MaxValue, dMin1 = Double.MaxValue, dMin2 = Double.MaxValue;
                Double dMax0 = Double.MinValue, dMax1 = Double.MinValue, dMax2 = Double.MinValue;
                Int32 iCount = listSeries.Count;
                Boolean bSuccess = false;
                // Example: series A reports min (0, 1, 2) and max (5, 6, 7); series B is a
                // BarSeries3D that reports nothing and has base level -3. After the loop the
                // minimum is (0, -3, 2), the maximum is (5, 6, 7), and the result is true.
                for (Int32 i = 0; i < iCount; i++)
                {
                    var seriesObj = listSeries[i];
                    PointDouble3D minPt, maxPt;
                    // Series whose GetMinMaxValues returns false do not widen the box and do not
                    // set bSuccess.
                    if (seriesObj.GetMinMaxValues(out minPt, out maxPt))
                    {
                        if (minPt.X < dMin0)
                            dMin0 = minPt.X;
                        if (minPt.Y < dMin1)
                            dMin1 = minPt.Y;
                        if (minPt.Z < dMin2)
                            dMin2 = minPt.Z;
                        if (dMax0 < maxPt.X)
                            dMax0 = maxPt.X;
                        if (dMax1 < maxPt.Y)
                            dMax1 = maxPt.Y;
                        if (dMax2 < maxPt.Z)
                            dMax2 = maxPt.Z;
                        bSuccess = true;
                    }

                    // A bar series also pulls its base level into the Y range, even if it reported
                    // no values. A level below the current Y minimum lowers it; otherwise a level
                    // above the Y maximum raises it.
                    if (seriesObj is ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)
                    {
                        Double dBaseLevel = ((ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)seriesObj).m_dBaseLevel;
                        if (dBaseLevel < dMin1)
                            dMin1 = dBaseLevel;
                        else if (dMax1 < dBaseLevel)
                            dMax1 = dBaseLevel;
                    }
                }

                // The outputs are written even when bSuccess stays false, so callers should check
                // the return value first.
                minimum.X = dMin0;
                minimum.Y = dMin1;
                minimum.Z = dMin2;
                maximum.X = dMax0;
                maximum.Y = dMax1;
                maximum.Z = dMax2;
                return bSuccess;
            }
            return false;
        }

        #endregion        

        /// <summary>
        /// Runs after binary deserialization. mtzll is NonSerialized and comes back with its
        /// default value, so it is rebuilt from m_colorZoomBoxUI. Each line style's render colour
        /// is likewise recomputed from its UI colour.
        /// </summary>
        [OnDeserialized()]
        void OnDeserialized(StreamingContext context)
        {
            mtzll = ChartTools.CalcColor(m_colorZoomBoxUI);
            m_lineStyleEdgeZoomIn.m_color = ChartTools.CalcColor(m_lineStyleEdgeZoomIn.m_colorUI);
            m_lineStyleEdgeZoomOut.m_color = ChartTools.CalcColor(m_lineStyleEdgeZoomOut.m_colorUI);           
        }

        public override String ToString()
        {
            return "";
        }

        /// <summary>
        /// Order matters here. Each line style and the threshold are stored in their fields before
        /// the matching SetCurrentValue, so each property callback sees the same instance and
        /// neither disposes it nor redraws.
        /// </summary>
        private void InitializeDefaults()
        {
            m_lineStyleEdgeZoomIn = new LineStyle3DZoomBox(this);
            // Both styles get the ZoomRectangle default. SetColorAndUpdateColorWPF receives the
            // render colour and the UI colour by reference, so both fields of the style are
            // filled.
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleEdgeZoomIn.m_color, ChartTools.CalcColor(DefaultColors.ZoomRectangle), ref m_lineStyleEdgeZoomIn.m_colorUI);
            m_lineStyleEdgeZoomOut = new LineStyle3DZoomBox(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleEdgeZoomOut.m_color, ChartTools.CalcColor(DefaultColors.ZoomRectangle), ref m_lineStyleEdgeZoomOut.m_colorUI);
            SetDefaultRectangleZoomingThreshold();
            // The UI zoom box colour is derived from mtzll, which its field initializer set from
            // DefaultColors.ZoomRectangleFill.
            m_colorZoomBoxUI = ChartTools.CalcColor(mtzll);

            // Also writes the default colour through the style's own Color property, so its
            // property value matches the fields set just above.
            m_lineStyleEdgeZoomIn.SetCurrentValue(LineStyle3DZoomBox.ColorProperty, DefaultColors.ZoomRectangle);
            this.SetCurrentValue(ZoomInBoxLineStyleProperty, m_lineStyleEdgeZoomIn);

            m_lineStyleEdgeZoomOut.SetCurrentValue(LineStyle3DZoomBox.ColorProperty, DefaultColors.ZoomRectangle);
            this.SetCurrentValue(ZoomOutBoxLineStyleProperty, m_lineStyleEdgeZoomOut);

            // Publishes the initial zoom box colour; the callback finds it equal to
            // m_colorZoomBoxUI and does nothing further.
            this.SetCurrentValue(ZoomBoxColorProperty, m_colorZoomBoxUI);
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance; this one comes from the parameterless
        /// constructor, so it has no owner and carries its own default sub-objects.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ZoomPanOptions3D();
        }

        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
        }
    }
}
