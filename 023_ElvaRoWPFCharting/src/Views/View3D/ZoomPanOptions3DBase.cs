/*
 * Base set of zoom, pan and rotation options for a 3D view: zoom padding, double-click action, pan
 * and rotation sensitivity, wheel zoom factor and multi-touch switches. It keeps a typed reference
 * to the owning View3DBase in view, set by the constructor and again whenever Initialize attaches
 * a parent, and cleared on Dispose. Because view is not serialized, it comes back after load only
 * through Initialize. Setters clamp numeric inputs to lower bounds, and changing ZoomPadding makes
 * a ViewBase parent recompute its zoom limits.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using ElvaRo.WPF.Charting.Views.ViewPieChart;

namespace ElvaRo.WPF.Charting.Views.View3D
{
  [Serializable]
  [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
  [Description("Zoom, pan and rotation options for View3D")]
  public class ZoomPanOptions3DBase : ChartNode
  {
    #region CONSTRUCTOR, DISPOSE

    public ZoomPanOptions3DBase() : this(null)
    {
    }

    [Description("Constructor.")]
    public ZoomPanOptions3DBase(View3DBase owner) : base(owner)
    {
      view = owner;
    }

    protected override void Dispose(bool disposing)
    {
      view = null;
      base.Dispose(disposing);
    }
    #endregion

    #region INTERNAL METHODS

    internal override bool Initialize(IChartNodeInt parent)
    {
      bool ret = base.Initialize(parent);
      // The as cast sets view to null when the parent is not a View3DBase.
      view = parent as View3DBase;
      return ret;
    }
    #endregion

    #region FUNCTIONS INHERITED FROM ChartNode CLASS
    /// <summary>
    /// Resets the shared default padding to 30 on every side after deserialization.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      m_ppDefaultZoomPadding = new Thickness(30);
    }
    #endregion

    #region PUBLIC: PROPERTIES AND OVERRIDDEN FUNCTIONS

    #region ZOOM, PAN, ROTATION

    [NonSerialized]
    private static Thickness m_ppDefaultZoomPadding = new Thickness(30);

    /// <summary>
    /// Each instance starts with the static default of 30 on every side; Thickness is a struct, so
    /// later changes to one instance leave the default alone.
    /// </summary>
    internal Thickness m_ppZoomPadding = m_ppDefaultZoomPadding;
    [Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
    public Thickness ZoomPadding
    {
      get { return m_ppZoomPadding; }
      set
      {
        m_ppZoomPadding = value;
        // Only a ViewBase parent recomputes its zoom limits; the update request is sent either
        // way.
        if (m_parent is ViewBase) (m_parent as ViewBase).InitializeZoomLimits();
        SendUpdateRequired(this, this, NodeUpdateFlags.None, null);
      }
    }
    #endregion    

    #region INTERACTION

    #region MOUSE BUTTON ACTIONS

    internal DoubleClickAction3D m_leftDoubleClickAction = DoubleClickAction3D.ZoomToDataAndLabelsArea;
    [Description("User interactive device primary button double click action.")]
    public DoubleClickAction3D DevicePrimaryButtonDoubleClickAction
    {
      get { return m_leftDoubleClickAction; }
      set { m_leftDoubleClickAction = value; }
    }
    #endregion


    #region PAN, ROTATE
    internal double m_dPanSensitivity = 1;
    [Description("Pan sensitivity")]
    public double PanSensitivity
    {
      get { return m_dPanSensitivity; }
      // Negative values are clamped to 0, so -2 is stored as 0; the same rule applies to
      // RotationSensitivity.
      set { if (value < 0) value = 0; m_dPanSensitivity = value; }
    }

    internal double m_dRotationSensitivity = 1;
    [Description("Rotation sensitivity")]
    public double RotationSensitivity
    {
      get { return m_dRotationSensitivity; }
      set { if (value < 0) value = 0; m_dRotationSensitivity = value; }
    }
    #endregion

    #region ZOOM
    internal double m_dZoomFactor = 1.1;
    [Description("Zoom factor for zoom in / out by user interactive device wheel.")]
    public double WheelZoomFactor
    {
      get { return m_dZoomFactor; }
      // Clamped to at least 0.001 so the factor stays positive; 0 or -1 are both stored as 0.001.
      set { if (value < 0.001) value = 0.001; m_dZoomFactor = value; }
    }

    internal bool m_bAllowZoom = true;
    [Description("Allow zoom operations with user interactive device wheel.")]
    public bool AllowWheelZoom
    {
      get { return m_bAllowZoom; }
      set { m_bAllowZoom = value; }
    }
    #endregion


    #region MULTI TOUCH zoom and pan

    internal bool m_bMultiTouchZoomEnabled = true;
    [Description("Enable multitouch zooming.")]
    public bool MultiTouchZoomEnabled
    {
      get { return m_bMultiTouchZoomEnabled; }
      set { m_bMultiTouchZoomEnabled = value; }
    }

    internal bool m_bMultiTouchPanEnabled = true;
    [Description("Enable multitouch panning.")]
    public bool MultiTouchPanEnabled
    {
      get { return m_bMultiTouchPanEnabled; }
      set { m_bMultiTouchPanEnabled = value; }
    }

		internal double m_dMultiTouchSensitivity = 1.1;
		#endregion
		#endregion

		#region INTERNAL
		/// <summary>
		/// Not serialized; after load it is restored only when Initialize attaches a parent.
		/// </summary>
		[NonSerialized]
    internal View3DBase view;
    #endregion
    #endregion
  }
}
