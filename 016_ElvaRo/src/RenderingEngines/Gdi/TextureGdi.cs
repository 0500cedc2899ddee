using System.Drawing;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngines.Gdi
{
	/// <summary>
	/// A bitmap texture of the GDI engine. RenderingEngineGDI.CreateTexture stores one in its texture
	/// container and hands out its id; bitmap point shapes share m_bitmap (not a copy), so the texture
	/// owns the image and disposes it with itself.
	/// </summary>
	internal class TextureGdi : DisposableItem
	{
		internal Image m_bitmap;

		internal TextureGdi(Image bitmap)
		{
			m_bitmap = bitmap;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_bitmap != null)
			{
				m_bitmap.Dispose();
				m_bitmap = null;
			}
			base.Dispose(disposing);
		}
	}
}
