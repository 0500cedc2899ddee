/*
 * Collects image tiles for a chart image layer in a list that is locked while items are added, and
 * tracks the layer's bounds and an average pixel size. The bounds start inverted (Left and Top at
 * MaxValue, Right and Bottom at MinValue) and nothing here updates them, so callers must set them
 * before adding data. AveragePixelSize is the horizontal span divided by the first image's pixel
 * width. For example, Right - Left = 1000 with a 500-pixel-wide image gives 2.0.
 */
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
    internal class ImageLayerImages
    {
        internal enum State
        {
            Created,
            LoadingImages,
            LoadingImagesFinished,
            ConvertingImagesToTextures,
            TexturesConverted
        }

        internal List<LayerImageData> m_imageData;
        internal double Left = double.MaxValue;
        internal double Top = double.MaxValue;
        internal double Right = double.MinValue;
        internal double Bottom = double.MinValue;

        internal double AveragePixelSize = double.MaxValue;

        internal State m_state = State.Created;

        public ImageLayerImages()
        {
            m_imageData = new List<LayerImageData>(10000);
        }

        public void AddData(LayerImageData[] imageData)
        {
            // The state changes before the lock and outside it, so readers can see LoadingImages
            // while the add is still in progress.
            m_state = State.LoadingImages;
            lock (m_imageData)
            {
                m_imageData.AddRange(imageData);
            }

            // The array overload recomputes the pixel size on every call from element 0, so an
            // empty array reaches this line and throws IndexOutOfRangeException after adding
            // nothing.
            float imageWidth = imageData[0].m_backBufferIdToBeReleased.GetSize().Width;
            AveragePixelSize = (Right - Left) / imageWidth;
        }

        public void AddData(LayerImageData imageData)
        {
            m_state = State.LoadingImages;
            lock (m_imageData)
            {
                m_imageData.Add(imageData);
            }

            // MaxValue is the unset marker, so the single-item overload computes the pixel size
            // only for the first image it adds and keeps that value afterward.
            if (AveragePixelSize == double.MaxValue)
            {
                float imageWidth = imageData.m_backBufferIdToBeReleased.GetSize().Width;
                AveragePixelSize = (Right - Left) / imageWidth;   
            }
        }
    }
}
