/*
 * Creates, fills and reuses Direct3D 9 vertex and index buffers on the device mtqfk, draws them,
 * captures the render target as a bitmap or raw pixels, and loads lights and clip planes into
 * fixed-function device state and the effect mtqef. The three upload methods (mudyt, mudyx, mudyy)
 * store a jjkjy record in each buffer's Tag. That record holds the byte capacity (mtqrm) and the
 * element count last uploaded (mtqrn). The draw methods read mtqrn to work out primitive counts,
 * so a buffer must be uploaded before it is drawn. m_bIsWPFControl is read by both the
 * buffer-creation code and the snapshot code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using ElvaRo.WPF.ChartingMVVM;


namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngineDX9 : RenderingEngineBase
    {
        #region Functions needed for LC - Buffers, Drawing


        /// <summary>
        /// CreateBuffer_and_UploadData (Vertices or Indices)
        /// </summary>
        /// <returns>Returns the engine specific buffer object. Or null in failure cases.</returns>
        public override object mudyt(object buffer, jjksk renderingData, bool dynamic, out int stride)
        {
            // stride is set first so that every early null return also hands the caller a stride
            // of 0.
            stride = 0;
            if (renderingData == null) return null;

            int bufferSize = 0;
            jjkjo data = renderingData as jjkjo;

            // The incoming buffer is reused only when it is a jjkjk; if it is null or of another
            // type, a new buffer is made below.
            jjkjk vertexBuffer = buffer as jjkjk; //used as return value..

            //Determine info for creation.
            SharpDX.Direct3D9.VertexFormat vertexFormat;
            // Only the first non-null array, checked in the order mtqbi, mtqao, mtqbn, decides
            // format, size and stride. The upload below checks in the same order, so the buffer
            // size always matches the data written. bufferSize is a byte count used as the Lock
            // size, for example 100 elements in mtqbi give 1200 bytes with a stride of 12.
            if (data.mtqbi != null)
            {
                vertexFormat = jjkjt.mtqrh;
                bufferSize = data.mtqbi.Length * 12;
                stride = 12;
            }
            else if (data.mtqao != null)
            {
                vertexFormat = jjkjw.mtqrh;
                bufferSize = data.mtqao.Length * mtqfs;
                stride = mtqfs;
            }
            else if (data.mtqbn != null)
            {
                // PositionRhw marks positions as already transformed, so the device skips vertex
                // transformation for this layout.
                vertexFormat = (SharpDX.Direct3D9.VertexFormat)(SharpDX.Direct3D9.VertexFormat.PositionRhw |
                                            SharpDX.Direct3D9.VertexFormat.Diffuse |
                                            SharpDX.Direct3D9.VertexFormat.Texture1);

                bufferSize = data.mtqbn.Length * jjkkn.mtqri;
                stride = jjkkn.mtqri;
            }
            else
            {
                return null;
            }
            // An empty array gives a size of 0 and returns null, so a zero-length buffer is never
            // created.
            if (bufferSize <= 0)
            {
                return null;
            }

            bool createNew = false;
            //if recycling old buffer, check that it's size is good enough.
            if (vertexBuffer != null)  //Re-use
            {
                // A buffer is kept when its recorded capacity mtqrm is at least the new size;
                // otherwise it goes to mtqit and is rebuilt. Example: with capacity 1200, new data
                // of 600 bytes reuses it and the capacity stays 1200, while 2400 bytes recreates
                // it with capacity 2400.
                if ( ((jjkjy)vertexBuffer.Tag).mtqrm < bufferSize)
                {
                    mtqit(vertexBuffer); //Dispose old..
                    vertexBuffer = null;
                    createNew = true;
                }
            }
            else if(data.mtqbi != null || data.mtqao != null || data.mtqbn != null)
            {
                createNew = true; //Must create new.
            }



            if (createNew == true) //New, but inside here...
            {
                //Create..
                if (dynamic == true)
                {
                    // In Direct3D 9, Dynamic usage is only valid in the Default pool, so dynamic
                    // buffers ignore the WPF flag.
                    vertexBuffer = new jjkjk(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly | SharpDX.Direct3D9.Usage.Dynamic, vertexFormat, SharpDX.Direct3D9.Pool.Default);
                }
                else
                {
                    //Grant right to Write-Only.
                    if (m_bIsWPFControl == true)
                    {
                        // Non-dynamic buffers go to the Default pool when hosted as a WPF control
                        // and to the Managed pool otherwise.
                        vertexBuffer = new jjkjk(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly, vertexFormat, SharpDX.Direct3D9.Pool.Default);
                    }
                    else
                    {
                        vertexBuffer = new jjkjk(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly, vertexFormat, SharpDX.Direct3D9.Pool.Managed);
                    }
                }

                // The jjkjy Tag record is attached only on creation; a reused buffer keeps its
                // original capacity in mtqrm.
                jjkjy bufferInfo = new jjkjy();
                bufferInfo.mtqrm = bufferSize;
                vertexBuffer.Tag = bufferInfo as object;
                // Only newly created buffers are passed to mtqkb; reused ones are not passed
                // again.
                mtqkb(vertexBuffer);
            }

            jjkjy info = (jjkjy)vertexBuffer.Tag;
            // The lock covers the whole capacity rather than just the new data. WriteRange fills
            // from offset 0, so the bytes past the new data keep old content, and mtqrn limits
            // what is drawn.
            int lockSize = info.mtqrm;
            // The count is cleared before uploading so the record never keeps an old count for new
            // data.
            info.mtqrn = 0;

            //Upload data to buffer.
            if (data.mtqbi != null)
            {
                using (SharpDX.DataStream dataStream = vertexBuffer.Lock(0, lockSize, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqbi);
                    // Unlock is called inside the using block, before the stream is disposed.
                    vertexBuffer.Unlock();
                }
                // mtqrn holds an element count, not bytes: 100 vertices record 100, which the draw
                // methods turn into primitive counts.
                info.mtqrn = data.mtqbi.Length;
            }
            else if (data.mtqao != null)
            {
                using (SharpDX.DataStream dataStream = vertexBuffer.Lock(0, lockSize, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqao);
                    vertexBuffer.Unlock();
                }
                info.mtqrn = data.mtqao.Length;
            }
            else if (data.mtqbn != null)
            {
                using (SharpDX.DataStream dataStream = vertexBuffer.Lock(0, lockSize, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqbn);
                    vertexBuffer.Unlock();
                }
                info.mtqrn = data.mtqbn.Length;
            }
            // The returned object can differ from the one passed in, and the old one may have been
            // disposed, so callers must keep the returned buffer.
            return vertexBuffer;
        }

        /// <summary> Render one renderingdata object by using buffer object provided. </summary>
        public override bool mtqij(object buffer, jjksk renderingData, int stride)
        {
            // renderingData is cast to jjkjo, and its mtqam selects the primitive type drawn.
            jjkjp renderingType = (renderingData as jjkjo).mtqam;

            return DrawVertexBuffer(buffer, renderingType, stride);
        }

        /// <summary>
        /// Binds the buffer to stream 0 and draws it without indices. It returns false only when
        /// the object is not a VertexBuffer.
        /// </summary>
        private bool DrawVertexBuffer(object buffer, jjkjp renderingType, int stride)
        {
            SharpDX.Direct3D9.VertexBuffer vertexBuffer = buffer as SharpDX.Direct3D9.VertexBuffer;

            if (vertexBuffer == null)
                return false;
            // stride must equal the per-element size used at upload, which mudyt hands back
            // through its out parameter.
            mtqfk.SetStreamSource(0, vertexBuffer, 0, stride);
            // The vertex count comes from the Tag record written at upload time.
            int vertexCount = ((jjkjy)vertexBuffer.Tag).mtqrn;
            if (renderingType == jjkjp.mtqbt) //triangle list
            {
                // Integer division drops leftover vertices: 9 vertices give 3 triangles, and 10
                // vertices also give 3.
                mtqfk.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, vertexCount / 3);
            }
            else if (renderingType == jjkjp.mtqbp) //line list
            {
                // Each line takes two vertices, so 7 vertices give 3 lines and the last vertex is
                // unused.
                mtqfk.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineList, 0, vertexCount / 2);
            }
            else if (renderingType == jjkjp.mtqbq) //line strip
            {
                // A strip of n vertices has n - 1 segments, so 5 vertices give 4 segments.
                mtqfk.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineStrip, 0, vertexCount - 1);
            }
            // For a type other than the three above, nothing is drawn but true is still returned.
            return true;
        }

        /// <summary> Render one renderingdata object by using buffer objects provided. </summary>
        public override bool mudyu(object vertexBufferObject, object indexBufferObject, int renderingType, int stride)
        {
            SharpDX.Direct3D9.VertexBuffer vertexBuffer = vertexBufferObject as SharpDX.Direct3D9.VertexBuffer;
            SharpDX.Direct3D9.IndexBuffer indexBuffer = indexBufferObject as SharpDX.Direct3D9.IndexBuffer;
            // The int is cast straight to jjkjp, so callers pass the enum's numeric value.
            jjkjp type = (jjkjp)renderingType;
            if (vertexBuffer == null)
                return false;

            // Without an index buffer, drawing falls back to DrawVertexBuffer, which binds stream
            // 0 itself.
            if (indexBuffer == null)  //independent rendering not supported in MeshViewer...!
            {
                return DrawVertexBuffer(vertexBuffer, type, stride); //Call older, will set stream0 & stride
            }
            mtqfk.SetStreamSource(0, vertexBuffer, 0, stride);
            mtqfk.Indices = indexBuffer;
            int vertexCount = ((jjkjy)vertexBuffer.Tag).mtqrn;
            // The index count is recorded by mudyy, and only indexCount / 3 of it is used as the
            // triangle count.
            int indexCount = ((jjkjy)indexBuffer.Tag).mtqrn;
            if (type == jjkjp.mtqbt) //triangle list
            {
                // The vertex declaration is chosen by type: mtqen for mtqbt and mtqer for mtqbw.
                mtqfk.VertexDeclaration = mtqen;

                // Base vertex, minimum index and start index are all 0, and vertexCount vertices
                // are visible. Example: 36 indices draw 12 triangles.
                mtqfk.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);

                // The index buffer is unbound after each draw so it is not left bound on the
                // device for later draws.
                mtqfk.Indices = null;
            }
            else  if (type == jjkjp.mtqbw) //triangle list
            {
                mtqfk.VertexDeclaration = mtqer;

                mtqfk.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);

                mtqfk.Indices = null;
            }
            else
            {
                // An unsupported type is unbound and reported as false without drawing, although
                // stream 0 stays set.
                mtqfk.Indices = null;
                return false;
            }
            return true;
        }

        public override bool mudyv(jjksk renderingData)
        {
            // mudyv draws buffers stored on the jjkjn itself (mtqau and mtqat) and needs both of
            // them to be present.
            jjkjn data = renderingData as jjkjn;
            if (data == null || data.mtqau == null || data.mtqat == null )
                return false;

            SharpDX.Direct3D9.VertexBuffer vertexBuffer = data.mtqau;
            SharpDX.Direct3D9.IndexBuffer indexBuffer = data.mtqat;

            jjkmv renderingType = data.mtqam;
            if (vertexBuffer == null)
                return false;

            if (indexBuffer == null)  //independent rendering not supported in MeshViewer...!
            {
                return mudyw(vertexBuffer, renderingType); //Call older, will set stream0 & stride
            }

            int stride = 0;
            // These strides must match the per-element sizes mudyx uses when sizing the buffer: 28
            // for mtqbt and jjkkg.mtqri for mtqbw.
            if (renderingType == jjkmv.mtqbt)//triangle list
                stride = 28;
            else if (renderingType == jjkmv.mtqbw)//triangle list
                stride = jjkkg.mtqri;
            else
                stride = 16;

            mtqfk.SetStreamSource(0, vertexBuffer, 0, stride);
            mtqfk.Indices = indexBuffer;
            int vertexCount = ((jjkjy)vertexBuffer.Tag).mtqrn;
            int indexCount = ((jjkjy)indexBuffer.Tag).mtqrn;
            if (renderingType == jjkmv.mtqbt) //triangle list
            {
                mtqfk.VertexDeclaration = mtqen;

                mtqfk.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);

                mtqfk.Indices = null;
            }
            else if (renderingType == jjkmv.mtqbw) //N_TEX
            {
                // For mtqbw this method uses the declaration mtqes, while mudyu uses mtqer for the
                // same type.
                mtqfk.VertexDeclaration = mtqes;

                mtqfk.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);

                mtqfk.Indices = null;
            }
            else
            {
                mtqfk.Indices = null;
                return false;
            }
            return true;
        }


        /// <summary> Render one renderingdata object by using buffer objects provided. </summary>
        public override bool mudyw(object buffer, jjkmv renderingType)
        {
            // Draws without indices. Stride and vertex declaration are picked from the jjkmv type,
            // and it returns false for types it does not handle.
            SharpDX.Direct3D9.VertexBuffer vertexBuffer = buffer as SharpDX.Direct3D9.VertexBuffer;

            if (vertexBuffer == null)
                return false;

            int stride = 0;
            // mtqbt uses 28 and every other type uses 16, which matches the 16 bytes per element
            // mudyx uses for mtqbp and mtqbq.
            if (renderingType == jjkmv.mtqbt)
                stride = 28;
            else
                stride = 16;

            mtqfk.SetStreamSource(0, vertexBuffer, 0, stride);
            int vertexCount = ((jjkjy)vertexBuffer.Tag).mtqrn;
            if (renderingType == jjkmv.mtqbt) //triangle list
            {
                // Every branch sets a vertex declaration before drawing, so the layout follows the
                // type and not whatever a previous draw left behind.
                mtqfk.VertexDeclaration = mtqen; //  vertexDeclaration_pn;
                mtqfk.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, vertexCount / 3);
            }
            else if (renderingType == jjkmv.mtqbu) //N_DIFFUSE_TRILIST
            {
                mtqfk.VertexDeclaration = mtqeo; // vertexDeclaration_pn_diffuse;
                mtqfk.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, vertexCount / 3);
            }
            else if (renderingType == jjkmv.mtqbp) //line list
            {
                mtqfk.VertexDeclaration = mtqep; // vertexDeclaration_pd;
                mtqfk.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineList, 0, vertexCount / 2);
            }
            else if (renderingType == jjkmv.mtsjv) //lineListP3DDiffuseTexture
            {
                // mtsjv draws a line list, like mtqbp, but with the declaration mtqeq.
                mtqfk.VertexDeclaration = mtqeq; // vertexDeclaration_pt_diffuse;
                mtqfk.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineList, 0, vertexCount / 2);
            }
            else if (renderingType == jjkmv.mtqbq) //line strip
            {
                mtqfk.VertexDeclaration = mtqep; // vertexDeclaration_pd;
                mtqfk.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineStrip, 0, vertexCount - 1);
            }
            else
            {
                // Unhandled types return false and draw nothing, but stream 0 stays bound.
                return false;
            }
            return true;
        }

        /// <summary> CreateBuffer_and_UploadData (Vertices or Indices) </summary>
        /// <returns>Returns the engine specific buffer object. Or null in failure cases.</returns>
        public override object mudyx(object buffer, jjksk renderingData, bool dynamic)
        {
            // Only jjkjn data is accepted; any other type returns null.
            jjkjn p3dData = renderingData as jjkjn;

            if (p3dData == null)
                return null;
            int bufferSize = 0;

            jjkjn data = p3dData;
            jjkjk vertexBuffer = buffer as jjkjk; //used as return value..


            // vertexFormat starts at 0 and keeps that value when no branch below matches mtqam.
            SharpDX.Direct3D9.VertexFormat vertexFormat = 0;
            //Determine info for creation.
            if (data.mtqam == jjkmv.mtqbt)
            {
                if (data.mtqan != null)
                {
                    vertexFormat = (SharpDX.Direct3D9.VertexFormat)(SharpDX.Direct3D9.VertexFormat.Position |
                                                SharpDX.Direct3D9.VertexFormat.Normal |
                                                SharpDX.Direct3D9.VertexFormat.Diffuse);
                    // Example: 100 vertices in mtqan need 2800 bytes.
                    bufferSize = data.mtqan.Length * 28;
                }
            }
            else if (data.mtqam == jjkmv.mtqbw)
            {
                if (data.mtqaq != null)
                {
                    vertexFormat = (SharpDX.Direct3D9.VertexFormat)(SharpDX.Direct3D9.VertexFormat.Position |
                                                SharpDX.Direct3D9.VertexFormat.Normal |
                                                SharpDX.Direct3D9.VertexFormat.Texture1);

                    bufferSize = data.mtqaq.Length * jjkkg.mtqri;
                }
            }
            else if (data.mtqam == jjkmv.mtqbp || data.mtqam == jjkmv.mtqbq)
            {
                //lineListP3DDiffuse
                vertexFormat = (SharpDX.Direct3D9.VertexFormat)(SharpDX.Direct3D9.VertexFormat.Position |
                                            SharpDX.Direct3D9.VertexFormat.Diffuse);
                // mtqbp and mtqbq share one layout of 16 bytes per element taken from mtqao.
                bufferSize = data.mtqao.Length * 16;
            }
            else if (data.mtqam == jjkmv.mtqbu ||
                data.mtqam == jjkmv.mtqbu)
            {
                vertexFormat = (SharpDX.Direct3D9.VertexFormat)(SharpDX.Direct3D9.VertexFormat.Position |
                                            SharpDX.Direct3D9.VertexFormat.Normal |
                                            SharpDX.Direct3D9.VertexFormat.Diffuse);

                bufferSize = data.mtqar.Length * jjkkf.mtqri;
            }
            else if (data.mtqam == jjkmv.mtqbx)
            {
                vertexFormat = (SharpDX.Direct3D9.VertexFormat)(SharpDX.Direct3D9.VertexFormat.Position |
                                            SharpDX.Direct3D9.VertexFormat.Diffuse);
                bufferSize = data.mtqas.Length * 16;
            }


            bool createNew = false;
            //if recycling old buffer, check that it's size is good enough.
            if (vertexBuffer != null && vertexBuffer.IsDisposed == false)  //Re-use
            {
                // The capacity check works as in mudyt: the buffer is kept when mtqrm is at least
                // bufferSize.
                if (((jjkjy)(buffer as jjkjk).Tag).mtqrm < bufferSize)
                {
                    mtqit(vertexBuffer); //Dispose old..
                    vertexBuffer = null;
                    createNew = true;
                }
            }
            else
            {
                createNew = true; //Must create new.
            }
            if (createNew == true) //New, but inside here...
            {
                //Create..
                if (dynamic == true)
                {
                    vertexBuffer = new jjkjk(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly | SharpDX.Direct3D9.Usage.Dynamic, vertexFormat, SharpDX.Direct3D9.Pool.Default);
                }
                else
                {
                    //grant right to Write-Only.
                    if (m_bIsWPFControl == true)
                    {
                        vertexBuffer = new jjkjk(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly, vertexFormat, SharpDX.Direct3D9.Pool.Default);
                    }
                    else
                    {
                        vertexBuffer = new jjkjk(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly, vertexFormat, SharpDX.Direct3D9.Pool.Managed);
                    }
                }
                // The new buffer gets its capacity record and is passed to mtqkb, just as in
                // mudyt.
                jjkjy bufferInfo = new jjkjy();
                bufferInfo.mtqrm = bufferSize;
                vertexBuffer.Tag = bufferInfo as object;
                mtqkb(vertexBuffer);
            }

            jjkjy info = (jjkjy)vertexBuffer.Tag;
            // The lock spans the full recorded capacity, so a reused larger buffer is locked in
            // full.
            int lockSize = info.mtqrm;
            info.mtqrn = 0;

            //Upload data to buffer.

            if (data.mtqan != null)
            {
                using (SharpDX.DataStream dataStream = vertexBuffer.Lock(0, lockSize, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqan);
                    vertexBuffer.Unlock();
                }

                // mtqrn becomes the vertex count that mudyv and mudyw divide into primitive
                // counts.
                info.mtqrn = data.mtqan.Length;
            }
            else if (data.mtqaq != null)
            {
                using (SharpDX.DataStream dataStream = vertexBuffer.Lock(0, lockSize, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqaq);
                    vertexBuffer.Unlock();
                }

                info.mtqrn = data.mtqaq.Length;
            }
            else if (data.mtqao != null)
            {
                using (SharpDX.DataStream dataStream = vertexBuffer.Lock(0, lockSize, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqao);
                    vertexBuffer.Unlock();
                }

                info.mtqrn = data.mtqao.Length;
            }
            else if (data.mtqar != null)
            {
                using (SharpDX.DataStream dataStream = vertexBuffer.Lock(0, lockSize, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqar);
                    vertexBuffer.Unlock();
                }

                info.mtqrn = data.mtqar.Length;
            }
            // Callers must keep this returned object, because the one passed in may have been
            // replaced.
            return vertexBuffer;
        }

        /// <summary> CreateBuffer_and_UploadData (Indices only) </summary>
        /// <returns>Returns the engine specific buffer object. Or null if no indices.</returns>
        public override object mudyy(object buffer, jjksk renderingData, bool dynamic)
        {
            // Index data must be a jjkjm.
            jjkjm indexData = renderingData as jjkjm;
            if (indexData == null) return null;

            // null is returned only when both index arrays are missing.
            if (indexData.mtqaf == null)    //No indices anyway.
            {
                if (indexData.mtqae == null)
                    return null;
            }

            int bufferSize = 0;

            jjkjm data = indexData; jjkjl indexBuffer = buffer as jjkjl; //used as return value..

            bool use16BitIndices = false;
            //Determine info for creation.
            if (data.mtqaf != null)
            {
                // 32-bit indices (mtqaf) win when both arrays exist, at 4 bytes each. 16-bit
                // indices take 2 bytes each, so 300 of them need 600 bytes with use16BitIndices
                // set.
                bufferSize = data.mtqaf.Length * 4;
            }
            else if (data.mtqae != null)
            {
                bufferSize = data.mtqae.Length * 2;
                use16BitIndices = true;
            }


            bool createNew = false;
            //if recycling old buffer, check that it's size is good enough.
            if (indexBuffer != null && indexBuffer.IsDisposed == false)  //Re-use
            {
                if (((jjkjy)(buffer as jjkjl).Tag).mtqrm < bufferSize)
                {
                    mtqiu(indexBuffer); //Dispose old..
                    indexBuffer = null;
                    createNew = true;
                }
            }
            else
            {
                createNew = true; //Must create new.
            }
            if (createNew == true) //New, but inside here...
            {
                if (dynamic == true)
                {
                    // use16BitIndices is passed to the jjkjl constructor only when a buffer is
                    // created; a reused buffer keeps the index size it was made with.
                    indexBuffer = new jjkjl(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly | SharpDX.Direct3D9.Usage.Dynamic, SharpDX.Direct3D9.Pool.Default, use16BitIndices);
                }
                else
                {
                    if (m_bIsWPFControl == true)
                    {
                        indexBuffer = new jjkjl(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly, SharpDX.Direct3D9.Pool.Default, use16BitIndices);
                    }
                    else
                    {
                        indexBuffer = new jjkjl(this, mtqfk, bufferSize, SharpDX.Direct3D9.Usage.WriteOnly, SharpDX.Direct3D9.Pool.Managed, use16BitIndices);
                    }
                }
                jjkjy bufferInfo = new jjkjy();
                bufferInfo.mtqrm = bufferSize;
                indexBuffer.Tag = bufferInfo as object;
                // Newly created index buffers are passed to mtqiv.
                mtqiv(indexBuffer);
            }

            jjkjy info = (jjkjy)indexBuffer.Tag;
            // mtqrn becomes the index count that mudyu and mudyv divide by 3 to get triangles.
            info.mtqrn = 0; //m_iIndexBuffer_SetCount

            //Upload data to buffer.
            if (data.mtqaf != null)
            {
                // The whole capacity mtqrm is locked, and the indices are written from offset 0.
                using (SharpDX.DataStream dataStream = indexBuffer.Lock(0, info.mtqrm, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqaf);
                    indexBuffer.Unlock();
                }
                info.mtqrn = data.mtqaf.Length;
            }
            else if (data.mtqae != null)
            {
                using (SharpDX.DataStream dataStream = indexBuffer.Lock(0, info.mtqrm, SharpDX.Direct3D9.LockFlags.None))
                {
                    dataStream.WriteRange(data.mtqae);
                    indexBuffer.Unlock();
                }
                info.mtqrn = data.mtqae.Length;
            }
            return indexBuffer;
        }

        // *eo buffers & drawing


        #region Snapshot and saving to file

        public override jjknp mudyz(ElvaRo.WPF.ChartingMVVM.BitmapAntialiasOptions antialiasOptions)
        {
            // When muduv returns false, null is returned before the device is touched.
            if (muduv() == false) return null;

            //Read original buffer..

            SharpDX.Direct3D9.Surface renderTarget = mtqfk.GetRenderTarget(0);
            // bitmap stays null if either capture path throws, and that null is what gets passed
            // on to the antialias step.
            jjknp bitmap = null;

            // GetRenderTargetData needs a source that is not multisampled and a system-memory
            // destination of matching size and format. That is why this path builds an offscreen
            // plain surface with the back buffer's size and format. Every other case, including
            // multisampling, wraps the render target directly in jjksd.
            if (mtqey.MultiSampleType == SharpDX.Direct3D9.MultisampleType.None
                && (m_bIsWPFControl == false || mtqfl == true)) //Copy render target to system memory when multisampling is off.
            {
                try
                {
                    SharpDX.Direct3D9.Surface offscreen = SharpDX.Direct3D9.Surface.CreateOffscreenPlain(mtqfk, m_iBackBufferW, m_iBackBufferH, mtqey.BackBufferFormat, SharpDX.Direct3D9.Pool.SystemMemory);
                    mtqfk.GetRenderTargetData(renderTarget, offscreen);
                    bitmap = new jjksd(offscreen);
                    offscreen.Dispose();
                }
                catch (SharpDX.SharpDXException ex)
                {
                    // SharpDX errors are reported as warnings with their result code and message
                    // instead of being rethrown, so the caller gets null or a partial result.
                    mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Warning, ElvaRo.WPF.ChartingMVVM.EngineMessageType.SharpDXError,
                        ex.ResultCode.ToString(), ex.Message, this, ex.Source, DateTime.Now);
                }
            }
            else
            {
                try
                {
                    bitmap = new jjksd(renderTarget);
                }
                catch (SharpDX.SharpDXException ex)
                {
                    mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Warning, ElvaRo.WPF.ChartingMVVM.EngineMessageType.SharpDXError,
                        ex.ResultCode.ToString(), ex.Message, this, ex.Source, DateTime.Now);
                }

            }

            //Postprocessing Resize Within AA Making
            if (antialiasOptions != null)
                bitmap = RenderingEngineBase.mttvn(bitmap, antialiasOptions);

            // GetRenderTarget adds a reference to the surface, and disposing it here releases that
            // reference after the copy.
            renderTarget.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Returns pixel data of the content currently displayed.
        /// </summary>
        public override byte[] mudza(out int width, out int height, out ElvaRo.WPF.ChartingMVVM.PixelFormat pixelFormat)
        {
            //Check Format..
            width = -1;
            height = -1;
            pixelFormat = ElvaRo.WPF.ChartingMVVM.PixelFormat.None;

            // With no render target, null is returned with width and height at -1 and pixelFormat
            // None.
            SharpDX.Direct3D9.Surface renderTarget = mtqfk.GetRenderTarget(0);
            if (renderTarget == null)
                return null;

            // Only A8R8G8B8 is expected; any other format logs an InvalidSaveFileFormat warning,
            // with message texts taken from jjkxj.mudtt.
            if (renderTarget.Description.Format != SharpDX.Direct3D9.Format.A8R8G8B8)
            {
                mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Warning, ElvaRo.WPF.ChartingMVVM.EngineMessageType.InvalidSaveFileFormat,
                    jjkxj.mudtt(2010), jjkxj.mudtt(1550), this, this, DateTime.Now);
                pixelFormat = ElvaRo.WPF.ChartingMVVM.PixelFormat.None;
            }


            //Store parameters to out
            jjksd buffer = new jjksd(renderTarget);

            //out par
            ElvaRo.RenderingDefinitions.SizeFloat size = buffer.mtuoq();
            // The float size is truncated to int, so 800.0 by 600.0 becomes 800 by 600.
            width = (int)size.Width;
            height = (int)size.Height;
            //out par
            pixelFormat = ElvaRo.WPF.ChartingMVVM.PixelFormat.ARGB;

            // The pixels are read through jjksd.muedk(false) before the render target reference is
            // released.
            byte[] pixels = buffer.muedk(false);
            renderTarget.Dispose();
            return pixels;
        }

        #endregion //Snapshot and saving to file



        public override jjknp mudzb(int option = -1)
        {
            // Delegates to mtqkz with the BMP image file format and the caller's option, which
            // defaults to -1.
            return mtqkz(SharpDX.Direct3D9.ImageFileFormat.Bmp, option);
        }



        public override bool mudzc()
        {
            // Returns true for a non-WPF engine; for a WPF control it needs mttww to be true and
            // mttuc to be non-null.
            return m_bIsWPFControl == false || (mttww == true && mttuc != null);
        }



        public override void mudzd(bool singleSidedLighting)
        {
            // Only the flag is stored in mtqfj here; no device state changes in this call.
            mtqfj = singleSidedLighting;
        }

        public override void mudze(ElvaRo.WPF.ChartingMVVM.RDLight3DList lights, SharpDX.Vector3 lightPosition)
        {
            // A null light list returns at once, leaving the device lights, mtqdi and the counters
            // as they were.
            if (lights == null)
                return;

            // mtqdi is cleared so it holds only the lights from this call.
            mtqdi.Clear();
            //Set untransformed vector
            mttub = lightPosition;

            // Device light slots follow list order, so the n-th light in the list goes into slot
            // n.
            int lightIndex = 0;
            // Both shader counters restart at 0 and are incremented only in the switch below.
            mtqgq = 0;
            mtqgp = 0;

            IList<jjkoh> spotLights = new List<jjkoh>();
            IList<jjkoh> tubeLights = new List<jjkoh>();

            foreach (jjkoh light in lights)
            {
                SharpDX.Direct3D9.Light d3dLight = new SharpDX.Direct3D9.Light();
                d3dLight.Ambient = new SharpDX.Color4(light.mtsqk.mtssf());
                d3dLight.Diffuse = new SharpDX.Color4(light.mtsql.mtssf());
                d3dLight.Specular = new SharpDX.Color4(light.mtsqm.mtssf());

                // A light whose mtsqj equals the default jjknc value becomes Directional; every
                // other kind, including the two sorted below, is a Point light for the device.
                if (light.mtsqj == default(jjknc))
                {
                    d3dLight.Type = SharpDX.Direct3D9.LightType.Directional;
                }
                else
                {
                    d3dLight.Type = SharpDX.Direct3D9.LightType.Point;
                }

                // When mtsqo is set, the shared lightPosition replaces the light's own mtsqp.
                if (light.mtsqo)   //Optional, if light created before new transform.
                    d3dLight.Position = lightPosition;
                else
                    d3dLight.Position = new SharpDX.Vector3((float)light.mtsqp.X, (float)light.mtsqp.Y, (float)light.mtsqp.Z);

                // The direction is the target mtsqn minus the position, not normalized here.
                // Example: position (0,0,10) and target (0,0,0) give (0,0,-10).
                d3dLight.Direction = new SharpDX.Vector3((float)light.mtsqn.X - d3dLight.Position.X, (float)light.mtsqn.Y - d3dLight.Position.Y, (float)light.mtsqn.Z - d3dLight.Position.Z);
                d3dLight.Falloff = (float)light.mtsqq;
                // mtsqr is in degrees and becomes the radian cone Phi, with Theta set to half of
                // it: 60 degrees gives Phi ≈ 1.047 and Theta ≈ 0.524.
                d3dLight.Phi = (float)(light.mtsqr * Math.PI / 180.0);
                d3dLight.Theta = (float)(d3dLight.Phi / 2.0);
                d3dLight.Range = 5000.0f;
                d3dLight.Attenuation0 = (float)light.mtsqs;
                d3dLight.Attenuation1 = (float)light.mtsqt;
                d3dLight.Attenuation2 = (float)light.mtsqu;

                // Fixed-function attenuation is 1/(a0 + a1·d + a2·d²), so all-zero factors would
                // divide by zero; setting a0 to 1 gives constant intensity instead.
                if (light.mtsqs == 0.0f && light.mtsqt == 0.0f && light.mtsqu == 0.0f)
                    d3dLight.Attenuation0 = 1.0f;

                // Each light is set into its slot whether or not it is enabled, and mtsqi alone
                // decides whether the slot is switched on.
                mtqfk.SetLight(lightIndex, ref d3dLight);
                mtqfk.EnableLight(lightIndex, light.mtsqi);

                mtqdi.Add(d3dLight);  //just to lock references

                lightIndex++;

                // Every light is also set as a fixed-function light above; this switch only sorts
                // the two kinds that the shader handles separately, and only enabled ones.
                if (light.mtsqi)
                switch (light.mtsqj)
                {
                    case jjknc.mtskm:
                        mtqgp++;
                        spotLights.Add(light);
                        break;
                    case jjknc.mtskn:
                        mtqgq++;
                        tubeLights.Add(light);
                        break;
                    default:
                        break;
                }
            }

            //New shader lighting...
            if (mtqef != null)
            {
                // The loops below run to these counts, which always equal the list sizes because
                // each counter is incremented together with its list.
                mtqef.SetValue(jjkxj.mudtt(1616), mtqgp);
                mtqef.SetValue(jjkxj.mudtt(1720), mtqgq);

                //Set untransformed light position
                mtqef.SetValue(jjkxj.mudtt(2510), lightPosition);

                for (int i = 0; i < mtqgp; i++)
                {
                    jjkoh light = spotLights[i];
                    // The same position override as in the fixed-function setup applies, so the
                    // shader and the device see the same origin.
                    SharpDX.Vector3 position = new SharpDX.Vector3((float)light.mtsqp.X, (float)light.mtsqp.Y, (float)light.mtsqp.Z);
                    if (light.mtsqo)   //Optional, if light created before new transform.
                        position = lightPosition;

                    // This direction is target minus position, normalized on the next line, unlike
                    // the unnormalized direction given to the device.
                    SharpDX.Vector3 direction = new SharpDX.Vector3((float)light.mtsqn.X - position.X, (float)light.mtsqn.Y - position.Y, (float)light.mtsqn.Z - position.Z);

                    direction.Normalize();  //Don't support attenuation for spot light.

                    // Per-light parameter names are built by formatting the index i into the
                    // strings from jjkxj.mudtt.
                    mtqef.SetValue(string.Format(jjkxj.mudtt(2070), i), direction);
                    mtqef.SetValue(string.Format(jjkxj.mudtt(2165), i), jjkop.mtsua(spotLights[i].mtsql)); //diffuse;
                    mtqef.SetValue(string.Format(jjkxj.mudtt(2135), i), jjkop.mtsua(spotLights[i].mtsqm)); //specular;
                }

                for (int i = 0; i < mtqgq; i++)
                {
                    // Tube lights pass their position through mtsmr, their colors through
                    // jjkop.mtsua, and their three attenuation factors packed into one vector.
                    mtqef.SetValue(string.Format(jjkxj.mudtt(2186), i), tubeLights[i].mtsqp.mtsmr());
                    mtqef.SetValue(string.Format(jjkxj.mudtt(2194), i), jjkop.mtsua(tubeLights[i].mtsql)); //diffuse;
                    mtqef.SetValue(string.Format(jjkxj.mudtt(2302), i), jjkop.mtsua(tubeLights[i].mtsqm)); //specular;

                    mtqef.SetValue(string.Format(jjkxj.mudtt(2608), i), new SharpDX.Vector3((float)tubeLights[i].mtsqs,
                        (float)tubeLights[i].mtsqt,
                        (float)tubeLights[i].mtsqu));
                }
            }
        }

        public override void mudzf()
        {
            // Switches off device light slots 0 through 9 without changing any light's settings.
            SetLightsEnabled(false);
        }
        private void SetLightsEnabled(bool enabled)
        {
            // The loop covers exactly 10 slots, indexes 0 to 9.
            for (int i = 0; i < 10; i++)
            {
                mtqfk.EnableLight(i, enabled);
            }
        }

        public override void mudzg(int index, SharpDX.Mathematics.Interop.RawVector4 plane)
        {
            // With no device, the call is ignored; otherwise index and plane go straight to
            // SetClipPlane.
            if (mtqfk != null)
                mtqfk.SetClipPlane(index, plane);
        }

        #endregion //Functions needed for LC
    }


}
