// UpdatePixelOffset (called SetDpi: LanneRen.cs:107 under `if (m_pixelALignmentNeedsUpdate)`),
// PixelAlignmentOffsetIsFinal (ExceptionInfo's chart report reads it) and m_bWasCorrectOnLastRun. rbjan is the
// pixel alignment offset (PixelAlignmentOffset returns it), rbjaj/rbjak the DPI coefficients.
using System;
using System.Diagnostics;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        internal bool m_bWasCorrectOnLastRun;

        internal ElvaRo.RenderingDefinitions.PointFloat rbjan;

        /// <summary>
        /// This indicates that the pixel offset does not need to be explicitly calculated.
        /// </summary>
        internal bool PixelAlignmentOffsetIsFinal()
        {
            // When no offset is required, the stored offset is used without being recomputed.
            return !this.m_pixelALignmentNeedsUpdate;
        }

        internal void SetDpi()
        {
            bool queue = false;
            bool failed = false;
            // Alignment can only be measured on the UI thread while the chart's own canvas is the
            // displayed content. Otherwise the request is kept pending for a later pass.
            if (!Dispatcher.CheckAccess() || m_canvas == null || m_canvas != Content)
            {
                m_pixelALignmentNeedsUpdate = true;
                return;
            }

            PointFloat pA = CalculatePixelAlignmentOffset(true);
            // A NaN offset means layout is not ready yet, so the work is deferred rather than
            // applying a NaN translation.
            if (float.IsNaN(pA.X) || float.IsNaN(pA.Y))
            {
                m_pixelALignmentNeedsUpdate = true;
                return;
            }

            TranslateTransform t = m_canvas.RenderTransform as TranslateTransform;
            PointFloat pB = new PointFloat();
            int i = 0;

            float eps = 0.001f;
            // Iterates until the measured sub-pixel offset is within eps. Each pass folds the
            // residual into the existing translation modulo 1, because whole-pixel shifts do not
            // affect alignment.
            while (!pA.IsZero(eps))
            {
                // On the first run there is no transform yet. It is created from the current
                // offset and the loop stops, leaving the flag true so that the next render
                // re-measures the result.
                if (t == null)
                {
                    //commit the transformation
                    m_canvas.RenderTransform = t = new TranslateTransform(-pA.X / rbjak % 1.0f, -pA.Y / rbjak % 1.0f);
                    queue = true;
                    break;
                }

                pB.X = (float)t.X;
                pB.Y = (float)t.Y;

                if (Math.Abs(pA.X) >= eps)
                    t.X = (t.X + (-pA.X) / rbjaj) % 1.0f;
                if (Math.Abs(pA.Y) >= eps)
                    t.Y = (t.Y + (-pA.Y) / rbjak) % 1.0f;

                rbjan = pA.ToRenderingType();

                // After three correction passes the offset is reset to NaN and the translation to
                // 0. This stops the alignment from oscillating between frames.
                if (++i >= 3)
                {
                    rbjan.Y = rbjan.X = float.NaN;
                    t.X = t.Y = 0;
                    queue = true;
                    OnChartMessage(MessageSeverity.Warning, MessageType.Unknown, this,
                                   "Failed to set correct pixel alignment within reasonable number of tries.", new StackTrace().ToString(), false, null);
                    m_bWasCorrectOnLastRun = false;
                    failed = true;
                    break;
                }
                pA = CalculatePixelAlignmentOffset(false);
            }

            // Still pending without a recorded failure means a transform was only just created
            // this pass.
            m_pixelALignmentNeedsUpdate = queue;
            if (m_pixelALignmentNeedsUpdate && !failed)
            {
                m_bWasCorrectOnLastRun = false;
                OnChartMessage(MessageSeverity.Warning, MessageType.Unknown, this,
                               "Failed to set correct pixel alignment.", new StackTrace().ToString(), false, null);
            }
        }
    }
}
