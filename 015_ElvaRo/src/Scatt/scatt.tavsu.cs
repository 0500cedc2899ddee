/*
 * Builds and fills Direct3D 9 vertex and index buffers from vertex and index data, reusing a
 * buffer that is still live and large enough. It also reads the render target back into bitmaps or
 * byte arrays. It turns chart light lists into fixed-function lights and matching named values on
 * rbeoc, and produces renderers for two-colored band quads and for line strips with arrow, bar,
 * circle or square caps. The methods share engine state: rbeph is passed to every buffer and
 * surface creation and receives lights and clip planes, m_bIsWPFControl picks the memory pool and
 * the readback path, and rbems picks how cap triangles are stored. Each buffer carries a
 * BufferInfo in its Tag that records its allocated size and the number of elements last written.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingEngine;

namespace Scatt
{
    partial class DirectX9RenderingEngine : RenderingEngineBase
    {
        /// <summary>
        /// Returns a DirectX9VertexBuffer holding buff's vertices, or null when buff is not
        /// DirectX9VertexData. The byte size and vertex format come from ContentType, but the data
        /// written comes from whichever vertex array is non-null, so the two must agree for the
        /// buffer to be large enough.
        /// </summary>
        public override object NewVertexBuffer(object vertexBuffer, RDPrimitiveRenderer buff, bool bDynamic)
        {
            DirectX9VertexData VBuff = buff as DirectX9VertexData;

            // On this null return nothing is disposed or created, and vertexBuffer is left as it
            // was.
            if (VBuff == null)
            {
                return null;
            }

            // Stays 0, with the format left at None, when ContentType matches no branch or when
            // the Triangles or TexturedTriangles array is null.
            int iCreateBuffLength = 0;
            DirectX9VertexBuffer dxVertexBuffer = vertexBuffer as DirectX9VertexBuffer;
            VertexFormat vertexFormat = VertexFormat.None;

            if (VBuff.ContentType == VertexContentType.Triangles)
            {
                if (VBuff.NormalColorVertices != null)
                {
                    vertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                    // Example: 100 vertices need 100 * 28 = 2800 bytes.
                    iCreateBuffLength = VBuff.NormalColorVertices.Length * 28;
                }
            }
            else if (VBuff.ContentType == VertexContentType.TexturedTriangles)
            {
                if (VBuff.TexturedVertices != null)
                {
                    vertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;
                    iCreateBuffLength = VBuff.TexturedVertices.Length * PositionNormalTextureVertex.Size;
                }
            }
            else if (VBuff.ContentType == VertexContentType.Lines || VBuff.ContentType == VertexContentType.LineStrip)
            {
                // The Lines, LineStrip, Mesh and Points branches read their array's Length with no
                // null check, so data of these kinds must carry the matching array.
                vertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                iCreateBuffLength = VBuff.ColorVertices.Length * 16;
            }
            else if (VBuff.ContentType == VertexContentType.Mesh || VBuff.ContentType == VertexContentType.Mesh)
            {
                vertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                iCreateBuffLength = VBuff.MeshVertices.Length * MeshVertex.Size;
            }
            else if (VBuff.ContentType == VertexContentType.Points)
            {
                vertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                // Example: 50 points give 50 * 16 = 800 bytes.
                iCreateBuffLength = VBuff.PointVertices.Length * 16;
            }

            bool recreateVertexBuffer = false;

            // A live buffer is kept only while the size in its BufferInfo tag is at least the new
            // length. For example, a 4000-byte buffer is reused for 2800 bytes, but a 2000-byte
            // one is disposed and replaced, so buffers never shrink here.
            if (dxVertexBuffer != null && !dxVertexBuffer.IsDisposed) 
            {
                if (((BufferInfo)(vertexBuffer as DirectX9VertexBuffer).Tag).SizeInBytes < iCreateBuffLength)
                {
                    DisposeVertexBuffer(dxVertexBuffer);
                    dxVertexBuffer = null;
                    recreateVertexBuffer = true;
                }
            }
            else
            {
                recreateVertexBuffer = true;
            }

            // Dynamic buffers go in the default pool with dynamic usage. In WPF mode static
            // buffers also go in the default pool; otherwise they go in the managed pool, which
            // Direct3D 9 backs with a system-memory copy and restores after a device reset.
            if (recreateVertexBuffer)
            {
                if (bDynamic)
                {
                    dxVertexBuffer = new DirectX9VertexBuffer(this, rbeph, iCreateBuffLength, Usage.Dynamic | Usage.WriteOnly, vertexFormat, Pool.Default);
                }
                else if (m_bIsWPFControl)
                {
                    dxVertexBuffer = new DirectX9VertexBuffer(this, rbeph, iCreateBuffLength, Usage.WriteOnly, vertexFormat, Pool.Default);
                }
                else
                {
                    dxVertexBuffer = new DirectX9VertexBuffer(this, rbeph, iCreateBuffLength, Usage.WriteOnly, vertexFormat, Pool.Managed);
                }

                // The tag is set only on creation, so a reused buffer keeps the larger size it was
                // first made with, and later calls compare against that.
                BufferInfo newInfo = new BufferInfo();
                newInfo.SizeInBytes = iCreateBuffLength;
                dxVertexBuffer.Tag = newInfo;
                RegisterVertexBuffer(dxVertexBuffer);
            }

            // iLockSize is the whole allocation, not the new data size, so a reused 4000-byte
            // buffer is locked in full while only 2800 bytes are written. ElementCount, reset
            // here, tells how many vertices are valid.
            BufferInfo bufferInfo = (BufferInfo)dxVertexBuffer.Tag;
            int iLockSize = bufferInfo.SizeInBytes;
            bufferInfo.ElementCount = 0;

            // The write order checks arrays by presence, not by ContentType, so the first non-null
            // array wins; PointVertices is checked last.
            if (VBuff.NormalColorVertices != null)
            {
                // The stream from Lock is written from offset 0, and Unlock runs before the stream
                // is disposed at the end of the block.
                using (SharpDX.DataStream ds = dxVertexBuffer.Lock(0, iLockSize, LockFlags.None))
                {
                    ds.WriteRange(VBuff.NormalColorVertices);
                    dxVertexBuffer.Unlock();
                }
                bufferInfo.ElementCount = VBuff.NormalColorVertices.Length;
            }
            else if (VBuff.TexturedVertices != null)
            {
                using (SharpDX.DataStream ds = dxVertexBuffer.Lock(0, iLockSize, LockFlags.None))
                {
                    ds.WriteRange(VBuff.TexturedVertices);
                    dxVertexBuffer.Unlock();
                }
                bufferInfo.ElementCount = VBuff.TexturedVertices.Length;
            }
            else if (VBuff.ColorVertices != null)
            {
                using (SharpDX.DataStream ds = dxVertexBuffer.Lock(0, iLockSize, LockFlags.None))
                {
                    ds.WriteRange(VBuff.ColorVertices);
                    dxVertexBuffer.Unlock();
                }
                bufferInfo.ElementCount = VBuff.ColorVertices.Length;
            }
            else if (VBuff.MeshVertices != null)
            {
                using (SharpDX.DataStream ds = dxVertexBuffer.Lock(0, iLockSize, LockFlags.None))
                {
                    ds.WriteRange(VBuff.MeshVertices);
                    dxVertexBuffer.Unlock();
                }
                bufferInfo.ElementCount = VBuff.MeshVertices.Length;
            }
            else if (VBuff.PointVertices != null)
            {
                using (SharpDX.DataStream ds = dxVertexBuffer.Lock(0, iLockSize, LockFlags.None))
                {
                    ds.WriteRange(VBuff.PointVertices);
                    dxVertexBuffer.Unlock();
                }
                bufferInfo.ElementCount = VBuff.PointVertices.Length;
            }

            // When every vertex array is null nothing is written, ElementCount stays 0 and the
            // buffer keeps its previous contents.
            return dxVertexBuffer;
        }

        /// <summary>
        /// Returns a DirectX9IndexBuffer filled from buff's indices, or null when buff is not
        /// DirectX9IndexData or carries neither index array. Reuse follows the vertex-buffer rule,
        /// but the index width must also match.
        /// </summary>
        public override object NewIndexBuffer(object indexBuffer, RDPrimitiveRenderer buff, bool bDynamic)
        {
            DirectX9IndexData VBuff = buff as DirectX9IndexData;

            if (VBuff == null)
            {
                return null;
            }

            if (VBuff.Indices32 == null && VBuff.Indices16 == null)
            {
                return null;
            }

            int ibuffSize = 0;
            DirectX9IndexBuffer dxIndexBuffer = indexBuffer as DirectX9IndexBuffer;
            bool b16bitIndices = false;

            // The 32-bit array takes precedence when both are set. For example, 300 ushort indices
            // need 600 bytes and 300 uint indices need 1200.
            if (VBuff.Indices32 != null)
            {
                ibuffSize = VBuff.Indices32.Length * sizeof(uint);
            }
            else if (VBuff.Indices16 != null)
            {
                ibuffSize = VBuff.Indices16.Length * sizeof(ushort);
                b16bitIndices = true;
            }

            bool recreateIndexBuffer = false;

            if (dxIndexBuffer != null && !dxIndexBuffer.IsDisposed)
            {
                // Reused only when large enough and created with the same index width.
                if (((BufferInfo)dxIndexBuffer.Tag).SizeInBytes < ibuffSize
                    || (dxIndexBuffer.Description.Format == SharpDX.Direct3D9.Format.Index16) != b16bitIndices)
                {
                    // Example: a 2000-byte 16-bit buffer is replaced for 1200 bytes of 32-bit
                    // indices even though it is large enough.
                    DisposeIndexBuffer(dxIndexBuffer);
                    dxIndexBuffer = null;
                    recreateIndexBuffer = true;
                }
            }
            else
            {
                recreateIndexBuffer = true;
            }

            // Pool and usage follow the same three-way choice as for vertex buffers, and the index
            // width is fixed at creation.
            if (recreateIndexBuffer)
            {
                if (bDynamic)
                {
                    dxIndexBuffer = new DirectX9IndexBuffer(this, rbeph, ibuffSize, Usage.Dynamic | Usage.WriteOnly, Pool.Default, b16bitIndices);
                }
                else if (m_bIsWPFControl)
                {
                    dxIndexBuffer = new DirectX9IndexBuffer(this, rbeph, ibuffSize, Usage.WriteOnly, Pool.Default, b16bitIndices);
                }
                else
                {
                    dxIndexBuffer = new DirectX9IndexBuffer(this, rbeph, ibuffSize, Usage.WriteOnly, Pool.Managed, b16bitIndices);
                }

                BufferInfo newInfo = new BufferInfo();
                newInfo.SizeInBytes = ibuffSize;
                dxIndexBuffer.Tag = newInfo;
                RegisterIndexBuffer(dxIndexBuffer);
            }

            // The lock spans the full recorded size, which can exceed the new data when the buffer
            // is reused. ElementCount gives the valid index count.
            BufferInfo bufferInfo = (BufferInfo)dxIndexBuffer.Tag;
            bufferInfo.ElementCount = 0;

            if (VBuff.Indices32 != null)
            {
                using (SharpDX.DataStream ds = dxIndexBuffer.Lock(0, bufferInfo.SizeInBytes, LockFlags.None))
                {
                    ds.WriteRange(VBuff.Indices32);
                    dxIndexBuffer.Unlock();
                }
                bufferInfo.ElementCount = VBuff.Indices32.Length;
            }
            else if (VBuff.Indices16 != null)
            {
                using (SharpDX.DataStream ds = dxIndexBuffer.Lock(0, bufferInfo.SizeInBytes, LockFlags.None))
                {
                    ds.WriteRange(VBuff.Indices16);
                    dxIndexBuffer.Unlock();
                }
                bufferInfo.ElementCount = VBuff.Indices16.Length;
            }

            return dxIndexBuffer;
        }
        
        
        #region Snapshot

        /// <summary>
        /// Creates LC Bitmap out of the backbuffer.
        /// </summary>
        /// <returns>LC Bitmap</returns>
        public override RDBitmap Snapshot(ElvaRo.WPF.Charting.BitmapAntialiasOptions bmpopt)
        {    
            // An invalid engine returns before any render target is fetched, so nothing needs
            // releasing.
            if (!IsValid())
            {
                return null;
            }
            
            RDBitmap LCbmp = null;

            // Disposed after either branch below has run, including when a SharpDX failure was
            // reported.
            Surface backBuffer = rbeph.GetRenderTarget(0);

            // The copy path runs only without multisampling, and in WPF mode rbepi must also be
            // true; otherwise the bitmap is built straight from the render target.
            // GetRenderTargetData needs a non-multisampled source and a system-memory destination
            // of matching size and format, hence the offscreen plain surface with the back buffer
            // format, m_iBackBufferW, m_iBackBufferH and Pool.SystemMemory.
            if (m_bIsWPFControl ? rbeov.MultiSampleType == MultisampleType.None && rbepi : rbeov.MultiSampleType == MultisampleType.None)
            {
                try
                {
                    Surface bmp = Surface.CreateOffscreenPlain(rbeph, m_iBackBufferW, m_iBackBufferH, rbeov.BackBufferFormat, Pool.SystemMemory);

                    rbeph.GetRenderTargetData(backBuffer, bmp);

                    LCbmp = new DirectX9Bitmap(bmp);
                    // The temporary system-memory surface is released right after DirectX9Bitmap
                    // is built from it.
                    bmp.Dispose();
                }
                catch (SharpDXException ex)
                {
                    // The failure is reported as a warning instead of being thrown, and LCbmp
                    // stays null.
                    HandleExceptionEvent(MessageSeverity.Warning, EngineMessageType.SharpDXError, ex.ResultCode.ToString(), ex.Message, this, ex.Source, DateTime.Now);
                }
            }
            else
            {
                try
                {
                    LCbmp = new DirectX9Bitmap(backBuffer);
                }
                catch (SharpDXException ex)
                {
                    HandleExceptionEvent(MessageSeverity.Warning, EngineMessageType.SharpDXError, ex.ResultCode.ToString(), ex.Message, this, ex.Source, DateTime.Now);
                }
            }

            // RDAddBitmapAntiAlias receives LCbmp as it stands, which is null after a reported
            // failure.
            if (bmpopt != null)
            {
                LCbmp = RenderingEngineBase.RDAddBitmapAntiAlias(LCbmp, bmpopt);
            }

            backBuffer.Dispose();

            return LCbmp;
        }

        #endregion

        #region Snapshot to Buffer

        /// <summary>
        /// Copies the current render target into a byte array through DirectX9Bitmap.LockAsBinary
        /// and reports size and pixel format through the out parameters. These stay -1, -1 and None
        /// when there is no render target and null is returned.
        /// </summary>
        public override byte[] SnapshotToBuffer(out int width, out int height, out ElvaRo.WPF.Charting.PixelFormat format)
        {            
            width = -1;
            height = -1;
            format = ElvaRo.WPF.Charting.PixelFormat.None;

            Surface backBuffer = rbeph.GetRenderTarget(0);

            if (backBuffer == null)
            {
                return null;
            }
            
            // A format other than A8R8G8B8 raises a warning but does not stop the copy. format is
            // set to ARGB further down on the path that returns data.
            if (backBuffer.Description.Format != SharpDX.Direct3D9.Format.A8R8G8B8)
            {
                HandleExceptionEvent(MessageSeverity.Warning, EngineMessageType.InvalidSaveFileFormat, Chart3DResources.ERR_EXC_InvalidSaveFileFormatType, Chart3DResources.ERR_EXC_InvalidBackbufferFormatType, this, this, DateTime.Now);
                format = ElvaRo.WPF.Charting.PixelFormat.None;
            }
            
            // The bitmap is built directly from the render target surface, without the
            // system-memory copy that Snapshot makes when multisampling is off.
            DirectX9Bitmap LCbmp = new DirectX9Bitmap(backBuffer);
            ElvaRo.RenderingDefinitions.SizeFloat siz = LCbmp.GetSize();

            // The float size is cast to int, truncating any fraction toward zero.
            width = (int)siz.Width;
            height = (int)siz.Height;

            format = ElvaRo.WPF.Charting.PixelFormat.ARGB;

            //last is bool bgrRequired
            byte[] data = LCbmp.LockAsBinary(false);
            backBuffer.Dispose();
            return data;
        }

        #endregion

        #region Snapshot to DirectXBitmap

        /// <summary>
        /// Passes the Bmp image format and availableVideoMem unchanged to CreateSnapshotBitmap; -1
        /// is used when the caller gives no value.
        /// </summary>
        public override RDBitmap SnapshotToDirectXBitmap(int availableVideoMem=-1)
        {
            return CreateSnapshotBitmap(ImageFileFormat.Bmp, availableVideoMem);
        }
      
        #endregion

        #region Check context state

        /// <summary>
        /// Checks if DirectX rendering device context has some problems.
        /// </summary>
        /// <returns>True if device context is OK</returns>
        public override bool CheckContextState()
        {
            // Only WPF mode is checked, and it needs both m_dxDeviceGood and a non-null
            // m_sharedDeviceSurface. Outside WPF mode the result is always true.
            if (this.m_bIsWPFControl)
            {
                if (m_dxDeviceGood == false)
                {
                    return false;
                }

                if (m_sharedDeviceSurface == null)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Surface coloring

        /// <summary>
        /// Sets whether the dominant color is used for surfaces.
        /// </summary>
        public override void UseDominantColorForSurface(bool value)
        {
            rbepg = value;
        }

        #endregion

        #region Set lights

        /// <summary>
        /// Programs light slots 0, 1, 2 and so on in list order. When rbeoc is set, it also writes
        /// matching counts, directions, positions, colors and attenuations as named values. A null
        /// list returns before anything changes, so earlier lights, rbenf and the counters stay as
        /// they were.
        /// </summary>
        public override void SetLights(
            RDLight3DList list, Vector3 lightPointPosition)
        {
            if (list == null)
            {
                return;
            }

            // rbenf is rebuilt from scratch, so it holds exactly this list's lights in slot order.
            rbenf.Clear();

            // m_lightPointPosition keeps the shared position used by lights flagged
            // isPositionCentral; it is also written to rbeoc as LightPointPosition.
            m_lightPointPosition = lightPointPosition;
            int i = 0;
            rbeqn = 0;
            rbeqm = 0;
            List<RDLight3D> spotSources = new List<RDLight3D>();
            List<RDLight3D> pointSources = new List<RDLight3D>();

            foreach (RDLight3D itr in list)
            {                
                Light light = new Light();

                // Each color is converted through its ARGB integer into a Color4.
                light.Ambient = new SharpDX.Color4(itr.ambientColor.ARGB());
                light.Diffuse = new SharpDX.Color4(itr.diffuseColor.ARGB());
                light.Specular = new SharpDX.Color4(itr.specularColor.ARGB());
                
                // Only Directional maps to a directional light. Every other lighting type becomes
                // a point light, including types that are counted in neither list below.
                if (itr.lightingType == LightingType.Directional)
                {
                    light.Type = LightType.Directional;
                }
                else
                {
                    light.Type = LightType.Point;
                }

                // Lights flagged isPositionCentral all sit at lightPointPosition instead of their
                // own position.
                if (itr.isPositionCentral)
                {
                    light.Position = lightPointPosition;
                }
                else
                {
                    light.Position = new Vector3((float)itr.position.X, (float)itr.position.Y, (float)itr.position.Z);
                }

                // itr.direction is treated as a target point, and the direction is that target
                // minus the position. Example: position (0, 0, 10) and direction (0, 0, 0) give
                // (0, 0, -10).
                light.Direction = new Vector3(
                    (float)itr.direction.X - light.Position.X,
                    (float)itr.direction.Y - light.Position.Y,
                    (float)itr.direction.Z - light.Position.Z);

                light.Falloff = (float)itr.falloff;
                // The angle in degrees becomes Phi in radians, and Theta is half of it. For
                // example, 60 degrees give Phi ≈ 1.047 and Theta ≈ 0.524.
                light.Phi = (float)(itr.angleDegrees * Math.PI / 180.0);
                light.Theta = light.Phi / 2f;
                // Range is the same fixed 5000 for every light, whatever the list holds.
                light.Range = 5000;

                light.Attenuation0 = (float)itr.attenuationConstant;
                light.Attenuation1 = (float)itr.attenuationLinear;
                light.Attenuation2 = (float)itr.attenuationQuadratic;
                // Direct3D 9 divides by Attenuation0 + Attenuation1·d + Attenuation2·d², so
                // all-zero attenuation is turned into 1, 0, 0, which keeps the light unattenuated.
                // The values written to rbeoc later use the raw attenuations, not this
                // substitution.
                if (itr.attenuationConstant == 0 && itr.attenuationLinear == 0 && itr.attenuationQuadratic == 0)
                {
                    light.Attenuation0 = 1;
                }
                // i advances for every entry, disabled ones included, so each slot number equals
                // the light's list position.
                rbeph.SetLight(i, ref light);
                rbeph.EnableLight(i, itr.enabled);
                rbenf.Add(light);


                i++;
                // rbeqm counts directional lights and rbeqn point lights. These counts bound the
                // loops below, which read spotSources and pointSources in the same order.
                if (itr.lightingType == LightingType.Directional)
                {
                    rbeqm++;
                    spotSources.Add(itr);
                }
                else if (itr.lightingType == LightingType.Point)
                {
                    rbeqn++;
                    pointSources.Add(itr);
                }
            }

            // The named values are written only when rbeoc is non-null; the fixed-function lights
            // above are set either way.
            if (rbeoc != null)
            {
                rbeoc.SetValue(("cuiNumberOfSpotSources"), rbeqn);
                // The directional count rbeqm is set here, and the directional lights are
                // collected in spotSources.
                rbeoc.SetValue(("cuiNumberOfDirectionalSources"), rbeqm);
                rbeoc.SetValue(("LightPointPosition"), lightPointPosition);

                for (int j = 0; j < rbeqm; j++)
                {
                    RDLight3D s1 = spotSources[j];
                    Vector3 v1 = new Vector3((float)s1.position.X, (float)s1.position.Y, (float)s1.position.Z);
                    if (s1.isPositionCentral)
                    {
                        v1 = lightPointPosition;
                    }
                    Vector3 dir = new Vector3((float)s1.direction.X - v1.X, (float)s1.direction.Y - v1.Y, (float)s1.direction.Z - v1.Z);
                    // This direction is normalized, unlike the fixed-function direction set above.
                    // For example, (0, 0, -10) becomes (0, 0, -1).
                    dir.Normalize();
                    rbeoc.SetValue(string.Format(("DirectionalLightingdirection[{0}]"), j), dir);
                    rbeoc.SetValue(string.Format(("DirectionalLightingdiffColor[{0}]"), j), RDColorHelper.LightColorToColor4(spotSources[j].diffuseColor));
                    rbeoc.SetValue(string.Format(("DirectionalLightingspecColor[{0}]"), j), RDColorHelper.LightColorToColor4(spotSources[j].specularColor));
                }
                for (int j = 0; j < rbeqn; j++)
                {
                    // Point entries take their position from itr.position through ToVector3.
                    rbeoc.SetValue(string.Format(("PointLightingposition[{0}]"), j), pointSources[j].position.ToVector3());
                    rbeoc.SetValue(string.Format(("PointLightingdiffColor[{0}]"), j), RDColorHelper.LightColorToColor4(pointSources[j].diffuseColor));
                    rbeoc.SetValue(string.Format(("PointLightingspecColor[{0}]"), j), RDColorHelper.LightColorToColor4(pointSources[j].specularColor));
                    rbeoc.SetValue(string.Format(("PointLightingattenuation[{0}]"), j), new Vector3(
                        (float)pointSources[j].attenuationConstant,
                        (float)pointSources[j].attenuationLinear,
                        (float)pointSources[j].attenuationQuadratic));
                }
            }
        }

        /// <summary>
        /// Turns off slots 0 through 9 only; rbenf, the counters and the rbeoc values are left
        /// untouched.
        /// </summary>
        public override void DisableLights()
        {
            SetLightings(false);
        }

        private void SetLightings(bool value)
        {
            // Always covers ten slots, however many lights SetLights programmed.
            for (int i = 0; i < 10; i++)
            {
                rbeph.EnableLight(i, value);
            }
        }

        public override void SetClipPlane(int index, RawVector4 v)
        {
            // Does nothing when rbeph is null.
            if (rbeph != null)
            {
                rbeph.SetClipPlane(index, v);
            }
        }

        #endregion

        #region Rectangle

        /// <summary>
        /// Splits the band between consecutive points into two-colored triangles by comparing the
        /// truncated right and left X values at both ends of each segment. Where right is at or
        /// below left, the triangles get color1; where it is above, color2; when the order flips
        /// inside a segment, the segment is split at the diagonals' intersection. color1 triangles
        /// end up in primRenderer and color2 triangles in quadsInFrontOfZero, and both old
        /// renderers are freed before being replaced.
        /// </summary>
        public override void Rectangle(ref RDPrimitiveRenderer primRenderer, RenderPoint[] points, float colorTransitionZWidth,
            float zDepth, bool reverseColors, bool useWhiteColors,
            ColorRD quadColor1,
            ColorRD quadColor2,
            ref RDPrimitiveRenderer quadsInFrontOfZero)
        {
            // quadsInFrontOfZero is reset to an empty renderer first, so it holds a valid renderer
            // even on the early return below.
            RDPrimitiveRenderer.Free(quadsInFrontOfZero);
            quadsInFrontOfZero = new DirectX9PrimitiveRenderer(this);

            // With no points, both outputs become empty renderers, and returning here also keeps
            // the list capacity (points.Length - 1) * 2 from going negative. One point gives no
            // segments, so both outputs become renderers of empty lists.
            if (points.Length < 1)
            {
                RDPrimitiveRenderer.Free(primRenderer);
                primRenderer = new DirectX9PrimitiveRenderer(this);
                return;
            }
            List<RDPrimitiveRenderer> color1Primitives = new List<RDPrimitiveRenderer>((points.Length - 1) * 2);
            List<RDPrimitiveRenderer> color2Primitives = new List<RDPrimitiveRenderer>((points.Length - 1) * 2);
            PointFloat[] triangleConnector = new PointFloat[6];
            PointFloat[] triangle = new PointFloat[3];
            PointFloat p1;
            PointFloat p2;
            PointFloat p3;
            PointFloat p4;
            PointFloat c;
            // n points form n - 1 segments, each running from points[i] to points[i + 1].
            int uiPointCount = points.Length - 1;
            int uiC1 = quadColor1.ARGB();
            int uiC2 = quadColor2.ARGB();

            // useWhiteColors sets both colors to white, so the split still happens but both halves
            // look the same.
            if (useWhiteColors)
            {
                uiC1 = uiC2 = ColorRD.White.ARGB();
            }

            for (int i = 0; i < uiPointCount; i++)
            {
                float fx1 = points[i].rightX;
                float fy1 = points[i].rightY;
                float fzdx1 = points[i].leftX;
                float fzdy1 = points[i].leftY;
                float fx2 = points[i + 1].rightX;
                float fy2 = points[i + 1].rightY;
                float fzdx2 = points[i + 1].leftX;
                float fzdy2 = points[i + 1].leftY;

                // reverseColors swaps the two ends of the segment, so the start and end
                // comparisons below trade places.
                if (reverseColors)
                {
                    float ifFloatHelper = fx1;
                    fx1 = fx2;
                    fx2 = ifFloatHelper;

                    ifFloatHelper = fy1;
                    fy1 = fy2;
                    fy2 = ifFloatHelper;

                    ifFloatHelper = fzdx1;
                    fzdx1 = fzdx2;
                    fzdx2 = ifFloatHelper;

                    ifFloatHelper = fzdy1;
                    fzdy1 = fzdy2;
                    fzdy2 = ifFloatHelper;
                }

                // ifYMin and ifYMax become the minimum and maximum of the four values at the start
                // point, and ifXMin and ifXMax those of the four at the end point. They are used
                // as the Y extents of the start and end edges. Example: start values fx1 3, fy1 7,
                // fzdx1 5, fzdy1 2 give ifYMin 2 and ifYMax 7.
                float ifYMin = fzdx1;
                float ifYMax = fzdy1;
                float ifXMax = fy2;
                float ifXMin = fx2;

                if (fzdy1 < ifYMin)
                {
                    ifYMin = fzdy1;
                }
                if (fx1 < ifYMin)
                {
                    ifYMin = fx1;
                }
                if (fy1 < ifYMin)
                {
                    ifYMin = fy1;
                }

                if (fzdx1 > ifYMax)
                {
                    ifYMax = fzdx1;
                }
                if (fx1 > ifYMax)
                {
                    ifYMax = fx1;
                }
                if (fy1 > ifYMax)
                {
                    ifYMax = fy1;
                }

                if (fzdy2 < ifXMin)
                {
                    ifXMin = fzdy2;
                }
                if (fzdx2 < ifXMin)
                {
                    ifXMin = fzdx2;
                }
                if (fy2 < ifXMin)
                {
                    ifXMin = fy2;
                }

                if (fzdy2 > ifXMax)
                {
                    ifXMax = fzdy2;
                }
                if (fzdx2 > ifXMax)
                {
                    ifXMax = fzdx2;
                }
                if (fx2 > ifXMax)
                {
                    ifXMax = fx2;
                }

                // The transition widths serve as the X coordinates of the segment's start and end
                // edges.
                float fTransWidth = points[i].fTransitionWidth;
                float fTransInc = points[i + 1].fTransitionWidth;

                // When reversed, the widths swap and shift by half a unit: 10 and 20 become 19.5
                // and 10.5.
                if (reverseColors)
                {
                    float fTemp = fTransWidth;
                    fTransWidth = fTransInc - 0.5f;
                    fTransInc = fTemp + 0.5f;
                }

                // Equal widths would give a zero-width quad, so the end edge moves half a unit: 10
                // and 10 become 10 and 10.5.
                if (fTransInc == fTransWidth)
                {
                    fTransInc += 0.5f;
                }

                //Which is more left

                fx1 = (int)fx1;
                fx2 = (int)fx2;
                fzdx1 = (int)fzdx1;
                fzdx2 = (int)fzdx2;

                // Right X at or below left X at both ends: the whole quad goes to color1 as two
                // triangles, (start bottom, start top, end top) and (start bottom, end top, end
                // bottom). The X values were truncated just above, so 3.9 and 3.2 both count as 3
                // and compare equal.
                if (fx1 <= fzdx1 && fx2 <= fzdx2)
                {
                    triangleConnector[0].X = fTransWidth;
                    triangleConnector[0].Y = ifYMin;
                    triangleConnector[1].X = fTransWidth;
                    triangleConnector[1].Y = ifYMax;
                    triangleConnector[2].X = fTransInc;
                    triangleConnector[2].Y = ifXMax;
                    triangleConnector[3].X = fTransWidth;
                    triangleConnector[3].Y = ifYMin;
                    triangleConnector[4].X = fTransInc;
                    triangleConnector[4].Y = ifXMax;
                    triangleConnector[5].X = fTransInc;
                    triangleConnector[5].Y = ifXMin;
                    RDPrimitiveRenderer m1 = null;
                    RenderFromTriangles(ref m1,
                                        triangleConnector,
                                        uiC1,//color1,
                                        false);

                    color1Primitives.Add(m1);
                }
                else if (fzdx1 < fx1 && fzdx2 < fx2)
                {
                    // Left X below right X at both ends: the same two-triangle quad goes to
                    // color2.
                    triangleConnector[0].X = fTransWidth;
                    triangleConnector[0].Y = ifYMin;
                    triangleConnector[1].X = fTransWidth;
                    triangleConnector[1].Y = ifYMax;
                    triangleConnector[2].X = fTransInc;
                    triangleConnector[2].Y = ifXMax;
                    triangleConnector[3].X = fTransWidth;
                    triangleConnector[3].Y = ifYMin;
                    triangleConnector[4].X = fTransInc;
                    triangleConnector[4].Y = ifXMax;
                    triangleConnector[5].X = fTransInc;
                    triangleConnector[5].Y = ifXMin;

                    RDPrimitiveRenderer m2 = null;
                    RenderFromTriangles(ref m2,
                                        triangleConnector,
                                        uiC2,// color2,
                                        false);

                    color2Primitives.Add(m2);
                }
                //Find line intersection
                else if (fx1 < fzdx1 && fzdx2 < fx2)
                {
                    // The order flips from right below left at the start to left below right at
                    // the end. The diagonals p1–p4 and p2–p3 are intersected at c; the start side
                    // p1, p2, c gets color1 and the end side c, p4, p3 gets color2.
                    p1.X = fTransWidth;
                    p1.Y = ifYMin;
                    p2.X = fTransWidth;
                    p2.Y = ifYMax;
                    p3.X = fTransInc;
                    p3.Y = ifXMin;
                    p4.X = fTransInc;
                    p4.Y = ifXMax;

                    bool bLinesIntersect = RenderingEngineBase.GetLineIntersectionPoint(p1, p4, p2, p3, out c);

                    triangle[0] = p1;
                    triangle[1] = p2;

                    //If no intersection, use heuristics.
                    if (!bLinesIntersect)
                    {
                        // X sits on the start edge and Y is the mean of the four extents. For
                        // example, 2, 7, 4 and 9 give 5.5.
                        float middleY = (ifYMin + ifYMax + ifXMin + ifXMax) / 4f;
                        c.X = fTransWidth;
                        c.Y = middleY;
                    }

                    triangle[2] = c;

                    RDPrimitiveRenderer temp = null;
                    RenderFromTriangles(ref temp,
                       triangle,
                       uiC1,
                       false);

                    color1Primitives.Add(temp);

                    triangle[0] = c;
                    triangle[1] = p4;
                    triangle[2] = p3;

                    temp = null;
                    RenderFromTriangles(ref temp,
                       triangle,
                       uiC2,
                       false);
                    color2Primitives.Add(temp);
                }
                else if (fx1 == fzdx1)
                {
                    // Equal truncated X at the start: a single triangle p1, p4, p3 from the start
                    // bottom to the end edge, colored by comparing the two X values at the end.
                    p1.X = fTransWidth;
                    p1.Y = ifYMin;
                    p3.X = fTransInc;
                    p3.Y = ifXMin;
                    p4.X = fTransInc;
                    p4.Y = ifXMax;

                    triangle[0] = p1;
                    triangle[1] = p4;
                    triangle[2] = p3;

                    if (fzdx2 < fx2)
                    {
                        RDPrimitiveRenderer temp = null;
                        RenderFromTriangles(ref temp,
                            triangle,
                            uiC2,
                            false);

                        color2Primitives.Add(temp);
                    }
                    else
                    {
                        RDPrimitiveRenderer temp = null;
                        RenderFromTriangles(ref temp,
                            triangle,
                            uiC1,
                            false);

                        color1Primitives.Add(temp);
                    }
                }
                else if (fzdx2 == fx2)
                {
                    // Equal truncated X at the end: a single triangle p1, p2, p3 spanning the
                    // start edge and the end bottom, colored by comparing the two X values at the
                    // start.
                    p1.X = fTransWidth;
                    p1.Y = ifYMin;
                    p2.X = fTransWidth;
                    p2.Y = ifYMax;
                    p3.X = fTransInc;
                    p3.Y = ifXMin;

                    triangle[0] = p1;
                    triangle[1] = p2;
                    triangle[2] = p3;

                    if (fx1 < fzdx1)
                    {
                        RDPrimitiveRenderer temp = null;
                        RenderFromTriangles(ref temp,
                            triangle,
                            uiC1,
                            false);
                        color1Primitives.Add(temp);
                    }
                    else
                    {
                        RDPrimitiveRenderer temp = null;
                        RenderFromTriangles(ref temp,
                            triangle,
                            uiC2,
                            false);
                        color2Primitives.Add(temp);
                    }
                }
                else
                {
                    // Reached for the opposite flip, left below right at the start and right below
                    // left at the end. With an intersection, the start side p1, p2, c gets color2
                    // and the end side c, p4, p3 gets color1; without one, only p1, p2, p3 is
                    // drawn, in color2.
                    p1.X = fTransWidth;
                    p1.Y = ifYMin;
                    p2.X = fTransWidth;
                    p2.Y = ifYMax;
                    p3.X = fTransInc;
                    p3.Y = ifXMin;
                    p4.X = fTransInc;
                    p4.Y = ifXMax;

                    //Find line intersection 
                    bool bLinesIntersect = RenderingEngineBase.GetLineIntersectionPoint(p1, p4, p2, p3, out c);

                    RDPrimitiveRenderer temp = null;
                    if (bLinesIntersect)
                    {
                        triangle[0] = p1;
                        triangle[1] = p2;
                        triangle[2] = c;

                        RenderFromTriangles(ref temp,
                            triangle,
                            uiC2,
                            false);

                        color2Primitives.Add(temp);

                        triangle[0] = c;
                        triangle[1] = p4;
                        triangle[2] = p3;

                        temp = null;
                        RenderFromTriangles(ref temp,
                            triangle,
                            uiC1,
                            false);

                        color1Primitives.Add(temp);
                    }
                    else
                    {
                        triangle[0] = p1;
                        triangle[1] = p2;
                        triangle[2] = p3;

                        RenderFromTriangles(ref temp,
                            triangle,
                            uiC2,
                            false);

                        color2Primitives.Add(temp);
                    }
                }
            }


            // Each list is merged into one renderer by GetRenderer; the empty renderer made at the
            // start is freed first.
            RDPrimitiveRenderer.Free(quadsInFrontOfZero);
            quadsInFrontOfZero = GetRenderer(color2Primitives, false, true);
            RDPrimitiveRenderer.Free(primRenderer);
            primRenderer = GetRenderer(color1Primitives, false, true);
        }

        #endregion

        #region LineStrip

        /// <summary>
        /// Builds the line renderer for points plus optional start and end cap renderers. Arrow
        /// caps replace the matching line end with the point GetModifiedStartPoint returns, while
        /// circle and square caps are drawn over the unchanged end. The shortened ends go into a
        /// copy, so the caller's array is not modified.
        /// </summary>
        public override void LineStrip(
            PointFloat[] points, float thickness, ResamplingMode mode, int uiResamplingPeriod,
            LineType lineType, LinePattern linePattern, int color1,
            LineCapStyle capStyle, float startCapSizeMultip, LineCapStyle endCapStyle, float endCapSizeMultip, float endCapScale,
            ref RDPrimitiveRenderer quadRendererRight,
            ref RDPrimitiveRenderer capStartRenderer,
            ref RDPrimitiveRenderer capEndRenderer)
        {       
            // Fewer than two points return without touching any ref renderer. A cap style with no
            // branch below likewise leaves its cap renderer as passed in.
            if (points == null || points.Length < 2)
            {
                return;
            }

            int uiPointCount = points.Length;

            PointFloat firstPoint = points[0];
            PointFloat lastPoint = points[uiPointCount - 1];

            int uiColor = color1; 

            //DrawStartCap
            if (capStyle == LineCapStyle.Arrow || capStyle == LineCapStyle.ArrowWithBar)
            {
                // distance is the arrow's base width and side its height, sqrt(d² - (d/2)²) ≈
                // 0.866·d. For example, thickness 2 and multiplier 1 give distance 6 and side ≈
                // 5.196.
                float distance = thickness * 3 * startCapSizeMultip;
                float side = (float)Math.Sqrt((distance * distance) - ((distance / 2) * (distance / 2)));
                PointFloat modified;

                // The arrow is built only when GetModifiedStartPoint succeeds, and the line then
                // starts from the returned point instead of points[0]. On failure there is neither
                // an arrow nor a shifted start.
                if (RenderingEngineBase.GetModifiedStartPoint(points[0], points[1], side, out modified))
                {
                    firstPoint = modified;

                    Vector2 newModifiedPoint;

                    TriangleVertex[] triangleForArrow = new TriangleVertex[3];

                    triangleForArrow[0].X = points[0].X;
                    triangleForArrow[0].Y = points[0].Y;
                    triangleForArrow[0].Color = uiColor;

                    float angle = RenderingEngineBase.Angle(points[0].X, points[0].Y, points[1].X, points[1].Y);

                    // The tip sits at points[0]. The two base corners (±distance/2, side) are
                    // rotated by angle minus cfPI_Per2 and then moved to the tip; SharpDX
                    // multiplies row vectors, so the left matrix applies first.
                    Matrix matrixRot
                        = Matrix.RotationZ(angle - cfPI_Per2)
                            * Matrix.Translation(triangleForArrow[0].X, triangleForArrow[0].Y, 0.0f);

                    newModifiedPoint.X = distance / 2;
                    newModifiedPoint.Y = side;

                    newModifiedPoint = Vector2.TransformCoordinate(newModifiedPoint, matrixRot);

                    triangleForArrow[1].X = newModifiedPoint.X;
                    triangleForArrow[1].Y = newModifiedPoint.Y;
                    triangleForArrow[1].Color = uiColor;

                    newModifiedPoint.X = -distance / 2;
                    newModifiedPoint.Y = side;

                    newModifiedPoint = Vector2.TransformCoordinate(newModifiedPoint, matrixRot);

                    triangleForArrow[2].X = newModifiedPoint.X;
                    triangleForArrow[2].Y = newModifiedPoint.Y;
                    triangleForArrow[2].Color = uiColor;

                    DirectX9PrimitiveRenderer rectangleRenderer = new DirectX9PrimitiveRenderer(this);
                    rectangleRenderer.ContentType = PrimitiveContentType.Triangles;

                    // rbems decides whether the arrow is stored as Triangles directly or converted
                    // to ColorVertices.
                    if (rbems)
                    {
                        rectangleRenderer.Triangles = triangleForArrow;
                    }
                    else
                    {
                        rectangleRenderer.ColorVertices = TrianglesToColorVertices(triangleForArrow);
                    }


                    // ArrowWithBar adds a rectangle of width 1 and height distance at the tip,
                    // rotated by the negated angle in degrees. GetRenderer merges it with the
                    // arrow.
                    if (capStyle == LineCapStyle.ArrowWithBar)
                    {
                        RDPrimitiveRenderer lineRenderer = null; //Renderer will assign a component from the collector.

                        RDPointShapeInfo pRect = new RDPointShapeInfo(PointShape.Rectangle, 1.0f, distance, uiColor, uiColor, uiColor, uiColor,
                            0.0f, (float)RenderingEngineBase.RadToDegree(-angle), 1.0f);
                        pRect.Orientation = ShapeOrientation.Default;
                        pRect.Placement = ShapePlacement.FromPoint;

                        RenderFromArrays(ref lineRenderer, new PointFloat[1] { points[0] }, pRect, false, false, null, PointColoringTarget.Off);

                        capStartRenderer = GetRenderer(new List<RDPrimitiveRenderer>() { rectangleRenderer, lineRenderer }, 0f, false);
                    }
                    else
                    {
                        capStartRenderer = rectangleRenderer;
                    }
                }
            }
            else if (capStyle == LineCapStyle.Circle)
            {
                // Circle and square start caps are 3·thickness wide at points[0] and leave the
                // line's start unchanged.
                RDPointShapeInfo pRect = new RDPointShapeInfo(PointShape.Circle, thickness * 3, thickness * 3, uiColor, uiColor, uiColor, uiColor,
                    0.0f, 0.0f, 1.0f);
                pRect.Orientation = ShapeOrientation.Default;
                pRect.Placement = ShapePlacement.FromPoint;

                RenderFromArrays(ref capStartRenderer, new PointFloat[1] { points[0] }, pRect, true, false, null, PointColoringTarget.Off);
            }
            else if (capStyle == LineCapStyle.Square)
            {
                RDPointShapeInfo pRect = new RDPointShapeInfo(PointShape.Rectangle, thickness * 3, thickness * 3, uiColor, uiColor, uiColor, uiColor,
                    0.0f, 0.0f, 1.0f);
                pRect.Orientation = ShapeOrientation.Default;
                pRect.Placement = ShapePlacement.FromPoint;

                RenderFromArrays(ref capStartRenderer, new PointFloat[1] { points[0] }, pRect, true, false, null, PointColoringTarget.Off);
            }

            //DrawEndCap
            if (endCapStyle == LineCapStyle.Arrow || endCapStyle == LineCapStyle.ArrowWithBar)
            {
                // The end arrow scales its shape by endCapScale: the height is multiplied and the
                // base width divided. For example, distance 6, side 5.196 and scale 2 give side ≈
                // 10.39 and distance 3.
                float distance = thickness * 3 * endCapSizeMultip;
                float side = (float)Math.Sqrt((distance * distance) - ((distance / 2) * (distance / 2)));

                //Shorten distance
                side *= endCapScale;
                distance = distance / endCapScale;

                PointFloat modified;

                // A failing GetModifiedStartPoint leaves lastPoint at the original end and
                // capEndRenderer as passed in.
                if (RenderingEngineBase.GetModifiedStartPoint(points[uiPointCount - 1], points[uiPointCount - 2], side, out modified))
                {
                    lastPoint = modified;

                    Vector2 newModifiedPoint;

                    TriangleVertex[] triangleForArrow = new TriangleVertex[3];

                    triangleForArrow[0].X = points[uiPointCount - 1].X;
                    triangleForArrow[0].Y = points[uiPointCount - 1].Y;
                    triangleForArrow[0].Color = uiColor;

                    // The angle runs from the last point back toward the previous one, so the same
                    // corner construction as the start cap points this arrow the other way.
                    float angle = RenderingEngineBase.Angle(points[uiPointCount - 1].X, points[uiPointCount - 1].Y,
                        points[uiPointCount - 2].X, points[uiPointCount - 2].Y);

                    Matrix matrixRot
                        = Matrix.RotationZ(angle - cfPI_Per2)
                            * Matrix.Translation(triangleForArrow[0].X, triangleForArrow[0].Y, 0.0f);

                    newModifiedPoint.X = distance / 2;
                    newModifiedPoint.Y = side;

                    newModifiedPoint = Vector2.TransformCoordinate(newModifiedPoint, matrixRot);

                    triangleForArrow[1].X = newModifiedPoint.X;
                    triangleForArrow[1].Y = newModifiedPoint.Y;
                    triangleForArrow[1].Color = uiColor;

                    newModifiedPoint.X = -distance / 2;
                    newModifiedPoint.Y = side;

                    newModifiedPoint = Vector2.TransformCoordinate(newModifiedPoint, matrixRot);

                    triangleForArrow[2].X = newModifiedPoint.X;
                    triangleForArrow[2].Y = newModifiedPoint.Y;
                    triangleForArrow[2].Color = uiColor;

                    DirectX9PrimitiveRenderer rectangleRenderer = new DirectX9PrimitiveRenderer(this);
                    rectangleRenderer.ContentType = PrimitiveContentType.Triangles;

                    if (rbems)
                    {
                        rectangleRenderer.Triangles = triangleForArrow;
                    }
                    else
                    {
                        rectangleRenderer.ColorVertices = TrianglesToColorVertices(triangleForArrow);
                    }

                    if (endCapStyle == LineCapStyle.ArrowWithBar)
                    {
                        // The bar gets an extra 180 degrees because the angle here runs from the
                        // end back into the line.
                        RDPointShapeInfo pRect = new RDPointShapeInfo(PointShape.Rectangle, 1.0f, distance, uiColor, uiColor, uiColor, uiColor,
                            0.0f, (float)RenderingEngineBase.RadToDegree(-angle) + 180f, 1.0f);
                        pRect.Orientation = ShapeOrientation.Default;
                        pRect.Placement = ShapePlacement.FromPoint;

                        RDPrimitiveRenderer lineRenderer = null; //Renderer will assign a component from the collector.

                        RenderFromArrays(ref lineRenderer, new PointFloat[1] { points[uiPointCount - 1] }, pRect, false, false, null, PointColoringTarget.Off);

                        capEndRenderer = GetRenderer(new List<RDPrimitiveRenderer>() { rectangleRenderer, lineRenderer }, 0f, false);
                    }
                    else
                    {
                        capEndRenderer = rectangleRenderer;
                    }
                }
            }
            else if (endCapStyle == LineCapStyle.Circle)
            {
                //Shorten distance
                float endCapSizeMultipGood = thickness * 3 / endCapScale;

                // End circle and square caps are 3·thickness divided by endCapScale. For example,
                // thickness 2 and scale 2 give 3.
                RDPointShapeInfo pRect = new RDPointShapeInfo(PointShape.Circle, endCapSizeMultipGood, endCapSizeMultipGood, uiColor, uiColor, uiColor, uiColor,
                    0.0f, 0.0f, 1.0f);
                pRect.Orientation = ShapeOrientation.Default;
                pRect.Placement = ShapePlacement.FromPoint;

                RenderFromArrays(ref capEndRenderer, new PointFloat[1] { points[uiPointCount - 1] }, pRect, true, false, null, PointColoringTarget.Off);
            }
            else if (endCapStyle == LineCapStyle.Square)
            {
                //Shorten distance
                float endCapSizeMultipGood = thickness * 3 / endCapScale;

                RDPointShapeInfo pRect = new RDPointShapeInfo(PointShape.Rectangle, endCapSizeMultipGood, endCapSizeMultipGood, uiColor, uiColor, uiColor, uiColor,
                    0.0f, 0.0f, 1.0f);
                pRect.Orientation = ShapeOrientation.Default;
                pRect.Placement = ShapePlacement.FromPoint;

                RenderFromArrays(ref capEndRenderer, new PointFloat[1] { points[uiPointCount - 1] }, pRect, true, false, null, PointColoringTarget.Off);
            }

            // The copy leaves the caller's points unchanged, while its first and last entries take
            // any arrow-shortened ends.
            PointFloat[] modifiedPoints = new PointFloat[uiPointCount];
            Array.Copy(points, 0, modifiedPoints, 0, uiPointCount);
            modifiedPoints[0] = firstPoint;
            modifiedPoints[uiPointCount - 1] = lastPoint;

            // The strip itself goes into quadRendererRight; the cap renderers were set
            // independently above.
            quadRendererRight = RenderLineFromArray(modifiedPoints, false, thickness, mode, uiResamplingPeriod, lineType,
                color1, linePattern, false, false, false);
        }

        #endregion

        #region Color

        /// <summary>
        /// Applies color to a single DirectX9VertexData or to every renderer in a node chain. It
        /// returns the count accumulated by the inner ApplyColor overload, or -1 when renderer is
        /// neither type.
        /// </summary>
        public override int ApplyColor(object renderer, ColorRD color)
        {
            if (renderer is DirectX9VertexData)
            {
                DirectX9VertexData vertexData = renderer as DirectX9VertexData;
                int count = 0;
                ApplyColor(ref color, vertexData, ref count);
                return count;
            }

            if (renderer is RDPrimitiveRendererNode)
            {
                RDPrimitiveRendererNode node = renderer as RDPrimitiveRendererNode;
                int count = 0;
                // Walks the chain through Next. A node whose renderer is not yet
                // DirectX9VertexData is passed to InitializeNode and cast again, and count keeps
                // growing across nodes.
                for (; node != null; node = node.Next)
                {
                    DirectX9VertexData vertexData = node.Renderer as DirectX9VertexData;
                    if (vertexData == null)
                    {
                        InitializeNode(node);
                        vertexData = node.Renderer as DirectX9VertexData;
                    }
                    ApplyColor(ref color, vertexData, ref count);
                }
                return count;
            }

            return -1;
        }

        #endregion
    }
}
