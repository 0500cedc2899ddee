/*
 * Holds zoom and pan settings for round views as WPF dependency properties. Each property's change
 * callback copies the new value into an internal field, so view code can read it directly without
 * going through GetValue. Changing ZoomPadding also asks the owning view to recompute its margins,
 * but only when that owner is a ViewRoundBase. After deserialization, the padding is reset to the
 * shared default of 30 on every side.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.Reflection.Emit;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
	#region ZoomPanOptionsRound

	/// <summary>
	/// Zoom, pan options for Smith -and Polar views
	/// </summary>
	[Serializable]
	[Description("Zoom, pan options for Smith -and Polar views")]
	public class ZoomPanOptionsRound : ZoomPanOptionsBase
	{
		#region Nonserialized fields -----
		/// <summary>
		/// Shared default padding of 30 on all four sides. It is used both by the instance field
		/// initializer and by the ZoomPadding metadata. Static initializers run in textual order,
		/// so this field must stay above ZoomPaddingProperty. If it moved below, the registered
		/// default would be an all-zero Thickness.
		/// </summary>
		[NonSerialized]
		private static System.Windows.Thickness DefThickness5 = new System.Windows.Thickness(30);

		/// <summary>
		/// Mirror of the ZoomPadding dependency property. The property getter returns it, and the
		/// Smith view reads it directly when it builds the zoom pad area and answers
		/// GetZoomPadding.
		/// </summary>
		internal System.Windows.Thickness m_ppZoomPadding = DefThickness5;


		#endregion

		#region Serialized fields
		/// <summary>
		/// Mirror of WheelZoomingEnabled. It starts at true to match the registered default, so the
		/// two agree before any change callback has run.
		/// </summary>
		internal bool m_mouseWheelZooming = true;
		/// <summary>
		/// Mirror of RightToLeftZoomAction. It starts at ZoomToLabelsArea to match the registered
		/// default.
		/// </summary>
		internal ElvaRo.WPF.ChartingMVVM.RightToLeftZoomActionRound m_rightToLeftZoomAction = ElvaRo.WPF.ChartingMVVM.RightToLeftZoomActionRound.ZoomToLabelsArea;

		#endregion

		#region Construction -----
		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptionsRound() : base() { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owning 2D View</param>
		[Description("Constructor.")]
		public ZoomPanOptionsRound(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase owner) : base(owner)
		{
		}
		#endregion

		#region Internal methods -----

		/// <summary>
		/// Set sub node owners.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool SetSubNodeOwners(IChartNodeInt element)
		{
			// Adds no sub nodes of its own, so the base result is returned unchanged.
			return base.SetSubNodeOwners(element);
		}

		#endregion

		#region Disposing
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region Deserialization fixes
		/// <summary>
		/// Runs once the object has been deserialized. It reassigns the shared default and then
		/// overwrites this instance's padding with it, so any padding value present before this
		/// point is replaced by 30 on every side.
		/// </summary>
		[OnDeserialized()]
		void OnDeserializedMethod(StreamingContext context)
		{
			DefThickness5 = new System.Windows.Thickness(30);
			m_ppZoomPadding = ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.DefThickness5;
		}
		#endregion

		#region DependencyProperty operations -----
		#region MouseWheelZooming
		#region Properties
		/// <summary>
		/// Gets or sets if user interactive device wheel zooming is allowed. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if user interactive device wheel zooming is allowed. This is a dependency property.")]
		public bool WheelZoomingEnabled
		{
			get { return (bool)GetValue(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.WheelZoomingEnabledProperty); }
			set { SetValue(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.WheelZoomingEnabledProperty, value); }
		}
		/// <summary>
		/// Identifies mouse wheel zooming dependency property.
		/// </summary>
		public static readonly DependencyProperty WheelZoomingEnabledProperty =
			DependencyProperty.Register("WheelZoomingEnabled", typeof(bool), typeof(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound),
				new System.Windows.PropertyMetadata(true, new PropertyChangedCallback(WheelZoomingEnabledPropertyChanged)));
		#endregion

		#region Eventhandlers
		/// <summary>
		/// Keeps m_mouseWheelZooming in step with the dependency property. WPF calls this only when
		/// the effective value actually changes.
		/// </summary>
		internal static void WheelZoomingEnabledPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound _this = (ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound)o;
			_this.m_mouseWheelZooming = (bool)args.NewValue;
		}
		#endregion
		#endregion

		#region RightToLeftZoomToWorldLabels
		#region Properties
		/// <summary>
		/// Gets or sets right-to-left zoom action. This is a dependency property.
		/// </summary>
		[Description("Gets or sets right-to-left zoom action. This is a dependency property.")]
		public RightToLeftZoomActionRound RightToLeftZoomAction
		{
			get { return (RightToLeftZoomActionRound)GetValue(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.RightToLeftZoomActionProperty); }
			set { SetValue(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.RightToLeftZoomActionProperty, value); }
		}
		/// <summary>
		/// Identifies the RightToLeftZoomAction dependency property.
		/// </summary>
		public static readonly DependencyProperty RightToLeftZoomActionProperty =
			DependencyProperty.Register("RightToLeftZoomAction", typeof(RightToLeftZoomActionRound), typeof(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound),
				new System.Windows.PropertyMetadata(RightToLeftZoomActionRound.ZoomToLabelsArea, new PropertyChangedCallback(RightToLeftZoomActionPropertyChanged)));
		#endregion

		#region Eventhandlers
		/// <summary>
		/// Keeps m_rightToLeftZoomAction in step with the dependency property value.
		/// </summary>
		internal static void RightToLeftZoomActionPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound _this = (ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound)o;
			_this.m_rightToLeftZoomAction = (RightToLeftZoomActionRound)args.NewValue;
		}
		#endregion
		#endregion

		#region ZoomPadding
		#region Properties
		/// <summary>
		/// Padding affecting zooming operations. The space left between the zoom area and the margins.
		/// </summary>
		[Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
		public System.Windows.Thickness ZoomPadding
		{
			// Returns the mirrored field rather than GetValue. The field changes only through
			// ZoomPaddingPropertyChanged, and setting an equal Thickness raises no callback, so
			// both sides stay equal.
			get { return m_ppZoomPadding; }
			set { SetValue(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.ZoomPaddingProperty, value); }
		}
		/// <summary>
		/// Identifies the zoom padding dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomPaddingProperty =
			DependencyProperty.Register("ZoomPadding", typeof(System.Windows.Thickness), typeof(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound),
				new System.Windows.PropertyMetadata(DefThickness5, new PropertyChangedCallback(ZoomPaddingPropertyChanged)));
		#endregion

		#region Eventhandlers
		private static void ZoomPaddingPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound _this = (ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound)o;
			_this.m_ppZoomPadding = (System.Windows.Thickness)args.NewValue;
			// Only a ViewRoundBase owner is told to recalculate its margins. With no owner, or an
			// owner of another type, just the field is updated.
			if (_this.m_owner is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase)
			{
				(_this.m_owner as ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase).MarginChangeByClipping();
			}
		}
		#endregion
		#endregion

		#region RectangleZoomAboutOrigin
		#region Properties
		/// <summary>
		/// Gets or sets if enable zooming around axis values defined in axes ZoomOrigin property.
		/// </summary>
		[Description("Gets or sets if enable zooming around axis values defined in axes ZoomOrigin property.")]
		public bool RectangleZoomAboutOrigin
		{
			get { return (bool)GetValue(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.RectangleZoomAboutOriginProperty); }
			set { SetValue(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.RectangleZoomAboutOriginProperty, value); }
		}
		/// <summary>
		/// Identifies the RectangleZoomAboutOrigin dependency property.
		/// </summary>
		public static readonly DependencyProperty RectangleZoomAboutOriginProperty =
			DependencyProperty.Register("RectangleZoomAboutOrigin", typeof(bool), typeof(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound),
				new System.Windows.PropertyMetadata(false, new PropertyChangedCallback(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound.RectangleZoomAboutOriginPropertyChanged)));
		#endregion

		#region Eventhandlers
		internal static void RectangleZoomAboutOriginPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound _this = (ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound)o;
			// Writes a field that this class does not declare; it is inherited through
			// ZoomPanOptionsBase.
			_this.m_bRectangleZoomAboutOrigin = (bool)args.NewValue;
		}
		#endregion
		#endregion
		#endregion
	}
	#endregion
}
