using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading.Tasks;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using Format = SharpDX.DXGI.Format;
using MapFlags = SharpDX.Direct3D11.MapFlags;
using MapMode = SharpDX.Direct3D11.MapMode;
using SDXTexture2D = SharpDX.Direct3D11.Texture2D;
using EffectFlags = ElvaRo.RenderingDefinitions.EffectFlags;
using SharpDX.D3DCompiler;
using System.Linq;
using System.Reflection;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.InternalUse;

namespace ElvaRo.RenderingEngine
{
    internal partial class DX11RenderingEngine : RenderingEngineBase, IRenderingEngine3D
    {
        private void CreateInputLayoutIfNull(ref InputLayout inputLayout, CompilationResult shaderByteCode, InputElement[] inputElements, string keyString)
        {
            if (inputLayout == null || inputLayout.IsDisposed)
            {
                inputLayout = new InputLayout(fcwbx, shaderByteCode.Bytecode.Data, inputElements);
            }
        }
        private int CompareAdapterModels(Adapter x, Adapter y)
        {
            if (MathUtils.ConvertToDouble(x.Description.DedicatedVideoMemory) < MathUtils.ConvertToDouble(y.Description.DedicatedVideoMemory))
            {
                return -1;
            }
            else if (MathUtils.ConvertToDouble(x.Description.DedicatedVideoMemory) == MathUtils.ConvertToDouble(y.Description.DedicatedVideoMemory))
            {
                return 0;
            }
            return 1;
        }
        private void doShaderInitConstants()
        {
            // Constant buffer common
            fcwbv.specularAmount = 1.0f;
            fcwbv.diffuseAmount = 1.0F;
            fcwbv.ambientAmount = 0.5F;
            fcwbv.paletteScale = new RawColor4(1, 1, 1, 1);
            fcwbv.paletteBias = new RawColor4(1, 1, 1, 1);
            fcwbv.specularPower = 16.0f;
            fcwbv.fogAmount = 0.0f;
            fcwbv.fogColor = new RawColor4(0, 0, 0, 1);
            fcwbv.opacity = 0.5f;

            fcwbv.uTexTransformX = 1.0f;
            fcwbv.uTexTransformY = 1.0f;
            fcwbv.uTexTransformZ = 1.0f;

            fcwbv.useTextureResource = 0;
            fcwbv.useMultiColor = 0;

            // Shader resources
            if (fcwap.Width != m_iBackBufferW || fcwap.Height != m_iBackBufferH)
            {
                fcwap = new Texture2DDescription();

                fcwap.ArraySize = 1;
                fcwap.BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource;
                fcwap.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;
                fcwap.MipLevels = 1;
                fcwap.OptionFlags = ResourceOptionFlags.None;
                fcwap.SampleDescription.Count = 1;
                fcwap.SampleDescription.Quality = 0;
                fcwap.Usage = ResourceUsage.Default;
                fcwap.Width = m_iBackBufferW;
                fcwap.Height = m_iBackBufferH;
                fcwap.Format = Format.R32G32B32A32_Float;
            }

            fcwao = new ShaderResourceViewDescription();
            fcwao.Buffer.ElementCount = 1;
            fcwao.Dimension = ShaderResourceViewDimension.Texture2D;

            if (fcwaq == null)
            {
                SamplerStateDescription point = new SamplerStateDescription();
                point.AddressU = TextureAddressMode.Border;
                point.AddressV = TextureAddressMode.Border;
                point.AddressW = TextureAddressMode.Border;
                point.Filter = Filter.Anisotropic;
                point.BorderColor = new RawColor4(0, 0, 0, 1);
                this.fcwaq = new SamplerState(fcwbx, point);
            }
        }
        public override void Resize(float w, float h, bool zoomOrPan)
        {
            base.Resize(w, h, zoomOrPan);
            _InitTextureMap();
        }
        /// <summary>
        /// Compiles specified hlsl file that matches with this rendering engine.
        /// See the overload with parameters if you need to specify preprocessor macros.
        /// </summary>
        /// <param name="fileName">Name of the hlsl file that needs to be compiled.</param>
        /// <param name="entryPoint">Identifier for function where hlsl program start flowing.</param>
        /// <param name="profile">Rendering engine specific string identifying the type of the shader.</param>
        internal CompilationResult CompileShader(string fileName, string entryPoint, string profile)
        {
            // Compiler internal optimization level flags.
            ShaderFlags shaderFlags = ShaderFlags.None;
#if (DEBUG)
            shaderFlags = ShaderFlags.Debug | ShaderFlags.SkipOptimization | ShaderFlags.OptimizationLevel0;
#endif
            // Preprocessor macros.
            ShaderMacro[] shaderMacros = getShaderMacrosBasedOnEffect(fileName);

            return CompileShader(fileName, entryPoint, profile, shaderFlags, false, shaderMacros);
        }
        private static int[] getVertexConstantsForShaderFile(EffectFlags effectFlag)
        {
            switch (effectFlag)
            {
                case EffectFlags.BasicEffect:
                case EffectFlags.BasicEffectPhong:
                    return BasicLib.VertexConstDescs;
                case EffectFlags.IntensityEffect2D:
                    return IntensityEffect2DLib.VertexConstDescs;
                case EffectFlags.MultiColorLineEffect:
                    return MultiColorLineEffectLib.VertexConstDescs;
                case EffectFlags.PersistentIntensityEffect:
                    return IntensityEffect3DPersistentHeightmapLib.VertexConstDescs;
                case EffectFlags.BlurEffect:
                    return BlurLib.VertexConstDescs;
                case EffectFlags.VolumeEffect:
                    return VolumeLib.VertexConstDescs;
                default:
                    return new int[0];
            }
        }
        private static ShaderMacro[] getShaderMacrosForEffectFlag(EffectFlags effect)
        {
            ShaderMacro[] sm = new ShaderMacro[0];
            switch (effect)
            {
                case EffectFlags.BasicEffect:
                case EffectFlags.BasicEffectPhong:
                    sm = BasicLib.getShaderMacros();
                    break;
                case EffectFlags.IntensityEffect2D:
                    sm = IntensityEffect2DLib.toShaderMacros(IntensityEffect2DLib.VertexConstDescs);
                    break;
                case EffectFlags.MultiColorLineEffect:
                    sm = MultiColorLineEffectLib.toShaderMacros(MultiColorLineEffectLib.VertexConstDescs);
                    break;
                case EffectFlags.PersistentIntensityEffect:
                    sm = IntensityEffect3DPersistentHeightmapLib.toShaderMacros(IntensityEffect3DPersistentHeightmapLib.VertexConstDescs);
                    break;
                case EffectFlags.BlurEffect:
                    sm = BlurLib.toShaderMacros(BlurLib.VertexConstDescs);
                    break;
                case EffectFlags.VolumeEffect:
                    sm = VolumeLib.toShaderMacros(VolumeLib.VertexConstDescs);
                    break;
            }
            return sm;
        }
        private static ShaderMacro[] getShaderMacrosBasedOnEffect(string fileName)
        {
            return getShaderMacrosForEffectFlag(getShaderFileToEffectFlags(fileName));
        }
        private static EffectFlags getShaderFileToEffectFlags(string fileName)
        {
            switch (fileName)
            {
                case "xySurfaceShader.hlsl":
                    return EffectFlags.BasicEffect;
                case "Intensity2DShader.hlsl":
                    return EffectFlags.IntensityEffect2D;
                case "MultiColorLine2DShader.hlsl":
                    return EffectFlags.MultiColorLineEffect;
                case "IntensityPersistentShader.hlsl":
                    return EffectFlags.PersistentIntensityEffect;
                case "BlurShader.hlsl":
                    return EffectFlags.BlurEffect;
                case "vboxShader.hlsl":
                    return EffectFlags.VolumeEffect;
            }
            return 0;
        }
        internal CompilationResult CompileShader(string fileName, string entryPoint, string profile, [Optional] ShaderMacro[] shaderMacros, [Optional] bool searchForPrecompiledShader)
        {
            // Compiler internal optimization level flags.
            ShaderFlags shaderFlags = ShaderFlags.None;
#if (DEBUG)
            shaderFlags = ShaderFlags.Debug | ShaderFlags.SkipOptimization | ShaderFlags.OptimizationLevel0;
#endif
            return CompileShader(fileName, entryPoint, profile, shaderFlags, searchForPrecompiledShader, shaderMacros);
        }
        private static string getShaderMacroString(ShaderMacro[] shaderMacros, string fileName)
        {
            if (MathUtils.ArraysEqual(getShaderMacrosBasedOnEffect(fileName), shaderMacros))
            {
                return "default";
            }
            else if(shaderMacros == null || shaderMacros.Length == 0)
            {
                return "none";
            }
            else
            {
                string ptr = "";
                for (int i = 0; i < shaderMacros.Length; i++)
                {
                    ShaderMacro sm = shaderMacros[i];
                    if (i != 0)
                    {
                        ptr += "_";
                    }
                    ptr += sm.Name + sm.Definition;
                }
                return ptr;
            }
        }
        /// <summary>
        /// Compiles specified hlsl file.
        /// </summary>
        /// <param name="fileName">Name of the hlsl file that needs to be compiled.</param>
        /// <param name="entryPoint">Identifier for function where hlsl program start flowing.</param>
        /// <param name="profile">Rendering engine specific string identifying the type of the shader.</param>
        /// <param name="shaderFlags">Compiler internal optimization level flags.</param>
        /// <param name="searchForPreCompiledShader">When false, already compiled bytecode is searched first.</param>
        /// <param name="shaderMacros">Preprocessor macros.</param>
        internal CompilationResult CompileShader(string fileName, string entryPoint, string profile, ShaderFlags shaderFlags, [Optional] bool searchForPreCompiledShader, [Optional] ShaderMacro[] shaderMacros, SharpDX.D3DCompiler.EffectFlags effectFlags = 0)
        {
            string hlslCode = "";
            bool SafeSource = true;
            hlslCode = "pack_matrix(row_major) float4x4 uwvp : register(c0);" + fileName;

            string shaderMacroString = getShaderMacroString(shaderMacros, fileName);
            string key = fileName + entryPoint + shaderMacroString;

            #region #1
            CompilationResult sbyteByteCode = null;
            bool success = false;
            if (!searchForPreCompiledShader)
            {
                ShaderBytecode byteCode = null;
                try
                {
                    success = LoadCompliedShaderStringFromResources(key, out byteCode);
                    if (success)
                    {
                        sbyteByteCode = new CompilationResult(byteCode, Result.Ok, "Reusing precompiled shader.");
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
                finally
                {
                    if (byteCode != null)
                    {
                        byteCode.Dispose();
                    }
                }
            }
            #endregion

            if (!success)
            {
                // Invoke MessageOut event
                RaiseMessageOut(MessageSeverity.Warning, EngineMessageType.ShaderLoadingFailed,
                        "Shader loading failed.", string.Format("Entering recovery path. Shader key used: {0}", key), this, this, DateTime.Now);

                #region #2
                string hlslInFile;
                try
                {
                    success = LoadShaderStringFromResources(fileName, out hlslInFile);
                }
                catch (Exception ex)
                {
                    throw new EngineException(EngineMessageType.ShaderLoadingFailed, "Shader file \'" + fileName + "\' loading failed.", DateTime.Now, ex);
                }
                if (!success)
                {
                    throw new EngineException(EngineMessageType.ShaderLoadingFailed, "Shader file \'" + fileName + "\' loading failed.", DateTime.Now, null);
                }

                if (SafeSource)
                {
                    StreamPreprocessor sp = new StreamPreprocessor();
                    hlslInFile = sp.getPreprocessedStream(hlslInFile);
                    sp.Dispose();
                }

                try
                {
                    sbyteByteCode = ShaderBytecode.Compile(hlslInFile, entryPoint, profile, shaderFlags, 0, shaderMacros, null, fileName, SecondaryDataFlags.None);
                }
                catch (Exception exc)
                {
                    string message = "Shader compilation failed (1/2).";
                    logDetailsAboutShaderFailure(exc, ref message);
                    try
                    {
                        sbyteByteCode = ShaderBytecode.Compile(hlslInFile, entryPoint, profile, ShaderFlags.SkipOptimization, 0, shaderMacros, null, fileName, SecondaryDataFlags.None);
                    }
                    catch (Exception exc2)
                    {
                        message += "\n Shader compilation failed (2/2).";
                        logDetailsAboutShaderFailure(exc2, ref message);
                        success = false;
                        exc = exc2;
                    }
                    if (success && sbyteByteCode != null && !sbyteByteCode.HasErrors)
                    {
                        // Invoke MessageOut event
                        RaiseMessageOut(MessageSeverity.Warning, EngineMessageType.ShaderLoadingFailed,
                               message, string.Format("Recovery path: compiled shader contents \n {0}, \n Entry point: {1} \n Shader flags: {2} Exception: {3}", profile, entryPoint, shaderFlags, exc), this, this, DateTime.Now);
                    }
                    else
                    {
                        // Invoke MessageOut event
                        RaiseMessageOut(MessageSeverity.RecoverableError, EngineMessageType.ShaderLoadingFailed,
                               message, string.Format("Error recovery: compiled shader contents \n {0}, \n Entry point: {1} \n Shader flags: {2} Exception: {3}", profile, entryPoint, ShaderFlags.SkipOptimization, exc), this, this, DateTime.Now);
                    }
                }
                if (sbyteByteCode == null)
                {
                    throw new EngineException(EngineMessageType.ShaderLoadingFailed, "Shader file \'" + fileName + "\' compilation failed.", DateTime.Now, null);
                }
                else if (sbyteByteCode.HasErrors)
                {
                    throw new EngineException(EngineMessageType.ShaderLoadingFailed, "Shader file \'" + fileName + "\' compilation failed. Error message:\n" + sbyteByteCode.Message + "\' loading failed.", DateTime.Now, null);
                }

                #endregion
            }

            return sbyteByteCode;
        }
        private void logDetailsAboutShaderFailure(Exception exc, ref string message)
        {
            if (exc is NullReferenceException)
            {
                message += string.Format("Reason is {0}, most possibly the shader compiler library is missing. It may be possible to install it from Windows update. To be able \n " +
                    "display charts in the meantime, this component uses certain level of fall back on the rendering. This may further result in unpredictable output. \n " +
                    "Sometimes ther reason this failure is a corrupted Directx installation / driver or fonts. In these cases try reseting / reinstalling the fonts and DirectX.", exc.ToString());
            }
            else if (exc is OutOfMemoryException)
            {
                message += string.Format("Reason is {0}, most possibly actually out of memory. It may be possible to install this is not possible. To be able \n " +
                   "display charts in the meantime, this component uses certain level of fall back on the rendering. This may further result in unpredictable output.", exc.ToString());
            }
            else if(exc is NotImplementedException)
            {
                message += string.Format("Reason is {0}, this is not available in the platform. To be able \n " +
                   "display charts in the meantime, this component uses certain level of fall back on the rendering. ", exc.ToString());
            }
            else if(exc is ArgumentException)
            {
                ArgumentException args = exc as ArgumentException;
                message += string.Format("ArgumentException : Its likely Argument named: {0} "
                    + "is either corrupt or incorect."
                    + "Exception: {1}", args.ParamName, exc.ToString());
                  
            }
            else if(exc is SharpDXException)
            {
                SharpDXException sdExc = exc as SharpDXException;
                message += string.Format("SharpDXException ({0}): APICode: {1} ; Code: {2} ; Description: {3} ; Module: {4} ; NativeApiCode: {5}  Type: {6}"
                    + "Contact us with the message, complete exception and Codes above."
                    + "Exception: {7}",
                    (exc is CompilationException) ? "CompilationException" : "General",
                    sdExc.Descriptor.ApiCode,
                    sdExc.Descriptor.Code,
                    sdExc.Descriptor.Description,
                    sdExc.Descriptor.Module,
                    sdExc.Descriptor.NativeApiCode,
                    sdExc.Descriptor.Result.ToString(),
                    exc.ToString());
            }
            else
            {
                message += string.Format("Could not find root cause. Contact us with the full message listed in exception {0}.",
                    exc.ToString());
            }
        }

        /// <summary>
        /// Load shader bytecode from resources.
        /// </summary>
        /// <param name="key">Which resource will be loaded.</param>
        /// <returns>If load was successful{true}, otherwise{false}.</returns>
        private bool LoadCompliedShaderStringFromResources(string key, out ShaderBytecode shaderByteCode)
        {
            Stream stream = null;
            shaderByteCode = null;
            try
            {
                Assembly assembly = typeof(DX11RenderingEngine).Assembly;
                string name = assembly.GetManifestResourceNames().FirstOrDefault(s => s.Contains(key + ".txt"));
                if (name != null)
                {
                    stream = assembly.GetManifestResourceStream(name);
                }
                if (stream == null)
                {
                    return false;
                }
                shaderByteCode = ShaderBytecode.Load(stream);
            }
            finally
            {
                ReleaseStream(ref stream);
            }
            return true;
        }

        /// <summary>
        /// Load shader string from resources and set it as shader code that will be compiled.
        /// </summary>
        /// <param name="fileName">Which resource will be loaded.</param>
        /// <returns>If load was successful{true}, otherwise{false}.</returns>
        private bool LoadShaderStringFromResources(string fileName, out string hlslCode)
        {
            hlslCode = "";
            Stream stream = null;
            StreamReader sr = null;
            try
            {
                Assembly assembly = typeof(DX11RenderingEngine).Assembly;
                string name = assembly.GetManifestResourceNames().FirstOrDefault(s => s.Contains(fileName + ".text"));
                if (name != null)
                {
                    stream = assembly.GetManifestResourceStream(name);
                }
                if (stream == null)
                {
                    return false;
                }
                sr = new StreamReader(stream);
                hlslCode = sr.ReadToEnd();
            }
            finally
            {
                ReleaseStream(ref sr);
                ReleaseStream(ref stream);
            }
            return true;
        }

        /// <summary>
        /// Creates three triangle list meshes with the given vertex count and size information.
        /// </summary>
        public override void CreateShapesOutput(int size, int sizeB, int sizeC, int numShapes, bool firstRowAtTop, out IShape tri, out IShape tri2, out IShape tri3)
        {
            int u = 0;

            Mesh m = new Mesh(this);
            Mesh m2 = new Mesh(this);
            Mesh m3 = new Mesh(this);
            m.drawMode = PrimitiveTopology.TriangleList;
            m2.drawMode = PrimitiveTopology.TriangleList;
            m3.drawMode = PrimitiveTopology.TriangleList;

            m.vertexArray = new VertexPosition[numShapes];
            m2.vertexArray = new VertexPosition[numShapes];
            m3.vertexArray = new VertexPosition[numShapes];
            for (u = 0; u < numShapes; u++)
            {
                m.vertexArray[u].sizeInfo = size;
                if (firstRowAtTop)
                {
                    m2.vertexArray[u].sizeInfo = sizeC;
                    m3.vertexArray[u].sizeInfo = sizeB;
                }
                else
                {
                    m2.vertexArray[u].sizeInfo = sizeB;
                    m3.vertexArray[u].sizeInfo = sizeC;
                }
            }
            m.verticeCount = numShapes;
            m2.verticeCount = numShapes;
            m3.verticeCount = numShapes;

            m.stride = 16; //4 * 4 bytes
            m.iae = Mesh.IndexArrayElem.ShortInt16;
            m2.stride = 16; //4 * 4 bytes
            m2.iae = Mesh.IndexArrayElem.ShortInt16;
            m3.stride = 16; //4 * 4 bytes
            m3.iae = Mesh.IndexArrayElem.ShortInt16;

            tri = m;
            tri2 = m2;
            tri3 = m3;
        }
        /// <summary>
        /// Creates or reuses a mesh holding a position array of the given length and sets its primitive topology.
        /// </summary>
        public override void CreateShapesOutput(int numShapes, Primitives primTopology, ref IShape tri)
        {
            Mesh m = tri as Mesh;
            if (m == null)
            {
                m = new Mesh(this);
            }
            else
            {
                var oldBuffer = m.vertexBuffer;
                m.vertexBuffer = null;
                MathUtils.DisposeSafely(oldBuffer);
            }

            m.positionArray = new SharpDX.Vector3[numShapes];
            m.verticeCount = numShapes;

            m.stride = 12; //sizeof Vector3
            m.iae = Mesh.IndexArrayElem.None;

            switch (primTopology)
            {
                case Primitives.Lines:
                case Primitives.IndexedLines:
                    m.drawMode = PrimitiveTopology.LineList;
                    break;
                case Primitives.LineStrip:
                case Primitives.IndexedLineStrip:
                    m.drawMode = PrimitiveTopology.LineStrip;
                    break;
                case Primitives.Triangles:
                case Primitives.IndexedTriangles:
                    m.drawMode = PrimitiveTopology.TriangleList;
                    break;
                default:
                    m.drawMode = PrimitiveTopology.TriangleStrip;
                    break;
            }

            tri = m;
        }
        /// <summary>
        /// Set vertex positions of two triangles starting from the index in the vertexArray.
        /// </summary>
        /// <param name="i">index in array.</param>
        /// <param name="a">first vertex</param>
        /// <param name="b">second vertex</param>
        /// <param name="c">third vertex</param>
        /// <param name="d">fourth vertex</param>
        public override void FillTriangle(ref IShape tri, ref int i, ref SharpDX.Vector3 a, ref SharpDX.Vector3 b, ref SharpDX.Vector3 c, ref SharpDX.Vector3 d, ref SharpDX.Vector3 scale, bool invert)
        {
            Mesh m = tri as Mesh;
            if (m != null)
            {
                m.vertexArray[i++].position = a;
                m.vertexArray[i++].position = b;
                m.vertexArray[i++].position = d;
                m.vertexArray[i++].position = d;
                m.vertexArray[i++].position = c;
                m.vertexArray[i++].position = a;
            }
        }
        /// <summary>
        /// Set vertex positions of two triangles starting from the index in the vertexArray.
        /// </summary>
        /// <param name="i">index in array.</param>
        /// <param name="a">first vertex</param>
        /// <param name="b">second vertex</param>
        /// <param name="c">third vertex</param>
        /// <param name="d">fourth vertex</param>
        public override void FillTriangle2(ref IShape tri, ref int i, ref SharpDX.Vector3 a, ref SharpDX.Vector3 b, ref SharpDX.Vector3 c, ref SharpDX.Vector3 d, ref SharpDX.Vector3 scale, bool invert)
        {
            Mesh m = tri as Mesh;
            if (m != null)
            {
                m.vertexArray[i++].position = a;
                m.vertexArray[i++].position = d;
                m.vertexArray[i++].position = b;
                m.vertexArray[i++].position = b;
                m.vertexArray[i++].position = d;
                m.vertexArray[i++].position = c;
            }
        }

        public override void FillLine(ref IShape tri, ref int i, ref SharpDX.Vector3 position, int sizeOfLine)
        {
            Mesh m = tri as Mesh;
            if (m != null)
            {
                m.positionArray[i++] = position;
                m.positionCount = sizeOfLine;
            }
        }
        /// <summary>
        /// Calculates the shades of the mesh rows in parallel and optionally copies the vertices to the rendering buffers.
        /// </summary>
        public override void CalculateShades(IShape tri, int textureHeight, int textureWidth, int finalWidth, bool dontAllowCopy, bool copyVertexStructure, ref float[] data)
        {
            Mesh mesh = tri as Mesh;
            if (mesh == null)
            {
                return;
            }
            if (mesh.shadeVertexArray == null && mesh.vertexArrayp == null)
            {
                return;
            }
            float[] values = data;
            Parallel.For(0, textureHeight, row => CalculateShadesRow(mesh, row, textureHeight, textureWidth, finalWidth, values));
            if (!dontAllowCopy)
            {
                if (mesh.vertexArrayp != null)
                {
                    FillIndexedMesh<VertexPositionNormal>(mesh.vertexArrayp, mesh.indexArray, copyVertexStructure);
                    return;
                }
                FillIndexedMesh<VertexPositionShade>(mesh.shadeVertexArray, mesh.indexArray, copyVertexStructure);
            }
        }
        /// <summary>
        /// Moves the height values of the mesh one row back and writes a new row from the given data.
        /// </summary>
        public override void ShiftShades(IShape tri, int textureWidth, int textureHeight, int finalWidth, bool dontAllowCopy, bool copyVertexStructure, int newRowIndex, float[] previousData, ref float[] data)
        {
            Mesh mesh = (tri as Mesh);
            if (mesh == null)
            {
                return;
            }
            for (int j = 1; j < textureHeight - 1; j++)
            {
                for (int i = 0; i < textureWidth - 1; i++)
                {
                    int ind = (j * (textureWidth - 1) + i) * 6;
                    int ind2 = ((j - 1) * (textureWidth - 1) + i) * 6;
                    for (int jk = 0; jk < 6; jk++)
                    {
                        if (mesh.vertexArrayp != null)
                        {
                            mesh.vertexArrayp[ind2 + jk].position.Y = mesh.vertexArrayp[ind + jk].position.Y;
                        }
                        else
                        {
                            mesh.shadeVertexArray[ind2 + jk].position.Y = mesh.shadeVertexArray[ind + jk].position.Y;
                        }
                    }
                }
            }

            for (int i = 0; i < textureWidth - 1; i++)
            {
                //adding new line
                int ind2 = (newRowIndex * (textureWidth - 1) + i) * 6;

                if (mesh.vertexArrayp != null)
                {
                    mesh.vertexArrayp[ind2 + 0].position.Y = previousData[i];
                    mesh.vertexArrayp[ind2 + 1].position.Y = previousData[i + 1];
                    mesh.vertexArrayp[ind2 + 2].position.Y = data[i];
                    mesh.vertexArrayp[ind2 + 3].position.Y = data[i];
                    mesh.vertexArrayp[ind2 + 4].position.Y = mesh.vertexArrayp[ind2 + 1].position.Y;
                    mesh.vertexArrayp[ind2 + 5].position.Y = data[i + 1];
                }
                else
                {
                    mesh.shadeVertexArray[ind2 + 0].position.Y = previousData[i];
                    mesh.shadeVertexArray[ind2 + 1].position.Y = previousData[i + 1];
                    mesh.shadeVertexArray[ind2 + 2].position.Y = data[i];
                    mesh.shadeVertexArray[ind2 + 3].position.Y = data[i];
                    mesh.shadeVertexArray[ind2 + 4].position.Y = mesh.shadeVertexArray[ind2 + 1].position.Y;
                    mesh.shadeVertexArray[ind2 + 5].position.Y = data[i + 1];
                }
            }
            if (!dontAllowCopy)
            {
                if (mesh.vertexArrayp != null)
                {
                    FillMesh<VertexPositionNormal>(mesh.vertexArrayp, copyVertexStructure, (mesh.drawMode == PrimitiveTopology.TriangleList));
                    return;
                }
                FillMesh<VertexPositionShade>(mesh.shadeVertexArray, copyVertexStructure, (mesh.drawMode == PrimitiveTopology.TriangleList));
            }
        }
        /// <summary>
        /// Returns the hardware reset state.
        /// </summary>
        public override bool RenderingReady()
        {
            return fcwct;
        }

        /// <summary>
        /// Returns true if the shape is a mesh that has an index array.
        /// </summary>
        /// <param name="tri">IShape object.</param>
        public override bool CopyRelevant(IShape tri)
        {
            Mesh mesh = tri as Mesh;
            return (mesh != null) && (mesh.indexArray != null);

        }
        /// <summary>
        /// Copying vertex information back is not supported by this engine; always returns false.
        /// </summary>
        /// <param name="tri">IShape object.</param>
        public override bool CopyMesh(IShape tri)
        {
            return false;
        }
        /// <summary>
        /// Copying the back buffer is not supported by this engine; always returns false.
        /// </summary>
        public override bool CopyBackBuffer()
        {
            return false;
        }
        /// <summary>
        /// Intersect ray with the triangles of a mesh. Returns the distance of the nearest hit, or float.MaxValue if none was found.
        /// </summary>
        /// <param name="performRotation">If true, the ray is translated by the negated center point before testing.</param>
        /// <param name="scaledCenter">Center point for the bounding box.</param>
        /// <param name="tri">Shape that is probed.</param>
        /// <param name="ray">Ray that probes.</param>
        /// <param name="faceOpposite">Direction used to skip triangles by their normal.</param>
        /// <param name="hit">Point of intersection.</param>
        /// <param name="hitDistance">Distance where first hit occured.</param>
        public override float IntersectBoundingBox(bool performRotation, Vector3 scaledCenter, IShape tri, ref Ray ray, Vector3 faceOpposite, out Vector3 hit, out float hitDistance)
        {
            float dist = float.MaxValue;
            float fHitDistance = -1;
            hitDistance = -1;
            hit = new Vector3(0, 0, 0);

            Vector3 rHit;
            Mesh m = tri as Mesh;
            if (m != null)
            {
                int bBufferLength = 0;
                if (m.indexArray != null && m.vertexArrayp != null)
                {
                    bBufferLength = m.indexArray.Length;

                    for (int jj = 0; jj < bBufferLength; jj += 3)
                    {
                        SharpDX.Vector3 normal = m.vertexArrayp[m.indexArray[jj]].normal;
                        if (!(faceOpposite.X * normal.X + faceOpposite.Y * normal.Y + faceOpposite.Z * normal.Z < 0))
                        {
                            SharpDX.Vector3 v0 = m.vertexArrayp[m.indexArray[jj]].position;
                            SharpDX.Vector3 v1 = m.vertexArrayp[m.indexArray[jj + 1]].position;
                            SharpDX.Vector3 v2 = m.vertexArrayp[m.indexArray[jj + 2]].position;


                            if (performRotation)
                            {
                                Matrix translation = Matrix.Translation(new SharpDX.Vector3(-scaledCenter.X, -scaledCenter.Y, -scaledCenter.Z));
                                SharpDX.Vector3 position;
                                SharpDX.Vector3.TransformCoordinate(ref ray.Position, ref translation, out position);
                                Ray ray2 = new Ray(position, ray.Direction);
                                if (ray2.Intersects(ref v0, ref v1, ref v2, out rHit))
                                {
                                    fHitDistance = Vector3.Distance(ray2.Position, rHit);
                                    if (fHitDistance < dist)
                                    {
                                        SharpDX.Vector3 tt0 = v0;
                                        SharpDX.Vector3 tt1 = v1;
                                        SharpDX.Vector3 tt2 = v2;

                                        IntersectBoundingBoxResolveNormal(ref ray2, ref tt0, ref tt1, ref tt2, ref faceOpposite, out hit, out hitDistance);
                                        dist = fHitDistance;
                                    }
                                }
                            }
                            else
                            {
                                if (ray.Intersects(ref v0, ref v1, ref v2, out rHit))
                                {
                                    fHitDistance = SharpDX.Vector3.Distance(ray.Position, rHit);
                                    if (fHitDistance < dist)
                                    {
                                        SharpDX.Vector3 tt0 = v0;
                                        SharpDX.Vector3 tt1 = v1;
                                        SharpDX.Vector3 tt2 = v2;
                                        IntersectBoundingBoxResolveNormal(ref ray, ref tt0, ref tt1, ref tt2, ref faceOpposite, out hit, out hitDistance);
                                        dist = fHitDistance;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (m.vertexArrayp != null && m.drawMode == PrimitiveTopology.TriangleList)
                {
                    bBufferLength = m.vertexArrayp.Length;
                    for (int jj = 0; jj < bBufferLength; jj += 3)
                    {
                        SharpDX.Vector3 normal = m.vertexArrayp[jj].normal;
                        if (!(faceOpposite.X * normal.X + faceOpposite.Y * normal.Y + faceOpposite.Z * normal.Z < 0))
                        {
                            SharpDX.Vector3 v0 = m.vertexArrayp[jj].position;
                            SharpDX.Vector3 v1 = m.vertexArrayp[jj + 1].position;
                            SharpDX.Vector3 v2 = m.vertexArrayp[jj + 2].position;
                            if (performRotation)
                            {
                                Matrix translation = Matrix.Translation(new SharpDX.Vector3(-scaledCenter.X, -scaledCenter.Y, -scaledCenter.Z));
                                SharpDX.Vector3 position;
                                SharpDX.Vector3.TransformCoordinate(ref ray.Position, ref translation, out position);
                                Ray ray2 = new Ray(position, ray.Direction);
                                if (ray2.Intersects(ref v0, ref v1, ref v2, out rHit))
                                {
                                    fHitDistance = SharpDX.Vector3.Distance(ray2.Position, rHit);
                                    if (fHitDistance < dist)
                                    {
                                        SharpDX.Vector3 tt0 = v0;
                                        SharpDX.Vector3 tt1 = v1;
                                        SharpDX.Vector3 tt2 = v2;
                                        IntersectBoundingBoxResolveNormal(ref ray2, ref tt0, ref tt1, ref tt2, ref faceOpposite, out hit, out hitDistance);
                                        dist = fHitDistance;
                                    }
                                }
                            }
                            else
                            {
                                if (ray.Intersects(ref v0, ref v1, ref v2, out rHit))
                                {
                                    fHitDistance = SharpDX.Vector3.Distance(ray.Position, rHit);
                                    if (fHitDistance < dist)
                                    {
                                        SharpDX.Vector3 tt0 = v0;
                                        SharpDX.Vector3 tt1 = v1;
                                        SharpDX.Vector3 tt2 = v2;
                                        IntersectBoundingBoxResolveNormal(ref ray, ref tt0, ref tt1, ref tt2, ref faceOpposite, out hit, out hitDistance);
                                        dist = fHitDistance;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return dist;
        }
    }
}
