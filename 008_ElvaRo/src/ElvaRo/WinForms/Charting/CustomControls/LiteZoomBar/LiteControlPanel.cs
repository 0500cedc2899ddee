#nullable enable
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace ElvaRo.WinForms.Charting.CustomControls.LiteZoomBar
{
    /// <summary>
    /// Overlay drawn on top of a PictureBox: redraws the parent's image as its own background, then
    /// tints it, frames it and can draw an error cross.
    /// </summary>
    internal sealed class LiteControlPanel : Control
    {
         public LiteControlPanel() 
        {
            // Double buffering plus painting everything in WM_PAINT avoids flicker when the
            // overlay moves over the image.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);
            BackColor = Color.Transparent;
            TabStop = false;
        }

        /// <summary>
        /// Gets or sets the border color for the zoom bar.
        /// </summary>
        public Color BorderColor { get; set; } = Color.FromArgb(102, 204, 255);

        /// <summary>
        /// Gets or sets the border thickness in pixels for the zoom bar.
        /// </summary>
        public float BorderThickness { get; set; } = 2f;

        /// <summary>
        /// Gets or sets the overlay color applied over the snapshot image.
        /// </summary>
        public Color OverlayColor { get; set; } = Color.Black;

        /// <summary>
        /// Opacity of the overlay color in the range [0, 255], where 0 denotes fully transparent.
        /// </summary>
        public int OverlayOpacity { get; set; } = 153;

        /// <summary>
        /// Indicates whether error indicator should be rendered on the overlay.
        /// </summary>
        public bool ShowError { get; set; } = false;
    
    /// <summary>
    /// Repeats the parent PictureBox's layout maths so the image under this control lines up pixel
    /// for pixel with what the parent shows.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // Prefer painting the underlying PictureBox image if present.
        if (Parent is PictureBox pb && pb.Image != null)
        {
            // Fill background to avoid leftover artifacts when moving/restyling.
            using (var bgBrush = new SolidBrush(pb.BackColor))
            {
                // Clearing with the parent's back colour first keeps stale pixels from showing
                // where the image does not reach, such as the letterbox bands.
                e.Graphics.FillRectangle(bgBrush, e.ClipRectangle);
            }

            int cw = pb.ClientSize.Width,
                ch = pb.ClientSize.Height,
                iw = pb.Image.Width,
                ih = pb.Image.Height;

            double scaleX = 1.0, scaleY = 1.0, offsetX = 0.0, offsetY = 0.0;

            switch (pb.SizeMode)
            {
                case PictureBoxSizeMode.Zoom:
                    // Uniform fit with centring: a 400x200 image in a 200x200 client gives scale
                    // 0.5, a 200x100 drawn size and offsetY 50.
                    double scale = Math.Min((double)cw / iw, (double)ch / ih);
                    double dw = iw * scale;
                    double dh = ih * scale;
                    offsetX = (cw - dw) * 0.5;
                    offsetY = (ch - dh) * 0.5;
                    scaleX = scaleY = scale;
                    break;

                case PictureBoxSizeMode.StretchImage:
                    // Anisotropic scale to exactly fill the client area
                    scaleX = (double)cw / iw;
                    // A zero-size image gives division by zero here and in Zoom; with doubles that
                    // yields Infinity or NaN, not an exception.
                    scaleY = (double)ch / ih;
                    break;

                case PictureBoxSizeMode.CenterImage:
                    scaleX = scaleY = 1.0;
                    // Offsets go negative when the image is larger than the client, which crops it
                    // evenly on both sides.
                    offsetX = (cw - iw) * 0.5;
                    offsetY = (ch - ih) * 0.5;
                    break;

                case PictureBoxSizeMode.Normal:
                default:
                    // Normal and any other mode (such as AutoSize) draw at 1:1 from the top-left
                    // of the parent.
                    scaleX = scaleY = 1.0;
                    break;
            }

            var g = e.Graphics;
            // The saved state also covers the interpolation and pixel-offset settings changed
            // below, so OnPaint starts from the defaults.
            var state = g.Save();
            try
            {
                // Since we're painting in the control's coordinate space (not the parent's),
                // undo the parent offset so the image is drawn at the control origin.
                g.TranslateTransform(-Left, -Top);

                var destRect = new RectangleF(
                    (float)offsetX,
                    (float)offsetY,
                    (float)(iw * scaleX),
                    (float)(ih * scaleY)
                );

                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.DrawImage(pb.Image, destRect);
            }
            finally
            {
                g.Restore(state);
            }
        }
        else
        {
            base.OnPaintBackground(e);
        }
    }

        /// <summary>
        /// Paints the zoom bar control, including overlay and border rendering.
        /// </summary>
        /// <param name="e">Paint event arguments containing the graphics context.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // A collapsed control has nothing to paint, and Width - 1 below would give a negative
            // border rectangle.
            if (Width <= 0 || Height <= 0)
            {
                return;
            }

            var g = e.Graphics;
            // Anti-aliasing and half-pixel offset are off so the border and tint fall on whole
            // pixels.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

            // Draw overlay with configured color and opacity
            using (var overlay = new SolidBrush(Color.FromArgb(
                       Math.Max(0, Math.Min(255, OverlayOpacity)),
                       OverlayColor)))
            {
                e.Graphics.FillRectangle(overlay, ClientRectangle);
            }

            // Draw border with configured thickness and color
            float thickness = (float)Math.Max(1, BorderThickness);

            // The stroke spans [0..Width-1] x [0..Height-1]
            var borderRect = new RectangleF(0f, 0f, Width - 1f, Height - 1f);

            // The error state replaces the configured border colour with red, so BorderColor is
            // ignored while ShowError is true.
            using (var pen = new Pen(ShowError ? Color.Red : BorderColor, thickness))
            {
                // Inset keeps thick strokes inside the rectangle instead of being clipped at the
                // control's edge.
                pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                pen.MiterLimit = 4f;

                e.Graphics.DrawRectangle(pen, borderRect.X, borderRect.Y, borderRect.Width, borderRect.Height);
            }

            // Red error indicator (cross of diagonal lines)
            if (ShowError)
            {
                // The cross is inset by 15% of the shorter side; in a 100x60 control the inset is
                // 9 pixels on every side.
                float length = (float)(0.15f * Math.Min(Width, Height));
                using (var errpen = new Pen(Color.Red, 2))
                {    
                    e.Graphics.DrawLine(errpen, length, length, Width-length, Height-length);
                    e.Graphics.DrawLine(errpen, length, Height-length, Width-length, length);
                }
            }
        }
    }
}
