/*
 * Builds vertex data for the engine's draw targets. It covers textured screen rectangles clipped
 * to the back-buffer margins, 2D lines as plain vertex lists or thick two-triangle quads, and
 * two-colour bar bodies. It also builds 3D lines, either as raw point or vertex arrays or as
 * merged per-segment meshes. Many builders create a new jjkjo or jjkjn, fill its vertex array and
 * primitive-type field, and return it directly or through a ref drawTarget. 2D results go into
 * mtqbi as raw arrays when mtqcv is true and otherwise through mtqjx into mtqao. Some 3D targets
 * are filled in steps: mudwf or mudwg allocates the arrays, then mudwh, mudwi or mudwj writes into
 * them at a caller-held index that each call advances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

using SharpDX;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

internal partial class jjkjr : RenderingEngineBase
{
    /// <summary>
    /// Builds a white textured rectangle as two triangles (six jjkkn vertices) in drawTarget,
    /// reusing the target when it is already a jjkjo and creating one otherwise. The corners x1..y2
    /// may come in either order. Texture coordinates are scaled by the texture's mttzr and mttzs
    /// sizes unless mttwj supplies them. Without fullMapping the rectangle is clipped to the back
    /// buffer minus its four margins, and the texture range is cut by the same fractions so the
    /// visible part keeps its place on the image.
    /// </summary>
    public override jjksk mudwb(ref jjksk drawTarget, int textureId, float x1, float x2, float y1, float y2, bool mirrorX, bool upright, bool fullMapping = false)
    {
        // The lookup result is cast with as, so an entry that is not a jjkjz gives null here.
        jjkjz texture = mttfk.mttqx(textureId) as jjkjz;

        jjkjo result = drawTarget as jjkjo;
        // A new target stores the id and texture and calls mttqw with 1 for the id. An existing
        // target only changes its texture binding when it already holds a texture and the id
        // differs.
        if (result == null)
        {
            result = new jjkjo(this);
            drawTarget = result;

            if (texture != null)
            {
                mttfk.mttqw(textureId, 1);
            }


            result.mtqah = textureId;
            result.mtqag = texture;

            // The id is written onto the texture object itself as well as onto the target.
            result.mtqag.mttqh = textureId;
        }
        else
        {
            // On an id change, mttqz is called for the old id before mttqw for the new one. The
            // same id, or a target whose mtqag is null, leaves the binding as it was.
            if (result.mtqag != null && result.mtqah != textureId)
            {
                mttfk.mttqz(result.mtqah);

                if (texture != null)
                {
                    mttfk.mttqw(textureId, 1);
                }


                result.mtqah = textureId;
                result.mtqag = texture;
            }
        }

        result.mtqam = jjkjp.mtqbw;
        // Six vertices make the triangles (x1,y1)-(x2,y1)-(x2,y2) and (x1,y1)-(x2,y2)-(x1,y2),
        // which share the diagonal from (x1,y1) to (x2,y2).
        jjkkn[] tempPolygonArray = new jjkkn[6];

        // Every vertex gets the same white colour value.
        int color = ColorRD.White.mtssf();

        // Coords
        float textureWidth = texture.mttzr;
        float textureHeight = texture.mttzs;

        float textureLeft = 0;
        float textureTop = 0;

        float textureRight = textureWidth;
        float textureBottom = textureHeight;

        // The spans and the min/max edges let the clipping below work whichever corner order the
        // caller passed.
        float diffX = Math.Abs(x2 - x1);
        float diffY = Math.Abs(y2 - y1);

        float drawTargetLeft = Math.Min(x1, x2);
        float drawTargetRight = Math.Max(x1, x2);
        float drawTargetTop = Math.Min(y1, y2);
        float drawTargetBottom = Math.Max(y1, y2);

        // These are the right and bottom clip edges in back-buffer units; for example, a width of
        // 800 with a right margin of 20 gives 780.
        float right = m_iBackBufferW - m_iMarginRight;
        float bottom = m_iBackBufferH - m_iMarginBottom;

        // fullMapping skips margin clipping. mttwj receives mirrorX and upright, fills all eight
        // texture coordinates, and may change x1..y2 through its ref parameters.
        if (fullMapping == true)
        {
            float textureLeftTop1 = 0, textureLeftTop2 = 0, tempTextureRight = 1, tempTextureBottom = 0, textureBottomLeft = 0, textureBottomRight = 1, textureRightBottom = 1, textureRightTop = 1;
            mttwj(ref x1, ref x2, ref y1, ref y2, mirrorX, upright, textureWidth, textureHeight, textureLeft, textureTop, drawTargetLeft, drawTargetRight, drawTargetTop, drawTargetBottom,
                out textureLeftTop1, out textureLeftTop2, out tempTextureRight, out tempTextureBottom, out textureBottomLeft, out textureBottomRight, out textureRightBottom, out textureRightTop);

            tempPolygonArray[0] = new jjkkn(x1, y1, 0, 1f, color, textureLeftTop1, textureLeftTop2);
            tempPolygonArray[1] = new jjkkn(x2, y1, 0, 1f, color, tempTextureRight, tempTextureBottom);
            tempPolygonArray[2] = new jjkkn(x2, y2, 0, 1f, color, textureRightBottom, textureRightTop);

            tempPolygonArray[3] = new jjkkn(x1, y1, 0, 1f, color, textureLeftTop1, textureLeftTop2);
            tempPolygonArray[4] = new jjkkn(x2, y2, 0, 1f, color, textureRightBottom, textureRightTop);
            tempPolygonArray[5] = new jjkkn(x1, y2, 0, 1f, color, textureBottomLeft, textureBottomRight);
        }
        else
        {
            // On a left overhang, the texture's left edge moves right by the fraction of the
            // rectangle hidden behind the margin. For example, left -10, margin 0, diffX 100 and
            // textureWidth 1 give textureLeft 0.1 and x1 0. This is float division, so a diffX of
            // 0 gives infinity rather than an exception.
            if (drawTargetLeft < m_iMarginLeft)
            {
                textureLeft = ((m_iMarginLeft - drawTargetLeft) / diffX) * textureWidth;
                x1 = m_iMarginLeft;
            }
            else
            {
                textureLeft = 0;
                x1 = drawTargetLeft;
            }

            // The top overhang follows the same rule, using diffY and textureHeight.
            if (drawTargetTop < m_iMarginTop)
            {
                textureTop = ((m_iMarginTop - drawTargetTop) / diffY) * textureHeight;
                y1 = m_iMarginTop;
            }
            else
            {
                textureTop = 0;
                y1 = drawTargetTop;
            }

            // From here on, textureWidth and textureHeight hold the right and bottom texture
            // coordinates, not sizes. Past the right edge the coordinate is measured from the
            // rectangle's left; for example, left 0, diffX 100, right edge 80 and width 1 give
            // 0.8.
            if (drawTargetRight < right)
            {
                textureWidth = textureRight;
                x2 = drawTargetRight;
            }
            else
            {
                textureWidth = ((right - drawTargetLeft) / diffX) * textureWidth;
                x2 = right;
            }

            // The bottom edge follows the same rule vertically, using bottom and diffY.
            if (drawTargetBottom < bottom)
            {
                textureHeight = textureBottom;
                y2 = drawTargetBottom;
            }
            else
            {
                textureHeight = ((bottom - drawTargetTop) / diffY) * textureHeight;
                y2 = bottom;
            }

            // Mirroring reflects both horizontal coordinates about textureRight. For example, 0.1
            // and 0.8 become 0.9 and 0.2, so the left vertices sample the right side.
            if (mirrorX == true)
            {
                textureLeft = textureRight - textureLeft;
                textureWidth = textureRight - textureWidth;
            }
            // When upright is false, both vertical coordinates are reflected about textureBottom
            // in the same way.
            if (upright == false)
            {
                textureTop = textureBottom - textureTop;
                textureHeight = textureBottom - textureHeight;
            }

            // After clipping, x2 can fall left of x1. For example, a rectangle starting at 120
            // with the right clip edge at 100 gives x1 120 and x2 100. The positions are swapped
            // and the two horizontal texture coordinates are exchanged in the vertices to match; y
            // has no such swap.
            if (x2 < x1)
            {
                float tempDraw;

                tempDraw = x1;
                x1 = x2;
                x2 = tempDraw;

                tempPolygonArray[0] = new jjkkn(x1, y1, 0, 1f, color, textureWidth, textureTop);
                tempPolygonArray[1] = new jjkkn(x2, y1, 0, 1f, color, textureLeft, textureTop);
                tempPolygonArray[2] = new jjkkn(x2, y2, 0, 1f, color, textureLeft, textureHeight);

                tempPolygonArray[3] = new jjkkn(x1, y1, 0, 1f, color, textureWidth, textureTop);
                tempPolygonArray[4] = new jjkkn(x2, y2, 0, 1f, color, textureLeft, textureHeight);
                tempPolygonArray[5] = new jjkkn(x1, y2, 0, 1f, color, textureWidth, textureHeight);
            }
            else
            {
                tempPolygonArray[0] = new jjkkn(x1, y1, 0, 1f, color, textureLeft, textureTop);
                tempPolygonArray[1] = new jjkkn(x2, y1, 0, 1f, color, textureWidth, textureTop);
                tempPolygonArray[2] = new jjkkn(x2, y2, 0, 1f, color, textureWidth, textureHeight);

                tempPolygonArray[3] = new jjkkn(x1, y1, 0, 1f, color, textureLeft, textureTop);
                tempPolygonArray[4] = new jjkkn(x2, y2, 0, 1f, color, textureWidth, textureHeight);
                tempPolygonArray[5] = new jjkkn(x1, y2, 0, 1f, color, textureLeft, textureHeight);
            }
        }

        // The new array replaces mtqbn as a whole; the target's previous vertices are not reused.
        result.mtqbn = tempPolygonArray;

        return result;
    }

    /// <summary>
    /// Builds a 2D line from points into drawTarget. Null or empty input disposes and clears the
    /// target. In mode mtsiy the vertices are built here: a width of exactly 1 gives one vertex per
    /// point with primitive mtqbp, and any other width gives two triangles per point pair from
    /// mtqhb with primitive mtqbt. Other modes go to mudwd with fixed extra arguments.
    /// </summary>
    public override void mudwc(ref jjksk drawTarget, PointFloat[] points, float[] angles, float lineWidth, jjkmw renderMode, int multisampling, jjkmx lineCap, int color)
    {
        if (points == null || points.Length < 1)
        {
            if (drawTarget != null)
            {
                drawTarget.Dispose();
                drawTarget = null;
            }
            return;
        }

        if (renderMode == jjkmw.mtsiy)
        {
            jjkjo result = new jjkjo(this);
            if (lineWidth == 1f)
            {
                result.mtqam = jjkjp.mtqbp;

                jjkjt[] lineVertexArray = mtqha(points, color);

                // mtqcv selects the storage: the raw array in mtqbi, or its mtqjx conversion in
                // mtqao. With a single point, mtqha returns null, and that null is what gets
                // stored.
                if (mtqcv == true)
                {
                    result.mtqbi = lineVertexArray;
                }
                else
                {
                    result.mtqao = mtqjx(lineVertexArray);
                }
            }
            else
            {
                result.mtqam = jjkjp.mtqbt;

                // No colour list is passed, so mtqhb gives every vertex color.
                jjkjt[] lineVertexArray = mtqhb(points, angles, lineWidth, renderMode, multisampling, lineCap, color, null);

                if (mtqcv == true)
                {
                    result.mtqbi = lineVertexArray;
                }
                else
                {
                    result.mtqao = mtqjx(lineVertexArray);
                }
            }

            // The old target is disposed only after the new one is complete, and then it is
            // replaced.
            if (drawTarget != null)
            {
                drawTarget.Dispose();
            }

            drawTarget = result;
            return;
        }

        mudwd(jjknk.mtsld, ref drawTarget, points, true, lineWidth, renderMode, multisampling, lineCap, color, jjkna.mtski, false, false, true);
    }

    /// <summary>
    /// Copies the points into one coloured vertex each. Fewer than two points returns null.
    /// </summary>
    private jjkjt[] mtqha(PointFloat[] points, int color)
    {
        if (points == null || points.Length < 2)
        {
            return null;
        }

        int length = points.Length;

        jjkjt[] lineRD = new jjkjt[length];

        lineRD[0].mtpzo = points[0].X;
        lineRD[0].mtpzp = points[0].Y;
        lineRD[0].mtpzj = color;

        for(int i=1; i<length; i++)
        {
            // A point at an odd index that equals the one before it is moved 1 unit in X, so a
            // zero-length pair such as (5,5),(5,5) becomes (5,5),(6,5). Equal points where the
            // second is at an even index are left unchanged.
            if(points[i] == points[i - 1] && i % 2 != 0)
            {
                lineRD[i].mtpzo = points[i].X + 1;
                lineRD[i].mtpzp = points[i].Y;
            }
            else
            {
                lineRD[i].mtpzo = points[i].X;
                lineRD[i].mtpzp = points[i].Y;
            }

            lineRD[i].mtpzj = color;
        }

        return lineRD;
    }

    /// <summary>
    /// Turns the point pairs (0,1), (2,3), ... into two-triangle quads with six vertices per pair.
    /// A trailing odd point is ignored; for example, five points give two quads and twelve
    /// vertices. angles is read once per pair, so it needs at least points.Length / 2 entries.
    /// Fewer than two points returns null.
    /// </summary>
    private jjkjt[] mtqhb(PointFloat[] points, float[] angles, float lineWidth, jjkmw renderMode, int multisampling, jjkmx lineCap, int color, int[] colors)
    {
        int lineSegmentNumber = points.Length;

        int mainColorInt = color;

        // A missing colour list, or one whose length differs from points, is replaced by one
        // holding color for every point.
        if (colors == null || colors.Length != points.Length)
        {
            colors = new int[lineSegmentNumber];
            for (int i = 0; i < lineSegmentNumber; i++)
            {
                colors[i] = mainColorInt;
            }
        }

        float lineWidthHalf = lineWidth / 2.0f;

        if (lineSegmentNumber < 2)
        {
            return null;
        }

        int rectangleAmount = lineSegmentNumber / 2;
        jjkjt[] lineVertexArray = new jjkjt[rectangleAmount * 6];
        PointFloat topRightVertex = new PointFloat();
        PointFloat topLeftVertex = new PointFloat();
        PointFloat bottomRightVertex = new PointFloat();
        PointFloat bottomLeftVertex = new PointFloat();
        int bottomLeftColor = 0;
        int topLeftColor = 0;

        int arrayCounter = 0;

        for (int i = 0; i < rectangleAmount; i++)
        {
            // Despite their names, these hold point indices 2i and 2i+1, the start and end of the
            // pair, and index both colors and points.
            bottomLeftColor = i * 2;
            topLeftColor = bottomLeftColor + 1;

            int bottomLeftColorInt = colors[bottomLeftColor];
            int bottomRightColorInt = colors[topLeftColor];

            // mttwm gives the four corners of the quad from the pair's angle, half the line width
            // and the two end points.
            mttwm(angles[i], lineWidthHalf, points[bottomLeftColor], points[topLeftColor],
                out topRightVertex, out topLeftVertex, out bottomRightVertex, out bottomLeftVertex);

            // For angles of exactly 0 or π with cap mtpzm, both bottom corners move 1 unit left in
            // X, unless bottomRight.X minus 1 already equals topRight.X. Angles of ±cfPI_Per2 are
            // never adjusted.
            if (angles[i] != cfPI_Per2 && angles[i] != -cfPI_Per2)
            {
                if (angles[i] == (float)Math.PI || angles[i] == 0)
                {
                    if (lineCap == jjkmx.mtpzm)
                    {
                        if (bottomRightVertex.X - 1 != topRightVertex.X)
                        {
                            bottomRightVertex.X -= 1;
                            bottomLeftVertex.X -= 1;
                        }
                    }
                }
            }

            //Triangle 1
            lineVertexArray[arrayCounter].mtpzo = topRightVertex.X;
            // Triangle 1 is topRight, bottomLeft, topLeft, and triangle 2 is topRight,
            // bottomRight, bottomLeft. topRight and topLeft take the start point's colour and the
            // bottom corners take the end point's.
            lineVertexArray[arrayCounter].mtpzp = topRightVertex.Y;
            lineVertexArray[arrayCounter].mtpzj = bottomLeftColorInt;
            arrayCounter++;
            lineVertexArray[arrayCounter].mtpzo = bottomLeftVertex.X;
            lineVertexArray[arrayCounter].mtpzp = bottomLeftVertex.Y;
            lineVertexArray[arrayCounter].mtpzj = bottomRightColorInt;
            arrayCounter++;
            lineVertexArray[arrayCounter].mtpzo = topLeftVertex.X;
            lineVertexArray[arrayCounter].mtpzp = topLeftVertex.Y;
            lineVertexArray[arrayCounter].mtpzj = bottomLeftColorInt;
            arrayCounter++;

            //Triangle 2
            lineVertexArray[arrayCounter].mtpzo = topRightVertex.X;
            lineVertexArray[arrayCounter].mtpzp = topRightVertex.Y;
            lineVertexArray[arrayCounter].mtpzj = bottomLeftColorInt;
            arrayCounter++;
            lineVertexArray[arrayCounter].mtpzo = bottomRightVertex.X;
            lineVertexArray[arrayCounter].mtpzp = bottomRightVertex.Y;
            lineVertexArray[arrayCounter].mtpzj = bottomRightColorInt;
            arrayCounter++;
            lineVertexArray[arrayCounter].mtpzo = bottomLeftVertex.X;
            lineVertexArray[arrayCounter].mtpzp = bottomLeftVertex.Y;
            lineVertexArray[arrayCounter].mtpzj = bottomRightColorInt;
            arrayCounter++;
        }

        return lineVertexArray;
    }

    /// <summary>
    /// Builds filled bar bodies by turning each bar's Range rectangle into two triangles, so n bars
    /// give 6n vertices with primitive mtqbt. CloseAboveOpen selects the up or down colour pair.
    /// Left-edge vertices take the first colour and right-edge vertices the second; a fill style of
    /// mtqhq copies the first into the second for a single-colour bar.
    /// </summary>
    public override jjksk mudwe(StockSeriesPointCoordinates[] bars, ColorRD upColor, ColorRD upColor2, ColorRD downColor, ColorRD downColor2, jjkmr upFillStyle, jjkmr downFillStyle)
    {
        jjkjo result = new jjkjo(this);

        // The cap, black colour, mode mtsiy, mtrvl 1 and width 1 are fixed here regardless of
        // input.
        result.mtqac = jjkmx.mtrbe;
        result.mtqad = System.Drawing.Color.Black;

        result.mtqab = jjkmw.mtsiy;
        result.mtrvl = 1;
        result.mtqaa = 1.0f;
        result.mtqam = jjkjp.mtqbt;

        int barAmount = bars.Length;

        jjkjt[] polygonArray = new jjkjt[barAmount * 2 * 3];

        int polygonCounter = 0;

        int color = 0;
        int color2 = 0;
        int upColorInt = upColor.mtssf();
        int upColor2Int = upColor2.mtssf();

        int downColorInt = downColor.mtssf();
        int downColor2Int = downColor2.mtssf();

        float left = 0f, top = 0f, width = 0f, height = 0f;

        for (int i = 0; i < barAmount; i++)
        {
            StockSeriesPointCoordinates bar = bars[i];

            if (bar.CloseAboveOpen == true)
            {
                color = upColorInt;
                color2 = upColor2Int;
                if (upFillStyle == jjkmr.mtqhq)
                {
                    color2 = color;
                }
            }
            else
            {
                color = downColorInt;
                color2 = downColor2Int;
                if (downFillStyle == jjkmr.mtqhq)
                {
                    color2 = color;
                }
            }

            RectangleRD barRange = bar.Range;
            left = barRange.X;
            top = barRange.Y;
            width = barRange.Width;
            height = barRange.Height;

            // The triangles are (left,top)-(right,top)-(left,bottom) and
            // (right,top)-(right,bottom)-(left,bottom).
            polygonArray[polygonCounter].mtpzo = left;
            polygonArray[polygonCounter].mtpzp = top;
            polygonArray[polygonCounter].mtpzj = color;
            polygonCounter++;

            polygonArray[polygonCounter].mtpzo = left + width;
            polygonArray[polygonCounter].mtpzp = top;
            polygonArray[polygonCounter].mtpzj = color2;
            polygonCounter++;

            polygonArray[polygonCounter].mtpzo = left;
            polygonArray[polygonCounter].mtpzp = top + height;
            polygonArray[polygonCounter].mtpzj = color;
            polygonCounter++;

            polygonArray[polygonCounter].mtpzo = left + width;
            polygonArray[polygonCounter].mtpzp = top;
            polygonArray[polygonCounter].mtpzj = color2;
            polygonCounter++;

            polygonArray[polygonCounter].mtpzo = left + width;
            polygonArray[polygonCounter].mtpzp = top + height;
            polygonArray[polygonCounter].mtpzj = color2;
            polygonCounter++;

            polygonArray[polygonCounter].mtpzo = left;
            polygonArray[polygonCounter].mtpzp = top + height;
            polygonArray[polygonCounter].mtpzj = color;
            polygonCounter++;
        }

        // The same mtqcv storage rule as the 2D line builders applies.
        if (mtqcv == true)
        {
            result.mtqbi = polygonArray;
        }
        else
        {
            result.mtqao = mtqjx(polygonArray);
        }

        return result;
    }

    /// <summary>
    /// Allocates three jjkjn targets of vertexCount entries each, with primitive mtqbt, and sets
    /// only their colours. mudwh and mudwi later write positions into this same mtqan array. With
    /// swapYZ, the y target gets zColor and the z target gets yColor.
    /// </summary>
    public override void mudwf(int xColor, int yColor, int zColor, int vertexCount, bool swapYZ, out jjksk xAxis, out jjksk yAxis, out jjksk zAxis)
    {
        jjkjn xResult = new jjkjn(this);
        jjkjn yResult = new jjkjn(this);
        jjkjn zResult = new jjkjn(this);

        xResult.mtqam = jjkmv.mtqbt;
        yResult.mtqam = jjkmv.mtqbt;
        zResult.mtqam = jjkmv.mtqbt;

        xResult.mtqan = new jjkke[vertexCount];
        yResult.mtqan = new jjkke[vertexCount];
        zResult.mtqan = new jjkke[vertexCount];

        for (int i = 0; i < vertexCount; i++)
        {
            xResult.mtqan[i].mtpzj = xColor;
            if (swapYZ == true)
            {
                yResult.mtqan[i].mtpzj = zColor;
                zResult.mtqan[i].mtpzj = yColor;
            }
            else
            {
                yResult.mtqan[i].mtpzj = yColor;
                zResult.mtqan[i].mtpzj = zColor;
            }
        }

        xAxis = xResult;
        yAxis = yResult;
        zAxis = zResult;
    }

    /// <summary>
    /// Allocates vertexCount empty vertices in mtqao with the given primitive type, releases any
    /// existing target through jjksk.mtsbk, and puts the new one in its place. mudwj then fills the
    /// vertices one at a time.
    /// </summary>
    public override void mudwg(int vertexCount, jjkmv primitiveType, ref jjksk drawTarget)
    {
        jjkjn tempD3d = new jjkjn(this);
        tempD3d.mtqao = new jjkka[vertexCount];

        tempD3d.mtqam = primitiveType;

        if (drawTarget != null)
        {
            jjksk.mtsbk(drawTarget);
        }

        drawTarget = tempD3d;
    }

    /// <summary>
    /// Writes one quad as six positions starting at index, split along the corner1–corner4 diagonal
    /// as (1,2,4) and (4,3,1), and advances index by six. drawTarget must be a jjkjn whose mtqan
    /// has six free entries from index, as from mudwf. mtqkc then runs over the whole array with
    /// flipNormals.
    /// </summary>
    public override void mudwh(ref jjksk drawTarget, ref int index, ref Vector3 corner1, ref Vector3 corner2, ref Vector3 corner3, ref Vector3 corner4, ref Vector3 viewPoint, bool flipNormals)
    {
        jjkjn result = drawTarget as jjkjn;

        result.mtqan[index++].mtpzl = corner1;
        result.mtqan[index++].mtpzl = corner2;
        result.mtqan[index++].mtpzl = corner4;

        result.mtqan[index++].mtpzl = corner4;
        result.mtqan[index++].mtpzl = corner3;
        result.mtqan[index++].mtpzl = corner1;

        mtqkc(result.mtqan, flipNormals);

        // mttvr takes element 0's mtpzm and the vector from viewPoint to element 0's position; if
        // the result is below PI_Per2Double, mtqkd is applied to the array. Element 0 is read
        // whichever quad was just written.
        if (mttvr(result.mtqan[0].mtpzm, result.mtqan[0].mtpzl - viewPoint) < PI_Per2Double)
        {
            mtqkd(result.mtqan);
        }
    }

    /// <summary>
    /// Works like mudwh but splits along the corner2–corner4 diagonal, as (1,4,2) and (2,4,3), then
    /// runs the same mtqkc call and viewPoint test.
    /// </summary>
    public override void mudwi(ref jjksk drawTarget, ref int index, ref Vector3 corner1, ref Vector3 corner2, ref Vector3 corner3, ref Vector3 corner4, ref Vector3 viewPoint, bool flipNormals)
    {
        jjkjn result = drawTarget as jjkjn;

        result.mtqan[index++].mtpzl = corner1;
        result.mtqan[index++].mtpzl = corner4;
        result.mtqan[index++].mtpzl = corner2;

        result.mtqan[index++].mtpzl = corner2;
        result.mtqan[index++].mtpzl = corner4;
        result.mtqan[index++].mtpzl = corner3;

        mtqkc(result.mtqan, flipNormals);

        if (mttvr(result.mtqan[0].mtpzm, result.mtqan[0].mtpzl - viewPoint) < PI_Per2Double)
        {
            mtqkd(result.mtqan);
        }
    }

    /// <summary>
    /// Writes one position and colour into mtqao at index and advances index by one. The target
    /// must be a jjkjn whose mtqao, such as one from mudwg, has room at index.
    /// </summary>
    public override void mudwj(ref jjksk drawTarget, ref int index, ref Vector3 position, int color)
    {
        jjkjn result = drawTarget as jjkjn;

        result.mtqao[index].mtpzl = position;
        result.mtqao[index++].mtpzj = color;
    }

    /// <summary>
    /// Wraps mudwl with a new jjkjn target and returns it.
    /// </summary>
    public override jjksk mudwk(Vector3[] points, bool isLineList, float lineWidth, jjkmy lineType, jjkmw renderMode, int multisampling, jjkmx lineCap, ColorRD color, jjkna drawLayer)
    {
        jjksk result = new jjkjn(this);

        mudwl(ref result, points, isLineList, lineWidth, lineType, renderMode, multisampling, lineCap, color, drawLayer);

        return result;
    }

    /// <summary>
    /// Builds a single-colour 3D line into drawTarget, reusing the target when it is a jjkjn. Null
    /// or empty points leave drawTarget untouched. isLineList and lineType pick the case: with a
    /// list, mtqbi gives mtqbr and any other type gives mtqbp; without a list, mtqbi gives mtqbs
    /// and any other type gives mtqbq.
    /// </summary>
    public override void mudwl(ref jjksk drawTarget, Vector3[] points, bool isLineList, float lineWidth, jjkmy lineType, jjkmw renderMode, int multisampling, jjkmx lineCap, ColorRD color, jjkna drawLayer)
    {
        if (points == null || points.Length < 1)
        {
            return;
        }

        jjkjn result = drawTarget as jjkjn;

        if (result == null)
        {
            result = new jjkjn(this);
        }

        int pointAmount = 0;

        pointAmount = points.Length;

        // The int from mtssf serves both as the vertex colour and, through FromArgb, as the
        // target's colour.
        int lineColor = color.mtssf();

        jjkmv primitiveType = jjkmv.mtqbq;

        if (isLineList == true)
        {
            if (lineType == jjkmy.mtqbi)
            {
                primitiveType = jjkmv.mtqbr;
            }
            else
            {
                primitiveType = jjkmv.mtqbp;
            }
        }
        else if (lineType == jjkmy.mtqbi)
        {
            primitiveType = jjkmv.mtqbs;
        }
        else
        {
            primitiveType = jjkmv.mtqbq;
        }

        result.mtqac = lineCap;
        result.mtqad = System.Drawing.Color.FromArgb(lineColor);
        // Both vertex slots are cleared first, so only the branch below decides which one holds
        // data.
        result.mtqao = null;
        result.mtqay = null;

        // In the mtqbr and mtqbs cases, a positive width keeps the raw points in mtqay with that
        // width. A zero or negative width switches to mtqbp or mtqbq vertices in mtqao with the
        // width negated; for example, -2 is stored as 2.
        if (primitiveType == jjkmv.mtqbr || primitiveType == jjkmv.mtqbs)
        {
            result.mtqab = renderMode;
            result.mtrvl = multisampling;

            if (0 < lineWidth)
            {
                result.mtqaa = lineWidth;
                result.mtqay = points;
                if (isLineList == true)
                {
                    result.mtqam = jjkmv.mtqbr;
                }
                else
                {
                    result.mtqam = jjkmv.mtqbs;
                }
            }
            else
            {
                if (isLineList == true)
                {
                    result.mtqam = jjkmv.mtqbp;
                }
                else
                {
                    result.mtqam = jjkmv.mtqbq;
                }
                result.mtqaa = -lineWidth;

                result.mtqao = new jjkka[pointAmount];
                for (int i = 0; i < pointAmount; i++)
                {
                    result.mtqao[i].mtpzo = points[i].X;
                    result.mtqao[i].mtpzp = points[i].Y;
                    result.mtqao[i].mtqrk = points[i].Z;
                    result.mtqao[i].mtpzj = lineColor;
                }
            }
        }
        else if (primitiveType == jjkmv.mtqbq)
        {
            // The remaining cases become triangle meshes: each segment gets its own mesh, and
            // mtqhv merges them into a new target after the old one is disposed.
            result.mtqam = jjkmv.mtqbt;

            // numSegs is 20 per unit of width, truncated and at least 3; for example, width 0.1
            // gives 3 and width 0.5 gives 10.
            int numSegs = (int)(20 * lineWidth);
            if (numSegs < 3)
            {
                numSegs = 3;
            }

            // In mode mtsiy, consecutive points form segments (0-1, 1-2, ...), so n points give
            // n-1 meshes.
            if (renderMode == jjkmw.mtsiy)
            {
                jjkjn[] multipleDrawTarget = new jjkjn[pointAmount - 1];

                // Parallel.For runs MultipleLine for each index with the options jjkim.mtpwk. Each
                // call writes only its own slot.
                Parallel.For(0, pointAmount - 1, jjkim.mtpwk, MultipleLine);

                result.Dispose();

                result = (jjkjn)mtqhv(new List<jjkjn>(multipleDrawTarget));

                // mtqim makes a mesh sized by Vector3(0,0,length) and
                // Vector2(lineWidth,lineWidth). It is turned by yaw Atan2(X,Z) and pitch
                // Acos(Y)+PI_Per2Double of the unit direction, and mtqke applies that rotation
                // with a translation to the segment's midpoint.
                void MultipleLine(int index)
                {
                    jjkjn tempD3D = new jjkjn(this);
                    Vector3 position1 = points[index];
                    Vector3 position2 = points[index + 1];
                    Vector3 diff = position2 - position1;

                    tempD3D = mtqim(new Color4(lineColor), new Vector3(0f, 0f, diff.Length()), new Vector2(lineWidth, lineWidth), numSegs);

                    Matrix rotation1 = Matrix.Translation(position1 + diff / 2);
                    position1 += diff;

                    diff.Normalize();

                    float xAngle = (float)(Math.Atan2(diff.X, diff.Z));
                    float zAngle = (float)(Math.Acos(diff.Y) + PI_Per2Double);

                    Matrix lineElementAngle = Matrix.RotationYawPitchRoll(xAngle, zAngle, 0f);
                    mtqke(ref tempD3D, ref lineElementAngle, ref rotation1);

                    multipleDrawTarget[index] = tempD3D;
                }
            }
            else
            {
                jjksi[] linePoints = null;

                // Other modes take the segment end points from mttwd and read them in pairs (0,1),
                // (2,3), ..., so pointAmount / 2 meshes are built.
                linePoints = mttwd(points, null, isLineList, renderMode, multisampling, lineColor);

                pointAmount = linePoints.Length;

                jjkjn[] multipleDrawTarget = new jjkjn[Math.Max(pointAmount - 1, 0)];

                Parallel.For(0, (pointAmount / 2), jjkim.mtpwk, MultipleLine);

                result.Dispose();
                result = (jjkjn)mtqhv(new List<jjkjn>(multipleDrawTarget));

                void MultipleLine(int index)
                {
                    int segmentStart = index * 2;
                    jjkjn tempD3D = new jjkjn(this);
                    Vector3 position1 = linePoints[segmentStart].mtpzl;
                    Vector3 position2 = linePoints[segmentStart + 1].mtpzl;
                    Vector3 diff = position2 - position1;

                    tempD3D = mtqim(new Color4(lineColor), new Vector3(0f, 0f, diff.Length()), new Vector2(lineWidth, lineWidth), numSegs);

                    Matrix rotation1 = Matrix.Translation(position1 + diff / 2);
                    position1 += diff;

                    diff.Normalize();

                    float xAngle = (float)(Math.Atan2(diff.X, diff.Z));
                    float zAngle = (float)(Math.Acos(diff.Y) + PI_Per2Double);

                    Matrix lineElementAngle = Matrix.RotationYawPitchRoll(xAngle, zAngle, 0f);
                    mtqke(ref tempD3D, ref lineElementAngle, ref rotation1);

                    multipleDrawTarget[index] = tempD3D;
                }
            }
        }
        else if (primitiveType == jjkmv.mtqbp)
        {
            result.mtqam = jjkmv.mtqbt;

            int numSegs = (int)(20 * lineWidth);
            if (numSegs < 3)
            {
                numSegs = 3;
            }

            if (renderMode == jjkmw.mtsiy)
            {
                // mtqbp in mode mtsiy treats points as separate pairs (0,1), (2,3), ..., giving
                // points.Length / 2 meshes; a trailing odd point is ignored.
                jjkjn[] multipleDrawTarget = new jjkjn[pointAmount / 2];

                Parallel.For(0, pointAmount / 2, jjkim.mtpwk, MultipleLineStrip);

                result.Dispose();

                result = (jjkjn)mtqhv(new List<jjkjn>(multipleDrawTarget));

                // Line-list segments here get a cylinder sized by length, then rotated and moved
                // the same way as in the strip branches.
                void MultipleLineStrip(int index)
                {
                    jjkjn tempD3D = new jjkjn(this);
                    int position1Num = index * 2;
                    Vector3 position1 = points[position1Num];
                    Vector3 position2 = points[position1Num + 1];

                    Vector3 diff = position2 - position1;

                    tempD3D = mtqim(new Color4(lineColor), new Vector3(0f, 0f, diff.Length()), new Vector2(lineWidth, lineWidth), numSegs);

                    Matrix rotation1 = Matrix.Translation(position1 + diff / 2);
                    position1 += diff;

                    diff.Normalize();

                    float xAngle = (float)(Math.Atan2(diff.X, diff.Z));
                    float zAngle = (float)(Math.Acos(diff.Y) + PI_Per2Double);

                    Matrix lineElementAngle = Matrix.RotationYawPitchRoll(xAngle, zAngle, 0f);
                    mtqke(ref tempD3D, ref lineElementAngle, ref rotation1);

                    multipleDrawTarget[index] = tempD3D;
                }
            }
            else
            {
                jjkjn[] multipleDrawTargetWithHits = null;

                jjksi[] linePoints = null;

                linePoints = mttwd(points, null, isLineList, renderMode, multisampling, lineColor);

                pointAmount = linePoints.Length;

                // If mttwd returns no points, the target is neither disposed nor replaced and
                // keeps its cleared vertex slots and primitive mtqbt.
                if (0 < pointAmount)
                {
                    multipleDrawTargetWithHits = new jjkjn[pointAmount - 1];

                    Parallel.For(0, pointAmount / 2, jjkim.mtpwk, MultipleLineStrip);

                    result.Dispose();
                    result = (jjkjn)mtqhv(new List<jjkjn>(multipleDrawTargetWithHits));
                }

                void MultipleLineStrip(int index)
                {
                    int segmentStart = index * 2;
                    jjkjn tempD3D = new jjkjn(this);
                    Vector3 position1 = linePoints[segmentStart].mtpzl;
                    Vector3 position2 = linePoints[segmentStart + 1].mtpzl;
                    Vector3 diff = position2 - position1;

                    tempD3D = mtqim(new Color4(lineColor), new Vector3(0f, 0f, diff.Length()), new Vector2(lineWidth, lineWidth), numSegs);

                    Matrix rotation1 = Matrix.Translation(position1 + diff / 2);
                    position1 += diff;

                    diff.Normalize();

                    float xAngle = (float)(Math.Atan2(diff.X, diff.Z));
                    float zAngle = (float)(Math.Acos(diff.Y) + PI_Per2Double);

                    Matrix lineElementAngle = Matrix.RotationYawPitchRoll(xAngle, zAngle, 0f);
                    mtqke(ref tempD3D, ref lineElementAngle, ref rotation1);

                    multipleDrawTargetWithHits[index] = tempD3D;
                }
            }
        }

        // The reference written back may be a new object, so callers must use drawTarget rather
        // than a reference they held before the call.
        drawTarget = result;
    }

    public override void mudwm()
    {
    }

    /// <summary>
    /// Per-vertex-colour version of mudwk. Null or empty points return null, and colors needs an
    /// entry for each point. Here lineType maps differently from mudwl: with a list, mtqbi gives
    /// mtqbp and any other type gives mtqbr; without a list, mtqbi gives mtqbq and any other type
    /// gives mtqbs.
    /// </summary>
    public override jjksk mudwk(Vector3[] points, bool isLineList, float lineWidth, jjkmy lineType, jjkmw renderMode, int multisampling, jjkmx lineCap, ColorRD[] colors, jjkna drawLayer)
    {
        if (points == null || points.Length < 1)
        {
            return null;
        }

        jjkmv primitiveType = jjkmv.mtqbq;

        if (isLineList == true)
        {
            if (lineType == jjkmy.mtqbi)
            {
                primitiveType = jjkmv.mtqbp;
            }
            else
            {
                primitiveType = jjkmv.mtqbr;
            }
        }
        else if (lineType == jjkmy.mtqbi)
        {
            primitiveType = jjkmv.mtqbq;
        }
        else
        {
            primitiveType = jjkmv.mtqbs;
        }

        jjkjn result = new jjkjn(this);

        result.mtqac = lineCap;
        // The target's single colour comes from the first entry.
        result.mtqad = System.Drawing.Color.FromArgb(colors[0].mtssf());
        result.mtqab = renderMode;
        result.mtrvl = multisampling;
        result.mtqaa = lineWidth;
        result.mtqam = primitiveType;
        result.mtqao = null;
        result.mtqay = null;

        // mtqbp and mtqbq keep one vertex per point. Mode mtsiy fills them in parallel here; other
        // modes pass the converted colours to mtqle, which takes result and points by ref, and the
        // primitive is then set to mtqbp.
        if (primitiveType == jjkmv.mtqbp || primitiveType == jjkmv.mtqbq)
        {
            if (points != null)
            {
                if (renderMode == jjkmw.mtsiy)
                {
                    int vertexAmount = points.Length;
                    jjkka[] vertices = new jjkka[vertexAmount];

                    Parallel.For(0, vertexAmount, jjkim.mtpwk, SetVertex);

                    result.mtqao = vertices;

                    void SetVertex(int index)
                    {
                        vertices[index].mtpzl = points[index];
                        vertices[index].mtpzj = colors[index].mtssf();
                    }
                }
                else
                {
                    int[] colorForDrawtarget = new int[colors.Length];
                    for (int i = 0; i < colors.Length; i++)
                    {
                        colorForDrawtarget[i] = colors[i].mtssf();
                    }

                    mtqle(ref result, ref points, colorForDrawtarget, renderMode, multisampling, isLineList);

                    result.mtqam = jjkmv.mtqbp;
                }
            }
            else
            {
                result.mtqao = null;
            }
        }
        else if (primitiveType == jjkmv.mtqbs)
        {
            // mtqbs becomes merged triangle meshes as in mudwl, but each segment uses mtqio with a
            // start and an end colour.
            result.mtqam = jjkmv.mtqbt;

            int numSegs = (int)(20 * lineWidth);
            if (numSegs < 3)
            {
                numSegs = 3;
            }

            if (renderMode == jjkmw.mtsiy)
            {
                // In mode mtsiy, consecutive points form n-1 segments, each coloured from entries
                // index and index + 1.
                int pointAmount1 = points.Length;
                jjkjn[] multipleDrawTarget = new jjkjn[pointAmount1 - 1];

                Parallel.For(0, pointAmount1 - 1, jjkim.mtpwk, MultipleLine);

                result.Dispose();

                result = (jjkjn)mtqhv(new List<jjkjn>(multipleDrawTarget));

                void MultipleLine(int index)
                {
                    jjkjn tempD3D = new jjkjn(this);
                    Vector3 position1 = points[index];
                    Vector3 position2 = points[index + 1];
                    Vector3 diff = position2 - position1;

                    tempD3D = mtqio(
                        new Color4(colors[index].mtssf()),
                        new Color4(colors[index + 1].mtssf()),
                        new Vector3(0f, 0f, diff.Length()), new Vector2(lineWidth, lineWidth), numSegs);

                    Matrix rotation1 = Matrix.Translation(position1 + diff / 2);
                    position1 += diff;

                    diff.Normalize();

                    float xAngle = (float)(Math.Atan2(diff.X, diff.Z));
                    float zAngle = (float)(Math.Acos(diff.Y) + PI_Per2Double);

                    Matrix lineElementAngle = Matrix.RotationYawPitchRoll(xAngle, zAngle, 0f);
                    mtqke(ref tempD3D, ref lineElementAngle, ref rotation1);

                    multipleDrawTarget[index] = tempD3D;
                }
            }
            else
            {
                // Other modes hand the colours to mttwd, whose output points carry their colour in
                // mtpzj; those points are used in pairs.
                int pointAmount1 = colors.Length;

                int[] colorForDrawtarget = new int[pointAmount1];
                for (int i = 0; i < pointAmount1; i++)
                {
                    colorForDrawtarget[i] = colors[i].mtssf();
                }

                jjksi[] linePoints = null;

                linePoints = mttwd(points, null, isLineList, renderMode, multisampling, colorForDrawtarget);

                pointAmount1 = linePoints.Length;

                jjkjn[] multipleDrawTarget = new jjkjn[Math.Max(pointAmount1 - 1, 0)];

                Parallel.For(0, (pointAmount1 / 2), jjkim.mtpwk, MultipleLine);

                result.Dispose();
                result = (jjkjn)mtqhv(new List<jjkjn>(multipleDrawTarget));

                void MultipleLine(int index)
                {
                    int segmentStart = index * 2;
                    jjkjn tempD3D = new jjkjn(this);
                    Vector3 position1 = linePoints[segmentStart].mtpzl;
                    Vector3 position2 = linePoints[segmentStart + 1].mtpzl;
                    Vector3 diff = position2 - position1;

                    tempD3D = mtqio(
                        new Color4(linePoints[segmentStart].mtpzj),
                        new Color4(linePoints[segmentStart + 1].mtpzj),
                        new Vector3(0f, 0f, diff.Length()), new Vector2(lineWidth, lineWidth), numSegs);

                    Matrix rotation1 = Matrix.Translation(position1 + diff / 2);
                    position1 += diff;

                    diff.Normalize();

                    float xAngle = (float)(Math.Atan2(diff.X, diff.Z));
                    float zAngle = (float)(Math.Acos(diff.Y) + PI_Per2Double);

                    Matrix lineElementAngle = Matrix.RotationYawPitchRoll(xAngle, zAngle, 0f);
                    mtqke(ref tempD3D, ref lineElementAngle, ref rotation1);

                    multipleDrawTarget[index] = tempD3D;
                }
            }
        }
        else if (primitiveType == jjkmv.mtqbr)
        {
            // mtqbr meshes come from mtqhp with the two end colours and are built one at a time in
            // a plain loop into a list, for pairs (0,1), (2,3), .... The bound i < Length - 1
            // drops a trailing odd point.
            int numSegs = (int)(20 * lineWidth);
            if (numSegs < 3)
            {
                numSegs = 3;
            }

            int pointAmount1 = points.Length;
            List<jjkjn> multipleDrawTarget = new List<jjkjn>(pointAmount1);

            // Modes other than mtsiy pair the mttwd output instead of the input points.
            if (renderMode != jjkmw.mtsiy)
            {
                pointAmount1 = colors.Length;
                int[] colorForDrawtarget = new int[pointAmount1];
                for (int i = 0; i < pointAmount1; i++)
                {
                    colorForDrawtarget[i] = colors[i].mtssf();
                }

                jjksi[] linePoints = null;

                linePoints = mttwd(points, null, isLineList, renderMode, multisampling, colorForDrawtarget);

                for (int i = 0; i < linePoints.Length - 1; i += 2)
                {
                    Vector3 position1 = linePoints[i].mtpzl;
                    Vector3 diff = linePoints[i + 1].mtpzl - position1;

                    jjkjn tempD3D = (jjkjn)mtqhp(lineWidth, lineWidth, diff.Length(), numSegs, 1, linePoints[i].mtpzj, linePoints[i + 1].mtpzj);

                    Matrix rotation1 = Matrix.Translation(position1 + diff / 2);
                    position1 += diff;

                    diff.Normalize();

                    float xAngle = (float)(Math.Atan2(diff.X, diff.Z));
                    float zAngle = (float)(Math.Acos(diff.Y) + PI_Per2Double);

                    Matrix lineElementAngle = Matrix.RotationYawPitchRoll(xAngle, zAngle, 0f);
                    mtqke(ref tempD3D, ref lineElementAngle, ref rotation1);

                    multipleDrawTarget.Add(tempD3D);
                }
            }
            else
            {
                for (int i = 0; i < pointAmount1 - 1; i += 2)
                {
                    Vector3 position1 = points[i];
                    Vector3 diff = points[i + 1] - position1;

                    jjkjn tempD3D = (jjkjn)mtqhp(lineWidth, lineWidth, diff.Length(), numSegs, 1, colors[i].mtssf(), colors[i + 1].mtssf());

                    Matrix rotation1 = Matrix.Translation(position1 + diff / 2);
                    position1 += diff;

                    diff.Normalize();

                    float xAngle = (float)(Math.Atan2(diff.X, diff.Z));
                    float zAngle = (float)(Math.Acos(diff.Y) + PI_Per2Double);

                    Matrix lineElementAngle = Matrix.RotationYawPitchRoll(xAngle, zAngle, 0f);
                    mtqke(ref tempD3D, ref lineElementAngle, ref rotation1);

                    multipleDrawTarget.Add(tempD3D);
                }
            }

            // The starting target is disposed and the merged list becomes the result.
            result.Dispose();
            result = (jjkjn)mtqhv(multipleDrawTarget);
        }

        return result;
    }
}
