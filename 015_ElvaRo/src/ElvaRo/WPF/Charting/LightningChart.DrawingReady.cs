// IsChartReadyForImageCapture (SaveToStream tests it), MeasureText (the maps, the nags and ViewXY.AxesLayout call it) and
// MeasureTextPX (SegmentIndicator calls it). Names: rbjbe the text measurer, rbjaj/rbjak the DPI X/Y coefficients
// (LanneRen.LayoutAndGradients:108 sets rbjak = DpiYFactor).
using System.Diagnostics;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        private bool IsChartReadyForImageCapture()
        {
            if (m_renderOptions == null)
            {
                OnChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to render image without proper rendering options defined. This is not allowed. Please define RenderingOptions variable properly.", new StackTrace().ToString(), false);
                return false;
            }

            if (m_renderOptions.m_deviceType == RendererDeviceType.None)
            {
                OnChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to explicitly render image (printing, copying image to clipboard etc.) with device type selection set to \"None\". As no device is selected to be used, no rendering can be done. Please select proper engine type from RenderingOptions.", new StackTrace().ToString(), false);
                return false;
            }

            if (m_rd == null)
            {
                OnChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to explicitly render image (printing, copying image to clipboard etc.) without valid device. Without valid device no rendering can be done. Device could be currently reinitializing so the problem might subside by retrying later. ChartMessage event should contain other warnings about not being able to initialize the engine or GetLastEngineInitResults() method can be used to find out why engine initialization failed.", new StackTrace().ToString(), false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Measures text (and returns string results in floats without rounding / truncating). Works from UI thread.
        /// </summary>
        /// <param name="text">Text to be measured</param>
        /// <param name="font">WpfFont where to measure</param>
        /// <returns>Resulting PointFloat</returns>
        public PointFloat MeasureTextPX(string text, WpfFont font)
        {
            if (m_rd == null || rbjbe == null || !IsChartReadyForImageCapture())
                return new PointFloat(0, 0);

            RectangleRD rRes =
                m_rd.MeasureString(text, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font));
            // Unlike MeasureText, the result is raw device pixels with no DPI scaling or truncation.
            return new PointFloat(rRes.Width, rRes.Height);
        }

        /// <summary>
        /// Measures text. Works from UI thread.
        /// </summary>
        /// <param name="text">Text to be measured</param>
        /// <param name="font">WpfFont where to measure</param>
        /// <returns>Resulting PointInt</returns>
        public PointInt MeasureText(string text, WpfFont font)
        {
            if (m_rd == null || rbjbe == null || !IsChartReadyForImageCapture())
                return new PointInt(0, 0);

            RectangleRD rRes =
                m_rd.MeasureString(text, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font));
            // Divides device pixels by the DPI coefficients to get device-independent units, e.g.
            // a width of 150 px at a coefficient of 1.5 gives 100; the result is truncated toward
            // zero.
            return new PointInt((int)(rRes.Width / rbjaj), (int)(rRes.Height / rbjak));
        }
    }
}
