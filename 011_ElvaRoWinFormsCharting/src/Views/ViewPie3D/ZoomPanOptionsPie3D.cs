using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
	/// <summary>
	/// Zoom, pan and rotation options for the 3D pie view.
	/// </summary>
	[Serializable]	
	[TypeConverter(typeof(Charting.TypeConverters.GeneralTypeConverter))]
	[Description("Zoom, pan and rotation options for View3D")]
	public partial class ZoomPanOptionsPie3D : View3D.ZoomPanOptions3DBase
	{
		#region Properties and Variables

		/// <summary>
		/// Default mapping: left button rotates, middle and right buttons pan.
		/// </summary>
		internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3DPie.Rotate;
		internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3DPie.Pan;
		internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3DPie.Pan;
		/// <summary>
		/// Owner view, set by the constructor and dropped on dispose.
		/// </summary>
		internal ViewPie3D natpu;
		#endregion

		#region Constructors

		/// <summary>Default constructor.
		/// </summary>
		public ZoomPanOptionsPie3D() : base()
		{
			Initialize();
		}

		/// <summary>Constructor.
		/// </summary>
		/// <param name="owner">	Owner view. </param>
		[Description("Constructor.")]
		public ZoomPanOptionsPie3D(ViewPie3D owner) : base(owner)
		{
			natpu = owner;
			Initialize();
		}
        #endregion

		#region Disposing

		/// <summary>	Releases the reference to the owner view.	</summary>
		protected override void Dispose(bool disposing)
		{
			// The owner reference is dropped before the base dispose runs.
			natpu = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Private methods

		private void Initialize()
		{
		}
		#endregion

		#region Public methods

		/// <summary>	Gets the minimum and maximum values that fit the data of all series.	</summary>
		/// <param name="minimum">	Minimum values. </param>
		/// <param name="maximum">	Maximum values. </param>
		/// <returns>	True if a range was found. </returns>
		public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
		{
			if (m_Parent == null)
			{
				// With no owner the range is inverted (minimum MaxValue, maximum MinValue), so any
				// later Min/Max merge against it takes the other operand.
				minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
				maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
				return false;
			}

			// The outputs must be assigned before the loop, because each series overwrites them
			// with its own extremes; they are replaced by the merged totals after the loop.
			minimum = default(PointDouble3D);
			maximum = default(PointDouble3D);

			// Series are collected from the owner view. Rebinding it to null through Dispose makes
			// this call fail, so the method is only usable before disposal.
			List<Series3D.SeriesBase3D> seriesList = natpu.GetAllSeries();
			// With no series both outputs stay at their default values and the call reports that
			// no range was found.
			if (seriesList.Count == 0)
				return false;

			double dMinX = double.MaxValue;
			double dMinY = double.MaxValue;
			double dMinZ = double.MaxValue;
			double dMaxX = double.MinValue;
			double dMaxY = double.MinValue;
			double dMaxZ = double.MinValue;
			bool bFound = false;

			foreach (Series3D.SeriesBase3D series in seriesList)
			{
				if (series.GetMinMaxValues(out minimum, out maximum))
				{
					dMinX = Math.Min(dMinX, minimum.X);
					dMinY = Math.Min(dMinY, minimum.Y);
					dMinZ = Math.Min(dMinZ, minimum.Z);
					dMaxX = Math.Max(dMaxX, maximum.X);
					dMaxY = Math.Max(dMaxY, maximum.Y);
					dMaxZ = Math.Max(dMaxZ, maximum.Z);
					bFound = true;
				}

				// A bar's base level is folded into Y even when the series reported no min/max
				// values. The base level is checked against the running minimum first, so a level
				// below every value lowers the minimum, and one above raises the maximum. Example:
				// data Y 10..40 with base level 0 gives Y 0..40.
				Series3D.BarSeries3D barSeries = series as Series3D.BarSeries3D;
				if (barSeries != null)
				{
					double dBaseLevel = barSeries.m_dBaseLevel;
					if (dBaseLevel < dMinY)
						dMinY = dBaseLevel;
					else if (dMaxY < dBaseLevel)
						dMaxY = dBaseLevel;
				}
			}

			minimum.X = dMinX;
			minimum.Y = dMinY;
			minimum.Z = dMinZ;
			maximum.X = dMaxX;
			maximum.Y = dMaxY;
			maximum.Z = dMaxZ;

			// The Y bounds may have been widened by a base level while this is still false;
			// callers should test the return value before using the outputs.
			return bFound;
		}
		#endregion

		#region ToString override
		/// <summary>	Returns an empty string.	</summary>
		/// <returns>	Returns an empty string.	</returns>
		public override string ToString()
		{
			return "";
		}
		#endregion

        #region Public properties

		/// <summary>	Device primary button action.
		/// </summary>
		[DefaultValue(UserInteractiveDeviceButtonAction3DPie.Rotate)]
		[Description("Device primary button action.")]
		public UserInteractiveDeviceButtonAction3DPie DevicePrimaryButtonAction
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

		/// <summary>	Device tertiary button action.
		/// </summary>
		[DefaultValue(UserInteractiveDeviceButtonAction3DPie.Pan)]
		[Description("Device tertiary button action.")]
		public UserInteractiveDeviceButtonAction3DPie DeviceTertiaryButtonAction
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

		/// <summary>	Device secondary button action.
		/// </summary>
		[DefaultValue(UserInteractiveDeviceButtonAction3DPie.Pan)]
		[Description("Device secondary button action.")]
		public UserInteractiveDeviceButtonAction3DPie DeviceSecondaryButtonAction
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
	}
}
