/*
 * Holds the aspect-ratio settings of an XY view: a mode, a manual width/height ratio, and the
 * index of one x-axis and one y-axis. The view is reached through the owner's m_Parent, so the
 * owner must be set first, by the constructor or by ChangeParentChartNode. SetAspectRatio fills
 * the manual ratio from the chart's lmtct/lmtcs sizes and the two axis ranges, but only while the
 * mode is Off and no one has set the ratio directly. The AspectRatio and ManualAspectRatioWH
 * setters validate their value and pass a code to ExecPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;


namespace ElvaRo.WinForms.Charting.Views.ViewXY 
{
	/// <summary>
	/// Aspect ratio options for ViewXY.
	/// </summary>
	[Description("Aspect ratio options for ViewXY.")]
	[Serializable]
	[TypeConverter(typeof(Charting.TypeConverters.GeneralTypeConverter))]
	public class AspectRatioOptions : ChartNode 
	{

		//====================================================================================================
		// Attributes.
		//====================================================================================================
		/// <summary>
		/// Aspect ratio
		/// </summary>
		internal ViewAspectRatio m_aspectRatio;
		/// <summary>
		/// Manual aspect ratio
		/// </summary>
		internal double m_dManualAspectRatioWH = 1.2;
		/// <summary>
		/// Aspect ratio x-axis index.
		/// </summary>
		internal int m_iXAxisIndex;
		/// <summary>
		/// Aspect ratio y-axis index.
		/// </summary>
		internal int m_iYAxisIndex;
		/// <summary>
		/// Aspect ratio by property setter -> no automatic setting.
		/// </summary>
		internal bool m_bUpdatedAspectRatioByPropertySetter;
		/// <summary>
		/// Owner
		/// </summary>
		[NonSerialized]
		internal ZoomPanOptionsBase m_owner;

		//====================================================================================================
		// Constructors.
		//====================================================================================================
		/// <summary>
		/// Constructor.
		/// </summary>
		public AspectRatioOptions() 
		{
			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public AspectRatioOptions(ZoomPanOptionsBase owner) 
			: base(owner)
		{
			// Keeps the owner as a ZoomPanOptionsBase so that SetAspectRatio and
			// SetAspectRatioValue can reach the ViewXY through its m_Parent.
			this.m_owner = owner;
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
			// Drops only the reference to the owner before the base disposal runs; the owner
			// itself is not disposed.
			this.m_owner = null;
			base.Dispose(disposing);
		}


		//====================================================================================================
		// Internal functionality.
		//====================================================================================================
		internal void SetAspectRatio() 
		{
			// The view stays null when there is no owner or the owner's parent is not a ViewXY,
			// and then nothing is computed.
			ViewXY viewXY = null;
			if(this.m_owner != null) 
			{
				viewXY = this.m_owner.m_Parent as ViewXY;
			}
			// Computes only in Off mode, only while ManualAspectRatioWH has not been set through
			// its setter, and only with positive lmtct and lmtcs, so the division below cannot be
			// by zero.
			if(!this.m_bUpdatedAspectRatioByPropertySetter 
				&& this.m_aspectRatio == ViewAspectRatio.Off
				&& viewXY != null
				&& ChartExtensions.IsValid(this.m_Chart, false)
				&& 0 < this.m_Chart.lmtct
				&& 0 < this.m_Chart.lmtcs
				) 
			{
				// Ratio of lmtct to lmtcs as doubles, so that integer division cannot truncate it.
				double dPanelW_H = (double)this.m_Chart.lmtct / (double)this.m_Chart.lmtcs;
				int iXAxesCnt = viewXY.m_listXAxes != null ? viewXY.m_listXAxes.Count : 0;
				int iYAxesCnt = viewXY.m_listYAxes != null ? viewXY.m_listYAxes.Count : 0;
				// Both axis lists must be non-empty and both stored indices must be in range,
				// otherwise the manual ratio is left unchanged.
				if(0 < iXAxesCnt 
					&& 0 < iYAxesCnt 
					&& this.m_iXAxisIndex < iXAxesCnt
					&& this.m_iYAxisIndex < iYAxesCnt
					&& 0 <= this.m_iXAxisIndex
					&& 0 <= this.m_iYAxisIndex
					) 
				{
					AxisX axisX = viewXY.m_listXAxes[this.m_iXAxisIndex];
					AxisY axisY = viewXY.m_listYAxes[this.m_iYAxisIndex];
					double dRangeX = axisX.m_dMaximum - axisX.m_dMinimum;
					double dRangeY = axisY.m_dMaximum - axisY.m_dMinimum;
					if(dRangeY != 0.0) 
					{
						// For example, lmtct 800 and lmtcs 400 give 2.0, and an x-range of 0..10
						// against a y-range of 0..5 gives 2.0 × 10 / 5 = 4.0. A zero y-range
						// leaves the old value.
						this.m_dManualAspectRatioWH = dPanelW_H * dRangeX / dRangeY;
					}
				}
			}
		}

		#region Set Property Functions

		/// <summary>
		/// Stores the new mode and returns 1 if it differs from the old one, otherwise 0. The
		/// return is forced to 0 when the new mode is Off.
		/// </summary>
		private uint SetAspectRatioValue(ViewAspectRatio value) 
		{
			ViewAspectRatio aspectRt = this.m_aspectRatio;
			uint uiReturn = aspectRt == value ? 0 : (uint)1;
			this.m_aspectRatio = value;
			
			ViewXY _viewXY = null;
			if(this.m_owner != null) 
			{
				_viewXY = this.m_owner.m_Parent as ViewXY;
			}

			if(_viewXY != null && _viewXY.m_zoomPanOptions != null)
			{
				// Called on the view's zoom/pan options on every set, whether or not the mode
				// changed.
				_viewXY.m_zoomPanOptions.icgfn();
			}
			
			// On a switch into Manual, the manual ratio is read back from the view's
			// ZoomPanOptions.AspectRatioOptions.
			if(_viewXY != null && aspectRt != this.m_aspectRatio && this.m_aspectRatio == ViewAspectRatio.Manual) 
			{
				this.m_dManualAspectRatioWH = _viewXY.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH;
			}
			// Off clears the setter flag, so SetAspectRatio can compute the manual ratio again.
			if(this.m_aspectRatio == ViewAspectRatio.Off) 
			{
				this.m_bUpdatedAspectRatioByPropertySetter = false;
				uiReturn = 0;
			}
			else if(_viewXY != null && _viewXY.m_axisLayout != null && ChartExtensions.IsValid(_viewXY.m_Chart, false)) 
			{
				// Stacked and Segmented Y layouts cannot use an aspect ratio: a warning is
				// reported and the mode returns to Off.
				if(_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || _viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented) 
				{
					// Not valid situation, therefore warn user and put back value off.
					_viewXY.m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, Resources.PTFW150 + value.ToString() + Resources.FOR + YAxesLayout.Stacked.ToString() + Resources.COMMA + YAxesLayout.Segmented.ToString() + Resources.COMMA + Resources.PTFW93, "", false, null);
					this.m_aspectRatio = ViewAspectRatio.Off;
				}
				else 
				{
					// Logarithmic axis not supported. Checking.
					bool bLogAxis = false;
					// X-axes.
					if(_viewXY.m_listXAxes != null) 
					{
						// Each axis is re-parented to the view during the scan. Only visible axes
						// count toward the logarithmic check.
						foreach(AxisX axisX in _viewXY.m_listXAxes ?? new List<AxisX>()) 
						{
							if(axisX != null) 
							{
								axisX.ChangeParentChartNode(_viewXY);
							}
							if(axisX.m_bVisible) {
								bLogAxis |= axisX.m_scaleType == ScaleType.Logarithmic;
							}
						}
					}
					// Y-axes.
					if(_viewXY.m_listYAxes != null) 
					{
						foreach(AxisY axisY in _viewXY.m_listYAxes ?? new List<AxisY>()) 
						{
							if(axisY != null) 
							{
								axisY.ChangeParentChartNode(_viewXY);
							}
							if(axisY.m_bVisible) {
								bLogAxis |= axisY.m_scaleType == ScaleType.Logarithmic;
							}
						}
					}
					// Take care.
					if(bLogAxis) 
					{
						// A visible logarithmic axis on either side turns the mode back to Off
						// without a message. The return code still reflects the requested change.
						this.m_aspectRatio = ViewAspectRatio.Off;
					}
				}
			}
			return uiReturn;
		}
		/// <summary>
		/// Marks the ratio as set by the user, which stops SetAspectRatio from overwriting it.
		/// </summary>
		private uint SetManualAspectRatioWHValue(double value) 
		{
			this.m_bUpdatedAspectRatioByPropertySetter = true;
			double dOld = this.m_dManualAspectRatioWH;
			this.m_dManualAspectRatioWH = value;
			// Values below double.Epsilon, including 0 and negative numbers, become
			// double.Epsilon, so the ratio stays positive.
			if(value < double.Epsilon) 
			{
				this.m_dManualAspectRatioWH = double.Epsilon;
			}
			uint uiReturn = 0;
			// Returns 1024 only when the stored ratio really changed while the mode is Manual,
			// otherwise 0.
			if(dOld != this.m_dManualAspectRatioWH && this.m_aspectRatio == ViewAspectRatio.Manual) 
			{
				uiReturn = 1024;
			}
			return uiReturn;
		}

		#endregion

		//====================================================================================================
		// Interfaces.
		//====================================================================================================
		[Description("Set subnode owners.")]
		internal override bool ChangeParentChartNode(IChartNodeInt owner) 
		{
			bool bReturn = base.ChangeParentChartNode(owner);
			// The owner is kept only if it is a ZoomPanOptions; any other node leaves m_owner
			// null.
			this.m_owner = owner as ZoomPanOptions;
			return bReturn;
		}

		/// <summary>
		/// Returns string representing attributes of this class.
		/// </summary>
		/// <returns></returns>
		public override string ToString() 
		{
			return "";
		}

		//====================================================================================================
		// Properties.
		//====================================================================================================		
		/// <summary>
		/// Aspect ratio
		/// </summary>
		[DefaultValue(ViewAspectRatio.Off)]
		[Description("Aspect ratio.")]
		public ViewAspectRatio AspectRatio
		{
			get
			{
				return  this.m_aspectRatio;
			}
			
			set
			{
				uint uiUIE = this.SetAspectRatioValue(value);
				ExecPropertyChanged(this, this, uiUIE, "");
			}
			
		}
		/// <summary>
		/// Manual aspect ratio
		/// </summary>
		[DefaultValue(typeof(double), "1.2")]
		[Description("Manual aspect ratio, width / height.")]
		public double ManualAspectRatioWH 
		{
			get
			{
				return  this.m_dManualAspectRatioWH;
			}
			
			set
			{
				uint uiUIE = this.SetManualAspectRatioWHValue(value);
				ExecPropertyChanged(this, this, uiUIE, "");
			}
			
		}

		/// <summary>
		/// Aspect ratio x-axis index.
		/// </summary>
		[DefaultValue(0)]
		[Description("Aspect ratio x-axis index.")]
		public int XAxisIndex
		{
			get
			{
				return  this.m_iXAxisIndex;
			}
			
			set
			{
				// Clamped to 0..last x-axis index. For example, 5 with three x-axes becomes 2.
				// Without a valid chart or view the maximum is 0.
				this.m_iXAxisIndex = value;
				if(this.m_iXAxisIndex < 0)
				{
					this.m_iXAxisIndex = 0;
				}
				int iIndexMax = 0;
				// Support checking.
				if(ChartExtensions.IsValid(this.m_Chart, false))
				{
					if(this.m_Chart.m_viewXY != null)
					{
						// With an empty x-axis list the maximum is -1, so the index ends at -1 and
						// SetAspectRatio skips its computation.
						iIndexMax = this.m_Chart.m_viewXY.m_listXAxes.Count - 1;
					}
				}
				if(iIndexMax < this.m_iXAxisIndex)
				{
					this.m_iXAxisIndex = iIndexMax;
				}
				ExecPropertyChanged(this, this, 0U, "");
			}
			
		}
		/// <summary>
		/// Aspect ratio y-axis index.
		/// </summary>
		[DefaultValue(0)]
		[Description("Aspect ratio y-axis index.")]
		public int YAxisIndex
		{
			get
			{
				return  this.m_iYAxisIndex;
			}
			
			set
			{
				// Same clamping as XAxisIndex, against the y-axis list. For example, -3 becomes 0.
				this.m_iYAxisIndex = value;
				if(this.m_iYAxisIndex < 0)
				{
					this.m_iYAxisIndex = 0;
				}
				int iIndexMax = 0;
				// Support checking.
				if(ChartExtensions.IsValid(this.m_Chart, false))
				{
					if(this.m_Chart.m_viewXY != null)
					{
						iIndexMax = this.m_Chart.m_viewXY.m_listYAxes.Count - 1;
					}
				}
				if(iIndexMax < this.m_iYAxisIndex)
				{
					this.m_iYAxisIndex = iIndexMax;
				}
				ExecPropertyChanged(this, this, 0U, "");
			}
			
		}

	}
}
