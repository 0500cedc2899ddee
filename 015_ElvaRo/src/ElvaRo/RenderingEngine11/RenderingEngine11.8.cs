/*
 * Sets up the Direct3D 11 pipeline for one draw item and then issues its draw call. The blend
 * state, primitive topology and input layout last handed to the device context are kept in fields,
 * so the context is only updated when a value changes. Vertex, instance and index buffers are
 * rebuilt when their data is flagged dirty or is missing. DrawDrawData uses the buffers that
 * PrepareVertexAndIndexBuffersAndRenderDrawData set up, and picks indexed or non-indexed,
 * instanced or single drawing from which buffers exist.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Device = SharpDX.Direct3D11.Device;
using Format = SharpDX.DXGI.Format;


namespace ElvaRo.RenderingEngine11 {
    internal partial class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, IDebugRE {
        [NonSerialized]
        internal DeviceContext m_context;

        [NonSerialized]
        private BlendStateDescription m_blendStateDescription;
        [NonSerialized]
        private BlendState m_blendState;
        [NonSerialized]
        internal Device m_device;
        /// <summary>
        /// When true, the next prepare builds a new BlendState from m_blendStateDescription instead
        /// of rebinding the existing one.
        /// </summary>
        private bool m_bBlendStateChanged;
        private bool m_bRasterizerStateChanged;

        /// <summary>
        /// The last topology, layout and blend state set on the context; comparing against these
        /// skips redundant state calls.
        /// </summary>
        [NonSerialized]
        private PrimitiveTopology m_lastPrimitiveTopology;
        [NonSerialized]
        private InputLayout m_lastInputLayout;
        [NonSerialized]
        private BlendState m_lastBlendState;

        /// <summary>
        ///     Prepares DrawData context for rendering
        /// </summary>
        private bool PrepareContextForRendering(DrawData11 dd) {
            try {
                // The second test also rebinds the current blend state when a different object was
                // last bound, even if the description is unchanged.
                if (m_bBlendStateChanged || m_lastBlendState != m_blendState) {
                    if (m_bBlendStateChanged) {
                        // The old native state is disposed before it is replaced.
                        m_blendState?.Dispose();
                        m_blendState = new BlendState(m_device, m_blendStateDescription);
                    }

                    m_blendState.AssertDifferentDevices(m_context);
                    m_context.OutputMerger.SetBlendState(m_blendState);
                    m_lastBlendState = m_blendState;
                    m_bBlendStateChanged = false;
                }

                if (m_bRasterizerStateChanged) {
                    UpdateRasterizeState();
                }

                // A missing or disposed layout is rebuilt; if it is still null, false tells the
                // caller to skip this draw.
                if (dd.InputLayout == null || dd.InputLayout.IsDisposed) UpdateInputLayoutAndVectorSource(ref dd);
                if (dd.InputLayout == null) return false;
                if (m_lastPrimitiveTopology != dd.PrimitiveTopology) {
                    m_context.InputAssembler.PrimitiveTopology = dd.PrimitiveTopology;
                    m_lastPrimitiveTopology = dd.PrimitiveTopology;
                }
                if (m_lastInputLayout != dd.InputLayout) {
                    m_context.InputAssembler.InputLayout = dd.InputLayout;
                    m_lastInputLayout = dd.InputLayout;
                }

                return true;
            }
            catch (Exception) {
                return false;
            }
        }
        
        private DrawData11 CheckDrawDataValidity(DrawData drawData) {
            if (drawData == null) return null;
            // Gives null when drawData is not a DrawData11, but the validity assert still runs on
            // it.
            var dd11 = drawData as DrawData11;
            drawData.AssertIfInvalid();
            return dd11;
        }

        private bool PrepareVertexAndIndexBuffersAndRenderDrawData(DrawData11 dd, out bool drawInstances) {
            if (dd.VertexDataDirty || dd.VertexBuffer == null) {
                UpdateVertexBuffer(ref dd, true);
            }
            if (dd.VertexBuffer == null) {
                drawInstances = false;
                return false;
            }

            if (0 < dd.InstanceCount && dd.InstanceDataDirty) UpdateInstanceBuffer(dd);
            // Instanced drawing follows whether an instance position buffer exists, not
            // InstanceCount itself.
            drawInstances = dd.InstancePosBuffer != null;
            DeliverVertexBuffer(dd, true);

            // The index buffer is rebuilt only for non-empty, dirty indices; otherwise any
            // existing IndexBuffer is reused.
            if (dd.Index != null && 0 < dd.Index.Length && dd.IndexDataDirty) UpdateIndexBuffer(ref dd);
            return true;
        }

        private void DrawDrawData(DrawData11 dd, bool drawInstances) {
            if (dd.IndexBuffer != null) {
                m_context.AssertDifferentDevices(dd.IndexBuffer);
                // Indices are read as 32-bit unsigned integers from byte offset 0, and every draw
                // starts at index, vertex and instance 0.
                m_context.InputAssembler.SetIndexBuffer(dd.IndexBuffer, Format.R32_UInt, 0);
                if (drawInstances) m_context.DrawIndexedInstanced(dd.IndexCount, dd.InstanceCount, 0, 0, 0);
                else m_context.DrawIndexed(dd.IndexCount, 0, 0);
            }
            else {
                if (drawInstances) m_context.DrawInstanced(dd.VertexCount, dd.InstanceCount, 0, 0);
                else m_context.Draw(dd.VertexCount, 0);
            }
        }

    }
}
