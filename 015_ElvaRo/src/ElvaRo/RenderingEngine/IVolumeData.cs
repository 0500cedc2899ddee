/*
 * Disposable volume data contract that adds its own call to release a texture.
 */
using System;
using SharpDX;

namespace ElvaRo.RenderingEngine
{
    internal interface IVolumeData : IDisposable
    {
        void DisposeTexture();
    }
}
