/*
 * Lays a still bitmap of the chart over it while the chart is rearranged for a snapshot, and takes
 * it away again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.CustomControls.LiteZoomBar
{
    public partial class LiteZoomBar
    {
        #region Private Types

        /// <summary>
        /// Covers the chart with a still image of itself while a snapshot is taken.
        /// </summary>
        private sealed class ChartCover : IDisposable
        {
            private readonly PictureBox coverBox;
            private readonly Image coverImage;

            private ChartCover(PictureBox box, Image image)
            {
                coverBox = box;
                coverImage = image;
            }

            /// <summary>
            /// Returns null for a null chart; otherwise it captures the chart's current look into a
            /// picture box that is docked over the chart's child controls and brought to the front.
            /// </summary>
            public static ChartCover Create(LightningChart chart)
            {
                if (chart == null)
                {
                    return null;
                }

                // The cover owns this bitmap and frees it in Dispose.
                Image image = chart.CaptureToBitmap(null);
                PictureBox box = new PictureBox
                {
                    Dock = DockStyle.Fill,
                    SizeMode = PictureBoxSizeMode.StretchImage,
                    Image = image,
                    BackColor = chart.BackColor,
                    Margin = Padding.Empty,
                    TabStop = false
                };
                chart.Controls.Add(box);
                box.BringToFront();
                return new ChartCover(box, image);
            }

            /// <summary>
            /// Removes the box from its parent before disposing it, repaints the parent, then frees
            /// the bitmap; each part's exceptions are swallowed so the second part still runs.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    if (coverBox != null)
                    {
                        Control parent = coverBox.Parent;
                        if (parent != null)
                        {
                            parent.Controls.Remove(coverBox);
                        }
                        coverBox.Dispose();
                        if (parent != null)
                        {
                            parent.Invalidate();
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    coverImage?.Dispose();
                }
                catch
                {
                }
            }
        }

        #endregion Private Types
    }
}
