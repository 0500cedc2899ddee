/*
 * Holds the mouse zoom and pan settings of a view: what each device button does, the pan
 * threshold, the zoom factor, the rail angle, and five owned sub-nodes (two line styles, two fills
 * and a threshold point) that style and limit the zoom rectangles. The constructor and
 * ChangeParentChartNode build missing sub-nodes with defaults through the Construct methods, and
 * each of these methods disposes any object already in its field. Property setters for the
 * sub-nodes go through the InternalManage methods, which replace the object, re-parent it to this
 * node, or rebuild the default when given null. Zoom as a button action is refused while any
 * x-axis scrolls in Sweeping mode.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;


namespace ElvaRo.WinForms.Charting.Views
{
	/// <summary>
	/// Zoom, pan options base for ViewXY.
	/// </summary>
	[Description("Zoom, pan options base for ViewXY.")]
	[Serializable]
	[TypeConverter(typeof(Charting.TypeConverters.GeneralTypeConverter))]
	public class ZoomPanOptionsBase : ChartNode
	{

		//====================================================================================================
		// Attributes.
		//====================================================================================================
		/// <summary>
		/// Primary button action
		/// </summary>
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.Zoom;
		/// <summary>
		/// User interactive device tertiary button action.
		/// </summary>
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.Pan;
		/// <summary>
		/// User interactive device secondary button action.
		/// </summary>
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.Pan;
		/// <summary>
		/// User interactive device panning threshold in pixels.
		/// </summary>
		internal int m_iMousePanThreshold = 5;
		/// <summary>
		/// Zoom factor for zoom in / out
		/// </summary>
		internal double m_dZoomFactor = 2.0;
		/// <summary>
		/// Zoom rectangle line style
		/// </summary>
		internal LineStyle m_zoomRectLine;
		/// <summary>
		/// Zoom rectangle fill styl.e
		/// </summary>
		internal Fill m_zoomRectFill;
		/// <summary>
		/// Zoom out rectangle fill
		/// </summary>
		internal Fill m_zoomOutRectFill;
		/// <inheritdoc cref="RectangleZoomingThreshold"/>
		internal PointIntXY m_rectangleZoomingThreshold;
		/// <summary>
		/// Zoom out rectangle line 
		/// </summary>
		internal LineStyle m_zoomOutRectLine;
		/// <summary>
		/// Zoom around selected range midpoint
		/// </summary>
		internal bool m_bRectangleZoomAboutOrigin;
		/// <summary>
		/// Rail angle in degrees
		/// </summary>
		internal double m_dRailAngle = 20.0;
		private bool Constructed;

		//====================================================================================================
		// Constructors.
		//====================================================================================================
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
		[Description("Constructor.")]
		public ZoomPanOptionsBase(ViewBase owner)
			: base(owner)
		{
			// Every sub-node exists after construction, including through the parameterless
			// constructor, which passes a null owner.
			this.ConstructSubNodes();	
		}

		/// <summary>
		/// Builds all five sub-nodes in a fixed order. Any existing instance is disposed by its own
		/// Construct method first.
		/// </summary>
		private void ConstructSubNodes()
		{
			this.ConstructZoomRectLine();
			this.ConstructZoomRectFill();
			this.ConstructZoomOutRectFill();
			this.ConstructRectangleZoomingThreshold();
			this.ConstructZoomOutRectLine();
		}

		/// <summary>
		/// Default zoom rectangle line: the ZoomRectangle colour, a small-dot pattern and width
		/// 1.5.
		/// </summary>
		private void ConstructZoomRectLine()
		{
			if(this.m_zoomRectLine != null)
			{
				this.m_zoomRectLine.Dispose();
			}
			this.m_zoomRectLine = new LineStyle(this);
			ChartTools.AssignColorUI(ref this.m_zoomRectLine.m_colorUI, DefaultColors.ZoomRectangle, ref this.m_zoomRectLine.natja);
			this.m_zoomRectLine.m_enumPattern = LinePattern.SmallDot;
			this.m_zoomRectLine.m_dWidth = 1.5;
			this.m_zoomRectLine.m_iPatternScale = 1;
		}

		/// <summary>
		/// Default zoom rectangle fill: the ZoomRectangleFill colour with a solid gradient type.
		/// </summary>
		private void ConstructZoomRectFill()
		{
			if(this.m_zoomRectFill != null)
			{
				this.m_zoomRectFill.Dispose();
			}
			this.m_zoomRectFill = new Fill(this);
			ChartTools.AssignColorUI(ref this.m_zoomRectFill.m_colorUI, DefaultColors.ZoomRectangleFill, ref this.m_zoomRectFill.m_color);
			this.m_zoomRectFill.m_enumGradientFillType = GradientFill.Solid;
		}

		/// <summary>
		/// The zoom-out fill uses the same colour and gradient type as the zoom fill.
		/// </summary>
		private void ConstructZoomOutRectFill()
		{
			if(this.m_zoomOutRectFill != null)
			{
				this.m_zoomOutRectFill.Dispose();
			}
			this.m_zoomOutRectFill = new Fill(this);
			ChartTools.AssignColorUI(ref this.m_zoomOutRectFill.m_colorUI, DefaultColors.ZoomRectangleFill, ref this.m_zoomOutRectFill.m_color);
			this.m_zoomOutRectFill.m_enumGradientFillType = GradientFill.Solid;
		}

		private void ConstructRectangleZoomingThreshold()
		{
			if(this.m_rectangleZoomingThreshold != null)
			{
				this.m_rectangleZoomingThreshold.Dispose();
			}
			// Default threshold of 4 pixels on each axis.
			this.m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
		}

		/// <summary>
		/// The zoom-out line is solid with Normal antialiasing, unlike the dotted zoom line, and
		/// shares its colour and width.
		/// </summary>
		private void ConstructZoomOutRectLine() 
		{
			if(this.m_zoomOutRectLine != null)
			{
				this.m_zoomOutRectLine.Dispose();
			}
			this.m_zoomOutRectLine = new LineStyle(this);
			ChartTools.AssignColorUI(ref this.m_zoomOutRectLine.m_colorUI, DefaultColors.ZoomRectangle, ref this.m_zoomOutRectLine.natja);
			this.m_zoomOutRectLine.m_enumPattern = LinePattern.Solid;
			this.m_zoomOutRectLine.m_enumAntiAliasing = LineAntialias.Normal;
			this.m_zoomOutRectLine.m_dWidth = 1.5;
		}

		//====================================================================================================
		// Destructor and Disposing.
		//====================================================================================================
		/// <summary>
		/// Releases resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The owned sub-nodes are disposed only on an explicit dispose. The references are
			// cleared in both cases, before base.Dispose.
			if(disposing)
			{
				if(this.m_rectangleZoomingThreshold != null)
				{
					this.m_rectangleZoomingThreshold.Dispose();
				}
				if(this.m_zoomOutRectFill != null)
				{
					this.m_zoomOutRectFill.Dispose();
				}

				if(this.m_zoomOutRectLine != null)
				{
					this.m_zoomOutRectLine.Dispose();
				}

				if(this.m_zoomRectFill != null)
				{
					this.m_zoomRectFill.Dispose();
				}

				if(this.m_zoomRectLine != null)
				{
					this.m_zoomRectLine.Dispose();
				}
			}
			this.m_rectangleZoomingThreshold = null;
			this.m_zoomOutRectFill = null;
			this.m_zoomOutRectLine = null;
			this.m_zoomRectFill = null;
			this.m_zoomRectLine = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Releases only the brushes of the two fills. The fill objects and the line styles stay in
		/// place.
		/// </summary>
		internal void RecreateObjects()
		{
			if(this.m_zoomOutRectFill != null)
			{
				this.m_zoomOutRectFill.DisposeBrushes();
			}
			if(this.m_zoomRectFill != null)
			{
				this.m_zoomRectFill.DisposeBrushes();
			}
		}

		//====================================================================================================
		// Properties.
		//====================================================================================================		
		/// <summary>
		/// Primary button action
		/// </summary>
		[DefaultValue(UserInteractiveDeviceButtonAction.Zoom)]
		[Description("Primary button action.")]
		public UserInteractiveDeviceButtonAction DevicePrimaryButtonAction
		{
			get
			{
				return  this.m_mouseButtonActionLeft;
			}
			
			set
			{
				// Goes through the shared button-action check, which can keep the old value.
				this.InternalManageDevicePrimaryButtonAction(value);
			}
			
		}
		/// <summary>
		/// User interactive device tertiary button action.
		/// </summary>
		[DefaultValue(UserInteractiveDeviceButtonAction.Pan)]
		[Description("User interactive device tertiary button action.")]
		public UserInteractiveDeviceButtonAction DeviceTertiaryButtonAction
		{
			get
			{
				return  this.m_mouseButtonActionMiddle;
			}
			
			set
			{
				this.InternalManageDeviceTertiaryButtonAction(value);
			}
			
		}
		/// <summary>
		/// User interactive device secondary button action.
		/// </summary>
		[DefaultValue(UserInteractiveDeviceButtonAction.Pan)]
		[Description("User interactive device secondary button action.")]
		public UserInteractiveDeviceButtonAction DeviceSecondaryButtonAction
		{
			get
			{
				return  this.m_mouseButtonActionRight;
			}
			
			set
			{
				this.InternalManageDeviceSecondaryButtonAction(value);
			}
			
		}
		/// <summary>
		/// Zoom rectangle line style
		/// </summary>
		[Description("Zoom rectangle line style")]
		public LineStyle ZoomRectLine
		{
			get
			{
				return  this.m_zoomRectLine;
			}
			
			set
			{
				this.InternalManageZoomRectLine(value);
			}
			
		}
		/// <summary>
		/// User interactive device panning threshold in pixels.
		/// </summary>
		[DefaultValue(5)]
		[Description("User interactive device panning threshold in pixels.")]
		public int PanThreshold
		{
			get
			{
				return  this.m_iMousePanThreshold;
			}
			
			set
			{
				// Negative thresholds are stored as 0. Unlike the fill setters, this setter raises
				// no property change.
				if(value < 0)
				{
					value = 0;
				}
				this.m_iMousePanThreshold = value;
			}
			
		}
		/// <summary>
		/// Zoom factor for zoom in / out
		/// </summary>
		[DefaultValue(typeof(double), "2")]
		[Description("Zoom factor for zoom in / out")]
		public double ZoomFactor
		{
			get
			{
				return  this.m_dZoomFactor;
			}
			
			set
			{
				// Factors below 0.001, including 0 and negative numbers, are stored as 0.001.
				if(value < 0.001)
				{
					value = 0.001;
				}
				this.m_dZoomFactor = value;
			}
			
		}
		/// <summary>
		/// Zoom rectangle fill styl.e
		/// </summary>
		[Description("Zoom rectangle fill.")]
		public Fill ZoomRectFill
		{
			get
			{
				return  this.m_zoomRectFill;
			}
			
			set
			{
				this.InternalManageZoomRectFill(value);
				// Raised with code 0 after the fill has been replaced, re-parented or rebuilt.
				ExecPropertyChanged(this, this, 0U, "");
			}
			
		}
		/// <summary>
		/// Zoom out rectangle fill
		/// </summary>
		[Description("Zoom out rectangle fill.")]
		public Fill ZoomOutRectFill
		{
			get
			{
				return  this.m_zoomOutRectFill;
			}
			
			set
			{
				this.InternalManageZoomOutRectFill(value);
				ExecPropertyChanged(this, this, 0U, "");
			}
			
		}
		/// <summary>
		/// Sets or gets default rectangle zooming threshold
		/// </summary>
		[Description("Gets or sets rectangle zooming threshold.")]
		public PointIntXY RectangleZoomingThreshold 
		{
			get
			{
				return m_rectangleZoomingThreshold; 
			}
			
			set
			{
				this.InternalManageRectangleZoomingThreshold(value);
			}
			
		}
		/// <summary>
		/// Zoom out rectangle line 
		/// </summary>
		[Description("Gets or sets zoom out rectangle line style.")]
		public LineStyle ZoomOutRectLine 
		{
			get
			{
				return m_zoomOutRectLine; 
			}
			
			set
			{
				this.InternalManageZoomOutRectLine(value);
			}
			
		}
	
		#region ZoomPanOptions Internal Event Handlers

		#region UserInteractiveDeviceButtonAction Handlers

		private void InternalManageDevicePrimaryButtonAction(UserInteractiveDeviceButtonAction value) 
		{
			this.InternalManageDeviceButtonAction(value, ref m_mouseButtonActionLeft);
		}
		private void InternalManageDeviceSecondaryButtonAction(UserInteractiveDeviceButtonAction value) 
		{
			this.InternalManageDeviceButtonAction(value, ref m_mouseButtonActionRight);
		}
		private void InternalManageDeviceTertiaryButtonAction(UserInteractiveDeviceButtonAction value) 
		{
			this.InternalManageDeviceButtonAction(value, ref m_mouseButtonActionMiddle);
		}

		/// <summary>
		/// Writes the result through the ref target, so the three button setters share one rule.
		/// Zoom is refused when the parent is a ViewXY with a valid chart and any x-axis is in
		/// Sweeping scroll mode. Every other action, and every case without such a view, is stored
		/// unchanged.
		/// </summary>
		private void InternalManageDeviceButtonAction(UserInteractiveDeviceButtonAction value, ref UserInteractiveDeviceButtonAction target) 
		{
			// Support checking.
			ViewXY.ViewXY viewXY;
			viewXY = this.m_Parent as ViewXY.ViewXY;
			if(viewXY != null) 
			{
				if(ChartExtensions.IsValid(this.m_Chart, false) && viewXY.m_listXAxes != null) 
				{
					if(value == UserInteractiveDeviceButtonAction.Zoom) 
					{
						bool bSweepingMode = false;
						// The loop checks every x-axis; a single Sweeping axis is enough to refuse
						// Zoom.
						foreach(Axes.AxisX axisX in viewXY.m_listXAxes) 
						{
							if(axisX.m_enumScrollMode == XAxisScrollMode.Sweeping) 
							{
								bSweepingMode = true;
							}
						}
						if(bSweepingMode)
						{
							// Do not accept.
							value = target;
							// The value has already been reset to the current target, so the final
							// assignment keeps the old action; the warning is reported.
							this.m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, Resources.PTFW149, "", true, null);
						}
					}
				}
			}

			// Value set.
			target = value;
		}

		#endregion

		private void InternalManageZoomRectLine(LineStyle value) 
		{
			// Setting the same non-null instance again is a no-op. Otherwise the old line is
			// disposed before the new one is stored.
			if(ReferenceEquals(this.m_zoomRectLine, value) && value != null) 
			{
				return ;	
			}
			// Dispose old.
			if(this.m_zoomRectLine != null) 
			{
				this.m_zoomRectLine.Dispose();
			}
			// Replace.
			this.m_zoomRectLine = value;
			// A supplied line is re-parented to this node. Null rebuilds the default dotted line,
			// so the field never stays null.
			if(this.m_zoomRectLine != null) 
			{
				this.m_zoomRectLine.ChangeParentChartNode(this);
			}
			else 
			{
				this.ConstructZoomRectLine();
			}
		}

		private void InternalManageZoomRectFill(Fill value) 
		{
			// The same instance, including null over null, returns at once without disposing
			// anything.
			if(ReferenceEquals(value, this.m_zoomRectFill)) 
			{
				return ;	
			}
			// Dispose old.
			if(this.m_zoomRectFill != null) 
			{
				this.m_zoomRectFill.Dispose();
			}
			// Replace.
			this.m_zoomRectFill = value;
			// A supplied fill is re-parented. Null builds a fresh default fill in place of the
			// disposed one.
			if(value != null) 
			{
				this.m_zoomRectFill.ChangeParentChartNode(this);
			}
			else 
			{
				this.ConstructZoomRectFill();
			}
		}

		private void InternalManageZoomOutRectFill(Fill value) 
		{
			if(ReferenceEquals(value, this.m_zoomOutRectFill)) 
			{
				return ;	
			}
			// Dispose old.
			if(this.m_zoomOutRectFill != null) 
			{
				this.m_zoomOutRectFill.Dispose();
			}
			// Replace.
			this.m_zoomOutRectFill = value;
			if(value != null) 
			{
				// Same replacement rule as the zoom fill, applied to the zoom-out fill.
				this.m_zoomOutRectFill.ChangeParentChartNode(this);
			}
			else 
			{
				this.ConstructZoomOutRectFill();
			}
		}

		private void InternalManageRectangleZoomingThreshold(PointIntXY value) 
		{
			// Set new.
			this.m_rectangleZoomingThreshold = value;
			// Accept new.
			if(value != null) 
			{
				// A supplied point is re-parented to this node. Null rebuilds the 4×4 default.
				this.m_rectangleZoomingThreshold.ChangeParentChartNode(this);
			}
			else 
			{
				this.ConstructRectangleZoomingThreshold();
			}
		}

		private void InternalManageZoomOutRectLine(LineStyle value) 
		{
			// Set new.
			this.m_zoomOutRectLine = value;
			// Accept new.
			if(this.m_zoomOutRectLine != null) 
			{
				// A supplied line is re-parented to this node. Null rebuilds the default solid
				// zoom-out line.
				this.m_zoomOutRectLine.ChangeParentChartNode(this);
			}
			else
			{
				this.ConstructZoomOutRectLine();
			}
		}

		#endregion

		//====================================================================================================
		// Interfaces.
		//====================================================================================================
		#region IChartNodeInt interface.
		// Interface IChartNodeInt.
		//============================
		#region Set subnode owners.
		// Sets(ensures) all subnodes have the owner they should have.
        [Description("Set subnode owners.")]
		internal override bool ChangeParentChartNode(IChartNodeInt owner) 
		{
			// Re-parents this node first, then makes sure every sub-node exists and points back to
			// this node.
			bool bReturn = base.ChangeParentChartNode(owner);
			// Line styles.
			if(this.m_zoomRectLine == null) 
			{
				// A missing zoom line triggers ConstructSubNodes, which disposes and rebuilds all
				// five sub-nodes, not just the line. The later branches then re-parent the new
				// instances.
				this.ConstructSubNodes();
			}
			else 
			{
				bReturn |= this.m_zoomRectLine.ChangeParentChartNode(this);
			}
			// Each fill is re-parented only when present. A null fill stays null unless the
			// rebuild above ran.
			if(this.m_zoomOutRectFill != null) 
			{
				bReturn |= this.m_zoomOutRectFill.ChangeParentChartNode(this);
			}
			if(this.m_zoomRectFill != null) 
			{
				bReturn |= this.m_zoomRectFill.ChangeParentChartNode(this);
			}
			if(this.m_rectangleZoomingThreshold == null) 
			{
				this.ConstructRectangleZoomingThreshold();
			}
			else 
			{
				bReturn |= this.m_rectangleZoomingThreshold.ChangeParentChartNode(this);
			}
			if(this.m_zoomOutRectLine == null) 
			{
				this.ConstructZoomOutRectLine();
			}
			else 
			{
				bReturn |= this.m_zoomOutRectLine.ChangeParentChartNode(this);
			}
			// True if the base call or any sub-node call reported true.
			return  bReturn;
		}
		#endregion
		#endregion

		//====================================================================================================
		// User interface.
		//====================================================================================================
		#region ToString.
		/// <summary>
		/// Returns string representing attributes of this class.
		/// </summary>
		/// <returns></returns>
		public override string ToString() 
		{
			// Returns an empty string for every instance.
			return "";
		}
		#endregion
	
	}
}
