// MarkerSymbolData. Its UI colours are System.Drawing.Color, from ColorRD through ChartExtensions.ToColor.
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using System.Security.Permissions;
using System.Windows.Controls;
using Color = System.Drawing.Color;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Class which holds all marker and curve symbol information.
	/// </summary>
	internal class MarkerSymbolData
	{
		/// <summary>
		/// The UI colors are converted from the default field colors. The other constructors leave
		/// them and the border and tint UI colors at their default values.
		/// </summary>
		public MarkerSymbolData()
		{
			m_color1UI = m_color1.ToColor();
			m_color2UI = m_color2.ToColor();
			m_color3UI = m_color3.ToColor();
		}

		/// <summary>
		/// Values are stored as given, without range checks. The UI color copies are not filled in
		/// here.
		/// </summary>
		public MarkerSymbolData(double width, double height, ColorRD color1, ColorRD color2, ColorRD color3, double angle, Direction direction, GradientFillPoint gradientFillPoint,
			double borderWidth, ColorRD colorBorder, ElvaRo.WinForms.Charting.Shape shape,
			IBitmapData image, int alphaLevel, ColorRD colorBitmapTint, bool useImageSize, bool useAA, double bodyThickness)
		{
			m_dWidth = width;
			m_dHeight = height;
			m_color1 = color1;
			m_color2 = color2;
			m_color3 = color3;
			m_dAngle = angle;
			m_enumLinearGradientDirection = direction;
			m_enumGradientFill = gradientFillPoint;
			m_dBorderWidth = borderWidth;
			m_colorBorder = colorBorder;
			m_enumShape = shape;
			m_bitmapImage = image;
			m_iBitmapAlphaLevel = alphaLevel;
			m_colorBitmapImageTint = colorBitmapTint;
			m_bUseImageSize = useImageSize;
			m_bAntialiasing = useAA;
			m_dBodyThickness = bodyThickness;
		}

		/// <summary>
		/// Only the listed values are set; every other field keeps its initializer default.
		/// </summary>
		public MarkerSymbolData(ColorRD color1, GradientFillPoint gradientFillPoint, Shape shape, double width, double height)
		{
			m_color1 = color1;
			m_enumGradientFill = gradientFillPoint;
			m_enumShape = shape;
			m_dWidth = width;
			m_dHeight = height;
		}

		internal Color m_color1UI;
		internal Color m_color2UI;
		internal Color m_color3UI;
		/// <summary>
		/// The ColorRD fields and the bitmap are marked NonSerialized, while the converted UI
		/// colors are not.
		/// </summary>
		[NonSerialized()]
		internal ColorRD m_color1 = ColorRD.White;
		[NonSerialized()]
		internal ColorRD m_color2 = ColorRD.Gray;
		[NonSerialized()]
		internal ColorRD m_color3 = ColorRD.Black;
		internal double m_dWidth = 5;
		internal double m_dHeight = 5;
		internal double m_dAngle = 0;
		internal Direction m_enumLinearGradientDirection = Direction.Down;
		internal GradientFillPoint m_enumGradientFill = GradientFillPoint.Edge;
		internal double m_dBorderWidth = 0;
		[NonSerialized()]
		internal ColorRD m_colorBorder = ColorRD.FromArgb(128, ColorRD.Black);
		internal Color m_colorBorderUI;
		internal Shape m_enumShape = Shape.Rectangle;
		[NonSerialized()]
		internal IBitmapData m_bitmapImage = null;
		internal int m_iBitmapAlphaLevel = 255;
		[NonSerialized()]
		internal ColorRD m_colorBitmapImageTint = ColorRD.White;
		internal Color m_colorBitmapImageTintUI;
		internal bool m_bUseImageSize = true;
		internal int m_iBitmapImageWidth = 0;
		internal int m_iBitmapImageHeight = 0;
		internal bool m_bAntialiasing = true;
		internal double m_dBodyThickness = 1.0;
	}
}
