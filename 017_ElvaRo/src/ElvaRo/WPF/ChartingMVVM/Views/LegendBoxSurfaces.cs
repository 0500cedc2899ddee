/*
 * Holds the settings of a surface chart's legend box as WPF dependency properties: two scale
 * sizes, border color and width, a SizeDoubleXY grid, title position and visibility. Each property
 * is mirrored in an internal field. A changed callback compares the new value with that field,
 * stores it and then calls the inherited mtvhe to report the change. The border color is held
 * twice, as a WPF Color for the UI and as a ColorRD, and the two are kept in step on change and
 * after deserialization. The legend owns its grid and disposes it when it is replaced or when the
 * legend itself is disposed.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
    [Serializable()]
	[Description("LegendBox shows the series names and drawing styles in a box.")]
	public class LegendBoxSurfaces : ChartNode
	{
		#region Serialized properties
		/// <summary>
		/// These field initializers match the default values in the property metadata below (200,
		/// 40, 1, Top, true), so the mirrors agree with the properties before any value is set.
		/// </summary>
		internal int m_iScaleSizeDim1 = 200;
		internal int m_iScaleSizeDim2 = 40;
		internal System.Windows.Media.Color m_scaleBorderColorUI;
		internal int m_iScaleBorderWidth = 1;
		internal SizeDoubleXY m_sizeGrid;
		internal SurfaceLegendBoxTitlePosition m_surfaceScaleTitlePosition = SurfaceLegendBoxTitlePosition.Top;
		internal bool m_bVisible = true;
		#endregion
		#region Non-serialized properties
		/// <summary>
		/// Not serialized, so it must be rebuilt from m_scaleBorderColorUI once deserialization
		/// completes.
		/// </summary>
		[NonSerialized()]
		internal ElvaRo.RenderingDefinitions.ColorRD m_scaleBorderColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
		#endregion

		public LegendBoxSurfaces() : this(null)
		{
		}
		/// <summary>
		/// The parameterless constructor passes null here; the argument goes unchanged to the
		/// ChartNode base.
		/// </summary>
		public LegendBoxSurfaces(LegendBoxBase legendBox) : base(legendBox)
		{
			InitializeDefaults();
		}

		#region Methods

		/// <summary>
		/// The property metadata gives ScaleBorderColor the default DefaultColors.mtukb. Setting
		/// the current value here replaces it with a color converted from the ColorRD field, which
		/// starts as Black.
		/// </summary>
		private void InitializeDefaults()
		{
			CreateDefaultSizeGrid();
			m_scaleBorderColorUI = jjkrh.mttmc(m_scaleBorderColor);
			// The UI field is assigned first, so OnScaleBorderColorChanged finds equal values and
			// returns without calling mtvhe.
			this.SetCurrentValue(ScaleBorderColorProperty, m_scaleBorderColorUI);
		}
		/// <summary>
		/// Replaces any existing grid with a new 4 by 4 grid and disposes the old one.
		/// </summary>
		private void CreateDefaultSizeGrid()
		{
			if((m_sizeGrid != null)){
				m_sizeGrid.Dispose();
			}
			m_sizeGrid = new SizeDoubleXY(this, 4, 4);
			// m_sizeGrid already holds the new grid, so the resulting OnSizeGridChanged call hits
			// its equality check and returns early.
			this.SetCurrentValue(SizeGridProperty, m_sizeGrid);
		}
		/// <summary>
		/// Disposes the old grid only when it is a different instance, so setting the same grid
		/// again does not dispose the grid still in use.
		/// </summary>
		private void SetSizeGrid(SizeDoubleXY sizeGrid)
		{
			if((m_sizeGrid != null && m_sizeGrid != sizeGrid)){
				m_sizeGrid.Dispose();
			}
			m_sizeGrid = sizeGrid;
			if((m_sizeGrid != null)){
				m_sizeGrid.muegn(this);
			} else{
				// A null grid is never kept. Setting SizeGrid to null ends with a fresh 4 by 4
				// grid, which CreateDefaultSizeGrid pushes back into SizeGridProperty.
				CreateDefaultSizeGrid();
			}
		}
		/// <summary>
		/// The single place that updates both color fields together, so the ColorRD copy follows
		/// the WPF color.
		/// </summary>
		private void SetScaleBorderColor(System.Windows.Media.Color color)
		{
			m_scaleBorderColorUI = color;
			m_scaleBorderColor = jjkrh.mttis(m_scaleBorderColorUI);
		}
		/// <summary>
		/// Runs after the serialized fields are restored and recomputes the non-serialized ColorRD
		/// from the restored UI color.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized()]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			SetScaleBorderColor(m_scaleBorderColorUI);
		}
		/// <summary>
		/// Clears the grid reference even when called from a finalizer with disposing false, before
		/// base cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if((disposing)){
				m_sizeGrid.Dispose();
			}
			m_sizeGrid = null;
			base.Dispose(disposing);
		}
		public override string ToString()
		{
			return "";
		}
		#endregion

		#region Dependency Properties

		/// <summary>
		/// The default in each registration is the value GetValue returns until something sets the
		/// property, so these defaults must agree with the field initializers above.
		/// </summary>
		public static readonly System.Windows.DependencyProperty ScaleSizeDim1Property = System.Windows.DependencyProperty.Register(jjkxj.mudtt(28411), typeof(int), typeof(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces), new System.Windows.PropertyMetadata(200, new System.Windows.PropertyChangedCallback(OnScaleSizeDim1Changed)));
		public static readonly System.Windows.DependencyProperty ScaleSizeDim2Property = System.Windows.DependencyProperty.Register(jjkxj.mudtt(28361), typeof(int), typeof(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces), new System.Windows.PropertyMetadata(40, new System.Windows.PropertyChangedCallback(OnScaleSizeDim2Changed)));
		public static readonly System.Windows.DependencyProperty ScaleBorderColorProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(28359), typeof(System.Windows.Media.Color), typeof(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces), new System.Windows.PropertyMetadata(DefaultColors.mtukb, new System.Windows.PropertyChangedCallback(OnScaleBorderColorChanged)));
		public static readonly System.Windows.DependencyProperty ScaleBorderWidthProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(37267), typeof(int), typeof(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces), new System.Windows.PropertyMetadata(1, new System.Windows.PropertyChangedCallback(OnScaleBorderWidthChanged)));
		public static readonly System.Windows.DependencyProperty SizeGridProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(37334), typeof(SizeDoubleXY), typeof(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnSizeGridChanged)));
		public static readonly System.Windows.DependencyProperty TitlePositionProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(36911), typeof(SurfaceLegendBoxTitlePosition), typeof(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces), new System.Windows.PropertyMetadata(SurfaceLegendBoxTitlePosition.Top, new System.Windows.PropertyChangedCallback(OnTitlePositionChanged)));
		public static readonly System.Windows.DependencyProperty VisibleProperty = System.Windows.DependencyProperty.Register(jjkxj.mudtt(36919), typeof(bool), typeof(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces), new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(OnVisibleChanged)));
		/// <summary>
		/// Every callback below follows the same pattern: cast the sender, compare the new value
		/// with the mirrored field, return early if they are equal, store the value, then call
		/// mtvhe.
		/// </summary>
		internal static void OnScaleSizeDim1Changed(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = (ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces)d;
			int newValue = (int)e.NewValue;
			// The early return skips mtvhe when the field already holds the value, for example
			// after a value set internally through SetCurrentValue.
			if ((legend.m_iScaleSizeDim1 == newValue))
				return;
			legend.m_iScaleSizeDim1 = newValue;
			legend.mtvhe(16);
		}
		internal static void OnScaleSizeDim2Changed(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = (ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces)d;
			int newValue = (int)e.NewValue;
			if ((legend.m_iScaleSizeDim2 == newValue))
				return;
			legend.m_iScaleSizeDim2 = newValue;
			legend.mtvhe(16);
		}
		/// <summary>
		/// The equality check uses the UI copy, because SetScaleBorderColor updates both color
		/// fields at once.
		/// </summary>
		internal static void OnScaleBorderColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = (ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces)d;
			System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
			if ((legend.m_scaleBorderColorUI == newValue))
				return;
			legend.SetScaleBorderColor(newValue);
			// This is the only callback that passes 0 to mtvhe; the other callbacks pass 16.
			legend.mtvhe(0);
		}
		internal static void OnScaleBorderWidthChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = (ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces)d;
			int newValue = (int)e.NewValue;
			if ((legend.m_iScaleBorderWidth == newValue))
				return;
			legend.m_iScaleBorderWidth = newValue;
			legend.mtvhe(16);
		}
		/// <summary>
		/// Compares by reference, so assigning the grid instance already held does nothing, while a
		/// new instance disposes the old one through SetSizeGrid.
		/// </summary>
		internal static void OnSizeGridChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = (ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces)d;
			SizeDoubleXY newValue = (SizeDoubleXY)e.NewValue;
			if ((legend.m_sizeGrid == newValue))
				return;
			legend.SetSizeGrid(newValue);
			legend.mtvhe(16);
		}
		internal static void OnTitlePositionChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = (ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces)d;
			SurfaceLegendBoxTitlePosition newValue = (SurfaceLegendBoxTitlePosition)e.NewValue;
			if ((legend.m_surfaceScaleTitlePosition == newValue))
				return;
			legend.m_surfaceScaleTitlePosition = newValue;
			legend.mtvhe(16);
		}
		internal static void OnVisibleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = (ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces)d;
			bool newValue = (bool)e.NewValue;
			if ((legend.m_bVisible == newValue))
				return;
			legend.m_bVisible = newValue;
			legend.mtvhe(16);
		}
		/// <summary>
		/// Each accessor below reads and writes through the dependency property system, so the
		/// changed callbacks above update the internal fields.
		/// </summary>
		[Description("Gets or sets scale size in pixels, primary dimension. This is a dependency property.")]
		public int ScaleSizeDim1
		{
			get
			{
				return (int)GetValue(ScaleSizeDim1Property);
			}
			set
			{
				SetValue(ScaleSizeDim1Property, value);
			}
		}
		[Description("Gets or sets scale size in pixels, secondary dimension. This is a dependency property.")]
		public int ScaleSizeDim2
		{
			get
			{
				return (int)GetValue(ScaleSizeDim2Property);
			}
			set
			{
				SetValue(ScaleSizeDim2Property, value);
			}
		}
		[Description("Gets or sets scale border color. This is a dependency property.")]
		public System.Windows.Media.Color ScaleBorderColor
		{
			get
			{
				return (System.Windows.Media.Color)GetValue(ScaleBorderColorProperty);
			}
			set
			{
				SetValue(ScaleBorderColorProperty, value);
			}
		}
		[Description("Gets or sets scale border width. This is a dependency property.")]
		public int ScaleBorderWidth
		{
			get
			{
				return (int)GetValue(ScaleBorderWidthProperty);
			}
			set
			{
				SetValue(ScaleBorderWidthProperty, value);
			}
		}
		/// <summary>
		/// A value set to null is replaced by a default 4 by 4 grid, so this getter is not expected
		/// to return null after a set.
		/// </summary>
		[Description("Gets or sets scale grid size in pixels. This is a dependency property.")]
		public SizeDoubleXY SizeGrid
		{
			get
			{
				return (SizeDoubleXY)GetValue(SizeGridProperty);
			}
			set
			{
				SetValue(SizeGridProperty, value);
			}
		}
		[Description("Gets or sets scale title position. This is a dependency property.")]
		public SurfaceLegendBoxTitlePosition TitlePosition
		{
			get
			{
				return (SurfaceLegendBoxTitlePosition)GetValue(TitlePositionProperty);
			}
			set
			{
				SetValue(TitlePositionProperty, value);
			}
		}
		[Description("Show/hide scale. This is a dependency property.")]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}
		#endregion
		/// <summary>
		/// Freezable clones are created through this override, which uses the parameterless
		/// constructor and so starts with a fresh default grid and border color.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new LegendBoxSurfaces();
		}
	}
}
