/*
 * Resolves a chart's dynamic background choice to a bitmap read from resources embedded in the
 * executing assembly, or to a custom theme's image. GetBackgroundImage maps each enum value to a
 * name fragment, and GetImage looks that fragment up among the manifest resources and decodes the
 * first match. A palette-step copy helper sits beside them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.IO;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    ///  Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region DynamicBackground
        /// <summary>
        /// Each built-in value becomes a name fragment for GetImage, so a missing resource comes
        /// back as null. Custom loads nothing and returns the image already held by
        /// m_CustomDynamicTheme. Any value not listed also yields null.
        /// </summary>
        private BitmapFrame GetBackgroundImage(DynamicBackgroundImage dynamicBackgroundImage)
        {
            if (dynamicBackgroundImage == DynamicBackgroundImage.BrickWall)
            {
                return GetImage("BrickWall");
            }
            else if (dynamicBackgroundImage == DynamicBackgroundImage.Magma)
            {
                return GetImage("Magma");
            }
            else if (dynamicBackgroundImage == DynamicBackgroundImage.TurquoiseHexagon)
            {
                return GetImage("turquoiseHexagon");
            }
            else if (dynamicBackgroundImage == DynamicBackgroundImage.Auroras)
            {
                return GetImage("AurorasByPT");
            }
            else if (dynamicBackgroundImage == DynamicBackgroundImage.BrushedMetal)
            {
                return GetImage("brushed_metal");
            }
            else if (dynamicBackgroundImage == DynamicBackgroundImage.Paper)
            {
                return GetImage("paper");
            }
            else if (dynamicBackgroundImage == DynamicBackgroundImage.RedCarbon)
            {
                return GetImage("red_carbon");
            }
            else if (dynamicBackgroundImage == DynamicBackgroundImage.WorldCyberSpace)
            {
                return GetImage("WorldCyberSpace");
            }
            else if (dynamicBackgroundImage == DynamicBackgroundImage.Custom)
            {
                return m_CustomDynamicTheme.CustomDynamicBackgroundImage;
            }
            return null;
        }

        /// <summary>
        /// The match is by substring, not exact name, and is case-sensitive. The first resource
        /// name containing the fragment wins, in the order GetManifestResourceNames returns them.
        /// For example, "paper" selects the first name containing "paper" anywhere.
        /// </summary>
        private BitmapFrame GetImage(String ImageToFind)
        {
            String ImageName = "";

            var _assembly = Assembly.GetExecutingAssembly();
            String[] ImageNames = _assembly.GetManifestResourceNames();
            foreach (String str in ImageNames)
            {
                if (str.Contains(ImageToFind))
                {
                    ImageName = str;
                    break;
                }
            }

            // The empty string left over from initialisation signals that no resource name
            // matched.
            if (string.IsNullOrEmpty(ImageName))
            {
                return null;
            }

            // The frame is decoded on load, so the stream can be disposed once it is returned.
            using (var _imageStream = _assembly.GetManifestResourceStream(ImageName))
            {
                return BitmapFrame.Create(_imageStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
        #endregion

        #region Dynamic colors

        /// <summary>
        /// Returns a new PaletteStep rather than altering the argument. The copy gets the same max
        /// value, and its m_color and m_colorUI are filled by reference through
        /// ChartTools.SetColorRD from the source color.
        /// </summary>
        private PaletteStep GetStep(PaletteStep pallette)
        {
            PaletteStep palette1 = new PaletteStep();
            palette1.m_dMaxValue = pallette.m_dMaxValue;
            ChartTools.SetColorRD(ref palette1.m_color, pallette.m_color, ref palette1.m_colorUI);
            return palette1;
        }

        #endregion
    }
}
