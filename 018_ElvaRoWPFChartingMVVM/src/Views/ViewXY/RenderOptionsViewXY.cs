using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// View rendering options.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("View rendering options.")]
	public class RenderOptionsViewXY : ChartNode
    {
		#region ctor/dtor
		/// <summary>
        /// Initializes new instance of RenderOptionsViewXY class
		/// </summary>
        public RenderOptionsViewXY()
		{

		}

		/// <summary>
        /// Initializes new instance of RenderOptionsViewXY class with given owner.
		/// </summary>
		/// <param name="owner">The owner object</param>
        public RenderOptionsViewXY(IChartNode owner)
			: base(owner)
		{
		}

		/// <summary>
        /// Disposes RenderOptionsViewXY
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region Description in Property grid
		/// <summary>
		/// Gets the text to display in the property grid for this object.
		/// </summary>
		/// <returns>The text to display in the property grid for this object.</returns>
		public override string ToString()
		{
			// An empty string keeps the property grid from showing a summary for this options
			// object.
			return "";
		}
		#endregion

		#region Property: GDILineSeriesCompression
		/// <summary>
		/// Gets or sets if compress GDI line series data. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if compress GDI line series data. This is a dependency property.")]
		[DefaultValue(true)]
		public bool GDILineSeriesCompression
		{
			get
			{
				return (bool)GetValue(GDILineSeriesCompressionProperty);
			}
			set
			{
				SetValue(GDILineSeriesCompressionProperty, value);
			}
		}

		/// <summary>
		/// The callback compares against the cached field, not the old property value, so the field
		/// and the property default must start out equal.
		/// </summary>
		public static readonly DependencyProperty GDILineSeriesCompressionProperty = DependencyProperty.Register("GDILineSeriesCompression", typeof(bool), typeof(RenderOptionsViewXY), new PropertyMetadata(true, new PropertyChangedCallback(OnGDILineSeriesCompressionChanged)));
		internal bool m_bGDILineSeriesCompression = true;
        internal static void OnGDILineSeriesCompressionChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            RenderOptionsViewXY view = (RenderOptionsViewXY)owner;
			bool newValue = (bool)args.NewValue;
			if (view.m_bGDILineSeriesCompression == newValue)
			{
				return;
			}
			view.m_bGDILineSeriesCompression = newValue;
			// Passes no change flags, only a plain change notification.
			view.InvalidateChart(0, null);
		}
		#endregion

        #region Property: LineSeriesEnhancedAntiAliasing

        /// <summary>
        /// Gets or sets line series enhanced anti-aliasing. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line series enhanced anti-aliasing. This is a dependency property.")]
        [DefaultValue(EnhancedAntiAliasing.Off)]
        public EnhancedAntiAliasing LineSeriesEnhancedAntiAliasing
        {
            get
            {
                return (EnhancedAntiAliasing)GetValue(LineSeriesEnhancedAntiAliasingProperty);
            }
            set
            {
                SetValue(LineSeriesEnhancedAntiAliasingProperty, value);
            }
        }

        /// <summary>
        /// Defaults to Off both in the property metadata and in the cached field.
        /// </summary>
        public static readonly DependencyProperty LineSeriesEnhancedAntiAliasingProperty = DependencyProperty.Register("LineSeriesEnhancedAntiAliasing", typeof(EnhancedAntiAliasing), typeof(RenderOptionsViewXY), new PropertyMetadata(EnhancedAntiAliasing.Off, new PropertyChangedCallback(OnLineSeriesEnhancedAntiAliasingChanged)));
        internal bool m_bGDIRendering;
        internal EnhancedAntiAliasing m_enhancedAA = EnhancedAntiAliasing.Off;

        internal static void OnLineSeriesEnhancedAntiAliasingChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
            RenderOptionsViewXY view = (RenderOptionsViewXY)owner;
            EnhancedAntiAliasing newValue = (EnhancedAntiAliasing)args.NewValue;
            if (view.m_enhancedAA == newValue)
            {
                return;
            }
            view.m_enhancedAA = newValue;
            view.InvalidateChart(0, null);
        }
        #endregion

        #region CreateInstanceCore
        /// <summary>
		/// Creates a new instance of the RenderOptionsViewXY class. 
		/// </summary>
		/// <returns>The new RenderOptionsViewXY.</returns>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a fresh instance of this exact type. It is built without an
			// owner.
			return new RenderOptionsViewXY();
		}
		#endregion
	}
}
