/*
 * Turns a background theme choice into a decoded bitmap and copies palette steps for the LanneRen
 * chart control. getDynamicBackgroundImage maps each built-in theme to a resource key and passes
 * it to getImageFromResources, which finds and decodes the matching resource embedded in this
 * assembly. The custom theme skips that lookup, and getCopyToUsePaletteSteps stands apart from the
 * image path.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
  using System;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using System.IO;
  using System.Windows.Media.Effects;
  using ElvaRo.Drawing;

  using Contracts;

  public sealed partial class LanneRen : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable{

    #region Helpers

    /// <summary>
    /// Any theme value not tested below returns null, so callers must handle a missing image.
    /// </summary>
    private BitmapFrame getDynamicBackgroundImage(DynamicBackgroundImage Theme)
    {
      //Brick Wall
      if (Theme == DynamicBackgroundImage.BrickWall)
      {
        return getImageFromResources(Winterdom.Drawing.Png.PngConstants._2F9PJX1CRX9EB7SACSJNO);
      }
      if (Theme == DynamicBackgroundImage.Magma)
      {
        return getImageFromResources(Winterdom.Drawing.Png.PngConstants._536RF91D0VX95PXEXFWHK);
      }
      if (Theme == DynamicBackgroundImage.TurquoiseHexagon)
      {
        return getImageFromResources(Winterdom.Drawing.Png.PngConstants._MY39PN7FLUBG5XECY3CY);
      }
      if (Theme == DynamicBackgroundImage.Auroras)
      {
        return getImageFromResources(Winterdom.Drawing.Png.PngConstants._A3SNII1J7THKHTRJDNIND);
      }
      if (Theme == DynamicBackgroundImage.BrushedMetal)
      {
        return getImageFromResources(Winterdom.Drawing.Png.PngConstants._2AEA2LUCYIASO9QG48G8U);
      }
      if (Theme == DynamicBackgroundImage.Paper)
      {
        return getImageFromResources(Winterdom.Drawing.Png.PngConstants._WNYM2MWVDHT15O99Q499);
      }
      if (Theme == DynamicBackgroundImage.RedCarbon)
      {
        return getImageFromResources(Winterdom.Drawing.Png.PngConstants._PCU4JEHTQ0LG4YNF5EX6);
      }
      if (Theme == DynamicBackgroundImage.WorldCyberSpace)
      {
        return getImageFromResources(Winterdom.Drawing.Png.PngConstants._0B4PAUYPFYFQ7KOZKOYW3);
      }
      // Custom returns whatever image the custom theme object currently holds, without touching
      // the assembly resources.
      if (Theme == DynamicBackgroundImage.Custom)
      {
        return m_CustomDynamicTheme.CustomDynamicBackgroundImage;
      }

      return null;
    }
    /// <summary>
    /// Resolves a partial resource key to a full manifest resource name, then decodes that resource
    /// into a BitmapFrame.
    /// </summary>
    private BitmapFrame getImageFromResources(string ResName)
    {
      string m_sEndName = "";
      //Extract Current Compiled Resource Assembly
      Assembly m_Assembly = Assembly.GetExecutingAssembly();

      //Extract Resources from this Assembly
      string[] m_sResources = m_Assembly.GetManifestResourceNames();
      foreach (string sName in m_sResources)
      {
        // The key is matched as a substring, so it need not include the namespace prefix of the
        // manifest name. If several names contain it, the first one in the returned order wins.
        if (sName.Contains(ResName))
        {
          m_sEndName = sName;
          break;
        }
      }

      // A key with no matching resource gives null rather than an exception, the same result as an
      // unknown theme.
      if (String.IsNullOrEmpty(m_sEndName))
      {
        return null;
      }

      using (Stream m_IconStream = m_Assembly.GetManifestResourceStream(m_sEndName))
      {
        // The frame is decoded on load, so the stream can be disposed on leaving this block.
        return BitmapFrame.Create(m_IconStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
      }
    }
    /// <summary>
    /// Builds a new step that carries CP's max value, with its color fields filled by
    /// ChartTools.setColorsUI from CP's color.
    /// </summary>
    private PaletteStep getCopyToUsePaletteSteps(PaletteStep CP)
    {
      PaletteStep nNewPalette = new PaletteStep();
      nNewPalette.m_dMaxValue = CP.m_dMaxValue;
      ChartTools.setColorsUI(ref nNewPalette.m_color, CP.m_color, ref nNewPalette.m_colorUI);
      return nNewPalette;
    }

    #endregion
  }
}
