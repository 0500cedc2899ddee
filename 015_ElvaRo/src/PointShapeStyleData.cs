/*
 * Holds the style of a point shape: size, three fill colors, gradient angle, direction and fill
 * point, border, an optional bitmap with alpha and tint, visibility, auto-size and size scale.
 * Each ColorRD color is marked non-serialized and has a System.Windows.Media.Color counterpart
 * field.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using System;
using System.Windows.Media;
 
 
 
class PointShapeStyleData
{
  /// <summary>
  /// Defaults when a constructor does not set them: 5 by 5 size, white, gray and black fills, a
  /// half-transparent black border (alpha 128), a fully opaque bitmap (255), visible, auto-sized,
  /// and scale 1.
  /// </summary>
  internal double m_width = 5.0;
  internal double m_height = 5.0;
  [NonSerialized]
  internal ColorRD m_color1 = ColorRD.White;
  [NonSerialized]
  internal ColorRD m_color2 = ColorRD.Gray;
  [NonSerialized]
  internal ColorRD m_color3 = ColorRD.Black;
  internal System.Windows.Media.Color m_mediaColor1;
  internal System.Windows.Media.Color m_mediaColor2;
  internal System.Windows.Media.Color m_mediaColor3;
  internal double m_dAngle;
  internal Direction m_gradientDirection = Direction.Down;
  internal GradientFillPoint m_gradientFillPoint = GradientFillPoint.Edge;
  internal double m_borderWidth;
  [NonSerialized]
  internal ColorRD m_borderColor = ColorRD.FromArgb((byte) 128, ColorRD.Black);
  internal int m_bitmapAlpha = (int) byte.MaxValue;
  [NonSerialized]
  internal ColorRD m_bitmapTintColor = ColorRD.White;
  internal System.Windows.Media.Color m_mediaBorderColor;
  internal Shape m_shape;
  [NonSerialized]
  internal tavws m_bitmap;
  internal bool m_visible = true;
  internal bool m_autoSize = true;
  internal System.Windows.Media.Color m_mediaBitmapTintColor;
  internal int m_bitmapWidth;
  internal int m_bitmapHeight;
  internal double m_sizeScale = 1.0;

  public PointShapeStyleData()
  {
    // Only this constructor derives the three media fill colors, converting each ColorRD with
    // tawak.rbhuy; the other constructors leave every media color field at its default.
    this.m_mediaColor1 = tawak.rbhuy(this.m_color1);
    this.m_mediaColor2 = tawak.rbhuy(this.m_color2);
    this.m_mediaColor3 = tawak.rbhuy(this.m_color3);
  }

  public PointShapeStyleData(double width, double height, ColorRD color1, ColorRD color2, ColorRD color3, double angle, Direction gradientDirection, GradientFillPoint gradientFillPoint, double borderWidth, ColorRD borderColor, Shape shape, tavws bitmap, int bitmapAlpha, ColorRD bitmapTintColor, bool visible, bool autoSize, double sizeScale)
  {
    this.m_width = width;
    this.m_height = height;
    this.m_color1 = color1;
    this.m_color2 = color2;
    this.m_color3 = color3;
    this.m_dAngle = angle;
    this.m_gradientDirection = gradientDirection;
    this.m_gradientFillPoint = gradientFillPoint;
    this.m_borderWidth = borderWidth;
    this.m_borderColor = borderColor;
    this.m_shape = shape;
    this.m_bitmap = bitmap;
    this.m_bitmapAlpha = bitmapAlpha;
    this.m_bitmapTintColor = bitmapTintColor;
    this.m_visible = visible;
    this.m_autoSize = autoSize;
    this.m_sizeScale = sizeScale;
  }

  /// <summary>
  /// Field initializers run first, so everything other than these five values keeps its declared
  /// default, for example visible and auto-sized.
  /// </summary>
  public PointShapeStyleData(ColorRD color1, GradientFillPoint gradientFillPoint, Shape shape, double width, double height)
  {
    this.m_color1 = color1;
    this.m_gradientFillPoint = gradientFillPoint;
    this.m_shape = shape;
    this.m_width = width;
    this.m_height = height;
  }
}
