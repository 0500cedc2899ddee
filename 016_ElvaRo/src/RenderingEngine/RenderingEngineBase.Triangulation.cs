/*
 * Turns marker shapes (a flag on a stick, a plus-shaped cross and a four-branch aim) into flat
 * arrays of colored triangle vertices, three per triangle, and adds smaller geometry helpers: an
 * on/off pixel mask, rotated-rectangle bounds, thinning of near-duplicate points and primitive
 * counts for polylines. The triangulators share one pattern. They build corner offsets around a
 * local origin, rotate them with Matrix.RotationZ of the negated angle converted from degrees to
 * radians, then add the centre point to every offset. Border triangles are written before the body
 * triangles in each output, so a renderer that draws in array order paints the body over the
 * border. The public instance methods only forward to static versions, which keeps those static
 * versions callable without an engine instance.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Rendering engine base
    /// </summary>
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        // shared
        #region TriangulateFlagList

        static public ElvaRo.RenderingDefinitions.PointFloatColored[] TriangulateFlagList(
            ElvaRo.RenderingDefinitions.PointFloat centerPoint,
            ElvaRo.RenderingDefinitions.Shape shape,
            float width, //total width
            float height, //total height
            float borderWidth,
            float angle,
            ElvaRo.RenderingDefinitions.ArgbColorArray color1,
            ElvaRo.RenderingDefinitions.ArgbColorArray color2,
            ElvaRo.RenderingDefinitions.ArgbColorArray color3,
            ElvaRo.RenderingDefinitions.ArgbColorArray colorBorder,
            float stickWidth
        )
        {
            float fStickWidth = stickWidth;

            // Four triangles: two for the pan rectangle and two for the stick. The border and
            // lightning add their own triangles to this count, and the total sizes the output
            // array, so every triangle written below must be counted here.
            int iBranchCountFlag = 4;
            // These flags decide both the size of the vertex array and which write loops run, so
            // they must stay in step with the counts added to iBranchCount.
            Boolean bDrawLightning = false;
            Boolean bDrawBorder = false;

            //triangles need to be drawn in clockwise order, DX9: culling = Cull.Clockwise, 

            Vector2 vectorLightningTopLeft = new Vector2(0, 0); //top
            // The six lightning corners form two triangles. They stay at the origin unless the
            // lightning branch below fills them in.
            Vector2 vectorLightningTopRight = new Vector2(0, 0); //top
            Vector2 vectorLightningBottomLeft = new Vector2(0, 0); //bottom
            Vector2 vectorLightningBottomRight = new Vector2(0, 0); //bottom
            Vector2 vectorLightningRightTop = new Vector2(0, 0); //right top
            Vector2 vectorLightningRightBottom = new Vector2(0, 0); //right bottom

            //used also for border
            Vector2 i1v1_TopLeft = new Vector2(0, 0);
            // The four stick corners. The border triangles also use them as the inner edge of the
            // ring around the stick.
            Vector2 i1v1_TopRight = new Vector2(0, 0);
            Vector2 i1v1_BottomLeft = new Vector2(0, 0);
            Vector2 i1v1_BottomRight = new Vector2(0, 0);

            // Pan corners by position: i1v2_TopLeft is the upper-left corner, i1v2_BottomRight is
            // the upper-right corner, i1v2_BottomLeft is the lower-right corner and i1v3_TopLeft
            // is the lower-left corner. The triangle lists below rely on these positions, not on
            // the names.
            Vector2 i1v2_TopLeft = new Vector2(0, 0);
            Vector2 i1v2_BottomRight = new Vector2(0, 0);
            Vector2 i1v2_BottomLeft = new Vector2(0, 0);
            Vector2 i1v3_TopLeft = new Vector2(0, 0);

            // The outer corners of the border. V1 goes around the stick and V2 goes around the
            // pan.
            Vector2 borderV1_TopLeft = new Vector2(0, 0);
            Vector2 borderV1_TopRight = new Vector2(0, 0);
            Vector2 borderV1_BottomRight = new Vector2(0, 0);
            Vector2 borderV1_BottomLeft = new Vector2(0, 0);
            Vector2 borderV2_TopLeft = new Vector2(0, 0);
            Vector2 borderV2_TopRight = new Vector2(0, 0);
            Vector2 borderV2_BottomRight = new Vector2(0, 0);
            Vector2 borderV2_BottomLeft = new Vector2(0, 0);

            // Two points on the stick's right edge, at the top and at the pan's lower edge. They
            // bound the border strip left between the stick and the pan once the pan is shifted
            // right.
            Vector2 vector1_TopLeft = new Vector2(0, 0);
            Vector2 vector1_TopRight = new Vector2(0, 0);

            // The pan fills the width left over after the stick. If the stick is as wide as the
            // whole flag or wider, this is zero or negative, and that turns off the lightning
            // below.
            float fPanW = width - fStickWidth;

            // The pan always takes the upper half of the total height.
            float fRightSquareHeight = height / 2;

            // Offsets are relative to the bottom centre of the stick, and the flag rises toward
            // negative Y. Example: width 30, height 40, stick 4 gives a stick spanning x -2..2 and
            // y -40..0.
            i1v1_TopLeft = new Vector2(
                -fStickWidth / 2,
                -height);
            i1v1_TopRight = new Vector2(
                fStickWidth / 2,
                -height);
            i1v1_BottomRight = new Vector2(
                fStickWidth / 2,
                0);
            i1v1_BottomLeft = new Vector2(
                -fStickWidth / 2,
                0);

            // The pan starts at the stick's right edge. In the example, fPanW = 26 gives pan
            // corners (2,-40), (28,-40), (28,-20) and (2,-20). Vector2 is a struct, so this
            // assignment copies the value, and the later shift of i1v2_TopLeft leaves the stick
            // corner as it is.
            i1v2_TopLeft = i1v1_TopRight;
            i1v2_BottomRight = new Vector2(
                i1v2_TopLeft.X + fPanW,
                i1v2_TopLeft.Y);
            i1v2_BottomLeft = new Vector2(
                i1v2_BottomRight.X,
                i1v2_TopLeft.Y + fRightSquareHeight);

            i1v3_TopLeft = new Vector2(
                i1v2_TopLeft.X,
                i1v2_TopLeft.Y + fRightSquareHeight);

            // The 14 border triangles match the 14 rows (42 vertices) of borderVectors below. A
            // change to one must be made to the other.
            int iBranchCountBorder = 0;
            int iBranchCount = iBranchCountFlag;

            // A border is drawn only for a positive width. Zero or negative values leave the flag
            // without a border and the array four triangles shorter by 14.
            if (borderWidth > 0)
            {
                bDrawBorder = true;
                iBranchCountBorder = 14;
                iBranchCount = iBranchCount + iBranchCountBorder;

                float borderW = borderWidth;

                // The stick outline grows by borderW on every side. With border 1 in the example,
                // it spans (-3,-41) to (3,1).
                borderV1_TopLeft = new Vector2(
                    (i1v1_TopLeft.X - borderW),
                    (i1v1_TopLeft.Y - borderW));

                borderV1_TopRight = new Vector2(
                    i1v1_TopRight.X + borderW,
                    (i1v1_TopRight.Y - borderW));

                borderV1_BottomRight = new Vector2(
                    i1v1_BottomRight.X + borderW,
                    i1v1_BottomRight.Y + borderW);

                borderV1_BottomLeft = new Vector2(
                    i1v1_BottomLeft.X - borderW,
                    i1v1_BottomLeft.Y + borderW);

                borderV2_TopLeft = borderV1_TopRight;
                // The pan outline grows by borderW on its top, right and bottom sides. Its left x
                // is the right edge of the stick border.
                borderV2_TopRight = new Vector2(
                    i1v2_BottomRight.X + borderW,
                    i1v2_BottomRight.Y - borderW);
                borderV2_BottomRight = new Vector2(
                    borderV2_TopRight.X,
                    i1v2_BottomLeft.Y + borderW);
                borderV2_BottomLeft = new Vector2(
                    borderV2_TopLeft.X,
                    borderV2_BottomRight.Y);

                // copy + adjust
                i1v2_TopLeft.X += borderW;
                // Together with the line above, this moves the pan's left edge right by borderW,
                // from x 2 to x 3 in the example. The stick's right border then shows between the
                // stick and the pan.
                i1v3_TopLeft.X += borderW;

                // Both points take the stick's right x before any shift. Their Y values run from
                // the top to the pan's lower edge, which is already at its final place.
                vector1_TopLeft.X = i1v1_TopRight.X;
                vector1_TopLeft.Y = i1v1_TopRight.Y;
                vector1_TopRight.X = i1v1_BottomRight.X;
                vector1_TopRight.Y = i1v3_TopLeft.Y;
            }

            // Lightning is added only for the FlagLightning shape and only when the pan has
            // positive width and height.
            if (shape == ElvaRo.RenderingDefinitions.Shape.FlagLightning)
            {
                if ((fPanW > 0) && (fRightSquareHeight > 0))
                {
                    bDrawLightning = true;
                    // The lightning adds two triangles.
                    iBranchCount = iBranchCount + 2;

                    float lightningHeightDefault = 18;
                    float lightningWidthDefault = 28;

                    // The lightning width is the pan height times 18/28, capped at the pan width.
                    // Example: pan height 28 gives 18. If the pan were only 12 wide, the width
                    // would become 12.
                    float lightningRatio = lightningHeightDefault / lightningWidthDefault;
                    float lightningWidth = fRightSquareHeight * lightningRatio;

                    if (lightningWidth > fPanW)
                    {
                        lightningWidth = fPanW;
                    }


                    //centre of the pan
                    Vector2 lightningCentre = new Vector2(
                        (i1v2_TopLeft.X + i1v2_BottomRight.X) / 2,
                        (i1v2_TopLeft.Y + i1v3_TopLeft.Y) / 2);

                    // The glyph offsets below are in units where a width of 18 means scale 1, so
                    // pan height 28 gives scale 1. The glyph then spans about ±8 horizontally and
                    // ±11 vertically around the pan centre. That centre is taken after the border
                    // shift, so it sits in the middle of the visible pan.
                    float lightningScale = (lightningWidth / lightningHeightDefault);

                    // The second triangle is the first one negated, so the two triangles are
                    // point-symmetric about the pan centre.
                    vectorLightningTopLeft = new Vector2(
                        -0.25f * lightningScale,
                        1f * lightningScale) +
                        lightningCentre;

                    vectorLightningTopRight = new Vector2(
                        -8f * lightningScale,
                        3f * lightningScale) +
                        lightningCentre;

                    vectorLightningBottomLeft = new Vector2(
                        2f * lightningScale,
                        -11f * lightningScale) +
                        lightningCentre;

                    vectorLightningBottomRight = new Vector2(
                        0.25f * lightningScale,
                        -1f * lightningScale) +
                        lightningCentre;

                    vectorLightningRightTop = new Vector2(
                        8f * lightningScale,
                        -3f * lightningScale) +
                        lightningCentre;

                    vectorLightningRightBottom = new Vector2(
                        -2f * lightningScale,
                        11f * lightningScale) +
                        lightningCentre;
                }
            }


            //update rotation if needed
            Matrix matRotation = Matrix.RotationZ((-angle * (float)Math.PI / 180));

            // Color roles: color1 fills the pan, color2 the stick, color3 the lightning and
            // colorBorder the border. Each triangle uses one flat color.
            ElvaRo.RenderingDefinitions.ArgbColorArray mainColorPan = color1;
            ElvaRo.RenderingDefinitions.ArgbColorArray mainColorStick = color2;
            ElvaRo.RenderingDefinitions.ArgbColorArray colorLightning = color3;
            ElvaRo.RenderingDefinitions.ArgbColorArray colorBorderMain = colorBorder;

            // Three vertices per triangle: 12 for a plain flag, 18 with lightning, 54 with a
            // border and 60 with both.
            ElvaRo.RenderingDefinitions.PointFloatColored[] aPrimitiveVertices = new ElvaRo.RenderingDefinitions.PointFloatColored[iBranchCount * 3];

            //rotate coordinates
            if (angle != 0)
            {
                // The rotation turns every offset about the bottom centre of the stick before the
                // centre point is added. At angle 0 the transforms are skipped, because the
                // rotation would be the identity.
                i1v1_TopLeft = Vector2.TransformCoordinate(i1v1_TopLeft, matRotation);
                i1v1_TopRight = Vector2.TransformCoordinate(i1v1_TopRight, matRotation);
                i1v1_BottomRight = Vector2.TransformCoordinate(i1v1_BottomRight, matRotation);
                i1v1_BottomLeft = Vector2.TransformCoordinate(i1v1_BottomLeft, matRotation);

                i1v2_TopLeft = Vector2.TransformCoordinate(i1v2_TopLeft, matRotation);
                i1v2_BottomRight = Vector2.TransformCoordinate(i1v2_BottomRight, matRotation);
                i1v2_BottomLeft = Vector2.TransformCoordinate(i1v2_BottomLeft, matRotation);
                i1v3_TopLeft = Vector2.TransformCoordinate(i1v3_TopLeft, matRotation);

                if (bDrawBorder == true)
                {
                    // Only the border corners that appear in borderVectors are rotated here. The
                    // stick and pan corners already rotated above serve as the inner edge of the
                    // ring.
                    borderV1_TopLeft = Vector2.TransformCoordinate(borderV1_TopLeft, matRotation);
                    borderV1_BottomRight = Vector2.TransformCoordinate(borderV1_BottomRight, matRotation);
                    borderV1_BottomLeft = Vector2.TransformCoordinate(borderV1_BottomLeft, matRotation);

                    borderV2_TopRight = Vector2.TransformCoordinate(borderV2_TopRight, matRotation);
                    borderV2_BottomRight = Vector2.TransformCoordinate(borderV2_BottomRight, matRotation);
                    borderV2_BottomLeft = Vector2.TransformCoordinate(borderV2_BottomLeft, matRotation);

                    vector1_TopLeft = Vector2.TransformCoordinate(vector1_TopLeft, matRotation);
                    vector1_TopRight = Vector2.TransformCoordinate(vector1_TopRight, matRotation);
                }

                if (bDrawLightning == true)
                {
                    // The lightning corners turn with the rest, so the glyph stays inside the
                    // rotated pan.
                    vectorLightningTopLeft = Vector2.TransformCoordinate(vectorLightningTopLeft, matRotation);
                    vectorLightningTopRight = Vector2.TransformCoordinate(vectorLightningTopRight, matRotation);
                    vectorLightningBottomLeft = Vector2.TransformCoordinate(vectorLightningBottomLeft, matRotation);
                    vectorLightningBottomRight = Vector2.TransformCoordinate(vectorLightningBottomRight, matRotation);
                    vectorLightningRightTop = Vector2.TransformCoordinate(vectorLightningRightTop, matRotation);
                    vectorLightningRightBottom = Vector2.TransformCoordinate(vectorLightningRightBottom, matRotation);
                }
            }

            //drawing order: border - pan - stick - lightning

            Vector2[] v1_vectors = null;

            if (bDrawBorder == true)
            {
                // The 14 triangles tile the ring between the outer outlines and the body: over and
                // to the right of the pan, below the pan, around the stick, and, in the last two
                // rows, across the strip between the stick and the shifted pan.
                Vector2[] borderVectors =
                {
                borderV1_TopLeft, borderV2_TopRight, i1v2_BottomRight,
                borderV1_TopLeft, i1v2_BottomRight, i1v1_TopLeft,
                borderV2_TopRight, borderV2_BottomRight, i1v2_BottomRight,
                i1v2_BottomRight, borderV2_BottomRight, i1v2_BottomLeft,
                i1v2_BottomLeft, borderV2_BottomRight, borderV2_BottomLeft,
                vector1_TopRight, i1v2_BottomLeft, borderV2_BottomLeft,
                borderV2_BottomLeft, borderV1_BottomRight, i1v1_BottomRight,
                vector1_TopRight, borderV2_BottomLeft, i1v1_BottomRight,
                i1v1_BottomRight, borderV1_BottomRight, borderV1_BottomLeft,
                i1v1_BottomLeft, i1v1_BottomRight, borderV1_BottomLeft,
                borderV1_TopLeft, i1v1_BottomLeft, borderV1_BottomLeft,
                borderV1_TopLeft, i1v1_TopLeft, i1v1_BottomLeft,
                vector1_TopLeft, i1v2_TopLeft, i1v3_TopLeft,
                vector1_TopLeft, i1v3_TopLeft, vector1_TopRight
                };

                v1_vectors = borderVectors;
            }

            // v1_vectors is null when there is no border, so the count is 0 and the border loop
            // writes nothing.
            int v1_vectorCount = v1_vectors != null ? v1_vectors.Length : 0;

            int p1c = 0;

            // Every vertex is this centre point plus a rotated offset.
            ElvaRo.RenderingDefinitions.PointFloat pointF = new ElvaRo.RenderingDefinitions.PointFloat();
            pointF.X = centerPoint.X;
            pointF.Y = centerPoint.Y;

            if (bDrawBorder == true)
            {
                // The border goes first, from index 0. p1c is the running write index shared by
                // all the following loops; after the border it is 42.
                for (int i = 0; i < v1_vectorCount; ++i)
                {
                    aPrimitiveVertices[p1c].Color = (int)(colorBorderMain);
                    aPrimitiveVertices[p1c].X = pointF.X + v1_vectors[i].X;
                    aPrimitiveVertices[p1c].Y = pointF.Y + v1_vectors[i].Y;
                    p1c++;
                }
            }

            //MAIN BODY
            Vector2[] panVectors =
            {
                i1v2_TopLeft, i1v2_BottomRight, i1v2_BottomLeft,
                i1v2_BottomLeft, i1v3_TopLeft, i1v2_TopLeft
            };
            // The pan's two triangles share the diagonal from its upper-left corner to its
            // lower-right corner.
            for (int i = 0; i < panVectors.Length; ++i)
            {
                aPrimitiveVertices[p1c].X = pointF.X + panVectors[i].X;
                aPrimitiveVertices[p1c].Y = pointF.Y + panVectors[i].Y;
                aPrimitiveVertices[p1c].Color = (int)(mainColorPan);
                p1c++;
            }

            // The stick's two triangles share the diagonal from its upper-right corner to its
            // lower-left corner.
            Vector2[] stickVectors =
            {
                i1v1_TopLeft, i1v1_TopRight, i1v1_BottomRight,
                i1v1_BottomRight, i1v1_BottomLeft, i1v1_TopLeft
            };
            for (int i = 0; i < stickVectors.Length; ++i)
            {
                aPrimitiveVertices[p1c].X = pointF.X + stickVectors[i].X;
                aPrimitiveVertices[p1c].Y = pointF.Y + stickVectors[i].Y;
                aPrimitiveVertices[p1c].Color = (int)(mainColorStick);
                p1c++;
            }

            if (bDrawLightning == true)
            {
                // The lightning is written last, so in draw order it lies on top of the pan.
                Vector2[] lightningVectors =
                {
                    vectorLightningTopLeft, vectorLightningTopRight, vectorLightningBottomLeft,
                    vectorLightningBottomRight, vectorLightningRightTop, vectorLightningRightBottom
                };
                for (int i = 0; i < lightningVectors.Length; ++i)
                {
                    aPrimitiveVertices[p1c].X = pointF.X + lightningVectors[i].X;
                    aPrimitiveVertices[p1c].Y = pointF.Y + lightningVectors[i].Y;
                    aPrimitiveVertices[p1c].Color = (int)(colorLightning);
                    p1c++;
                }
            }


            // Every slot has been filled exactly once, because the loops write as many vertices as
            // iBranchCount * 3 reserved.
            return aPrimitiveVertices;
        }

        #endregion




        #region TriangulateCrossList

        static public ElvaRo.RenderingDefinitions.PointFloatColored[] TriangulateCrossList(
            ElvaRo.RenderingDefinitions.PointFloat centerPoint,
            float width, //total width
            float height, //total height
            float angle,
            float borderWidth,
            ElvaRo.RenderingDefinitions.Shape shape,
            ElvaRo.RenderingDefinitions.GradientFillPoint griendFillPoint,
            int color1,
            int color2,
            int color3,
            int colorBorder,
            float bodyThickness
        )
        {
            // Half the arm thickness, half the height (how far the vertical arms reach) and half
            // the width (how far the horizontal arms reach).
            float bodypThicknessHalf = bodyThickness / 2;
            float bodyThicknessH = height / 2;
            float outerRadiusW = width / 2;

            int mainColorCenter = color1;
            int mainColorEdge = color2;
            // With MiddleToEdge the outline color equals the centre color, so the cross fills with
            // one color. Any other fill value puts color1 at the centre vertex and color2 on the
            // outline vertices.
            if ((int)(griendFillPoint) == (int)ElvaRo.RenderingDefinitions.GradientFillPoint.MiddleToEdge)
            {
                mainColorEdge = mainColorCenter;
            }

            Boolean bDrawBorder = borderWidth > 0;

            int borderColor = colorBorder;

            ElvaRo.RenderingDefinitions.PointFloatColored[] aPrimitiveVertices = null;

            //triangles need to be drawn in clockwise order, DX9: culling = Cull.Clockwise, 

            int iVectorCount = 12;
            // The 12 outline points walk around the plus shape in order: the upper-left inner
            // corner, up and over the top arm, around the right arm, the bottom arm and the left
            // arm. Example: width 20, height 30, thickness 4 gives v[1] = (-2,-15), v[4] =
            // (10,-2), v[7] = (2,15) and v[10] = (-10,2).
            Vector2[] v1_vectors = new Vector2[iVectorCount];

            v1_vectors[0].X = -bodypThicknessHalf;
            v1_vectors[0].Y = -bodypThicknessHalf;
            v1_vectors[1].X = -bodypThicknessHalf;
            v1_vectors[1].Y = -bodyThicknessH;
            v1_vectors[2].X = bodypThicknessHalf;
            v1_vectors[2].Y = -bodyThicknessH;
            v1_vectors[3].X = bodypThicknessHalf;
            v1_vectors[3].Y = -bodypThicknessHalf;

            v1_vectors[4].X = +outerRadiusW;
            v1_vectors[4].Y = -bodypThicknessHalf;

            v1_vectors[5].X = +outerRadiusW;
            v1_vectors[5].Y = +bodypThicknessHalf;
            v1_vectors[6].X = +bodypThicknessHalf;
            v1_vectors[6].Y = +bodypThicknessHalf;

            v1_vectors[7].X = bodypThicknessHalf;
            v1_vectors[7].Y = bodyThicknessH;
            v1_vectors[8].X = -bodypThicknessHalf;
            v1_vectors[8].Y = bodyThicknessH;
            v1_vectors[9].X = -bodypThicknessHalf;
            v1_vectors[9].Y = bodypThicknessHalf;

            v1_vectors[10].X = -outerRadiusW;
            v1_vectors[10].Y = +bodypThicknessHalf;

            v1_vectors[11].X = -outerRadiusW;
            v1_vectors[11].Y = -bodypThicknessHalf;


            // The rotation turns the outline about the cross centre. It is applied even at angle
            // 0, where it leaves the points unchanged.
            Matrix matRotation = Matrix.RotationZ((-angle * (float)Math.PI / 180));

            for (int vectorIndex = 0; vectorIndex < iVectorCount; vectorIndex++)
            {
                v1_vectors[vectorIndex] = Vector2.TransformCoordinate(
                   v1_vectors[vectorIndex],
                   matRotation);
            }


            //BORDER MESH


            Vector2[] v1_border_vectors = null;
            if (bDrawBorder == true)
            {
                // The border outline uses the same 12 points with each reach and the half
                // thickness grown by borderWidth. Inner corners therefore move out diagonally by
                // borderWidth on both axes. With border 1 in the example, the border v[1] is
                // (-3,-16) and the border v[0] is (-3,-3).
                float boardThicknessHalf = bodypThicknessHalf + borderWidth;
                float boardThicknessH = bodyThicknessH + borderWidth;
                float boardThicknessW = outerRadiusW + borderWidth;

                // clockwise order
                v1_border_vectors = new Vector2[iVectorCount];

                v1_border_vectors[0].X = -boardThicknessHalf;
                v1_border_vectors[0].Y = -boardThicknessHalf;
                v1_border_vectors[1].X = -boardThicknessHalf;
                v1_border_vectors[1].Y = -boardThicknessH;
                v1_border_vectors[2].X = boardThicknessHalf;
                v1_border_vectors[2].Y = -boardThicknessH;
                v1_border_vectors[3].X = boardThicknessHalf;
                v1_border_vectors[3].Y = -boardThicknessHalf;

                v1_border_vectors[4].X = +boardThicknessW;
                v1_border_vectors[4].Y = -boardThicknessHalf;

                v1_border_vectors[5].X = +boardThicknessW;
                v1_border_vectors[5].Y = +boardThicknessHalf;
                v1_border_vectors[6].X = +boardThicknessHalf;
                v1_border_vectors[6].Y = +boardThicknessHalf;

                v1_border_vectors[7].X = boardThicknessHalf;
                v1_border_vectors[7].Y = boardThicknessH;
                v1_border_vectors[8].X = -boardThicknessHalf;
                v1_border_vectors[8].Y = boardThicknessH;
                v1_border_vectors[9].X = -boardThicknessHalf;
                v1_border_vectors[9].Y = boardThicknessHalf;

                v1_border_vectors[10].X = -boardThicknessW;
                v1_border_vectors[10].Y = +boardThicknessHalf;

                v1_border_vectors[11].X = -boardThicknessW;
                v1_border_vectors[11].Y = -boardThicknessHalf;


                for (int vectorIndex = 0; vectorIndex < iVectorCount; vectorIndex++)
                {
                    v1_border_vectors[vectorIndex] = Vector2.TransformCoordinate(
                       v1_border_vectors[vectorIndex],
                       matRotation);
                }
            }

            // Two triangles for each of the 12 outline edges.
            int v1_border_triangleCount = 0;
            if (bDrawBorder == true)
            {
                v1_border_triangleCount = 24;
            }

            //create resulting vertex array
            aPrimitiveVertices = new ElvaRo.RenderingDefinitions.PointFloatColored[(iVectorCount + v1_border_triangleCount) * 3];

            // The array holds (12 + 24) * 3 = 108 vertices with a border and 36 without. p1c is
            // the running write index.
            int p1c = 0;

            if (bDrawBorder == true)
            {
                // Each pair of rows covers the quadrilateral between one inner edge i to i+1 and
                // its outer copy. The pairs run around the shape from edge 1-2, and the last two
                // pairs close the edges 11-0 and 0-1.
                Vector2[] elementBorderVectors =
                {
                v1_border_vectors[1], v1_border_vectors[2], v1_vectors[2],
                v1_border_vectors[1], v1_vectors[2], v1_vectors[1],
                v1_border_vectors[2], v1_border_vectors[3], v1_vectors[2],
                v1_vectors[2], v1_border_vectors[3], v1_vectors[3],
                v1_border_vectors[3], v1_border_vectors[4], v1_vectors[4],
                v1_border_vectors[3], v1_vectors[4], v1_vectors[3],
                v1_border_vectors[4], v1_border_vectors[5], v1_vectors[4],
                v1_vectors[4], v1_border_vectors[5], v1_vectors[5],
                v1_vectors[5], v1_border_vectors[5], v1_border_vectors[6],
                v1_vectors[6], v1_vectors[5], v1_border_vectors[6],
                v1_border_vectors[6], v1_border_vectors[7], v1_vectors[7],
                v1_vectors[6], v1_border_vectors[6], v1_vectors[7],
                v1_vectors[8], v1_border_vectors[7], v1_border_vectors[8],
                v1_vectors[8], v1_vectors[7], v1_border_vectors[7],
                v1_border_vectors[9], v1_vectors[8], v1_border_vectors[8],
                v1_vectors[9], v1_vectors[8], v1_border_vectors[9],
                v1_vectors[10], v1_border_vectors[9], v1_border_vectors[10],
                v1_vectors[10], v1_vectors[9], v1_border_vectors[9],
                v1_border_vectors[11], v1_vectors[10], v1_border_vectors[10],
                v1_border_vectors[11], v1_vectors[11], v1_vectors[10],
                v1_border_vectors[11], v1_border_vectors[0], v1_vectors[11],
                v1_border_vectors[0], v1_vectors[0], v1_vectors[11],
                v1_border_vectors[1], v1_vectors[1], v1_border_vectors[0],
                v1_vectors[1], v1_vectors[0], v1_border_vectors[0]
                };

                // The border vertices are written first and all get the border color.
                for (int vectorIndex = 0; vectorIndex < elementBorderVectors.Length; vectorIndex++)
                {
                    aPrimitiveVertices[p1c].X = centerPoint.X + elementBorderVectors[vectorIndex].X;
                    aPrimitiveVertices[p1c].Y = centerPoint.Y + elementBorderVectors[vectorIndex].Y;
                    aPrimitiveVertices[p1c].Color = borderColor;
                    p1c++;
                }

            }


            // The body is a fan of 12 triangles around the centre: the centre vertex, outline
            // point i and outline point i+1. The fan covers the non-convex plus shape only because
            // every outline point is visible from the centre.
            for (int vectorIndex = 0; vectorIndex < iVectorCount; vectorIndex++)
            {
                aPrimitiveVertices[p1c].X = centerPoint.X;
                aPrimitiveVertices[p1c].Y = centerPoint.Y;
                aPrimitiveVertices[p1c].Color = mainColorCenter;
                p1c++;
                aPrimitiveVertices[p1c].X = centerPoint.X + v1_vectors[vectorIndex].X;
                aPrimitiveVertices[p1c].Y = centerPoint.Y + v1_vectors[vectorIndex].Y;
                aPrimitiveVertices[p1c].Color = mainColorEdge;
                p1c++;

                int j = vectorIndex + 1;
                // The last triangle wraps back to outline point 0, which closes the fan.
                if (vectorIndex == iVectorCount - 1)
                {
                    j = 0;
                }

                aPrimitiveVertices[p1c].X = centerPoint.X + v1_vectors[j].X;
                aPrimitiveVertices[p1c].Y = centerPoint.Y + v1_vectors[j].Y;
                aPrimitiveVertices[p1c].Color = mainColorEdge;
                p1c++;
            }


            return aPrimitiveVertices;
        }


        #endregion

        #region TriangulateCrossAimList

        internal static ElvaRo.RenderingDefinitions.PointColored[] TriangulateCrossAimList(
            ElvaRo.RenderingDefinitions.PointFloat[] centerPoints,
            float width, //total width
            float height, //total height
            float angle,
            float borderWidth,
            ElvaRo.RenderingDefinitions.Shape shape,
            ElvaRo.RenderingDefinitions.GradientFillPoint gradientFill,
            ElvaRo.RenderingDefinitions.ColorRD color1,
            ElvaRo.RenderingDefinitions.ColorRD color2,
            ElvaRo.RenderingDefinitions.ColorRD color3,
            ElvaRo.RenderingDefinitions.ColorRD colorBorder

        )
        {
            // ColorRD values are reduced to their int Color. MiddleToEdge again makes the edge
            // color equal to the centre color.
            int iColorCenter = color1.Color;
            int iColorEdge = color2.Color;
            if ((int)(gradientFill) == (int)ElvaRo.RenderingDefinitions.GradientFillPoint.MiddleToEdge)
            {
                iColorEdge = iColorCenter;
            }
            int iColorBorder = colorBorder.Color;

            Int32 iPointCount = centerPoints.Length;

            int iBranchCount = 4;
            int iVectorsPerBranch = 3;
            ElvaRo.RenderingDefinitions.PointColored[] aPrimitiveVertices = null;

            // The border width as a fraction of half the height. Example: height 20 and border 2
            // give 0.2.
            float fBorderWidthRatio = borderWidth / (height) * 2;


            Boolean bDrawBorder = false;
            if (borderWidth > 0)
            {
                bDrawBorder = true;
            }

            //triangles need to be drawn in clockwise order, DX9: culling = Cull.Clockwise, 

            //triangle-related
            Vector2[] vectorsBranchOrigDefault = new Vector2[iVectorsPerBranch];

            // The unit branch triangle has its tip at the origin and a base 0.7 wide at y = -1, so
            // it widens outward from the centre.
            vectorsBranchOrigDefault[0].X = 0;
            vectorsBranchOrigDefault[0].Y = 0;
            vectorsBranchOrigDefault[1].X = -0.35f;
            vectorsBranchOrigDefault[1].Y = -1;
            vectorsBranchOrigDefault[2].X = +0.35f;
            vectorsBranchOrigDefault[2].Y = -1;

            //scale
            Matrix matScalingDim = Matrix.Scaling(width / 2, height / 2, 0);

            //branch translation related
            Matrix matBranchTranslationBase = Matrix.Identity;

            //update rotation if needed
            Matrix matRotation = Matrix.RotationZ((-angle * (float)Math.PI / 180));

            // Holds three vertices per branch, twelve in all, shared by every centre point.
            Vector2[] vectorsAimOrig = new Vector2[iBranchCount * iVectorsPerBranch];

            //angle for each branch
            float fBranchAngleRad = 2 * (float)Math.PI / iBranchCount;

            // Each branch is transformed by its own quarter turn, then the width/height scaling,
            // then the overall rotation, because SharpDX multiplies row vectors left to right.
            // Since the turn comes before the non-uniform scale, the vertical branches reach
            // height/2 and the horizontal ones reach width/2. Example: width 40, height 20 puts
            // the upper base at y -10 with x ±7, and the right base at x 20 with y ±3.5.
            for (int branchIndex = 0; branchIndex < iBranchCount; branchIndex++)
            {
                vectorsAimOrig[branchIndex * iVectorsPerBranch + 0] = vectorsBranchOrigDefault[0];
                vectorsAimOrig[branchIndex * iVectorsPerBranch + 1] = vectorsBranchOrigDefault[1];
                vectorsAimOrig[branchIndex * iVectorsPerBranch + 2] = vectorsBranchOrigDefault[2];

                vectorsAimOrig[branchIndex * iVectorsPerBranch + 0] = Vector2.TransformCoordinate(
                    vectorsAimOrig[branchIndex * iVectorsPerBranch + 0],
                    (matBranchTranslationBase * matScalingDim * matRotation)
                    );
                vectorsAimOrig[branchIndex * iVectorsPerBranch + 1] = Vector2.TransformCoordinate(
                    vectorsAimOrig[branchIndex * iVectorsPerBranch + 1],
                    (matBranchTranslationBase * matScalingDim * matRotation)
                    );
                vectorsAimOrig[branchIndex * iVectorsPerBranch + 2] = Vector2.TransformCoordinate(
                    vectorsAimOrig[branchIndex * iVectorsPerBranch + 2],
                    (matBranchTranslationBase * matScalingDim * matRotation)
                    );

                // The turn for the next branch is set at the end of the loop, so branch 0 uses the
                // identity and branch k is turned by k times 2π/4.
                matBranchTranslationBase = Matrix.RotationZ((branchIndex + 1) * fBranchAngleRad);

            }



            //BORDER TRIANGLES
            Vector2[] vectorsBorder = null;


            if (bDrawBorder == true)
            {

                // Both axes grow by (1 + ratio), which moves the border base points further out
                // along each branch: by borderWidth on the vertical branches and by borderWidth
                // times width/height on the horizontal ones. Example: height 20, width 40, border
                // 2 gives vertical border bases at 12 and horizontal ones at 24.
                Matrix matBorderScalingDim = Matrix.Scaling(width / 2 * (1 + fBorderWidthRatio), height / 2 * (1 + fBorderWidthRatio), 0);


                int v_length = iVectorsPerBranch - 1;
                // Only the two base points of each branch get an outer copy: eight points in all.
                vectorsBorder = new Vector2[iBranchCount * (v_length)];

                // The aim loop left this at a full turn, so it is reset to make border branch 0
                // start unrotated, like aim branch 0.
                matBranchTranslationBase = Matrix.Identity;

                for (int branchIndex = 0; branchIndex < iBranchCount; branchIndex++)
                {
                    vectorsBorder[branchIndex * v_length + 0] = vectorsBranchOrigDefault[1];
                    vectorsBorder[branchIndex * v_length + 1] = vectorsBranchOrigDefault[2];

                    vectorsBorder[branchIndex * v_length + 0] = Vector2.TransformCoordinate(
                        vectorsBorder[branchIndex * v_length + 0],
                        (matBranchTranslationBase * matBorderScalingDim * matRotation)
                        );
                    vectorsBorder[branchIndex * v_length + 1] = Vector2.TransformCoordinate(
                        vectorsBorder[branchIndex * v_length + 1],
                        (matBranchTranslationBase * matBorderScalingDim * matRotation)
                        );

                    matBranchTranslationBase = Matrix.RotationZ((branchIndex + 1) * fBranchAngleRad);
                }
            }


            //create resulting vertex array
            int totalVectorCount = iPointCount * iBranchCount * iVectorsPerBranch;

            //two border triangles per branch
            if (bDrawBorder == true)
            {
                // Six vertices (two triangles) per branch for each point.
                totalVectorCount += iPointCount * iBranchCount * 2 * 3;
            }
            aPrimitiveVertices = new ElvaRo.RenderingDefinitions.PointColored[totalVectorCount];

            // Every point gets the same vertex block size, so each parallel iteration can compute
            // its own start index and write a disjoint range without any locking. For example,
            // with a border the block is 4*3 + 4*6 = 36 vertices. An empty centerPoints array
            // gives a block size of zero and an empty result.
            int vertexCountPerPoint = iPointCount > 0 ? totalVectorCount / iPointCount : 0;


            //make things in parallel
            Parallel.For(0, iPointCount, SM.DefaultParallelOptions, iCenterPoint =>
            {
                // Each point writes only its own block, starting at this index.
                int p1c = iCenterPoint * vertexCountPerPoint;

                if (bDrawBorder == true)
                {
                    // aimIndex starts at 1, so aimIndex and aimIndex + 1 are the current branch's
                    // two base vertices in vectorsAimOrig. aimIndex advances by 3 per branch and
                    // borderIndex by 2.
                    int aimIndex = 1;
                    int borderIndex = 0;
                    for (int branchIndex = 0; branchIndex < iBranchCount; branchIndex = branchIndex + 1)
                    {
                        // The two triangles (outer1, outer2, inner2) and (outer1, inner2, inner1)
                        // fill the band just beyond the branch base. The sides of the triangle get
                        // no border.
                        aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsBorder[borderIndex].X;
                        aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsBorder[borderIndex].Y;
                        aPrimitiveVertices[p1c].Color = iColorBorder;
                        p1c++;

                        aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsBorder[borderIndex + 1].X;
                        aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsBorder[borderIndex + 1].Y;
                        aPrimitiveVertices[p1c].Color = iColorBorder;
                        p1c++;

                        aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsAimOrig[aimIndex + 1].X;
                        aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsAimOrig[aimIndex + 1].Y;
                        aPrimitiveVertices[p1c].Color = iColorBorder;
                        p1c++;

                        //----------
                        aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsBorder[borderIndex].X;
                        aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsBorder[borderIndex].Y;
                        aPrimitiveVertices[p1c].Color = iColorBorder;
                        p1c++;

                        aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsAimOrig[aimIndex + 1].X;
                        aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsAimOrig[aimIndex + 1].Y;
                        aPrimitiveVertices[p1c].Color = iColorBorder;
                        p1c++;

                        aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsAimOrig[aimIndex].X;
                        aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsAimOrig[aimIndex].Y;
                        aPrimitiveVertices[p1c].Color = iColorBorder;
                        p1c++;

                        //------------------

                        borderIndex = borderIndex + 2;
                        aimIndex = aimIndex + 3;
                    }
                }

                // The tip vertex at the centre gets the centre color and the two base vertices get
                // the edge color.
                for (int branchIndex = 0; branchIndex < iBranchCount; branchIndex++)
                {
                    aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsAimOrig[branchIndex * iVectorsPerBranch + 0].X;
                    aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsAimOrig[branchIndex * iVectorsPerBranch + 0].Y;
                    aPrimitiveVertices[p1c].Color = iColorCenter;
                    p1c++;
                    aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsAimOrig[branchIndex * iVectorsPerBranch + 1].X;
                    aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsAimOrig[branchIndex * iVectorsPerBranch + 1].Y;
                    aPrimitiveVertices[p1c].Color = iColorEdge;
                    p1c++;
                    aPrimitiveVertices[p1c].X = centerPoints[iCenterPoint].X + vectorsAimOrig[branchIndex * iVectorsPerBranch + 2].X;
                    aPrimitiveVertices[p1c].Y = centerPoints[iCenterPoint].Y + vectorsAimOrig[branchIndex * iVectorsPerBranch + 2].Y;
                    aPrimitiveVertices[p1c].Color = iColorEdge;
                    p1c++;
                }


            });

            return aPrimitiveVertices;
        }

        #endregion

        //common extension for all bindable RE's
        public void DrawWithDrawData(object drawData)
        {
            // Another type of object returns at once. A null argument passes the check and reaches
            // the call below as a null DrawData.
            DrawData dda = drawData as DrawData;
            // ignore objects of another type
            if (dda == null)
            {
                if (drawData != null)
                {
                    return;
                }
            }

            DrawWithDrawData(dda);
        }

        #region CoordsToOnOffPixels

        /// <summary>
        /// Converts custom coordinates to on/off rendering of pixels.
        /// </summary>
        /// <param name="points">The source custom coordinates.</param>
        /// <param name="targetRectangle">The rectangle where the target array coordinates start.</param>
        /// <returns>Arrays describing the on/off state of the onscreen pixels.</returns>
        public virtual bool[] CoordsToOnOffPixels(ElvaRo.RenderingDefinitions.PointFloat[] points, Int32 sweepPageIndex, ElvaRo.RenderingDefinitions.RectangleRD targetRectangle)
        {
            return CoordsToOnOffPixelsInner(points, sweepPageIndex, targetRectangle);
        }

        private static bool[] CoordsToOnOffPixelsInner(ElvaRo.RenderingDefinitions.PointFloat[] points, Int32 sweepPageIndex, ElvaRo.RenderingDefinitions.RectangleRD targetRectangle)
        {
            // A null point array gives null rather than an empty mask.
            if (points == null) return null;
            // Assume that the target rectangle is not null and all its dimensions are integers.
            int targetWidth = (int)targetRectangle.Width, targetHeight = (int)targetRectangle.Height;
            int targetLeft = (int)targetRectangle.Left, targetTop = (int)targetRectangle.Top;
            int targetRight = targetLeft + targetWidth, targetBottom = targetTop + targetHeight;

            int index; // Target index
            // The mask is row-major, targetWidth cells per row. A zero width or height gives an
            // empty array and no cell is set.
            bool[] onPixels = new bool[targetWidth * targetHeight]; // Initializes all to false.
            // Go through all points, and update the on flags accordingly.
            int n = points.Length;
            int i2, j2;
            for (int i = 0; i < n; ++i)
            {
                // The cast truncates toward zero, so a point at 10.9 falls in column 10. A point
                // at -0.5 becomes 0 and can land in a cell it lies outside of.
                i2 = (int)points[i].X;
                j2 = (int)points[i].Y;
                if (targetLeft <= i2 && i2 < targetRight && targetTop <= j2 && j2 < targetBottom)
                {
                    // Example: a rectangle with left 10, top 20 and width 100, and a point (15.7,
                    // 22.3), gives cell (15,22) and index 100*2 + 5 = 205. Points outside the
                    // rectangle are skipped, and a point that repeats only sets the same cell
                    // again.
                    index = targetWidth * (j2 - targetTop) + i2 - targetLeft;
                    onPixels[index] = true;
                }
            }
            return onPixels;
        }

        #endregion

        /// <summary>
        /// Calculates the bounds of a rectangle centered at the origin
        /// after rotation.
        /// </summary>
        /// <param name="fSizeW">Rectangle width</param>
        /// <param name="fSizeH">Rectangle height</param>
        /// <param name="fAngle">Rotation angle in radians</param>
        /// <param name="fMaxX">Outputted max X value</param>
        /// <param name="fMinX">Outputted min X value</param>
        /// <param name="fMaxY">Outputted max Y value</param>
        /// <param name="fMinY">Outputted min Y value</param>
        public static void RotateRect(
            float fSizeW,
            float fSizeH,
            float fAngle,
            out float fMaxX,
            out float fMinX,
            out float fMaxY,
            out float fMinY)
        {
            //in matrices, angles are in radians
            Matrix matRotation = Matrix.RotationZ(fAngle);

            int v_length = 4;
            // The four corners of a rectangle centred at the origin. Unlike the triangulators, the
            // angle is used as given, in radians and not negated.
            Vector2[] vectors = new Vector2[v_length];

            vectors[0].X = -fSizeW / 2;
            vectors[0].Y = -fSizeH / 2;
            vectors[1].X = fSizeW / 2;
            vectors[1].Y = -fSizeH / 2;
            vectors[2].X = fSizeW / 2;
            vectors[2].Y = fSizeH / 2;
            vectors[3].X = -fSizeW / 2;
            vectors[3].Y = fSizeH / 2;

            for (int i = 0; i < v_length; ++i)
            {
                vectors[i] = Vector2.TransformCoordinate(vectors[i], matRotation);
            }

            // The start values sit at the opposite ends of the float range, so the first corner
            // replaces all four.
            fMaxX = float.MinValue;
            fMinX = float.MaxValue;
            fMaxY = float.MinValue;
            fMinY = float.MaxValue;

            // Example: a 4x2 rectangle turned by π/2 gives maxX 1, minX -1, maxY 2 and minY -2.
            for (int i = 0; i < v_length; ++i)
            {
                if (vectors[i].X > fMaxX)
                {
                    fMaxX = vectors[i].X;
                }
                if (vectors[i].X < fMinX)
                {
                    fMinX = vectors[i].X;
                }
                if (vectors[i].Y > fMaxY)
                {
                    fMaxY = vectors[i].Y;
                }
                if (vectors[i].Y < fMinY)
                {
                    fMinY = vectors[i].Y;
                }
            }
        }


        public virtual ElvaRo.RenderingDefinitions.RectangleRD CalcRotatedRectBoundsRect(ElvaRo.RenderingDefinitions.SizeFloat size, double angle, ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat location)
        {
            // Forwards to the static version, which uses no instance state.
            return CalcRotatedRectBoundsRectStatic(size, angle, anchor, location);
        }

        public static ElvaRo.RenderingDefinitions.RectangleRD CalcRotatedRectBoundsRectStatic(ElvaRo.RenderingDefinitions.SizeFloat size, double angle, ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat location)
        {
            // The anchor is the point inside the rectangle, as a fraction of its size, that is
            // placed at location and that the rectangle turns around. The angle below comes in
            // degrees and is multiplied by π/180.
            float w = size.Width;
            float h = size.Height;

            //in matrices, angles are in radians
            float fAngle = (float)(0.017453292519943295337989151981842 * angle);

            Vector2 locationVector = new Vector2(location.X, location.Y);

            int cornerCount = 4;
            Vector2[] aCornerPoints = new Vector2[cornerCount];

            // Corner offsets relative to the anchor. Example: size 10x4 with anchor (0.5,0.5)
            // gives corners from (-5,-2) to (5,2).
            aCornerPoints[0].X = -anchor.X * w;
            aCornerPoints[0].Y = -anchor.Y * h;
            aCornerPoints[1].X = (1 - anchor.X) * w;
            aCornerPoints[1].Y = -anchor.Y * h;
            aCornerPoints[2].X = (1 - anchor.X) * w;
            aCornerPoints[2].Y = (1 - anchor.Y) * h;
            aCornerPoints[3].X = -anchor.X * w;
            aCornerPoints[3].Y = (1 - anchor.Y) * h;

            //matrix multiplication order is important
            Matrix3x2 matTransform = Matrix3x2.Rotation(-fAngle) * Matrix3x2.Translation(locationVector.X, locationVector.Y);

            // The rotation is applied before the translation, so the turn happens about the anchor
            // and only then moves to location. The angle is negated, as in the triangulators.
            Vector2[] aTransformedPoints = new Vector2[cornerCount];
            for (int i = 0; i < cornerCount; ++i)
            {
                Matrix3x2.TransformPoint(ref matTransform, ref aCornerPoints[i], out aTransformedPoints[i]);
            }

            // The start values sit at the opposite ends of the float range, so the first corner
            // replaces all four.
            float xMin = float.MaxValue;
            float xMax = float.MinValue;
            float yMin = float.MaxValue;
            float yMax = float.MinValue;

            for (int i = 0; i < cornerCount; ++i)
            {
                if (aTransformedPoints[i].X < xMin)
                {
                    xMin = aTransformedPoints[i].X;
                }
                if (aTransformedPoints[i].X > xMax)
                {
                    xMax = aTransformedPoints[i].X;
                }
                if (aTransformedPoints[i].Y < yMin)
                {
                    yMin = aTransformedPoints[i].Y;
                }
                if (aTransformedPoints[i].Y > yMax)
                {
                    yMax = aTransformedPoints[i].Y;
                }
            }

            // The result is the axis-aligned box around the turned corners as left, top, width and
            // height. In the example, at angle 0 with location (100,50), it is (95, 48, 10, 4).
            return new ElvaRo.RenderingDefinitions.RectangleRD(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        #region RemoveSubsequentDuplicatePoints

        /// <summary>
        /// Removes successive duplicate points from custom coordinates.
        /// </summary>
        /// <param name="points">The array of source custom coordinates.</param>
        /// <returns>Reduced array of coordinates.</returns>
        public virtual ElvaRo.RenderingDefinitions.PointFloat[] RemoveSubsequentDuplicatePoints(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            // Forwards to the static version.
            return RemoveSubsequentDuplicatePointsInner(points);
        }
        /// <summary>
        /// Removes successive duplicate points from custom coordinates.
        /// </summary>
        /// <param name="points">The array of source custom coordinates.</param>
        /// <returns>Reduced array of coordinates.</returns>
        public static ElvaRo.RenderingDefinitions.PointFloat[] RemoveSubsequentDuplicatePointsInner(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            if (points == null) return null;
            // Arrays with fewer than two points are returned as the same instance, not a copy.
            if (points.Length < 2) return points;

            int n = points.Length;
            ElvaRo.RenderingDefinitions.PointFloat[] reducedPoints = new ElvaRo.RenderingDefinitions.PointFloat[n];
            ElvaRo.RenderingDefinitions.PointFloat p = new ElvaRo.RenderingDefinitions.PointFloat();
            // A point is kept only if it lies at least d = 1 away from the last kept point in X or
            // in Y.
            float d = 1;
            int k = 0;
            p = points[0];
            reducedPoints[k++] = p;
            for (int i = 1; i < n; ++i)
            {
                // The comparison is with the last kept point, not with the neighbour before it.
                // Example: (0,0), (0.5,0), (1,0) keeps (0,0), drops (0.5,0) and keeps (1,0). The
                // first point is always kept.
                if (points[i].X <= p.X - d || points[i].X >= p.X + d || points[i].Y <= p.Y - d || points[i].Y >= p.Y + d)
                {
                    p = points[i];
                    reducedPoints[k++] = p;
                }
            }
            // The array is trimmed to the kept count. If nothing was removed, the result is still
            // a new array with the same contents.
            if (k < n) Array.Resize(ref reducedPoints, k);
            return reducedPoints;
        }

        #endregion

        #region FastLine

        internal static ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo CalcPolyLineStyleDrawDataInfo(float width, ElvaRo.RenderingDefinitions.LinePattern linePattern, int patternScale, ElvaRo.RenderingDefinitions.LineAntialias aa, ElvaRo.RenderingDefinitions.LineJointMitering joinMitering)
        {
            ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo lineST = new ElvaRo.RenderingDefinitions.LineStyleDrawDataInfo();

            // A solid line of width exactly 1 needs one primitive per segment and nothing at the
            // joints.
            if (width == 1 && linePattern == ElvaRo.RenderingDefinitions.LinePattern.Solid)
            {
                lineST.PrimitiveCountForLine = 1;
                lineST.PrimitiveCountForJoint = 0;
            }
            else if (linePattern == ElvaRo.RenderingDefinitions.LinePattern.Solid)
            {
                // Wider solid lines use six per segment. The joint count depends on the mitering
                // mode, and any mode other than the two below leaves it as the new object holds
                // it.
                lineST.PrimitiveCountForLine = 6;
                if (joinMitering == ElvaRo.RenderingDefinitions.LineJointMitering.Rounded)
                {
                    // The number of fan slices is 4 + 2 * floor(sqrt(2 * width)), with three per
                    // slice. Example: width 8 gives sqrt(16) = 4, so 12 slices and 36. Width 5
                    // gives floor(3.16) = 3, so 10 slices and 30.
                    int iSubdjoint = 4 + 2 * (int)Math.Sqrt(width + width);

                    lineST.PrimitiveCountForJoint = iSubdjoint * 3;

                }
                else if (joinMitering == ElvaRo.RenderingDefinitions.LineJointMitering.Mitered)
                {
                    // A mitered joint counts three.
                    lineST.PrimitiveCountForJoint = 3;
                }
            }
            else
            {
                // Every non-solid pattern falls back to one primitive per segment and none at the
                // joints, whatever the width.
                lineST.PrimitiveCountForLine = 1;
                lineST.PrimitiveCountForJoint = 0;
            }

            return lineST;
        }

        #endregion

        /// <summary>
        /// Updates texture from stream
        /// </summary>
        public virtual void UpdateTextureFromStream(int texture, Stream stream)
        {
            // The texture argument is a handle looked up in m_TextureUVContainer. The stream's
            // content is then handed to that item.
            m_TextureUVContainer.GetItem(texture).UpdateFromStream(stream);
        }

        public virtual void MakeInstancedPointDrawData3D(ref DrawData dd, ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] aCoords, object m_mesh, ElvaRo.RenderingDefinitions.ColorRD color, bool dataBreakingEnabled, bool dataBreakIsNaN)
        {
            // The caller's dd is passed by reference to DrawData.DisposeAndNull, so the caller's
            // variable is whatever that call leaves in it.
            DrawData.DisposeAndNull(ref dd);

        }
    }
}
