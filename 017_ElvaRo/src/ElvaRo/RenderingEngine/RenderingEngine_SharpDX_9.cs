/*
 * Declares nested types of the Direct3D 9 engine class. An enum names two triangle strip
 * generation algorithms. Three geometry structs bundle a vertex array, a uint index array, their
 * counts, a surface-grid flag and per-vertex normals, and they differ only in vertex element type.
 * A delegate gives the signature for handlers that receive one render object.
 */
using Collections = System.Collections.Generic;
using SysThreading = System.Threading;
using D3D = SharpDX.Direct3D9;
using DDXGI = SharpDX.DXGI;
using SharpDX.DXGI;
using IDDXGIAdapter = SharpDX.DXGI.Adapter;
using Threading = System.Threading;
using Device = SharpDX.Direct3D9.Device;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    ///<summary>
    ///<para> DirectX9 Rendering engine for LanneRen.</para>
    ///</summary>
    partial class RenderingEngine_SharpDX_9 : RenderingEngineBase
    {
        #region enum TriangleStripGenerationAlgorithm
        /// <summary>
        /// No values are given, so Algorithm1 is 0 and is also the default value of this enum.
        /// </summary>
        internal enum TriangleStripGenerationAlgorithm
        {
            Algorithm1,
            Algorithm2
        }
        #endregion

        #region struct Geometry_InternalArrays
        /// <summary>
        /// The fields hold array references, so copying the struct copies the references and both
        /// copies share the same arrays.
        /// </summary>
        internal struct Geometry_InternalArrays
        {
            internal RenderingPrimitives.Vertex_WithoutValue_XYZ[] Vertices;
            internal uint[] Indices;
            /// <summary>
            /// The counts are stored apart from the array lengths and are not checked against them
            /// here.
            /// </summary>
            internal int VertexCount;
            internal int IndexCount;
            internal bool isSurfaceGrid;
            internal SharpDX.Vector3[] VertexNormals;
        }
        #endregion

        #region struct Geometry_Surface_Slim
        /// <summary>
        /// Data structure containing Surface Triangle's information..
        /// </summary>
        internal struct Geometry_Surface_Slim
        {
            /// <summary>
            /// Same layout as Geometry_InternalArrays, with Vertex3D elements.
            /// </summary>
            internal RenderingPrimitives.Vertex3D[] Vertices;
            internal uint[] Indices;
            internal int VertexCount;
            internal int IndexCount;
            internal bool isSurfaceGrid;
            internal SharpDX.Vector3[] VertexNormals;
        }
        #endregion

        #region struct Geometry_Bar_Slim
        /// <summary>
        /// Data structure containing Surface Triangle's information.
        /// </summary>
        internal struct Geometry_Bar_Slim
        {
            /// <summary>
            /// Same layout again, with VertexColorLighting elements.
            /// </summary>
            internal RenderingPrimitives.VertexColorLighting[] Vertices;
            internal uint[] Indices;
            internal int VertexCount;
            internal int IndexCount;
            internal bool isSurfaceGrid;
            internal SharpDX.Vector3[] VertexNormals;
        }
        #endregion

        internal delegate void RenderObjectHandler( RenderingPrimitives.RenderObject renderObject );
    }
}
