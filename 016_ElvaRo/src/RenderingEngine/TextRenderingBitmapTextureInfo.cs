/*
 * One cached square size entry used to draw text: the side length, a bitmap, its drawing context,
 * and an engine texture handle, where -1 means no texture.
 */
namespace ElvaRo.RenderingEngine
{
	#region Text rendering

	#region Support classes for text rendering

	/// <summary>
	/// Support for text rendering.
	/// </summary>
	internal class TextRenderingBitmapTextureInfo
	{
		internal int Size;
		internal System.Drawing.Bitmap Bitmap;
		internal System.Drawing.Graphics GraphicsContext;
		internal int Texture = -1;
	}
	#endregion

	#endregion

}
