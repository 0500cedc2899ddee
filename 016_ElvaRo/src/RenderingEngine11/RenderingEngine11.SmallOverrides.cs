using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Shaders11;
using ElvaRo.WPF.BindableCharting;
using Device = SharpDX.Direct3D11.Device;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Members of the Direct3D 11 engine that its callers use.
    /// </summary>
    internal partial class RenderingEngine11
    {
        /// <summary>
        /// The texture that is the current render target, kept beside its index m_iRenderTarget.
        /// </summary>
        [NonSerialized]
        TextureUV m_renderTarget;

        /// <summary>
        /// The 3D axis draw data is not made by this engine (Initialize3DAxisDrawData gives none),
        /// so there are no vertices to allocate.
        /// </summary>
        public override void Initialize3DVertices(int iPointCountMajor, DrawDataType3D ddType, ref DrawData drawData)
        {
            drawData = null;
        }

        /// <summary>
        /// Nothing to move: see Initialize3DVertices.
        /// </summary>
        public override void Update3DAxisPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }

        public override void Update3DAxisNibPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }

        public override void Update3DDrawDataPoint(ref DrawData drawData, ref int iPoint, ref Vector3 data, int color)
        {
        }

        /// <summary>
        /// Multisampling is the engine's anti-aliasing.
        /// </summary>
        public override bool IsAntiAliasSupported()
        {
            return true;
        }

        /// <summary>
        /// A Direct3D 11 device does not change the FPU precision.
        /// </summary>
        public override bool IsFpuPrecisionPreserved()
        {
            return true;
        }

        public override bool IsDrawData3DIndexed(DrawData drawData)
        {
            DrawData11 dd = drawData as DrawData11;
            return dd != null && dd.Index != null && dd.Index.Length > 0;
        }

        /// <summary>
        /// Vertex buffers are sized to the data, so no draw data is too big for one.
        /// </summary>
        public override bool IsDrawDataTooBigForVertexBuffer(DrawData drawData)
        {
            return false;
        }

        /// <summary>
        /// A single-color line: each point gets lineColor, through the per-point overload.
        /// </summary>
        public override LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            int[] colors = points == null ? new int[0] : Enumerable.Repeat(lineColor, points.Length).ToArray();
            return MakeLineDrawData(preferredDDType, ref ddRef, points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, colors);
        }

        public override List<DrawData> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow, int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow, float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh, int colorHigh, int coordsSkipCountFromBeginning)
        {
            return MakeHighLowLineDrawData(aCoords, drawMin, drawMax, dataBreaking, widthLow, linePatternLow, patternScaleLow, aaLow, joinMiteringLow, colorLow, widthHigh, linePatternHigh, patternScaleHigh, aaHigh, joinMiteringHigh, colorHigh, coordsSkipCountFromBeginning);
        }

        /// <summary>
        /// The default macro values of the effect that the flags select.
        /// </summary>
        private static int[] DefaultMacroValues(EffectFlags flags)
        {
            if ((flags & (EffectFlags.BasicEffect | EffectFlags.BasicEffectPhong)) != 0)
                return ShaderEffectBasic.DefaultMacroValues;
            if ((flags & EffectFlags.IntensityEffect2D) != 0)
                return ShaderEffectIntensity2D.DefaultMacroValues;
            if ((flags & EffectFlags.MultiColorLineEffect) != 0)
                return ShaderEffectMultiColorLine.DefaultMacroValues;
            if ((flags & EffectFlags.BlurEffect) != 0)
                return ShaderEffectBlur.DefaultMacroValues;
            if ((flags & EffectFlags.PersistentIntensityEffect) != 0)
                return ShaderEffectPersistenceIntensity.DefaultMacroValues;
            if ((flags & EffectFlags.VolumeEffect) != 0)
                return ShaderEffectVolume.DefaultMacroValues;
            return new int[0];
        }

        /// <summary>
        /// Compiles an entry point of a shader source that the assembly embeds as
        /// "&lt;namespace of this engine&gt;.Shaders.&lt;fileName&gt;.hlsl". A missing resource
        /// throws an EngineException of type ShaderLoadingFailed.
        /// </summary>
        internal CompilationResult GetShaderFromResource(string fileName, string entryPoint, string profile, ShaderFlags flags = ShaderFlags.None, bool debug = false, ShaderMacro[] macros = null, EffectFlags effect = EffectFlags.None)
        {
            string resourceName = typeof(RenderingEngine11).Namespace + ".Shaders." + fileName + ".hlsl";
            using (Stream stream = typeof(RenderingEngine11).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new EngineException(EngineMessageType.ShaderLoadingFailed, "Shader resource " + resourceName + " is not found.", DateTime.Now, null);
                }
                string source = new StreamReader(stream).ReadToEnd();
                if (debug)
                {
                    flags |= ShaderFlags.Debug;
                }
                return ShaderBytecode.Compile(source, entryPoint, profile, flags, macros, fileName);
            }
        }

        /// <summary>
        /// Replaces layout with a new input layout of the elements for the shader's input
        /// signature, named for debugging.
        /// </summary>
        private void UpdateInputLayout(ref InputLayout layout, CompilationResult shader, InputElement[] elements, string name)
        {
            DisposeItem(ref layout);
            if (shader == null || shader.Bytecode == null)
            {
                return;
            }
            layout = new InputLayout(m_device, shader.Bytecode.Data, elements);
            layout.DebugName = name;
        }

        /// <summary>
        /// Neutral per-object values: no transform, opaque, full saturation, white material.
        /// </summary>
        private void Initialize3DBufferPerObject()
        {
            m_bufferPerObject3D.WorldProjection = Matrix.Identity;
            m_bufferPerObject3D.Alpha = 1.0f;
            m_bufferPerObject3D.TextureAlpha = 1.0f;
            m_bufferPerObject3D.ColorSaturation = 1.0f;
            m_bufferPerObject3D.DiffuseColor = new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1);
            m_bufferPerObject3D.SolidFillColor = new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1);
            m_bufferPerObject3D.DirectionalLightCount = 0;
            m_bufferPerObject3D.PointLightCount = 0;
        }

        private static int SortAdapterByIncreasingDedicatedVideoMemory(Adapter a, Adapter b)
        {
            return ((long)a.Description.DedicatedVideoMemory).CompareTo((long)b.Description.DedicatedVideoMemory);
        }

        /// <summary>
        /// Adds the normal of the triangle (center, i, j) of a vertex grid to x, y and z.
        /// </summary>
        private static void AddTriangleNormalToResultantTmp<T>(int center, int i, int j, ref float x, ref float y, ref float z, ref T[] vertices) where T : IPositionContainer, INormalContainer
        {
            Vector3 p0 = vertices[center].Position;
            Vector3 v1 = vertices[i].Position - p0;
            Vector3 v2 = vertices[j].Position - p0;
            Vector3 normal = Vector3.Cross(v1, v2);
            x += normal.X;
            y += normal.Y;
            z += normal.Z;
        }
    }

    /// <summary>
    /// Angle conversion constants.
    /// </summary>
    internal static class MathHelp
    {
        internal const double PI_Over_180 = Math.PI / 180.0;
    }
}
