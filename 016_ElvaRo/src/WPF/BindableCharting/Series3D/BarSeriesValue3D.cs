// BarSeriesValue3D in the bindable point form (a Freezable with dependency properties, as HighLowSeriesPoint) so that
// BarSeriesValue3DCollection can hold it. The draw fields are the ones the chart and BarSeries3D use
// (LightningChart.MeshAndBars3D groups the values, BarSeries3D.RebuildDrawData reads the group placement).
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Series3D
{
	/// <summary>
	/// Contains the value and exact location of data for one bar in BarSeries3D.
	/// </summary>
	[Serializable, Description("Bar series value for 3D bars.")]
	public class BarSeriesValue3D : Freezable
	{
		#region Fields

		/// <summary>
		/// Series this value belongs to.
		/// </summary>
		[NonSerialized]
		internal BarSeries3D m_series;

		/// <summary>
		/// Group of bars at the same location that this value is drawn in.
		/// </summary>
		[NonSerialized]
		internal BarGroupData3D m_barGroupData;

		/// <summary>
		/// Width of the bars placed before this one in its group.
		/// </summary>
		[NonSerialized]
		internal double m_dDrawCumulativeGroupWidth;

		/// <summary>
		/// Position of this value in its group.
		/// </summary>
		[NonSerialized]
		internal double m_dDrawGroupIndex;

		/// <summary>
		/// Y where a stacked bar starts.
		/// </summary>
		[NonSerialized]
		internal double m_dDrawStartY;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public BarSeriesValue3D()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public BarSeriesValue3D(double x, double y, double z, string text)
			: this(x, y, z, text, null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public BarSeriesValue3D(double x, double y, double z, string text, object tag)
		{
			X = x;
			Y = y;
			Z = z;
			Text = text;
			Tag = tag;
		}

		#endregion Constructors

		/// <summary>
		/// Freezable needs this to create new instances when it clones.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new BarSeriesValue3D();
		}

		#region Dependency properties

		public static readonly DependencyProperty XProperty =
			DependencyProperty.Register("X", typeof(double), typeof(BarSeriesValue3D), new PropertyMetadata(0.0));

		/// <summary>
		/// X value.
		/// </summary>
		[Description("X value.")]
		public double X
		{
			get { return (double)GetValue(XProperty); }
			set { SetValue(XProperty, value); }
		}

		public static readonly DependencyProperty YProperty =
			DependencyProperty.Register("Y", typeof(double), typeof(BarSeriesValue3D), new PropertyMetadata(0.0));

		/// <summary>
		/// Y value.
		/// </summary>
		[Description("Y value.")]
		public double Y
		{
			get { return (double)GetValue(YProperty); }
			set { SetValue(YProperty, value); }
		}

		public static readonly DependencyProperty ZProperty =
			DependencyProperty.Register("Z", typeof(double), typeof(BarSeriesValue3D), new PropertyMetadata(0.0));

		/// <summary>
		/// Z value.
		/// </summary>
		[Description("Z value.")]
		public double Z
		{
			get { return (double)GetValue(ZProperty); }
			set { SetValue(ZProperty, value); }
		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(BarSeriesValue3D), new PropertyMetadata(null));

		/// <summary>
		/// Text assigned to bar value.
		/// </summary>
		[Description("Text assigned to bar value.")]
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly DependencyProperty TagProperty =
			DependencyProperty.Register("Tag", typeof(object), typeof(BarSeriesValue3D), new PropertyMetadata(null));

		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag
		{
			get { return GetValue(TagProperty); }
			set { SetValue(TagProperty, value); }
		}

		#endregion Dependency properties

		/// <summary>
		/// Returns string representation of object.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
	}
}
