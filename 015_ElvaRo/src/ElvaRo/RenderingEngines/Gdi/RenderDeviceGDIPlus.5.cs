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
        #region private GDI+ specific routines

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

        #endregion

        /// <summary>
        /// This sets the colors of the vertices for the point shapes, between each center point colors have been scaled with center point colors, ie. no this should not be used for nonindexed lists
        /// Does not support indexed drawing with static colors
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="centerPointCount"></param>
        /// <param name="aiColor1"></param>
        private void SetColorsWitStaticStride(ref DrawDataGdi dd, int centerPointCount, ArgbColorArray aiColor1)
        {
            // Some shortcuts on colors (scaled points):
            // Stride: the next colors are single handled in it
            int stride = dd.m_points.Count;
            // Block size: one strided color moves "blockSize" points (e.g.: pointsCount=40 stride=10 -> blocksize=4 -> block that size: (0 0 0 0) (1 1 1 1) (2 2 2 2) ...
            int blockSize = centerPointCount;
            // colorMoveStep is the number of consecutive points that share one color: with 40
            // points and 4 centers, each color covers 10 points. If centerPointCount exceeds the
            // point count, the integer division gives 0 and the division below throws.
            int colorMoveStep = stride / blockSize;
            List<ColorRD> colors = new List<ColorRD>(stride);

            for (int i = 0; i < stride; i++)
                colors.Add(ColorRD.FromArgb(aiColor1[i / colorMoveStep]));
            dd.m_colors = colors;
        }

        #region exported overridables

        /// <summary>
        /// creates DrawData object for drawing rectangle lists. Fills and gradients.
        /// </summary>
        /// <param name="rectangles">Rectangles, where to draw</param>
        /// <param name="color">Rect color</param>
        /// <param name="colorGradient">Gradient color</param>
        /// <param name="gradientDirection">All directions have only one relevant direction parameter: either magnitude or vector. Either way, alh direction values are coded and calculated same on all platforms. WPF may use vector from origo, Java may use two points, Symbian may use a vector, but for all, the value "Direction" in this method means the same, always.</param>
        /// <param name="borderWidth">Border of the rectangles</param>
        /// <param name="borderColor">Border color</param>
        /// <returns>System dependent drawing commands</returns>
        internal DrawDataGdi MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient, Direction gradientDirection, float borderWidth, ColorRD borderColor)
        {
            DrawDataGdi dd = new DrawDataGdi(DrawDataGdi.DDType.RectList);
            // Only a solid brush of color is set. The gradient color, direction and border
            // arguments are not applied here.
            dd.m_brush = new SolidBrush(color.ToWinFormsColor());

            int count = rectangles.Length;
            for (int i = 0; i < count; i++)
            {
                RectangleRD rd = rectangles[i];
                // Each rectangle is stored as two points, top-left and then bottom-right, so the
                // consumer reads the list in pairs.
                PointFloat[] aPoints = new PointFloat[] {
                    new PointFloat(rd.Left, rd.Top),
                    new PointFloat(rd.Right, rd.Bottom),
                
                };
                dd.AddPoints(aPoints);
            }
            return dd;
        }
        /// <summary>
        /// Special method for creating stencil mask and area fill together.
        /// </summary>
        internal List<DrawDataGdi> MakeHighLowAreaStencilDrawData(DrawColumnForArea[] aCoords, float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil, ColorRD fillColor, ColorRD reverseFillColor, out List<DrawDataGdi> reversedDrawData)
        {

            reversedDrawData = new List<DrawDataGdi>();

            // An empty input returns null while reversedDrawData is an empty list. A single column
            // returns an empty list, because the loop needs pairs of neighboring columns.
            if (aCoords.Length < 1)
                return null;

            List<DrawDataGdi> fillTriangles = new List<DrawDataGdi>((aCoords.Length - 1) * 2);
            List<DrawDataGdi> reverseFillTriangles = new List<DrawDataGdi>((aCoords.Length - 1) * 2);
            //min and max for each section: the mesh is made with triangles, two min&max points and two rect x-cordinates
            PointFloat[] triangle1 = new PointFloat[6];
            PointFloat[] triangle2 = new PointFloat[3];
            PointFloat inter;
            PointFloat ip1, ip2, ip3, ip4;
            int aCoordsLen = aCoords.Length - 1;

            // For a stencil mask only the covered pixels matter, so both fill kinds are drawn in
            // white.
            if (makeStencil)
                fillColor = reverseFillColor = ColorRD.White;
            for (int idx = 0; idx < aCoordsLen; idx++)
            {
                // The names deliberately cross over: "prevLow*" holds the high curve's values and
                // "prevHigh*" holds the low curve's values, as the "low=high area" note below
                // says. Keep this crossing when editing the comparisons.
                float prevLowMinY = (float)aCoords[idx + 0].fHighMinY;
                float prevLowMaxY = (float)aCoords[idx + 0].fHighMaxY;
                float prevHighMinY = (float)aCoords[idx + 0].fLowMinY;
                float prevHighMaxY = (float)aCoords[idx + 0].fLowMaxY;
                float nextLowMinY = (float)aCoords[idx + 1].fHighMinY;
                float nextLowMaxY = (float)aCoords[idx + 1].fHighMaxY;
                float nextHighMinY = (float)aCoords[idx + 1].fLowMinY;
                float nextHighMaxY = (float)aCoords[idx + 1].fLowMaxY;

                // With a reversed X axis the previous and next columns swap roles, so all four of
                // their values are exchanged.
                if (xAxisReversed)
                {
                    float temp = prevLowMinY;
                    prevLowMinY = nextLowMinY;
                    nextLowMinY = temp;
                    temp = prevLowMaxY;
                    prevLowMaxY = nextLowMaxY;
                    nextLowMaxY = temp;
                    temp = prevHighMinY;
                    prevHighMinY = nextHighMinY;
                    nextHighMinY = temp;
                    temp = prevHighMaxY;
                    prevHighMaxY = nextHighMaxY;
                    nextHighMaxY = temp;
                }

                //low=high area and high=low area

                //min and max for each section: NOTE, the mesh is made with triangles, two min&max points and two rect x-cordinates
                //these are the edges of the quad box. The diamond shape is done by cutting too tall rects to half, with lines
                float min, prevHigh, nextHigh, max;
                // min and max become the extreme Y of the left and right columns. prevHigh is the
                // largest Y on the left, and nextHigh the smallest on the right. These four values
                // bound the quad between the two columns.
                min = prevHighMinY;
                prevHigh = prevHighMaxY;
                nextHigh = nextLowMinY;
                max = nextLowMaxY;

                if (prevHigh < min)
                    min = prevHigh;
                if (prevLowMinY < min)
                    min = prevLowMinY;
                if (prevLowMaxY < min)
                    min = prevLowMaxY;

                if (prevHigh < prevHighMinY)
                    prevHigh = prevHighMinY;
                if (prevHigh < prevLowMinY)
                    prevHigh = prevLowMinY;
                if (prevHigh < prevLowMaxY)
                    prevHigh = prevLowMaxY;

                if (nextHighMaxY < nextHigh)
                    nextHigh = nextHighMaxY;
                if (nextHighMinY < nextHigh)
                    nextHigh = nextHighMinY;
                if (nextLowMaxY < nextHigh)
                    nextHigh = nextLowMaxY;

                if (max < nextHighMaxY)
                    max = nextHighMaxY;
                if (max < nextHighMinY)
                    max = nextHighMinY;
                if (max < nextLowMinY)
                    max = nextLowMinY;


                float xLeft = (float)aCoords[idx].iX;
                float xRight = (float)aCoords[idx + 1].iX;
                // The 0.5 widening on each side of a reversed axis closes hairline gaps between
                // neighboring segments.
                if (xAxisReversed)
                {
                    float temp = xLeft;
                    xLeft = xRight - 0.5f;
                    xRight = temp + 0.5f;
                }
                // Zero-width segments get half a pixel of width so their triangles have area and
                // still get drawn.
                if (xRight == xLeft)
                    xRight += 0.5f;

                // Only the Min values are truncated to whole pixels, and only for classifying
                // which curve is on top. The fill corners above still use the untruncated values.
                prevLowMinY = (int)prevLowMinY;
                prevHighMinY = (int)prevHighMinY;
                nextHighMinY = (int)nextHighMinY;
                nextLowMinY = (int)nextLowMinY;

                if (prevLowMinY <= prevHighMinY && nextLowMinY <= nextHighMinY)
                {
                    //normal: prev=bottom, next=top

                    triangle1[0] = new PointFloat(xLeft, min);
                    triangle1[1] = new PointFloat(xLeft, prevHigh);
                    triangle1[2] = new PointFloat(xRight, max);
                    triangle1[3] = new PointFloat(xLeft, min);
                    triangle1[4] = new PointFloat(xRight, max);
                    triangle1[5] = new PointFloat(xRight, nextHigh);

                    fillTriangles.Add(MakeTriangleDrawData(triangle1, fillColor, false));
                }
                else if (prevHighMinY < prevLowMinY && nextHighMinY < nextLowMinY)
                {
                    //normal: prev=top, next=bottom
                    triangle1[0] = new PointFloat(xLeft, min);
                    triangle1[1] = new PointFloat(xLeft, prevHigh);
                    triangle1[2] = new PointFloat(xRight, max);
                    triangle1[3] = new PointFloat(xLeft, min);
                    triangle1[4] = new PointFloat(xRight, max);
                    triangle1[5] = new PointFloat(xRight, nextHigh);

                    reverseFillTriangles.Add(MakeTriangleDrawData(triangle1, reverseFillColor, false));
                }
                else if (prevLowMinY < prevHighMinY && nextHighMinY < nextLowMinY)
                {
                    //mixed
                    ip1 = new PointFloat(xLeft, min);
                    ip2 = new PointFloat(xLeft, prevHigh);
                    ip3 = new PointFloat(xRight, nextHigh);
                    ip4 = new PointFloat(xRight, max);
                    // Where the curves cross inside the segment, the quad is split at the
                    // diagonals' intersection: the left triangle gets the normal fill and the
                    // right one the reverse fill. If the diagonals do not intersect, a point on
                    // the left edge at the average of the four Ys is used.
                    bool cuts = MathRoutines.LineIntersection(ip1, ip4, ip2, ip3, out inter);
                    if (!cuts)
                    {
                        float yinter = (min + prevHigh + nextHigh + max) / 4;
                        inter = new PointFloat(xLeft, yinter);
                    }


                    triangle2[0] = ip1;
                    triangle2[1] = ip2;
                    triangle2[2] = inter;
                    fillTriangles.Add(MakeTriangleDrawData(triangle2, fillColor, false));
                    triangle2[0] = inter;
                    triangle2[1] = ip4;
                    triangle2[2] = ip3;
                    reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                }
                else if (prevLowMinY == prevHighMinY)
                {
                    //reversed or then not
                    ip1.X = (float)xLeft;
                    ip1.Y = min;
                    ip3.X = (float)xRight;
                    ip3.Y = nextHigh;
                    ip4.X = (float)xRight;
                    ip4.Y = max;
                    triangle2[0] = ip1;
                    triangle2[1] = ip4;
                    triangle2[2] = ip3;
                    if (nextHighMinY < nextLowMinY)
                    {
                        reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                    }
                    else
                    {
                        fillTriangles.Add(MakeTriangleDrawData(triangle2, fillColor, false));
                    }
                }
                else if (nextHighMinY == nextLowMinY)
                {
                    //reversed or then not
                    ip1.X = (float)xLeft;
                    ip1.Y = min;
                    ip2.X = (float)xLeft;
                    ip2.Y = prevHigh;
                    ip3.X = (float)xRight;
                    ip3.Y = nextHigh;
                    triangle2[0] = ip1;
                    triangle2[1] = ip2;
                    triangle2[2] = ip3;
                    if (prevLowMinY < prevHighMinY)
                    {
                        fillTriangles.Add(MakeTriangleDrawData(triangle2, fillColor, false));
                    }
                    else
                    {
                        reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                    }
                }
                //tall fill on both sides and the change in v-shaped
                else
                {
                    ip1 = new PointFloat(xLeft, min);
                    ip2 = new PointFloat(xLeft, prevHigh);
                    ip3 = new PointFloat(xRight, nextHigh);
                    ip4 = new PointFloat(xRight, max);
                    // The returned flag is named "parallel" here, but it is the same intersection
                    // result as "cuts" above. True means an intersection point was found.
                    bool parallel = MathRoutines.LineIntersection(ip1, ip4, ip2, ip3, out inter);
                    if (parallel)
                    {
                        triangle2[0] = ip1;
                        triangle2[1] = ip2;
                        triangle2[2] = inter;
                        reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                        triangle2[0] = inter;
                        triangle2[1] = ip4;
                        triangle2[2] = ip3;
                        fillTriangles.Add(MakeTriangleDrawData(triangle2, fillColor, false));
                    }
                    else
                    {
                        triangle2[0] = ip1;
                        triangle2[1] = ip2;
                        triangle2[2] = ip3;
                        reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                    }
                }
            }

            // When no reverse triangles were made, the caller gets the same empty list created at
            // the start, not null.
            if (0 < reverseFillTriangles.Count)
                reversedDrawData = reverseFillTriangles;
            else
                reversedDrawData.Clear();

            return fillTriangles;
        }

        /// <summary>
        /// Just build the PointF array for triangle drawing. Fixed to the side we support: clockwise (is this true angle?) drawing for main coordinate system.
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="pf">Triangle corners, three</param>
        /// <param name="color">Triangle color</param>
        /// <param name="clockwise"></param>
        internal void MakeTriangleDrawData(ref DrawData dd, PointFloat[] pf, ColorRD color, bool clockwise)
        {

            DrawDataGdi rd = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);
            // The pen is cleared so triangles are only filled, and the clockwise flag is not used
            // by this overload.
            rd.m_brush = new SolidBrush(color.ToWinFormsColor());
            rd.m_pen = null;
            rd.AddPoints(pf);
            dd = rd;

        }
        internal DrawDataGdi MakeTriangleDrawData(PointFloat[] pf, ColorRD color, bool clockwise)
        {
            DrawData dd = null;
            this.MakeTriangleDrawData(ref dd, pf, color, clockwise);
            return dd as DrawDataGdi;
        }

        internal List<DrawDataGdi> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, LineStyle lineStyleLow, LineStyle lineStyleHigh)
        {
            if (!drawMin && !drawMax)
                return null;

            // Each column can add up to four points (first, min, max, last). Because count is
            // already doubled and then doubled again, the list capacity is about 4 times the
            // column count.
            int count = aCoords.Length * 2;
            List<PointFloat> lineDataLow = null;
            List<PointFloat> lineDataHigh = null;
            if (drawMin && (lineStyleLow != null) && 0 < lineStyleLow.m_dWidth)
                lineDataLow = new List<PointFloat>(count * 2);
            if (drawMax && (lineStyleHigh != null) && 0 < lineStyleHigh.m_dWidth)
                lineDataHigh = new List<PointFloat>(count * 2);

            if (lineDataLow == null && lineDataHigh == null)
                return null;
            for (int i = 0; i < aCoords.Length; i++)
            {
                float x = aCoords[i].iX;
                if (lineDataLow != null)
                {
                    lineDataLow.Add(new PointFloat(x, aCoords[i].fFirstLowY));
                    // The vertical min-to-max stroke is only added when the span is at least 2
                    // pixels. Smaller spans would only repeat the same pixel.
                    if (2 <= aCoords[i].fLowMaxY - aCoords[i].fLowMinY)
                    {
                        lineDataLow.Add(new PointFloat(x, aCoords[i].fLowMinY));
                        lineDataLow.Add(new PointFloat(x, aCoords[i].fLowMaxY));
                    }
                    if (!(aCoords[i].fLastLowY == aCoords[i].fFirstLowY))
                        lineDataLow.Add(new PointFloat(x, aCoords[i].fLastLowY));
                }
                if (lineDataHigh != null)
                {
                    lineDataHigh.Add(new PointFloat(x, aCoords[i].fFirstHighY));
                    if (2 <= aCoords[i].fHighMaxY - aCoords[i].fHighMinY)
                    {
                        lineDataHigh.Add(new PointFloat(x, aCoords[i].fHighMinY));
                        // The high line's max point is extended by one pixel, unlike the low line.
                        lineDataHigh.Add(new PointFloat(x, aCoords[i].fHighMaxY + 1));
                    }
                    if (!(aCoords[i].fLastHighY == aCoords[i].fFirstHighY))
                        lineDataHigh.Add(new PointFloat(x, aCoords[i].fLastHighY));
                }
            }
            // The result always has two entries, low then high, and a null entry stands for a line
            // that is not drawn. Callers index this list by position.
            List<DrawDataGdi> dd = new List<DrawDataGdi>();
            if (lineDataLow != null)
                dd.Add(MakeLineDrawData(lineDataLow.ToArray(), false, lineStyleLow, true));
            else
                dd.Add(null);
            if (lineDataHigh != null)
                dd.Add(MakeLineDrawData(lineDataHigh.ToArray(), false, lineStyleHigh, true));
            else
                dd.Add(null);

            return dd;
        }

        /// <summary>
        /// Draws checkbox with checkmark. Called from CheckBoxControl, so does not really matter how eventually called...
        /// </summary>
        internal void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ColorRD colorCheckBox, ColorRD colorCheckMark)
        {
            // The box frame is four edge bands, each made of two triangles (6 points), drawn as
            // one triangle list of 24 points.
            int aPointsCountBox = 6 * 4;
            // The check mark is four triangles (12 points) at fixed fractions of size. For
            // example, with size 20 the lower tip is at (x+9, y+17).
            int aPointsCountCheckMark = 12;

            float xf = (float)x;
            float yf = (float)y;
            float sizef = (float)size;
            float borderWidthf = (float)borderWidth;

            PointFloat[] aPoints = new PointFloat[aPointsCountBox];
            int i = 0;

            int cb = (int)colorCheckBox.ToArgb();
            int cm = (int)colorCheckMark.ToArgb();

            // top edge
            aPoints[i].X = xf; aPoints[i++].Y = yf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf; aPoints[i++].Y = yf;
            // bottom edge
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + sizef;
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + sizef;
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef - borderWidthf;
            // left edge
            aPoints[i].X = xf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + borderWidthf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + borderWidthf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + borderWidthf; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef - borderWidthf;
            // right edge
            aPoints[i].X = xf + sizef - borderWidthf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + sizef - borderWidthf; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + sizef - borderWidthf; aPoints[i++].Y = yf + sizef - borderWidthf;

            DrawWithDrawData(MakeTriangleDrawData(aPoints, colorCheckBox, true), true);

            if (isChecked)
            {
                aPoints = new PointFloat[aPointsCountCheckMark];
                i = 0;
                aPoints[i].X = xf + sizef * 0.15f; aPoints[i++].Y = yf + sizef * 0.25f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.55f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.85f;
                aPoints[i].X = xf + sizef * 0.15f; aPoints[i++].Y = yf + sizef * 0.25f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.85f;
                aPoints[i].X = xf + sizef * 0.15f; aPoints[i++].Y = yf + sizef * 0.55f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.55f;
                aPoints[i].X = xf + sizef * 0.85f; aPoints[i++].Y = yf + sizef * 0.1f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.85f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.85f;
                aPoints[i].X = xf + sizef * 0.85f; aPoints[i++].Y = yf + sizef * 0.1f;
                aPoints[i].X = xf + sizef * 0.85f; aPoints[i++].Y = yf + sizef * 0.4f;

                DrawWithDrawData(MakeTriangleDrawData(aPoints, colorCheckMark, true), true);
            }

        }

        internal RectangleRD MeasureStringHeight(string str, SharedFont font)
        {
            using (Font gdif = font.ToSystemDrawingFont())
            {
                // The first available target wins: the screen Graphics first, then the SVG
                // graphics. With neither, an empty rectangle is returned.
                if (m_graphics != null){
                    System.Drawing.SizeF size2 = m_graphics.MeasureString(str, gdif);
                    return new RectangleRD(0, 0, size2.Width, size2.Height);
                }
                if (m_graphicsSVG != null)
                {
                    System.Drawing.SizeF size3 = m_graphicsSVG.MeasureString(str, gdif, new System.Drawing.PointF(0, 0), null);
                    return new RectangleRD(0, 0, size3.Width, size3.Height);
                }
                return new RectangleRD();
            }
        }

        internal RectangleRD MeasureString(string str, SharedFont font)
        {
            RectangleRD rr = new RectangleRD();
            if (str == null || str.Length <= 0)
                return rr;
            SharedFont scaledFont = font.ToRDSharedFont();
            using (Font sf = scaledFont.ToSystemDrawingFont())
            using (StringFormat fs = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                fs.Trimming = StringTrimming.None;
                fs.FormatFlags = StringFormatFlags.NoClip;

                //search for string lines
                int stringLines = 1;

                // The search starts at index 0 but the loop requires a positive position, so a
                // newline as the very first character is not counted as a line break.
                for (int i = str.IndexOf('\n'); 0 < i; i = str.IndexOf('\n', i + 1))
                {
                    stringLines++;
                }
                if (m_graphics != null)
                {
                    // MeasureCharacterRanges and the metrics below are in pixels. The caller's
                    // page unit is restored afterwards, but only if no exception is thrown in
                    // between.
                    GraphicsUnit pageUnit = m_graphics.PageUnit;
                    m_graphics.PageUnit = GraphicsUnit.Pixel;

                    float width = m_graphics.MeasureString(str, sf).Width;
                    CharacterRange c = new CharacterRange(0, str.Length);
                    fs.SetMeasurableCharacterRanges(new CharacterRange[] { c });
                    // The width comes from MeasureString. The height comes from the bounds of the
                    // single character range covering the whole string, measured under
                    // GenericTypographic with NoClip.
                    Region[] regArray = m_graphics.MeasureCharacterRanges(str, sf, m_measureStringRectangle, fs);
                    RectangleF bounds = regArray[0].GetBounds(m_graphics);
                    rr = new RectangleRD(0f, 0f, width, bounds.Height);
                    if (stringLines == 1)
                    {
                        int emHeight = sf.FontFamily.GetEmHeight(sf.Style);
                        float size = sf.Size;
                        int cellAscent = sf.FontFamily.GetCellAscent(sf.Style);
                        int cellDescent = sf.FontFamily.GetCellDescent(sf.Style);
                        // For a single line, the height is rebuilt from font cell metrics scaled
                        // to the font size, with 2 pixels of padding each on ascent and descent.
                        // Example: size 12, em 2048, ascent 1854 and descent 434 give 12 + 4 = 16.
                        int lineAscent = ((int)((size * cellAscent) / ((float)emHeight))) + 2;
                        int lineDescent = ((int)((size * cellDescent) / ((float)emHeight))) + 2;
                        rr = new RectangleRD(0, 0, rr.Width, lineAscent + lineDescent);
                    }
                    else
                    {
                        // For several lines, the measured region height is kept and reduced by 4.
                        rr.Height -= 4;
                    }
                    m_graphics.PageUnit = pageUnit;
                }
                else if (m_graphicsSVG != null)
                {
                    int emHeight = sf.FontFamily.GetEmHeight(sf.Style);
                    float size = sf.Size;
                    int cellAscent = sf.FontFamily.GetCellAscent(sf.Style);
                    int cellDescent = sf.FontFamily.GetCellDescent(sf.Style);
                    // The SVG path uses the cell metrics without padding and multiplies them by
                    // the line count.
                    int lineAscent = (int)((size * cellAscent) / ((float)emHeight));
                    int lineDescent = (int)((size * cellDescent) / ((float)emHeight));

                    var bounds = m_graphicsSVG.MeasureString(str, sf, new System.Drawing.PointF(0, 0), null);
                    if (stringLines == 1)
                    {
                        rr = new RectangleRD(0, 0, bounds.Width, lineAscent + lineDescent);
                    }
                    else
                    {
                        rr = new RectangleRD(0, 0, bounds.Width, stringLines * (lineAscent + lineDescent));
                    }
                    // The SVG result is scaled by 0.75, which converts pixels to points (72/96)
                    // for vector output.
                    rr.Width *= 0.75f;
                    rr.Height *= 0.75f;
                }
                else
                {
                    throw new Exception("GDI::MeasureStringAsSizeF() failed: no graphics device");
                }
            }
            return rr;

        }

        #endregion //exported overridable
    }
}
