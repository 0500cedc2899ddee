/*
 * Draws rotated rectangles for this Direct3D 11 engine by building triangle-list vertex arrays
 * with SharpDX math and handing them to the mesh pipeline. Both methods build the four corners
 * relative to a pole point, rotate them by the negated angle, translate them into place, and
 * optionally add a grown or shrunken copy that bounds a border band. xwzcx draws only that border
 * band and keeps its mesh in fcwki for reuse on later calls. xwzcy draws a possibly
 * gradient-filled quad plus the band, builds a new mesh on every call, and returns the rotated
 * fill's bounding box. In both methods the order is ceihz for the vertex array, fill the array,
 * ceieh, xwzdk, with xwzdr toggled around the draw for angles that are not multiples of 90.
 */
using System;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;

internal partial class gtaqm : RenderingEngineBase, gtast {
    #region Methods

    #region DrawRectangle

    /// <summary>
    /// Draws the outline of a rectangle, rotated around a pole-point.
    /// </summary>
    /// <param name="drawingArea">The on-screen area (x/y) and size in which the rectangle's 
    /// middle point is located at the center of this drawing area.</param>
    /// <param name="pole">The location of the pole point (0.0-1.0) relative to the drawing area, 
    /// around which the rotating will take place, e.g. (0.5,0.5) is in the middle of the rectangle.
    /// </param>
    /// <param name="rotation">The rotational angle in degrees.</param>
    /// <param name="borderType">On the borderSize -inflated or shrinked rectangles
    /// borders filling area.
    ///</param>
    /// <param name="borderSize">The absolute border size in pixels (in device-independent pixels, i.e. measuring units 
    /// are same as in drawingArea.)</param>
    /// <param name="fillColor">The fill color.</param>
    /// <param name="borderColor">The outline (border) color.</param>
    /// <returns>Returns RectangleRD.Empty.</returns>
    public override RectangleRD xwzcx(
                RectangleRD drawingArea,
                PointFloat pole,
                double rotation,
                gtase borderType,
                float borderSize,
                ColorRD fillColor,
                ColorRD borderColor)
    {
        // Nothing below reassigns this, so every path through the outline method returns
        // RectangleRD.Empty.
        RectangleRD retval = RectangleRD.Empty;

        // When fcwbx is unset, nothing is built or drawn.
        if (fcwbx == null)
        {
            return retval;
        }

        float width = drawingArea.Width;
        float height = drawingArea.Height;

        // The pole point ends up at this center. Example: area (10,20,100,50) gives center
        // (60,45).
        PointFloat center = new PointFloat(
                                     drawingArea.X + width / 2.0f,
                                     drawingArea.Y + height / 2.0f);

        //just always use counterclockwise angles, it's similar to mathematical rotational angles (0-360 degrees).
        float angle = (float)((-rotation) * (Math.PI / 180.0));

        // The translation target applied after rotation, so rotation happens around the local
        // origin, which is the pole.
        Vector2 start = new Vector2(center.X, center.Y);

        // Corner order is 0 (min x, min y), 1 (max x, min y), 2 (max x, max y), 3 (min x, max y).
        // The band triangles below index corners by this order.
        int numVert = 4;
        Vector2[] array1 = new Vector2[numVert];

        // Corners are placed relative to the pole, so the pole sits at local (0,0). Example: pole
        // (0,0) with size 100×50 gives (0,0), (100,0), (100,50), (0,50), and after translation to
        // center (60,45) the rectangle starts at the center.
        if (pole.X != 0.5f || pole.Y != 0.5f || rotation % 90 != 0)
        {
            array1[0].X = -pole.X * width;
            array1[0].Y = -pole.Y * height;
            array1[1].X = (1 - pole.X) * width;
            array1[1].Y = -pole.Y * height;
            array1[2].X = (1 - pole.X) * width;
            array1[2].Y = (1 - pole.Y) * height;
            array1[3].X = -pole.X * width;
            array1[3].Y = (1 - pole.Y) * height;

        }
        else
        {
            // Reached only with pole exactly (0.5,0.5) and an angle that is a multiple of 90. Here
            // the corners sit symmetrically about the center, as the pole formula gives for that
            // pole.
            array1[0].X = -width / 2;
            array1[0].Y = -height / 2;
            array1[1].X = width / 2;
            array1[1].Y = -height / 2;
            array1[2].X = width / 2;
            array1[2].Y = height / 2;
            array1[3].X = -width / 2;
            array1[3].Y = height / 2;
        }

        Vector2[] array2 = null, array3 = null;
        // bvpme with a positive size moves each corner inward by borderSize on both axes. Example:
        // corner (-50,-25) with borderSize 5 becomes (-45,-20).
        if (borderType == gtase.bvpme && borderSize > 0)
        {
            array3 = new Vector2[numVert];

            array3[0].X = array1[0].X + borderSize;
            array3[0].Y = array1[0].Y + borderSize;
            array3[1].X = array1[1].X - borderSize;
            array3[1].Y = array1[1].Y + borderSize;
            array3[2].X = array1[2].X - borderSize;
            array3[2].Y = array1[2].Y - borderSize;
            array3[3].X = array1[3].X + borderSize;
            array3[3].Y = array1[3].Y - borderSize;
        }
        else if (borderType == gtase.bvpmf && borderSize > 0)
        {
            //bordering more:
            array2 = new Vector2[numVert];
            // bvpmf grows each corner outward by borderSize on both axes. Example: corner
            // (-50,-25) with borderSize 5 becomes (-55,-30).
            array2[0].X = array1[0].X - borderSize;
            array2[0].Y = array1[0].Y - borderSize;
            array2[1].X = array1[1].X + borderSize;
            array2[1].Y = array1[1].Y - borderSize;
            array2[2].X = array1[2].X + borderSize;
            array2[2].Y = array1[2].Y + borderSize;
            array2[3].X = array1[3].X - borderSize;
            array2[3].Y = array1[3].Y + borderSize;
        }

        // SharpDX multiplies row vectors, so rotation is applied before translation. Each array is
        // transformed in place by passing it as both source and destination.
        Matrix m = Matrix.RotationZ(angle) * Matrix.Translation(start.X, start.Y, 0);
        Vector2.TransformCoordinate(array1, ref m, array1);

        if (array2 != null)
        {
            Vector2.TransformCoordinate(array2, ref m, array2);

        }
        if (array3 != null)
        {
            Vector2.TransformCoordinate(array3, ref m, array3);
        }

        // total counts triangles: two per side of the border band. At most one of array2 and
        // array3 exists, so total is 0 or 8 and vertexCount is 0 or 24.
        int total = 0;
        if (array2 != null)
            total += 8;

        if (array3 != null)
            total += 8;

        int vertexCount = total * 3;

        // The cached mesh is passed along with the count. The returned renew flag is copied onto
        // the mesh's apfmi below.
        gtanh[] array4 = ceihz(fcwki, vertexCount, out var renew);
        int i = 0;
        Vector2[] array5 = null, array6 = null;
        // array5 is the inner edge of the band and array6 the outer edge. For bvpmf without a
        // positive size, array2 is null, so array6 stays null and no band is written.
        if (borderType == gtase.bvpme && borderSize > 0)
        {
            array5 = array3;
            array6 = array1;
        }
        else if (borderType == gtase.bvpmf)
        {
            array5 = array1;
            array6 = array2;
        }
        else
        {
            array5 = array1;
        }

        // Each of the four sides gets a quad between outer edge k→k+1 and inner edge k→k+1, split
        // into two triangles, which fills all 24 slots. Each vertex carries either the fill or the
        // border color.
        if (array6 != null)
        {

            int borderBrushColor = borderColor.ivhfw();
            int fillBrushColor = fillColor.ivhfw();
            // Side 0→1: triangles (outer0, inner1, inner0) and (outer0, outer1, inner1).
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array6[0].X;
            array4[i++].dvaeq = array6[0].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[1].X;
            array4[i++].dvaeq = array5[1].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[0].X;
            array4[i++].dvaeq = array5[0].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array6[0].X;
            array4[i++].dvaeq = array6[0].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array6[1].X;
            array4[i++].dvaeq = array6[1].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[1].X;
            array4[i++].dvaeq = array5[1].Y;
            // Side 1→2: triangles (inner1, outer1, inner2) and (outer1, outer2, inner2).
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array5[1].X;
            array4[i++].dvaeq = array5[1].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[1].X;
            array4[i++].dvaeq = array6[1].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array5[2].X;
            array4[i++].dvaeq = array5[2].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[1].X;
            array4[i++].dvaeq = array6[1].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[2].X;
            array4[i++].dvaeq = array6[2].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array5[2].X;
            array4[i++].dvaeq = array5[2].Y;
            // Side 2→3: triangles (outer2, inner3, inner2) and (outer2, outer3, inner3).
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[2].X;
            array4[i++].dvaeq = array6[2].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array5[3].X;
            array4[i++].dvaeq = array5[3].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array5[2].X;
            array4[i++].dvaeq = array5[2].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[2].X;
            array4[i++].dvaeq = array6[2].Y;

            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[3].X;
            array4[i++].dvaeq = array6[3].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array5[3].X;
            array4[i++].dvaeq = array5[3].Y;
            // Side 3→0: triangles (outer0, inner0, outer3) and (inner0, inner3, outer3).
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array6[0].X;
            array4[i++].dvaeq = array6[0].Y;

            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[0].X;
            array4[i++].dvaeq = array5[0].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array6[3].X;
            array4[i++].dvaeq = array6[3].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[0].X;
            array4[i++].dvaeq = array5[0].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[3].X;
            array4[i++].dvaeq = array5[3].Y;
            array4[i].dvaer = fillBrushColor;
            array4[i].dvaep = array6[3].X;
            array4[i++].dvaeq = array6[3].Y;



        }

        // Without a positive border (or with an unmatched border type), nothing is drawn. ceihz
        // has still been called, with a count of zero.
        if (vertexCount == 0)
        {
            return retval;
        }
        // Captures the current state before it is changed, so it can be passed back to xwzdr after
        // drawing.
        var antialias = m_AntiAliasState == RenderingEngineBase.pogra.msdtr;

        // Fractional or off-axis angles such as 45 or 30.5 switch xwzdr on. -90 % 90 yields -0,
        // which equals 0, so quarter turns in either direction skip it.
        if (rotation % 90 != 0)
        {
            xwzdr(true);
        }

        // The first call creates the triangle-list mesh and stores it in fcwki. Later calls reuse
        // it and change only the renew flag and counts.
        if (fcwki == null)
        {
            gtaqf mesh = new gtaqf(this);
            mesh.apflr = PrimitiveTopology.TriangleList;
            mesh.apfmm = array4;
            mesh.apfmi = renew;
            mesh.apfmg = vertexCount;
            mesh.apflo = vertexCount;
            mesh.apflp = 12;
            mesh.apfmj = gtaqf.okowx.yffdo;
            ceieh(mesh, false);
            fcwki = mesh;
        }
        else
        {
            // The vertex data reaches this mesh through the ceihz call that received fcwki. nsotu
            // runs before ceieh resubmits it.
            fcwki.apfmi = renew;
            fcwki.apfmg = vertexCount;
            fcwki.apflo = vertexCount;

            fcwki.nsotu();
            ceieh(fcwki, false);
        }
        // Both branches have finished with ceieh before the mesh is drawn here.
        xwzdk(fcwki);
        // Passes back the captured state so the temporary setting doesn't carry into later draws.
        if (rotation % 90 != 0)
        {
            xwzdr(antialias);
        }

        // The outline method reports no bounds, unlike xwzcy.
        return retval;


    }
    #endregion

    #region Draw Mesh

    /// <summary>
    /// Draws a filled rectangle with an optional border, rotated around a pole-point.
    /// </summary>
    /// <param name="pole">The location of the pole point (0.0-1.0) relative to the rectangle, 
    /// around which the rotating will take place, e.g. (0.5,0.5) is in the middle of the rectangle.
    /// </param>
    /// <param name="drawingArea">The on-screen location of the pole point.</param>
    /// <param name="pixelSize">The rectangle size in pixels.</param>
    /// <param name="fillColor">The fill color.</param>
    /// <param name="borderColor">The second fill color of a gradient fill.</param>
    /// <param name="type">The fill gradient direction.</param>
    /// <param name="rotation">The rotational angle in degrees.</param>
    /// <param name="sizeType">On the borderSize -inflated or shrinked rectangles
    /// border filling area.
    ///</param>
    /// <param name="borderSize">The border size in pixels.</param>
    /// <param name="borderBrushColorBorderSize">The first border color.</param>
    /// <param name="borderBrushColorStyling">The second border color.</param>
    /// <returns>Returns the bounding rectangle of the filled area.</returns>   
    public override RectangleRD xwzcy(
            PointFloat pole,
            PointFloat drawingArea,
            SizeFloat pixelSize,
            ColorRD fillColor,
            ColorRD borderColor,
            gtars type,
            double rotation,
            gtase sizeType,
            float borderSize,
            ColorRD borderBrushColorBorderSize,
            ColorRD borderBrushColorStyling
        )

    {
        // Replaced below by the bounds of the rotated fill area. It stays empty only on the early
        // return.
        RectangleRD retval = RectangleRD.Empty;

        if (fcwbx == null)
        {
            return retval;
        }

        float width = pixelSize.Width;
        float height = pixelSize.Height;

        // Same counterclockwise convention as the outline method: a positive rotation becomes a
        // negative Z-rotation angle.
        float angle = (float)((-rotation) * (Math.PI / 180.0));

        // Here drawingArea is the pole's screen position itself, not an area whose center is used.
        Vector2 start = new Vector2(drawingArea.X, drawingArea.Y);

        int numVert = 4;
        Vector2[] array1 = new Vector2[numVert];

        // Corners are always relative to the pole, with no centered shortcut. Example: pole (0,0),
        // size 100×50 and position (200,100) at rotation 0 give (200,100), (300,100), (300,150),
        // (200,150).
        array1[0].X = -pole.X * width;
        array1[0].Y = -pole.Y * height;
        array1[1].X = (1 - pole.X) * width;
        array1[1].Y = -pole.Y * height;
        array1[2].X = (1 - pole.X) * width;
        array1[2].Y = (1 - pole.Y) * height;
        array1[3].X = -pole.X * width;
        array1[3].Y = (1 - pole.Y) * height;

        Vector2[] array2 = null, array3 = null;
        // bvpme with a positive size shrinks the rectangle inward, so the fill covers only the
        // inner rectangle and the band sits inside the original outline.
        if (sizeType == gtase.bvpme && borderSize > 0)
        {

            array3 = new Vector2[numVert];

            array3[0].X = array1[0].X + borderSize;
            array3[0].Y = array1[0].Y + borderSize;
            array3[1].X = array1[1].X - borderSize;
            array3[1].Y = array1[1].Y + borderSize;
            array3[2].X = array1[2].X - borderSize;
            array3[2].Y = array1[2].Y - borderSize;
            array3[3].X = array1[3].X + borderSize;
            array3[3].Y = array1[3].Y - borderSize;
        }
        else if (sizeType == gtase.bvpmf && borderSize > 0)
        {

            //bordering more:
            array2 = new Vector2[numVert];
            // bvpmf grows outward, so the fill keeps the full size and the band lies outside it.
            array2[0].X = array1[0].X - borderSize;
            array2[0].Y = array1[0].Y - borderSize;
            array2[1].X = array1[1].X + borderSize;
            array2[1].Y = array1[1].Y - borderSize;
            array2[2].X = array1[2].X + borderSize;
            array2[2].Y = array1[2].Y + borderSize;
            array2[3].X = array1[3].X - borderSize;
            array2[3].Y = array1[3].Y + borderSize;
        }

        Matrix m = Matrix.RotationZ(angle) * Matrix.Translation(start.X, start.Y, 0);
        Vector2.TransformCoordinate(array1, ref m, array1);

        if (array2 != null)
        {
            Vector2.TransformCoordinate(array2, ref m, array2);

        }
        if (array3 != null)
        {
            Vector2.TransformCoordinate(array3, ref m, array3);
        }
        // Starts at 2 for the two fill triangles, then adds 8 for a band. That gives 6 or 30
        // vertices.
        int total = 2;
        if (array2 != null)
            total += 8;

        if (array3 != null)
            total += 8;

        int vertexCount = total * 3;

        // null means no cached mesh is involved. The vertex array is requested fresh on every
        // call.
        gtanh[] array4 = ceihz(null, vertexCount, out var renew);
        int fillBrushColor = fillColor.ivhfw();
        int gradientBrushColor = borderColor.ivhfw();
        // The default gradient type makes both colors equal, which gives a solid fill.
        if (type == default(gtars))
        {
            gradientBrushColor = fillBrushColor;
        }
        // Min-y corners (0,1) count as top and max-y corners (2,3) as bottom, before rotation.
        // These defaults match bouhn/bouho, so any type not matched below keeps this layout.
        int topLeftColor = fillBrushColor;
        int bottomLeftColor = gradientBrushColor;
        int topRightColor = fillBrushColor;
        int bottomRightColor = gradientBrushColor;
        // Top corners take the fill color and bottom corners the second color.
        if (type == gtars.bouhn || type == gtars.bouho)
        {
            topLeftColor = fillBrushColor;
            bottomLeftColor = gradientBrushColor;
            topRightColor = fillBrushColor;
            bottomRightColor = gradientBrushColor;
        }
        else if (type == gtars.bouhl)
        {
            // Reversed vertical: top corners take the second color.
            topLeftColor = gradientBrushColor;
            bottomLeftColor = fillBrushColor;
            topRightColor = gradientBrushColor;
            bottomRightColor = fillBrushColor;
        }
        else if (type == gtars.bouhk || type == gtars.bouhp)
        {
            // Left corners take the fill color and right corners the second color.
            topLeftColor = fillBrushColor;
            bottomLeftColor = fillBrushColor;
            topRightColor = gradientBrushColor;
            bottomRightColor = gradientBrushColor;
        }
        else if (type == gtars.bouhm)
        {
            // Reversed horizontal: left corners take the second color.
            topLeftColor = gradientBrushColor;
            bottomLeftColor = gradientBrushColor;
            topRightColor = fillBrushColor;
            bottomRightColor = fillBrushColor;
        }
        int i = 0;
        Vector2[] array5 = null, array6 = null;
        // array5 is the filled rectangle and also the inner edge of the band. array6, when
        // present, is the outer edge.
        if (sizeType == gtase.bvpme && borderSize > 0)
        {
            array5 = array3;
            array6 = array1;
        }
        else if (sizeType == gtase.bvpmf)
        {
            array5 = array1;
            array6 = array2;
        }
        else
        {
            array5 = array1;
        }


        {

            // Axis-aligned bounds of the rotated fill corners. Example: a 100×50 rectangle rotated
            // 90 around its center yields bounds 50 wide and 100 tall. With bvpmf the outer band
            // is not included.
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            for (int j = 0; j < numVert; j++)
            {
                if (array5[j].X < minX)
                    minX = array5[j].X;
                if (array5[j].X > maxX)
                    maxX = array5[j].X;
                if (array5[j].Y < minY)
                    minY = array5[j].Y;
                if (array5[j].Y > maxY)
                    maxY = array5[j].Y;
            }

            retval = new RectangleRD(minX, minY, maxX - minX, maxY - minY);
        }

        // The fill quad is the triangles (0,1,2) and (2,3,0). Corner colors come from the gradient
        // choice above.
        array4[i].dvaer = topLeftColor;
        array4[i].dvaep = array5[0].X;
        array4[i++].dvaeq = array5[0].Y;
        array4[i].dvaer = topRightColor;
        array4[i].dvaep = array5[1].X;
        array4[i++].dvaeq = array5[1].Y;
        array4[i].dvaer = bottomRightColor;
        array4[i].dvaep = array5[2].X;
        array4[i++].dvaeq = array5[2].Y;
        array4[i].dvaer = bottomRightColor;
        array4[i].dvaep = array5[2].X;
        array4[i++].dvaeq = array5[2].Y;
        array4[i].dvaer = bottomLeftColor;
        array4[i].dvaep = array5[3].X;
        array4[i++].dvaeq = array5[3].Y;
        array4[i].dvaer = topLeftColor;
        array4[i].dvaep = array5[0].X;
        array4[i++].dvaeq = array5[0].Y;
        // The band follows the same 24-vertex, two-triangles-per-side layout as the outline
        // method, after the 6 fill vertices. This fills exactly 30 slots, matching vertexCount.
        if (array6 != null)
        {
            int borderBrushColor = borderBrushColorBorderSize.ivhfw();
            int stylingBrushColor = borderBrushColorStyling.ivhfw();
            // Side 0→1: (outer0, inner1, inner0) and (outer0, outer1, inner1).
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[0].X;
            array4[i++].dvaeq = array6[0].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array5[1].X;
            array4[i++].dvaeq = array5[1].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array5[0].X;
            array4[i++].dvaeq = array5[0].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[0].X;
            array4[i++].dvaeq = array6[0].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[1].X;
            array4[i++].dvaeq = array6[1].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array5[1].X;
            array4[i++].dvaeq = array5[1].Y;
            // Side 1→2: (inner1, outer1, inner2) and (outer1, outer2, inner2).
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[1].X;
            array4[i++].dvaeq = array5[1].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array6[1].X;
            array4[i++].dvaeq = array6[1].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[2].X;
            array4[i++].dvaeq = array5[2].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array6[1].X;
            array4[i++].dvaeq = array6[1].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array6[2].X;
            array4[i++].dvaeq = array6[2].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[2].X;
            array4[i++].dvaeq = array5[2].Y;
            // Side 2→3: (outer2, inner3, inner2) and (outer2, outer3, inner3).
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array6[2].X;
            array4[i++].dvaeq = array6[2].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[3].X;
            array4[i++].dvaeq = array5[3].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[2].X;
            array4[i++].dvaeq = array5[2].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array6[2].X;
            array4[i++].dvaeq = array6[2].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array6[3].X;
            array4[i++].dvaeq = array6[3].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array5[3].X;
            array4[i++].dvaeq = array5[3].Y;
            // Side 3→0: (outer0, inner0, outer3) and (inner0, inner3, outer3).
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[0].X;
            array4[i++].dvaeq = array6[0].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array5[0].X;
            array4[i++].dvaeq = array5[0].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[3].X;
            array4[i++].dvaeq = array6[3].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array5[0].X;
            array4[i++].dvaeq = array5[0].Y;
            array4[i].dvaer = stylingBrushColor;
            array4[i].dvaep = array5[3].X;
            array4[i++].dvaeq = array5[3].Y;
            array4[i].dvaer = borderBrushColor;
            array4[i].dvaep = array6[3].X;
            array4[i++].dvaeq = array6[3].Y;
        }
        // Captured so it can be passed back after the temporary change for off-axis angles.
        var antialias = m_AntiAliasState == RenderingEngineBase.pogra.msdtr;

        if (rotation % 90 != 0)
        {
            xwzdr(true);
        }

        // Built anew on every call rather than cached in a field as fcwki is.
        gtaqf mesh = new gtaqf(this);
        mesh.apflr = PrimitiveTopology.TriangleList;
        mesh.apfmm = array4;
        mesh.apfmi = renew;
        mesh.apfmg = vertexCount;
        mesh.apflo = vertexCount;
        mesh.apflp = 12;
        mesh.apfmj = gtaqf.okowx.yffdo;
        ceieh(mesh, false);
        xwzdk(mesh);
        // Called only after xwzdk has drawn the mesh, which is not kept past this call.
        gtanv.cfduk(mesh);
        if (rotation % 90 != 0)
        {
            xwzdr(antialias);
        }
        // Returns the bounds computed from array5 after rotation.
        return retval;

    }
    #endregion



    #endregion
}
