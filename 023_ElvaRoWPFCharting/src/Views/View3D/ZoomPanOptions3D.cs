/*
 * Holds the user-interaction settings of a 3D view on top of ZoomPanOptions3DBase: what each
 * device button does, right-to-left box zoom behaviour, the axis wheel action, the box-zoom
 * visuals and the rectangle zooming threshold. The constructor builds the zoom-in and zoom-out box
 * line styles and the threshold point, and Dispose releases them. The setters for these owned
 * children dispose or replace the old child and attach the new one to this node. Colors are kept
 * twice, as a serialized WPF Color and a rendering ColorRD, and the deserialization callback
 * rebuilds the ColorRD values from the WPF ones. GetAutoFitRange merges the data ranges of the
 * view's series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Series3D;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.Charting.Views.View3D
{
  [Serializable]
  [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
  [Description("Zoom, pan and rotation options for View3D.")]
  public class ZoomPanOptions3D : ZoomPanOptions3DBase
  {
    #region CONSTRUCTOR, DISPOSE

    /// <summary>
    /// Delegates with a null owner, so view stays null until Initialize attaches a parent.
    /// </summary>
    public ZoomPanOptions3D() : this(null)
    {
    }

    [Description("Constructor.")]
    public ZoomPanOptions3D(View3DBase owner)
      : base(owner)
    {
      Initialize();
    }

    /// <summary>
    /// Owned children are disposed only when disposing is true, but the references are cleared
    /// either way before the base dispose runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_lineStyleEdgeZoomIn != null) m_lineStyleEdgeZoomIn.Dispose();
        if (m_lineStyleEdgeZoomOut != null) m_lineStyleEdgeZoomOut.Dispose();
        if (m_rectangleZoomingThreshold != null) m_rectangleZoomingThreshold.Dispose();
      }
      m_lineStyleEdgeZoomIn = null;
      m_lineStyleEdgeZoomOut = null;
      m_rectangleZoomingThreshold = null;
      view = null;
      base.Dispose(disposing);
    }
    #endregion

    #region INITIALIZATION
    private void Initialize()
		{
			// Both zoom box line styles start with the default zoom box line color; SetColor is
			// handed both the ColorRD and the WPF color field of each style by reference.
			m_lineStyleEdgeZoomIn = new LineStyle3DZoomBox(this);
			ChartTools.SetColor(ref m_lineStyleEdgeZoomIn.m_color, DefaultColors.colorDefaultZoomBoxLine.ToColorRD(), ref m_lineStyleEdgeZoomIn.m_colorUI);
			m_lineStyleEdgeZoomOut = new LineStyle3DZoomBox(this);
			ChartTools.SetColor(ref m_lineStyleEdgeZoomOut.m_color, DefaultColors.colorDefaultZoomBoxLine.ToColorRD(), ref m_lineStyleEdgeZoomOut.m_colorUI);
			InitializeRectangleZoomingThreshold();
			// colorZoomBox already holds its field-initializer value when this runs, so the WPF
			// color is derived from the default zoom box color.
			m_colorZoomBoxUI = colorZoomBox.ToColor();
		}

    /// <summary>
    /// Disposes any existing threshold, then creates a fresh 4 by 4 point owned by this node.
    /// </summary>
    private void InitializeRectangleZoomingThreshold()
    {
      if (m_rectangleZoomingThreshold != null) m_rectangleZoomingThreshold.Dispose();
      m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
    }
    #endregion

    #region PRIVATE FUNCTIONS
    // Functions for property setter functions to call. (Restricts calls to property's getter or setter from only its own class.)
    private bool SetZoomInBoxLineStyle(LineStyle3DZoomBox value)
    {
      // Assigning the instance already held returns false without disposing it; disposing it would
      // destroy the very style being kept.
      if (m_lineStyleEdgeZoomIn != null)
      {
        if (m_lineStyleEdgeZoomIn == value) return false;
        m_lineStyleEdgeZoomIn.Dispose();
      }
      // A null value clears the style and returns false, so the property setter sends no update.
      m_lineStyleEdgeZoomIn = value;
      if (m_lineStyleEdgeZoomIn != null)
      {
        // Initialize attaches the new style to this node, and true tells the setter to request an
        // update.
        m_lineStyleEdgeZoomIn.Initialize(this);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Follows the same rules as SetZoomInBoxLineStyle, for the zoom-out style.
    /// </summary>
    private bool SetZoomOutBoxLineStyle(LineStyle3DZoomBox value)
    {
      if (m_lineStyleEdgeZoomOut != null)
      {
        if (m_lineStyleEdgeZoomOut == value) return false;
        m_lineStyleEdgeZoomOut.Dispose();
      }
      m_lineStyleEdgeZoomOut = value;
      if (m_lineStyleEdgeZoomOut != null)
      {
        m_lineStyleEdgeZoomOut.Initialize(this);
        return true;
      }
      return false;
    }

    /// <summary>
    /// A null value is replaced by a fresh default 4 by 4 threshold, so RectangleZoomingThreshold
    /// never reads back null after a set.
    /// </summary>
    private void SetRectangleZoomingThreshold(PointIntXY value)
    {
      m_rectangleZoomingThreshold = value;
      if (m_rectangleZoomingThreshold != null) m_rectangleZoomingThreshold.Initialize(this);
      else InitializeRectangleZoomingThreshold();
    }
    #endregion

    #region PUBLIC FUNCTIONS
    /// <summary>
    /// Without a parent both points come back inverted, minimum at double.MaxValue and maximum at
    /// double.MinValue, and the result is false.
    /// </summary>
    public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
    {
      if (m_parent == null)
      {
        minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
        maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        return false;
      }
      minimum = new PointDouble3D();
      maximum = new PointDouble3D();

      // view is set from the parent in Initialize; each series reports its own range through
      // GetMinMaxValues.
      List<SeriesBase3D> seriesList = view.GetSeriesInternal();
      if (0 < seriesList.Count)
      {
        bool bSomeMinMaxValuesGot = false;
        double dMin_X = double.MaxValue, dMin_Y = double.MaxValue, dMin_Z = double.MaxValue;
        double dMax_X = double.MinValue, dMax_Y = double.MinValue, dMax_Z = double.MinValue;

        int nCount = seriesList.Count;

        for (int i = 0; i < nCount; i++)
        {
          SeriesBase3D series = seriesList[i];

          // minimum and maximum serve as scratch outputs for each series; only series that return
          // true widen the running extremes.
          if (series.GetMinMaxValues(out minimum, out maximum))
          {
            if (minimum.X < dMin_X) dMin_X = minimum.X;
            if (minimum.Y < dMin_Y) dMin_Y = minimum.Y;
            if (minimum.Z < dMin_Z) dMin_Z = minimum.Z;
            if (dMax_X < maximum.X) dMax_X = maximum.X;
            if (dMax_Y < maximum.Y) dMax_Y = maximum.Y;
            if (dMax_Z < maximum.Z) dMax_Z = maximum.Z;
            bSomeMinMaxValuesGot = true;
          }

          // Bar series also stretch the Y range to include their base level; for example bars
          // spanning Y 5 to 20 with base level 0 give Y from 0 to 20.
          if (series is BarSeries3D)
          {
            double baseLevel = (series as BarSeries3D).m_dBaseLevel;            
            if (baseLevel < dMin_Y) dMin_Y = baseLevel;
            else if (dMax_Y < baseLevel) dMax_Y = baseLevel;
          }
        }

        // If no series returned values, these keep the MaxValue and MinValue starting points,
        // apart from any bar base level, and false is returned.
        minimum.X = dMin_X;
        minimum.Y = dMin_Y;
        minimum.Z = dMin_Z;
        maximum.X = dMax_X;
        maximum.Y = dMax_Y;
        maximum.Z = dMax_Z;

        return bSomeMinMaxValuesGot;
      }
      // An empty series list returns false with both points at their default values.
      return false;
    }
    #endregion

    #region FUNCTIONS INHERITED FROM ChartNode CLASS
    /// <summary>
    /// colorZoomBox is NonSerialized, so after load it is rebuilt from the serialized WPF color;
    /// the line style rendering colors are rebuilt from their WPF colors the same way, which needs
    /// both line styles to be present.
    /// </summary>
    [OnDeserialized]
    protected void OnDeserialized(StreamingContext context)
    {
			colorZoomBox = m_colorZoomBoxUI.ToColorRD();
			m_lineStyleEdgeZoomIn.m_color = m_lineStyleEdgeZoomIn.m_colorUI.ToColorRD();
			m_lineStyleEdgeZoomOut.m_color = m_lineStyleEdgeZoomOut.m_colorUI.ToColorRD();
    }
    #endregion

    #region PUBLIC: PROPERTIES AND OVERRIDDEN FUNCTIONS

    /// <summary>
    /// Returns an empty string instead of the type name as the text form of this node.
    /// </summary>
    public override string ToString()
    {
      return "";
    }

    #region INTERACTION

		#region BUTTON ACTIONS
    /// <summary>
    /// Defaults: the primary button rotates, while the secondary and tertiary buttons pan.
    /// </summary>
    internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3D.Rotate;
		[Description("User interactive device primary button action.")]
    public UserInteractiveDeviceButtonAction3D DevicePrimaryButtonAction
    {
      get { return m_mouseButtonActionLeft; }
      set { m_mouseButtonActionLeft = value; }
    }

    internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3D.Pan;
    [Description("User interactive device tertiary button action.")]
    public UserInteractiveDeviceButtonAction3D DeviceTertiaryButtonAction
    {
      get { return m_mouseButtonActionMiddle; }
      set { m_mouseButtonActionMiddle = value; }
    }

    internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3D.Pan;
    [Description("User interactive device secondary button action.")]
    public UserInteractiveDeviceButtonAction3D DeviceSecondaryButtonAction
    {
      get { return m_mouseButtonActionRight; }
      set { m_mouseButtonActionRight = value; }
    }

    internal RightToLeftZoomAction3D m_rightToLeftZoomAction = RightToLeftZoomAction3D.ZoomOut;
    [Description("Right-to-left zoom action.")]
    public RightToLeftZoomAction3D RightToLeftZoomAction
    {
      get { return m_rightToLeftZoomAction; }
      set { m_rightToLeftZoomAction = value; }
    }
    #endregion

    #region AUTO FIT
    internal bool m_bAutoFit;
    [Description("Auto fit axis ranges to set series.")]
    public bool AutoFit
    {
      get { return m_bAutoFit; }
      set
      {
        // A real change sends NotPaintWork; setting the same value still sends an update call,
        // with NodeUpdateFlags.None.
        bool oldValue = m_bAutoFit;
        m_bAutoFit = value;
        SendUpdateRequired(this, this, (oldValue == m_bAutoFit ? NodeUpdateFlags.None : NodeUpdateFlags.NotPaintWork), "");                
      }
    }
    #endregion

    #region MOUSE WHEEL ACTION ON AXIS

    internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;
    [Description("Device wheel action on axis.")]
    public AxisWheelAction AxisWheelAction
    {
      get { return m_mouseWheelAction; }
      set { m_mouseWheelAction = value; }
    }

    internal double m_dWheelAreaThickness = 2;
    [Description("Wheel reactive axis thickness.")]
    public double WheelAreaThickness
    {
      get { return m_dWheelAreaThickness; }
      set { m_dWheelAreaThickness = value; }
    }
    #endregion

    #region ZOOM BOX

		/// <summary>
		/// Read and written through LimitBoxZoomInsideGraph, which sends no update request.
		/// </summary>
		internal bool m_bLimitZoomInsideGraph = true;
    
		/// <summary>
		/// The WPF form is the serialized zoom box color; colorZoomBox is its rendering
		/// counterpart, excluded from serialization and rebuilt in OnDeserialized.
		/// </summary>
		internal Color m_colorZoomBoxUI;
    [NonSerialized]
    internal ColorRD colorZoomBox = DefaultColors.colorDefaultZoomBox.ToColorRD();

    [Description("Zoom box color.")]
    public Color ZoomBoxColor
    {
      get { return m_colorZoomBoxUI; }
			set
			{
				// Setting an equal color neither touches colorZoomBox nor sends an update.
				if (m_colorZoomBoxUI != value)
				{
					ChartTools.SetColor(ref m_colorZoomBoxUI, value, ref colorZoomBox);
					SendUpdateRequired(this, this, NodeUpdateFlags.None, "");
				}
			}
    }

    internal LineStyle3DZoomBox m_lineStyleEdgeZoomIn;
    [Description("Zoom box edge line style when box-zooming in.")]
    public LineStyle3DZoomBox ZoomInBoxLineStyle
    {
      get { return m_lineStyleEdgeZoomIn; }
			set 
			{ 
				// An update is sent only when a different, non-null style is installed; see
				// SetZoomInBoxLineStyle.
				if (SetZoomInBoxLineStyle(value))
					SendUpdateRequired(this, this, NodeUpdateFlags.None, "");
			}
    }

    internal LineStyle3DZoomBox m_lineStyleEdgeZoomOut;
    [Description("Zoom box edge line style when box-zooming out.")]
    public LineStyle3DZoomBox ZoomOutBoxLineStyle
    {
      get { return m_lineStyleEdgeZoomOut; }
			set 
			{ 
				if (SetZoomOutBoxLineStyle(value))
					SendUpdateRequired(this, this, NodeUpdateFlags.None, "");
			}
    }

    [Description("Limit box zooming inside graph.")]
    public bool LimitBoxZoomInsideGraph
    {
      get { return m_bLimitZoomInsideGraph; }
      set { m_bLimitZoomInsideGraph = value; }
    }

    internal bool m_bDrawFrontCrossWhenZoomingOut = true;
    [Description("Draw cross at zoom box front face when zooming out.")]
    public bool BoxZoomingOutCrossVisible
    {
      get { return m_bDrawFrontCrossWhenZoomingOut; }
      set 
			{
				if (m_bDrawFrontCrossWhenZoomingOut != value)
				{
					m_bDrawFrontCrossWhenZoomingOut = value;
					SendUpdateRequired(this, this, NodeUpdateFlags.None, "");
				}
			}
    }

    /// <summary>
    /// The setter clamps values below 1 to 1, so 0.5 is stored as 1; DefaultValue 2.0 matches this
    /// initializer.
    /// </summary>
    internal double m_dAxisZoomOutFactor = 2;
    [Description("Zoom out factor. Used when box-zooming out.")]
    [DefaultValue(typeof(double), "2.0")]
    public double BoxZoomOutFactor
    {
      get { return m_dAxisZoomOutFactor; }
      set 
      {
        if (value < 1) value = 1;
        m_dAxisZoomOutFactor = value; 
      }
    }
    #endregion

    #region RECTANGLE ZOOMING
    internal PointIntXY m_rectangleZoomingThreshold;
    [Description("Gets or sets rectangle zooming threshold.")]
    public PointIntXY RectangleZoomingThreshold
    {
      get { return m_rectangleZoomingThreshold; }
      // Goes through SetRectangleZoomingThreshold, so null becomes a new default point and a
      // non-null point is attached to this node.
      set { SetRectangleZoomingThreshold(value); }
    }

    #endregion    
    #endregion

    #endregion
  }
}
