// RenderCustomMessage and MeasureTextInternal. Each view's frame ends with this call, drawing ViewBase.CustomMessage.
// Names: the XY graph rectangle rblup, the other views' area inside the margins ViewBase.graphArea, the measure
// delegate rbjbe, the options' font m_fontData.
using System;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        // The custom message options.
        internal CustomMessageOptions m_customMessageOptions = new CustomMessageOptions();

        private void RenderCustomMessage(ElvaRo.WPF.Charting.Views.ViewBase view)
        {
            // Nothing is drawn when there are no messages or the first one is blank.
            if (view == null || view.m_customMessages == null || view.m_customMessages.Count == 0 || string.IsNullOrWhiteSpace(view.m_customMessages[0]))
            {
                return;
            }
            ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewXY = view as ElvaRo.WPF.Charting.Views.ViewXY.ViewXY;
            // ViewXY views use the graph rectangle as the message area, and other views their area inside the margins.
            RectangleRD rect = viewXY != null ? viewXY.rblup : view.graphArea;
            RectangleRD rt = m_rd.GetClipRect();
            try
            {
                m_rd.SetClipRect(rect);
                string text = string.Empty;
                if (view.m_chartMessageAdded)
                {
                    // Chart messages get a header showing how many more are queued behind the one
                    // shown. For example, 3 queued gives "Chart messages: 2".
                    text = string.Format("Chart messages: {0}" + Environment.NewLine, view.m_customMessages.Count - 1) + view.m_customMessages[0];
                }
                else
                {
                    text = view.m_customMessages[0];
                }
                PointInt ltpti = MeasureTextInternal(text, m_customMessageOptions.m_fontData);
                float x = rect.Left;
                float y = rect.Top;
                if (m_customMessageOptions.m_offset != null)
                {
                    // The offset is given in DIPs and converted to pixels.
                    x += (float)DpiHelper.DipToPx(m_customMessageOptions.m_offset.m_dX, true);
                    y += (float)DpiHelper.DipToPx(m_customMessageOptions.m_offset.m_dY, true);
                }
                // The box is padded by 6 px on each side. For example, 100x20 text gives a 112x32
                // box, with the text drawn at x+6, y+6.
                int num = 6;
                ColorRD background = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_customMessageOptions.BackgroundColor);
                m_rd.DrawRotatedRectBordered(new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f), new ElvaRo.RenderingDefinitions.PointFloat(x, y), new ElvaRo.RenderingDefinitions.SizeFloat(ltpti.X + 2 * num, ltpti.Y + 2 * num), background, background, ElvaRo.RenderingDefinitions.Direction.None, 0.0, ElvaRo.RenderingDefinitions.BorderType.None, 1f, ColorRD.DimGray, ColorRD.DimGray);
                m_rd.DrawString(text, new ElvaRo.RenderingDefinitions.PointFloat(x + num, y + num), m_customMessageOptions.m_fontData, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_customMessageOptions.ForegroundColor), ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Near);
            }
            finally
            {
                // The clip rectangle is restored even if drawing throws.
                m_rd.SetClipRect(rt);
            }
        }

        /// <summary>
        /// Measures text. Works from UI thread.
        /// </summary>
        /// <param name="text">Text to be measured</param>
        /// <param name="font">Font where to measure</param>
        /// <returns>Resulting PointInt</returns>
        internal PointInt MeasureTextInternal(string text, SharedFont font)
        {
            if (rbjbe == null)
                return new PointInt(0, 0);
            RectangleRD rRes = rbjbe(text, font);
            // This path uses the measure delegate directly, without the device or readiness checks
            // and without DPI scaling.
            return new PointInt((int)rRes.Width, (int)rRes.Height);
        }
    }
}
