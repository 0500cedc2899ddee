using System;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	/// <summary>
	/// Aspect ratio options for ViewXY.
	/// </summary>
	[Serializable]
	[System.ComponentModel.Description("Aspect ratio options for ViewXY.")]
	public class AspectRatioOptions : ChartNode
	{
		/// <summary>
		/// Starts at the enum's default value until the AspectRatio setter runs.
		/// </summary>
		internal ViewAspectRatio m_aspectRatio;
		internal int m_iXAxisIndex = 0;
		internal int m_iYAxisIndex = 0;
		/// <summary>
		/// Used when AspectRatio is Manual. The setter clamps this value to at least
		/// double.Epsilon.
		/// </summary>
		internal double m_dManualAspectRatioWH = 1.2;
		/// <summary>
		/// Manual aspect ratio, width / height.
		/// </summary>
		[System.ComponentModel.Description("Manual aspect ratio, width / height.")]
		public double ManualAspectRatioWH
		{
			get
            {
                return m_dManualAspectRatioWH;
            }
			set
			{
				uint iDirtyStartLevel = SetManualAspectRatio(value);
				OnValueChanged(this, this, iDirtyStartLevel, "");
			}
		}
		/// <summary>
		/// The owner link is not serialized. It is restored by the constructor or by SetOwner.
		/// </summary>
		[NonSerialized]
		internal ZoomPanOptionsBase m_ownerOptions = null;
		/// <summary>
		/// Backup value for manual aspect ratio. Specifies whether user has changed value by property setter or not.
		/// </summary>
		internal bool m_bUpdatedAspectRatioByPropertySetter = false;
		/// <summary>
		/// Aspect ratio.
		/// </summary>
		[System.ComponentModel.Description("Aspect ratio.")]
		public ViewAspectRatio AspectRatio
		{
			get
			{
				return m_aspectRatio;
			}
			set
			{
				uint iDirtyStartLevel = SetAspectRatio(value);
				OnValueChanged(this, this, iDirtyStartLevel, "");
			}
		}
		/// <summary>
		/// Aspect ratio x-axis index.
		/// </summary>
		[System.ComponentModel.Description("Aspect ratio x-axis index.")]
		public int XAxisIndex
		{
			get
			{
				return m_iXAxisIndex;
			}
			set
			{
				m_iXAxisIndex = value;
				// Verify index.
				if (m_iXAxisIndex < 0) { m_iXAxisIndex = 0; }
				// Without a chart or view, iMax stays 0, so any index collapses to 0. With 3 X
				// axes, iMax is 2 and an index of 5 is stored as 2.
				int iMax = 0;
				if (NodeTools.IsChartAvailable(this.m_chart, false) && this.m_chart.m_viewXY != null)
				{
					// View exists.
					iMax = this.m_chart.m_viewXY.m_listXAxes.Count - 1;
				}
				if (iMax < m_iXAxisIndex) { m_iXAxisIndex = iMax; }
				OnValueChanged(this, this, 0u, "");
			}
		}
		/// <summary>
		/// Aspect ratio y-axis index.
		/// </summary>
		[System.ComponentModel.Description("Aspect ratio y-axis index.")]
		public int YAxisIndex
		{
			get
			{
				return m_iYAxisIndex;
			}
			set
			{
				m_iYAxisIndex = value;
				// Verify index.
				if (m_iYAxisIndex < 0) { m_iYAxisIndex = 0; }
				// This follows the same clamping as XAxisIndex, using the Y axis count.
				int iMax = 0;
				if (NodeTools.IsChartAvailable(this.m_chart, false) && this.m_chart.m_viewXY != null)
				{
					// View exists.
					iMax = this.m_chart.m_viewXY.m_listYAxes.Count - 1;
				}
				if (iMax < m_iYAxisIndex) { m_iYAxisIndex = iMax; }
				OnValueChanged(this, this, 0u, "");
			}
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private uint SetAspectRatio(ViewAspectRatio value)
		{
			ViewAspectRatio aspectRatioOld = m_aspectRatio;
			// Dirty level 1 only when the mode actually changes. Otherwise it is 0.
			uint iDirtyStartLevel = (aspectRatioOld == value) ? 0u : 1u;
			m_aspectRatio = value;

			ViewXY viewXY = null;
			if (m_ownerOptions != null) { viewXY = m_ownerOptions.m_owner as ViewXY; }
			if (viewXY != null && viewXY.m_zoomPanOptions != null)
			{
				// The zoom/pan options are notified before the compatibility checks below, so they
				// see the requested value even if it is later forced to Off.
				viewXY.m_zoomPanOptions.OnAspectRatioChanged();
			}

			// On switching into Manual, the ratio is taken from the view's current
			// AspectRatioOptions.
			if (viewXY != null && aspectRatioOld != m_aspectRatio && m_aspectRatio == ViewAspectRatio.Manual)
			{
				m_dManualAspectRatioWH = viewXY.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH;
			}

			// Off clears the setter flag, so UpdateManualAspectRatio may recompute the ratio from
			// the axes again.
			if (m_aspectRatio == ViewAspectRatio.Off)
			{
				m_bUpdatedAspectRatioByPropertySetter = false;
				iDirtyStartLevel = 0;
			}
			else
			{
				if (viewXY != null && viewXY.m_axisLayout != null && NodeTools.IsChartAvailable(viewXY.m_chart, false))
				{
					// Check compatibility.
					if (viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
					{
						viewXY.m_chart.AddMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "Aspect ratio " + value.ToString() + " can not be used in stacked mode.", "", false, null);
						m_aspectRatio = ViewAspectRatio.Off;
					}
					else
					{
						// Check log axes.
						bool bLogUsed_Any = false;
						// Check X axes.
						if (viewXY.m_listXAxes != null)
						{
							foreach (Axes.AxisX Axis in viewXY.m_listXAxes)
							{
								// Axes are re-owned to the view while they are scanned.
								if (Axis != null) { Axis.SetOwner(viewXY); }
								if (Axis.m_bVisible)
								{
									bLogUsed_Any |= Axis.m_scaleType == ScaleType.Logarithmic;
								}
							}
						}
						// Check Y axes.
						if (viewXY.m_listYAxes != null)
						{
							foreach (Axes.AxisY Axis in viewXY.m_listYAxes)
							{
								if (Axis != null) { Axis.SetOwner(viewXY); }
								if (Axis.m_bVisible)
								{
									bLogUsed_Any |= Axis.m_scaleType == ScaleType.Logarithmic;
								}
							}
						}
						// Any visible logarithmic axis forces the mode to Off without a message.
						if (bLogUsed_Any)
						{
							m_aspectRatio = ViewAspectRatio.Off;
						}
					}
				}
			}
			return iDirtyStartLevel;
		}
		/// <summary>
		/// Property sets.
		/// </summary>
		private uint SetManualAspectRatio(double value)
		{
			m_bUpdatedAspectRatioByPropertySetter = true;
			double dOldValue = m_dManualAspectRatioWH;
			m_dManualAspectRatioWH = value;
			// Values below double.Epsilon, including zero and negative values, are stored as
			// double.Epsilon, so the ratio stays positive.
			if (value < double.Epsilon) { m_dManualAspectRatioWH = double.Epsilon; }
			uint iDirtyStartLevel = 0;
			if (dOldValue != m_dManualAspectRatioWH && m_aspectRatio == ViewAspectRatio.Manual)
			{
				// A large dirty level is returned only when the value changed and Manual mode is
				// active.
				iDirtyStartLevel = 1024u;
			}
			return iDirtyStartLevel;
		}
		/// <summary>
		/// Updates member properties based on chart object. Can be used in Design-time.
		/// </summary>
		internal void UpdateManualAspectRatio()
		{
			ViewXY viewXY = null;
			if (m_ownerOptions != null) { viewXY = m_ownerOptions.m_owner as ViewXY; }
			// Runs only if the ratio was never set through the property, the mode is Off, and the
			// control has a positive size.
			if (!m_bUpdatedAspectRatioByPropertySetter &&
				m_aspectRatio == ViewAspectRatio.Off &&
				viewXY != null &&
				NodeTools.IsChartAvailable(this.m_chart, false) &&
				0 < this.m_chart.m_iMyLastWidth &&
				0 < this.m_chart.m_iMyLastHeight)
			{
				// Example: an 800x400 control with X from 0 to 10 and Y from 0 to 5 gives 2 * 10 /
				// 5 = 4.
				double dControlAspectRatioWH = (double)this.m_chart.m_iMyLastWidth / (double)this.m_chart.m_iMyLastHeight;
				// Try to find selected X and Y axis.
				int iXAxes = (viewXY.m_listXAxes != null) ? viewXY.m_listXAxes.Count : 0;
				int iYAxes = (viewXY.m_listYAxes != null) ? viewXY.m_listYAxes.Count : 0;
				if (iXAxes < 1 || iYAxes < 1 || iXAxes <= m_iXAxisIndex || iYAxes <= m_iYAxisIndex || m_iXAxisIndex < 0 || m_iYAxisIndex < 0)
				{
					// Invalid index, stop.
					return;
				}
				Axes.AxisX axisX = viewXY.m_listXAxes[m_iXAxisIndex];
				Axes.AxisY axisY = viewXY.m_listYAxes[m_iYAxisIndex];
				double dRangeX = axisX.m_dMaximum - axisX.m_dMinimum;
				double dRangeY = axisY.m_dMaximum - axisY.m_dMinimum;
				// A zero Y range leaves the previous ratio untouched, which avoids dividing by
				// zero.
				if (dRangeY != 0.0)
				{
					m_dManualAspectRatioWH = dControlAspectRatioWH * dRangeX / dRangeY;
				}
			}
		}

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public AspectRatioOptions()
		{

		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner of the instance.</param>
		public AspectRatioOptions(ZoomPanOptionsBase owner)
			: base(owner)
		{
			m_ownerOptions = owner;
		}
		#endregion Constructors

		/// <summary>
		/// Releases unmanaged resources, and optionally releases managed resources.
		/// </summary>
		/// <param name="disposing">True, to release both managed and unmanaged resources; false, to release only unmanaged resources.</param>
		/// <remarks>This method is called by the public Dispose() method and the Object.Finalize() method. Dispose() invokes the protected Dispose(bool) method with the disposing parameter set to true. Finalize invokes Dispose with disposing set to false.When the disposing parameter is true, this method releases all resources held by any managed objects that this Component references. This method invokes the Dispose() method of each referenced object.</remarks>
		protected override void Dispose(bool disposing)
		{
			m_ownerOptions = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Set subnode owners.
		/// </summary>
		[System.ComponentModel.Description("Set subnode owners.")]
		internal override bool SetOwner(IChartNodeInt owner)
		{
			bool bReturn = base.SetOwner(owner);
			// Only a ZoomPanOptions owner is kept. Any other owner type leaves m_ownerOptions
			// null.
			m_ownerOptions = owner as ZoomPanOptions;
			return bReturn;
		}

		/// <summary>
		/// To string override.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}
	}
}
