// Out of the build: first-commit field declarations of SeriesBaseRound.cs (018 SeriesRound), kept verbatim. They repeat
// RoundItemBase's fields (017 Views/ViewRound/RoundItemBase.cs :389-399) now that SeriesBaseRound derives RoundItemBase
// (016 and 017 SeriesBaseRound derive it and declare none of these): the class's statements read the
// base's fields, so readers through RoundItemBase (data cursor, legend, views) see the same title, palette and flags.
namespace ElvaRo.WPF.ChartingMVVM.SeriesRound
{
	using ElvaRo.WPF.ChartingMVVM.Titles;

	public abstract partial class SeriesBaseRound
	{
		/// <summary>
		/// This is the inverse of ClipInsideGraph. Its default of false matches the property
		/// default of true, meaning the series is clipped.
		/// </summary>
		private bool m_bDrawOutside;
		internal int m_iAssignPolarAxisIndex;
		internal RoundSeriesTitle m_title;
		internal ValueRangePalette m_palette;
		internal string m_strUnitsText;
		private bool m_bIncludeInAutoFit = true;
		internal bool m_bShowInLegendBox = true;
		internal string m_strLegendBoxValuesFormat = "y1: {Y1:F4}";
			// Also moved out (verbatim): the Palette, Visible and ClipInsideGraph dependency properties, which repeat RoundItemBase's
		// ValueRangePalette, Visible and ClipInsideGraph (017 RoundItemBase :251-254, :318-348) and would hide them.
        #region Property ConditionalColorTable
        /// <summary>
		/// Palette for color by Value.
		/// </summary>
		[Description("Palette for color by Value.")]
		public ValueRangePalette ValueRangePalette
		{
			get
			{
				return (ValueRangePalette)this.GetValue(SeriesBaseRound.PaletteProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.PaletteProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for Palette.
		public static readonly DependencyProperty PaletteProperty =
			DependencyProperty.Register("Palette", typeof(ValueRangePalette), typeof(SeriesBaseRound),
			new PropertyMetadata(null, new PropertyChangedCallback(OnPalettePropertyChanged)));

		/// <summary>
		/// Palette property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnPalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			ValueRangePalette value = (ValueRangePalette)e.NewValue;

			if (s.m_palette == value)
				return;
			
			s.setPalette(value);
			s.InvalidateChart(48u, null);
		}
		#endregion

		#region Visible
		/// <summary>
		/// Gets or sets if the series is visible. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if the series is visible. This is a dependency property.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return (bool)this.GetValue(SeriesBaseRound.VisibleProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.VisibleProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for Visible.
		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register("Visible", typeof(bool), typeof(SeriesBaseRound), 
			new PropertyMetadata(true, new PropertyChangedCallback(OnVisiblePropertyChanged)));

		/// <summary>
		/// Visible property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			bool value = (bool)e.NewValue;

			if (s.m_bVisible == value)
				return;

			s.m_bVisible = value;
			s.InvalidateChart(0u, null);
		}
		#endregion

		#region ClipInsideGraph
		/// <summary>
		/// Defines if the series is drawn outside the main chart circle.
		/// </summary>
		[Description("Defines if the series is drawn outside the main chart circle.")]
		[DefaultValue(true)]
		public bool ClipInsideGraph
		{
			// This reads the field, not the dependency property, so it reflects only values that
			// went through the change callback.
			get
			{
				return !this.m_bDrawOutside;
			}
			set
			{
				this.SetValue(SeriesBaseRound.ClipInsideGraphProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for ClipInsideGraph.
		public static readonly DependencyProperty ClipInsideGraphProperty =
			DependencyProperty.Register("ClipInsideGraph", typeof(bool), typeof(SeriesBaseRound), 
			new PropertyMetadata(true, new PropertyChangedCallback(OnClipInsideGraphPropertyChanged)));

		/// <summary>
		/// ClipInsideGraph property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnClipInsideGraphPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			// ClipInsideGraph and m_bDrawOutside have opposite meanings, so the new value is
			// negated before it is stored. A redraw is requested only when the stored flag
			// actually flipped.
			if (s.setClipInsideGraph(!(bool)e.NewValue))
				s.InvalidateChart(0u, null);
		}
		#endregion

	}
}
