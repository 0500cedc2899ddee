/*
 * Holds the 3D view's zoom, pan and rotation settings on top of the base class's settings: device
 * button and wheel actions, zoom box color and edge line styles, the box-zoom-out factor and a
 * rectangle zooming threshold. The constructor builds three child objects (two zoom box line
 * styles and a threshold point) that are parented to this instance. Setters swap these children
 * through helper methods that dispose or reparent them, and Dispose releases them. The zoom box
 * color is kept twice: as a serialized WPF Color and as a non-serialized ColorRD, which
 * OnDeserialized rebuilds from the WPF value. GetAutoFitRange merges the data ranges of every
 * series in the owning view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	/// <summary>	
	/// Zoom, pan and rotation options for View3D.
	/// </summary>
	[Serializable]
	[Description("Zoom, pan and rotation options for View3D.")]
	public class ZoomPanOptions3D : ZoomPanOptions3DBase
	{
		internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3D.Rotate;
		internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3D.Pan;
		internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3D.Pan;
		internal RightToLeftZoomAction3D m_rightToLeftZoomAction = RightToLeftZoomAction3D.ZoomOut;
		internal bool m_bAutoFit;
		internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;
		internal double m_dWheelAreaThickness = 2;
		/// <summary>
		/// Serialized WPF twin of m_colorZoomBox. InitLocal derives it from the ColorRD, and
		/// OnDeserialized derives the ColorRD back from it.
		/// </summary>
		internal Color m_colorZoomBoxUI;
		/// <summary>
		/// Not serialized, so after deserialization this value comes only from OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorZoomBox = DefaultColors.ZoomRectangleFill.ToColorRD();
		internal LineStyle3DZoomBox m_lineStyleEdgeZoomIn;
		internal LineStyle3DZoomBox m_lineStyleEdgeZoomOut;
		internal bool m_bLimitZoomInsideGraph = true;
		internal bool m_bDrawFrontCrossWhenZoomingOut = true;
		/// <summary>
		/// Kept at 1 or above by the BoxZoomOutFactor setter; it defaults to 2.
		/// </summary>
		internal double m_dAxisZoomOutFactor = 2;
		/// <summary>
		/// Created as a 4 by 4 point by InitRectangleZoomingThreshold. Assigning null through the
		/// property recreates that default.
		/// </summary>
		internal PointIntXY m_rectangleZoomingThreshold;
		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptions3D() : this(null) { }
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public ZoomPanOptions3D(View3DBase owner) : base(owner)
		{
			// Runs after the base constructor has stored the owner, so the children created here
			// can take this instance as their parent.
			InitLocal();
		}
		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on an explicit dispose. The references are cleared
			// in both cases so the children are not reached through this instance afterwards.
			if(disposing)
			{
				if(m_lineStyleEdgeZoomIn != null)
					m_lineStyleEdgeZoomIn.Dispose();

				if(m_lineStyleEdgeZoomOut != null)
					m_lineStyleEdgeZoomOut.Dispose();

				if(m_rectangleZoomingThreshold != null)
					m_rectangleZoomingThreshold.Dispose();
			}
			m_lineStyleEdgeZoomIn = null;
			m_lineStyleEdgeZoomOut = null;
			m_rectangleZoomingThreshold = null;
			m_owner = null;
			base.Dispose(disposing);
		}
		private void InitLocal()
		{
			m_lineStyleEdgeZoomIn = new LineStyle3DZoomBox(this);
			// Sets the ColorRD and the WPF color of the line style together, so both hold the
			// default zoom rectangle color.
			ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleEdgeZoomIn.m_color, DefaultColors.ZoomRectangle.ToColorRD(), ref m_lineStyleEdgeZoomIn.m_colorUI);
			m_lineStyleEdgeZoomOut = new LineStyle3DZoomBox(this);
			ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleEdgeZoomOut.m_color, DefaultColors.ZoomRectangle.ToColorRD(), ref m_lineStyleEdgeZoomOut.m_colorUI);
			InitRectangleZoomingThreshold();

			// The ColorRD fill comes from the field initializer; this gives the serialized WPF
			// twin the same color.
			this.m_colorZoomBoxUI = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(this.m_colorZoomBox);
		}
		private void InitRectangleZoomingThreshold()
		{
			// Disposes any previous threshold before a fresh 4 by 4 one replaces it.
			if(m_rectangleZoomingThreshold != null)
				m_rectangleZoomingThreshold.Dispose();

			m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
		}
		/// <summary>
		/// Returns true only when a different, non-null style was installed, and only then does the
		/// property setter raise a change. Passing the current instance changes nothing. Passing
		/// null disposes the current style, leaves the field null and returns false.
		/// </summary>
		private bool mfIntLineStyleEdgeZoomIn(LineStyle3DZoomBox aValue)
		{
			if(this.m_lineStyleEdgeZoomIn != null)
			{
				if(this.m_lineStyleEdgeZoomIn == aValue)
					return false;

				// The replaced style is disposed here, so callers must not keep using the old
				// instance.
				this.m_lineStyleEdgeZoomIn.Dispose();
			}

			this.m_lineStyleEdgeZoomIn = aValue;
			if(this.m_lineStyleEdgeZoomIn != null)
			{
				this.m_lineStyleEdgeZoomIn.SetNewParent(this);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Same contract as the zoom-in helper, applied to the zoom-out edge style.
		/// </summary>
		private bool mfIntLineStyleEdgeZoomOut(LineStyle3DZoomBox aValue)
		{
			if(this.m_lineStyleEdgeZoomOut != null)
			{
				if(this.m_lineStyleEdgeZoomOut == aValue)
					return false;

				this.m_lineStyleEdgeZoomOut.Dispose();
			}

			this.m_lineStyleEdgeZoomOut = aValue;
			if(this.m_lineStyleEdgeZoomOut != null)
			{
				this.m_lineStyleEdgeZoomOut.SetNewParent(this);
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// A non-null value is adopted and reparented to this instance. Null falls back to a new
		/// default threshold instead of leaving the field empty.
		/// </summary>
		private void mfIntRectangleZoomingThreshold(PointIntXY aValue)
		{
			this.m_rectangleZoomingThreshold = aValue;
			if(this.m_rectangleZoomingThreshold != null)
			{
				this.m_rectangleZoomingThreshold.SetNewParent(this);
				return;
			}

			// Reset to default.
			InitRectangleZoomingThreshold();
		}

		/// <summary>
		/// Returns combined min-max values for all series.
		/// </summary>
		public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
		{
			// With no parent, it returns an inverted range (each minimum at double.MaxValue and
			// each maximum at double.MinValue) and false.
			if(m_Parent == null)
			{
				minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
				maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
				return false;
			}

			// With a parent but no series, it returns two default points and false.
			minimum = new PointDouble3D();
			maximum = new PointDouble3D();

			List<SeriesBase3D> listSeries = this.m_owner.GetAllSeries();
			int count = listSeries.Count;
			if(0 < count)
			{
				double minx = double.MaxValue;
				double maxx = double.MinValue;
				double miny = double.MaxValue;
				double maxy = double.MinValue;
				double minz = double.MaxValue;
				double maxz = double.MinValue;
				// Becomes true once at least one series reports a min-max range, and it is the
				// method's result.
				bool valid = false;
				for(int i = 0; i < count; i++)
				{
					SeriesBase3D series = listSeries[i];
					PointDouble3D minCurrent, maxCurrent;
					if(series.GetMinMaxValues(out minCurrent, out maxCurrent))
					{
						if(minCurrent.X < minx)
							minx = minCurrent.X;

						if(minCurrent.Y < miny)
							miny = minCurrent.Y;

						if(minCurrent.Z < minz)
							minz = minCurrent.Z;

						if(maxx < maxCurrent.X)
							maxx = maxCurrent.X;

						if(maxy < maxCurrent.Y)
							maxy = maxCurrent.Y;

						if(maxz < maxCurrent.Z)
							maxz = maxCurrent.Z;

						valid = true;
					}

					// A bar base level widens the Y range even when that series reported no range.
					// For example, bars spanning Y 5 to 20 with base level 0 give a minimum Y of
					// 0.
					if((series is BarSeries3D))
					{
						// Bar series base level must be included.
						double value = (series as BarSeries3D).m_dBaseLevel;
						// Only one bound moves for the base level: the lower bound if the level is
						// below it, otherwise the upper bound if the level is above it.
						if(value < miny)
							miny = value;
						else if(maxy < value)
							maxy = value;
					}
				}

				// If no series reported a range, the X and Z bounds stay at the inverted extremes,
				// and false is returned.
				minimum.X = minx;
				minimum.Y = miny;
				minimum.Z = minz;
				maximum.X = maxx;
				maximum.Y = maxy;
				maximum.Z = maxz;
				return valid;
			}

			return false;
		}

		/// <summary>
		/// OnDeserialized handler.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext c)
		{
			// Rebuilds each ColorRD from its serialized WPF twin, for the zoom box and for both
			// edge line styles.
			this.m_colorZoomBox = this.m_colorZoomBoxUI.ToColorRD();

			this.m_lineStyleEdgeZoomIn.m_color = this.m_lineStyleEdgeZoomIn.m_colorUI.ToColorRD();
			this.m_lineStyleEdgeZoomOut.m_color = this.m_lineStyleEdgeZoomOut.m_colorUI.ToColorRD();
		}
		/// <summary>
		/// Gets string representation of zoom options.
		/// </summary>
		public override string ToString()
		{
			// Not much to say...
			return "";
		}

		/// <summary>
		/// User interactive device primary button action.
		/// </summary>
		[Description("User interactive device primary button action.")]
		public UserInteractiveDeviceButtonAction3D DevicePrimaryButtonAction
		{
			get
			{
				return m_mouseButtonActionLeft;
			}

			set
			{
				m_mouseButtonActionLeft = value;
			}
		}

		/// <summary>
		/// User interactive device tertiary button action.
		/// </summary>
		[Description("User interactive device tertiary button action.")]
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

		/// <summary>
		/// User interactive device secondary button action.
		/// </summary>
		[Description("User interactive device secondary button action.")]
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

		/// <summary>
		/// Right-to-left zoom action.
		/// </summary>
		[Description("Right-to-left zoom action.")]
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

		/// <summary>
		/// Auto fit axis ranges to set series.
		/// </summary>
		[Description("Auto fit axis ranges to set series.")]
		public bool AutoFit
		{
			get
			{
				return m_bAutoFit;
			}

			set
			{
				bool old = this.m_bAutoFit;
				this.m_bAutoFit = value;
				// Always raises a change, passing 1 when the value differed and 0 when it was the
				// same.
				OnPropertyChanged(this, this, old == this.m_bAutoFit ? 0u : 1u, "");
			}
		}

		/// <summary>
		/// Device wheel action on axis.
		/// </summary>
		[Description("Device wheel action on axis.")]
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

		/// <summary>
		/// Wheel reactive axis thickness.
		/// </summary>
		[Description("Wheel reactive axis thickness.")]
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

		/// <summary>
		/// Zoom box color.
		/// </summary>
		[Description("Zoom box color.")]
		public Color ZoomBoxColor
		{
			get
			{
				return m_colorZoomBoxUI;
			}

			set
			{
				// Only an actual change updates both color fields and raises a property change.
				if(m_colorZoomBoxUI != value)
				{
					ChartTools.SetColorAndUpdateColorRD(ref m_colorZoomBoxUI, value, ref m_colorZoomBox);
					OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Zoom box edge line style when box-zooming in.
		/// </summary>
		[Description("Zoom box edge line style when box-zooming in.")]
		public LineStyle3DZoomBox ZoomInBoxLineStyle
		{
			get
			{
				return this.m_lineStyleEdgeZoomIn;
			}

			set
			{
				// No notification is raised when the same instance or null is assigned.
				if(mfIntLineStyleEdgeZoomIn(value))
					OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Zoom box edge line style when box-zooming out.
		/// </summary>
		[Description("Zoom box edge line style when box-zooming out.")]
		public LineStyle3DZoomBox ZoomOutBoxLineStyle
		{
			get
			{
				return this.m_lineStyleEdgeZoomOut;
			}

			set
			{
				if(mfIntLineStyleEdgeZoomOut(value))
					OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Limit box zooming inside graph.
		/// </summary>
		[Description("Limit box zooming inside graph.")]
		public bool LimitBoxZoomInsideGraph
		{
			get
			{
				return this.m_bLimitZoomInsideGraph;
			}

			set
			{
				this.m_bLimitZoomInsideGraph = value;
			}
		}

		/// <summary>
		/// Draw cross at zoom box front face when zooming out.
		/// </summary>
		[Description("Draw cross at zoom box front face when zooming out.")]
		public bool BoxZoomingOutCrossVisible
		{
			get
			{
				return m_bDrawFrontCrossWhenZoomingOut;
			}

			set 
			{
				if(m_bDrawFrontCrossWhenZoomingOut != value)
				{
					m_bDrawFrontCrossWhenZoomingOut = value;
					// A change is raised only when the flag actually flips.
					OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Zoom out factor. Used when box-zooming out.
		/// </summary>
		[Description("Zoom out factor. Used when box-zooming out.")]
		[System.ComponentModel.DefaultValue(typeof(double), "2.0")]
		public double BoxZoomOutFactor
		{
			get
			{
				return m_dAxisZoomOutFactor;
			}

			set
			{
				// Values below 1 are clamped, so 0.5 becomes 1.
				if(value < 1)
					value = 1;

				m_dAxisZoomOutFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets rectangle zooming threshold.
		/// </summary>
		[Description("Gets or sets rectangle zooming threshold.")]
		public PointIntXY RectangleZoomingThreshold
		{
			get
			{
				return this.m_rectangleZoomingThreshold;
			}

			set
			{
				// No property change is raised here, unlike the line style setters.
				mfIntRectangleZoomingThreshold(value);
			}
		}
	}
}
