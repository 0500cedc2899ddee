/*
 * Keeps DirectX 9 font objects keyed by FontKey so they can be disposed together, and wraps
 * SharpDX vertex and index buffers so each one also records the rendering engine it was created
 * for. The wrappers' Release calls the base Dispose directly.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
    [Serializable]
    internal class DirectXFontBuffers
    {
        internal Dictionary<global::FontKey, Font> Fonts
        {
            get { return m_dictFonts; }
        }

        /// <summary>
        /// Takes an array snapshot of the dictionary values first and then disposes every non-null
        /// font in it. The dictionary itself is not modified.
        /// </summary>
        internal void DisposeFonts()
        {
            int count = m_dictFonts.Values.Count;
            Font[] fonts = new Font[count];
            m_dictFonts.Values.CopyTo(fonts, 0);
            for (int i = 0; i < count; i++)
            {
                if (fonts[i] != null)
                {
                    fonts[i].Dispose();
                    fonts[i] = null;
                }
            }
        }

        private Dictionary<global::FontKey, Font> m_dictFonts = new Dictionary<global::FontKey, Font>();
    }
}

internal class OwnedVertexBuffer : VertexBuffer
{
    /// <summary>
    /// NonSerialized keeps the engine reference out of serialized data.
    /// </summary>
    [NonSerialized]
    internal IRenderingEngine Engine;

    public OwnedVertexBuffer(IRenderingEngine engine, Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool)
        : base(device, sizeInBytes, usage, format, pool)
    {
        Engine = engine;
    }

    internal void Release()
    {
        base.Dispose();
    }
}

internal class OwnedIndexBuffer : IndexBuffer
{
    [NonSerialized]
    internal IRenderingEngine Engine;

    public OwnedIndexBuffer(IRenderingEngine engine, Device device, int sizeInBytes, Usage usage, Pool pool, bool sixteenBit)
        : base(device, sizeInBytes, usage, pool, sixteenBit)
    {
        Engine = engine;
    }

    internal void Release()
    {
        base.Dispose();
    }
}
