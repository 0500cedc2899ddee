using ElvaRo.WPF.Charting.Axes;
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	/// <summary>
	/// AspectRatioOptions contains aspect ratio options for ViewXY.
	/// </summary>
	[DescriptionAttribute("Aspect ratio options for ViewXY."), TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Serializable]
	public class AspectRatioOptions : ChartNode
	{
		/// <summary>
		/// Aspect ratio.
		/// </summary>
		[DescriptionAttribute("Aspect ratio.")]
		public ViewAspectRatio AspectRatio
		{
			get { return m_aspectRatio; }
			// The change mask from SetAspectRatio is passed on, so a change to Off notifies with
			// 0.
			set { uint uiChanges = SetAspectRatio(value);
				OnPropertyChanged(this, this, uiChanges, "");
			}
		}

		/// <summary>
		/// Gets and sets the manual aspect ratio.
		/// </summary>
		[DescriptionAttribute("Manual aspect ratio, width / height.")]
		public double ManualAspectRatioWH
		{
			get { return m_dManualAspectRatioWH; }
			set { uint uiChanges = SetManualAspectRatio(value);
				OnPropertyChanged(this, this, uiChanges, "");
			}
		}

		/// <summary>
		/// Gets and sets the x axis index for which the aspect ratio will be calculated or fixed.
		/// </summary>
		[DescriptionAttribute("Aspect ratio x-axis index.")]
		public int XAxisIndex
		{
			get { return m_iXAxisIndex; }
			set
			{
				// The index is clamped to 0 and then to the last X axis; with no chart or no axes
				// it ends as 0.
				m_iXAxisIndex = value;

				if (m_iXAxisIndex < 0)
				{
					m_iXAxisIndex = 0;
				}

				int iMax = 0;

				if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
				{
					// With an empty axis list iMax becomes -1, so the index ends as -1.
					iMax = m_Chart.m_viewXY.m_listXAxes.Count - 1;
				}

				if (iMax < m_iXAxisIndex)
				{
					m_iXAxisIndex = iMax;
				}

				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Gets and sets the y axis index for which the aspect ratio will be calculated or fixed.
		/// </summary>
		[DescriptionAttribute("Aspect ratio y-axis index.")]
		public int YAxisIndex
		{
			get { return m_iYAxisIndex; }
			set
			{
				m_iYAxisIndex = value;

				if (m_iYAxisIndex < 0)
				{
					m_iYAxisIndex = 0;
				}

				int iMax = 0;

				if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
				{
					// With an empty Y axis list iMax becomes -1, and the index ends as -1.
					iMax = m_Chart.m_viewXY.m_listYAxes.Count - 1;
				}

				if (iMax < m_iYAxisIndex)
				{
					m_iYAxisIndex = iMax;
				}

				OnPropertyChanged(this, this, 0u, "");
			}
		}

		internal ViewAspectRatio m_aspectRatio;
		internal double m_dManualAspectRatioWH = 1.2;
		internal int m_iXAxisIndex;
		internal int m_iYAxisIndex;
		/// <summary>
		/// Set once a manual ratio is assigned explicitly, so rjsak no longer overwrites the ratio
		/// with one derived from the plot.
		/// </summary>
		internal bool m_bUpdatedAspectRatioByPropertySetter;

		/// <summary>
		/// The back-reference is not serialized; rjxjy restores it after loading.
		/// </summary>
		[NonSerialized]
		internal ZoomPanOptionsBase rjsah;

		/// <summary>
		/// Initializes a new instance of the <see cref="AspectRatioOptions">AspectRatioOptions</see> class.
		/// </summary>
		public AspectRatioOptions()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AspectRatioOptions">AspectRatioOptions</see> class.
		/// </summary>
		/// <param name="owner">owner of the object.</param>
		public AspectRatioOptions(ZoomPanOptionsBase owner) : base(owner)
		{
			rjsah = owner;
		}

		/// <summary>
		/// Frees the unmanaged resources, when node is disposed.
		/// </summary>
		/// <param name="disposing">If true, the dispose is initially called and not via destructor.</param>
		protected override void Dispose(bool disposing)
		{
			rjsah = null;
			base.Dispose(disposing);
		}

		private uint SetAspectRatio(ViewAspectRatio aspectRatioValue)
		{
			ViewAspectRatio enumAspectRatioCopy = m_aspectRatio;
			// Bit 1 marks a changed mode; it is cleared again below when the new mode is Off.
			uint uiChangesValue = enumAspectRatioCopy != aspectRatioValue ? 1u : 0u;
			m_aspectRatio = aspectRatioValue;

			ViewXY viewOwnerXY = null;

			if (rjsah != null)
			{
				viewOwnerXY = rjsah.m_Parent as ViewXY;
			}

			if (viewOwnerXY != null && viewOwnerXY.m_zoomPanOptions != null)
			{
				viewOwnerXY.m_zoomPanOptions.CheckRectangleZoomMode();
			}

			// On switching to Manual, the manual ratio is taken from the owner view's aspect
			// options, which may be this instance.
			if (viewOwnerXY != null && enumAspectRatioCopy != m_aspectRatio && m_aspectRatio == ViewAspectRatio.Manual)
			{
				m_dManualAspectRatioWH = viewOwnerXY.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH;
			}

			if (m_aspectRatio == ViewAspectRatio.Off)
			{
				m_bUpdatedAspectRatioByPropertySetter = false;
				uiChangesValue = 0u;
			}
			else
			{
				if (viewOwnerXY != null && viewOwnerXY.m_axisLayout != null && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(viewOwnerXY.m_Chart, false))
				{
					// Stacked and segmented Y layouts cannot keep a fixed ratio, so the mode is
					// forced back to Off with a warning.
					if (viewOwnerXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || viewOwnerXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
					{
						viewOwnerXY.m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, global::tawgm.rbqwg(51490) + aspectRatioValue.ToString() + global::tawgm.rbqwg(51560), "", false, null);
						m_aspectRatio = ViewAspectRatio.Off;
					}
					else
					{
						bool bLogarithmicUsed = false;

						if (viewOwnerXY.m_listXAxes != null)
						{
							foreach (AxisX axisX in viewOwnerXY.m_listXAxes)
							{
								if (axisX != null)
								{
									// Axis owners are refreshed before their visibility and scale
									// type are read.
									axisX.SetNewParent(viewOwnerXY);
								}
								if (axisX.m_bVisible)
								{
									bLogarithmicUsed |= axisX.m_scaleType == ScaleType.Logarithmic;
								}
							}
						}

						if (viewOwnerXY.m_listYAxes != null)
						{
							foreach (AxisY axisY in viewOwnerXY.m_listYAxes)
							{
								if (axisY != null)
								{
									axisY.SetNewParent(viewOwnerXY);
								}

								if (axisY.m_bVisible)
								{
									bLogarithmicUsed |= axisY.m_scaleType == ScaleType.Logarithmic;
								}
							}
						}

						// A single visible logarithmic axis on either side disables the aspect
						// ratio.
						if (bLogarithmicUsed) // linear scale must be used on the target axes
						{
							m_aspectRatio = ViewAspectRatio.Off;
						}
					}
				}
			}

			return uiChangesValue;
		}

		private uint SetManualAspectRatio(double value)
		{
			m_bUpdatedAspectRatioByPropertySetter = true;

			double dManualAspectRatioWHCopy = m_dManualAspectRatioWH;
			m_dManualAspectRatioWH = value;

			// Zero and negative ratios are clamped to the smallest positive double, so the ratio
			// stays above zero.
			if (value < Double.Epsilon)
			{
				m_dManualAspectRatioWH = Double.Epsilon;
			}

			uint uiChanges = 0;

			// Bit 1024 is reported only when the value really changes while in Manual mode;
			// otherwise a change causes no refresh.
			if (dManualAspectRatioWHCopy != m_dManualAspectRatioWH && m_aspectRatio == ViewAspectRatio.Manual)
			{
				uiChanges = 1024u;
			}

			return uiChanges;
		}

		/// <summary>
		/// Sets initial aspect ratio value for the manual aspect ratio.
		/// </summary>
		internal void rjsak()
		{
			ViewXY viewOwnerXY = null;

			if (rjsah != null)
			{
				viewOwnerXY = rjsah.m_Parent as ViewXY;
			}

			// The manual ratio is seeded only while the mode is Off and the user has not yet set
			// it.
			if (m_bUpdatedAspectRatioByPropertySetter == false && m_aspectRatio == ViewAspectRatio.Off)
			{
				if (viewOwnerXY != null && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.rbixd > 0 && m_Chart.rbixc > 0)
				{
					double dAspectRatioRendering = m_Chart.rbixd / (double) m_Chart.rbixc;

					int iXAxisCount = viewOwnerXY.m_listXAxes != null ? viewOwnerXY.m_listXAxes.Count : 0;
					int iYAxisCount = viewOwnerXY.m_listYAxes != null ? viewOwnerXY.m_listYAxes.Count : 0;

					// Out-of-range axis indices, including -1 from an empty axis list, leave the
					// ratio unchanged.
					if (iXAxisCount < 1 || iYAxisCount < 1 || iXAxisCount <= m_iXAxisIndex || iYAxisCount <= m_iYAxisIndex || m_iXAxisIndex < 0 || m_iYAxisIndex < 0)
					{
						return;
					}

					AxisX axisXTarget = viewOwnerXY.m_listXAxes[m_iXAxisIndex];
					AxisY axisYTarget = viewOwnerXY.m_listYAxes[m_iYAxisIndex];
					double dWidth = axisXTarget.m_dMaximum - axisXTarget.m_dMinimum;
					double dHeight = axisYTarget.m_dMaximum - axisYTarget.m_dMinimum;

					// A zero Y range would divide by zero, so the previous ratio is kept.
					if (dHeight != 0.0)
					{
						// A 800x400 plot with X range 0..10 and Y range 0..5 gives 2 * 10 / 5 = 4.
						m_dManualAspectRatioWH = dAspectRatioRendering * dWidth / dHeight;
					}
				}
			}
		}

		/// <summary>
		/// When nodes are loaded from file or other storage, set subnode owners.
		/// </summary>
		/// <param name="owner">Owner of the object.</param>
		/// <returns>True, if owner was updated.</returns>
		[DescriptionAttribute("Set subnode owners.")]
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			bool bOwnerUpdated = base.SetNewParent(owner);
			// A non-ZoomPanOptions owner sets the back-reference to null.
			rjsah = owner as ZoomPanOptions;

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
