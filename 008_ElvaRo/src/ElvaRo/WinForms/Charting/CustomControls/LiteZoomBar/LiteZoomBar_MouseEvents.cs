/*
 * Turns mouse input on the frame into frame moves and resizes and queues the matching chart
 * update. Dragging moves the frame within the plot area and the wheel zooms it around the cursor;
 * both set applyPending and wake the worker, while mouse up applies directly and restores the
 * render settings. The geometry helpers convert between the frame's interior and its bordered
 * bounds and clamp rectangles to the plot area. With several Y axes the frame keeps the plot's
 * full height and only X moves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.CustomControls.LiteZoomBar
{
    public partial class LiteZoomBar
    {
        #region Event Handlers

        /// <summary>
        /// Moves the frame by the cursor's offset from the drag start, using the screen cursor
        /// position so the frame's own movement does not skew the offset.
        /// </summary>
        private void OnFrameMouseMove(object sender, MouseEventArgs e)
        {
            if (!dragging)
            {
                return;
            }

            Point cursor = FrameParent.PointToClient(Control.MousePosition);
            bool blueImageIsFullyExternal = IsXOnlyMode(chart);

            RectangleF frame = GetPlotAreaRect();

            RectangleF visualized;
            if (blueImageIsFullyExternal)
            {
                int deltaX = cursor.X - dragStartPoint.X;
                visualized = new RectangleF(dragStartBounds.Left + deltaX, frame.Top, dragStartBounds.Width, frame.Height);
            }
            else
            {
                int deltaX = cursor.X - dragStartPoint.X;
                int deltaY = cursor.Y - dragStartPoint.Y;
                visualized = new RectangleF(dragStartBounds.Left + deltaX, dragStartBounds.Top + deltaY, dragStartBounds.Width, dragStartBounds.Height);
            }

            // Keeps the dragged frame inside the plot area without changing its size.
            RectangleF assembly = ClampRect(visualized, frame);
            Rectangle rect = new Rectangle(
                (int)Math.Round(assembly.Left),
                (int)Math.Round(assembly.Top),
                Math.Max(1, (int)Math.Round(assembly.Width)),
                Math.Max(1, (int)Math.Round(assembly.Height)));

            SetFrameBounds(rect, false);

            // Queue a chart update only after the frame has moved far enough.
            Rectangle currentControlBoundsQ = Frame.Bounds;
            // With toff 3, a move from X 100 to 102 queues nothing and 103 queues an apply.
            bool movedSinceLastQueue = lastQueuedBounds == Rectangle.Empty ||
                Math.Abs(currentControlBoundsQ.X - lastQueuedBounds.X) >= toff ||
                Math.Abs(currentControlBoundsQ.Y - lastQueuedBounds.Y) >= toff;
            if (movedSinceLastQueue)
            {
                lastQueuedBounds = currentControlBoundsQ;
                applyPending = true;
                SignalWorker();
            }
        }

        /// <summary>
        /// Starts a drag on a left press once a snapshot exists, saving the render settings and
        /// switching the chart to a limited frame rate until mouse up.
        /// </summary>
        private void OnFrameMouseDown(object sender, MouseEventArgs e)
        {
            // Left-click only.
            if (imageWidth <= 0 || imageHeight <= 0)
            {
                return;
            }

            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            dragging = true;
            // Mouse capture keeps move and up events coming to the frame even when the cursor
            // leaves it.
            Frame.Capture = true;

            // Lower the refresh rate for the duration of dragging.
            savedUpdateType = chart.RenderOptions.UpdateType;
            savedFrameRateLimit = (int)chart.RenderOptions.FrameRateLimit;
            chart.BeginUpdate();
            chart.RenderOptions.UpdateType = ChartUpdateTypes.LimitedFrameRate;
            chart.RenderOptions.FrameRateLimit = 30;
            chart.EndUpdate();

            dragStartPoint = FrameParent.PointToClient(Control.MousePosition);
            dragStartBounds = Frame.Bounds;

            lastQueuedBounds = Rectangle.Empty;
        }

        /// <summary>
        /// Ends a drag: applies the final frame position directly instead of through the worker,
        /// drops any queued apply, and restores the saved render settings.
        /// </summary>
        private void OnFrameMouseUp(object sender, MouseEventArgs e)
        {
            if (!dragging)
            {
                return;
            }

            dragging = false;
            Frame.Capture = false;

            ApplyFrameToChart();

            // Cleared after the direct apply so the worker does not apply the same position again.
            applyPending = false;

            // Restore the chart's original refresh settings.
            chart.BeginUpdate();
            chart.RenderOptions.UpdateType = savedUpdateType;
            chart.RenderOptions.FrameRateLimit = savedFrameRateLimit;
            chart.EndUpdate();
        }

        /// <summary>
        /// Zooms the frame around the cursor: a positive delta shrinks it (zoom in) and a negative
        /// one enlarges it; the result is kept inside the plot area less the border and is then
        /// queued for the worker.
        /// </summary>
        private void OnFrameMouseWheel(object sender, MouseEventArgs e)
        {
            if (imageWidth <= 0 || imageHeight <= 0)
            {
                return;
            }

            // With several Y axes only the X range is zoomed.
            bool isDynamic = IsXOnlyMode(chart);

            // One wheel notch (120) scales the frame by ZoomStep.
            double pct = Math.Pow(ZoomStep, e.Delta / 120.0);
            // True when the frame grows; only then is snapping to the full bounds checked.
            bool applyBiased = pct < 1.0 ? true : false;

            RectangleF ffa = GetFrameInnerRect();
            if (ffa.Width <= 0 || ffa.Height <= 0)
            {
                return;
            }

            // Area the frame interior may occupy.
            RectangleF frameRect = GetPlotAreaRect();
            float borderHalf = (float)options.BorderThickness;
            // The plot area inset by the border plus half a pixel on each side, clamped so it is
            // never negative.
            RectangleF bounds = new RectangleF(
                frameRect.Left + borderHalf + 0.5f,
                frameRect.Top + borderHalf + 0.5f,
                Math.Max(0f, frameRect.Width - 2f * (borderHalf + 0.5f)),
                Math.Max(0f, frameRect.Height - 2f * (borderHalf + 0.5f)));

            // Cursor position relative to the frame is the zoom anchor.
            Point cursor = FrameParent.PointToClient(Control.MousePosition);
            // Cursor position as a fraction of the interior, e.g. 0.25 for a quarter from the
            // left; the point under the cursor stays in place after resizing.
            float cursorNormalizedX = ffa.Width > 0 ? (cursor.X - ffa.Left) / ffa.Width : 0.5f;
            float cursorNormalizedY = isDynamic ? 0.5f : (ffa.Height > 0 ? (cursor.Y - ffa.Top) / ffa.Height : 0.5f);

            // Example: an interior 200 px wide becomes about 166.7 px after one notch forward and
            // 240 px after one notch back.
            float proposedChampionW = (float)(ffa.Width / pct);
            float proposedChampionH = isDynamic
                ? ffa.Height
                : (float)(ffa.Height / pct);

            // Keep the size between the minimum and the available bounds.
            proposedChampionW = Math.Max(MinFrameWidth, Math.Min(proposedChampionW, bounds.Width));
            // In X-only mode the height is always the full bounds.
            if (isDynamic)
            {
                proposedChampionH = bounds.Height;
            }
            else
            {
                proposedChampionH = Math.Max(MinFrameHeight, Math.Min(proposedChampionH, bounds.Height));
            }

            float championW, championH, championX, championY;

            // Growing: the frame scales around the anchor and is then shifted back inside the
            // bounds; the shift may move the anchor but keeps the size.
            if (applyBiased)
            {
                championW = proposedChampionW;
                championH = proposedChampionH;

                float anchorX = ffa.Left + cursorNormalizedX * ffa.Width;
                float anchorY = ffa.Top + cursorNormalizedY * ffa.Height;

                // Example: interior 100..300 with fraction 0.25 gives anchor 150; a new width of
                // 240 gives X = 150 − 0.25·240 = 90.
                championX = anchorX - cursorNormalizedX * championW;
                championY = anchorY - cursorNormalizedY * championH;

                if (isDynamic)
                {
                    championH = bounds.Height;
                    championY = bounds.Top;
                }

                // Keep within bounds.
                if (championX < bounds.Left) championX = bounds.Left;
                if (championY < bounds.Top && !isDynamic) championY = bounds.Top;
                if (championX + championW > bounds.Right) championX = bounds.Right - championW;
                if (championY + championH > bounds.Bottom && !isDynamic) championY = bounds.Bottom - championH;
            }
            else
            {
                // Shrinking: limit the size so that the anchor point stays in place inside bounds.
                float anchorX = ffa.Left + cursorNormalizedX * ffa.Width;
                float anchorY = ffa.Top + cursorNormalizedY * ffa.Height;

                // Widest width that keeps the anchor fixed without crossing either side; e.g.
                // anchor 150, fraction 0.25, bounds 100..400: the left side allows 50/0.25 = 200
                // and the right 250/0.75 ≈ 333, so the limit is 200.
                float accommodationLeft = cursorNormalizedX > 0 ? (anchorX - bounds.Left) / cursorNormalizedX : float.PositiveInfinity;
                float accommodationRight = (1f - cursorNormalizedX) > 0 ? (bounds.Right - anchorX) / (1f - cursorNormalizedX) : float.PositiveInfinity;
                float maxWidth = Math.Min(bounds.Width, Math.Min(accommodationLeft, accommodationRight));

                float accommodationTop = cursorNormalizedY > 0 ? (anchorY - bounds.Top) / cursorNormalizedY : float.PositiveInfinity;
                float accommodationBottom = (1f - cursorNormalizedY) > 0 ? (bounds.Bottom - anchorY) / (1f - cursorNormalizedY) : float.PositiveInfinity;
                float maxHeight = Math.Min(bounds.Height, Math.Min(accommodationTop, accommodationBottom));

                championW = Math.Min(proposedChampionW, maxWidth);
                championH = isDynamic ? bounds.Height : Math.Min(proposedChampionH, maxHeight);

                championX = anchorX - cursorNormalizedX * championW;
                championY = isDynamic ? bounds.Top : anchorY - cursorNormalizedY * championH;

                if (championX < bounds.Left) championX = bounds.Left;
                if (championY < bounds.Top && !isDynamic) championY = bounds.Top;
                if (championX + championW > bounds.Right) championX = bounds.Right - championW;
                if (championY + championH > bounds.Bottom && !isDynamic) championY = bounds.Bottom - championH;
            }

            RectangleF dxly = new RectangleF(championX, championY, championW, championH);

            // Snap to the full bounds when within one pixel of them.
            if (applyBiased)
            {
                // Example: bounds 10..590 and a frame at 10.6..589.5 count as covering X.
                bool coversX = Math.Abs(dxly.Left - bounds.Left) <= 1f && Math.Abs(dxly.Right - bounds.Right) <= 1f;
                bool coversY = Math.Abs(dxly.Top - bounds.Top) <= 1f && Math.Abs(dxly.Bottom - bounds.Bottom) <= 1f;
                if (coversX)
                {
                    dxly = new RectangleF(bounds.Left, dxly.Top, bounds.Width, dxly.Height);
                }
                if (coversY)
                {
                    dxly = new RectangleF(dxly.Left, bounds.Top, dxly.Width, bounds.Height);
                }
                // The flag is set only when both directions snapped; the frame then becomes
                // exactly the bounds.
                zoomedFullDomain = coversX && coversY;
                if (zoomedFullDomain)
                {
                    dxly = bounds;
                }
            }
            else
            {
                zoomedFullDomain = false;
            }

            // Forces the full plot height once more in X-only mode.
            if (isDynamic)
            {
                dxly = new RectangleF(dxly.Left, bounds.Top, dxly.Width, bounds.Height);
            }

            // The rectangle computed here is the interior, so the border is added back before the
            // bounds are set.
            SetFrameFromInner(dxly);
            Frame.Invalidate(false);

            applyPending = true;
            SignalWorker();
        }

        /// <summary>
        /// Leaving ends a drag as if the button were released; null args are passed because
        /// OnFrameMouseUp does not read them.
        /// </summary>
        private void OnFrameMouseLeave(object sender, EventArgs e)
        {
            if (dragging)
            {
                OnFrameMouseUp(sender, null);
            }
        }

        private void OnFrameMouseEnter(object sender, EventArgs e)
        {
            // Focus so that the frame receives mouse wheel events.
            Frame.Focus();
        }

        #endregion Event Handlers

        #region Frame Geometry

        /// <summary>
        /// Frame bounds minus the border on every side, never negative; e.g. 140×80 at (10,10) with
        /// border 2 gives 136×76 at (12,12).
        /// </summary>
        private RectangleF GetFrameInnerRect()
        {
            float border = (float)options.BorderThickness;
            return new RectangleF(
                Frame.Left + border,
                Frame.Top + border,
                Math.Max(0f, Frame.Width - 2f * border),
                Math.Max(0f, Frame.Height - 2f * border));
        }

        private static bool Near(float a, float b, float tolerance)
        {
            return Math.Abs(a - b) <= tolerance;
        }

        /// <summary>
        /// True when both vertical edges of rect lie within tolerance of the area's edges.
        /// </summary>
        private static bool CoversHorizontally(RectangleF rect, RectangleF area, float tolerance)
        {
            return Near(rect.Left, area.Left, tolerance) && Near(rect.Right, area.Right, tolerance);
        }

        private static bool CoversVertically(RectangleF rect, RectangleF area, float tolerance)
        {
            return Near(rect.Top, area.Top, tolerance) && Near(rect.Bottom, area.Bottom, tolerance);
        }

        /// <summary>
        /// Adds the border back around an interior rectangle, clamps it to the plot area and
        /// truncates to whole pixels; in X-only mode the top and height are the plot area's.
        /// </summary>
        private void SetFrameFromInner(RectangleF inner)
        {
            float border = (float)options.BorderThickness;
            bool xOnly = IsXOnlyMode(chart);
            RectangleF plotArea = GetPlotAreaRect();
            Rectangle bounds = Rectangle.Truncate(ClampRect(new RectangleF(
                inner.Left - border,
                xOnly ? plotArea.Top : inner.Top - border,
                inner.Width + 2f * border,
                xOnly ? plotArea.Height : inner.Height + 2f * border), plotArea));
            SetFrameBounds(bounds, false);
        }

        /// <summary>
        /// Shrinks a rectangle that is too large on an axis to the area's size there, then shifts
        /// it inside; e.g. area 0..100 with left 90 and width 30 gives left 70.
        /// </summary>
        private static RectangleF ClampRect(RectangleF rect, RectangleF area)
        {
            if (rect.Width > area.Width)
            {
                rect = new RectangleF(area.Left, rect.Top, area.Width, rect.Height);
            }
            if (rect.Height > area.Height)
            {
                rect = new RectangleF(rect.Left, area.Top, rect.Width, area.Height);
            }
            float left = Math.Max(area.Left, Math.Min(rect.Left, area.Right - rect.Width));
            float top = Math.Max(area.Top, Math.Min(rect.Top, area.Bottom - rect.Height));
            return new RectangleF(left, top, rect.Width, rect.Height);
        }

        /// <summary>
        /// Sets the chart's axis ranges to the area covered by the frame.
        /// </summary>
        private void ApplyFrameToChart()
        {
            // Converts the frame's outer bounds from picture box pixels to bitmap pixels by
            // undoing the SizeMode transform, then to data values through the snapshot ranges; it
            // clamps them to those ranges and sets the first X axis, and the first Y axis unless
            // in X-only mode.
            if (chart == null || imageWidth <= 0 || imageHeight <= 0)
            {
                return;
            }

            (double scaleX, double scaleY, double offsetX, double offsetY) = GetImageTransform();
            Rectangle bounds = Frame.Bounds;
            PointF imageTopLeft = new PointF((float)((bounds.Left - offsetX) / scaleX), (float)((bounds.Top - offsetY) / scaleY));
            PointF imageBottomRight = new PointF((float)((bounds.Right - offsetX) / scaleX), (float)((bounds.Bottom - offsetY) / scaleY));
            PointF dataTopLeft = CoordinateMapper.ImageToData(imageTopLeft, snapshotXRange, snapshotYRange, snapshotDataRect);
            PointF dataBottomRight = CoordinateMapper.ImageToData(imageBottomRight, snapshotXRange, snapshotYRange, snapshotDataRect);

            // Min and Max are taken because bitmap Y grows downward, so the top edge maps to the
            // larger Y value.
            double xMin = Math.Min(dataTopLeft.X, dataBottomRight.X);
            double xMax = Math.Max(dataTopLeft.X, dataBottomRight.X);
            double yMin = Math.Min(dataTopLeft.Y, dataBottomRight.Y);
            double yMax = Math.Max(dataTopLeft.Y, dataBottomRight.Y);
            xMin = Math.Max(xMin, snapshotXRange.Min);
            xMax = Math.Min(xMax, snapshotXRange.Max);
            yMin = Math.Max(yMin, snapshotYRange.Min);
            yMax = Math.Min(yMax, snapshotYRange.Max);

            bool xOnly = IsXOnlyMode(chart);
            applyingRange = true;
            chart.BeginUpdate();
            chart.ViewXY.XAxes[0].SetRange(xMin, xMax);
            if (!xOnly)
            {
                chart.ViewXY.YAxes[0].SetRange(yMin, yMax);
            }
            chart.EndUpdate();
            applyingRange = false;

            // The resync puts the frame on the ranges actually set, which can differ from the
            // dragged position after clamping and rounding.
            SyncFrameToChart();
            RepaintFrame();
        }

        #endregion Frame Geometry
    }
}
