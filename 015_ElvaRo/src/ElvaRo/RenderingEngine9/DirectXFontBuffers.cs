/*
 * Caches Direct3D 9 fonts by FontKey in a dictionary that callers reach through Fonts.
 */
using System;
using System.Collections.Generic;
using SharpDX.Direct3D9;
namespace ElvaRo.RenderingEngine9
{
	[Serializable]
	internal class DirectXFontBuffers
	{
		private Dictionary<FontKey, Font> m_dictFonts = new Dictionary<FontKey, Font>();

		internal Dictionary<FontKey, Font> Fonts { get { return this.m_dictFonts; } }

		/// <summary>
		/// The values are copied to an array first and the fonts are disposed from it. The
		/// dictionary is not cleared, so its entries still refer to the disposed fonts afterwards.
		/// </summary>
		internal void DisposeFonts()
		{
			int count = this.m_dictFonts.Values.Count;
			Font[] arrayRemove = new Font[count];
			this.m_dictFonts.Values.CopyTo(arrayRemove, 0);
			for (int index = 0; index < count; index++)
			{
				if (arrayRemove[index] != null)
				{
					arrayRemove[index].Dispose();
					arrayRemove[index] = null;
				}
			}
		}
	}
}
