/*
 * Zoom, pan and rotation settings for a 3D view, split across two classes. The base class holds
 * the zoom padding, the double-click action, the sensitivities, the wheel zoom settings and the
 * multitouch switches. The derived class adds mouse-button actions, zoom-box appearance, box-zoom
 * limits and an auto-fit range calculation that merges the bounds of every series in the owning
 * view. It owns three child nodes: two zoom-box line styles and the zooming threshold. It creates
 * them at construction, reparents replacements to itself and disposes them in Dispose. Colors are
 * kept as a serialized UI Color plus a non-serialized rendering ColorRD, so OnDeserialized
 * rebuilds the rendering values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Series3D;
namespace ElvaRo.WinForms.Charting.Views.View3D
{
	// ZoomPanOptions3D
    #region ZoomPanOptions3D ==============================

    [Description("Zoom, pan and rotation options for View3D.")]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Serializable]
    public class ZoomPanOptions3D : ZoomPanOptions3DBase
    {
        #region Fields ---------------

        /// <summary>
        /// Defaults: the primary button rotates, while the tertiary and secondary buttons pan.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3D.Rotate;
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3D.Pan;
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3D.Pan;

        internal RightToLeftZoomAction3D m_rightToLeftZoomAction = RightToLeftZoomAction3D.ZoomOut;

        internal bool m_bAutoFit = false;

        /// <summary>
        /// The wheel pans by default. Like the button actions, it is only stored here; its setter
        /// raises no notification.
        /// </summary>
        internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;
        /// <summary>
        /// Default 2; its setter stores any value without validation.
        /// </summary>
        internal double m_dWheelAreaThickness = 2;

        internal bool m_bLimitZoomInsideGraph = true;
        internal bool m_bDrawFrontCrossWhenZoomingOut = true;
        /// <summary>
        /// Default 2; the BoxZoomOutFactor setter keeps it at 1 or more.
        /// </summary>
        internal double m_dAxisZoomOutFactor = 2;

        /// <summary>
        /// Serialized UI color of the zoom box; the rendering copy m_colorZoomBoxRD is derived from
        /// it.
        /// </summary>
        internal Color m_colorZoomBoxUI;

        internal LineStyle3DZoomBox m_lineStyleEdgeZoomIn;
        internal LineStyle3DZoomBox m_lineStyleEdgeZoomOut;

        /// <summary>
        /// Created as a 4 x 4 node by InitRectangleZoomingThreshold and replaced through
        /// SetRectangleZoomingThreshold.
        /// </summary>
        internal PointIntXY m_rectangleZoomingThreshold;

        /// <summary>
        /// Field initializers run before the constructor body, so this default is already set when
        /// InitializeThis copies it into m_colorZoomBoxUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorZoomBoxRD = ChartExtensions.ColorToRD(DefaultColors.ZoomRectangleFill);

        #endregion
        #region Constructors --------------
        [Description("Constructor.")]
        public ZoomPanOptions3D() : this(null)
        {
        }

        [Description("Constructor.")]
        public ZoomPanOptions3D(View3DBase owner) : base(owner)
        {
            // Runs after the base constructor, so the child nodes are created with the owner
            // already recorded.
            InitializeThis();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Child nodes are disposed only on the disposing path, but the references are cleared
            // on both paths.
            if (disposing)
            {
                // Dispose & release managed resources
                if (m_lineStyleEdgeZoomIn != null)
                {
                    m_lineStyleEdgeZoomIn.Dispose();
                }

                if (m_lineStyleEdgeZoomOut != null)
                {
                    m_lineStyleEdgeZoomOut.Dispose();
                }

                if (m_rectangleZoomingThreshold != null)
                {
                    m_rectangleZoomingThreshold.Dispose();
                }
            }
            m_lineStyleEdgeZoomIn = null;
            m_lineStyleEdgeZoomOut = null;
            m_rectangleZoomingThreshold = null;

            m_view3DOwner = null;

            base.Dispose(disposing);
        }

        #region InitializeThis ---------
        private void InitializeThis()
        {
            m_lineStyleEdgeZoomIn = new LineStyle3DZoomBox(this);
            // Both line styles receive the same ZoomRectangle default, written to the rendering
            // and UI color fields together.
            ChartTools.AssignColor(ref m_lineStyleEdgeZoomIn.m_rdcInternal, ChartExtensions.ColorToRD(DefaultColors.ZoomRectangle), ref m_lineStyleEdgeZoomIn.m_colorUI);

            m_lineStyleEdgeZoomOut = new LineStyle3DZoomBox(this);
            ChartTools.AssignColor(ref m_lineStyleEdgeZoomOut.m_rdcInternal, ChartExtensions.ColorToRD(DefaultColors.ZoomRectangle), ref m_lineStyleEdgeZoomOut.m_colorUI);

            InitRectangleZoomingThreshold();

            // The UI color is derived from the rendering default, so both describe the same
            // zoom-box fill.
            m_colorZoomBoxUI = m_colorZoomBoxRD.ToColor();
        }

        void InitRectangleZoomingThreshold()
        {
            // Releases any existing threshold node before a new 4 x 4 node replaces it.
            if (m_rectangleZoomingThreshold != null) m_rectangleZoomingThreshold.Dispose();
            m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
        }
        #endregion

        #region Setting Nodes ---------
        private bool SetLineStyleEdgeZoomIn(LineStyle3DZoomBox newLineStyle)
        {
            if (m_lineStyleEdgeZoomIn != null)
            {
                // Assigning the current instance again returns false. That instance is not
                // disposed and no notification is raised.
                if (m_lineStyleEdgeZoomIn == newLineStyle) return false;
                // The old style is disposed before the new one is stored, so callers must not keep
                // using the replaced instance.
                m_lineStyleEdgeZoomIn.Dispose();
            }
            m_lineStyleEdgeZoomIn = newLineStyle;
            if (m_lineStyleEdgeZoomIn != null)
            {
                // Reparenting makes the new style a child of this node.
                m_lineStyleEdgeZoomIn.ChangeParentChartNode(this);
                return true;
            }
            // A null style leaves the field null and returns false, so the property setter raises
            // no notification.
            return false;
        }

        private bool SetLineStyleEdgeZoomOut(LineStyle3DZoomBox newLineStyle)
        {
            if (m_lineStyleEdgeZoomOut != null)
            {
                if (m_lineStyleEdgeZoomOut == newLineStyle) return false;
                m_lineStyleEdgeZoomOut.Dispose();
            }
            m_lineStyleEdgeZoomOut = newLineStyle;
            if (m_lineStyleEdgeZoomOut != null)
            {
                m_lineStyleEdgeZoomOut.ChangeParentChartNode(this);
                return true;
            }
            return false;
        }

        private void SetRectangleZoomingThreshold(PointIntXY newThreshold)
        {
            // A null value is replaced by a fresh 4 x 4 default, so the getter does not return
            // null after this setter runs. No notification is raised.
            m_rectangleZoomingThreshold = newThreshold;
            if (m_rectangleZoomingThreshold != null)
            {
                m_rectangleZoomingThreshold.ChangeParentChartNode(this);
            }
            else
            {
                InitRectangleZoomingThreshold();
            }
        }
        #endregion

        /// <summary>
        /// Get auto fit range.
        /// </summary>
        /// <param name="minimum">Minimum values.</param>
        /// <param name="maximum">Maximum values.</param>
        /// <returns>True, if values could be calculated.</returns>
        public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
        {
            // Without a parent, the bounds come back inverted (minimum at MaxValue, maximum at
            // MinValue) together with false.
            if (m_Parent == null)
            {
                minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
                maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
                return false;
            }
            // The out parameters must be assigned before they serve as scratch receivers inside
            // the loop.
            minimum = new PointDouble3D();
            maximum = new PointDouble3D();
            List<SeriesBase3D> series = m_view3DOwner.GetAllSeries();
            if (0 < series.Count)
            {
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double minZ = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                double maxZ = double.MinValue;
                // Becomes true once any series reports its bounds.
                bool ok = false;
                int count = series.Count;

                for (int n = 0; n < count; n++)
                {
                    SeriesBase3D serie3D = series[n];
                    // The out points are overwritten by each series in turn. The merged result is
                    // kept in the six locals and written back after the loop.
                    if (serie3D.GetMinMaxValues(out minimum, out maximum))
                    {
                        if (minimum.X < minX) minX = minimum.X;
                        if (minimum.Y < minY) minY = minimum.Y;
                        if (minimum.Z < minZ) minZ = minimum.Z;
                        if (maxX < maximum.X) maxX = maximum.X;
                        if (maxY < maximum.Y) maxY = maximum.Y;
                        if (maxZ < maximum.Z) maxZ = maximum.Z;

                        ok = true;
                    }

                    // BarSeries3D.
                    if (serie3D is BarSeries3D)
                    {
                        // A bar series' base level joins the Y range even if the series reported
                        // no bounds. For example, bars spanning Y 5..8 with base level 0 give a Y
                        // range of 0..8.
                        var bar = serie3D as BarSeries3D;
                        double baseLevel = bar.m_dBaseLevel;
                        if (baseLevel < minY) minY = baseLevel;
                        else if (maxY < baseLevel) maxY = baseLevel;
                    }
                }

                // Replaces the last series' scratch values with the merged extremes.
                minimum.X = minX;
                minimum.Y = minY;
                minimum.Z = minZ;
                maximum.X = maxX;
                maximum.Y = maxY;
                maximum.Z = maxZ;
                // False when no series reported bounds, even if a bar base level was folded into
                // the Y range.
                return ok;
            }
            // An empty series list returns false with the default-constructed points.
            return false;
        }

        #region OnDeserialized ---------
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the non-serialized rendering colors from the UI colors. This expects both
            // line styles to have been restored with the object.
            m_colorZoomBoxRD = ChartExtensions.ColorToRD(m_colorZoomBoxUI);

            m_lineStyleEdgeZoomIn.m_rdcInternal = ChartExtensions.ColorToRD(m_lineStyleEdgeZoomIn.m_colorUI);
            m_lineStyleEdgeZoomOut.m_rdcInternal = ChartExtensions.ColorToRD(m_lineStyleEdgeZoomOut.m_colorUI);
        }
        #endregion

        public override string ToString()
        {
            // Returns empty text, so this object shows no string summary.
            return "";
        }

        #region Properties ----------------

        #region User mouse actions
        #region DeviceButtonPrimaryAction -----
        [Description("User interactive device primary button action.")]
		[DefaultValue(UserInteractiveDeviceButtonAction3D.Rotate)]
		public UserInteractiveDeviceButtonAction3D DevicePrimaryButtonAction
        {
            get
            {
                // The primary button is stored in the left field; the tertiary and secondary
                // properties map to the middle and right fields.
                return m_mouseButtonActionLeft;
            }
            set
            {
                // The button-action setters only store the value and raise no property-changed
                // notification.
                m_mouseButtonActionLeft = value;
            }
        }
        #endregion
        #region DeviceButtonTertiaryAction -----
        [Description("User interactive device tertiary button action.")]
		[DefaultValue(UserInteractiveDeviceButtonAction3D.Pan)]
		public UserInteractiveDeviceButtonAction3D DeviceTertiaryButtonAction
        {
            get
            {
                return m_mouseButtonActionMiddle;
            }
            set
            {
                m_mouseButtonActionMiddle = value;
            }
        }
        #endregion
        #region DeviceButtonSecondaryAction -----
        [Description("User interactive device secondary button action.")]
		[DefaultValue(UserInteractiveDeviceButtonAction3D.Pan)]
		public UserInteractiveDeviceButtonAction3D DeviceSecondaryButtonAction
        {
            get
            {
                return m_mouseButtonActionRight;
            }
            set
            {
                m_mouseButtonActionRight = value;
            }
        }
        #endregion

        #region RightToLeftZoomAction -----
        [Description("Right-to-left zoom action.")]
		[DefaultValue(RightToLeftZoomAction3D.ZoomOut)]
		public RightToLeftZoomAction3D RightToLeftZoomAction
        {
            get
            {
                return m_rightToLeftZoomAction;
            }
            set
            {
                m_rightToLeftZoomAction = value;
            }
        }
        #endregion

        #endregion

        #region AutoFit -------------------
        [Description("Auto fit axis ranges to set series.")]
		[DefaultValue(false)]
		public bool AutoFit
        {
            get
            {
                return m_bAutoFit;
            }
            set
            {
                bool old = m_bAutoFit;
                m_bAutoFit = value;
				// Notifies with code 1 when the value actually changed and 0 otherwise. A
				// notification is raised on every assignment.
				ExecPropertyChanged(this, this, (old == m_bAutoFit) ? 0u : 1u, "");
            }
        }
        #endregion

        #region UserMouseWheelAction -------
        [Description("Device wheel action on axis.")]
		[DefaultValue(AxisWheelAction.Pan)]
		public AxisWheelAction AxisWheelAction
        {
            get
            {
                return m_mouseWheelAction;
            }
            set
            {
                m_mouseWheelAction = value;
            }
        }
        #endregion

        #region WheelAreaThickness ------
        [Description("Wheel reactive axis thickness.")]
        [DefaultValue(2.0)]
        public double WheelAreaThickness
        {
            get
            {
                return m_dWheelAreaThickness;
            }
            set
            {
                m_dWheelAreaThickness = value;
            }
        }
        #endregion

        #region ZoomBoxColor --------------
        [Description("Zoom box color.")]
		public Color ZoomBoxColor
        {
            get
            {
                return m_colorZoomBoxUI;
            }
            set
            {
                // Acts only on a real change. AssignColorUI receives both color fields, so the
                // rendering color follows the new UI color.
                if (m_colorZoomBoxUI != value)
                {
                    ChartTools.AssignColorUI(ref m_colorZoomBoxUI, value, ref m_colorZoomBoxRD);
                    ExecPropertyChanged(this, this, 0, "");
                }
            }
        }
        #endregion

        #region ZoomInBoxLineStyle --------
        [Description("Zoom box edge line style when box-zooming in.")]
		public LineStyle3DZoomBox ZoomInBoxLineStyle
        {
            get
            {
                return m_lineStyleEdgeZoomIn;
            }
            set
            {
                // Notifies only when a different, non-null style was installed.
                if (SetLineStyleEdgeZoomIn(value))
                    ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
        #region ZoomOutBoxLineStyle -------
        [Description("Zoom box edge line style when box-zooming out.")]
		public LineStyle3DZoomBox ZoomOutBoxLineStyle
        {
            get
            {
                return m_lineStyleEdgeZoomOut;
            }
            set
            {
                if (SetLineStyleEdgeZoomOut(value))
                    ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion

        #region LimitBoxZoomInsideGraph ---
        [Description("Limit box zooming inside graph.")]
        [DefaultValue(true)]
        public bool LimitBoxZoomInsideGraph
        {
            get
            {
                return m_bLimitZoomInsideGraph;
            }
            set
            {
                // Stored without a property-changed notification.
                m_bLimitZoomInsideGraph = value;
            }
        }
        #endregion

        #region BoxZoomingOutCrossVisible -----
        [Description("Draw cross at zoom box front face when zooming out.")]
        [DefaultValue(true)]
        public bool BoxZoomingOutCrossVisible
        {
            get
            {
                return m_bDrawFrontCrossWhenZoomingOut;
            }
            set
            {
                // Notifies only when the flag actually changes.
                if (m_bDrawFrontCrossWhenZoomingOut != value)
                {
                    m_bDrawFrontCrossWhenZoomingOut = value;
                    ExecPropertyChanged(this, this, 0, "");
                }
            }
        }
        #endregion

        #region BoxZoomOutFactor ---------
        [Description("Zoom out factor. Used when box-zooming out.")]
        [DefaultValue(2.0)]
        public double BoxZoomOutFactor
        {
            get
            {
                return m_dAxisZoomOutFactor;
            }
            set
            {
                // Values below 1 are raised to 1. For example, 0.5 is stored as 1.
                if (value < 1) value = 1;
                m_dAxisZoomOutFactor = value;
            }
        }
        #endregion

        #region RectangleZoomingThreshold --
        [Description("Gets or sets rectangle zooming threshold.")]
		public PointIntXY RectangleZoomingThreshold
        {
            get
            {
                return m_rectangleZoomingThreshold;
            }
            set
            {
                // The setter runs through SetRectangleZoomingThreshold, which reparents the node
                // or, when the value is null, recreates the 4 x 4 default.
                SetRectangleZoomingThreshold(value);
            }
        }
        #endregion
        #endregion
    }
    #endregion
    #region ZoomPanOptions3DBase ==============================

    [Description("Zoom, pan and rotation options for View3D")]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Serializable]
    public class ZoomPanOptions3DBase : ChartNode
    {
        #region Fields ---------------
        [NonSerialized]
        static Padding m_ppZoomPaddingDefault = new Padding(30);
        /// <summary>
        /// Padding is a struct, so each instance holds its own copy of the default.
        /// </summary>
        internal Padding m_ppZoomPadding = m_ppZoomPaddingDefault;

        /// <summary>
        /// By default, a primary-button double click zooms to the data and labels area.
        /// </summary>
        internal DoubleClickAction3D m_leftDoubleClickAction = DoubleClickAction3D.ZoomToDataAndLabelsArea;

        internal double m_dPanSensitivity = 1;
        internal double m_dRotationSensitivity = 1;
        internal double m_dZoomFactor = 1.1;

        internal bool m_bAllowZoom = true;
        internal bool m_bMultiTouchZoomEnabled = true;
        internal bool m_bMultiTouchPanEnabled = true;

        [NonSerialized]
        internal View3DBase m_view3DOwner;
        #endregion

        #region Constructors --------------
        [Description("Constructor.")]
        public ZoomPanOptions3DBase() : this(null)
        {
        }

        [Description("Constructor.")]
        public ZoomPanOptions3DBase(View3DBase owner) : base(owner)
        {
            // A typed copy of the owner, kept alongside the base parent and updated by
            // ChangeParentChartNode.
            m_view3DOwner = owner;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            m_view3DOwner = null;
            base.Dispose(disposing);
        }

        internal override bool ChangeParentChartNode(IChartNodeInt ownerNode)
        {
            bool ok = base.ChangeParentChartNode(ownerNode);
            // The as-cast leaves m_view3DOwner null when the new parent is not a View3DBase,
            // whatever the base call returned.
            m_view3DOwner = ownerNode as View3DBase;
            return ok;
        }

        [OnDeserialized]
        void PostSerialize(StreamingContext context)
        {
            // Resets the shared static default after an instance is deserialized. The instance's
            // own padding is unaffected.
            m_ppZoomPaddingDefault = new Padding(30);
        }

        #region Properties ----------------

        #region ZoomPadding -----------------
        [DefaultValue(typeof(Padding), "30")]
		[Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
        public Padding ZoomPadding
        {
            get
            {
                return m_ppZoomPadding;
            }
            set
            {
                m_ppZoomPadding = value;
                // Margins are recomputed only when the owner is a ViewBase. The notification then
                // passes null text, not an empty string.
                if (m_view3DOwner is ViewBase) ((ViewBase)m_view3DOwner).UpdateMarginEffects();
                ExecPropertyChanged(this, this, 0, null);
            }
        }
        #endregion

        #region DevicePrimaryButtonDoubleClickAction
        [Description("User interactive device primary button double click action.")]
        [DefaultValue(DoubleClickAction3D.ZoomToDataAndLabelsArea)]
        public DoubleClickAction3D DevicePrimaryButtonDoubleClickAction
        {
            get
            {
                return m_leftDoubleClickAction;
            }
            set
            {
                m_leftDoubleClickAction = value;
            }
        }
        #endregion

        #region PanSensitivity --------------
        [Description("Pan sensitivity")]
        [DefaultValue(1.0)]
        public double PanSensitivity
        {
            get
            {
                return m_dPanSensitivity;
            }
            set
            {
                // Negative sensitivities are clamped to 0. For example, -2 is stored as 0.
                if (value < 0) value = 0;
                m_dPanSensitivity = value;
            }
        }
        #endregion

        #region RotationSensitivity ---------
        [Description("Rotation sensitivity")]
        [DefaultValue(1.0)]
        public double RotationSensitivity
        {
            get
            {
                return m_dRotationSensitivity;
            }
            set
            {
                // Same clamp as pan sensitivity: negatives become 0 and there is no upper limit.
                if (value < 0) value = 0;
                m_dRotationSensitivity = value;
            }
        }
        #endregion

        #region WheelZoomFactor -------------
        [Description("Zoom factor for zoom in / out by user interactive device wheel.")]
        [DefaultValue(1.1)]
        public double WheelZoomFactor
        {
            get
            {
                return m_dZoomFactor;
            }
            set
            {
                // Values below 0.001, including zero and negatives, are raised to 0.001. Values
                // between 0.001 and 1 are accepted unchanged.
                if (value < 0.001) value = 0.001;
                m_dZoomFactor = value;
            }
        }
        #endregion

        #region AllowWheelZoom ----------------
        [Description("Allow zoom operations with user interactive device wheel.")]
        [DefaultValue(true)]
        public bool AllowWheelZoom
        {
            get
            {
                return m_bAllowZoom;
            }
            set
            {
                // Stored without a notification, like the two multitouch switches below.
                m_bAllowZoom = value;
            }
        }
        #endregion

        #region MultiTouchZooming
        /// <summary>
        /// Enable multitouch zooming.
        /// </summary>
        [Description("Enable multitouch zooming.")]
        [DefaultValue(true)]
        public bool MultiTouchZoomEnabled
        {
            get { return m_bMultiTouchZoomEnabled; }
            set
            {
                m_bMultiTouchZoomEnabled = value;
            }
        }
        #endregion

        #region MultiTouchPanning
        /// <summary>
        /// Enable multitouch panning.
        /// </summary>
        [Description("Enable multitouch panning.")]
        [DefaultValue(true)]
        public bool MultiTouchPanEnabled
        {
            get { return m_bMultiTouchPanEnabled; }
            set
            {
                m_bMultiTouchPanEnabled = value;
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
