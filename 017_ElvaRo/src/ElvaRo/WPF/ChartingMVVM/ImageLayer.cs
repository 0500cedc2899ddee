/*
 * Collects layer images in one shared list and keeps a load status and an average x step. Both
 * AddImages overloads set the status to OK, append under a lock on the list, then divide the x
 * range by the width from an image's bitmap holder.
 */
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.ComponentModel.Design;


namespace ElvaRo.WPF.ChartingMVVM
{
    internal class ImageLayerWrapper
    {
        /// <summary>
        /// List of images.
        /// </summary>
        internal List<LayerImageData> m_images;

		internal Status m_status;

        internal double m_minx = double.MaxValue;

        internal double m_miny = double.MaxValue;

        internal double m_maxx = double.MinValue;

        internal double m_maxy = double.MinValue;

        /// <summary>
        /// double.MaxValue marks the step as not yet computed; the single-image overload tests for
        /// it.
        /// </summary>
        internal double m_averageStepX = double.MaxValue;

        public ImageLayerWrapper()
        {
            this.m_images = new List<LayerImageData>(10000);
        }

        /// <summary>
        /// Add a new image with x/y position, and a image
        /// </summary>
        /// <param name="images">images</param>
        public void AddImages(LayerImageData[] images)
        {
            this.m_status = Status.OK;
            lock(m_images)
            {
                this.m_images.AddRange(images);
            }

            // Needs a non-empty array; recomputed on each call from this batch's first image.
            float w = images[0].m_regHolder.GetSize().Width;
            m_averageStepX = (m_maxx - m_minx) / w;
            return;
        }

        public void AddImages(LayerImageData image)
        {
            this.m_status = Status.OK;
            lock(m_images)
            {
                this.m_images.Add(image);
            }
            // Computed once, from the first image added while the step is unset.
            if(m_averageStepX == double.MaxValue)
            {
                float w = image.m_regHolder.GetSize().Width;
                m_averageStepX = (m_maxx - m_minx) / w;
            }
            return;
        }

        internal enum Status
        {
            /// <summary>
            /// Members run 0 to 4, so Adding equals OK (1) and Uploaded equals Failed (4).
            /// </summary>
            Waiting,
            OK,
            OutOfMemory,
            NoGraphicsDevice,
            Failed,
            // The series' states (SeriesXY/ImageLayer). AddImages sets OK.
            Adding = OK, Completed = OutOfMemory, Converting = NoGraphicsDevice, Uploaded = Failed,
        }

    }
}
