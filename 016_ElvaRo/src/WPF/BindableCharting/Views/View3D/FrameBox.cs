/*
 * Holds the settings of the frame box drawn around the 3D area: a line color and a style that is
 * either Off or AllEdges. Each dependency property's change callback copies the new value into a
 * private backing field. That field's setter calls SettingsChanged only when the value really
 * changes. The CLR getters read those fields back rather than the dependency property store, and
 * CreateInstanceCore copies both fields into a new instance.
 */
using System;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.TypeConverters;

using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	#region class FrameBox
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Framebox that shows the 3D area we're focusing, as addition to walls. ")]
	public class FrameBox : UiSettings
	{
		private int m_iLineColorInt = ColorRD.White.ToArgb();
		/// <summary>
		/// The color is kept as a packed ARGB integer. This setter is the path that raises
		/// SettingsChanged for the color, and only when the integer differs, so assigning the same
		/// color twice stays silent.
		/// </summary>
		internal int m_iLineColor { get { return m_iLineColorInt; } private set { if (m_iLineColor != value) { m_iLineColorInt = value; SettingsChanged(); } } }

		private FrameBoxStyle m_eStyleInt;

		internal FrameBoxStyle m_eStyle { get { return m_eStyleInt; } private set { if (m_eStyleInt != value) { m_eStyleInt = value; SettingsChanged(); } } }

		private const FrameBoxStyle m_eStyleDefault = FrameBoxStyle.Off;
		
		public FrameBox()
			: base()
		{
			Construct();
		}

		private void Construct()
		{
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }

		#region enum FrameBoxStyle
		public enum FrameBoxStyle
		{
			[Description("No frame")]
			Off,
			[Description("Transparent frame")]
			AllEdges
		}
		#endregion

		#region LineColor
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(FrameBox), new PropertyMetadata(Colors.White, LineColorChanged));
		
		private static void LineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FrameBox t = d as FrameBox;
			// Converts the WPF color to the ARGB integer kept in m_iLineColor, so the comparison
			// in its setter works on integers.
			int iNewColor = ((Color)e.NewValue).ToArgb();
			t.m_iLineColor = iNewColor;
		}

		[Description("Color of the FrameBox line color. ")]
		public System.Windows.Media.Color LineColor
		{
			get
			{
                // Rebuilds the WPF color from the stored integer through ColorRD, so the getter
                // reflects the backing field, which starts as white.
                ColorRD color = new ColorRD(this.m_iLineColor);
			    return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
			}
			set { SetValue(LineColorProperty, value); }
		}
		#endregion

		#region Style

		public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style",
		   typeof(FrameBoxStyle), typeof(FrameBox),
		   new PropertyMetadata(FrameBoxStyle.Off, StyleChanged));
		
		private static void StyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FrameBox t = d as FrameBox;
			FrameBoxStyle eNewStyle = (FrameBoxStyle)e.NewValue;
			t.m_eStyle = eNewStyle;
		}

		[Description("Style that defines how the FrameBox is presented. ")]
		public FrameBoxStyle Style
		{
			get { return this.m_eStyle; }
			set { SetValue(StyleProperty, value); }
		}
		#endregion

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// The initializer runs the private setters on the new instance, so SettingsChanged
			// fires there whenever a copied value differs from its defaults of Off and white.
			FrameBox colorFill = new FrameBox()
			{
				m_eStyle = m_eStyle,
				m_iLineColor = m_iLineColor
			};
			return colorFill;
		}
	}
	#endregion
}
