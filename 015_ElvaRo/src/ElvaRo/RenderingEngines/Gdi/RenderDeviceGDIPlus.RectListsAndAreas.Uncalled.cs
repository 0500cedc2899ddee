// Moved verbatim from RenderDeviceGDIPlus.RectListsAndAreas.cs (kept out of the build): the hexagon marker builder. Its only call was
// the Shape.Hexagon branch of MakeShapeListDrawData, a shape the core Shape enum does not have; 016's GDI device has no
// such branch, and the RenderingEngineBase helpers it calls (UpdateColors, UpdateVertexPosAndAngle, ...) are declared in no part.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.Licensing;
using System.Drawing.Text;
using ElvaRo.Common.InternalExtensions;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using Direction = ElvaRo.RenderingDefinitions.Direction;
using GradientFillPoint = ElvaRo.RenderingDefinitions.GradientFillPoint;

namespace ElvaRo.RenderingEngines.Gdi
{
    internal partial class RenderDeviceGDIPlus : IDisposable
    {
        private void CreateHexagons(PointFloat[] aCenterCoords, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray colorBorder, MarkerSymbolData pointStyle, DrawDataGdi dd, bool perPointColors)
        {
            dd.m_ddType = DrawDataGdi.DDType.Hexagon;

            uint[] shapeIndices = null;
            PointFloatColored[] shape, border;
            uint[] borderIndex;
            shape = this.CreateHexagon(new PointFloat(0f, 0f), (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, 1, 2, (float)pointStyle.m_dBorderWidth, 0, (GradientFillPoint)pointStyle.m_enumGradientFill, (Direction)pointStyle.m_enumLinearGradientDirection, out shapeIndices, out border, out borderIndex);

            // Easy implementation for converting IndexTriangleStrip to nonindexedtrianglelist. Mostly because previously shape and border were in triangle strip format
            // not needed if compiled shape/border is changed to nonindextrianglelist directly
            PointFloatColored[] aShape = ConvertIndexedTriangleStripToNonIndexedTriangleList(shape, shapeIndices);
            PointFloatColored[] aBorder = ConvertIndexedTriangleStripToNonIndexedTriangleList(border, borderIndex);

            // The shape triangles are followed by the border triangles, so the border is drawn
            // after the body and on top of it.
            PointFloatColored[] aShapeAndBorder = new PointFloatColored[aShape.Length + aBorder.Length];
            System.Array.Copy(aShape, 0, aShapeAndBorder, 0, aShape.Length);
            System.Array.Copy(aBorder, 0, aShapeAndBorder, aShape.Length, aBorder.Length);

            // A null border is passed because the border is already inside aShapeAndBorder. Its
            // vertices are then recolored by the same palette-index switch as the body, where
            // index 0 means the border color.
            PointFloatColored[] pp = CombineShapeVerticesWithOffsetAndColors(aCenterCoords, color1, color2, colorBorder, null, aShapeAndBorder);

            // The colored vertices are split into parallel position and color arrays for
            // DrawDataGdi.AddPoints. Element i of each array belongs to the same vertex.
            PointFloat[] aPoints = new PointFloat[pp.Length];
            ColorRD[] colors = new ColorRD[pp.Length];
            for (int i = 0; i < pp.Length; i++)
            {
                PointFloatColored pfC = pp[i];
                aPoints[i] = new PointFloat(pfC.X, pfC.Y);
                colors[i] = (ColorRD)pfC.Color;
            }

            dd.AddPoints(aPoints, colors);
        }

        /// <summary>
        /// Converts mesh made using indexed triangle strip to nonindexed version
        /// </summary>
        /// <param name="aVertices"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private PointFloatColored[] ConvertIndexedTriangleStripToNonIndexedTriangleList(PointFloatColored[] aVertices, uint[] index)
        {
            if (aVertices == null || index == null)
                return Array.Empty<PointFloatColored>();
            List<PointFloatColored> k = new List<PointFloatColored>((index.Length - 2) * 3);

            // Entry i of a strip makes one triangle from indices i-2, i-1 and i, so n indices give
            // at most n-2 triangles. Fewer than three indices give an empty result, but the
            // capacity (index.Length - 2) * 3 is then negative and the List constructor throws
            // before the loop.
            for (int i = 2; i < index.Length; i++)
            {
                uint index1 = index[i - 2];
                uint index2 = index[i - 1];
                uint index3 = index[i];

                // A repeated index marks a degenerate triangle used to stitch strips together. It
                // has no area and is dropped, so the output can be shorter than the reserved
                // capacity.
                if (index1 == index2 || index1 == index3 || index2 == index3)
                    continue;

                // Odd-positioned strip triangles have reversed winding, so their first two
                // vertices are swapped to keep every output triangle wound the same way. For
                // example, indices 0,1,2,3 give the triangles (0,1,2) and (2,1,3).
                if (i % 2 == 0)
                {
                    k.Add(new PointFloatColored(aVertices[index1].X, aVertices[index1].Y, aVertices[index1].Color));
                    k.Add(new PointFloatColored(aVertices[index2].X, aVertices[index2].Y, aVertices[index2].Color));
                }
                else
                {
                    k.Add(new PointFloatColored(aVertices[index2].X, aVertices[index2].Y, aVertices[index2].Color));
                    k.Add(new PointFloatColored(aVertices[index1].X, aVertices[index1].Y, aVertices[index1].Color));
                }
                k.Add(new PointFloatColored(aVertices[index3].X, aVertices[index3].Y, aVertices[index3].Color));
            }

            return k.ToArray();
        }
        /// <summary>
        /// This combines pointsprite of type 'shape' with inner and outer border of shape 'border' and offsets all of them according to aPoints array (with color selection, too)
        /// </summary>
        /// <param name="centerPoints">array of start coordinate offset to move all shape/border pixels to</param>
        /// <param name="aiColor1"></param>
        /// <param name="aiColor2"></param>
        /// <param name="aiColorBorder"></param>
        /// <param name="aBorder">point array for LED point border, from PerPointShapeRenderer, null for default functionality and coloring</param>
        /// <param name="aShape">point array for LED point body, from PerPointShapeRenderer, null for default functionality and coloring</param>
        /// <returns>array of all points, colors and inner and outer borders over each other and shifted to requested position</returns>
        private PointFloatColored[] CombineShapeVerticesWithOffsetAndColors(PointFloat[] centerPoints, ArgbColorArray aiColor1, ArgbColorArray aiColor2, ArgbColorArray aiColorBorder, PointFloatColored[] aBorder, PointFloatColored[] aShape)
        {
            // The output holds one full copy of the border and shape vertices per center point,
            // laid out point by point. Example: 3 centers, no border and 30 shape vertices give 90
            // entries.
            PointFloatColored[] aPoints = new PointFloatColored[centerPoints.Length * ((aBorder != null ? aBorder.Length : 0) + aShape.Length)];

            int pointbufferPos = 0;
            for (int idx = 0; idx < centerPoints.Length; idx++)
            {
                // Each color array is read at idx, so each one must hold at least as many entries
                // as centerPoints.
                int borderColor = aiColorBorder[idx];

                // Custom border point handling. mostly same as the custom shape point handling below
                if (aBorder != null)
                {
                    aBorder.CopyTo(aPoints, pointbufferPos);
                    for (int i = pointbufferPos; i < pointbufferPos + aBorder.Length; i++)
                    {
                        aPoints[i].X += centerPoints[idx].X;
                        aPoints[i].Y += centerPoints[idx].Y;
                        aPoints[i].Color = borderColor;
                    }
                    pointbufferPos += aBorder.Length;
                }


                // On entry, each shape vertex Color is a palette index, not an ARGB value: 0 is
                // the border, 1 is color1, 2 is color2. The vertices are copied before the switch
                // replaces them, so the template in aShape is never changed.
                aShape.CopyTo(aPoints, pointbufferPos);
                int color1 = aiColor1[idx];
                int color2 = aiColor2[idx];

                // Fallback color = first color defined for any point sprite. 
                int fallbackColor = aiColor1[0];
                // Default: custom shape point handling (must be different than in default shapes - e.g. must now have at least a second color)
                for (int i = pointbufferPos; i < pointbufferPos + aShape.Length; i++)
                {
                    aPoints[i].X += centerPoints[idx].X;
                    aPoints[i].Y += centerPoints[idx].Y;

                    switch (aPoints[i].Color)
                    {
                        case 0:
                            aPoints[i].Color = borderColor; break;
                        case 1:
                            aPoints[i].Color = color1;
                            break;
                        case 2:
                            aPoints[i].Color = color2;
                            break;
                        default:
                            // Use color1 when undefined index
                            aPoints[i].Color = fallbackColor;
                            break;
                    }
                }
                pointbufferPos += aShape.Length;
            }
            return aPoints;

        }
        /// <summary>
        /// This creates and specialized body/border points for Hexagon shape
        /// </summary>
        /// <param name="center"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="angle"></param>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        /// <param name="borderWidth"></param>
        /// <param name="colorBorder"></param>
        /// <param name="gradientFillPoint"></param>
        /// <param name="gradientDirection"></param>
        /// <param name="aIndex"></param>
        /// <param name="aBorderVertices"></param>
        /// <param name="aBorderIndex"></param>
        /// <returns></returns>
        private PointFloatColored[] CreateHexagon(PointFloat center, float width, float height, float angle, int color1, int color2, float borderWidth, int colorBorder, GradientFillPoint gradientFillPoint, Direction gradientDirection, out uint[] aIndex, out PointFloatColored[] aBorderVertices, out uint[] aBorderIndex)
        {
            /////////////////////////////
            // SHAPE
            /////////////////////////////

            float dWidthHalf = width / 2;
            float dWidthQuarter = width / 4;
            float dHeightHalf = height / 2;

            // The vertex colors start as palette indices (1 and 2 from CreateHexagons), not ARGB
            // values. UpdateColors then decides which index each named vertex receives for the
            // chosen gradient. The names refer to vertex angles, as in the slot comments below.
            int color1_40 = color1;
            int color2_40 = color2;
            int color2_240 = color2;
            int color1_180 = color2_240;
            int color2_360_b = color2_240;
            int color2_360_a = color2_240;
            int color2_300 = 0;
            int color1_240 = 0;
            int color1_120 = 0;
            int color1_300 = 0;
            RenderingEngineBase.UpdateColors(gradientFillPoint, gradientDirection, color1_40, color1_40,
            ref color1_40, ref color2_300, ref color1_240, ref color1_120, ref color1_300,
            ref color2_240, ref color1_180, ref color2_360_b, ref color2_360_a);

            // When color1 is 0 no body vertices are built, aIndex stays null and only the border
            // is produced. UpdateVertexPosAndAngle is still called with that null array.
            PointFloatColored[] aShape = color1 != 0 || color1 != 0 ? new PointFloatColored[7] : null;


            aIndex = null;
            aBorderVertices = null;
            aBorderIndex = null;

            if (aShape != null)
            {
                // Vertex 0 is the hexagon center. Vertices 1 to 6 run around the rim at half width
                // on the horizontal axis and quarter width at plus or minus half height. Example:
                // width 8 and height 6 give rim points (4,0), (2,-3), (-2,-3), (-4,0), (-2,3) and
                // (2,3). The order must match m_aHexagonBodyIndex.
                aShape[0/*40*/] = new PointFloatColored(0F, 0F, color1_40);
                aShape[1/*120*/] = new PointFloatColored(dWidthHalf, 0F, color1_120);
                aShape[2/*180*/] = new PointFloatColored(dWidthQuarter, -dHeightHalf, color1_180);
                aShape[3/*240*/] = new PointFloatColored(-dWidthQuarter, -dHeightHalf, color2_240);
                aShape[4/*300*/] = new PointFloatColored(-dWidthHalf, 0F, color2_300);
                aShape[5/*0*/] = new PointFloatColored(-dWidthQuarter, dHeightHalf, color2_360_a);
                aShape[6/*60*/] = new PointFloatColored(dWidthQuarter, dHeightHalf, color2_360_b);

                // The shared static index array is returned directly, not copied, so callers must
                // not modify it.
                aIndex = m_aHexagonBodyIndex;
            }
            /////////////////////////////
            // BORDER IF ANY
            /////////////////////////////
            if (0f < borderWidth)
            {
                // A border is only generated when borderWidth is positive. Otherwise the border
                // outputs stay null and the converter returns an empty array for them.
                float thirdQweight = height / 4f;
                PointFloat vTopRight, vRight;
                RenderingEngineBase.CalculateTopRightAndRightPositionsForHexagonShape(width, height, borderWidth, dWidthHalf, dWidthQuarter, dHeightHalf, thirdQweight, out vTopRight, out vRight);
                int aInnerBorderColor = colorBorder;
                // The 12 vertices alternate between an inset vertex and the matching outer rim
                // vertex, producing a ring. The shared RenderingEngineBase.m_aBorderIndex (14
                // indices) walks this ring as a strip, so this order must not change.
                aBorderVertices = new PointFloatColored[12];
                aBorderIndex = new uint[14];

                aBorderVertices[0] = new PointFloatColored(vRight.X, 0F, aInnerBorderColor);
                aBorderVertices[1] = new PointFloatColored(dWidthHalf, 0F, aInnerBorderColor);
                aBorderVertices[2] = new PointFloatColored(dWidthQuarter, -dHeightHalf, aInnerBorderColor);
                aBorderVertices[3] = new PointFloatColored(vTopRight.X, vTopRight.Y, aInnerBorderColor);
                aBorderVertices[4] = new PointFloatColored(-dWidthQuarter, -dHeightHalf, aInnerBorderColor);
                aBorderVertices[5] = new PointFloatColored(-vTopRight.X, vTopRight.Y, aInnerBorderColor);
                aBorderVertices[6] = new PointFloatColored(-dWidthHalf, 0F, aInnerBorderColor);
                aBorderVertices[7] = new PointFloatColored(-vRight.X, 0F, aInnerBorderColor);
                aBorderVertices[8] = new PointFloatColored(-dWidthQuarter, dHeightHalf, aInnerBorderColor);
                aBorderVertices[9] = new PointFloatColored(-vTopRight.X, -vTopRight.Y, aInnerBorderColor);
                aBorderVertices[10] = new PointFloatColored(dWidthQuarter, dHeightHalf, aInnerBorderColor);
                aBorderVertices[11] = new PointFloatColored(vTopRight.X, -vTopRight.Y, aInnerBorderColor);
                // This replaces the freshly allocated 14-entry array with the shared static one,
                // so the earlier allocation is not used.
                aBorderIndex = RenderingEngineBase.m_aBorderIndex;
            }
            // The body and border are rotated and translated by the same center and angle so they
            // stay aligned.
            RenderingEngineBase.UpdateVertexPosAndAngle(aShape, center, angle);
            if (aBorderVertices != null)
                RenderingEngineBase.UpdateVertexPosAndAngle(aBorderVertices, center, angle);
            return aShape;
        }
    }
}
