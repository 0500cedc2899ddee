/*
 * Holds the vertex data for one Direct3D 9 draw call, in one of several vertex formats, and
 * decides whether that data can be drawn. Each format has its own array field, and the draw kind
 * sits in Type. VerticeCount takes its count from the first non-null array in a fixed order.
 * IsValid uses that count, plus the index count from the base class when indices exist, to test
 * the vertex layout against the rule for each draw kind. Copy builds an independent instance with
 * fresh arrays for every non-empty field.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Adds the per-format vertex arrays to the base draw data, which holds the index buffers
    /// (Indices16, Indices32, IndexCount) and the dirty flag.
    /// </summary>
    internal class DrawDataDirectX : DrawDataDirectXBase
    {
        /// <summary>
        /// Chooses which count rule IsValid applies. Kinds that IsValid does not list, other than
        /// Dots, always give false.
        /// </summary>
        internal DrawDataType Type;
        /// <summary>
        /// The vertex arrays below start null. VerticeCount and IsValid read only the first
        /// non-null one, in the order PrimitiveVertices, FastPrimitiveVertices,
        /// FastPalettedPrimitiveVertices, DxLineVertices, TextureVertices,
        /// NotColoredPrimitiveVertices.
        /// </summary>
        internal Colored2DVertexDirectX[] PrimitiveVertices = null;
        internal FastColored2DVertexDirectX[] FastPrimitiveVertices = null;
        internal FastPaletted2DVertexDirectX[] FastPalettedPrimitiveVertices = null;
        internal NotColored2DVertexDirectX[] NotColoredPrimitiveVertices = null;
        internal SharpDX.Mathematics.Interop.RawVector2[] DxLineVertices = null;
        /// <summary>
        /// Per-vertex colours for the DxLineVertices. Neither VerticeCount nor IsValid reads this
        /// array, so a length mismatch with DxLineVertices goes unnoticed here.
        /// </summary>
        internal SharpDX.ColorBGRA[] DxLineVerticesColors = null;
        internal TransformedColoredTextured[] TextureVertices = null;

        /// <summary>
        /// The engine is kept in m_re as well as passed to the base, because Copy needs it to build
        /// the new instance on the same engine.
        /// </summary>
        public DrawDataDirectX(RenderingEngine9 re) : base(re)
        {
            m_re = re;
        }

        public override ElvaRo.RenderingEngine.DrawData Copy()
        {
            base.Copy();

            DrawDataDirectX dd = new DrawDataDirectX(m_re);
            // The base class copies its own state (such as indices) first, then the arrays of this
            // class are duplicated below.
            base.CopyTo(dd);

            // Each array is copied only when it has at least one element. An empty array stays
            // null in the copy, so VerticeCount can return -1 for the copy where it returned 0 for
            // the original.
            if (DxLineVertices != null && DxLineVertices.Length >= 1)
            {
                // A new array of the same length means changes to the copy's array do not reach
                // the original's array.
                dd.DxLineVertices = new SharpDX.Mathematics.Interop.RawVector2[DxLineVertices.Length];
                DxLineVertices.CopyTo(dd.DxLineVertices, 0);
            }

            if (DxLineVerticesColors != null && DxLineVerticesColors.Length >= 1)
            {
                dd.DxLineVerticesColors = new SharpDX.ColorBGRA[DxLineVerticesColors.Length];
                DxLineVerticesColors.CopyTo(dd.DxLineVerticesColors, 0);
            }

            if (FastPalettedPrimitiveVertices != null && FastPalettedPrimitiveVertices.Length >= 1)
            {
                dd.FastPalettedPrimitiveVertices = new FastPaletted2DVertexDirectX[FastPalettedPrimitiveVertices.Length];
                FastPalettedPrimitiveVertices.CopyTo(dd.FastPalettedPrimitiveVertices, 0);
            }

            if (FastPrimitiveVertices != null && FastPrimitiveVertices.Length >= 1)
            {
                dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[FastPrimitiveVertices.Length];
                FastPrimitiveVertices.CopyTo(dd.FastPrimitiveVertices, 0);
            }

            if (PrimitiveVertices != null && PrimitiveVertices.Length >= 1)
            {
                dd.PrimitiveVertices = new Colored2DVertexDirectX[PrimitiveVertices.Length];
                PrimitiveVertices.CopyTo(dd.PrimitiveVertices, 0);
            }

            if (TextureVertices != null && TextureVertices.Length >= 1)
            {
                dd.TextureVertices = new TransformedColoredTextured[TextureVertices.Length];
                TextureVertices.CopyTo(dd.TextureVertices, 0);
            }

            if (NotColoredPrimitiveVertices != null && NotColoredPrimitiveVertices.Length >= 1)
            {
                dd.NotColoredPrimitiveVertices = new NotColored2DVertexDirectX[NotColoredPrimitiveVertices.Length];
                NotColoredPrimitiveVertices.CopyTo(dd.NotColoredPrimitiveVertices, 0);
            }

            dd.Type = Type;
            // The copy is flagged as having changed vertex data, so whatever reads VertexDataDirty
            // treats it as new rather than shared with the source.
            dd.VertexDataDirty = true;

            return dd;
        }

        /// <summary>
        /// Returns the length of the highest-priority non-null array. For example, with 6
        /// PrimitiveVertices and 4 TextureVertices it returns 6. With all arrays null it returns
        /// -1, and IsValid rejects that.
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
                }else if (TextureVertices != null)
                {
                    return TextureVertices.Length;
                }else if (NotColoredPrimitiveVertices != null)
                {
                    return NotColoredPrimitiveVertices.Length;
                }
                // -1 marks that no vertex array is set, as distinct from a set but empty array
                // (0). IsValid treats both as invalid.
                return -1;
            }
        }

        /// <summary>
        /// Validation runs in three stages: a positive vertex count, then, if verticeCheck is set,
        /// a float check of every coordinate, then a count rule for the draw kind. The rule uses
        /// vertex counts without indices and index counts with them.
        /// </summary>
        public override bool IsValid(bool verticeCheck = false)
        {
            int vCnt = VerticeCount;
            if (vCnt < 1) return false;
            // Only the array that VerticeCount chose is scanned, so a bad value in a
            // lower-priority array is not caught.
            if (verticeCheck == true)
            {
                if (PrimitiveVertices != null)
                {
                    for (int i = 0; i < PrimitiveVertices.Length; i++)
                    {
                        if (ElvaRo.RenderingEngine.DrawData.IsFloatValid(PrimitiveVertices[i].X) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(PrimitiveVertices[i].Y) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(PrimitiveVertices[i].Z) == false)
                        {
                            return false;
                        }
                    }
                }
                else if (FastPrimitiveVertices != null)
                {
                    for (int i = 0; i < FastPrimitiveVertices.Length; i++)
                    {
                        if (ElvaRo.RenderingEngine.DrawData.IsFloatValid(FastPrimitiveVertices[i].X) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(FastPrimitiveVertices[i].Y) == false)
                        {
                            return false;
                        }
                    }
                }
                else if (FastPalettedPrimitiveVertices != null)
                {
                    for (int i = 0; i < FastPalettedPrimitiveVertices.Length; i++)
                    {
                        if (ElvaRo.RenderingEngine.DrawData.IsFloatValid(FastPalettedPrimitiveVertices[i].X) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(FastPalettedPrimitiveVertices[i].Y) == false)
                        {
                            return false;
                        }
                    }
                }
                else if (DxLineVertices != null)
                {
                    for (int i = 0; i < DxLineVertices.Length; i++)
                    {
                        if (ElvaRo.RenderingEngine.DrawData.IsFloatValid(DxLineVertices[i].X) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(DxLineVertices[i].Y) == false)
                        {
                            return false;
                        }
                    }
                }
                else if (TextureVertices != null)
                {
                    // Textured vertices also check texture coordinates and Rhw, since all six
                    // floats reach the device.
                    for (int i = 0; i < TextureVertices.Length; i++)
                    {
                        if (ElvaRo.RenderingEngine.DrawData.IsFloatValid(TextureVertices[i].X) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(TextureVertices[i].Y) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(TextureVertices[i].Z) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(TextureVertices[i].Tu) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(TextureVertices[i].Tv) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(TextureVertices[i].Rhw) == false)
                        {
                            return false;
                        }
                    }
                }
                else if (NotColoredPrimitiveVertices != null)
                {
                    for (int i = 0; i < NotColoredPrimitiveVertices.Length; i++)
                    {
                        if (ElvaRo.RenderingEngine.DrawData.IsFloatValid(NotColoredPrimitiveVertices[i].X) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(NotColoredPrimitiveVertices[i].Y) == false ||
                        ElvaRo.RenderingEngine.DrawData.IsFloatValid(NotColoredPrimitiveVertices[i].Z) == false)
                        {
                            return false;
                        }
                    }
                }
            }
            // Dots need only one or more vertices and skip the index rules entirely.
            if (Type == DrawDataType.Dots) return true;
            // Without indices the vertex count must fit the primitive. For example, a triangle
            // list with 6 vertices passes (two triangles) and one with 7 fails.
            // TriangleListPrimitivesValue and strips only need more than 2.
            if (Indices16 == null && Indices32 == null)
            {
                if (Type == DrawDataType.LineListPrimitives)
                    return vCnt % 2 == 0;
                else if (Type == DrawDataType.LinesDxLine)
                    return vCnt % 2 == 0;
                else if (Type == DrawDataType.LineStripDxLine)
                    return vCnt >= 2;
                else if (Type == DrawDataType.LineStripPrimitives) 
                    return vCnt >= 2;
                else if (Type == DrawDataType.TexturedTriangleListPrimitives) 
                    return vCnt > 2 && vCnt % 3 == 0;
                else if (Type == DrawDataType.TriangleListPrimitives) 
                    return vCnt > 2 && vCnt % 3 == 0;
                else if (Type == DrawDataType.TriangleListPrimitivesValue) 
                    return vCnt > 2;
                else if (Type == DrawDataType.TriangleStripPrimitives) 
                    return vCnt > 2;
            }
            else
            {
                // With an index buffer present, an index count of zero or less falls through to
                // false for every kind except Dots.
                int iCnt = IndexCount;
                if (iCnt > 0)
                {
                    // For indexed lines the parity rule is applied to the index count, not
                    // the vertex count.
                    if (Type == DrawDataType.LineListPrimitives)
                        return iCnt >= 2 && iCnt % 2 == 0;
                    else if (Type == DrawDataType.LinesDxLine)
                        return iCnt >= 2 && iCnt % 2 == 0;
                    else if (Type == DrawDataType.LineStripDxLine)
                        return iCnt >= 2 && vCnt >= 2;
                    else if (Type == DrawDataType.LineStripPrimitives) 
                        return iCnt >= 2 && vCnt >= 2;
                    else if (Type == DrawDataType.TexturedTriangleListPrimitives) 
                        return iCnt > 2 && iCnt % 3 == 0;
                    else if (Type == DrawDataType.TriangleListPrimitives) 
                        return iCnt > 2 && iCnt % 3 == 0;
                    else if (Type == DrawDataType.TriangleListPrimitivesValue) 
                        return iCnt > 2 && iCnt % 3 == 0;
                    else if (Type == DrawDataType.TriangleStripPrimitives) 
                        return iCnt > 2 && vCnt > 2;
                }
            }
            // Reached for draw kinds without a rule and for indexed data whose index count is not
            // positive.
            return false;
        }
    }
}
