// Out of the build: members of ChartTools.cs that nothing calls under any name and whose bodies need types
// declared nowhere (more than small mends); moved here verbatim, as 015's
// ChartTools.Uncalled.cs: AntiAliasBitmap(Bitmap, AntialiasOptions), MessageBox (MessageBoxResultMy/ButtonsMy/IconMy),
// GetAntialiasModes (MultisampleModes) - no part declares those types and nothing calls the three.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using BitmapAntialiasOptions = ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class ChartTools
    {
        /// <summary>
        /// Adapter that maps the internal option fields onto the public BitmapAntialiasOptions and
        /// then calls the public overload.
        /// </summary>
        internal static Bitmap AntiAliasBitmap(Bitmap bmp, AntialiasOptions options)
        {
            BitmapAntialiasOptions bitmapOptions = new BitmapAntialiasOptions();
            bitmapOptions.ActualPixelWeight = options.ActualPixelWeight;
            bitmapOptions.BlurRadius = options.ResolutionDivider;
            bitmapOptions.ResolutionDivider = options.BlurRadius;
            return AntiAliasBitmap(bmp, bitmapOptions);
        }

        /// <summary>
        /// Message Boxes are use full at development phase, especially
        /// on first try - but slow performance makes situation more complex. Avoid when at all possible
        /// - C#3 version.
        /// </summary>
        /// <param name="chart">Not used (Obsolete)</param>
        /// <param name="text">Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="buttons"><see cref="MessageBoxButtonsMy"/></param>
        /// <param name="icon"><see cref="MessageBoxIconMy"/></param>
        /// <returns><see cref="MessageBoxResultMy"/></returns>
        internal static MessageBoxResultMy MessageBox(System.Windows.Controls.ContentControl chart, string text, string caption = null,
            MessageBoxButtonsMy buttons = MessageBoxButtonsMy.OK,
            MessageBoxIconMy icon = MessageBoxIconMy.None)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons.MessageBox_GetButtonsValue(), icon.MessageBox_GetIconValue()).MessageBox_GetResultValue();
        }

        internal static MultisampleModes GetAntialiasModes(LineStyle lineStyle)
        {
            MultisampleModes antialias;

            antialias = new MultisampleModes();
            // no multisampling antialias for default output
            if (lineStyle.m_dWidth == 1.0 && lineStyle.m_enumPattern == LinePattern.Solid)
            {
                antialias.nReduction = 1;
                antialias.nDisplay = 0;
            }
            else if (lineStyle.m_enumPattern == LinePattern.Solid)
            {
                antialias.nReduction = 6;
                if (lineStyle.AntiAliasType == AntialiasType.TextureImage)
                {
                    // Example: width 2 gives sqrt(4) = 2, so ii = 8 and the display value is 24.
                    int ii = 4 + 2 * (int)Math.Sqrt(lineStyle.m_dWidth + lineStyle.m_dWidth);
                    antialias.nDisplay = (ii * 3);
                }
                else if (lineStyle.AntiAliasType == AntialiasType.MultisamplingTexture)
                {
                    antialias.nDisplay = 3;
                }
            }
            else
            {
                antialias.nReduction = 1;
                antialias.nDisplay = 0;
            }
            return antialias;
        }

    }
}
