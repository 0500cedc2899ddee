/*
 * Positions and redraws the frame over the snapshot. Bitmap pixels are mapped to picture box
 * pixels according to SizeMode, the snapshot's plot area is expressed in those pixels, and
 * SyncFrameToChart places the frame over the part of the snapshot ranges the chart now shows.
 * SetFrameBounds is where the frame's bounds change, and it also repaints the area the frame left.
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
        #region Private Methods

        /// <summary>
        /// Returns how snapshot bitmap pixels map to the PictureBox client area for its current SizeMode.
        /// </summary>
        private (double scaleX, double scaleY, double offsetX, double offsetY) GetImageTransform()
        {
            // Identity transform before any snapshot exists.
            if (imageWidth <= 0 || imageHeight <= 0)
            {
                return (1, 1, 0, 0);
            }

            PictureBox pictureBox = this.pictureBox;
            int clientWidth = pictureBox.ClientSize.Width;
            int clientHeight = pictureBox.ClientSize.Height;

            switch (pictureBox.SizeMode)
            {
                case PictureBoxSizeMode.Zoom:
                    {
                        // Example: an 800×200 bitmap in a 600×160 client gives scale min(0.75,
                        // 0.8) = 0.75, drawn size 600×150 and offset (0, 5).
                        double scale = Math.Min(clientWidth / imageWidth, clientHeight / imageHeight);
                        double drawnClientWidth = imageWidth * scale;
                        double drawnClientHeight = imageHeight * scale;
                        double offsetX = (clientWidth - drawnClientWidth) / 2.0;
                        double offsetY = (clientHeight - drawnClientHeight) / 2.0;
                        return (scale, scale, offsetX, offsetY);
                    }

                case PictureBoxSizeMode.StretchImage:
                    // Scales each axis independently, no centering offset.
                    return (clientWidth / imageWidth, clientHeight / imageHeight, 0, 0);

                case PictureBoxSizeMode.CenterImage:
                    // Offsets are negative when the bitmap is larger than the client area.
                    return (1, 1, (clientWidth - imageWidth) / 2.0, (clientHeight - imageHeight) / 2.0);

                case PictureBoxSizeMode.Normal:
                default:
                    return (1, 1, 0, 0);
            }
        }

        /// <summary>
        /// Plot area of the snapshot in PictureBox client coordinates.
        /// </summary>
        private RectangleF GetPlotAreaRect()
        {
            (double scaleX, double scaleY, double offsetX, double offsetY) = GetImageTransform();

            // Continuing the zoom example, a plot rectangle at bitmap X 40 lands at 0 + 40·0.75 =
            // 30 px.
            return new RectangleF(
                (float)(offsetX + snapshotDataRect.X * scaleX),
                (float)(offsetY + snapshotDataRect.Y * scaleY),
                (float)(snapshotDataRect.Width * scaleX),
                (float)(snapshotDataRect.Height * scaleY));
        }

        /// <summary>
        /// Moves the frame so that it shows the chart's current axis ranges.
        /// </summary>
        private void SyncFrameToChart()
        {
            if (chart == null || imageWidth <= 0 || imageHeight <= 0 || snapshotInProgress)
            {
                return;
            }

            ValueRange xRange = new ValueRange(chart.ViewXY.XAxes[0].m_dMinimum, chart.ViewXY.XAxes[0].m_dMaximum);
            ValueRange yRange = new ValueRange(chart.ViewXY.YAxes[0].m_dMinimum, chart.ViewXY.YAxes[0].m_dMaximum);
            // Only the part of the chart's ranges inside the snapshot ranges can be shown; e.g.
            // chart X 50..150 on snapshot 0..100 shows 50..100.
            ValueRange visibleX = Intersect(xRange, snapshotXRange);
            ValueRange visibleY = Intersect(yRange, snapshotYRange);
            RectangleF plotArea = GetPlotAreaRect();

            if (IsXOnlyMode(chart))
            {
                // With no X overlap the frame covers the whole plot area.
                if (visibleX.Max <= visibleX.Min)
                {
                    SetFrameBounds(Rectangle.Round(plotArea), false);
                    Frame.BringToFront();
                    return;
                }

                PointF stripStart = CoordinateMapper.DataToImage(new PointF((float)visibleX.Min, (float)snapshotYRange.Max), snapshotXRange, snapshotYRange, snapshotDataRect);
                PointF stripEnd = CoordinateMapper.DataToImage(new PointF((float)visibleX.Max, (float)snapshotYRange.Min), snapshotXRange, snapshotYRange, snapshotDataRect);
                (double stripScaleX, double stripScaleY, double stripOffsetX, double stripOffsetY) = GetImageTransform();
                RectangleF strip = new RectangleF(
                    (float)(stripOffsetX + Math.Min(stripStart.X, stripEnd.X) * stripScaleX),
                    (float)(stripOffsetY + Math.Min(stripStart.Y, stripEnd.Y) * stripScaleY),
                    (float)(Math.Abs(stripEnd.X - stripStart.X) * stripScaleX),
                    (float)(Math.Abs(stripEnd.Y - stripStart.Y) * stripScaleY));
                // The strip spans the full plot height; only its horizontal extent comes from the
                // data.
                strip.Y = plotArea.Top;
                strip.Height = plotArea.Height;
                float left = Math.Max(plotArea.Left, strip.Left);
                float right = Math.Min(plotArea.Right, strip.Right);
                // Keeps the frame at least one pixel wide.
                if (right <= left)
                {
                    right = left + 1f;
                }
                strip = new RectangleF(left, plotArea.Top, right - left, plotArea.Height);
                RectangleF clampedStrip = ClampRect(strip, plotArea);
                Rectangle stripBounds = new Rectangle(
                    (int)Math.Round((double)clampedStrip.Left),
                    (int)Math.Round((double)clampedStrip.Top),
                    Math.Max(1, (int)Math.Round((double)clampedStrip.Width)),
                    Math.Max(1, (int)Math.Round((double)clampedStrip.Height)));
                SetFrameBounds(stripBounds, false);
                Frame.BringToFront();
                return;
            }

            // When the chart shows nothing inside the snapshot, the frame covers the plot area
            // with the error state set.
            if (visibleX.Max <= visibleX.Min || visibleY.Max <= visibleY.Min)
            {
                SetFrameBounds(Rectangle.Round(plotArea), true);
                Frame.BringToFront();
                return;
            }

            // The top-left corner uses the Y maximum because bitmap Y points down.
            PointF topLeft = CoordinateMapper.DataToImage(new PointF((float)visibleX.Min, (float)visibleY.Max), snapshotXRange, snapshotYRange, snapshotDataRect);
            PointF bottomRight = CoordinateMapper.DataToImage(new PointF((float)visibleX.Max, (float)visibleY.Min), snapshotXRange, snapshotYRange, snapshotDataRect);
            (double scaleX, double scaleY, double offsetX, double offsetY) = GetImageTransform();
            RectangleF clamped = ClampRect(new RectangleF(
                (float)(offsetX + Math.Min(topLeft.X, bottomRight.X) * scaleX),
                (float)(offsetY + Math.Min(topLeft.Y, bottomRight.Y) * scaleY),
                (float)(Math.Abs(bottomRight.X - topLeft.X) * scaleX),
                (float)(Math.Abs(bottomRight.Y - topLeft.Y) * scaleY)), plotArea);
            Rectangle bounds = new Rectangle(
                (int)Math.Round((double)clamped.Left),
                (int)Math.Round((double)clamped.Top),
                Math.Max(1, (int)Math.Round((double)clamped.Width)),
                Math.Max(1, (int)Math.Round((double)clamped.Height)));
            SetFrameBounds(bounds, false);
            Frame.BringToFront();
        }

        /// <summary>
        /// Copies the border colour and thickness from the options to the frame and repaints it.
        /// </summary>
        private void ApplyOptionsToFrame()
        {
            if (Frame == null)
            {
                return;
            }
            Frame.BorderColor = options.BorderColor;
            Frame.BorderThickness = (float)options.BorderThickness;
            Frame.Invalidate(false);
        }

        /// <summary>
        /// Update paints at once instead of waiting for the next paint message.
        /// </summary>
        private void RepaintFrame()
        {
            Frame.Invalidate(false);
            Frame.Update();
        }

        /// <summary>
        /// Does nothing when neither the bounds nor the error state changed; otherwise it moves the
        /// frame and repaints the union of the old and new bounds, padded by the border plus 2 px
        /// (at least 2, e.g. border 3 gives 5), so no trace of the old border stays.
        /// </summary>
        private void SetFrameBounds(Rectangle bounds, bool outOfRange)
        {
            // X-only mode never shows the error state.
            if (IsXOnlyMode(chart))
            {
                outOfRange = false;
            }

            Rectangle oldBounds = Frame.Bounds;
            bool boundsChanged = oldBounds != bounds;
            bool stateChanged = Frame.ShowError != outOfRange;
            if (!boundsChanged && !stateChanged)
            {
                return;
            }

            Frame.ShowError = outOfRange;
            Frame.Bounds = bounds;

            Rectangle dirty = Rectangle.Union(oldBounds, bounds);
            int pad = (int)Math.Ceiling((double)Math.Max(2f, Frame.BorderThickness + 2f));
            dirty.Inflate(pad, pad);
            if (pictureBox != null)
            {
                pictureBox.Invalidate(dirty, false);
                pictureBox.Update();
            }
            Frame.Invalidate(false);
        }

        #endregion Private Methods
    }
}
