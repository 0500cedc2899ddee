/*
 * Builds triangle vertex data for the DirectX engine in four ways: flat outlines of bar shapes,
 * triangle fans around a centre point, triangle lists from point triples with an optional winding
 * swap, and plain triangle lists or strips from point arrays. Each method fills an array of
 * FastColored2DVertexDirectX (or PositionColored for 3D strips) and stores it on a DrawDataDirectX
 * or DrawData3DDirectX. The shared flag m_bFastVerticesSupported decides whether that array is
 * stored as-is or converted through ConvertFastVerticesToVertices into PrimitiveVertices. The
 * ref-taking methods reuse the draw data the caller passes in when its type matches. They replace
 * it when it is null or of another type. Large inputs are filled with Parallel.For, and each
 * iteration writes only its own slots.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Threading.Tasks;

namespace ElvaRo.RenderingEngine9
{
    internal unsafe partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Make 2D drawdata
        /// </summary>
        public override DrawData Make3DBarShape2DDrawData(PointFloat centerPoint, SizeFloat size, BarShape3D shape, ColorRD color)
        {
            #region Set values
            DrawDataDirectX dd = null;
            DrawDataType type = DrawDataType.TriangleListPrimitives;
            FastColored2DVertexDirectX[] aVerts = null;
            // Packed ARGB integer shared by every vertex. The two cylinder cases overwrite it
            // halfway through, so vertices written after that point get a darker shade.
            int curColor = color.ToArgb();

            dd = new DrawDataDirectX(this);
            dd.Type = type;

            // A one-element array holding only the centre. Only the Ellipsoid and Simple cases use
            // it, because they hand off to the class's circle and rectangle triangulators, which
            // take point arrays.
            PointFloat[] pf = new PointFloat[] { centerPoint };
            // Shared write cursor into aVerts. Each case starts at zero and must advance it
            // exactly to the length it allocated.
            int index = 0;
            #endregion

            #region Shape definitions
            // Despite their names, these four values are the bounding box edges. halfWidth is the
            // right X, leftSlope the left X, halfHeight the larger Y and topSlope the smaller Y.
            // For centre (100,50) and size 40x20 they are 120, 80, 60 and 40.
            float halfWidth = centerPoint.X + size.Width * 0.5f;
            float leftSlope = halfWidth - size.Width;
            float halfHeight = centerPoint.Y + size.Height * 0.5f;
            float topSlope = halfHeight - size.Height;
            #endregion

            // Each case allocates aVerts with the exact number of vertices it writes, always a
            // multiple of three for a triangle list. A shape value that matches no case leaves
            // aVerts null, and that null is what gets stored or passed to the conversion below.
            switch (shape)
            {
                #region Beveled
                case BarShape3D.Beveled:
                    {
                        // Six triangles, 18 vertices, covering the bounding box with its four
                        // corners cut off diagonally. This yields an eight-sided outline.
                        aVerts = new FastColored2DVertexDirectX[18];
                        halfWidth = centerPoint.X + size.Width * 0.5f;
                        leftSlope = halfWidth - size.Width;
                        halfHeight = centerPoint.Y + size.Height * 0.5f;
                        topSlope = halfHeight - size.Height;

                        // The corner cut is a quarter of the width horizontally and a fifth of the
                        // height vertically. With the 40x20 box at (100,50): widthSlope=10,
                        // heightSlope=4, widthMiddleRight=110, widthMiddleLeft=90,
                        // heightMiddleTop=56, heightMiddleBottom=44.
                        float widthSlope = size.Width / 4;
                        float heightSlope = size.Height / 5;

                        float widthMiddleRight = halfWidth - widthSlope;
                        float widthMiddleLeft = leftSlope + widthSlope;
                        float heightMiddleTop = halfHeight - heightSlope;
                        float heightMiddleBottom = topSlope + heightSlope;

                        // The triangles sweep from the right edge to the left. First comes the
                        // right band from (120,44)-(120,56) to the cut corner (110,60) and up to
                        // (110,40). Next, two triangles fill the centre column between X 90 and
                        // 110. Last, two triangles mirror the right band on the left edge at X 80.
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightMiddleBottom, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightMiddleTop, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleRight, halfHeight, curColor);

                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightMiddleBottom, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleRight, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleRight, topSlope, curColor);

                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleRight, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleLeft, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleRight, topSlope, curColor);

                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleLeft, topSlope, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleRight, topSlope, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleLeft, halfHeight, curColor);

                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleLeft, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightMiddleTop, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleLeft, topSlope, curColor);

                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightMiddleTop, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightMiddleBottom, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthMiddleLeft, topSlope, curColor);
                        break;
                    }
                #endregion

                #region Cone
                case BarShape3D.Cone:
                    {
                        // One triangle with its apex at the centre X on the smaller-Y edge and its
                        // base on the larger-Y edge. The base is only half the box width, offset
                        // W/4 each side. For 40x20 at (100,50) the points are (100,40), (110,60)
                        // and (90,60).
                        aVerts = new FastColored2DVertexDirectX[3];
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X, centerPoint.Y - size.Height * 0.5f, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X + size.Width / 4, centerPoint.Y + size.Height * 0.5f, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X - size.Width / 4, centerPoint.Y + size.Height * 0.5f, curColor);
                        break;
                    }
                #endregion

                #region Cylinder
                case BarShape3D.Cylinder:
                    {
                        // Twenty triangles: 30 vertices for the body in the given colour, then 30
                        // for a darker cap. Changing the number of vertices written in either
                        // group requires changing this size too.
                        aVerts = new FastColored2DVertexDirectX[10 * 6];
                        // The width is split into sevenths and the height into twentieths. For
                        // centre (100,100) and size 70x100: right edge 135, left 65, larger-Y edge
                        // 150, smaller-Y edge 50, widthStep=10 and heightStep=5.
                        float widthStep = size.Width / 7;
                        float heightStep = size.Height / 20;
                        halfWidth = centerPoint.X + size.Width * 0.5f;
                        leftSlope = halfWidth - size.Width;
                        halfHeight = centerPoint.Y + size.Height * 0.5f;
                        topSlope = halfHeight - size.Height;
                        // With the example above, the inner and outer X columns are 125 and 115 on
                        // the right side and 75 and 85 on the left. The Y rows are 145 and 140
                        // near the larger-Y edge, 55 and 60 near the smaller-Y edge, and 65, 70
                        // and 75 for the Extra rows.
                        float widthStepLeftInner = halfWidth - widthStep;
                        float widthStepLeftOuter = halfWidth - (2 * widthStep);
                        float widthStepRightInner = leftSlope + widthStep;
                        float widthStepRightOuter = leftSlope + (2 * widthStep);
                        float heightStepBottomOuter = halfHeight - heightStep;
                        float heightStepBottomInner = halfHeight - (2 * heightStep);
                        float heightStepTopOuter = topSlope + heightStep;
                        float heightStepTopInner = topSlope + (2 * heightStep);
                        float heightStepExtra1 = topSlope + 3 * heightStep;
                        float heightStepExtra2 = topSlope + 4 * heightStep;
                        float heightStepExtra3 = topSlope + 5 * heightStep;

                        // Body as ten triangles in five column pairs from right to left. Along the
                        // smaller-Y side the edge follows Extra1, Extra2, Extra3, Extra3, Extra2,
                        // Extra1 (65, 70, 75, 75, 70, 65). Along the larger-Y side it steps 140,
                        // 145, 150, 150, 145, 140, so both ends bow outward at the centre.
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepBottomInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepBottomInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepBottomInner, curColor);

                        // Darker shade for the cap: each channel is scaled to three quarters with
                        // integer division, so a red of 200 becomes 150 and 255 becomes 191. Only
                        // R, G and B are passed, so color's alpha is not carried into this value.
                        curColor = ColorRD.FromArgb(3 * color.R / 4, 3 * color.G / 4, 3 * color.B / 4).ToArgb();

                        // Cap, ten triangles. These two close the lower arc between the Extra2 and
                        // Extra3 columns, which is the same edge the body's top follows, so body
                        // and cap share a border.
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);

                        // These triangles fill the band from Extra1 up to TopInner across the full
                        // width. The last four narrow back in through the TopOuter row to the
                        // smaller-Y edge at the two outer columns (115,50) and (85,50), giving the
                        // cap a rounded far side.
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, topSlope, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, topSlope, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, topSlope, curColor);
                        break;
                    }
                #endregion

                #region Ellipsoid
                case BarShape3D.Ellipsoid:
                    {
                        // The ellipse is produced entirely by the class's circle triangulation
                        // around the single centre point, with the full width and height and the
                        // same colour passed for both colour arguments.
                        aVerts = this.TriangulateCircleList(pf, Shape.Circle, null, true, size.Width, size.Height, 0, 0, curColor, curColor, GradientFillPoint.Edge);
                        break;
                    }
                #endregion

                #region Pyramid
                case BarShape3D.Pyramid:
                    {
                        // One triangle with its apex on the smaller-Y edge at the centre X and a
                        // base spanning the full width on the larger-Y edge. For 40x20 at (100,50)
                        // the points are (100,40), (120,60) and (80,60).
                        aVerts = new FastColored2DVertexDirectX[3];
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X, centerPoint.Y - size.Height * 0.5f, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X + size.Width * 0.5f, centerPoint.Y + size.Height * 0.5f, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X - size.Width * 0.5f, centerPoint.Y + size.Height * 0.5f, curColor);
                        break;
                    }
                #endregion

                #region ReversedCone
                case BarShape3D.ReversedCone:
                    {
                        // Cone mirrored vertically: apex on the larger-Y edge, base on the
                        // smaller-Y edge spanning half the width. The base points are listed left
                        // then right, the reverse of the Cone order.
                        aVerts = new FastColored2DVertexDirectX[3];
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X, centerPoint.Y + size.Height * 0.5f, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X - size.Width / 4, centerPoint.Y - size.Height * 0.5f, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X + size.Width / 4, centerPoint.Y - size.Height * 0.5f, curColor);
                        break;
                    }
                #endregion

                #region ReversedPyramid
                case BarShape3D.ReversedPyramid:
                    {
                        // Pyramid mirrored vertically: apex on the larger-Y edge and a full-width
                        // base on the smaller-Y edge, with the base points listed left then right.
                        aVerts = new FastColored2DVertexDirectX[3];
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X, centerPoint.Y + size.Height * 0.5f, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X - size.Width * 0.5f, centerPoint.Y - size.Height * 0.5f, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(centerPoint.X + size.Width * 0.5f, centerPoint.Y - size.Height * 0.5f, curColor);
                        break;
                    }
                #endregion

                #region RoundedCylinder
                case BarShape3D.RoundedCylinder:
                    {
                        // Same 60-vertex layout and triangle order as Cylinder. The body only
                        // spans two thirds of the box width, and the steps are finer.
                        aVerts = new FastColored2DVertexDirectX[10 * 6];
                        // For centre (100,100) and size 90x100: right edge 130, left 70,
                        // widthStep=6, so the columns are 124, 118, 76 and 82. heightStep is 5, as
                        // in Cylinder.
                        float widthStep = size.Width / 15;
                        float heightStep = size.Height / 20;
                        halfWidth = centerPoint.X + size.Width / 3;
                        leftSlope = centerPoint.X - size.Width / 3;
                        halfHeight = centerPoint.Y + size.Height * 0.5f;
                        topSlope = halfHeight - size.Height;
                        float widthStepLeftInner = halfWidth - widthStep;
                        float widthStepLeftOuter = halfWidth - (2 * widthStep);
                        float widthStepRightInner = leftSlope + widthStep;
                        float widthStepRightOuter = leftSlope + (2 * widthStep);
                        float heightStepBottomOuter = halfHeight - heightStep;
                        // This row sits one unit further from the larger-Y edge than in Cylinder,
                        // 139 instead of 140 in the example, so the outer corners of the body's
                        // bottom are pulled in slightly more.
                        float heightStepBottomInner = halfHeight - (2 * heightStep) - 1;
                        float heightStepTopOuter = topSlope + heightStep;
                        float heightStepTopInner = topSlope + (2 * heightStep);
                        float heightStepExtra1 = topSlope + 3 * heightStep;
                        float heightStepExtra2 = topSlope + 4 * heightStep;
                        float heightStepExtra3 = topSlope + 5 * heightStep;

                        // Body triangles, identical in order to Cylinder's body, using the
                        // narrower columns computed above.
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepBottomInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepBottomInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, halfHeight, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepBottomOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepBottomInner, curColor);

                        // Same three-quarter darkening as in Cylinder. The cap is drawn in this
                        // shade.
                        curColor = ColorRD.FromArgb(3 * color.R / 4, 3 * color.G / 4, 3 * color.B / 4).ToArgb();

                        // Pulls the two outer edges in by one unit for the cap only (130 to 129
                        // and 70 to 71 in the example). The step columns were computed earlier
                        // from the unadjusted edges, so only vertices that use halfWidth or
                        // leftSlope directly move.
                        halfWidth--;
                        leftSlope++;

                        // Cap triangles in the same sequence as Cylinder's cap. Its outer vertices
                        // sit one unit inside the body's sides.
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, heightStepExtra3, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);

                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepExtra2, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);

                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepExtra1, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepTopInner, curColor);

                        aVerts[index++] = new FastColored2DVertexDirectX(halfWidth, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(leftSlope, heightStepTopInner, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, topSlope, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepLeftOuter, topSlope, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightInner, heightStepTopOuter, curColor);
                        aVerts[index++] = new FastColored2DVertexDirectX(widthStepRightOuter, topSlope, curColor);

                        break;
                    }
                #endregion

                #region Simple
                case BarShape3D.Simple:
                    {
                        // Solid rectangle covering the full box, produced by the class's rectangle
                        // triangulation with no gradient direction.
                        aVerts = this.TriangulateRectList(pf, Shape.Rectangle, null, true, size.Width, size.Height, 0, 0, curColor, curColor, GradientFillPoint.Solid, Direction.None);
                        break;
                    }
                #endregion
            }

            // Engines with fast-vertex support keep the built array as-is. Others get a converted
            // copy in PrimitiveVertices, which is the only array set on this new draw data.
            if (this.m_bFastVerticesSupported)
                dd.FastPrimitiveVertices = aVerts;
            else
                dd.PrimitiveVertices = ConvertFastVerticesToVertices(aVerts);
            return dd;
        }

        /// <summary>
        /// Builds a fan of triangles that share the centre point. Each triangle joins the centre to
        /// two consecutive points of pf.
        /// </summary>
        public override DrawData MakeCenteredTriangleDrawData(PointFloat center, PointFloat[] pf, ColorRD color, bool clockwise)
        {
            DrawDataDirectX dd = new DrawDataDirectX(this);
            int pointCount = pf.Length;
            // Room is reserved for pointCount triangles, but the loops below fill only
            // pointCount-1 of them. The final three slots keep their default values. With four
            // points, 12 slots are allocated and 9 are written.
            FastColored2DVertexDirectX[] aVerts = new FastColored2DVertexDirectX[pointCount * 3];

            dd.Type = DrawDataType.TriangleListPrimitives;
            int curColor = color.ToArgb();
            // Winding order: clockwise gives (centre, p[i], p[i+1]), and otherwise the last two
            // are swapped to (centre, p[i+1], p[i]). The fan does not wrap from the last point
            // back to the first.
            if (clockwise)
            {
                for (int i = 0; i < pointCount - 1; i++)
                {
                    aVerts[i * 3] = new FastColored2DVertexDirectX(center.X, center.Y, curColor);
                    aVerts[i * 3 + 1] = new FastColored2DVertexDirectX(pf[i].X, pf[i].Y, curColor);
                    aVerts[i * 3 + 2] = new FastColored2DVertexDirectX(pf[i + 1].X, pf[i + 1].Y, curColor);
                }
            }
            else
            {
                for (int i = 0; i < pointCount - 1; i++)
                {
                    aVerts[i * 3] = new FastColored2DVertexDirectX(center.X, center.Y, curColor);
                    aVerts[i * 3 + 1] = new FastColored2DVertexDirectX(pf[i + 1].X, pf[i + 1].Y, curColor);
                    aVerts[i * 3 + 2] = new FastColored2DVertexDirectX(pf[i].X, pf[i].Y, curColor);
                }
            }
            // Same choice between storing the fast array and storing a converted copy as in the
            // bar-shape method.
            if (this.m_bFastVerticesSupported)
                dd.FastPrimitiveVertices = aVerts;
            else
                dd.PrimitiveVertices = ConvertFastVerticesToVertices(aVerts);
            return dd;
        }

        /// <summary>
        /// Fills triangle-list data from point triples, each with its own colour. It reuses the
        /// caller's DrawDataDirectX and, where the length matches, its existing vertex array. color
        /// must have at least as many entries as the points used.
        /// </summary>
        public override void MakeTriangleDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat[] pf, ElvaRo.RenderingDefinitions.ColorRD[] color, bool clockwise)
        {
            // Anything in ddRef that is not a DrawDataDirectX, including null, is replaced with a
            // new one, and ddRef is updated so the caller sees it.
            DrawDataDirectX dd = ddRef as DrawDataDirectX;
            if (dd == null)
            {
                dd = new DrawDataDirectX(this);
                ddRef = dd;
            }
            dd.Type = DrawDataType.TriangleListPrimitives;

            int length = pf.Length;
            FastColored2DVertexDirectX[] aVerts = null;
            // The previous fast array is overwritten in place only when its length equals
            // pf.Length. Otherwise a new one is allocated. In the non-fast branch this method
            // never stores aVerts on dd, so later calls reuse an array only if an earlier call
            // took the fast branch.
            if (dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length == length)
            {
                aVerts = dd.FastPrimitiveVertices;
            }
            else
            {
                aVerts = new FastColored2DVertexDirectX[length];
            }
            if (clockwise)
            {
                // Integer division drops trailing points: with 7 points, two triangles are
                // written, and slot 6 keeps whatever it held before.
                for (int i = 0; i < length / 3; i++)
                {
                    aVerts[i * 3].X = pf[i * 3].X;
                    aVerts[i * 3].Y = pf[i * 3].Y;
                    aVerts[i * 3].Color = color[i * 3].ToArgb();
                    aVerts[i * 3 + 1].X = pf[i * 3 + 1].X;
                    aVerts[i * 3 + 1].Y = pf[i * 3 + 1].Y;
                    aVerts[i * 3 + 1].Color = color[i * 3 + 1].ToArgb();
                    aVerts[i * 3 + 2].X = pf[i * 3 + 2].X;
                    aVerts[i * 3 + 2].Y = pf[i * 3 + 2].Y;
                    aVerts[i * 3 + 2].Color = color[i * 3 + 2].ToArgb();
                }
            }
            else
            {
                for (int i = 0; i < length / 3; i++)
                {
                    aVerts[i * 3].X = pf[i * 3].X;
                    aVerts[i * 3].Y = pf[i * 3].Y;
                    aVerts[i * 3].Color = color[i * 3].ToArgb();
                    // Counter-clockwise swaps the second and third vertex of each triangle,
                    // together with their colours, reversing its winding.
                    aVerts[i * 3 + 1].X = pf[i * 3 + 2].X;
                    aVerts[i * 3 + 1].Y = pf[i * 3 + 2].Y;
                    aVerts[i * 3 + 1].Color = color[i * 3 + 2].ToArgb();
                    aVerts[i * 3 + 2].X = pf[i * 3 + 1].X;
                    aVerts[i * 3 + 2].Y = pf[i * 3 + 1].Y;
                    aVerts[i * 3 + 2].Color = color[i * 3 + 1].ToArgb();
                }
            }
            // Returning here skips the conversion, so in fast mode PrimitiveVertices is left as it
            // was.
            if (m_bFastVerticesSupported)
            {
                dd.FastPrimitiveVertices = aVerts;
                return;
            }
            // This overload hands over the draw data's own field by ref, so the converted vertices
            // end up directly in dd.PrimitiveVertices.
            ConvertFastVerticesToVertices(aVerts, ref dd.PrimitiveVertices);
        }  

        /// <summary>
        /// Same triangle-triple layout as the per-vertex-colour overload, but every vertex gets one
        /// packed colour and a fresh array is allocated every call.
        /// </summary>
        public override void MakeTriangleDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat[] pf, int color, bool clockwise)
        {
            DrawDataDirectX dd = ddRef as DrawDataDirectX;
            if (dd == null)
            {
                dd = new DrawDataDirectX(this);
                ddRef = dd;
                // Type is set only on new draw data. A reused DrawDataDirectX keeps whatever Type
                // it already had.
                dd.Type = DrawDataType.TriangleListPrimitives;
            }

            int length = pf.Length;

            FastColored2DVertexDirectX[] aVerts = new FastColored2DVertexDirectX[length];
            // Arrays of 1000 points or more are filled in parallel. Smaller ones use a plain loop
            // to avoid the parallel setup cost.
            bool doInParallel = (length >= 1000);

            if (clockwise)
            {
                int max = length / 3;
                if (!doInParallel)
                {
                    for (int i = 0; i < max; i++)
                    {
                        aVerts[i * 3].X = pf[i * 3].X;
                        aVerts[i * 3].Y = pf[i * 3].Y;
                        aVerts[i * 3].Color = color;

                        aVerts[i * 3 + 1].X = pf[i * 3 + 1].X;
                        aVerts[i * 3 + 1].Y = pf[i * 3 + 1].Y;
                        aVerts[i * 3 + 1].Color = color;

                        aVerts[i * 3 + 2].X = pf[i * 3 + 2].X;
                        aVerts[i * 3 + 2].Y = pf[i * 3 + 2].Y;
                        aVerts[i * 3 + 2].Color = color;
                    }
                }
                else
                {
                    // Each iteration writes only slots i*3 to i*3+2 and only reads pf, so
                    // iterations never share an element. This is why the fill can run
                    // unsynchronised.
                    System.Threading.Tasks.Parallel.For(0, max, SM.DefaultParallelOptions, (i) =>
                    {
                        aVerts[i * 3].X = pf[i * 3].X;
                        aVerts[i * 3].Y = pf[i * 3].Y;
                        aVerts[i * 3].Color = color;

                        aVerts[i * 3 + 1].X = pf[i * 3 + 1].X;
                        aVerts[i * 3 + 1].Y = pf[i * 3 + 1].Y;
                        aVerts[i * 3 + 1].Color = color;

                        aVerts[i * 3 + 2].X = pf[i * 3 + 2].X;
                        aVerts[i * 3 + 2].Y = pf[i * 3 + 2].Y;
                        aVerts[i * 3 + 2].Color = color;

                    });
                }
            }
            else
            {
                int max = length / 3;
                if (!doInParallel)
                {
                    for (int i = 0; i < max; i++)
                    {
                        aVerts[i * 3].X = pf[i * 3].X;
                        aVerts[i * 3].Y = pf[i * 3].Y;
                        aVerts[i * 3].Color = color;

                        // Counter-clockwise: the third input point becomes the second vertex and
                        // vice versa, as in the per-vertex-colour overload.
                        aVerts[i * 3 + 1].X = pf[i * 3 + 2].X;
                        aVerts[i * 3 + 1].Y = pf[i * 3 + 2].Y;
                        aVerts[i * 3 + 1].Color = color;

                        aVerts[i * 3 + 2].X = pf[i * 3 + 1].X;
                        aVerts[i * 3 + 2].Y = pf[i * 3 + 1].Y;
                        aVerts[i * 3 + 2].Color = color;
                    }
                }
                else
                {
                    System.Threading.Tasks.Parallel.For(0, max, SM.DefaultParallelOptions, (i) =>
                    {
                        aVerts[i * 3].X = pf[i * 3].X;
                        aVerts[i * 3].Y = pf[i * 3].Y;
                        aVerts[i * 3].Color = color;

                        aVerts[i * 3 + 1].X = pf[i * 3 + 2].X;
                        aVerts[i * 3 + 1].Y = pf[i * 3 + 2].Y;
                        aVerts[i * 3 + 1].Color = color;

                        aVerts[i * 3 + 2].X = pf[i * 3 + 1].X;
                        aVerts[i * 3 + 2].Y = pf[i * 3 + 1].Y;
                        aVerts[i * 3 + 2].Color = color;
                    });
                }
            }


            // Only one of the two arrays is assigned here. The other keeps any earlier contents.
            if (m_bFastVerticesSupported)
            {
                dd.FastPrimitiveVertices = aVerts;
            }
            else
            {
                dd.PrimitiveVertices = ConvertFastVerticesToVertices(aVerts);
            }
        }

        /// <summary>
        /// Forwards to the packed-integer overload, using color.Color as the value written into
        /// every vertex.
        /// </summary>
        public override void MakeTriangleDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat[] pf, ElvaRo.RenderingDefinitions.ColorRD color, bool clockwise)
        {
            MakeTriangleDrawData(ref ddRef, pf, color.Color, clockwise);
        }

        /// <summary>
        /// Copies the points one-for-one into a triangle list without regrouping or reordering
        /// them. The draw data ends up holding exactly one of the two vertex arrays.
        /// </summary>
        public override void MakeTriangleListDrawData(ref DrawData ddRef, PointFloat[] verts, int color)
        {
            // A null or empty input disposes the caller's draw data and sets ddRef to null rather
            // than leaving an empty draw.
            if (verts == null || verts.Length < 1)
            {
                DrawData.DisposeAndNull(ref ddRef);
                return;
            }
            DrawDataDirectX dd = ddRef as DrawDataDirectX;
            if (dd == null)
            {
                dd = new DrawDataDirectX(this);
                // Type is assigned only on creation. A reused DrawDataDirectX keeps its existing
                // Type.
                dd.Type = DrawDataType.TriangleListPrimitives;
                ddRef = dd;
            }

            int vertexCount = verts.Length;
            if (m_bFastVerticesSupported)
            {
                FastColored2DVertexDirectX[] aVerts = new FastColored2DVertexDirectX[vertexCount];
                // Below 1000 vertices a plain loop is used; from 1000 upward Parallel.For fills
                // disjoint indices.
                if (vertexCount < 1000)
                {
                    for (int i = 0; i < vertexCount; i++)
                    {
                        aVerts[i].X = verts[i].X;
                        aVerts[i].Y = verts[i].Y;
                        aVerts[i].Color = color;
                    }
                }
                else
                {
                    Parallel.For(0, vertexCount, SM.DefaultParallelOptions, (i) =>
                    {
                        aVerts[i].X = verts[i].X;
                        aVerts[i].Y = verts[i].Y;
                        aVerts[i].Color = color;
                    });
                }

                // The other array is cleared so the renderer cannot pick up stale vertices from an
                // earlier non-fast fill.
                dd.FastPrimitiveVertices = aVerts;
                dd.PrimitiveVertices = null;
            }
            else
            {
                // The existing PrimitiveVertices array is reused when its length matches.
                // Otherwise it is replaced, so a size change always allocates.
                if (dd.PrimitiveVertices == null || dd.PrimitiveVertices.Length != vertexCount)
                    dd.PrimitiveVertices = new Colored2DVertexDirectX[vertexCount];

                if (vertexCount < 1000)
                {
                    for (int i = 0; i < vertexCount; i++)
                    {
                        dd.PrimitiveVertices[i].X = verts[i].X;
                        dd.PrimitiveVertices[i].Y = verts[i].Y;
                        dd.PrimitiveVertices[i].Color = color;
                        // Each vertex gets RHW set to 1 alongside its position and colour. The
                        // fast vertices carry only X, Y and Color.
                        dd.PrimitiveVertices[i].RHW = 1;
                    }
                }
                else
                {
                    Parallel.For(0, vertexCount, SM.DefaultParallelOptions, (i) =>
                    {
                        dd.PrimitiveVertices[i].X = verts[i].X;
                        dd.PrimitiveVertices[i].Y = verts[i].Y;
                        dd.PrimitiveVertices[i].Color = color;
                        dd.PrimitiveVertices[i].RHW = 1;
                    });
                }
                // The fast array is cleared so that only the freshly filled PrimitiveVertices
                // remains.
                dd.FastPrimitiveVertices = null;
            }
        }


        /// <summary>
        /// Same fill as MakeTriangleListDrawData, but newly created draw data is typed as a
        /// triangle strip. With a strip, each vertex after the second forms a triangle with the two
        /// before it.
        /// </summary>
        public override void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat[] verts, int color)
        {
            if (verts == null || verts.Length < 1)
            {
                DrawData.DisposeAndNull(ref ddRef);
                return;
            }
            DrawDataDirectX dd = ddRef as DrawDataDirectX;
            if (dd == null)
            {
                dd = new DrawDataDirectX(this);
                // As in the list method, an existing DrawDataDirectX passed in keeps its current
                // Type, so a list draw data reused here stays a list.
                dd.Type = DrawDataType.TriangleStripPrimitives;
                ddRef = dd;
            }
            int vertexCount = verts.Length;
            if (m_bFastVerticesSupported)
            {
                FastColored2DVertexDirectX[] aVerts = new FastColored2DVertexDirectX[vertexCount];
                if (vertexCount < 1000)
                {
                    for (int i = 0; i < vertexCount; i++)
                    {
                        aVerts[i].X = verts[i].X;
                        aVerts[i].Y = verts[i].Y;
                        aVerts[i].Color = color;
                    }
                }
                else
                {
                    Parallel.For(0, vertexCount, SM.DefaultParallelOptions, (i) =>
                    {
                        aVerts[i].X = verts[i].X;
                        aVerts[i].Y = verts[i].Y;
                        aVerts[i].Color = color;
                    });
                }

                dd.FastPrimitiveVertices = aVerts;
                dd.PrimitiveVertices = null;
            }
            else
            {
                // The length-matching reuse and RHW setup are the same as in the list method
                // above.
                if (dd.PrimitiveVertices == null || dd.PrimitiveVertices.Length != vertexCount)
                    dd.PrimitiveVertices = new Colored2DVertexDirectX[vertexCount];

                if (vertexCount < 1000)
                {
                    for (int i = 0; i < vertexCount; i++)
                    {
                        dd.PrimitiveVertices[i].X = verts[i].X;
                        dd.PrimitiveVertices[i].Y = verts[i].Y;
                        dd.PrimitiveVertices[i].Color = color;
                        dd.PrimitiveVertices[i].RHW = 1;
                    }
                }
                else
                {
                    Parallel.For(0, vertexCount, SM.DefaultParallelOptions, (i) =>
                    {
                        dd.PrimitiveVertices[i].X = verts[i].X;
                        dd.PrimitiveVertices[i].Y = verts[i].Y;
                        dd.PrimitiveVertices[i].Color = color;
                        dd.PrimitiveVertices[i].RHW = 1;
                    });
                }
                dd.FastPrimitiveVertices = null;
            }
        }

        /// <summary>
        /// 3D variant: fills PositionColored vertices with X, Y and Z into DrawData3DDirectX as a
        /// strip. There is no fast or non-fast choice and no RHW.
        /// </summary>
        public override void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat3D[] verts, int color)
        {
            if (verts == null || verts.Length < 1)
            {
                DrawData.DisposeAndNull(ref ddRef);
                return;
            }
            // Draw data that is not a DrawData3DDirectX is replaced. An existing one keeps its
            // Type.
            DrawData3DDirectX dd = ddRef as DrawData3DDirectX;
            if (dd == null)
            {
                dd = new DrawData3DDirectX(this);
                dd.Type = DrawDataType3D.TriangleStripPrimitives;
                ddRef = dd;
            }
            int vertexCount = verts.Length;
            PositionColored[] aVerts = new PositionColored[vertexCount];
            // The parallel threshold here is 100000 vertices instead of 1000. Each parallel
            // iteration writes only its own index.
            if (vertexCount < 100000)
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    aVerts[i].X = verts[i].X;
                    aVerts[i].Y = verts[i].Y;
                    aVerts[i].Z = verts[i].Z;
                    aVerts[i].Color = color;
                }
            }
            else
            {
                Parallel.For(0, vertexCount, SM.DefaultParallelOptions, (i) =>
                {
                    aVerts[i].X = verts[i].X;
                    aVerts[i].Y = verts[i].Y;
                    aVerts[i].Z = verts[i].Z;
                    aVerts[i].Color = color;
                });
            }
            // A new array is allocated and stored every call, replacing the previous
            // PrimitiveVertices.
            dd.PrimitiveVertices = aVerts;
        }
    }
}
