/*
 * Index-list helpers for mesh building: one produces an identity list 0..n-1, and the other maps
 * each vertex of a full list to its match in a deduplicated list.
 */
using System.Collections.Generic;
using System.Linq;

using SharpDX;
using SharpDX.Direct3D11;
using DXGI = SharpDX.DXGI;

using ElvaRo.RenderingEngine;
using Color = System.Drawing.Color;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Helpers
        private uint[] GenerateIndexs(int indexListSize)
        {
            uint[] indexs = new uint[indexListSize];
            for (uint i = 0; i < indexListSize; i++)
                indexs[i] = i;

            return indexs;
        }

        /// <summary>
        /// The result has one entry per input vertex, in input order, each found by SearchForVertex
        /// in cleanVertexs.
        /// </summary>
        private uint[] CleanIndexs(Vector3Normal3ColorInt[] vertexs, Vector3Normal3ColorInt[] cleanVertexs)
        {
            List<uint> indexs = new List<uint>();
            foreach (Vector3Normal3ColorInt v in vertexs)
                indexs.Add(SearchForVertex(cleanVertexs, v));

            return indexs.ToArray();
        }
        #endregion

    }// class

}//namespace
