/*
 * Holds the vertex and index data for one 2D drawing primitive in the Direct3D 9 renderer, with
 * one of several vertex arrays filled according to the primitive kind. VerticeCount picks the
 * first non-null vertex array in a fixed order. IsValid combines that count, an optional
 * coordinate check on the same array and the index count to decide whether the data forms complete
 * primitives of the declared Type. Copy produces an independent instance that shares the texture
 * by adding an engine reference.
 */
using System;
using System.Collections.Generic;
using SharpDX;

using RenderingEngine = ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    internal class DrawDataDirectX : DrawDataDirectXBase
    {
        #region Variables

        /// <summary>
        /// Decides which count rules IsValid applies; Dots skips them.
        /// </summary>
        internal DrawDataType Type;


        // Vertices
        internal SharpDX.Mathematics.Interop.RawVector2[] DxLineVertices;
        /// <summary>
        /// Per-vertex colors for DxLineVertices; copied by Copy but not considered by VerticeCount
        /// or IsValid.
        /// </summary>
        internal SharpDX.ColorBGRA[] DxLineVerticesColors;
        internal Colored2DVertexDirectX[] PrimitiveVertices;
        internal FastColored2DVertexDirectX[] FastPrimitiveVertices;
        internal FastPaletted2DVertexDirectX[] FastPalettedPrimitiveVertices;
        internal NotColored2DVertexDirectX[] NotColoredPrimitiveVertices;

        /// <summary>
        /// These vertices carry X, Y, Z, Rhw, Tu and Tv, all of which IsValid tests when vertex
        /// checking is on.
        /// </summary>
        internal TransformedColoredTextured[] TextureVertices;
        #endregion


        public DrawDataDirectX(RenderingEngine9 re) : base(re)
        {
            m_re = re;
        }

        /// <summary>
        /// DxLineVerticesColors is copied as well. The copy is marked
        /// dirty so its GPU buffers get rebuilt.
        /// </summary>
        public override RenderingEngine.DrawData Copy()
        {
            // The base result is discarded; a fresh instance is built below.
            base.Copy();
            
            DrawDataDirectX n = new DrawDataDirectX(m_re);
            // CopyTo handles index data, line settings and texture sharing before the vertex
            // arrays are copied.
            this.CopyTo(n);


            // Ln draw data
            if (DxLineVertices != null && DxLineVertices.Length > 0)
            {
                // Only non-empty arrays are copied, so an empty array in the source becomes null
                // in the clone; VerticeCount on the clone may then fall through to a different
                // array or return -1.
                n.DxLineVertices = new SharpDX.Mathematics.Interop.RawVector2[DxLineVertices.Length];
                this.DxLineVertices.CopyTo(n.DxLineVertices, 0);
            }
            if (DxLineVerticesColors != null && DxLineVerticesColors.Length > 0)
            {
                n.DxLineVerticesColors = new SharpDX.ColorBGRA[DxLineVerticesColors.Length];
                this.DxLineVerticesColors.CopyTo(n.DxLineVerticesColors, 0);
            }
            
            if (FastPalettedPrimitiveVertices != null && FastPalettedPrimitiveVertices.Length > 0)
            {
                n.FastPalettedPrimitiveVertices = new FastPaletted2DVertexDirectX[FastPalettedPrimitiveVertices.Length];
                this.FastPalettedPrimitiveVertices.CopyTo(n.FastPalettedPrimitiveVertices, 0);
            }
            if (FastPrimitiveVertices != null && FastPrimitiveVertices.Length > 0)
            {
                n.FastPrimitiveVertices = new FastColored2DVertexDirectX[FastPrimitiveVertices.Length];
                this.FastPrimitiveVertices.CopyTo(n.FastPrimitiveVertices, 0);
            }
            if (PrimitiveVertices != null && PrimitiveVertices.Length > 0)
            {
                n.PrimitiveVertices = new Colored2DVertexDirectX[PrimitiveVertices.Length];
                this.PrimitiveVertices.CopyTo(n.PrimitiveVertices, 0);
            }
            if (TextureVertices != null && TextureVertices.Length > 0)
            {
                n.TextureVertices = new TransformedColoredTextured[TextureVertices.Length];
                this.TextureVertices.CopyTo(n.TextureVertices, 0);
            }
            if (NotColoredPrimitiveVertices != null && NotColoredPrimitiveVertices.Length > 0)
            {
                n.NotColoredPrimitiveVertices = new NotColored2DVertexDirectX[NotColoredPrimitiveVertices.Length];
                this.NotColoredPrimitiveVertices.CopyTo(n.NotColoredPrimitiveVertices, 0);
            }

            n.Type = this.Type;
            n.VertexDataDirty = true;
            return n;
        }

        /// <summary>
        /// Returns the length of the first non-null array in the order PrimitiveVertices,
        /// FastPrimitiveVertices, FastPalettedPrimitiveVertices, DxLineVertices, TextureVertices,
        /// NotColoredPrimitiveVertices; -1 when all are null, 0 when the chosen array is empty.
        /// </summary>
        internal int VerticeCount
        {
            get
            {
                if (PrimitiveVertices != null)
                {
                    return PrimitiveVertices.Length;
                }
                else if (FastPrimitiveVertices != null)
                {

                    return FastPrimitiveVertices.Length;
                }
                else if (FastPalettedPrimitiveVertices != null)
                {
                    return FastPalettedPrimitiveVertices.Length;
                }
                else if (DxLineVertices != null)
                {
                    return DxLineVertices.Length;
                }
                else if (TextureVertices != null)
                {
                    return TextureVertices.Length;
                }
                else if (NotColoredPrimitiveVertices != null)
                {
                    return NotColoredPrimitiveVertices.Length;
                }
                return -1;
            }
        }
        /// <summary>
        /// Returns false for missing or empty vertex data, for any Type not listed below, and when
        /// the vertex or index count cannot form whole primitives of the Type.
        /// </summary>
        override public Boolean IsValid(Boolean verticeCheck = false)
        {
            Int32 vertCount = VerticeCount;

            // Catches both -1 (no array) and 0 (empty array).
            if (1 > vertCount)
                return false;
            
            // With verticeCheck, every element of the array VerticeCount chose must pass
            // IsFloatValid on each tested coordinate, and the first failure returns false; other
            // non-null arrays are not inspected.
            if (verticeCheck)
            {
                if (PrimitiveVertices != null)
                {
                    for (int i = 0; i < PrimitiveVertices.Length; i++)
                    {
                        if (!IsFloatValid(PrimitiveVertices[i].X) ||
                            !IsFloatValid(PrimitiveVertices[i].Y) ||
                            !IsFloatValid(PrimitiveVertices[i].Z))
                        {
                            return false;
                        }
                    }
                }
                else if (FastPrimitiveVertices != null)
                {
                    // Fast and paletted 2D vertices are tested on X and Y only.
                    for (int i = 0; i < FastPrimitiveVertices.Length; i++)
                    {
                        if (!IsFloatValid(FastPrimitiveVertices[i].X) ||
                            !IsFloatValid(FastPrimitiveVertices[i].Y))
                        {
                            return false;
                        }
                    }
                }
                else if (FastPalettedPrimitiveVertices != null)
                {
                    for (int i = 0; i < FastPalettedPrimitiveVertices.Length; i++)
                    {
                        if (!IsFloatValid(FastPalettedPrimitiveVertices[i].X) ||
                            !IsFloatValid(FastPalettedPrimitiveVertices[i].Y))
                        {
                            return false;
                        }
                    }
                }
                else if (DxLineVertices != null)
                {
                    for (int i = 0; i < DxLineVertices.Length; i++)
                    {
                        if (!IsFloatValid(DxLineVertices[i].X) ||
                            !IsFloatValid(DxLineVertices[i].Y))
                        {
                            return false;
                        }
                    }
                }
                else if (TextureVertices != null)
                {
                    for (int i = 0; i < TextureVertices.Length; i++)
                    {
                        if (!IsFloatValid(TextureVertices[i].X) ||
                            !IsFloatValid(TextureVertices[i].Y) ||
                            !IsFloatValid(TextureVertices[i].Z) ||
                            !IsFloatValid(TextureVertices[i].Tu) ||
                            !IsFloatValid(TextureVertices[i].Tv) ||
                            !IsFloatValid(TextureVertices[i].Rhw))
                        {
                            return false;
                        }
                    }
                }
                else if (NotColoredPrimitiveVertices != null)
                {
                    for (int i = 0; i < NotColoredPrimitiveVertices.Length; i++)
                    {
                        if (!IsFloatValid(NotColoredPrimitiveVertices[i].X) ||
                            !IsFloatValid(NotColoredPrimitiveVertices[i].Y) ||
                            !IsFloatValid(NotColoredPrimitiveVertices[i].Z))
                        {
                            return false;
                        }
                    }
                }
            }


            // Dots accept any positive vertex count, with or without indices.
            if (Type == DrawDataType.Dots)
                return true;


            // Without indices the rules apply to the vertex count: line lists need an even count
            // (6 passes, 5 fails), strips need at least 2, and triangle lists need at least 3 and
            // a multiple of 3 (6 passes, 7 fails); TriangleListPrimitivesValue and
            // TriangleStripPrimitives need only 3 or more.
            if (Indices16 == null && Indices32 == null)
            {
                if (Type == DrawDataType.LineListPrimitives)
                    return 0 == vertCount % 2;
                if (Type == DrawDataType.LinesDxLine)
                    return 0 == vertCount % 2;
                if (Type == DrawDataType.LineStripDxLine)
                    return 1 < vertCount;
                if (Type == DrawDataType.LineStripPrimitives)
                    return 1 < vertCount;
                if (Type == DrawDataType.TexturedTriangleListPrimitives)
                    return 2 < vertCount && 0 == vertCount % 3;
                if (Type == DrawDataType.TriangleListPrimitives)
                    return 2 < vertCount && 0 == vertCount % 3;
                if (Type == DrawDataType.TriangleListPrimitivesValue)
                    return 2 < vertCount;
                if (Type == DrawDataType.TriangleStripPrimitives)
                    return 2 < vertCount;

            }
            else
            {
                // IndexCount reads Indices16 first; an index array that exists but is empty gives
                // 0 and falls through to false.
                Int32 indexCount = IndexCount;
                if (0 < indexCount)
                {
                    // With indices, the index count decides: e.g. TriangleListPrimitives with 4
                    // vertices passes with 6 indices and fails with 7; strips still also need at
                    // least 2 or 3 vertices.
                    if (Type == DrawDataType.LineListPrimitives)
                        return 1 < indexCount && 0 == indexCount % 2;
                    if (Type == DrawDataType.LinesDxLine)
                        return 1 < indexCount && 0 == indexCount % 2;
                    if (Type == DrawDataType.LineStripDxLine)
                        return 1 < indexCount && 1 < vertCount;
                    if (Type == DrawDataType.LineStripPrimitives)
                        return 1 < indexCount && 1 < vertCount;
                    if (Type == DrawDataType.TexturedTriangleListPrimitives)
                        return 2 < indexCount && 0 == indexCount % 3;
                    if (Type == DrawDataType.TriangleListPrimitives)
                        return 2 < indexCount && 0 == indexCount % 3;
                    if (Type == DrawDataType.TriangleListPrimitivesValue)
                        return 2 < indexCount && 0 == indexCount % 3;
                    if (Type == DrawDataType.TriangleStripPrimitives)
                        return 2 < indexCount && 2 < vertCount;

                }
            }
            // Reached for an unlisted Type or an empty index array.
            return false;
        }
    }


}
