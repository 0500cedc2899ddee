using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using LightningChart = ElvaRo.RenderingEngine;
using System.Runtime.InteropServices;
using System.Windows.Markup.Localizer;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11
    {
        [NonSerialized]
        private SharpDX.Direct3D11.Buffer m_constantBufferPerRender;

        [NonSerialized]
        private SharpDX.Direct3D11.Buffer m_constantBufferPerObject;

        [NonSerialized]
        private SharpDX.Direct3D11.Buffer m_constantBufferRoundedLine;

        [NonSerialized]
        internal VertexShader m_vertexShaderPassThrough2D = null;

        [NonSerialized]
        private SharpDX.Direct3D.PrimitiveTopology m_lastPrimitiveTopology = PrimitiveTopology.Undefined;
    }
}
