using ElvaRo.WPF.BindableCharting.Axes;
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.Common.InternalExtensions; // IsValidRef

namespace ElvaRo.WPF.BindableCharting.Views
{
	/// <summary>
	/// ZoomPanOptionsBase provides the options for the zoom / pan actions.
	/// </summary>
	[DescriptionAttribute("Zoom, pan options base for ViewXY."), TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Serializable]
	public class ZoomPanOptionsBase : ChartNode
	{
		private bool Constructed;

		/// <summary>
		/// Primary user interactive device (i.e., left mouse button) action. Primary user interactive device is usually
		/// on the left side of the mouse, and can be used to select (i.e. click) controls and text.
		/// </summary>
		[DescriptionAttribute("Primary button action.")]
		public UserInteractiveDeviceButtonAction DevicePrimaryButtonAction
		{
			get { return m_mouseButtonActionLeft; }
			// Routed through SetButtonAction, which may keep the previous action instead of the
			// requested one.
			set { SetPrimaryButtonAction(value); }
		}

		/// <summary>
		/// User interactive device tertiary button (i.e., mouse wheel) action. Tertiary button typically refers to the
		/// center mouse button.
		/// </summary>
		[DescriptionAttribute("User interactive device tertiary button action.")]
		public UserInteractiveDeviceButtonAction DeviceTertiaryButtonAction
		{
			get { return m_mouseButtonActionMiddle; }
			set { SetTertiaryButtonAction(value); }
		}

		/// <summary>
		/// User interactive device secondary button action. Secondary user interactive device button is usually the
		/// right mouse button, and it can be used for context-sensitive menus.
		/// </summary>
		[DescriptionAttribute("User interactive device secondary button action.")]
		public UserInteractiveDeviceButtonAction DeviceSecondaryButtonAction
		{
			get { return m_mouseButtonActionRight; }
			set { SetSecondaryButtonAction(value); }
		}

		/// <summary>
		/// Determines zoom rectangle line style.
		/// </summary>
		[DescriptionAttribute("Zoom rectangle line style")]
		public LineStyle ZoomRectLine
		{
			get { return m_zoomRectLine; }
			set { SetZoomRectLine(value); }
		}

		/// <summary>
		/// Determines the threshold in pixels that the mouse pointer must stay inside the plotting area in order for pan
		/// to begin.
		/// </summary>
		[DescriptionAttribute("User interactive device panning threshold in pixels.")]
		public int PanThreshold
		{
			get { return m_iMousePanThreshold; }
			set
			{
				// Negative thresholds are clamped to 0, so a pan can start on any movement but the
				// threshold is never negative.
				if (value < 0)
				{
					value = 0;
				}

				m_iMousePanThreshold = value;
			}
		}

		/// <summary>
		/// Zoom factor is the factor of zooming that is applied to the zooms caused by user interactive device events or
		/// ZoomPanOptions's already existing zoom functions, such as ZoomIn, ZoomOut, ZoomXAxes, and ZoomYAxes.
		/// </summary>
		[DescriptionAttribute("Zoom factor for zoom in / out")]
		public double ZoomFactor
		{
			get { return m_dZoomFactor; }
			set
			{
				// Floor of 0.001 keeps the factor positive, so zoom computations never divide by
				// or multiply with zero or a negative factor.
				if (value < 0.001)
				{
					value = 0.001;
				}

				m_dZoomFactor = value;
			}
		}

		/// <summary>
		/// Determines zoom rectangle fill.
		/// </summary>
		[DescriptionAttribute("Zoom rectangle fill.")]
		public Fill ZoomRectFill
		{
			get { return m_zoomRectFill; }
			set
			{
				SetZoomRectFill(value);
				// The change notification is raised even when SetZoomRectFill returned early
				// because the same instance was assigned again.
				ChildPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Determines zoom out rectangle fill.
		/// </summary>
		[DescriptionAttribute("Zoom out rectangle fill.")]
		public Fill ZoomOutRectFill
		{
			get { return m_zoomOutRectFill; }
			set
			{
				SetZoomOutRectFill(value);
				ChildPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Gets or sets the PointIntXY which determines the minimum size of the rectangle drawn with the mouse, to define
		/// the new zoom. If the zoom rectangle is smaller than the zoom zooming threshold, the zoom operation is
		/// cancelled.
		/// </summary>
		[DescriptionAttribute("Gets or sets rectangle zooming threshold.")]
		public PointIntXY RectangleZoomingThreshold
		{
			get { return m_rectangleZoomingThreshold; }
			set { SetRectangleZoomingThreshold(value); }
		}

		/// <summary>
		/// Gets or sets the line style for zoom out.
		/// </summary>
		[DescriptionAttribute("Gets or sets zoom out rectangle line style.")]
		public LineStyle ZoomOutRectLine
		{
			get { return m_zoomOutRectLine; }
			set { SetZoomOutRectLine(value); }
		}

		/// <summary>
		/// The five subnodes below are always non-null after construction; every setter replaces
		/// null with a freshly created default.
		/// </summary>
		internal LineStyle m_zoomRectLine;
		internal Fill m_zoomRectFill;
		internal Fill m_zoomOutRectFill;
		internal PointIntXY m_rectangleZoomingThreshold;
		internal LineStyle m_zoomOutRectLine;

		/// <summary>
		/// Defaults: the primary button zooms, the middle and secondary buttons pan.
		/// </summary>
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.Zoom;
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.Pan;
		internal UserInteractiveDeviceButtonAction m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.Pan;
		internal int m_iMousePanThreshold = 5;
		/// <summary>
		/// Default factor 2.0: one zoom-in step halves the visible range, and one zoom-out step
		/// doubles it.
		/// </summary>
		internal double m_dZoomFactor = 2.0;
		internal double m_dRailAngle = 20.0;
		internal bool m_bRectangleZoomAboutOrigin;

		/// <summary>
		/// Initializes a new instance of the <see cref="ZoomPanOptionsBase">ZoomPanOptionsBase</see> class.
		/// </summary>
		public ZoomPanOptionsBase() : this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ZoomPanOptionsBase">ZoomPanOptionsBase</see> class.
		/// </summary>
		/// <param name="owner">owner of the object.</param>
		[DescriptionAttribute("Constructor.")]
		public ZoomPanOptionsBase(ViewBase owner) : base(owner)
		{
			// Subnodes are created here so that getters never return null, even for an owner-less
			// instance.
			CreateDefaultSubnodes();
		}

		private void CreateDefaultSubnodes()
		{
			CreateDefaultZoomRectLine();
			CreateDefaultZoomRectFill();
			CreateDefaultZoomOutRectFill();
			CreateDefaultRectangleZoomingThreshold();
			CreateDefaultZoomOutRectLine();
		}

		private void CreateDefaultZoomRectLine()
		{
			// A previous instance is disposed before replacement so that a reset through a null
			// assignment does not leak the old subnode.
			if (m_zoomRectLine != null)
			{
				m_zoomRectLine.Dispose();
			}

			m_zoomRectLine = new LineStyle(this);
			ChartTools.SetColor(ref m_zoomRectLine.m_colorUI, DefaultColors.ZoomRectangle, ref m_zoomRectLine.m_color);
			m_zoomRectLine.m_enumPattern = LinePattern.SmallDot;
			m_zoomRectLine.m_dWidth = 1.5;
			m_zoomRectLine.m_iPatternScale = 1;
		}

		private void CreateDefaultZoomRectFill()
		{
			if (m_zoomRectFill != null)
			{
				m_zoomRectFill.Dispose();
			}

			m_zoomRectFill = new Fill(this);
			ChartTools.SetColor(ref m_zoomRectFill.m_colorUI, DefaultColors.ZoomRectangleFill, ref m_zoomRectFill.m_color);
			m_zoomRectFill.m_enumGradientFillType = GradientFill.Solid;
		}

		private void CreateDefaultZoomOutRectFill()
		{
			if (m_zoomOutRectFill != null)
			{
				m_zoomOutRectFill.Dispose();
			}

			m_zoomOutRectFill = new Fill(this);
			ChartTools.SetColor(ref m_zoomOutRectFill.m_colorUI, DefaultColors.ZoomRectangleFill, ref m_zoomOutRectFill.m_color);
			m_zoomOutRectFill.m_enumGradientFillType = GradientFill.Solid;
		}

		private void CreateDefaultRectangleZoomingThreshold()
		{
			if (m_rectangleZoomingThreshold != null)
			{
				m_rectangleZoomingThreshold.Dispose();
			}

			// Default minimum zoom rectangle is 4 by 4 pixels; smaller drags cancel the zoom.
			m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
		}

		private void CreateDefaultZoomOutRectLine()
		{
			if (m_zoomOutRectLine != null)
			{
				m_zoomOutRectLine.Dispose();
			}

			m_zoomOutRectLine = new LineStyle(this);
			ChartTools.SetColor(ref m_zoomOutRectLine.m_colorUI, DefaultColors.ZoomRectangle, ref m_zoomOutRectLine.m_color);
			m_zoomOutRectLine.m_enumPattern = LinePattern.Solid;
			m_zoomOutRectLine.m_enumAntiAliasing = LineAntialias.Normal;
			m_zoomOutRectLine.m_dWidth = 1.5;
		}

		/// <summary>
		/// Includes the common actions to take when node is disposed.
		/// </summary>
		/// <param name="disposing">If true, the dispose is initially called and not via destructor.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_rectangleZoomingThreshold != null)
				{
					m_rectangleZoomingThreshold.Dispose();
				}

				if (m_zoomOutRectFill != null)
				{
					m_zoomOutRectFill.Dispose();
				}

				if (m_zoomOutRectLine != null)
				{
					m_zoomOutRectLine.Dispose();
				}

				if (m_zoomRectFill != null)
				{
					m_zoomRectFill.Dispose();
				}

				if (m_zoomRectLine != null)
				{
					m_zoomRectLine.Dispose();
				}
			}

			// Fields are nulled even on the finalizer path, where the subnodes themselves are not
			// disposed.
			m_rectangleZoomingThreshold = null;
			m_zoomOutRectFill = null;
			m_zoomOutRectLine = null;
			m_zoomRectFill = null;
			m_zoomRectLine = null;

			base.Dispose(disposing);
		}

		internal void FreeDrawData()
		{
			if (m_zoomOutRectFill != null)
			{
				m_zoomOutRectFill.FreeDrawData();
			}

			if (m_zoomRectFill != null)
			{
				m_zoomRectFill.FreeDrawData();
			}
		}

		/// <summary>
		/// Coerce of ZoomPanOptions.ViewFitYMarginPixels: a negative margin is taken as 0 (as ViewBase.CoerceMargins
		/// does for the view margins), so AxisY.DoFit never widens the range by a negative margin.
		/// </summary>
		internal static object CoerceViewFitYMarginPixels(DependencyObject d, object value)
		{
			int marginPixels = (int)value;
			return marginPixels < 0 ? 0 : marginPixels;
		}

		private void SetPrimaryButtonAction(UserInteractiveDeviceButtonAction action)
		{
			SetButtonAction(action, ref m_mouseButtonActionLeft);
		}

		private void SetSecondaryButtonAction(UserInteractiveDeviceButtonAction action)
		{
			SetButtonAction(action, ref m_mouseButtonActionRight);
		}

		private void SetTertiaryButtonAction(UserInteractiveDeviceButtonAction action)
		{
			SetButtonAction(action, ref m_mouseButtonActionMiddle);
		}

		/// <summary>
		/// Zoom is refused while any X axis uses Sweeping scroll mode; the field keeps its previous
		/// value, and a warning is reported.
		/// </summary>
		private void SetButtonAction(UserInteractiveDeviceButtonAction action, ref UserInteractiveDeviceButtonAction userInteractiveDeviceButtonAction)
		{
			if (m_owner is ViewXY.ViewXY && m_chart.IsValidRef(false) && ((ViewXY.ViewXY) m_owner).m_listXAxes != null)
			{
				if (action == UserInteractiveDeviceButtonAction.Zoom)
				{
					// A single sweeping axis is enough to block zoom, whatever the other axes use.
					bool bScrolling = false;
					foreach (AxisX axisX in ((ViewXY.ViewXY) m_owner).m_listXAxes)
					{
						if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
						{
							bScrolling = true;
						}
					}

					if (bScrolling)
					{
						// The current value is written back into action so that the final
						// assignment leaves the field unchanged.
						action = userInteractiveDeviceButtonAction;
						m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, StringTable.Get(52981), "", true, null);
					}
				}
				else
				{
					userInteractiveDeviceButtonAction = action;
				}
			}

			if (m_owner is ViewRound.ViewRoundBase)
			{
				m_chart.IsValidRef(false);
			}

			// Every path ends here, so the field is written exactly once with either the new or
			// the retained action.
			userInteractiveDeviceButtonAction = action;
		}

		private void SetZoomRectLine(LineStyle value)
		{
			// Reassigning the same instance must return early, otherwise the live subnode would be
			// disposed and then reused.
			if (ReferenceEquals(m_zoomRectLine, value) && (value != null))
				return;

			if (m_zoomRectLine != null)
			{
				m_zoomRectLine.Dispose();
			}

			m_zoomRectLine = value;

			if (m_zoomRectLine != null)
			{
				// The assigned subnode is re-parented to this node so that its change
				// notifications reach this owner.
				m_zoomRectLine.SetSubNodeOwners(this);
			}
			else
			{
				// Null is not stored; it resets the line to the default style.
				CreateDefaultZoomRectLine();
			}
		}

		private void SetZoomRectFill(Fill value)
		{
			// Same-instance guard, as in SetZoomRectLine; without it the current fill would be
			// disposed and then kept.
			if (ReferenceEquals(value, m_zoomRectFill))
				return;

			if (m_zoomRectFill != null)
			{
				m_zoomRectFill.Dispose();
			}

			m_zoomRectFill = value;

			if (value != null)
			{
				m_zoomRectFill.SetSubNodeOwners(this);
			}
			else
			{
				CreateDefaultZoomRectFill();
			}
		}

		private void SetZoomOutRectFill(Fill value)
		{
			if (ReferenceEquals(value, m_zoomOutRectFill))
				return;

			if (m_zoomOutRectFill != null)
			{
				m_zoomOutRectFill.Dispose();
			}

			m_zoomOutRectFill = value;

			if (value != null)
			{
				m_zoomOutRectFill.SetSubNodeOwners(this);
			}
			else
			{
				CreateDefaultZoomOutRectFill();
			}
		}

		private void SetRectangleZoomingThreshold(PointIntXY value)
		{
			// Unlike the fill and zoom-rect-line setters, the previous threshold is neither
			// disposed nor guarded against reassignment.
			m_rectangleZoomingThreshold = value;

			if (value != null)
			{
				m_rectangleZoomingThreshold.SetSubNodeOwners(this);
			}
			else
			{
				CreateDefaultRectangleZoomingThreshold();
			}
		}

		private void SetZoomOutRectLine(LineStyle value)
		{
			m_zoomOutRectLine = value;

			if (m_zoomOutRectLine != null)
			{
				m_zoomOutRectLine.SetSubNodeOwners(this);
			}
			else
			{
				CreateDefaultZoomOutRectLine();
			}
		}

		/// <summary>
		/// When nodes are loaded from file or other storage, set subnode owners.
		/// </summary>
		/// <param name="owner">Owner of the object.</param>
		/// <returns>True, if owner was updated.</returns>
		[DescriptionAttribute("Set subnode owners.")]
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			bool bOwnerUpdated = base.SetSubNodeOwners(owner);

			// A null zoom rectangle line is taken to mean that no subnodes were restored, so the
			// full default set is rebuilt.
			if (m_zoomRectLine == null)
			{
				CreateDefaultSubnodes();
			}
			else
			{
				// Ownership flags are ORed so that the result is true if any subnode's owner
				// changed.
				bOwnerUpdated |= m_zoomRectLine.SetSubNodeOwners(this);
			}

			if (m_zoomOutRectFill != null)
			{
				bOwnerUpdated |= m_zoomOutRectFill.SetSubNodeOwners(this);
			}

			if (m_zoomRectFill != null)
			{
				bOwnerUpdated |= m_zoomRectFill.SetSubNodeOwners(this);
			}

			if (m_rectangleZoomingThreshold == null)
			{
				CreateDefaultRectangleZoomingThreshold();
			}
			else
			{
				bOwnerUpdated |= m_rectangleZoomingThreshold.SetSubNodeOwners(this);
			}

			if (m_zoomOutRectLine == null)
			{
				CreateDefaultZoomOutRectLine();
			}
			else
			{
				bOwnerUpdated |= m_zoomOutRectLine.SetSubNodeOwners(this);
			}

			return bOwnerUpdated;
		}

		/// <summary>
		/// String representation of the object for debugging.
		/// </summary>
		/// <returns>String.</returns>
		public override string ToString()
		{
			return "";
		}
	}
}
