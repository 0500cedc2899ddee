// ChartTools: members that nothing calls: moved verbatim from ChartTools.cs (MessageBox,
// AntiAliasBitmap(Bitmap, AntialiasOptions), GetAntialiasModes: its only caller FreeformPointLineSeries.UpdateLinePen's writer line
// is in the excluded FreeformPointLineSeries.Uncalled.cs; MultisampleModes/LineStyle.AntiAliasType/AntialiasType
// are declared in no part). No built file in 015/023 (nor XAML) calls any of them (MapConverter calls ShowMessageBox;
// CaptureToBitmap calls the BitmapAntialiasOptions overload), and MessageBoxResultMy/MessageBoxButtonsMy/MessageBoxIconMy and
// AntialiasOptions are declared in no part. Kept out of the build (exclude.txt); the README names them as uncalled members on
// names no part declares.
using System.Drawing;

namespace ElvaRo.WPF.Charting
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
            bitmapOptions.ActualPixelWeight = options.m_nActualPixelWeight;
            bitmapOptions.BlurRadius = options.m_nBlurRadius;
            bitmapOptions.ResolutionDivider = options.m_nResolutionDivider;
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
