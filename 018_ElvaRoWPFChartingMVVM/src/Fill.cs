// Fill: the bindable WPF form (dependency properties, WPF Color); the callers set its dependency properties
// (SetCurrentValue(Fill.ColorProperty, ...)) and read m_ddFill/m_ddStencil.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Fill class that can be applied to a rectangle.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Fill class that can be applied to a rectangle.")]
	public class Fill : ChartNode
	{
		#region Dependency properties
		/// <summary> Fill style dependency property. </summary>
		public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(RectFillStyle), typeof(Fill), new PropertyMetadata(RectFillStyle.ColorOnly, OnStyleChanged));
		/// <summary> Fill color dependency property. </summary>
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(Fill), new PropertyMetadata(Colors.White, OnColorChanged));
		/// <summary> Gradient color dependency property. </summary>
		public static readonly DependencyProperty GradientColorProperty = DependencyProperty.Register("GradientColor", typeof(Color), typeof(Fill), new PropertyMetadata(Color.FromArgb(255, 140, 140, 140), OnGradientColorChanged));
		/// <summary> Gradient direction dependency property. </summary>
		public static readonly DependencyProperty GradientDirectionProperty = DependencyProperty.Register("GradientDirection", typeof(double), typeof(Fill), new PropertyMetadata(270.0, OnGradientDirectionChanged));
		/// <summary> Gradient fill type dependency property. </summary>
		public static readonly DependencyProperty GradientFillProperty = DependencyProperty.Register("GradientFill", typeof(GradientFill), typeof(Fill), new PropertyMetadata(GradientFill.Linear, OnGradientFillChanged));
		/// <summary> Bitmap fill dependency property. </summary>
		public static readonly DependencyProperty BitmapProperty = DependencyProperty.Register("Bitmap", typeof(BitmapFill), typeof(Fill), new PropertyMetadata(null, OnBitmapChanged));
		/// <summary> Bitmap smoothing dependency property. </summary>
		public static readonly DependencyProperty BitmapSmoothingProperty = DependencyProperty.Register("BitmapSmoothing", typeof(BitmapSmoothing), typeof(Fill), new PropertyMetadata(BitmapSmoothing.Linear, OnBitmapSmoothingChanged));
		#endregion

		#region Fields
		/// <summary>
		/// Fill defaults: colour-only style, linear gradient, direction 270 degrees.
		/// </summary>
		internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly;
		internal BitmapFill m_bitmapFill = null;
		internal double m_dGradientDirection = 270;
		internal GradientFill m_enumGradientFillType = GradientFill.Linear;
		internal Color m_colorUI;
		internal Color m_colorGradientUI;
		internal BitmapSmoothing m_bitmapSmoothingFilter = BitmapSmoothing.Linear;
		/// <summary> Fill color, rendering form. </summary>
		[NonSerialized] internal ColorRD m_color = ColorRD.White;
		/// <summary> Gradient color, rendering form. </summary>
		[NonSerialized] internal ColorRD m_colorGradient = ColorRD.FromArgb(255, 140, 140, 140);
		/// <summary> Draw data of the fill, built by the chart when the fill is drawn. </summary>
		[NonSerialized] internal DrawData m_ddFill;
		/// <summary> Draw data of the stencil that clips the fill to its shape. </summary>
		[NonSerialized] internal DrawData m_ddStencil;
		#endregion

		/// <summary> Constructor. </summary>
		public Fill()
			: this(null)
		{ }

		/// <summary> Constructor. </summary>
		public Fill(IChartNode owner)
			: base(owner)
		{
			CreateBitmapFill();
			m_colorUI = m_color.ToPlatColor();
			m_colorGradientUI = m_colorGradient.ToPlatColor();
			SetCurrentValue(ColorProperty, m_colorUI);
			SetCurrentValue(GradientColorProperty, m_colorGradientUI);
		}

		#region Disposal
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				FreeDrawData();
				if (m_bitmapFill != null)
					m_bitmapFill.Dispose();
			}
			m_bitmapFill = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Frees the draw data; the chart builds it again when the fill is drawn next.
		/// </summary>
		internal void FreeDrawData()
		{
			if (m_ddFill != null)
			{
				m_ddFill.Dispose();
				m_ddFill = null;
			}
			if (m_ddStencil != null)
			{
				m_ddStencil.Dispose();
				m_ddStencil = null;
			}
		}
		#endregion

		/// <summary>
		/// Builds a new Fill with the same owner, a copy of the bitmap fill, the colours, the gradient
		/// settings and the style (the chart's legend icon and bar fills); null gives null.
		/// </summary>
		internal static Fill Clone(Fill fill, bool shareResources)
		{
			if (null == fill)
			{
				return null;
			}

			Fill returnOb = new Fill(fill.m_owner as IChartNode);
			if (null != fill.m_bitmapFill)
			{
				// The fresh Fill already owns a default BitmapFill, which is disposed before it is
				// replaced.
				returnOb.m_bitmapFill.Dispose();
				returnOb.m_bitmapFill = BitmapFill.Copy(fill.m_bitmapFill, shareResources);
			}

			returnOb.SetColor(fill.m_colorUI);
			returnOb.SetGradientColor(fill.m_colorGradientUI);
			returnOb.m_dGradientDirection = fill.m_dGradientDirection;
			returnOb.m_enumGradientFillType = fill.m_enumGradientFillType;
			returnOb.m_enumStyle = fill.m_enumStyle;
			return returnOb;
		}

		private void CreateBitmapFill()
		{
			if (m_bitmapFill != null)
				m_bitmapFill.Dispose();
			m_bitmapFill = new BitmapFill(this);
			SetCurrentValue(BitmapProperty, m_bitmapFill);
		}

		private void SetColor(Color color)
		{
			m_colorUI = color;
			m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
		}

		private void SetGradientColor(Color color)
		{
			m_colorGradientUI = color;
			m_colorGradient = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorGradientUI);
		}

		/// <summary>
		/// A fill without bitmap fill gets a new one; else the owner is handed on to it.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool returnValue = base.SetSubNodeOwners(ownerNode);
			if (m_bitmapFill == null)
			{
				CreateBitmapFill();
				returnValue = true;
			}
			else
			{
				returnValue |= m_bitmapFill.SetSubNodeOwners(this);
			}
			return returnValue;
		}

		#region Serialization
		[OnDeserialized()]
		private void m_OnDeserializedMethod(StreamingContext notUsed)
		{
			// The rendering colours are not serialized and are rebuilt from the UI colours.
			SetColor(m_colorUI);
			SetGradientColor(m_colorGradientUI);
		}
		#endregion

		public override string ToString()
		{
			return "";
		}

		#region Change callbacks
		internal static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fill fill = (Fill)d;
			RectFillStyle value = (RectFillStyle)e.NewValue;
			if (fill.m_enumStyle == value)
				return;
			fill.m_enumStyle = value;
			fill.InvalidateChart(0);
		}

		internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fill fill = (Fill)d;
			Color value = (Color)e.NewValue;
			if (fill.m_colorUI == value)
				return;
			fill.SetColor(value);
			fill.InvalidateChart(0);
		}

		internal static void OnGradientColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fill fill = (Fill)d;
			Color value = (Color)e.NewValue;
			if (fill.m_colorGradientUI == value)
				return;
			fill.SetGradientColor(value);
			fill.InvalidateChart(0);
		}

		internal static void OnGradientDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fill fill = (Fill)d;
			double value = (double)e.NewValue;
			if (fill.m_dGradientDirection == value)
				return;
			// Stored as given, with no range limit.
			fill.m_dGradientDirection = value;
			fill.InvalidateChart(0);
		}

		internal static void OnGradientFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fill fill = (Fill)d;
			GradientFill value = (GradientFill)e.NewValue;
			if (fill.m_enumGradientFillType == value)
				return;
			fill.m_enumGradientFillType = value;
			fill.InvalidateChart(0);
		}

		internal static void OnBitmapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fill fill = (Fill)d;
			BitmapFill value = (BitmapFill)e.NewValue;
			if (fill.m_bitmapFill == value)
				return;
			if (fill.m_bitmapFill != null)
				fill.m_bitmapFill.Dispose();
			fill.m_bitmapFill = value;
			if (value != null)
				value.SetSubNodeOwners(fill);
			fill.InvalidateChart(0);
		}

		internal static void OnBitmapSmoothingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fill fill = (Fill)d;
			BitmapSmoothing value = (BitmapSmoothing)e.NewValue;
			if (fill.m_bitmapSmoothingFilter == value)
				return;
			fill.m_bitmapSmoothingFilter = value;
			fill.InvalidateChart(0);
		}
		#endregion

		#region Properties
		/// <summary> Fill style. This is a dependency property. </summary>
		[Description("Fill style. This is a dependency property.")]
		public RectFillStyle Style
		{
			get { return (RectFillStyle)GetValue(StyleProperty); }
			set { SetValue(StyleProperty, value); }
		}

		/// <summary> Fill color. This is a dependency property. </summary>
		[Description("Fill color. This is a dependency property.")]
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		/// <summary> Gradient color. This is a dependency property. </summary>
		[Description("Gradient color. This is a dependency property.")]
		public Color GradientColor
		{
			get { return (Color)GetValue(GradientColorProperty); }
			set { SetValue(GradientColorProperty, value); }
		}

		/// <summary> Gradient direction in degrees, angle increases counterclockwise. This is a dependency property. </summary>
		[Description("Gradient direction in degrees, angle increases counterclockwise. This is a dependency property.")]
		public double GradientDirection
		{
			get { return (double)GetValue(GradientDirectionProperty); }
			set { SetValue(GradientDirectionProperty, value); }
		}

		/// <summary> Gradient fill type. This is a dependency property. </summary>
		[Description("Gradient fill type. This is a dependency property.")]
		public GradientFill GradientFill
		{
			get { return (GradientFill)GetValue(GradientFillProperty); }
			set { SetValue(GradientFillProperty, value); }
		}

		/// <summary> Bitmap fill options. This is a dependency property. </summary>
		[Description("Bitmap fill options. This is a dependency property.")]
		public BitmapFill Bitmap
		{
			get { return (BitmapFill)GetValue(BitmapProperty); }
			set { SetValue(BitmapProperty, value); }
		}

		/// <summary> Bitmap smoothing. This is a dependency property. </summary>
		[Description("Bitmap smoothing. This is a dependency property.")]
		public BitmapSmoothing BitmapSmoothing
		{
			get { return (BitmapSmoothing)GetValue(BitmapSmoothingProperty); }
			set { SetValue(BitmapSmoothingProperty, value); }
		}
		#endregion

		protected override Freezable CreateInstanceCore()
		{
			return new Fill();
		}
	}
}
