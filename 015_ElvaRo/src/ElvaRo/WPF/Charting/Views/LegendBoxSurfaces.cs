using System;
using System.Windows;
using System.Windows.Media;
using SWF = System.Windows.Forms;
using System.ComponentModel;
using ElvaRo.Common.InternalExtensions;

using TD1=ElvaRo.WPF.Charting.TypeConverters;
using RD1=ElvaRo.RenderingDefinitions;
using TDC1=System.ComponentModel.DefaultValueAttribute;
using C1=ElvaRo.WPF.Charting;
using VwT=ElvaRo.WPF.Charting.Views;
using TD2=System.ComponentModel.TypeConverterAttribute;
using TD3=System.ComponentModel.DesignerSerializationVisibility;

namespace ElvaRo.WPF.Charting.Views
{
	/// <summary>
	/// LegendBox shows the series names and drawing styles in a box.
	/// </summary>
	[Serializable(),  TD2( typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter) ), 
	Description("LegendBox shows the series names and drawing styles in a box.")]
	public class LegendBoxSurfaces : ChartNode
	{
		/// <summary>
		/// Scale size in pixels, primary dimension.
		/// </summary>
		public static readonly DependencyProperty ScaleSizeDim1Property =  DependencyProperty.Register("ScaleSizeDim1", typeof(int), typeof(LegendBoxSurfaces), new PropertyMetadata(200, new PropertyChangedCallback(OnScaleSizeDim1Changed)));
		/// <summary>
		/// Scale size in pixels, secondary dimension.
		/// </summary>
		public static readonly DependencyProperty ScaleSizeDim2Property =  DependencyProperty.Register("ScaleSizeDim2", typeof(int), typeof(LegendBoxSurfaces), new PropertyMetadata(40, new PropertyChangedCallback(OnScaleSizeDim2Changed)));
		/// <summary>
		/// Scale border color.
		/// </summary>
		public static readonly DependencyProperty ScaleBorderColorProperty =  DependencyProperty.Register("ScaleBorderColor", typeof(Color), typeof(LegendBoxSurfaces), new PropertyMetadata(DefaultColors.ScaleBorderColor, new PropertyChangedCallback(OnScaleBorderColorChanged)));
		/// <summary>
		/// Scale border color.
		/// </summary>
		internal Color m_scaleBorderColorUI;

		/// <summary>
		/// Scale border width.
		/// </summary>
		public static readonly DependencyProperty ScaleBorderWidthProperty =  DependencyProperty.Register("ScaleBorderWidth", typeof(int), typeof(LegendBoxSurfaces), new PropertyMetadata(1, new PropertyChangedCallback(OnScaleBorderWidthChanged)));
		/// <summary>
		/// Scale grid size in pixels.
		/// </summary>
		public static readonly DependencyProperty SizeGridProperty =  DependencyProperty.Register("SizeGrid", typeof(SizeDoubleXY), typeof(LegendBoxSurfaces), new PropertyMetadata(null, new PropertyChangedCallback(OnSizeGridChanged)));
		/// <summary>
		/// Scale title position.
		/// </summary>
		public static readonly DependencyProperty TitlePositionProperty =  DependencyProperty.Register("TitlePosition", typeof(SurfaceLegendBoxTitlePosition), typeof(LegendBoxSurfaces), new PropertyMetadata(SurfaceLegendBoxTitlePosition.Top, new PropertyChangedCallback(OnTitlePositionChanged)));
		/// <summary>
		/// Scale size in pixels, primary dimension.
		/// </summary>
		internal int m_iScaleSizeDim1 = 200;

		/// <summary>
		/// Scale size in pixels, secondary dimension.
		/// </summary>
		internal int m_iScaleSizeDim2 = 40;
		/// <summary>
		/// Scale border width.
		/// </summary>
		internal int m_iScaleBorderWidth = 1;
		/// <summary>
		/// Scale grid size in pixels.
		/// </summary>
		internal SizeDoubleXY m_sizeGrid;
		/// <summary>
		/// Scale title position.
		/// </summary>
		internal SurfaceLegendBoxTitlePosition m_surfaceScaleTitlePosition = SurfaceLegendBoxTitlePosition.Top;

		/// <summary>
		/// Show/hide scale.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty =  DependencyProperty.Register("Visible", typeof(bool), typeof(LegendBoxSurfaces), new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));
		/// <summary>
		/// Show/hide scale.
		/// </summary>
		internal bool m_bVisible = true;

		/// <summary>
		/// The chart-side copy of the border color; it is not serialized and is rebuilt from
		/// m_scaleBorderColorUI after deserialization, so the two must be kept in step through
		/// SetColor.
		/// </summary>
		[NonSerialized]
		internal RD1::ColorRD m_scaleBorderColor = RD1::ColorRD.Black;

		/// <summary>
		/// Chains to the main constructor with no legend box, so every instance gets the same grid
		/// and color defaults.
		/// </summary>
		public LegendBoxSurfaces() : 
			this(null)
		{
		}
		public LegendBoxSurfaces(LegendBoxBase legendBox) : base(legendBox)
		{
            // Runs after the base constructor so the dependency properties can be set on a fully
            // built node.
            SetCurrentDefaultValues();
		}
        private void SetCurrentDefaultValues()
        {
			SetDefaultSizeGrid();
			// Derives the WPF color from the chart color so the two fields agree before the
			// dependency property is seeded.
			m_scaleBorderColorUI = m_scaleBorderColor.ToPlatColor();
            // SetCurrentValue seeds the value without replacing a local value or binding; the
            // change callback then sees an equal color and returns early.
            SetCurrentValue(ScaleBorderColorProperty, m_scaleBorderColorUI);
        }
		private void SetDefaultSizeGrid()
		{
			// The legend owns its grid size object, so any previous one is disposed before it is
			// replaced.
			if(m_sizeGrid != null)
				m_sizeGrid.Dispose();

			// Default grid is 4 by 4 pixels, created with this legend as its chart owner.
			m_sizeGrid = new SizeDoubleXY(this, 4d, 4d);
			// Publishing the new object raises OnSizeGridChanged, which returns early because
			// m_sizeGrid already holds it.
			SetCurrentValue(SizeGridProperty, m_sizeGrid);
		}
		#region PropertySetGet

		/// <summary>
		/// Scale size in pixels, primary dimension. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale size in pixels, primary dimension. This is a dependency property."),  TDC1(200)]
		public int ScaleSizeDim1
		{ 
			get
			{
				return (int)(base.GetValue(ScaleSizeDim1Property));
			}
			set
			{ 
				base.SetValue(ScaleSizeDim1Property, value);
			}
		}

		private static void OnScaleSizeDim1Changed(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces legend = (LegendBoxSurfaces)target;

			int value = (int)e.NewValue;

			// setting requested values of scale size
			if(legend.m_iScaleSizeDim1 == value) return;
			// The field mirrors the dependency property; the early return above keeps an unchanged
			// value from triggering a relayout.
			legend.m_iScaleSizeDim1 = value;

			legend.SetProperty(0);
		}

		/// <summary>
		/// Scale size in pixels, secondary dimension. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale size in pixels, secondary dimension. This is a dependency property."),  TDC1(40)]
		public int ScaleSizeDim2
		{ 
			get
			{
				return (int)(base.GetValue(ScaleSizeDim2Property));
			}
			set
			{ 
				base.SetValue(ScaleSizeDim2Property, value);
			}
		}

		private static void OnScaleSizeDim2Changed(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces legend = (LegendBoxSurfaces)target;

			int value = (int)e.NewValue;

			// setting requested values of scale size
			if(legend.m_iScaleSizeDim2 == value) return;
			legend.m_iScaleSizeDim2 = value;

			legend.SetProperty(0);
		}



        /// <summary>
		/// Scale border color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale border color. This is a dependency property."),  TDC1(typeof(System.Windows.Media.Color),"Black")]
		public System.Windows.Media.Color ScaleBorderColor
		{ 
			get
			{
				return (System.Windows.Media.Color)(base.GetValue(ScaleBorderColorProperty));
			}
			set
			{ 
				base.SetValue(ScaleBorderColorProperty, value);
			}
		}
		private void SetColor(Color value)
		{
			m_scaleBorderColorUI = value;
			// Every color change goes through here so the WPF color and the chart color never
			// differ.
			m_scaleBorderColor = m_scaleBorderColorUI.ToColorRD();
		}
		[System.Runtime.Serialization.OnDeserialized()]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The chart color is not serialized, so it is rebuilt from the restored WPF color.
			SetColor(m_scaleBorderColorUI);
		}

		private static void OnScaleBorderColorChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces legend = (LegendBoxSurfaces)target;

			System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;

			// Skips the notification when the value equals the stored color, as happens when
			// SetCurrentDefaultValues seeds the property.
			if(legend.m_scaleBorderColorUI == value) return;
			legend.SetColor(value);

			// Only the color changed, so a color notification is sent instead of a size change.
			legend.SetProperty(0);
		}

		/// <summary>
		/// Scale border width. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale border width. This is a dependency property."),  TDC1(1)]
		public int ScaleBorderWidth
		{ 
			get
			{
				return (int)(base.GetValue(ScaleBorderWidthProperty));
			}
			set
			{ 
				base.SetValue(ScaleBorderWidthProperty, value);
			}
		}

		private static void OnScaleBorderWidthChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces legend = (LegendBoxSurfaces)target;

			int value = (int)e.NewValue;

			if(legend.m_iScaleBorderWidth == value) return;
			legend.m_iScaleBorderWidth = value;

			// A border width change alters the scale's outer size, so a size change is sent.
			legend.SetProperty(0);
		}



        /// <summary>
		/// Scale grid size in pixels. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale grid size in pixels. This is a dependency property.")]
		public SizeDoubleXY SizeGrid
		{ 
			get
			{
				return (SizeDoubleXY)(base.GetValue(SizeGridProperty));
			}
			set
			{ 
				base.SetValue(SizeGridProperty, value);
			}
		}
		private void SetSizeGrid(SizeDoubleXY value)
		{
			// The old grid is disposed only when a different object replaces it, so setting the
			// same instance again does not dispose the live one.
			if(m_sizeGrid != null && m_sizeGrid != value)
				m_sizeGrid.Dispose();

			m_sizeGrid = value;
			// A null value is never kept; it falls back to a new default 4 by 4 grid, which sets
			// the property again.
			if(m_sizeGrid != null)			
				m_sizeGrid.SetNewParent(this);
			else
    			SetDefaultSizeGrid();
		}

		private static void OnSizeGridChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces legend = (LegendBoxSurfaces)target;

			SizeDoubleXY value = (SizeDoubleXY)e.NewValue;

			// Reference comparison: a different object with equal sizes still replaces and
			// disposes the old one.
			if(legend.m_sizeGrid == value) return;
			legend.SetSizeGrid(value);

			legend.SetProperty(0);
		}

		/// <summary>
		/// Scale title position. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale title position. This is a dependency property."),  TDC1(SurfaceLegendBoxTitlePosition.Top)]
		public SurfaceLegendBoxTitlePosition TitlePosition
		{ 
			get
			{
				return (SurfaceLegendBoxTitlePosition)(base.GetValue(TitlePositionProperty));
			}
			set
			{ 
				base.SetValue(TitlePositionProperty, value);
			}
		}


		private static void OnTitlePositionChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces legend = (LegendBoxSurfaces)target;

			SurfaceLegendBoxTitlePosition value = (SurfaceLegendBoxTitlePosition)e.NewValue;

			if(legend.m_surfaceScaleTitlePosition == value) return;
			legend.m_surfaceScaleTitlePosition = value;

			// Moving the title changes the layout, so it is reported as a size change, not a
			// redraw only.
			legend.SetProperty(0);
		}

		/// <summary>
		/// Show/hide scale. This is a dependency property.
		/// </summary>
		[Description("Show/hide scale. This is a dependency property."),  TDC1(true)]
		public bool Visible
		{ 
			get
			{
				return (bool)(base.GetValue(VisibleProperty));
			}
			set
			{ 
				base.SetValue(VisibleProperty, value);
			}
		}

		private static void OnVisibleChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces legend = (LegendBoxSurfaces)target;

			bool value = (bool)e.NewValue;

			if(legend.m_bVisible == value) return;
			legend.m_bVisible = value;

			// Hiding or showing the scale changes the space it takes, so a size change is sent.
			legend.SetProperty(0);
		}
		#endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // m_sizeGrid is always set by the constructor and never left null by SetSizeGrid,
                // so it is disposed directly here.
                m_sizeGrid.Dispose();
            }
            m_sizeGrid = null;

            base.Dispose(disposing);
        }
        public override string ToString()
		{
			return "";
		}
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning builds the copy through the default constructor, so it starts with
			// the default grid and color.
			return new LegendBoxSurfaces();
		}
	}
}
