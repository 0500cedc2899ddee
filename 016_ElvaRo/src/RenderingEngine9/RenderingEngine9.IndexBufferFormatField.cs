using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9
    {
        [NonSerialized] //not serializable to ensure serialized properties are there and not calculated automatically
        internal IndexBufferFormat m_indexBufferFormat;
    }
}
