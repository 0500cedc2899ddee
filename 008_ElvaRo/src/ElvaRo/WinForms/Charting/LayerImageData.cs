/*
 * Holds public data classes. LayerImageData places one image by its centre and its size in axis
 * units. It also holds an internal texture and texture index, and neither is serialized.
 * LegendBoxInteractionData pairs a legend item type with its node.
 */
using System;
using System.ComponentModel;
using TextureBitmap = ElvaRo.RenderingDefinitions.IBitmapData;

namespace ElvaRo.WinForms.Charting
{
  #region class LayerImageData.
  [Description("Image data container for ImageLayer.")]
  public class LayerImageData
  {
    [Description("The horizontal position of Image center as x-axis value.")]
    public double PositionX;
    [Description("The vertical position of Image center as y-axis value.")]
    public double PositionY;
    [Description("Image size on x-axis units.")]
    public double SizeX;
    [Description("Image size on y-axis units.")]
    public double SizeY;
    [Description("Image. Note! This reference will be obsolete (nulled) after image is converted to chart internal format.")]
    public System.Drawing.Image Image;
    /// <summary>
    /// The texture and its index are runtime-only, so a deserialized instance has no texture until
    /// one is assigned again.
    /// </summary>
    [NonSerialized()]
    internal TextureBitmap m_texture;
    [NonSerialized()]
    internal int m_textureIndex;

    public LayerImageData()
    {
      // -1 marks that no texture index has been assigned yet; both constructors set it.
      m_textureIndex = -1;
    }

    public LayerImageData(double x, double y, double width, double height, System.Drawing.Image image)
    {
      PositionX = x;
      PositionY = y;
      SizeX = width;
      SizeY = height;
      Image = image;
      m_textureIndex = -1;
    }
  }
  #endregion

  #region class LegendBoxInteractionData.
  public class LegendBoxInteractionData
  {
    [Description("Item type.")]
    public LegendBoxInteractionItem Type;
    [Description("Item, usually series.")]
    public ChartNode Item;

    public LegendBoxInteractionData()
    {
      Type = LegendBoxInteractionItem.None;
      Item = null;
    }

    /// <summary>
    /// Returns an empty string, not the type name.
    /// </summary>
    public override string ToString()
    {
      return "";
    }
  }
  #endregion
}
