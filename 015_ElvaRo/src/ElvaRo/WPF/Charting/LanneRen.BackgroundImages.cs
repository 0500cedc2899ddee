/*
 * Turns a dynamic background choice into a bitmap and copies palette steps.
 * GetDynamicBackgroundImage maps each built-in enum value to a resource name and passes it to
 * LoadEmbeddedBitmap. LoadEmbeddedBitmap looks that name up among the executing assembly's
 * embedded resources and decodes the match. The Custom choice returns the image held on the custom
 * theme instead, and unmatched values or missing resources give null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        private BitmapFrame GetDynamicBackgroundImage(DynamicBackgroundImage image)
        {
            if (image == DynamicBackgroundImage.BrickWall)
            {
                return this.LoadEmbeddedBitmap(tawgm.rbqwg(60825));
            }
            if (image == DynamicBackgroundImage.Magma)
            {
                return this.LoadEmbeddedBitmap(tawgm.rbqwg(60761));
            }
            if (image == DynamicBackgroundImage.TurquoiseHexagon)
            {
                return this.LoadEmbeddedBitmap(tawgm.rbqwg(60743));
            }
            if (image == DynamicBackgroundImage.Auroras)
            {
                return this.LoadEmbeddedBitmap(tawgm.rbqwg(60784));
            }
            if (image == DynamicBackgroundImage.BrushedMetal)
            {
                return this.LoadEmbeddedBitmap(tawgm.rbqwg(60772));
            }
            if (image == DynamicBackgroundImage.Paper)
            {
                return this.LoadEmbeddedBitmap(tawgm.rbqwg(60778));
            }
            if (image == DynamicBackgroundImage.RedCarbon)
            {
                return this.LoadEmbeddedBitmap(tawgm.rbqwg(60688));
            }
            if (image == DynamicBackgroundImage.WorldCyberSpace)
            {
                return this.LoadEmbeddedBitmap(tawgm.rbqwg(60699));
            }
            if (image == DynamicBackgroundImage.Custom)
            {
                // Custom is never read from the assembly; it returns whatever image
                // m_CustomDynamicTheme holds, which may itself be null.
                return this.m_CustomDynamicTheme.CustomDynamicBackgroundImage;
            }
            // Any value not matched above gets no image.
            return null;
        }

        private BitmapFrame LoadEmbeddedBitmap(string resourceName)
        {
            string text = "";
            Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Matching is by substring, so the first resource name in enumeration order that
            // contains resourceName wins, even if a longer name also matches.
            foreach (string text2 in executingAssembly.GetManifestResourceNames())
            {
                if (text2.Contains(resourceName))
                {
                    text = text2;
                    break;
                }
            }
            // When no resource name matches, the method returns null rather than throwing.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            BitmapFrame result;
            using (Stream stream = executingAssembly.GetManifestResourceStream(text))
            {
                // OnLoad decodes the whole image now, so the frame stays usable after the using
                // block disposes the stream.
                result = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            return result;
        }

        private PaletteStep CopyPaletteStep(PaletteStep source)
        {
            PaletteStep paletteStep = new PaletteStep();
            paletteStep.m_dMaxValue = source.m_dMaxValue;
            // Only the max value and the color are copied; the helper sets m_color and also fills
            // m_colorUI from the same source color.
            ChartTools.SetColorAndUpdateColorWPF(ref paletteStep.m_color, source.m_color, ref paletteStep.m_colorUI);
            return paletteStep;
        }
    }
}
