/*
 * Holds the shadow settings for a chart text (drop color, contrast color, style and drop offset)
 * as dependency properties, each mirrored into internal fields that the rendering code reads.
 * Every change callback compares the new value with its mirror and, on a real change, updates the
 * mirror (turning WPF colors into ColorRD) and invalidates the chart. CreateShadowTexts uses those
 * mirrors to turn one text draw item into its shadow copies. The constructor and the
 * deserialization hook keep the mirrors and the property values in step. The offset object is
 * owned by this node and is disposed when it is replaced or when the node is disposed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// TextShadow class shows a shadow behind it's master text.
	/// </summary>
	[Serializable]
	[Description("TextShadow class shows a shadow behind it's master text.")]
	public class TextShadow : ChartNode
	{
		#region Public properties

		#region DropColor

		/// <summary>
		/// Identifies the DropColor dependency property.
		/// </summary>
		public static readonly DependencyProperty DropColorProperty
			= DependencyProperty.Register(
				"DropColor",
				typeof(System.Windows.Media.Color),
				typeof(TextShadow),
				new PropertyMetadata(System.Windows.Media.Color.FromArgb(160, 0, 0, 0),
					new PropertyChangedCallback(OnDropColorPropertyChanged)));

		/// <summary>
		/// Gets or sets color.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets color. This is a dependency property.")]
		public System.Windows.Media.Color DropColor
		{
			get
			{
				return (System.Windows.Media.Color)this.GetValue(DropColorProperty);
			}
			set
			{
				this.SetValue(DropColorProperty, value);
			}
		}

		/// <summary>
		/// Called when the DropColor property value changes.
		/// </summary>
		internal static void OnDropColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow cs = (TextShadow)d;
			System.Windows.Media.Color c = (System.Windows.Media.Color)e.NewValue;
			// The check is against the mirrored field, not e.OldValue, so pushing the color the
			// node already holds returns here without invalidating the chart.
			if (cs.m_colorUI == c)
			{
				return;
			}

			// The mirrors are updated before the chart is invalidated, so they already hold the
			// new color by then.
			cs.OnDropColorPropertyChanged_Raw(c);
			cs.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Only the WPF color m_colorUI is serialized; this ColorRD twin is rebuilt from it in
		/// OnDeserializedRestoreColors.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color
			= ColorRD.FromArgb(160, ColorRD.Black);

		internal System.Windows.Media.Color m_colorUI;
		/// <summary>
		/// Keeps the WPF color and its ColorRD form in step; the change callback and the
		/// deserialization hook both rely on it.
		/// </summary>
		private void OnDropColorPropertyChanged_Raw(System.Windows.Media.Color c)
		{
			m_colorUI = c;
			m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
		}

		#endregion

		#region ContrastColor

		/// <summary>
		/// Identifies the ContrastColor dependency property.
		/// </summary>
		public static readonly DependencyProperty ContrastColorProperty
			= DependencyProperty.Register(
				"ContrastColor",
				typeof(System.Windows.Media.Color),
				typeof(TextShadow),
				new PropertyMetadata(System.Windows.Media.Color.FromArgb(160, 255, 255, 255),
					new PropertyChangedCallback(OnContrastColorPropertyChanged)));

		/// <summary>
		/// Gets or sets high-contrast shadow color.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets high-contrast shadow color. This is a dependency property.")]
		public System.Windows.Media.Color ContrastColor
		{
			get
			{
				return (System.Windows.Media.Color)this.GetValue(ContrastColorProperty);
			}
			set
			{
				this.SetValue(ContrastColorProperty, value);
			}
		}

		/// <summary>
		/// Called when the ContrastColor property value changes.
		/// </summary>
		internal static void OnContrastColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow cs = (TextShadow)d;
			System.Windows.Media.Color c = (System.Windows.Media.Color)e.NewValue;
			if (cs.m_contrastColorUI == c)
			{
				return;
			}

			cs.OnContrastColorPropertyChanged_Raw(c);
			cs.InvalidateChart(0u, null);
		}

		/// <summary>
		/// The field starts at alpha 100 white, while the property metadata says alpha 160 white.
		/// The constructor pushes the field's value into the property, so a new instance starts at
		/// alpha 100.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_contrastColor
			= ColorRD.FromArgb(100, ColorRD.White);

		internal System.Windows.Media.Color m_contrastColorUI;
		private void OnContrastColorPropertyChanged_Raw(System.Windows.Media.Color c)
		{
			m_contrastColorUI = c;
			m_contrastColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_contrastColorUI);
		}

		#endregion

		#region Style

		/// <summary>
		/// Identifies the Style dependency property.
		/// </summary>
		public static readonly DependencyProperty StyleProperty
			= DependencyProperty.Register(
				"Style",
				typeof(TextShadowStyle),
				typeof(TextShadow),
				new PropertyMetadata(TextShadowStyle.DropShadow,
					new PropertyChangedCallback(OnStylePropertyChanged)));

		/// <summary>
		/// Gets or sets text shadow style.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets text shadow style. This is a dependency property.")]
		public TextShadowStyle Style
		{
			get
			{
				return (TextShadowStyle)this.GetValue(StyleProperty);
			}
			set
			{
				this.SetValue(StyleProperty, value);
			}
		}

		/// <summary>
		/// Called when the Style property value changes.
		/// </summary>
		internal static void OnStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow cs = (TextShadow)d;
			TextShadowStyle s = (TextShadowStyle)e.NewValue;
			// Style has no separate WPF mirror; the enum value is stored and compared directly.
			if (cs.m_style == s)
			{
				return;
			}
			cs.m_style = s;
			cs.InvalidateChart(0u, null);
		}

		internal TextShadowStyle m_style = TextShadowStyle.DropShadow;

		#endregion

		#region DropOffset

		/// <summary>
		/// Owned by this node and never left null while the node is live, because a null assignment
		/// is replaced by a fresh (1, 1) offset. The property metadata default is null, and the
		/// constructor overrides it.
		/// </summary>
		internal PointIntXY m_offset;

		/// <summary>
		/// Identifies the DropOffset dependency property.
		/// </summary>
		public static readonly DependencyProperty DropOffsetProperty
			= DependencyProperty.Register(
				"DropOffset",
				typeof(PointIntXY), typeof(TextShadow),
				new PropertyMetadata(null,
					new PropertyChangedCallback(OnDropOffsetPropertyChanged)));

		/// <summary>
		/// Gets or sets drop-shadow offset from the object.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets drop-shadow offset from the object. This is a dependency property.")]
		public PointIntXY DropOffset
		{
			get
			{
				return (PointIntXY)this.GetValue(DropOffsetProperty);
			}
			set
			{
				this.SetValue(DropOffsetProperty, value);
			}
		}

		/// <summary>
		/// Called when the DropOffset property value changes.
		/// </summary>
		internal static void OnDropOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow cs = (TextShadow)d;
			PointIntXY p = (PointIntXY)e.NewValue;
			// Returns early when the held offset comes back, for example from the SetCurrentValue
			// in ResetDropOffset, so nothing is disposed or invalidated.
			if (p == cs.m_offset)
			{
				return;
			}

			cs.OnDropOffsetPropertyChanged_Raw(p);
			cs.InvalidateChart(0u, null);
		}

		private void OnDropOffsetPropertyChanged_Raw(PointIntXY p)
		{
			if (m_offset != null)
			{
				// The old offset is disposed only when a different object replaces it, so
				// reassigning the current one does not dispose the object that stays in use.
				if (m_offset != p)
				{
					m_offset.Dispose();
				}
			}

			m_offset = p;
			if (m_offset != null)
			{
				// The new offset gets this node as its owner, as SetSubNodeOwners does on later
				// owner changes.
				m_offset.SetSubNodeOwners(this);
			}
			else
			{
				// At this point m_offset is null, so the reset creates a fresh (1, 1) offset
				// without disposing anything.
				ResetDropOffset();
			}
		}

		#endregion

		#endregion Public properties

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ElvaRo.WPF.ChartingMVVM.TextShadow"/> class.
		/// </summary>
		public TextShadow()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ElvaRo.WPF.ChartingMVVM.TextShadow"/> class.
		/// </summary>
		/// <param name="owner">Owner of the instance.</param>
		public TextShadow(IChartNode owner)
			: base(owner)
		{
			// The offset is set up first. Then the ColorRD defaults are turned into WPF colors and
			// pushed into the properties with SetCurrentValue, which changes the value without
			// replacing a local value or binding.
			ResetDropOffset();
			m_colorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color);
			m_contrastColorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_contrastColor);
			this.SetCurrentValue(DropColorProperty, m_colorUI);
			this.SetCurrentValue(ContrastColorProperty, m_contrastColorUI);
		}

		private void ResetDropOffset()
		{
			if (m_offset != null)
			{
				m_offset.Dispose();
			}

			m_offset = new PointIntXY(this, 1, 1);
			// This SetCurrentValue fires the change callback with the same object, which returns
			// at the equality check.
			this.SetCurrentValue(DropOffsetProperty, m_offset);
		}

		/// <summary>
		/// Called when chart node is being disposed.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_offset != null)
				{
					m_offset.Dispose();
				}
			}

			// Cleared on both paths, but disposed only when disposing is true.
			m_offset = null;

			base.Dispose(disposing);
		}

		#endregion Construction

		#region QR and serialization

		#region Native routines

		/// <summary>
		/// Each shadow copies the text's string, font, alignment, angle and measured rectangle
		/// (passed by ref); only the location and color differ. title is null when the related
		/// object is not a TitleBase. Example: a DropShadow text at (100, 50) with offset (1, 1)
		/// gives one shadow at (101, 51) in m_color.
		/// </summary>
		internal BatchTextDrawItem[] CreateShadowTexts(BatchTextDrawItem text)
		{
			ElvaRo.WPF.ChartingMVVM.Titles.TitleBase title = text.m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase;
			BatchTextDrawItem[] shadows;
			if (m_style == TextShadowStyle.DropShadow)
			{
				shadows = new BatchTextDrawItem[1];
				shadows[0] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X + m_offset.m_iX, text.m_pnLocation.Y + m_offset.m_iY), text.m_font, m_color,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
			}
			else if (m_style == TextShadowStyle.HighContrast)
			{
				// HighContrast puts eight copies in m_contrastColor one pixel away in every
				// direction, around (x, y): the four diagonals, then left and right, then up and
				// down. This outlines the text regardless of DropOffset.
				shadows = new BatchTextDrawItem[8];
				shadows[0] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X + 1, text.m_pnLocation.Y + 1), text.m_font, m_contrastColor,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
				shadows[1] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X - 1, text.m_pnLocation.Y + 1), text.m_font, m_contrastColor,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
				shadows[2] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X + 1, text.m_pnLocation.Y - 1), text.m_font, m_contrastColor,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
				shadows[3] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X - 1, text.m_pnLocation.Y - 1), text.m_font, m_contrastColor,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
				shadows[4] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X + 1, text.m_pnLocation.Y), text.m_font, m_contrastColor,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
				shadows[5] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X - 1, text.m_pnLocation.Y), text.m_font, m_contrastColor,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
				shadows[6] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X, text.m_pnLocation.Y + 1), text.m_font, m_contrastColor,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
				shadows[7] = new BatchTextDrawItem(text, title, text.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(text.m_pnLocation.X, text.m_pnLocation.Y - 1), text.m_font, m_contrastColor,
									text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_dAngle, ref text.m_rectFTextMeasured);
			}
			else
			{
				// Any other style gives an empty array rather than null, so callers can always
				// loop over the result.
				shadows = new BatchTextDrawItem[0];
			}
			return shadows;
		}

		#endregion

		/// <summary>
		/// Called after instance has been deserialized. 
		/// </summary>
		/// <param name="c">Streaming context.</param>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedRestoreColors(System.Runtime.Serialization.StreamingContext c)
		{
			// Rebuilds the NonSerialized ColorRD fields from the serialized WPF colors, which the
			// change callbacks would otherwise update.
			OnDropColorPropertyChanged_Raw(m_colorUI);
			OnContrastColorPropertyChanged_Raw(m_contrastColorUI);
		}
		#endregion QR and serialization

		#region ChartNode methods

		internal override bool SetSubNodeOwners(IChartNodeInt pcnOwner)
		{
			// The base result is combined by OR with the offset's result, so the method reports a
			// change if either part changed.
			bool modified = base.SetSubNodeOwners(pcnOwner);

			if (m_offset != null)
			{
				modified |= m_offset.SetSubNodeOwners(this);
			}

			return modified;
		}

		/// <summary>
		/// Gets string that represents the current object.
		/// </summary>
		/// <returns>The string represents the current object.</returns>
		public override string ToString()
		{
			// Always returns an empty string, whatever the settings.
			return "";
		}

		#endregion

		#region Freezable Members

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <returns>A new instance.</returns>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// The parameterless constructor gives an ownerless instance with default offset and
			// colors.
			return new TextShadow();
		}
		#endregion
	}
}
