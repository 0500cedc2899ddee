/*
 * Event argument classes for axis events. Handlers use them to supply custom text for amplitude,
 * angle, imaginary and real values, to learn a changed angle, to format value labels, and to react
 * to range changes with an option to cancel rendering. Numeric fields start as NaN and text fields
 * start as "N/A", so an unset value is easy to tell from a real one. The Cartesian and polar range
 * events share a base with NewMin, NewMax and CancelRendering. The Smith range event carries one
 * reference value instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

namespace ElvaRo.WPF.BindableCharting.Axes
{
	#region --- SupplyCustomAmplitudeStringEventArgs ---

	/// <summary>
	/// A handler reads Value and writes ValueAsString. If the handler writes nothing, the text
	/// stays "N/A".
	/// </summary>
	public class SupplyCustomAmplitudeStringEventArgs : ChartEventArgs
	{
		public SupplyCustomAmplitudeStringEventArgs()
		{
			this.Value = double.NaN;
			this.ValueAsString = "N/A";
		}
		public double Value;
		public string ValueAsString;
	}

	#endregion
	#region --- AngleChangedEventArgs ---

	/// <summary>
	/// Sealed. Angle stays NaN until the sender fills it in.
	/// </summary>
	public sealed class AngleChangedEventArgs : ChartEventArgs
	{
		public AngleChangedEventArgs()
		{
		}
		public AxisRoundBase Axis;
		public double Angle = double.NaN;
	}

	#endregion
	#region --- SupplyCustomAngleStringEventArgs ---
	/// <summary>
	/// Angle and LabelAngle both start as NaN, so a handler can tell whether each one was supplied.
	/// </summary>
	public class SupplyCustomAngleStringEventArgs : ChartEventArgs
	{
		public SupplyCustomAngleStringEventArgs()
		{
			this.Angle = double.NaN;
			this.AngleAsString = "N/A";
			this.LabelAngle = double.NaN;
		}
		public double Angle;
		public string AngleAsString;
		public double LabelAngle;
	}

	#endregion
	#region --- SupplyCustomImgStringEventArgs ---

	[Description("Imaginary value event arguments class.")]
	public class SupplyCustomImgStringEventArgs : EventArgs
	{
		/// <summary>
		/// Read-only. Only the constructor sets it.
		/// </summary>
		[Description("Imaginary value.")]
		public double ImgValue
		{
			get { return m_dImg; }
		}
		private double m_dImg;

		private AxisSmithBase m_axis;

		/// <summary>
		/// The one writable member: a handler replaces the "N/A" default with its own text.
		/// </summary>
		[Description("Imaginary value as string.")]
		public string ImgValueAsString
		{
			get { return this.m_ImgAsString; }
			set { this.m_ImgAsString = value; }
		}
		private string m_ImgAsString = "N/A";

		public SupplyCustomImgStringEventArgs(double angle, AxisSmithBase axis)
		{
			this.m_dImg = angle;
			this.m_axis = axis;
		}
	}

	#endregion
	#region --- SupplyCustomRealStringEventArgs ---

	[Description("Axis value event arguments class.")]
	public class SupplyCustomRealStringEventArgs : EventArgs
	{
		[Description("Real value.")]
		public double RealValue
		{
			get { return m_dReal; }
		}
		private double m_dReal;

		private AxisSmithBase m_axis;

		/// <summary>
		/// Same pattern as the imaginary case: the value is read-only and the string can be set by
		/// a handler.
		/// </summary>
		[Description("Real value as string.")]
		public string RealValueAsString
		{
			get { return this.m_strRealAsString; }
			set { this.m_strRealAsString = value; }
		}
		private string m_strRealAsString = "N/A";

		public SupplyCustomRealStringEventArgs(double value, AxisSmithBase axis)
		{
			this.m_dReal = value;
			this.m_axis = axis;
		}
	}

	#endregion

	/// <summary>
	/// Axis starts null and Value starts NaN until the sender fills them.
	/// </summary>
	public class FormatValueLabelEventArgs : ChartEventArgs
	{
		public FormatValueLabelEventArgs()
		{
			this.Axis = null;
			this.Value = double.NaN;
		}
		public AxisBase Axis;
		public double Value;
	}

	/// <summary>
	/// The Cartesian and polar range events share this base. NewMin and NewMax start as NaN. A
	/// handler can set CancelRendering to true.
	/// </summary>
	public abstract class RangeChangedBaseEventArgs : ChartEventArgs
	{

		public bool CancelRendering;
		public double NewMax;
		public double NewMin;

		public RangeChangedBaseEventArgs()
		{
			this.CancelRendering = false;
			NewMax = double.NaN;
			NewMin = double.NaN;
		}
	}

	/// <summary>
	/// Typed to AxisBase, for axes that are not polar.
	/// </summary>
	public class RangeChangedEventArgs : RangeChangedBaseEventArgs
	{
		public RangeChangedEventArgs()
		{
			Axis = null;
		}
		public AxisBase Axis;
	}

	/// <summary>
	/// Carries an AxisPolarBase, so polar handlers get the typed axis without a cast.
	/// </summary>
	public class RangeChangedPolarEventArgs : RangeChangedBaseEventArgs
	{
		public RangeChangedPolarEventArgs()
		{
			this.Axis = null;
		}
		public AxisPolarBase Axis;
	}

	#region --- RangeChangedSmithEventArgs ---

	/// <summary>
	/// This event gives a single reference value instead of a min and max. Its constructor is
	/// internal, so only this assembly creates it.
	/// </summary>
	public class RangeChangedSmithEventArgs : ChartEventArgs
	{
		public bool CancelRendering;
		public AxisSmithBase Axis;
		public double NewReferenceValue;

		internal RangeChangedSmithEventArgs(AxisSmithBase axis, double newReferenceValue)
		{
			this.CancelRendering = false;
			this.Axis = axis;
			this.NewReferenceValue = newReferenceValue;
		}
	}

	#endregion
}
