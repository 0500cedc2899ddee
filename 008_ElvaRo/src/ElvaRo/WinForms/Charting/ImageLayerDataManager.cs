/*
 * Collects LayerImageData entries under a lock on the list and records the layer's state and units
 * per pixel. m_unitsPerPixel stays double.MaxValue until an image arrives. It is then the X range
 * divided by the pixel width of an image's texture.
 */
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
  #region class ImageLayerDataManager.
  /// <summary>
  /// Collects image layer data and keeps the data range.
  /// </summary>
  internal class ImageLayerDataManager
  {
    internal List<LayerImageData> m_images;
    internal ImageLayerState m_state;
    internal double m_minX = double.MaxValue;
    internal double m_minY = double.MaxValue;
    internal double m_maxX = -double.MaxValue;
    internal double m_maxY = -double.MaxValue;
    internal double m_unitsPerPixel = double.MaxValue;

    public ImageLayerDataManager()
    {
      // Starts with room for 10000 images.
      m_images = new List<LayerImageData>(10000);
    }

    public void AddImages(LayerImageData[] images)
    {
      m_state = ImageLayerState.ImagesAdded;
      lock (m_images)
      {
        m_images.AddRange(images);
      }
      // Each non-empty batch recomputes the value from its first image, which needs a non-null
      // m_texture. For example, an X range of 0 to 100 and a texture width of 200 give 0.5 units
      // per pixel.
      if (images.Length > 0)
      {
        float width = images[0].m_texture.GetSize().Width;
        m_unitsPerPixel = (m_maxX - m_minX) / width;
      }
    }

    public void AddImage(LayerImageData image)
    {
      m_state = ImageLayerState.ImagesAdded;
      lock (m_images)
      {
        m_images.Add(image);
      }
      // A single add sets the value only while it still holds the double.MaxValue sentinel, so
      // only the first image's texture width counts.
      if (m_unitsPerPixel == double.MaxValue)
      {
        float width = image.m_texture.GetSize().Width;
        m_unitsPerPixel = (m_maxX - m_minX) / width;
      }
    }

    internal enum ImageLayerState : int
    {
      Idle = 0,
      ImagesAdded = 1,
      Converting = 2,
      Ready = 3,
      Failed = 4,
    }
  }
  #endregion
}
