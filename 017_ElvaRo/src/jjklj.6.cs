/*
 * Builds triangle-list meshes for the rendering engine: flat shapes centred on a point, a box with
 * bevelled edges, a plain box, and a flat triangle fan. Each method creates a jjklc tied to this
 * engine and fills one vertex array: mtqzt or mtqzv for flat data, mtqzy for 3D data. The flat
 * builders hand the finished mesh to mtqib by reference, after mudxq has also called mesh.mtraw.
 * The two box builders instead pass their vertex array to mtrry. Vertex colours are packed once
 * per call with mtssf and repeated on every vertex, except where a shape switches to a darker
 * shade partway through.
 */
using LCUIElement = ElvaRo.RenderingDefinitions.UIElementRD;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using PointF = ElvaRo.RenderingDefinitions.PointFloat;
using RectangleF = ElvaRo.RenderingDefinitions.RectangleFloat;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX;
using SizeF = ElvaRo.RenderingDefinitions.SizeFloat;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Builds a flat shape of the given size centred on position, chosen by shape. Most cases write
    /// explicit vertices into triangles (stored as mtqzt). mtsil and mtsim instead get vertices
    /// from a helper into fill (stored as mtqzv). Whichever array a case does not set stays null. A
    /// shape value with no case leaves both arrays null, and the mesh is still finalised and
    /// returned.
    /// </summary>
    public override jjksk mudxq(PointF position, SizeF size, jjkmo shape, ColorRD color)
    {
        // The mesh is bound to this engine instance so the later mtraw and mtqib calls operate on
        // an engine-owned object.
        jjklc mesh = new jjklc(this);

        mesh.mtran = PrimitiveTopology.TriangleList;

        // At most one of these two arrays is assigned per case; both are stored on the mesh
        // regardless, so the unused one is explicitly null there.
        jjkjh[] triangles = null;
        jjkje[] fill = null;

        // The packed colour is computed once and reused for every vertex; the two two-tone cases
        // overwrite it midway, so vertices written after that point carry the darker value.
        int colorValue = color.mtssf();
        // Shared write cursor for the explicit-vertex cases; each case starts it at 0 and ends
        // with it equal to the length of the array it allocated, so a triangle added without
        // growing the array would throw IndexOutOfRangeException.
        int index = 0;

        // Bounds of a box centred on position: for X = 10 and Width = 8, maxX = 14 and minX = 14 -
        // 8 = 6, so the box spans half the size on each side.
        float maxX = position.X + size.Width / 2;
        float minX = maxX - size.Width;
        float maxY = position.Y + size.Height / 2;
        float minY = maxY - size.Height;

        switch (shape)
        {
            // Eight-cornered outline made of six triangles (18 vertices): each corner of the
            // bounding box is cut off by a quarter of the width horizontally and a fifth of the
            // height vertically.
            case jjkmo.mtsir:
                triangles = new jjkjh[18];
                maxX = position.X + size.Width / 2;
                minX = maxX - size.Width;
                maxY = position.Y + size.Height / 2;
                minY = maxY - size.Height;
                // Example at the origin with size 20 by 10: maxX = 10, minX = -10, innerMaxX = 5,
                // innerMinX = -5, upperY = 3, lowerY = -3, so the outline runs (10,-3), (10,3),
                // (5,5), (-5,5), (-10,3), (-10,-3), (-5,-5), (5,-5).
                float quarterWidth = size.Width / 4;
                float fifthHeight = size.Height / 5;
                float innerMaxX = maxX - quarterWidth;
                float innerMinX = minX + quarterWidth;
                float upperY = maxY - fifthHeight;
                float lowerY = minY + fifthHeight;

                // With the example values, each of the six triangles turns the same way (positive
                // signed area in a Y-up frame), so any new triangle should keep that vertex order
                // to match.
                triangles[index++] = new jjkjh(maxX, lowerY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(maxX, upperY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMaxX, maxY, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(maxX, lowerY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMaxX, maxY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMaxX, minY, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(innerMaxX, maxY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMinX, maxY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMaxX, minY, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(innerMinX, minY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMaxX, minY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMinX, maxY, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(innerMinX, maxY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, upperY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMinX, minY, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(minX, upperY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, lowerY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(innerMinX, minY, colorValue, 0, 0, 0);
                break;
            // Narrow isosceles triangle: the apex sits at Y - Height/2 and the base at Y +
            // Height/2 spans only half the width (±Width/4). For size 20 by 10 at the origin the
            // vertices are (0,-5), (5,5), (-5,5).
            case jjkmo.mtsij:
                triangles = new jjkjh[3];
                triangles[index++] = new jjkjh(position.X, position.Y - size.Height / 2, colorValue,
            0, 0, 0);
                triangles[index++] = new jjkjh(position.X + size.Width / 4, position.Y + size.Height / 2, colorValue,
                       0, 0, 0);
                triangles[index++] = new jjkjh(position.X - size.Width / 4, position.Y + size.Height / 2, colorValue,
                       0, 0, 0);
                break;
            // Two-tone shape of 20 triangles (60 vertices) on a grid of sevenths across and
            // twentieths down. The first ten triangles, in the given colour, lie above the zig-zag
            // edge (maxX,row3)–(right1,row4)–(right2,row5)–(left2,row5)–(left1,row4)–(minX,row3).
            // The last ten, in a darker shade, fill the region from that same edge down to minY,
            // so both halves share the edge exactly.
            case jjkmo.mtsii:
                triangles = new jjkjh[60];
                // Example with size 70 by 100 at the origin: stepX = 10 and stepY = 5, giving
                // right1 = 25, right2 = 15, top1 = 45, top2 = 40, row1 = -45 through row5 = -25.
                // Everything above row5 up to maxY is covered by the middle upper triangles.
                float stepX = size.Width / 7;
                float stepY = size.Height / 20;

                maxX = position.X + size.Width / 2;
                minX = maxX - size.Width;
                maxY = position.Y + size.Height / 2;
                minY = maxY - size.Height;
                float right1 = maxX - stepX;
                float right2 = maxX - 2 * stepX;
                float left1 = minX + stepX;
                float left2 = minX + 2 * stepX;
                float top1 = maxY - stepY;
                float top2 = maxY - 2 * stepY;
                float row1 = minY + stepY;
                float row2 = minY + 2 * stepY;
                float row3 = minY + 3 * stepY;
                float row4 = minY + 4 * stepY;
                float row5 = minY + 5 * stepY;

                // Upper part in the original colour: right edge first, then the central block
                // between right2 and left2 reaching maxY, then the mirrored left edge.
                triangles[index++] = new jjkjh(maxX, row3, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(maxX, top2, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right1, row4, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(right1, row4, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(maxX, top2, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right1, top1, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(right1, row4, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right1, top1, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right2, row5, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(right2, row5, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right1, top1, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right2, maxY, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(right2, row5, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right2, maxY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left2, row5, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(left2, row5, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right2, maxY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left2, maxY, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(left2, row5, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left2, maxY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, row4, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(left1, row4, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left2, maxY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, top1, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(left1, row4, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, top1, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, row3, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(minX, row3, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, top1, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, top2, colorValue, 0, 0, 0);

                // Darker shade at three quarters of each channel, with the first component fixed
                // at 255 whatever the input colour held. The multiplication happens in int, so a
                // channel of 255 gives 765 / 4 = 191 without overflowing the byte cast.
                colorValue = new ColorRD(255,
                    (byte)(3 * color.R / 4), (byte)(3 * color.G / 4), (byte)(3 * color.B / 4)).mtssf();

                // Lower part in the darker colour: it first closes the zig-zag edge against the
                // upper part, then widens to full width between row2 and row3, and then tapers
                // through row1 to the short bottom edge between right2 and left2 at minY.
                triangles[index++] = new jjkjh(right1, row4, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right2, row5, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left2, row5, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(right1, row4, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left2, row5, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, row4, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(maxX, row3, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right1, row4, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, row4, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(maxX, row3, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, row4, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, row3, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(maxX, row2, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(maxX, row3, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, row3, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(maxX, row2, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, row3, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, row2, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(maxX, row2, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, row2, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right1, row1, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(right1, row1, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(minX, row2, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, row1, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(right1, row1, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, row1, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(right2, minY, colorValue, 0, 0, 0);

                triangles[index++] = new jjkjh(right2, minY, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left1, row1, colorValue, 0, 0, 0);
                triangles[index++] = new jjkjh(left2, minY, colorValue, 0, 0, 0);
                break;
            // Vertices for this shape come from the mtqhk helper rather than being written here;
            // the same packed colour is passed for both colour arguments, so the fill is uniform.
            // triangles stays null.
            case jjkmo.mtsil:
                fill = mtqhk(position, null, true, size.Width, size.Height, 0, 0, colorValue, colorValue, jjkms.mtsjd);
                mesh.mtran = PrimitiveTopology.TriangleList;
                break;
            // Same triangle as the narrow variant above, but the base spans the full width
            // (±Width/2).
            case jjkmo.mtsip:
                triangles = new jjkjh[3];
                triangles[index++] = new jjkjh(position.X, position.Y - size.Height / 2, colorValue,
            0, 0, 0);
                triangles[index++] = new jjkjh(position.X + size.Width / 2, position.Y + size.Height / 2, colorValue,
                       0, 0, 0);
                triangles[index++] = new jjkjh(position.X - size.Width / 2, position.Y + size.Height / 2, colorValue,
                       0, 0, 0);
                break;
            // Vertically mirrored narrow triangle: apex at Y + Height/2, base at Y - Height/2. The
            // two base vertices are listed in the opposite X order to the unmirrored case, so the
            // winding stays the same as the other shapes.
            case jjkmo.mtsio:
                triangles = new jjkjh[3];
                triangles[index++] = new jjkjh(position.X, position.Y + size.Height / 2, colorValue,
            0, 0, 0);
                triangles[index++] = new jjkjh(position.X - size.Width / 4, position.Y - size.Height / 2, colorValue,
                       0, 0, 0);
                triangles[index++] = new jjkjh(position.X + size.Width / 4, position.Y - size.Height / 2, colorValue,
                       0, 0, 0);
                break;
            // Vertically mirrored full-width triangle, with the base order swapped for the same
            // winding reason.
            case jjkmo.mtsiq:
                triangles = new jjkjh[3];
                triangles[index++] = new jjkjh(position.X, position.Y + size.Height / 2, colorValue,
            0, 0, 0);
                triangles[index++] = new jjkjh(position.X - size.Width / 2, position.Y - size.Height / 2, colorValue,
                       0, 0, 0);
                triangles[index++] = new jjkjh(position.X + size.Width / 2, position.Y - size.Height / 2, colorValue,
                       0, 0, 0);
                break;
            case jjkmo.mtsin:
                {
                    // Narrower variant of the two-tone shape with the same 20-triangle layout. The
                    // horizontal extent is cut to two thirds of the width, and the column step is
                    // a fifteenth of the width, so each step is the same share of the narrower
                    // extent as in the wide variant.
                    triangles = new jjkjh[60];
                    float narrowStepX = size.Width / 15;
                    float narrowStepY = size.Height / 20;

                    // Example with Width = 30 at X = 0: maxX = 10, minX = -10, narrowStepX = 2, so
                    // narrowRight1 = 8, narrowRight2 = 6, narrowLeft1 = -8, narrowLeft2 = -6.
                    maxX = position.X + size.Width / 3;
                    minX = position.X - size.Width / 3;
                    maxY = position.Y + size.Height / 2;
                    minY = maxY - size.Height;
                    float narrowRight1 = maxX - narrowStepX;
                    float narrowRight2 = maxX - 2 * narrowStepX;
                    float narrowLeft1 = minX + narrowStepX;
                    float narrowLeft2 = minX + 2 * narrowStepX;
                    float narrowTop1 = maxY - narrowStepY;
                    // Unlike the wide variant, this row is lowered by one extra unit. Only the two
                    // outer upper triangles that touch maxX or minX at this height use it.
                    float narrowTop2 = maxY - 2 * narrowStepY - 1;
                    float narrowRow1 = minY + narrowStepY;
                    float narrowRow2 = minY + 2 * narrowStepY;
                    float narrowRow3 = minY + 3 * narrowStepY;
                    float narrowRow4 = minY + 4 * narrowStepY;
                    float narrowRow5 = minY + 5 * narrowStepY;

                    triangles[index++] = new jjkjh(maxX, narrowRow3, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(maxX, narrowTop2, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight1, narrowRow4, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowRight1, narrowRow4, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(maxX, narrowTop2, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight1, narrowTop1, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowRight1, narrowRow4, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight1, narrowTop1, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight2, narrowRow5, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowRight2, narrowRow5, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight1, narrowTop1, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight2, maxY, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowRight2, narrowRow5, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight2, maxY, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft2, narrowRow5, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowLeft2, narrowRow5, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight2, maxY, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft2, maxY, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowLeft2, narrowRow5, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft2, maxY, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow4, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow4, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft2, maxY, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowTop1, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow4, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowTop1, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(minX, narrowRow3, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(minX, narrowRow3, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowTop1, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(minX, narrowTop2, colorValue, 0, 0, 0);

                    colorValue = new ColorRD(255,
                        (byte)(3 * color.R / 4), (byte)(3 * color.G / 4), (byte)(3 * color.B / 4)).mtssf();
                    // Pulls the outer columns in by one unit for the darker lower part only. The
                    // inner columns were already computed from the old values and stay put, so in
                    // the example the dark part reaches x = ±9 while the upper part still touches
                    // ±10.
                    maxX -= 1; minX += 1;

                    triangles[index++] = new jjkjh(narrowRight1, narrowRow4, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight2, narrowRow5, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft2, narrowRow5, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowRight1, narrowRow4, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft2, narrowRow5, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow4, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(maxX, narrowRow3, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight1, narrowRow4, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow4, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(maxX, narrowRow3, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow4, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(minX, narrowRow3, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(maxX, narrowRow2, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(maxX, narrowRow3, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(minX, narrowRow3, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(maxX, narrowRow2, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(minX, narrowRow3, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(minX, narrowRow2, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(maxX, narrowRow2, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(minX, narrowRow2, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight1, narrowRow1, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowRight1, narrowRow1, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(minX, narrowRow2, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow1, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowRight1, narrowRow1, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow1, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowRight2, minY, colorValue, 0, 0, 0);

                    triangles[index++] = new jjkjh(narrowRight2, minY, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft1, narrowRow1, colorValue, 0, 0, 0);
                    triangles[index++] = new jjkjh(narrowLeft2, minY, colorValue, 0, 0, 0);
                    break;
                }
            // Vertices come from the mtqhe helper with the same colour passed twice plus two extra
            // mode values; triangles stays null.
            case jjkmo.mtsim:
                fill = mtqhe(position, null, true, size.Width, size.Height, 0, 0, colorValue, colorValue, jjkms.mtsiy, jjkmp.mtrbe);
                break;
        }

        // Both arrays are stored before mtraw runs, so mtraw sees the final choice of explicit
        // triangles or helper fill for this shape.
        mesh.mtqzt = triangles;
        mesh.mtqzv = fill;
        mesh.mtraw();
        // mtqib takes the mesh by reference and may replace it, so the value returned is whatever
        // the variable holds after this call.
        mtqib(ref mesh, false);
        return mesh;
    }

    /// <summary>
    /// Builds a closed box of the given size centred on center, with every edge bevelled by
    /// rounding. Each face is an inner rectangle inset by rounding. Each of the 12 edges is one
    /// flat quad joining two neighbouring faces, and each of the 8 corners is one triangle joining
    /// three faces, so the rounding is approximated by flat chamfers.
    /// </summary>
    public override jjksk mudwt(float width, float height, float depth, float rounding,
        Vector3 center, ColorRD color)
    {
        int colorValue = color.mtssf();
        // Negative rounding is treated as none; combined with the clamps below, rounding ends up
        // between 0 and half of the smallest dimension.
        if (rounding < 0)
        {
            rounding = 0;
        }
        // Outer bounds centred on center; for center.X = 0 and width = 10 they are -5 and 5.
        float minX = center.X - width / 2;
        float maxX = center.X + width / 2;
        float minY = center.Y - height / 2;
        float maxY = center.Y + height / 2;
        float minZ = center.Z - depth / 2;
        float maxZ = center.Z + depth / 2;
        // Make sure the roundings are not too rounded..
        // That would lead to shapes that calculate intersections in wrong places.
        if ((maxX - minX) / 2 < rounding)
            rounding = (maxX - minX) / 2;
        if ((maxY - minY) / 2 < rounding)
            rounding = (maxY - minY) / 2;
        if ((maxZ - minZ) / 2 < rounding)
            rounding = (maxZ - minZ) / 2;

        // Inner bounds, inset by rounding on every side. Example: width 10, height 4, depth 8 with
        // rounding 3 is clamped to 2 by the height, giving inner X from -3 to 3, inner Y from 0 to
        // 0 and inner Z from -2 to 2. The inner Y range has zero length, so the side faces are
        // flat and only the bevels carry the height.
        float inMinX = minX + rounding;
        float inMaxX = maxX - rounding;
        float inMinY = minY + rounding;
        float inMaxY = maxY - rounding;
        float inMinZ = minZ + rounding;
        float inMaxZ = maxZ - rounding;

        // 132 vertices = 44 triangles: 2 for each of the 6 faces, 2 for each of the 12 edge
        // bevels, and 1 for each of the 8 corners. With rounding 0 the bevel and corner triangles
        // have zero area, but they still take their slots.
        int vertexCount = 132;
        int index = 0;
        jjkjc[] vertices = new jjkjc[vertexCount];
        // Bottom face at minY, spanning the inner X and Z range.
        vertices[index++] = new jjkjc(inMaxX, minY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, minY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, minY, inMinZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, minY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, minY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, minY, inMaxZ, ref colorValue);

        // Four bottom corner triangles, each joining a bottom-face corner to the matching points
        // on the two side faces.
        vertices[index++] = new jjkjc(inMinX, minY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMaxX, minY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, maxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMaxX, minY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMinZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, minY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, minZ, ref colorValue);

        // Bottom edge bevels: one quad per edge, linking the bottom face edge at minY to the side
        // face edge at inMinY.
        vertices[index++] = new jjkjc(minX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, minY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, minY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, minY, inMinZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, minY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, maxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMaxX, minY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, minY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(maxX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, minY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMinZ, ref colorValue);

        vertices[index++] = new jjkjc(inMaxX, minY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, minY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMaxX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, minY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, minZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, minY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, minY, inMinZ, ref colorValue);

        // The four vertical side faces, each at an outer X or Z limit and spanning inMinY to
        // inMaxY.
        vertices[index++] = new jjkjc(minX, inMaxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMaxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMaxY, inMinZ, ref colorValue);

        vertices[index++] = new jjkjc(inMaxX, inMaxY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMaxY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMaxY, maxZ, ref colorValue);

        vertices[index++] = new jjkjc(maxX, inMaxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, inMaxY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, minZ, ref colorValue);

        // Vertical edge bevels, each linking two adjacent side faces across one vertical edge of
        // the box.
        vertices[index++] = new jjkjc(minX, inMaxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMaxY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMaxY, minZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, inMaxY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMaxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMaxY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(maxX, inMaxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, maxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMaxX, inMaxY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMinY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMinY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMinZ, ref colorValue);

        // Four top corner triangles, mirroring the bottom corners at maxY and inMaxY.
        vertices[index++] = new jjkjc(inMaxX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMaxX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, minZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMaxY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMaxY, inMinZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMaxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMaxY, maxZ, ref colorValue);

        // Top edge bevels, linking each side face edge at inMaxY to the top face edge at maxY.
        vertices[index++] = new jjkjc(inMaxX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(maxX, inMaxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, maxY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMaxY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, inMaxY, minZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, maxY, inMinZ, ref colorValue);

        vertices[index++] = new jjkjc(minX, inMaxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMaxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(minX, inMaxY, inMaxZ, ref colorValue);

        vertices[index++] = new jjkjc(inMinX, inMaxY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, maxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, inMaxY, maxZ, ref colorValue);

        // Top face at maxY; after it, index equals vertexCount.
        vertices[index++] = new jjkjc(inMinX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, maxY, inMaxZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMinX, maxY, inMinZ, ref colorValue);
        vertices[index++] = new jjkjc(inMaxX, maxY, inMaxZ, ref colorValue);

        jjklc mesh = new jjklc(this);
        mesh.mtran = PrimitiveTopology.TriangleList;
        // The mesh takes the vertex array itself, and mtrao takes the count actually written
        // (132). mtqzr is set to the jjklc.qmcfl member named like the mtqzy field that holds the
        // data.
        mesh.mtqzy = vertices;
        mesh.mtrao = index;
        mesh.mtraq = 28;
        mesh.mtqzr = jjklc.qmcfl.mtqzy;

        // mtrry runs after the array is stored. Because arrays are shared by reference, any
        // in-place change it makes to the elements is seen by the mesh.
        mtrry(mesh.mtqzy, true, mesh.mtran == PrimitiveTopology.TriangleList);
        return mesh;
    }

    /// <summary>
    /// Builds a plain box of the given size centred on center from 12 triangles (two per face),
    /// with one colour on every vertex.
    /// </summary>
    public override jjksk mudwp(float width, float height, float depth, Vector3 center, ColorRD color)
    {
        jjklc mesh = new jjklc(this);
        mesh.mtran = PrimitiveTopology.TriangleList;
        // 12 triangles × 3 vertices = 36, with one vertex per triangle corner and no sharing
        // through indices.
        int vertexCount = unchecked(12 * 3);
        jjkjc[] vertices = new jjkjc[vertexCount];
        int colorValue = color.mtssf();
        // Colour is written before any positions by setting fields directly on the new array
        // slots. This works only because jjkjc is a value type; a new array of a class type would
        // hold nulls.
        for (int i = 0; i < vertexCount; i++)
        {
            vertices[i].mtpzj = colorValue;
        }

        Vector3 backBottomLeft, backBottomRight, backTopRight, backTopLeft, frontBottomLeft, frontBottomRight, frontTopRight, frontTopLeft;
        // The eight box corners; back uses -depth/2 on Z, front +depth/2, bottom -height/2 on Y
        // and left -width/2 on X. For a 2×2×2 box at the origin they are the ±1 combinations.
        backBottomLeft = new Vector3(center.X - width / 2, center.Y - height / 2, center.Z - depth / 2);
        backBottomRight = new Vector3(center.X + width / 2, center.Y - height / 2, center.Z - depth / 2);
        backTopRight = new Vector3(center.X + width / 2, center.Y + height / 2, center.Z - depth / 2);
        backTopLeft = new Vector3(center.X - width / 2, center.Y + height / 2, center.Z - depth / 2);
        frontBottomLeft = new Vector3(center.X - width / 2, center.Y - height / 2, center.Z + depth / 2);
        frontBottomRight = new Vector3(center.X + width / 2, center.Y - height / 2, center.Z + depth / 2);
        frontTopRight = new Vector3(center.X + width / 2, center.Y + height / 2, center.Z + depth / 2);
        frontTopLeft = new Vector3(center.X - width / 2, center.Y + height / 2, center.Z + depth / 2);

        int index = 0;

        // Back face at minimum Z, as two triangles sharing the backTopLeft–backBottomRight
        // diagonal.
        vertices[index++].mtpzl = backBottomLeft;
        vertices[index++].mtpzl = backTopLeft;
        vertices[index++].mtpzl = backBottomRight;
        vertices[index++].mtpzl = backTopLeft;
        vertices[index++].mtpzl = backTopRight;
        vertices[index++].mtpzl = backBottomRight;

        // Front face at maximum Z, listed from the right side so that, seen from outside, it turns
        // the same way as the back face.
        vertices[index++].mtpzl = frontBottomRight;
        vertices[index++].mtpzl = frontTopRight;
        vertices[index++].mtpzl = frontBottomLeft;
        vertices[index++].mtpzl = frontTopRight;
        vertices[index++].mtpzl = frontTopLeft;
        vertices[index++].mtpzl = frontBottomLeft;

        // Left face at minimum X.
        vertices[index++].mtpzl = frontBottomLeft;
        vertices[index++].mtpzl = frontTopLeft;
        vertices[index++].mtpzl = backBottomLeft;
        vertices[index++].mtpzl = frontTopLeft;
        vertices[index++].mtpzl = backTopLeft;
        vertices[index++].mtpzl = backBottomLeft;

        // Right face at maximum X, split along the backTopRight–frontBottomRight diagonal.
        vertices[index++].mtpzl = backTopRight;
        vertices[index++].mtpzl = frontTopRight;
        vertices[index++].mtpzl = frontBottomRight;
        vertices[index++].mtpzl = frontBottomRight;
        vertices[index++].mtpzl = backBottomRight;
        vertices[index++].mtpzl = backTopRight;

        // Bottom face at minimum Y.
        vertices[index++].mtpzl = backBottomLeft;
        vertices[index++].mtpzl = frontBottomRight;
        vertices[index++].mtpzl = frontBottomLeft;
        vertices[index++].mtpzl = frontBottomRight;
        vertices[index++].mtpzl = backBottomLeft;
        vertices[index++].mtpzl = backBottomRight;

        // Top face at maximum Y; after it, index is 36.
        vertices[index++].mtpzl = backTopLeft;
        vertices[index++].mtpzl = frontTopLeft;
        vertices[index++].mtpzl = backTopRight;
        vertices[index++].mtpzl = frontTopLeft;
        vertices[index++].mtpzl = frontTopRight;
        vertices[index++].mtpzl = backTopRight;

        // Here mtrry runs before the array is stored on the mesh. Because mesh.mtqzy then receives
        // the same array reference, the outcome matches calling it afterwards, as mudwt does.
        mtrry(vertices, true, mesh.mtran == PrimitiveTopology.TriangleList);
        mesh.mtqzy = vertices;
        mesh.mtrao = index;
        mesh.mtraq = 28;
        mesh.mtqzr = jjklc.qmcfl.mtqzy;
        return mesh;
    }

    /// <summary>
    /// Builds a flat triangle fan: each pair of consecutive points forms one triangle with center,
    /// all in one colour. clockwise chooses which of the two rim points comes first, which reverses
    /// each triangle's winding. Points are joined in array order only, so the fan is closed back to
    /// the first point only if the caller repeats that point at the end.
    /// </summary>
    public override jjksk mudxr(PointF center, PointF[] points, ColorRD color, bool clockwise)
    {
        jjklc mesh = new jjklc(this);
        // A null points array throws here; an empty one gives an empty vertex array and writes
        // nothing.
        int pointCount = points.Length;
        // The array holds three slots per point, but the loops write only pointCount - 1
        // triangles, so the last three slots keep their default values. With 4 points the array
        // has 12 slots, triangles fill slots 0 to 8, and slots 9 to 11 stay default.
        jjkje[] vertices = new jjkje[pointCount * 3];

        mesh.mtran = PrimitiveTopology.TriangleList;

        int colorValue = color.mtssf();
        if (clockwise)
        {
            // Triangle i uses slots 3i to 3i+2: the center first, then points[i] and points[i + 1]
            // in that order.
            for (int i = 0; i < pointCount - 1; i++)
            {
                vertices[i * 3] = new jjkje(center.X, center.Y, colorValue);
                vertices[i * 3 + 1] = new jjkje(points[i].X, points[i].Y, colorValue);
                vertices[i * 3 + 2] = new jjkje(points[i + 1].X, points[i + 1].Y, colorValue);
            }
        }
        else
        {
            // Same triangles with the two rim points swapped, giving the opposite winding for the
            // same outline.
            for (int i = 0; i < pointCount - 1; i++)
            {
                vertices[i * 3] = new jjkje(center.X, center.Y, colorValue);
                vertices[i * 3 + 1] = new jjkje(points[i + 1].X, points[i + 1].Y, colorValue);
                vertices[i * 3 + 2] = new jjkje(points[i].X, points[i].Y, colorValue);
            }
        }

        mesh.mtqzv = vertices;
        // The count covers the whole array, including the three trailing default slots.
        mesh.mtrao = vertices.Length;
        mesh.mtraq = 3 * 4;
        mesh.mtqzr = jjklc.qmcfl.mtqzv;
        // As in mudxq, mtqib may replace the mesh through its ref parameter, and the value
        // returned is the one left in the variable.
        mtqib(ref mesh, false);
        return mesh;
    }
}
