/*
 * Describes how a point shape is drawn: size, three gradient colours, angle, gradient direction
 * and fill, border, shape, bitmap with alpha and tint, antialiasing and a size factor. Each colour
 * is kept twice: as an RD.ColorRD for rendering, marked NonSerialized, and as a
 * System.Drawing.Color copy that is serialized. After deserialization the RD colours are rebuilt
 * from the Color copies, and the bitmap stays null.
 */
using System;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using RD = ElvaRo.RenderingDefinitions;
using TextureBitmap = ElvaRo.RenderingDefinitions.IBitmapData;

namespace ElvaRo.WinForms.Charting
{
  #region class PointShapeStyleData.
  /// <summary>
  /// Point shape style data. Colors are serialized as System.Drawing colors.
  /// </summary>
  [Serializable()]
  internal class PointShapeStyleData
  {
    #region Data.
    /// <summary>
    /// These are the serialized counterparts of the NonSerialized RD colour fields; they are the
    /// only source for those colours after deserialization.
    /// </summary>
    internal Color m_color1Serialized;
    internal Color m_color2Serialized;
    internal Color m_color3Serialized;
    internal double m_angle;
    internal double m_borderWidth;
    internal Color m_borderColorSerialized;
    internal Shape m_shape;
    [NonSerialized()]
    internal TextureBitmap m_bitmap;
    internal Color m_tintColorSerialized;
    internal int m_bitmapWidth;
    internal int m_bitmapHeight;

    /// <summary>
    /// Defaults give a 5 by 5 shape with white, gray and black gradient colours and a
    /// half-transparent black border.
    /// </summary>
    internal double m_width = 5d;
    internal double m_height = 5d;
    [NonSerialized()]
    internal RD.ColorRD m_color1 = RD.ColorRD.White;
    [NonSerialized()]
    internal RD.ColorRD m_color2 = RD.ColorRD.Gray;
    [NonSerialized()]
    internal RD.ColorRD m_color3 = RD.ColorRD.Black;
    internal Direction m_gradientDirection = Direction.Down;
    internal GradientFillPoint m_gradientFill = GradientFillPoint.Edge;
    [NonSerialized()]
    internal RD.ColorRD m_borderColor = RD.ColorRD.FromArgb(128, RD.ColorRD.Black);
    internal int m_bitmapAlpha = 255;
    [NonSerialized()]
    internal RD.ColorRD m_tintColor = RD.ColorRD.White;
    internal bool m_antialiasing = true;
    internal bool m_borderVisible = true;
    internal double m_sizeFactor = 1d;
    #endregion

    /// <summary>
    /// Converts each serialized Color back into its RD colour. m_bitmap has no serialized copy and
    /// is left null.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized()]
    private void FixNonSerializedObjects(System.Runtime.Serialization.StreamingContext context)
    {
      m_color1 = ChartExtensions.ColorToRD(m_color1Serialized);
      m_color2 = ChartExtensions.ColorToRD(m_color2Serialized);
      m_color3 = ChartExtensions.ColorToRD(m_color3Serialized);
      m_tintColor = ChartExtensions.ColorToRD(m_tintColorSerialized);
      m_borderColor = ChartExtensions.ColorToRD(m_borderColorSerialized);
    }

    #region Constructors.
    /// <summary>
    /// Copies only the three gradient colours into their serialized fields; the border and tint
    /// copies keep their default Color value here.
    /// </summary>
    public PointShapeStyleData()
    {
      m_color1Serialized = ChartExtensions.ToColor(m_color1);
      m_color2Serialized = ChartExtensions.ToColor(m_color2);
      m_color3Serialized = ChartExtensions.ToColor(m_color3);
    }

    /// <summary>
    /// Sets the RD colour fields directly and does not update their System.Drawing.Color copies.
    /// </summary>
    public PointShapeStyleData(double width, double height, RD.ColorRD color1, RD.ColorRD color2, RD.ColorRD color3, double angle,
      Direction gradientDirection, GradientFillPoint gradientFill, double borderWidth, RD.ColorRD borderColor, Shape shape,
      TextureBitmap bitmap, int bitmapAlpha, RD.ColorRD tintColor, bool antialiasing, bool borderVisible, double sizeFactor)
    {
      m_width = width;
      m_height = height;
      m_color1 = color1;
      m_color2 = color2;
      m_color3 = color3;
      m_angle = angle;
      m_gradientDirection = gradientDirection;
      m_gradientFill = gradientFill;
      m_borderWidth = borderWidth;
      m_borderColor = borderColor;
      m_shape = shape;
      m_bitmap = bitmap;
      m_bitmapAlpha = bitmapAlpha;
      m_tintColor = tintColor;
      m_antialiasing = antialiasing;
      m_borderVisible = borderVisible;
      m_sizeFactor = sizeFactor;
    }

    /// <summary>
    /// Fields not passed here keep their initializers, e.g. color2 stays Gray, the border stays
    /// visible and m_sizeFactor stays 1.
    /// </summary>
    public PointShapeStyleData(RD.ColorRD color1, GradientFillPoint gradientFill, Shape shape, double width, double height)
    {
      m_color1 = color1;
      m_gradientFill = gradientFill;
      m_shape = shape;
      m_width = width;
      m_height = height;
    }
    #endregion
  }
  #endregion
}
