using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
  /// <summary>
  /// Size, float format.
  /// </summary>
  [Serializable]
  [Description("Size, float format.")]
  public struct SizeFloat
  {
    #region Variables.
    /// <summary>
    /// Width.
    /// </summary>
    [Description("Width.")]
    public float Width;
    /// <summary>
    /// Height.
    /// </summary>
    [Description("Height.")]
    public float Height;
    #endregion

    #region Constructors.
    /// <summary>
    /// SizeFloat constructor.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    public SizeFloat(float width, float height)
    {
      Width = width;
      Height = height;
    }

    /// <summary>
    /// SizeFloat constructor.
    /// </summary>
    /// <param name="size">Size.</param>
    public SizeFloat(SizeFloatXY size)
    {
      // Copies both fields from the given SizeFloatXY as they are, with no scaling or conversion.
      Width = size.m_fWidth;
      Height = size.m_fHeight;
    }
    #endregion

    /// <summary>
    /// Returns the format output string representation of this object.
    /// </summary>
    public override string ToString()
    {
      return "";
    }
  }
}
