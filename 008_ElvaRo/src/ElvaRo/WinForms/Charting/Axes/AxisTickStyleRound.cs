using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Axes
{
	/// <summary>
	/// Adds a tick mark width of at least 1 to the base tick style.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Axis tick style class for round views.")]
	public class AxisTickStyleRound : AxisTickStyle
	{
		#region Public properties

		#region DP TickMarkWidth

		/// <summary>
		/// DependencyProperty for the TickMarkWidth property.
		/// </summary>
		public static readonly DependencyProperty TickMarkWidthProperty =
			ChartNode.RegisterDependencyProperty<Int32, AxisTickStyleRound>("TickMarkWidth",
			2,
			new PropertyChangedCallback(OnTickMarkWidthChanged),
			new ChartNode.CoerceValueDelegate(CoerceTickMarkWidth),
			null);

		/// <summary>
		/// Gets or sets tick mark width.
		/// This is a dependency property.
		/// </summary>
		[DefaultValue(2)]
		[Description("Gets or sets tick mark width. This is a dependency property.")]
		public Int32 TickMarkWidth
		{
			get
			{
				// Reads the cached field rather than GetValue, so it only reflects values that
				// have passed through OnTickMarkWidthChanged.
				return m_iTickMarkWidth;
			}

			set
			{
				SetValue(TickMarkWidthProperty, value);
			}
		}
		#endregion
		#endregion

		#region Protected Voids

		#endregion

		#region Constructors and Dispose

		/// <summary>
		/// Constructor.
		/// </summary>
		public AxisTickStyleRound() : base()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public AxisTickStyleRound(IChartNode owner) : base(owner)
		{
		}
		#endregion

		#region Event handlers

		internal static void OnTickMarkWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			AxisTickStyleRound tickStyle = (AxisTickStyleRound)obj;
			Int32 newValue = (Int32)args.NewValue;
			if (tickStyle.m_iTickMarkWidth == newValue)
				return;

			tickStyle.m_iTickMarkWidth = newValue;
			// Passes 1024 where the base-class handlers pass 0.
			tickStyle.InvalidateChart(1024, null);
		}

		internal static Object CoerceTickMarkWidth(DependencyObject obj, Object value)
		{
			Int32 width = (Int32)value;
			// No validate callback is registered, so every value is accepted and raised to at
			// least 1: both 0 and -5 become 1.
			if (width < 1)
				width = 1;
			return width;
		}
		#endregion

		#region Fields

		/// <summary>
		/// Must equal the registered default of 2, because the getter reads this field before any
		/// change.
		/// </summary>
		private const Int32 m_iTickMarkWidthDefault = 2;
		private Int32 m_iTickMarkWidth = m_iTickMarkWidthDefault;
		#endregion
	}
}
