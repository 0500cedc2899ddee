/*
 * Builds GPU vertex data for tavuf render objects and holds a few device helpers for the tavum
 * rendering engine. Each geometry method takes a tawbn by reference and reuses it when it is
 * already a tavuf, otherwise creates one and writes it back. It then fills one vertex array (tawbl
 * or tawbm at stride 16, tavsf at stride 28, bare Vector3 at stride 12), sets the topology, vertex
 * count rbfkk, stride rbfkm and array kind rbfjn. Some results are handed to rbqyx, rbesm or
 * rbers, which return the finished object that replaces the reference. The remaining members
 * describe format-support flags, obtain a render-target texture and set up a pixel-space
 * orthographic projection.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using tawen = ElvaRo.RenderingEngine.RenderingEngineBase;
using ElvaRo.RenderingDefinitions;

internal partial class tavum : tawen, tavwt
{
    /// <summary>
    /// Builds a wireframe over a grid of avwyh columns by avwyi rows. Positions come from
    /// avwyk[column][row] and are shifted by avwyr. Per-vertex colours come from avwyl in row-major
    /// order (row * avwyh + column) when avwys is set, otherwise from avwyn. Scalar values come
    /// from avwyu[column, row] when avwyt selects value vertices. Every grid point emits a segment
    /// to its right neighbour and one to the point below, so edges are never duplicated.
    /// </summary>
    public override void rbrcf(int avwyh, int avwyi, ref tawbn avwyj, ref Vector3[][] avwyk, ref int[] avwyl, tavwb avwym, int avwyn, float avwyo, tavvz avwyp, int avwyq, Vector3 avwyr, bool avwys, bool avwyt, float[,] avwyu)
    {
        tavuf graphics = null;
        // An existing tavuf is refilled in place. Any other object, including null, is replaced by
        // a new tavuf that is written back through the ref parameter.
        if (avwyj is tavuf)
        {
            graphics = avwyj as tavuf;
        }
        else
        {
            graphics = new tavuf(this);
            avwyj = graphics;
        }
        // The rbfjt style fills vertex arrays here directly. Every other style builds flat point
        // lists and hands them to rbesm or rbqyx in the else branch.
        if (avwym == tavwb.rbfjt)
        {
            int index = 0;
            // Only the rbgto pattern draws points. All other patterns use a line list, two
            // vertices per segment.
            if (avwyp == tavvz.rbgto)
            {
                graphics.rbfkj = PrimitiveTopology.PointList;
            }
            else
            {
                graphics.rbfkj = PrimitiveTopology.LineList;
            }
            System.Collections.Generic.List<tawbl> colorVertices = null;
            System.Collections.Generic.List<tawbm> valueVertices = null;
            // The rbgsl pattern has a fixed vertex count, so arrays are allocated up front. Other
            // patterns go through rbifa, whose output length is not known in advance, so they
            // collect into lists instead.
            if (avwyp == tavvz.rbgsl)
            {
                // Horizontal segments are (columns - 1) per row and vertical ones (rows - 1) per
                // column. With 3 columns and 2 rows that is 2*2 + 3*1 = 7 segments, so 14
                // vertices.
                int rowSegments = avwyi * (avwyh - 1);
                int segmentCount = rowSegments + avwyh * (avwyi - 1);
                if (avwyt)
                {
                    // Value vertices (tawbm) carry a scalar per vertex instead of a packed colour.
                    graphics.rbfjw = new tawbm[segmentCount * 2];
                    graphics.rbfkm = 16;
                    graphics.rbfjn = tavuf.ppejf.rbfjw;
                }
                else
                {
                    graphics.rbfjt = new tawbl[segmentCount * 2];
                    graphics.rbfkm = 16;
                    graphics.rbfjn = tavuf.ppejf.rbfjt;
                }
            }
            else
            {
                // Starting capacity only; the lists grow as rbifa adds vertices.
                colorVertices = new System.Collections.Generic.List<tawbl>(500);
                valueVertices = new System.Collections.Generic.List<tawbm>(500);
            }
            for (int row = 0; row < avwyi; row++)
            {
                // Pattern phase starts fresh for each row. Within a row it runs on across
                // horizontal and vertical segments in the order they are emitted, so a dash can
                // continue from one segment into the next.
                float patternPosition = 0f;
                int patternIndex = 0;
                bool patternOn = true;
                for (int column = 0; column < avwyh; column++)
                {
                    if (avwyp == tavvz.rbgsl)
                    {
                        if (avwyt)
                        {
                            // The last column has no right neighbour, so it contributes only its
                            // vertical segment.
                            if (column < avwyh - 1)
                            {
                                graphics.rbfjw[index].rbejm = avwyk[column][row] + avwyr;
                                graphics.rbfjw[index++].Value = avwyu[column, row];
                                graphics.rbfjw[index].rbejm = avwyk[column + 1][row] + avwyr;
                                graphics.rbfjw[index++].Value = avwyu[column + 1, row];
                            }
                            // The last row has no row below, so it contributes only horizontal
                            // segments.
                            if (row < avwyi - 1)
                            {
                                graphics.rbfjw[index].rbejm = avwyk[column][row] + avwyr;
                                graphics.rbfjw[index++].Value = avwyu[column, row];
                                graphics.rbfjw[index].rbejm = avwyk[column][row + 1] + avwyr;
                                graphics.rbfjw[index++].Value = avwyu[column, row + 1];
                            }
                        }
                        else
                        {
                            if (column < avwyh - 1)
                            {
                                graphics.rbfjt[index].rbejm = avwyk[column][row] + avwyr;
                                if (avwys)
                                {
                                    // The colour array is indexed row-major while positions are
                                    // indexed [column][row]. Both therefore describe the same grid
                                    // point.
                                    graphics.rbfjt[index].Color = avwyl[row * avwyh + column];
                                }
                                else
                                {
                                    graphics.rbfjt[index].Color = avwyn;
                                }
                                index++;
                                graphics.rbfjt[index].rbejm = avwyk[column + 1][row] + avwyr;
                                if (avwys)
                                {
                                    graphics.rbfjt[index].Color = avwyl[row * avwyh + column + 1];
                                }
                                else
                                {
                                    graphics.rbfjt[index].Color = avwyn;
                                }
                                index++;
                            }
                            if (row < avwyi - 1)
                            {
                                graphics.rbfjt[index].rbejm = avwyk[column][row] + avwyr;
                                if (avwys)
                                {
                                    graphics.rbfjt[index].Color = avwyl[row * avwyh + column];
                                }
                                else
                                {
                                    graphics.rbfjt[index].Color = avwyn;
                                }
                                index++;
                                graphics.rbfjt[index].rbejm = avwyk[column][row + 1] + avwyr;
                                if (avwys)
                                {
                                    // The vertical end point is one row further down, so its
                                    // colour index is a whole row later: (row + 1) * avwyh +
                                    // column.
                                    graphics.rbfjt[index].Color = avwyl[(row + 1) * avwyh + column];
                                }
                                else
                                {
                                    graphics.rbfjt[index].Color = avwyn;
                                }
                                index++;
                            }
                        }
                    }
                    else
                    {
                        if (avwyt)
                        {
                            if (column < avwyh - 1)
                            {
                                Vector3 start = avwyk[column][row] + avwyr;
                                float value = avwyu[column, row];
                                Vector3 end = avwyk[column + 1][row] + avwyr;
                                float value2 = avwyu[column + 1, row];
                                // rbifa splits the segment according to pattern avwyp and
                                // parameter avwyq. The three ref arguments carry the pattern state
                                // over to the next call.
                                valueVertices.AddRange(this.rbifa(start, end, avwyp, avwyq, value, value2, ref patternPosition, ref patternIndex, ref patternOn));
                            }
                            if (row < avwyi - 1)
                            {
                                Vector3 start2 = avwyk[column][row] + avwyr;
                                float value3 = avwyu[column, row];
                                Vector3 end2 = avwyk[column][row + 1] + avwyr;
                                float value4 = avwyu[column, row + 1];
                                valueVertices.AddRange(this.rbifa(start2, end2, avwyp, avwyq, value3, value4, ref patternPosition, ref patternIndex, ref patternOn));
                            }
                        }
                        else
                        {
                            if (column < avwyh - 1)
                            {
                                Vector3 start3 = avwyk[column][row];
                                // The offset is added before rbifa is called, so the pattern is
                                // laid out along the already shifted segment.
                                start3 += avwyr;
                                int color = 0;
                                if (avwys)
                                {
                                    color = avwyl[row * avwyh + column];
                                }
                                else
                                {
                                    color = avwyn;
                                }
                                Vector3 end3 = avwyk[column + 1][row];
                                end3 += avwyr;
                                int color2 = 0;
                                if (avwys)
                                {
                                    color2 = avwyl[row * avwyh + column + 1];
                                }
                                else
                                {
                                    color2 = avwyn;
                                }
                                colorVertices.AddRange(this.rbifa(start3, end3, avwyp, avwyq, color, color2, ref patternPosition, ref patternIndex, ref patternOn));
                            }
                            if (row < avwyi - 1)
                            {
                                Vector3 start4 = avwyk[column][row];
                                start4 += avwyr;
                                int color3 = 0;
                                if (avwys)
                                {
                                    color3 = avwyl[row * avwyh + column];
                                }
                                else
                                {
                                    color3 = avwyn;
                                }
                                Vector3 end4 = avwyk[column][row + 1];
                                end4 += avwyr;
                                int color4 = 0;
                                if (avwys)
                                {
                                    color4 = avwyl[(row + 1) * avwyh + column];
                                }
                                else
                                {
                                    color4 = avwyn;
                                }
                                colorVertices.AddRange(this.rbifa(start4, end4, avwyp, avwyq, color3, color4, ref patternPosition, ref patternIndex, ref patternOn));
                            }
                        }
                    }
                }
            }
            // Patterned output is copied from the lists into the vertex arrays only after the
            // whole grid has been walked.
            if (avwyp != tavvz.rbgsl)
            {
                if (avwyt)
                {
                    graphics.rbfjw = valueVertices.ToArray();
                    graphics.rbfkm = 16;
                }
                else
                {
                    graphics.rbfjt = colorVertices.ToArray();
                    graphics.rbfkm = 16;
                }
            }
        }
        else
        {
            // Same segment count as above. The points, together with either values or colours, are
            // collected for rbesm or rbqyx to build the object.
            int rowSegments = avwyi * (avwyh - 1);
            int segmentCount = rowSegments + avwyh * (avwyi - 1);
            Vector3[] points = new Vector3[segmentCount * 2];
            ColorRD[] colors = null;
            float[] values = null;
            if (avwyt)
            {
                values = new float[segmentCount * 2];
            }
            else
            {
                colors = new ColorRD[segmentCount * 2];
            }
            // Fallback colour used for every vertex when neither values nor per-point colours are
            // requested.
            ColorRD lineColor = (ColorRD)avwyn;
            int pointIndex = 0;
            for (int row = 0; row < avwyi; row++)
            {
                for (int column = 0; column < avwyh; column++)
                {
                    if (column < avwyh - 1)
                    {
                        points[pointIndex] = avwyk[column][row] + avwyr;
                        if (avwyt)
                        {
                            values[pointIndex] = avwyu[column, row];
                        }
                        else if (avwys)
                        {
                            // Packed colours are converted with ColorRD.FromArgb here, unlike the
                            // direct path, which stores the packed integer as is.
                            colors[pointIndex] = ColorRD.FromArgb(avwyl[row * avwyh + column]);
                        }
                        else
                        {
                            colors[pointIndex] = lineColor;
                        }
                        points[pointIndex + 1] = avwyk[column + 1][row] + avwyr;
                        if (avwyt)
                        {
                            values[pointIndex + 1] = avwyu[column + 1, row];
                        }
                        else if (avwys)
                        {
                            colors[pointIndex + 1] = ColorRD.FromArgb(avwyl[row * avwyh + column + 1]);
                        }
                        else
                        {
                            colors[pointIndex + 1] = lineColor;
                        }
                        pointIndex += 2;
                    }
                    if (row < avwyi - 1)
                    {
                        points[pointIndex] = avwyk[column][row] + avwyr;
                        if (avwyt)
                        {
                            values[pointIndex] = avwyu[column, row];
                        }
                        else if (avwys)
                        {
                            colors[pointIndex] = ColorRD.FromArgb(avwyl[row * avwyh + column]);
                        }
                        else
                        {
                            colors[pointIndex] = lineColor;
                        }
                        points[pointIndex + 1] = avwyk[column][row + 1] + avwyr;
                        if (avwyt)
                        {
                            values[pointIndex + 1] = avwyu[column, row + 1];
                        }
                        else if (avwys)
                        {
                            colors[pointIndex + 1] = ColorRD.FromArgb(avwyl[(row + 1) * avwyh + column]);
                        }
                        else
                        {
                            colors[pointIndex + 1] = lineColor;
                        }
                        pointIndex += 2;
                    }
                }
            }
            // rbesm receives scalar values and rbqyx receives colours. Both return the object that
            // replaces avwyj, so any tavuf passed in is not reused on this path.
            if (avwyt)
            {
                avwyj = this.rbesm(points, true, avwyo, avwym, avwyp, avwyq, tavwa.rbejn, values);
            }
            else
            {
                avwyj = this.rbqyx(points, true, avwyo, avwym, avwyp, avwyq, tavwa.rbejn, colors, tavwd.rbgtu);
            }
            // From here on, graphics refers to the object the builder returned.
            graphics = (avwyj as tavuf);
        }
        // The vertex count comes from the first non-null array in this order. With two arrays set,
        // only the first one found determines rbfkk and the stride.
        if (graphics.rbfjw != null)
        {
            graphics.rbfkk = graphics.rbfjw.Length;
            graphics.rbfkm = 16;
        }
        else if (graphics.rbfjt != null)
        {
            graphics.rbfkk = graphics.rbfjt.Length;
            graphics.rbfkm = 16;
        }
        else if (graphics.rbfju != null)
        {
            graphics.rbfkk = graphics.rbfju.Length;
            graphics.rbfkm = 28;
        }
        else if (graphics.rbfjv != null)
        {
            graphics.rbfkk = graphics.rbfjv.Length;
            graphics.rbfkm = 28;
        }
        // Called once the array, count and stride are in place.
        graphics.rbrfh();
    }

    /// <summary>
    /// Draws a list of polylines avwyj in colour avwyk, shifted by avwym. A width avwyl of at most
    /// 1 gives a single bare-position line list. A wider width builds one rbqyx part per polyline
    /// with thickness avwyn and merges the parts.
    /// </summary>
    public override void rbrcg(ref tawbn avwyh, int avwyi, System.Collections.Generic.List<Vector3[]> avwyj, int avwyk, double avwyl, Vector3 avwym, double avwyn = 0.0)
    {
        if (avwyl <= 1.0)
        {
            tavuf lines = null;
            if (avwyh is tavuf)
            {
                lines = (avwyh as tavuf);
            }
            else
            {
                lines = new tavuf(this);
                avwyh = lines;
            }
            lines.rbfkj = PrimitiveTopology.LineList;
            // avwyi must equal the total number of segments across all polylines. For example,
            // polylines of 3 and 2 points give 2 + 1 = 3 segments, so 6 vertices.
            lines.rbfkk = avwyi * 2;
            // Stride 12 matches a Vector3 with no colour. The colour is kept on the object in
            // rbfkc instead.
            lines.rbfkm = 12;
            lines.rbfjn = tavuf.ppejf.rbfjx;
            lines.rbfkc = avwyk;
            lines.rbfjx = new Vector3[lines.rbfkk];
            int vertexIndex = 0;
            foreach (Vector3[] polyline in avwyj)
            {
                // Polylines with fewer than two points give no segments and are skipped.
                int segmentCount = polyline.Length - 1;
                if (segmentCount > 0)
                {
                    int pointIndex = 0;
                    while (pointIndex < segmentCount)
                    {
                        // Each segment writes its start point, then its end point. pointIndex
                        // advances once per pair, so the end point becomes the start of the next
                        // segment.
                        lines.rbfjx[vertexIndex].X = polyline[pointIndex].X + avwym.X;
                        lines.rbfjx[vertexIndex].Y = polyline[pointIndex].Y + avwym.Y;
                        lines.rbfjx[vertexIndex++].Z = polyline[pointIndex++].Z + avwym.Z;
                        lines.rbfjx[vertexIndex].X = polyline[pointIndex].X + avwym.X;
                        lines.rbfjx[vertexIndex].Y = polyline[pointIndex].Y + avwym.Y;
                        lines.rbfjx[vertexIndex++].Z = polyline[pointIndex].Z + avwym.Z;
                    }
                }
            }
        }
        else
        {
            tawbn[] parts = new tawbn[avwyj.Count];
            int partIndex = 0;
            foreach (Vector3[] polyline in avwyj)
            {
                // Each polyline becomes its own part with the rbgsl pattern and the rbgtt setting.
                parts[partIndex] = this.rbqyx(polyline, false, (float)avwyn, tavwb.rbejn, tavvz.rbgsl, 1, tavwa.rbejn, (ColorRD)avwyk, tavwd.rbgtt);
                partIndex++;
            }
            // The previous object is passed to tawbn.rbiae before the reference is overwritten
            // with the merged result.
            tawbn.rbiae(ref avwyh);
            // rbers combines all parts into one object.
            avwyh = (this.rbers(new System.Collections.Generic.List<tawbn>(parts), false, true) as tavuf);
        }
    }

    /// <summary>
    /// Builds a surface of avwyv strips, each of avwyu quads. A quad spans consecutive points of
    /// avwyx (top edge) and avwyw (base edge), with colours from avwyy. Optionally an outline of
    /// the quad edges is built into avwyj, shifted by avwys.
    /// </summary>
    public override void rbrch(ref tawbn avwyh, ref tawbn avwyi, ref tawbn avwyj, tawen.jjbmd avwyk, tavwj avwyl, bool avwym, bool avwyn, int avwyo, float avwyp, tavvz avwyq, int avwyr, Vector3 avwys, tavwb avwyt, int avwyu, int avwyv, ref Vector3[][] avwyw, ref Vector3[][] avwyx, ref PointDouble3DColored[,] avwyy, double avwyz, ColorRD avwza, bool avwzb, bool avwzc, ref object avwzd, ref object avwze, ref tavvy avwzf)
    {
        // Each segment contributes two triangles (6 vertices); avwyu segments per strip are
        // reserved, e.g. avwyu=10 gives 60 per strip, all filled by the loop
        // below.
        int stripVertexCount = avwyu * 6;
        // The total is avwyv strips times the per-strip count. For example, 3 strips of 10
        // segments need 180 vertices.
        int vertexCount = avwyv * stripVertexCount;
        tavuf surface = null;
        if (avwyh is tavuf)
        {
            surface = (avwyh as tavuf);
        }
        else
        {
            surface = new tavuf(this);
            surface.rbfkj = PrimitiveTopology.TriangleList;
            avwyh = surface;
        }
        // The vertex array is reallocated only when the required size changes. Otherwise it is
        // overwritten in place.
        if (surface.rbfju == null || vertexCount != surface.rbfju.Length)
        {
            surface.rbfju = new tavsf[vertexCount];
            surface.rbfkk = vertexCount;
            avwyh = surface;
        }
        surface.rbfkm = 28;
        surface.rbfjn = tavuf.ppejf.rbfju;
        // Both ref parameters end up pointing to the same surface object.
        avwyi = avwyh;
        int index = 0;
        PointDouble3DColored nextPoint;
        PointDouble3DColored firstPoint;
        Vector3 baseStart = default(Vector3);
        Vector3 baseEnd = default(Vector3);
        Vector3 topStart = default(Vector3);
        Vector3 topEnd = default(Vector3);
        // Uniform fill colour used whenever colours are not taken per point.
        int fillColor = avwza.rbhbh();
        int startColor = 0;
        int endColor = 0;
        // Picks whether surface vertices take their colours from avwyy points or from the fill
        // colour.
        bool colorByPoint = avwyk == tawen.jjbmd.rbgrq;
        bool storePointColors = avwyl == tavwj.rbgrm;
        // pointColors mirrors the vertex slots. Entries are written only when storePointColors is
        // set and otherwise stay zero; the outline reads them when usePointColors is set.
        int[] pointColors = new int[vertexCount];
        int startPointColor = 0;
        int endPointColor = 0;
        for (int strip = 0; strip < avwyv; strip++)
        {
            for (int segment = 0; segment < avwyu; segment++)
            {
                // The first segment of a strip loads its start edge from the input arrays. Later
                // segments reuse the previous end edge, so each strip is continuous.
                if (segment == 0)
                {
                    firstPoint = avwyy[segment, strip];
                    topStart = avwyx[segment][strip];
                    baseStart = avwyw[segment][strip];
                    startPointColor = firstPoint.Color;
                    if (colorByPoint)
                    {
                        startColor = startPointColor;
                    }
                    else
                    {
                        startColor = fillColor;
                    }
                }
                else
                {
                    // Carrying the end over avoids reading the same input point twice.
                    baseStart = baseEnd;
                    topStart = topEnd;
                    startPointColor = endPointColor;
                    if (colorByPoint)
                    {
                        startColor = endColor;
                    }
                    else
                    {
                        startColor = fillColor;
                    }
                }
                // Index segment + 1 is read, so the first dimension of avwyw, avwyx and avwyy
                // needs avwyu + 1 entries per strip.
                nextPoint = avwyy[segment + 1, strip];
                topEnd = avwyx[segment + 1][strip];
                baseEnd = avwyw[segment + 1][strip];
                endPointColor = nextPoint.Color;
                if (colorByPoint)
                {
                    endColor = endPointColor;
                }
                else
                {
                    endColor = fillColor;
                }
                // Vertex slots per quad are 0 topStart, 1 baseStart, 2 topEnd, 3 topEnd, 4
                // baseStart, 5 baseEnd. That gives triangles (topStart, baseStart, topEnd) and
                // (topEnd, baseStart, baseEnd). The outline code depends on this slot order.
                surface.rbfju[index].Color = startColor;
                if (storePointColors)
                {
                    pointColors[index] = startPointColor;
                }
                surface.rbfju[index++].rbejm = topStart;
                surface.rbfju[index].Color = startColor;
                if (storePointColors)
                {
                    pointColors[index] = startPointColor;
                }
                surface.rbfju[index++].rbejm = baseStart;
                surface.rbfju[index].Color = endColor;
                if (storePointColors)
                {
                    pointColors[index] = endPointColor;
                }
                surface.rbfju[index++].rbejm = topEnd;
                surface.rbfju[index].Color = endColor;
                if (storePointColors)
                {
                    pointColors[index] = endPointColor;
                }
                surface.rbfju[index++].rbejm = topEnd;
                surface.rbfju[index].Color = startColor;
                if (storePointColors)
                {
                    pointColors[index] = startPointColor;
                }
                surface.rbfju[index++].rbejm = baseStart;
                surface.rbfju[index].Color = endColor;
                if (storePointColors)
                {
                    pointColors[index] = endPointColor;
                }
                surface.rbfju[index++].rbejm = baseEnd;
            }
        }
        // rbgbt processes the finished vertices unless avwzc is set. It is told whether the data
        // is a triangle list.
        if (!avwzc)
        {
            this.rbgbt<tavsf>(surface.rbfju, avwzb, surface.rbfkj == PrimitiveTopology.TriangleList);
        }
        // Outline edges are read back from the surface vertices, so the surface must be filled
        // first.
        if (avwym)
        {
            // The previous outline object in avwyj goes to tawbn.rbgkz before a new outline
            // replaces it.
            tawbn.rbgkz(avwyj);
            tavuf outline = null;
            bool usePointColors = avwyn;
            int outlineColor = avwyo;
            Vector3 corner0, corner1, corner2, corner3, corner4, corner5;
            // For non-rbfjt styles, each quad becomes its own rbqyx part and the parts are merged.
            // The rbfjt style builds one combined point array instead.
            if (avwyt != tavwb.rbfjt)
            {
                index = 0;
                System.Collections.Generic.List<tawbn> parts = new System.Collections.Generic.List<tawbn>();
                Vector3[] outlinePoints = null;
                for (int strip = 0; strip < avwyv; strip++)
                {
                    // Steps six vertex slots at a time, one quad per iteration, within this
                    // strip's range of the surface array.
                    for (int vertex = strip * stripVertexCount; vertex < strip * stripVertexCount + stripVertexCount; vertex += 6)
                    {
                        corner0 = surface.rbfju[vertex].rbejm;
                        corner1 = surface.rbfju[vertex + 1].rbejm;
                        corner2 = surface.rbfju[vertex + 2].rbejm;
                        corner3 = surface.rbfju[vertex + 3].rbejm;
                        corner4 = surface.rbfju[vertex + 4].rbejm;
                        corner5 = surface.rbfju[vertex + 5].rbejm;
                        index = 0;
                        // Only a strip's first quad adds its start edge (slots 0 and 1). Later
                        // quads share that edge with the previous quad's end edge.
                        if (vertex == strip * stripVertexCount)
                        {
                            outlinePoints = new Vector3[8];
                            outlinePoints[index++] = corner0;
                            outlinePoints[index++] = corner1;
                        }
                        else
                        {
                            outlinePoints = new Vector3[6];
                        }
                        // Endpoint pairs: top edge 0–2, base edge 4–5 and end edge 5–3. With the
                        // start edge, a first quad has 8 points and later quads have 6.
                        outlinePoints[index++] = corner0;
                        outlinePoints[index++] = corner2;
                        outlinePoints[index++] = corner4;
                        outlinePoints[index++] = corner5;
                        outlinePoints[index++] = corner5;
                        outlinePoints[index++] = corner3;
                        for (int pointIndex = 0; pointIndex < outlinePoints.Length; pointIndex++)
                        {
                            // The outline is shifted by avwys after reading the corners; the
                            // surface itself stays unshifted.
                            outlinePoints[pointIndex] += avwys;
                        }
                        // Colours follow the line-list branch below: the point colour of the
                        // matching vertex slot, or the outline colour.
                        ColorRD[] partColors = new ColorRD[outlinePoints.Length];
                        int[] colorOffsets = (outlinePoints.Length == 8) ? new int[] { 0, 1, 0, 2, 4, 5, 5, 3 } : new int[] { 0, 2, 4, 5, 5, 3 };
                        for (int colorIndex = 0; colorIndex < outlinePoints.Length; colorIndex++)
                        {
                            partColors[colorIndex] = usePointColors ? (ColorRD)pointColors[vertex + colorOffsets[colorIndex]] : (ColorRD)outlineColor;
                        }
                        tawbn part = this.rbqyx(outlinePoints, true, avwyp, avwyt, avwyq, avwyr, tavwa.rbfla, partColors, tavwd.rbgtu);
                        parts.Add(part);
                    }
                }
                // All quad outline parts become one object.
                outline = (this.rbers(parts, false, true) as tavuf);
            }
            else
            {
                // Sizes the combined array from the per-strip vertex count, while the loop writes
                // 8 points for a strip's first quad and 6 for each later one.
                int stripPointCount = stripVertexCount * 3 + 1;
                int pointCount = avwyv * stripPointCount;
                Vector3[] outlinePoints = new Vector3[pointCount * 2];
                ColorRD[] outlineColors = new ColorRD[pointCount * 2];
                index = 0;
                ColorRD lineColor = (ColorRD)outlineColor;
                for (int strip = 0; strip < avwyv; strip++)
                {
                    for (int vertex = strip * stripVertexCount; vertex < strip * stripVertexCount + stripVertexCount; vertex += 6)
                    {
                        corner0 = surface.rbfju[vertex].rbejm;
                        corner1 = surface.rbfju[vertex + 1].rbejm;
                        corner2 = surface.rbfju[vertex + 2].rbejm;
                        corner3 = surface.rbfju[vertex + 3].rbejm;
                        corner4 = surface.rbfju[vertex + 4].rbejm;
                        corner5 = surface.rbfju[vertex + 5].rbejm;
                        // Same edge order as the per-quad branch: the strip's start edge first,
                        // then the top, base and end edges of each quad.
                        if (vertex == strip * stripVertexCount)
                        {
                            outlinePoints[index].X = corner0.X + avwys.X;
                            outlinePoints[index].Y = corner0.Y + avwys.Y;
                            outlinePoints[index].Z = corner0.Z + avwys.Z;
                            if (usePointColors)
                            {
                                outlineColors[index] = (ColorRD)pointColors[vertex];
                            }
                            else
                            {
                                outlineColors[index] = lineColor;
                            }
                            index++;
                            outlinePoints[index].X = corner1.X + avwys.X;
                            outlinePoints[index].Y = corner1.Y + avwys.Y;
                            outlinePoints[index].Z = corner1.Z + avwys.Z;
                            if (usePointColors)
                            {
                                outlineColors[index] = (ColorRD)pointColors[vertex + 1];
                            }
                            else
                            {
                                outlineColors[index] = lineColor;
                            }
                            index++;
                        }
                        outlinePoints[index].X = corner0.X + avwys.X;
                        outlinePoints[index].Y = corner0.Y + avwys.Y;
                        outlinePoints[index].Z = corner0.Z + avwys.Z;
                        if (usePointColors)
                        {
                            outlineColors[index] = (ColorRD)pointColors[vertex];
                        }
                        else
                        {
                            outlineColors[index] = lineColor;
                        }
                        index++;
                        outlinePoints[index].X = corner2.X + avwys.X;
                        outlinePoints[index].Y = corner2.Y + avwys.Y;
                        outlinePoints[index].Z = corner2.Z + avwys.Z;
                        if (usePointColors)
                        {
                            outlineColors[index] = (ColorRD)pointColors[vertex + 2];
                        }
                        else
                        {
                            outlineColors[index] = lineColor;
                        }
                        index++;
                        outlinePoints[index].X = corner4.X + avwys.X;
                        outlinePoints[index].Y = corner4.Y + avwys.Y;
                        outlinePoints[index].Z = corner4.Z + avwys.Z;
                        if (usePointColors)
                        {
                            outlineColors[index] = (ColorRD)pointColors[vertex + 4];
                        }
                        else
                        {
                            outlineColors[index] = lineColor;
                        }
                        index++;
                        outlinePoints[index].X = corner5.X + avwys.X;
                        outlinePoints[index].Y = corner5.Y + avwys.Y;
                        outlinePoints[index].Z = corner5.Z + avwys.Z;
                        if (usePointColors)
                        {
                            outlineColors[index] = (ColorRD)pointColors[vertex + 5];
                        }
                        else
                        {
                            outlineColors[index] = lineColor;
                        }
                        index++;
                        outlinePoints[index].X = corner5.X + avwys.X;
                        outlinePoints[index].Y = corner5.Y + avwys.Y;
                        outlinePoints[index].Z = corner5.Z + avwys.Z;
                        if (usePointColors)
                        {
                            outlineColors[index] = (ColorRD)pointColors[vertex + 5];
                        }
                        else
                        {
                            outlineColors[index] = lineColor;
                        }
                        index++;
                        outlinePoints[index].X = corner3.X + avwys.X;
                        outlinePoints[index].Y = corner3.Y + avwys.Y;
                        outlinePoints[index].Z = corner3.Z + avwys.Z;
                        if (usePointColors)
                        {
                            outlineColors[index] = (ColorRD)pointColors[vertex + 3];
                        }
                        else
                        {
                            outlineColors[index] = lineColor;
                        }
                        index++;
                    }
                }
                // The combined endpoints go to rbqyx as a single rbfjx-style object with the rbfla
                // setting.
                outline = (this.rbqyx(outlinePoints, true, avwyp, tavwb.rbfjx, avwyq, avwyr, tavwa.rbfla, outlineColors, tavwd.rbgtu) as tavuf);
            }
            // The count is taken from whichever array the builder filled, checked in this order.
            if (outline.rbfju != null)
            {
                outline.rbfkk = outline.rbfju.Length;
            }
            else if (outline.rbfjt != null)
            {
                outline.rbfkk = outline.rbfjt.Length;
            }
            else if (outline.rbfjx != null)
            {
                outline.rbfkk = outline.rbfjx.Length;
            }
            avwyj = outline;
        }
    }

    /// <summary>
    /// Fills a solid triangle surface and a separate outline for a shape avwyj. The shape kind
    /// avwyr chooses which generator produces positions, normals, triangle indices and outline
    /// geometry. The surface gets the uniform colour color; the outline gets colour avwyq in
    /// pattern avwyn.
    /// </summary>
    public override void rbqzr(ref tawbn avwyh, ref tawbn avwyi, tavwl avwyj, bool avwyk, Vector3 avwyl, Vector3 avwym, int color, tavvz avwyn, int avwyo, tavwa avwyp, int avwyq, tavwk avwyr)
    {
        tavuf surface = null;
        // A reused surface passes through rbrfh before its arrays are refilled.
        if (avwyh is tavuf)
        {
            surface = (avwyh as tavuf);
            surface.rbrfh();
        }
        else
        {
            surface = new tavuf(this);
            surface.rbfkj = PrimitiveTopology.TriangleList;
            surface.rbfkm = 28;
            surface.rbfjn = tavuf.ppejf.rbfju;
            avwyh = surface;
        }
        tavuf outline = null;
        if (avwyi is tavuf)
        {
            outline = (avwyi as tavuf);
            outline.rbrfh();
            // A reused outline also has its rbfke buffer handed to tawen.rbhzt before new data is
            // written.
            tawen.rbhzt<SharpDX.Direct3D11.Buffer>(ref outline.rbfke);
        }
        else
        {
            outline = new tavuf(this);
            outline.rbfkj = PrimitiveTopology.LineList;
            outline.rbfkm = 16;
            outline.rbfjn = tavuf.ppejf.rbfjt;
            avwyi = outline;
        }
        Vector3[] positions = null;
        Vector3[] normals = null;
        uint[] indices = null;
        Vector3[] outlinePoints = null;
        uint[] outlineIndices = null;
        // Each shape kind has its own generator with identical outputs. The surface and outline
        // steps below do not depend on which generator ran.
        if (avwyr == tavwk.rbguh)
        {
            this.rbieb(avwyj, avwyk, avwyl, avwym, out positions, out normals, out indices, out outlinePoints, out outlineIndices);
        }
        else if (avwyr == tavwk.rbguj)
        {
            this.rbiec(avwyj, avwyk, avwyl, avwym, out positions, out normals, out indices, out outlinePoints, out outlineIndices);
        }
        else if (avwyr == tavwk.rbguk)
        {
            this.rbied(avwyj, avwyk, avwyl, avwym, out positions, out normals, out indices, out outlinePoints, out outlineIndices);
        }
        int count = positions.Length;
        // The vertex array is reallocated only when the generator's point count differs from the
        // current length.
        if (surface.rbfju == null || surface.rbfju.Length != count)
        {
            surface.rbfju = new tavsf[count];
        }
        for (int i = 0; i < count; i++)
        {
            surface.rbfju[i].rbejm = positions[i];
            // Unlike the strip surface, these vertices also carry normals from the generator.
            surface.rbfju[i].rbejn = normals[i];
            surface.rbfju[i].Color = color;
        }
        // The surface is indexed, so the triangles come from indices and not from vertex order.
        surface.rbfka = indices;
        surface.rbfkk = count;
        // The surface is complete at this point and goes through rbery and rbgbf.
        this.rbery(ref surface, false);
        this.rbgbf(ref surface);
        // The count is taken before rbido transforms the outline points with rbicv and 0.5f.
        count = outlinePoints.Length;
        outlinePoints = this.rbido(rbicv, outlinePoints, 0.5f);
        outline.rbfka = outlineIndices;
        outline.rbfkk = count;
        // Patterned outlines are built by rbgbw, which receives the points and indices by
        // reference. A solid rbgsl outline is written directly as coloured vertices.
        if (avwyn != tavvz.rbgsl)
        {
            this.rbgbw(ref outline, ref outlinePoints, ref outlineIndices, avwyq, avwyn, avwyo, true);
        }
        else
        {
            // As with the surface, the array is reused when its length already matches.
            if (outline.rbfjt == null || outline.rbfjt.Length != count)
            {
                outline.rbfjt = new tawbl[count];
            }
            for (int j = 0; j < count; j++)
            {
                outline.rbfjt[j].rbejm = outlinePoints[j];
                outline.rbfjt[j].Color = avwyq;
            }
        }
        this.rbery(ref outline, false);
        this.rbgbf(ref outline);
    }

    /// <summary>
    /// Joins text from tawgm.rbqwg for each format-support flag set in formatSupport, in a fixed
    /// flag order. The result is the empty string when no checked flag is set.
    /// </summary>
    private string rbgal(FormatSupport formatSupport)
    {
        string text = "";
        if ((formatSupport & FormatSupport.BackBufferCast) != 0)
        {
            text += tawgm.rbqwg(54165);
        }
        if ((formatSupport & FormatSupport.Blendable) != 0)
        {
            text += tawgm.rbqwg(54152);
        }
        if ((formatSupport & FormatSupport.Buffer) != 0)
        {
            text += tawgm.rbqwg(54195);
        }
        if ((formatSupport & FormatSupport.CastWithinBitLayout) != 0)
        {
            text += tawgm.rbqwg(54203);
        }
        if ((formatSupport & FormatSupport.CpuLockable) != 0)
        {
            text += tawgm.rbqwg(54096);
        }
        if ((formatSupport & FormatSupport.DepthStencil) != 0)
        {
            text += tawgm.rbqwg(53949);
        }
        if ((formatSupport & FormatSupport.Display) != 0)
        {
            text += tawgm.rbqwg(53923);
        }
        if ((formatSupport & FormatSupport.InputAssemblyIndexBuffer) != 0)
        {
            text += tawgm.rbqwg(53844);
        }
        if ((formatSupport & FormatSupport.InputAssemblyVertexBuffer) != 0)
        {
            text += tawgm.rbqwg(53838);
        }
        if ((formatSupport & FormatSupport.Mip) != 0)
        {
            text += tawgm.rbqwg(53870);
        }
        if ((formatSupport & FormatSupport.MipAutogen) != 0)
        {
            text += tawgm.rbqwg(77743);
        }
        if ((formatSupport & FormatSupport.MultisampleLoad) != 0)
        {
            text += tawgm.rbqwg(77663);
        }
        if ((formatSupport & FormatSupport.MultisampleRenderTarget) != 0)
        {
            text += tawgm.rbqwg(77448);
        }
        if ((formatSupport & FormatSupport.MultisampleResolve) != 0)
        {
            text += tawgm.rbqwg(77382);
        }
        // This test uses the integer mask rbfnx instead of a named FormatSupport member.
        if (((int)formatSupport & rbfnx) != 0)
        {
            text += tawgm.rbqwg(77410);
        }
        if ((formatSupport & FormatSupport.ShaderGather) != 0)
        {
            text += tawgm.rbqwg(77315);
        }
        if ((formatSupport & FormatSupport.ShaderGatherComparison) != 0)
        {
            text += tawgm.rbqwg(77361);
        }
        if ((formatSupport & FormatSupport.ShaderLoad) != 0)
        {
            text += tawgm.rbqwg(77353);
        }
        if ((formatSupport & FormatSupport.ShaderSample) != 0)
        {
            text += tawgm.rbqwg(77277);
        }
        if ((formatSupport & FormatSupport.ShaderSampleComparison) != 0)
        {
            text += tawgm.rbqwg(77251);
        }
        if ((formatSupport & FormatSupport.ShaderSampleMonoText) != 0)
        {
            text += tawgm.rbqwg(77280);
        }
        if ((formatSupport & FormatSupport.StreamOutputBuffer) != 0)
        {
            text += tawgm.rbqwg(77214);
        }
        if ((formatSupport & FormatSupport.Texture1D) != 0)
        {
            text += tawgm.rbqwg(77194);
        }
        if ((formatSupport & FormatSupport.Texture2D) != 0)
        {
            text += tawgm.rbqwg(77245);
        }
        if ((formatSupport & FormatSupport.Texture3D) != 0)
        {
            text += tawgm.rbqwg(77216);
        }
        if ((formatSupport & FormatSupport.TextureCube) != 0)
        {
            text += tawgm.rbqwg(76313);
        }
        if ((formatSupport & FormatSupport.TypedUnorderedAccessView) != 0)
        {
            text += tawgm.rbqwg(76302);
        }
        // Returned unchanged when empty, so the Substring call below never receives a negative
        // length.
        if (text.Length == 0)
        {
            return text;
        }
        // Drops the last character of the joined text.
        return text.Substring(0, text.Length - 1);
    }

    /// <summary>
    /// Returns the render target as a tavur. For a WPF control or headless mode, a new texture of
    /// the given size is created. Otherwise back buffer 0 of rbfoh is used, and width and height
    /// are not used.
    /// </summary>
    private tavur rbgam(int width, int height)
    {
        SharpDX.Direct3D11.Texture2D resource = null;
        if (this.m_bIsWPFControl || this.m_bHeadless)
        {
            resource = this.rbgan(width, height);
        }
        else
        {
            resource = this.rbfoh.GetBackBuffer<SharpDX.Direct3D11.Texture2D>(0);
        }
        return new tavur(this, resource, false);
    }

    /// <summary>
    /// Creates a single-mip, single-layer texture of the given size on device rbfoz. It uses the
    /// engine's format rbfpb and sample description rbfpa.
    /// </summary>
    private SharpDX.Direct3D11.Texture2D rbgan(int width, int height)
    {
        SharpDX.Direct3D11.Texture2DDescription texture2DDescription = default(SharpDX.Direct3D11.Texture2DDescription);
        texture2DDescription.ArraySize = 1;
        // The texture can be drawn into and then read by shaders.
        texture2DDescription.BindFlags = (BindFlags.ShaderResource | BindFlags.RenderTarget);
        texture2DDescription.CpuAccessFlags = CpuAccessFlags.None;
        texture2DDescription.Format = this.rbfpb;
        texture2DDescription.MipLevels = 1;
        // The Shared option is set only when rbfpq is set.
        if (this.rbfpq)
        {
            texture2DDescription.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.Shared;
        }
        else
        {
            texture2DDescription.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;
        }
        texture2DDescription.SampleDescription = this.rbfpa;
        texture2DDescription.Usage = SharpDX.Direct3D11.ResourceUsage.Default;
        texture2DDescription.Width = width;
        texture2DDescription.Height = height;
        return new SharpDX.Direct3D11.Texture2D(this.rbfoz, texture2DDescription);
    }

    /// <summary>
    /// Sets rbics to an orthographic projection in pixel units with the origin at the top left and
    /// y pointing down. It then makes sure rbfok exists.
    /// </summary>
    private void rbgao(float width, float height)
    {
        // Left 0, right width, bottom height, top 0, depth 0..1. Pixel (0, 0) maps to clip (-1, 1)
        // and (width, height) to (1, -1); for width 800, x 400 maps to 0.
        this.rbics = Matrix.OrthoOffCenterLH(0f, width, height, 0f, 0f, 1f);
        // rbics is stored transposed, so code that reads it gets the transposed matrix.
        this.rbics = Matrix.Transpose(this.rbics);
        // rbfys runs when rbfok is missing or already disposed.
        if (this.rbfok == null || this.rbfok.IsDisposed)
        {
            this.rbfys();
        }
    }
}
