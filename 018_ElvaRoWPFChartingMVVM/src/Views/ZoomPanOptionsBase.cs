using System;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
	/// <summary>
	/// Zoom, pan options base for ViewXY.
	/// </summary>
	[Serializable]
	[System.ComponentModel.Description("Zoom, pan options base for ViewXY.")]
	public class ZoomPanOptionsBase : ChartNode
	{
		/// <summary>
		/// Default mapping: the left button zooms, the middle and right buttons pan. These fields
		/// are set directly, so the sweeping check in SetButtonAction does not run during
		/// construction.
		/// </summary>
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.Zoom;
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.Pan;
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.Pan;
		/// <summary>
		/// Pixels the pointer must move before a pan starts. The PanThreshold setter clamps
		/// negative values to 0.
		/// </summary>
		internal int m_iMousePanThreshold = 5;
		/// <summary>
		/// The ZoomFactor setter keeps this value at 0.001 or above.
		/// </summary>
		internal double m_dZoomFactor = 2.0;
		internal LineStyle m_zoomRectLine;
		internal Fill m_zoomRectFill;
		internal Fill m_zoomOutRectFill;
		/// <summary>
		/// Created in InitRectangleZoomingThreshold with a default of 4 by 4.
		/// </summary>
		internal PointIntXY m_rectangleZoomingThreshold;
		internal LineStyle m_zoomOutRectLine;
		internal bool m_bRectangleZoomAboutOrigin;
		internal double m_dRailAngle = 20;
		private bool Constructed;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptionsBase()
			: this(null)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner of the instance.</param>
		[System.ComponentModel.Description("Constructor.")]
		public ZoomPanOptionsBase(ViewBase owner)
			: base(owner)
		{
			// Sub nodes are created here so the getters never return null after construction. The
			// setters re-create a default whenever they are given null.
			InitializeSubNodes();
		}
		/// <summary>
		/// Initializes all line styles, fills and thresholds.
		/// </summary>
		private void InitializeSubNodes()
		{
			// LineStyles and fills.
			InitZoomRectLine();
			InitZoomRectFill();
			InitZoomOutRectFill();
			InitRectangleZoomingThreshold();
			InitZoomOutRectLine();
		}
		/// <summary>
		/// Initializes base instances.
		/// </summary>
		private void InitZoomRectLine()
		{
			// Each Init method can run again, from a setter or from SetOwner, so any previous
			// instance is disposed before it is replaced.
			if (m_zoomRectLine != null) { m_zoomRectLine.Dispose(); }
			m_zoomRectLine = new LineStyle(this);
			// Both the UI brush field and the color field are passed by ref, so SetColor updates
			// them together.
			ChartTools.SetColorAndUpdateColorRD(ref m_zoomRectLine.m_colorUI, DefaultColors.ZoomRectangle, ref m_zoomRectLine.m_color);
			m_zoomRectLine.m_enumPattern = LinePattern.SmallDot;
			m_zoomRectLine.m_dWidth = 1.5;
			m_zoomRectLine.m_iPatternScale = 1;
		}
		/// <summary>
		/// Initializes base instances.
		/// </summary>
		private void InitZoomRectFill()
		{
			if (m_zoomRectFill != null) { m_zoomRectFill.Dispose(); }
			m_zoomRectFill = new Fill(this);
			ChartTools.SetColorAndUpdateColorRD(ref m_zoomRectFill.m_colorUI, DefaultColors.ZoomRectangleFill, ref m_zoomRectFill.m_color);
			m_zoomRectFill.m_enumGradientFillType = GradientFill.Solid;
		}
		/// <summary>
		/// Initializes base instances.
		/// </summary>
		private void InitZoomOutRectFill()
		{
			if (m_zoomOutRectFill != null) { m_zoomOutRectFill.Dispose(); }
			m_zoomOutRectFill = new Fill(this);
			ChartTools.SetColorAndUpdateColorRD(ref m_zoomOutRectFill.m_colorUI, DefaultColors.ZoomRectangleFill, ref m_zoomOutRectFill.m_color);
			m_zoomOutRectFill.m_enumGradientFillType = GradientFill.Solid;
		}
		/// <summary>
		/// Initializes base instances.
		/// </summary>
		private void InitRectangleZoomingThreshold()
		{
			if (m_rectangleZoomingThreshold != null) { m_rectangleZoomingThreshold.Dispose(); }
			m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
		}
		/// <summary>
		/// Initializes base instances.
		/// </summary>
		private void InitZoomOutRectLine()
		{
			if (m_zoomOutRectLine != null) { m_zoomOutRectLine.Dispose(); }
			m_zoomOutRectLine = new LineStyle(this);
			ChartTools.SetColorAndUpdateColorRD(ref m_zoomOutRectLine.m_colorUI, DefaultColors.ZoomRectangle, ref m_zoomOutRectLine.m_color);
			m_zoomOutRectLine.m_enumPattern = LinePattern.Solid;
			m_zoomOutRectLine.m_enumAntiAliasing = LineAntialias.Normal;
			m_zoomOutRectLine.m_dWidth = 1.5;
		}

		/// <summary>
		/// Releases unmanaged resources, and optionally releases managed resources.
		/// </summary>
		/// <param name="disposing">True, to release both managed and unmanaged resources; false, to release only unmanaged resources.</param>
		/// <remarks>This method is called by the public Dispose() method and the Object.Finalize() method. Dispose() invokes the protected Dispose(bool) method with the disposing parameter set to true. Finalize invokes Dispose with disposing set to false.When the disposing parameter is true, this method releases all resources held by any managed objects that this Component references. This method invokes the Dispose() method of each referenced object.</remarks>
		protected override void Dispose(bool disposing)
		{
			// Sub nodes are disposed only when disposing is true. The references are cleared on
			// both paths.
			if (disposing)
			{
				if (m_rectangleZoomingThreshold != null) { m_rectangleZoomingThreshold.Dispose(); }
				if (m_zoomOutRectFill != null) { m_zoomOutRectFill.Dispose(); }
				if (m_zoomOutRectLine != null) { m_zoomOutRectLine.Dispose(); }
				if (m_zoomRectFill != null) { m_zoomRectFill.Dispose(); }
				if (m_zoomRectLine != null) { m_zoomRectLine.Dispose(); }
			}
			m_rectangleZoomingThreshold = null;
			m_zoomOutRectFill = null;
			m_zoomOutRectLine = null;
			m_zoomRectFill = null;
			m_zoomRectLine = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Frees the draw data of the two zoom rectangle fills (ViewXY.FreeDrawData calls it).
		/// </summary>
		internal void FreeDrawData()
		{
			if (m_zoomOutRectFill != null) { m_zoomOutRectFill.FreeDrawData(); }
			if (m_zoomRectFill != null) { m_zoomRectFill.FreeDrawData(); }
		}

		/// <summary>
		/// Primary button action.
		/// </summary>
		[System.ComponentModel.Description("Primary button action.")]
		public UserInteractiveDeviceButtonAction DevicePrimaryButtonAction
		{
			get
			{
				return m_mouseButtonActionLeft;
			}
			set
			{
				SetPrimaryButtonAction(value);
			}
		}
		/// <summary>
		/// Primary button action property sets.
		/// </summary>
		private void SetPrimaryButtonAction(UserInteractiveDeviceButtonAction action)
		{
			SetButtonAction(action, ref m_mouseButtonActionLeft);
		}

		/// <summary>
		/// User interactive device tertiary button action.
		/// </summary>
		[System.ComponentModel.Description("User interactive device tertiary button action.")]
		public UserInteractiveDeviceButtonAction DeviceTertiaryButtonAction
		{
			get
			{
				return m_mouseButtonActionMiddle;
			}
			set
			{
				SetTertiaryButtonAction(value);
			}
		}

		/// <summary>
		/// User interactive device secondary button action.
		/// </summary>
		[System.ComponentModel.Description("User interactive device secondary button action.")]
		public UserInteractiveDeviceButtonAction DeviceSecondaryButtonAction
		{
			get
			{
				return m_mouseButtonActionRight;
			}
			set
			{
				SetSecondaryButtonAction(value);
			}
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private void SetSecondaryButtonAction(UserInteractiveDeviceButtonAction action)
		{
			SetButtonAction(action, ref m_mouseButtonActionRight);
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private void SetTertiaryButtonAction(UserInteractiveDeviceButtonAction action)
		{
			SetButtonAction(action, ref m_mouseButtonActionMiddle);
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private void SetButtonAction(UserInteractiveDeviceButtonAction action, ref UserInteractiveDeviceButtonAction storeAction)
		{
			// Check sweeping mode.
			ViewXY.ViewXY viewXY = this.m_owner as ViewXY.ViewXY;
			// The sweeping check runs only when the owner is a ViewXY, the chart is available and
			// the X axis list exists. Otherwise the action is stored without any check.
			if (viewXY != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_chart, false) && viewXY.m_listXAxes != null)
			{
				// Only Zoom is restricted. Every other action is always stored.
				if (action == UserInteractiveDeviceButtonAction.Zoom)
				{
					// Verify that sweep mode is OFF.
					bool bSweeping = false;
					foreach (Axes.AxisX Axis in viewXY.m_listXAxes)
					{
						if (Axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
						{
							bSweeping = true;
						}
					}
					// If any X axis is sweeping, the stored action stays unchanged and a warning
					// is posted. The setter returns without throwing.
					if (bSweeping)
					{
						action = storeAction;
						this.m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "Sweeping is used in zoom disallowing mode.", "", true, null);
						return;
					}
				}
			}
			// Assign button.
			storeAction = action;
		}
		
		/// <summary>
		/// User interactive device panning threshold in pixels.
		/// </summary>
		[System.ComponentModel.Description("User interactive device panning threshold in pixels.")]
		public int PanThreshold
		{
			get
			{
				return m_iMousePanThreshold;
			}
			set
			{
				// Negative input is stored as 0. For example, -3 becomes 0.
				if (value < 0) { value = 0; }
				m_iMousePanThreshold = value;
			}
		}

		/// <summary>
		/// Zoom factor for zoom in / out
		/// </summary>
		[System.ComponentModel.Description("Zoom factor for zoom in / out")]
		public double ZoomFactor
		{
			get
			{
				return m_dZoomFactor;
			}
			set
			{
				// The lower bound keeps the factor positive. Zero or a negative value is stored as
				// 0.001.
				if (value < 0.001) { value = 0.001; }
				m_dZoomFactor = value;
			}
		}


		/// <summary>
		/// Zoom rectangle line style
		/// </summary>
		[System.ComponentModel.Description("Zoom rectangle line style")]
		public LineStyle ZoomRectLine
		{
			get
			{
				return m_zoomRectLine;
			}
			set
			{
				SetZoomRectLine(value);
			}
		}
		/// <summary>
		/// Set property value.
		/// </summary>
		private void SetZoomRectLine(LineStyle value)
		{
			// Assigning the instance already held is a no-op. Without this check it would be
			// disposed and then attached again.
			if (m_zoomRectLine == value && value != null) { return; }
			// Dispose previous value.
			if (m_zoomRectLine != null) { m_zoomRectLine.Dispose(); }
			// Set
			m_zoomRectLine = value;
			// Assigning null restores the default style, so the property never stays null.
			if (m_zoomRectLine != null)
			{
				m_zoomRectLine.SetSubNodeOwners(this);
			}
			else { InitZoomRectLine(); }
		}
		/// <summary>
		/// Zoom rectangle fill.
		/// </summary>
		[System.ComponentModel.Description("Zoom rectangle fill.")]
		public Fill ZoomRectFill
		{
			get
			{
				return m_zoomRectFill;
			}
			set
			{
				SetZoomRectFill(value);
				// The fill setters notify with dirty level 0.
				ChildPropertyChanged(this, this, 0u, "");
			}
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private void SetZoomRectFill(Fill value)
		{
			// Assigning the instance already held is a no-op, so it is not disposed.
			if (value == m_zoomRectFill) { return; }
			// Dispose previous value.
			if (m_zoomRectFill != null) { m_zoomRectFill.Dispose(); }
			// Set
			m_zoomRectFill = value;
			if (value != null)
			{
				m_zoomRectFill.SetSubNodeOwners(this);
			}
			else { InitZoomRectFill(); }
		}
		/// <summary>
		/// Zoom out rectangle fill.
		/// </summary>
		[System.ComponentModel.Description("Zoom out rectangle fill.")]
		public Fill ZoomOutRectFill
		{
			get
			{
				return m_zoomOutRectFill;
			}
			set
			{
				SetZoomOutRectFill(value);
				ChildPropertyChanged(this, this, 0u, "");
			}
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private void SetZoomOutRectFill(Fill value)
		{
			// Assigning the instance already held is a no-op, so it is not disposed.
			if (value == m_zoomOutRectFill) { return; }
			// Dispose previous value.
			if (m_zoomOutRectFill != null) { m_zoomOutRectFill.Dispose(); }
			// Set
			m_zoomOutRectFill = value;
			if (value != null)
			{
				m_zoomOutRectFill.SetSubNodeOwners(this);
			}
			else { InitZoomOutRectFill(); }
		}
		/// <summary>
		/// Gets or sets rectangle zooming threshold.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets rectangle zooming threshold.")]
		public PointIntXY RectangleZoomingThreshold
		{
			get
			{
				return m_rectangleZoomingThreshold;
			}
			set
			{
				SetRectangleZoomingThreshold(value);
			}
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private void SetRectangleZoomingThreshold(PointIntXY value)
		{
			// The given instance is adopted and re-owned by this node. Null rebuilds the 4 by 4
			// default.
			m_rectangleZoomingThreshold = value;
			if (value != null)
			{
				m_rectangleZoomingThreshold.SetSubNodeOwners(this);
			}
			else { InitRectangleZoomingThreshold(); }
		}
		/// <summary>
		/// Gets or sets zoom out rectangle line style.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets zoom out rectangle line style.")]
		public LineStyle ZoomOutRectLine
		{
			get
			{
				return m_zoomOutRectLine;
			}
			set
			{
				SetZoomOutRectLine(value);
			}
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private void SetZoomOutRectLine(LineStyle value)
		{
			// The given instance is adopted and re-owned by this node. Null rebuilds the default
			// solid line.
			m_zoomOutRectLine = value;
			if (value != null)
			{
				m_zoomOutRectLine.SetSubNodeOwners(this);
			}
			else { InitZoomOutRectLine(); }
		}
		

		/// <summary>
		/// Set subnode owners.
		/// </summary>
		[System.ComponentModel.Description("Set subnode owners.")]
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			// A null zoom rectangle line is taken as a sign that the sub nodes are missing, so all
			// of them are rebuilt with defaults. Otherwise the existing children are re-owned. The
			// result is true if the base or any child reports true.
			bool bReturn = base.SetSubNodeOwners(owner);
			if (m_zoomRectLine == null) { InitializeSubNodes(); }
			else { bReturn |= m_zoomRectLine.SetSubNodeOwners(this); }
			if (m_zoomOutRectFill != null) { bReturn |= m_zoomOutRectFill.SetSubNodeOwners(this); }
			if (m_zoomRectFill != null) { bReturn |= m_zoomRectFill.SetSubNodeOwners(this); }
			if (m_rectangleZoomingThreshold == null) { InitRectangleZoomingThreshold(); }
			else { bReturn |= m_rectangleZoomingThreshold.SetSubNodeOwners(this); }
			if (m_zoomOutRectLine == null) { InitZoomOutRectLine(); }
			else { bReturn |= m_zoomOutRectLine.SetSubNodeOwners(this); }
			return bReturn;
		}

		/// <summary>
		/// To string override.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// This node shows no text of its own.
			return "";
		}
	}
}
