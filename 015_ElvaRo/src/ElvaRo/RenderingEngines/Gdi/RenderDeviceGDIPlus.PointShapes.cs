/*
 * Builds a DrawDataGdi batch for a list of chart point markers: it decides the draw type and fills
 * it with vertices and per-vertex colors for every center coordinate. The style's colors come
 * first, and optional per-point ARGB ints replace the one color slot named by colorTarget.
 * Circles, rectangles and triangles are built here; the rectangle and triangle outlines are laid
 * out by hand around each center. Cross, cross-aim and flag shapes are triangulated by
 * RenderingEngine.Tools and then turned into a triangle list. The hollow cursor shapes are written
 * into drawData by helper methods, and bitmap markers become a texture.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Drawing;
using System.Diagnostics;
using SharpDX;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using System.Threading.Tasks;
using ElvaRo.Common.InternalExtensions;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using ChartPointFloat = ElvaRo.WPF.Charting.PointFloat;
using Shape = ElvaRo.WPF.Charting.Shape;

namespace ElvaRo.RenderingEngines.Gdi
{
    // Uses System.Drawing classes to draw on surface of a bitmap.
    internal partial class RenderDeviceGDIPlus : IDisposable
    {
        /// <summary>
        /// Returns a new batch that holds one marker per entry of aCenterCoords, shaped and sized
        /// by pointStyle. Per-point arrays are read at the center's index, so when colorInts is
        /// used it is expected to have at least one entry per center.
        /// </summary>
        internal DrawDataGdi MakeShapeListDrawData(PointFloat[] aCenterCoords, MarkerSymbolData pointStyle, PointColoringTarget colorTarget = PointColoringTarget.Off, int[] colorInts = null)
        {
            // Starts as a plain point list; each shape branch below changes m_ddType when it emits
            // rectangles, polygons, triangles or a texture.
            DrawDataGdi drawData = new DrawDataGdi(DrawDataGdi.DDType.Points);
            // The initial brush uses the style's first color; the fallback branch may replace it
            // further down.
            drawData.m_brush = new SolidBrush(pointStyle.m_color1.ToWinFormsColor());

            // Working color sources, one per style color slot. At most one of them is swapped for
            // the per-point array below, and the others keep the style's values.
            SingleItemArrayConverter<ColorRD> aColors = pointStyle.m_color1;
            SingleItemArrayConverter<ColorRD> aColors2 = pointStyle.m_color2;
            SingleItemArrayConverter<ColorRD> aColors3 = pointStyle.m_color3;
            SingleItemArrayConverter<ColorRD> aColorsBorder = pointStyle.m_colorBorder;
            bool termCountAdjusted = false;           
            // Per-point coloring needs all three conditions: a target that is not Off, a non-null
            // array and at least one entry. Any other combination leaves every slot on the style
            // colors.
            bool isColorspecified = (colorTarget != PointColoringTarget.Off) && colorInts != null && colorInts.Length > 0 ? true : false;

            if (isColorspecified)
            {
                ColorRD[] colors = new ColorRD[colorInts.Length];
                // Each index is written by exactly one iteration, so the ARGB-to-ColorRD
                // conversion can run in parallel without locking.
                Parallel.For(0, colorInts.Length, SM.DefaultParallelOptions, (i) => colors[i] = ColorRD.FromArgb(colorInts[i]));
                // Only the slot named by colorTarget is replaced; a target outside these four
                // cases leaves all slots unchanged.
                switch (colorTarget)
                {
                    case PointColoringTarget.Color1:
                        aColors = colors;
                        break;
                    case PointColoringTarget.Color2:
                        aColors2 = colors;
                        break;
                    case PointColoringTarget.Color3:
                        aColors3 = colors;
                        break;
                    case PointColoringTarget.BorderColor:
                        aColorsBorder = colors;
                        break;
                    default:
                        break;
                }
            }

            // Circles without a border are sent as sized points. Circles with a border are
            // tessellated once around the origin, and that template is then translated to every
            // center.
            if (pointStyle.m_enumShape == Shape.Circle)
            {
                float borderWidth = (float)pointStyle.m_dBorderWidth;

                // A zero or negative border width means no outline, so the renderer gets only the
                // point size and one fill color per center.
                if (borderWidth <= 0)
                {
                    drawData.m_fPointWidth = (float)pointStyle.m_dWidth;
                    drawData.m_fPointHeight = (float)pointStyle.m_dHeight;
                    drawData.AddPoints(aCenterCoords, aColors);
                }
                else
                {
                    // Once a border is drawn, both the fill and the ring are sent as triangles so
                    // that they can take separate colors.
                    drawData.m_ddType = DrawDataGdi.DDType.TriangleList;

                    // The border ring is triangulated around (0,0) with the first fill color. Its
                    // edge vectors come back through borderTriangleVectors and feed the fill
                    // triangulation on the next line, so the two calls must run in this order.
                    PointFloat[] triangulatedSectorPoints = RenderingEngine.Tools.TriangulateSector(new PointFloat[1] { new PointFloat(0, 0) }, (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, aColors[0].ToArgb(), borderWidth, out Vector2[] borderTriangleVectors);

                    // Fill triangles for the same origin-centered circle, built against the border
                    // vectors so that the fill lines up with the inside of the ring.
                    PointFloatColored[] triangulatedFillSets = RenderingEngine.Tools.TriangulateCircleList(new PointFloat[1] { new PointFloat(0, 0) }, (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, pointStyle.m_color1.ToArgb(), pointStyle.m_color2.ToArgb(), borderWidth, (RenderingDefinitions.GradientFillPoint)pointStyle.m_enumGradientFill, borderTriangleVectors);
                    // Each center gets a copy of the fill vertices followed by the ring vertices.
                    // With F fill and S ring vertices and N centers, center i occupies the slots
                    // from i*(F+S) up to (i+1)*(F+S).
                    PointFloat[] points = new PointFloat[(triangulatedSectorPoints.Length + triangulatedFillSets.Length) * aCenterCoords.Length];
                    ColorRD[] aDrawColorBuffer = new ColorRD[points.Length];

                    // j is the write cursor into points and aDrawColorBuffer and runs across all
                    // centers.
                    int j = 0;
                    for (int i = 0; i < aCenterCoords.Length; i++)
                    {
                        for (int k = 0; k < triangulatedFillSets.Length; k++)
                        {
                            points[j].X = triangulatedFillSets[k].X + aCenterCoords[i].X;
                            points[j].Y = triangulatedFillSets[k].Y + aCenterCoords[i].Y;
                            // Fill vertices are colored per center from aColors; the colors
                            // carried by the template's own vertices are not used here.
                            aDrawColorBuffer[j] = aColors[i];
                            j++;
                        }
                        for (int k = 0; k < triangulatedSectorPoints.Length; k++)
                        {
                            points[j].X = triangulatedSectorPoints[k].X + aCenterCoords[i].X;
                            points[j].Y = triangulatedSectorPoints[k].Y + aCenterCoords[i].Y;
                            // Ring vertices take the border color of the same center.
                            aDrawColorBuffer[j] = aColorsBorder[i];
                            j++;
                        }
                    }
                    drawData.AddPoints(points, aDrawColorBuffer);
                }
            }
            else if (pointStyle.m_enumShape == Shape.Rectangle)
            {
                // The angle is reduced modulo 360, so 360 or 720 count as unrotated and can use
                // the cheaper axis-aligned rectangle path. -360 gives -0, which also compares
                // equal to 0.
                double angle = pointStyle.m_dAngle % (360.0);
                if (angle == 0)
                {
                    // Every rectangle, fill or border strip, is added as a pair of opposite
                    // corners: left-top, then right-bottom.
                    drawData.m_ddType = DrawDataGdi.DDType.RectList;

                    int nCount = aCenterCoords.Length;
                    // Half extents of the fill. The border is added outside them, so the whole
                    // marker is the fill size plus twice the border width.
                    float floatHW = (float)(pointStyle.m_dWidth / 2);
                    float floatHH = (float)(pointStyle.m_dHeight / 2);

                    // The border width is truncated to whole pixels, so a width of 0.7 becomes 0
                    // and draws no border.
                    int borderWidth = (int)pointStyle.m_dBorderWidth;

                    for (int i = 0; i < nCount; i++)
                    {
                        // Outer box snapped to integers. For example, center (10,20), width 6,
                        // height 4 and border 2 give left 5 and top 16.
                        int leftint = (int)(aCenterCoords[i].X - floatHW - borderWidth);
                        int topint = (int)(aCenterCoords[i].Y - floatHH - borderWidth);
                        // Right and bottom are taken from the truncated left and top, not from the
                        // center, so the outer size stays exactly the fill plus both borders. In
                        // the example above that gives right 15, bottom 24, dwidth 10 and dheight
                        // 8.
                        int rightint = (int)(leftint + floatHW * 2 + borderWidth * 2);
                        int bottomint = (int)(topint + floatHH * 2 + borderWidth * 2);
                        int dwidth = rightint - leftint;
                        int dheight = bottomint - topint;

                        // The fill is the outer box shrunk by the border on every side. In the
                        // example above that is X 7, Y 18, width 6, height 4.
                        RectangleRD rectRD = new RectangleRD(leftint + borderWidth, topint + borderWidth, rightint - leftint - borderWidth * 2, bottomint - topint - borderWidth * 2);

                        PointFloat[] points = new PointFloat[] {  new PointFloat(rectRD.Left, rectRD.Top),
                                                            new PointFloat(rectRD.Right, rectRD.Bottom) };

                        ColorRD[] colors = new ColorRD[]
                        {
                        aColors[i], aColors[i]
                        };

                        // The fill rectangle is added first so that the four border strips that
                        // follow sit around it without overlapping it.
                        drawData.AddPoints(points, colors);

                        // The four strips reuse the colors array, now set to the border color. Top
                        // and bottom span the full outer width, and the side strips fill only the
                        // height between them, so the corners are not covered twice.
                        if (0 < borderWidth)
                        {
                            colors[0] = aColorsBorder[i];
                            colors[1] = aColorsBorder[i];

                            // Top
                            rectRD.X = leftint;
                            // Top strip. In the example above it is X 5, Y 16, width 10, height 2.
                            rectRD.Y = topint;
                            rectRD.Width = dwidth;
                            rectRD.Height = borderWidth;

                            points = new PointFloat[] { new PointFloat(rectRD.Left, rectRD.Top),
                                                        new PointFloat(rectRD.Right, rectRD.Bottom) };
                            drawData.AddPoints(points, colors);

                            // Right
                            rectRD.X = rightint - borderWidth;
                            // Right strip, between the top and bottom strips. In the example above
                            // it is X 13, Y 18, width 2, height 4.
                            rectRD.Y = topint + borderWidth;
                            rectRD.Width = borderWidth;
                            rectRD.Height = dheight - borderWidth * 2;

                            points = new PointFloat[] { new PointFloat(rectRD.Left, rectRD.Top),
                                                        new PointFloat(rectRD.Right, rectRD.Bottom) };
                            drawData.AddPoints(points, colors);

                            // Bottom
                            rectRD.X = leftint;
                            // Bottom strip. In the example above it is X 5, Y 22, width 10, height
                            // 2.
                            rectRD.Y = bottomint - borderWidth;
                            rectRD.Width = dwidth;
                            rectRD.Height = borderWidth;

                            points = new PointFloat[] { new PointFloat(rectRD.Left, rectRD.Top),
                                                        new PointFloat(rectRD.Right, rectRD.Bottom) };
                            drawData.AddPoints(points, colors);

                            // Left
                            rectRD.X = leftint;
                            // Left strip. In the example above it is X 5, Y 18, width 2, height 4.
                            rectRD.Y = topint + borderWidth;
                            rectRD.Width = borderWidth;
                            rectRD.Height = dheight - borderWidth * 2;

                            points = new PointFloat[] { new PointFloat(rectRD.Left, rectRD.Top),
                                                        new PointFloat(rectRD.Right, rectRD.Bottom) };
                            drawData.AddPoints(points, colors);
                        } // if borderwidth > 0
                    } // for nCount
                } // if angle is flat
                // if angle has a rotation
                else
                {
                    // Rotated rectangles are sent as quadrilaterals, four vertices each: one for
                    // the fill and four border bands per marker.
                    drawData.m_ddType = DrawDataGdi.DDType.PolygonListFixed;

                    int nCount = aCenterCoords.Length;
                    float hw = (float)(pointStyle.m_dWidth / 2);
                    float hh = (float)(pointStyle.m_dHeight / 2);
                    float border_width = (float)pointStyle.m_dBorderWidth;
                    // The angle is negated before rotating, and the vertex offsets are rotated
                    // once here and then shifted to every center.
                    double angleRad = MathRoutines.DegreesAsRadians(-pointStyle.m_dAngle);
                    // Entries 0 to 3 are the fill corners (-,-), (+,-), (+,+), (-,+). Entries 4 to
                    // 7 are the same corners pushed out by the border. Entries 8 to 11 sit on the
                    // outer sides at the fill's top or bottom y, and they split the border into
                    // bands that do not overlap.
                    ChartPointFloat[] pointsf = new ChartPointFloat[12]   {   MathRoutines.Rotate(new ChartPointFloat(-hw, -hh), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat( hw, -hh), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat( hw,  hh), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat(-hw,  hh), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat(-hw-border_width,-hh-border_width), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat( hw+border_width,-hh-border_width), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat( hw+border_width, hh+border_width), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat(-hw-border_width, hh+border_width), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat(-hw-border_width,-hh), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat( hw+border_width,-hh), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat( hw+border_width, hh), angleRad),
                                                                    MathRoutines.Rotate(new ChartPointFloat(-hw-border_width, hh), angleRad)};

                    // Sixteen slots hold the four border bands of one marker. The array is
                    // refilled for each center.
                    PointFloat[] points = new PointFloat[16];
                    ColorRD[] aDrawColorBuffer = new ColorRD[points.Length];
                    ColorRD[] colors = new ColorRD[4];
                    // Tells the renderer to cut the point stream into polygons of four vertices
                    // each.
                    drawData.m_iFixedPolygonPointCountPerPolygon = 4;

                    // Inner
                    PointFloat[] polygonInner = new PointFloat[4];

                    int indLTInner = 0;
                    int indRTInner = 1;
                    int indLBInner = 2;
                    int indRBInner = 3;

                    // Outer
                    int indLTOuter = 4;
                    int indRTOuter = 5;
                    int indLBOuter = 6;
                    int indRBOuter = 7;
                    int indLTOpX = 8;
                    int indRTOpY = 9;
                    int indRBOpX = 10;
                    int indLBOpY = 11;

                    for (int i = 0; i < nCount; i++)
                    {
                        // Colors are refreshed for every center only when per-point colors are
                        // given. Otherwise they are set once from index 0 and reused for all later
                        // centers.
                        if (isColorspecified || i == 0)
                        {
                            colors = new ColorRD[4] { aColors[i], aColors[i], aColors[i], aColors[i] };
                            for (int j = 0; j < aDrawColorBuffer.Length; j++)
                            {
                                aDrawColorBuffer[j] = aColorsBorder[i];
                            }
                        }

                        // Fill corners for this center are the rotated offsets 0 to 3 shifted by
                        // the center.
                        for (int j = 0; j < 4; j++)
                        {
                            polygonInner[j].X = aCenterCoords[i].X + pointsf[j].X;
                            polygonInner[j].Y = aCenterCoords[i].Y + pointsf[j].Y;
                        }
                        // Without a border, the fill quad is added with no color array.
                        if (border_width <= 0)
                        {
                            drawData.AddPoints(polygonInner);
                        }
                        else
                        {
                            // With a border, the fill quad goes first and the four bands follow
                            // it, all in the border color.
                            drawData.AddPoints(polygonInner, colors);
                            // Top band: both outer top corners, then the outer sides at the fill's
                            // top y. It spans the full outer width.
                            points[0].X = aCenterCoords[i].X + pointsf[indLTOuter].X;
                            points[0].Y = aCenterCoords[i].Y + pointsf[indLTOuter].Y;
                            points[1].X = aCenterCoords[i].X + pointsf[indRTOuter].X;
                            points[1].Y = aCenterCoords[i].Y + pointsf[indRTOuter].Y;
                            points[2].X = aCenterCoords[i].X + pointsf[indRTOpY].X;
                            points[2].Y = aCenterCoords[i].Y + pointsf[indRTOpY].Y;
                            points[3].X = aCenterCoords[i].X + pointsf[indLTOpX].X;
                            points[3].Y = aCenterCoords[i].Y + pointsf[indLTOpX].Y;

                            // Right band: fill right-top, outer right side at the fill's top,
                            // outer right side at the fill's bottom, then fill right-bottom.
                            points[4].X = aCenterCoords[i].X + pointsf[indRTInner].X;
                            points[4].Y = aCenterCoords[i].Y + pointsf[indRTInner].Y;
                            points[5].X = aCenterCoords[i].X + pointsf[indRTOpY].X;
                            points[5].Y = aCenterCoords[i].Y + pointsf[indRTOpY].Y;
                            points[6].X = aCenterCoords[i].X + pointsf[indRBOpX].X;
                            points[6].Y = aCenterCoords[i].Y + pointsf[indRBOpX].Y;
                            points[7].X = aCenterCoords[i].X + pointsf[indLBInner].X;
                            points[7].Y = aCenterCoords[i].Y + pointsf[indLBInner].Y;

                            // Bottom band: the outer sides at the fill's bottom y, then both outer
                            // bottom corners.
                            points[8].X = aCenterCoords[i].X + pointsf[indLBOpY].X;
                            points[8].Y = aCenterCoords[i].Y + pointsf[indLBOpY].Y;
                            points[9].X = aCenterCoords[i].X + pointsf[indRBOpX].X;
                            points[9].Y = aCenterCoords[i].Y + pointsf[indRBOpX].Y;
                            points[10].X = aCenterCoords[i].X + pointsf[indLBOuter].X;
                            points[10].Y = aCenterCoords[i].Y + pointsf[indLBOuter].Y;
                            points[11].X = aCenterCoords[i].X + pointsf[indRBOuter].X;
                            points[11].Y = aCenterCoords[i].Y + pointsf[indRBOuter].Y;

                            // Left band: outer left side at the fill's top, fill left-top, fill
                            // left-bottom, outer left side at the fill's bottom.
                            points[12].X = aCenterCoords[i].X + pointsf[indLTOpX].X;
                            points[12].Y = aCenterCoords[i].Y + pointsf[indLTOpX].Y;
                            points[13].X = aCenterCoords[i].X + pointsf[indLTInner].X;
                            points[13].Y = aCenterCoords[i].Y + pointsf[indLTInner].Y;
                            points[14].X = aCenterCoords[i].X + pointsf[indRBInner].X;
                            points[14].Y = aCenterCoords[i].Y + pointsf[indRBInner].Y;
                            points[15].X = aCenterCoords[i].X + pointsf[indLBOpY].X;
                            points[15].Y = aCenterCoords[i].Y + pointsf[indLBOpY].Y;

                            drawData.AddPoints(points, aDrawColorBuffer);
                        } // else border_width > 0
                    } // for nCount
                } // else
            }
            else if (pointStyle.m_enumShape == Shape.Triangle)
            {
                // Triangles, with or without a border, are sent as a flat list where every three
                // vertices form one triangle.
                drawData.m_ddType = DrawDataGdi.DDType.TriangleList;

                int nCount = aCenterCoords.Length;

                // With no border, the triangle is built from the half width and half height and
                // fits the box of the given width and height.
                if (pointStyle.m_dBorderWidth <= 0)
                {
                    float hw = (float)(pointStyle.m_dWidth / 2);
                    float hh = (float)(pointStyle.m_dHeight / 2);

                    // The angle is negated, as it is for rectangles.
                    double angleRad = MathRoutines.DegreesAsRadians(-pointStyle.m_dAngle);


                    // The base corners sit at (-hw, hh) and (hw, hh), and the apex at (0, -hh).
                    // For width 10 and height 8 with no rotation, that gives (-5,4), (0,-4) and
                    // (5,4) relative to the center.
                    ChartPointFloat ptf1 = MathRoutines.Rotate(new ChartPointFloat(-hw, hh), angleRad);
                    ChartPointFloat ptf2 = MathRoutines.Rotate(new ChartPointFloat(0, -hh), angleRad);
                    ChartPointFloat ptf3 = MathRoutines.Rotate(new ChartPointFloat(hw, hh), angleRad);

                    for (int i = 0; i < nCount; i++)
                    {
                        PointFloat[] points = new PointFloat[]
                        {
                            new PointFloat(aCenterCoords[i].X + ptf1.X, aCenterCoords[i].Y + ptf1.Y),
                            new PointFloat(aCenterCoords[i].X + ptf2.X, aCenterCoords[i].Y + ptf2.Y),
                            new PointFloat(aCenterCoords[i].X + ptf3.X, aCenterCoords[i].Y + ptf3.Y)
                        };
                        ColorRD[] colors = new ColorRD[]
                        {
                            aColors[i], aColors[i], aColors[i]
                        };
                        drawData.AddPoints(points, colors);
                    }
                }
                else
                {
                    // With a border, the triangle is built from three directions 120 degrees apart
                    // and scaled into an inner triangle and an outer one; the ring between them
                    // becomes the border.
                    const int triangleCount = 3;
                    Vector2 v2_0 = new Vector2(0, -1);
                    float border = (float)pointStyle.m_dBorderWidth;

                    // This fixed factor scales both triangles relative to the marker's width and
                    // height.
                    float coef = 0.63661975f;
                    Matrix matrixOuter = Matrix.Scaling((float)((pointStyle.m_dWidth + border * 2) * coef), (float)((pointStyle.m_dHeight + border * 2) * coef), 0);
                    Matrix matrixInner = Matrix.Scaling((float)(pointStyle.m_dWidth * coef), (float)(pointStyle.m_dHeight * coef), 0);
                    // Applied after scaling (matrixOuter * rotateMatrix), so the triangle is
                    // stretched first and then turned by the negated angle.
                    Matrix rotateMatrix = Matrix.RotationZ((float)(-pointStyle.m_dAngle * Math.PI / 180));
                    Vector2[] v0_outer = new Vector2[triangleCount];
                    Vector2[] v0_inner = new Vector2[triangleCount];
                    // The unit vector (0,-1) is turned by 120, 240 and 360 degrees, so v0_*[2]
                    // points along (0,-1) again. The inner and outer triangles share these
                    // directions and differ only in scale.
                    for (int i = 0; i < triangleCount; i++)
                    {
                        Matrix rt = Matrix.RotationZ((float)((i + 1) * 2 * Math.PI / triangleCount));
                        v0_outer[i] = Vector2.TransformCoordinate(v2_0, rt);
                        // The outer triangle is scaled by the width and height each plus twice the
                        // border.
                        v0_outer[i] = Vector2.TransformCoordinate(v0_outer[i], matrixOuter * rotateMatrix);
                        v0_inner[i] = Vector2.TransformCoordinate(v2_0, rt);
                        v0_inner[i] = Vector2.TransformCoordinate(v0_inner[i], matrixInner * rotateMatrix);
                    }

                    ColorRD[] colors = new ColorRD[triangleCount];
                    // Six border triangles of three vertices each fill the ring between the inner
                    // and outer triangles.
                    ColorRD[] aDrawColorBuffer = new ColorRD[triangleCount * 2 * 3];
                    PointFloat[] points = new PointFloat[triangleCount];
                    PointFloat[] pointsBorder = new PointFloat[triangleCount * 2 * 3];
                    for (int i = 0; i < nCount; i++)
                    {
                        // As for rotated rectangles, colors are refreshed for every center only
                        // with per-point colors; otherwise the colors of index 0 are reused.
                        if (isColorspecified || i == 0)
                        {
                            colors[0] = colors[1] = colors[2] = aColors[i];
                            for (int j = 0; j < aDrawColorBuffer.Length; j++) aDrawColorBuffer[j] = aColorsBorder[i];
                        }
                        // Inner triangle vertices for this center; they are the fill.
                        for (int j = 0; j < triangleCount; j++)
                        {
                            points[j].X = aCenterCoords[i].X + v0_inner[j].X;
                            points[j].Y = aCenterCoords[i].Y + v0_inner[j].Y;
                        }
                        if (border <= 0)
                        {
                            drawData.AddPoints(points);
                        }
                        else
                        {
                            // The fill triangle goes first, then the six ring triangles in the
                            // border color.
                            drawData.AddPoints(points, colors);

                            // The ring is covered with two triangles per side. Each pair joins two
                            // outer corners with the two matching inner corners, across vertex
                            // pairs 0 and 1, then 0 and 2, then 1 and 2.
                            pointsBorder[0].X = aCenterCoords[i].X + v0_outer[0].X;
                            pointsBorder[0].Y = aCenterCoords[i].Y + v0_outer[0].Y;
                            pointsBorder[1].X = aCenterCoords[i].X + v0_inner[1].X;
                            pointsBorder[1].Y = aCenterCoords[i].Y + v0_inner[1].Y;
                            pointsBorder[2].X = aCenterCoords[i].X + v0_inner[0].X;
                            pointsBorder[2].Y = aCenterCoords[i].Y + v0_inner[0].Y;
                            pointsBorder[3].X = aCenterCoords[i].X + v0_outer[0].X;
                            pointsBorder[3].Y = aCenterCoords[i].Y + v0_outer[0].Y;
                            pointsBorder[4].X = aCenterCoords[i].X + v0_outer[1].X;
                            pointsBorder[4].Y = aCenterCoords[i].Y + v0_outer[1].Y;
                            pointsBorder[5].X = aCenterCoords[i].X + v0_inner[1].X;
                            pointsBorder[5].Y = aCenterCoords[i].Y + v0_inner[1].Y;
                            pointsBorder[6].X = aCenterCoords[i].X + v0_outer[0].X;
                            pointsBorder[6].Y = aCenterCoords[i].Y + v0_outer[0].Y;
                            pointsBorder[7].X = aCenterCoords[i].X + v0_inner[0].X;
                            pointsBorder[7].Y = aCenterCoords[i].Y + v0_inner[0].Y;
                            pointsBorder[8].X = aCenterCoords[i].X + v0_inner[2].X;
                            pointsBorder[8].Y = aCenterCoords[i].Y + v0_inner[2].Y;

                            // The remaining triangles close the sides between vertices 0 and 2 and
                            // between vertices 1 and 2.
                            pointsBorder[9].X = aCenterCoords[i].X + v0_outer[0].X;
                            pointsBorder[9].Y = aCenterCoords[i].Y + v0_outer[0].Y;
                            pointsBorder[10].X = aCenterCoords[i].X + v0_inner[2].X;
                            pointsBorder[10].Y = aCenterCoords[i].Y + v0_inner[2].Y;
                            pointsBorder[11].X = aCenterCoords[i].X + v0_outer[2].X;
                            pointsBorder[11].Y = aCenterCoords[i].Y + v0_outer[2].Y;
                            pointsBorder[12].X = aCenterCoords[i].X + v0_inner[2].X;
                            pointsBorder[12].Y = aCenterCoords[i].Y + v0_inner[2].Y;
                            pointsBorder[13].X = aCenterCoords[i].X + v0_inner[1].X;
                            pointsBorder[13].Y = aCenterCoords[i].Y + v0_inner[1].Y;
                            pointsBorder[14].X = aCenterCoords[i].X + v0_outer[1].X;
                            pointsBorder[14].Y = aCenterCoords[i].Y + v0_outer[1].Y;
                            pointsBorder[15].X = aCenterCoords[i].X + v0_inner[2].X;
                            pointsBorder[15].Y = aCenterCoords[i].Y + v0_inner[2].Y;
                            pointsBorder[16].X = aCenterCoords[i].X + v0_outer[1].X;
                            pointsBorder[16].Y = aCenterCoords[i].Y + v0_outer[1].Y;
                            pointsBorder[17].X = aCenterCoords[i].X + v0_outer[2].X;
                            pointsBorder[17].Y = aCenterCoords[i].Y + v0_outer[2].Y;

                            // All 18 ring vertices for this center are added with the border color
                            // buffer.
                            drawData.AddPoints(pointsBorder, aDrawColorBuffer);

                        } // else border_width > 0
                    } // for nCount
                }
            }
            else
            {
                // With a single style color, the brush is rebuilt from it; with a per-point array
                // in slot 1, the brush stays as set at the top.
                if (!aColors.IsArray) drawData.m_brush = new SolidBrush(((ColorRD)aColors).ToWinFormsColor());
                PointFloatColored[] aPolygons = null;

                int nCount = aCenterCoords.Length;
                // Copy of the centers that is handed to the triangulation helpers.
                PointFloat[] points = new PointFloat[nCount];

                for (int i = 0; i < nCount; i++)
                {
                    points[i].X = aCenterCoords[i].X;
                    points[i].Y = aCenterCoords[i].Y;
                }

                // Plain ARGB versions of the four style colors, which the triangulation helpers
                // take as input.
                ArgbColorArray argbColors1 = pointStyle.m_color1.ToArgb();
                ArgbColorArray argbColors2 = pointStyle.m_color2.ToArgb();
                ArgbColorArray argbColors3 = pointStyle.m_color3.ToArgb();
                ArgbColorArray argbBorderColors = pointStyle.m_colorBorder.ToArgb();

                // Repeats the slot replacement from the top for the ARGB form, so the helpers see
                // the same per-point colors as the ColorRD slots.
                if (isColorspecified)
                {
                    switch (colorTarget)
                    {
                        case PointColoringTarget.Color1:
                            argbColors1 = colorInts;
                            break;
                        case PointColoringTarget.Color2:
                            argbColors2 = colorInts;
                            break;
                        case PointColoringTarget.Color3:
                            argbColors3 = colorInts;
                            break;
                        case PointColoringTarget.BorderColor:
                            argbBorderColors = colorInts;
                            break;
                        default:
                            break;
                    }
                }


                switch (pointStyle.m_enumShape)
                {
                    case Shape.Cross:

                        // Returns colored triangle vertices for every center; they are converted
                        // after the switch.
                        aPolygons = RenderingEngine.Tools.TriangulateCrossList(points,
                            (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle,
                            argbColors1, argbColors2, argbBorderColors, (float)pointStyle.m_dBorderWidth, (RenderingDefinitions.GradientFillPoint)pointStyle.m_enumGradientFill);
                        break;


                    case Shape.CrossAim:


                        aPolygons = RenderingEngine.Tools.TriangulateCrossAimList(points,
                            (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle,
                            argbColors1, argbColors2, argbBorderColors, (float)pointStyle.m_dBorderWidth, (RenderingDefinitions.GradientFillPoint)pointStyle.m_enumGradientFill);
                        break;


                    case Shape.Flag:
                    case Shape.FlagLightning:

                        // Both flag variants share one triangulation; the shape value is passed in
                        // so the helper can tell them apart, along with a third color and the body
                        // thickness.
                        aPolygons = RenderingEngine.Tools.TriangulateFlagList(points,
                                                                                (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle,
                                                                                argbColors1, argbColors2, argbColors3, argbBorderColors, (float)pointStyle.m_dBorderWidth,
                                                                                (float)pointStyle.m_dBodyThickness, (RenderingDefinitions.Shape)pointStyle.m_enumShape,
                                                                                (RenderingDefinitions.GradientFillPoint)pointStyle.m_enumGradientFill);
                        break;


                    case Shape.HollowBasicActive:
                        // The cursor builders write directly into drawData and leave aPolygons
                        // null. The flag marks that their vertex colors may need to be overwritten
                        // after the switch.
                        CreateBasicActiveCursor(aCenterCoords, pointStyle, drawData);
                        termCountAdjusted = true;
                        break;


                    case Shape.HollowBasic:
                        CreateBasicCursor(aCenterCoords, pointStyle, drawData);
                        termCountAdjusted = true;
                        break;


                    case Shape.HollowHarmonic:
                        CreateHarmonicCursor(aCenterCoords, pointStyle, drawData);
                        termCountAdjusted = true;
                        break;


                    case Shape.HollowActiveSideband:
                        CreateActiveSidebandCursor(aCenterCoords, pointStyle, drawData);
                        termCountAdjusted = true;
                        break;


                    case Shape.HollowSideband:
                        CreateSidebandCursor(aCenterCoords, pointStyle, drawData);
                        termCountAdjusted = true;
                        break;


                    case Shape.HollowTailedActive:
                        CreateTailedActiveCursor(aCenterCoords, pointStyle, drawData);
                        termCountAdjusted = true;
                        break;


                    case Shape.HollowTailed:
                        CreateTailedCursor(aCenterCoords, pointStyle, drawData);
                        termCountAdjusted = true;
                        break;


                    case Shape.Bitmap:
                        // A bitmap style without an image logs a warning through the chart, if one
                        // is attached, and returns the batch with no points added.
                        if (pointStyle.m_bitmapImage == null)
                        {
                            m_chart?.OnChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this,
                                    "Point style defines bitmap but no bitmap is provided", new StackTrace().ToString());
                            return drawData;
                        }

                        drawData.m_ddType = DrawDataGdi.DDType.Texture;

                        // The image is converted to 32-bit ARGB before it is stored; angle and
                        // size travel with the batch instead of being applied to the vertices.
                        drawData.m_bitmap = ElvaRo.WPF.Charting.ChartTools.ConvertImageToFormat32bppArgb((pointStyle.m_bitmapImage).ToBitmap());
                        drawData.m_fBitmapAngle = (float)pointStyle.m_dAngle;
                        drawData.m_fPointWidth = (float)pointStyle.m_dWidth;
                        drawData.m_fPointHeight = (float)pointStyle.m_dHeight;
                        // Only centers are added, and the renderer places the texture at each one.
                        drawData.AddPoints(aCenterCoords);
                        break;


                    // Any other shape falls back to sized points and returns early, which skips
                    // the stride recoloring and the triangle conversion below.
                    default:
                        drawData.m_ddType = DrawDataGdi.DDType.Points;
                        drawData.m_fPointWidth = (float)pointStyle.m_dWidth;
                        drawData.m_fPointHeight = (float)pointStyle.m_dHeight;
                        if (aColors.IsArray) drawData.AddPoints(aCenterCoords, aColors);
                        else drawData.AddPoints(aCenterCoords);
                        return drawData;
                }

                // Per-point colors reach the cursor shapes only when they target Color1.
                // SetColorsWitStaticStride receives the center count and the ARGB values that
                // replaced slot 1.
                if (drawData != null && 
                    termCountAdjusted && 
                    colorTarget == PointColoringTarget.Color1 && 
                    colorInts != null && 
                    colorInts.Length > 0) SetColorsWitStaticStride(ref drawData, nCount, argbColors1);

                // Only the cross, cross-aim and flag cases set aPolygons. Their colored vertices
                // are split into positions and ColorRD colors, and every three of them form one
                // triangle.
                if (aPolygons !=  null)
                {
                    drawData.m_ddType = DrawDataGdi.DDType.TriangleList;

                    int nPolyPoints = aPolygons.Length;
                    PointFloat[] polypts = new PointFloat[nPolyPoints];
                    ColorRD[] aPolyColors = new ColorRD[nPolyPoints];
                    for (int j = 0; j < nPolyPoints; j++)
                    {
                        polypts[j].X = aPolygons[j].X;
                        polypts[j].Y = aPolygons[j].Y;
                        // The vertex color already includes the per-point override that was handed
                        // to the triangulation helper.
                        aPolyColors[j] = ColorRD.FromArgb(aPolygons[j].Color);
                    }
                    drawData.AddPoints(polypts, aPolyColors);
                }
            }
            return drawData;
        }
    }
}
