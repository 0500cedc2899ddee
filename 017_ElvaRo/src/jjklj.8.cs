/*
 * Builds SharpDX Direct3D11 vertex and index buffers for several chart shapes on the rendering
 * engine: two-colored bands between a pair of series, a grid filled row by row in parallel,
 * polylines with arrowhead, circle or marker end caps, and lines with per-point colors. Each
 * method takes buffers by ref or out and keeps a passed buffer that is already a jjklc; otherwise
 * it creates a new jjklc bound to this engine. When there is nothing to draw, a method hands the
 * buffer to jjkli.mtrdm and nulls the reference. mtteg moves decorated line ends and passes the
 * adjusted copy to a mudwd overload, and both mudwd overloads shown fall back to the
 * thirteen-argument mudwd for the plain cases. Vertices use either the mtqzv array with a 12-byte
 * stride or the mtqzt array with a 24-byte stride.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;

internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
    /// <summary>
    /// Fills two triangle lists from consecutive sample pairs. Each segment is shaded between the
    /// lowest and highest of the four values at its two ends. It goes to primaryBuffer when the
    /// first value (mtsoi) is at or below the third (mtsok) at both ends, and to secondaryBuffer
    /// when it is above at both ends. When the order flips within the segment, it is split at a
    /// crossing point into one triangle of each color. valueA and valueB are not read.
    /// </summary>
    public override void mttea(ref jjksk primaryBuffer, jjkob[] samples, float valueA, float valueB, bool reverse, bool forceWhite, ElvaRo.RenderingDefinitions.ColorRD primaryColor, ElvaRo.RenderingDefinitions.ColorRD secondaryColor, ref jjksk secondaryBuffer)
    {
        // An empty array returns before either buffer is touched, and a null array throws on
        // Length. With one sample there are no segments, so both buffers end up handed to
        // jjkli.mtrdm and set to null below.
        if (samples.Length < 1)
        {
            return;
        }
        // A buffer that is null or not a jjklc is replaced by a new jjklc bound to this engine and
        // handed back through the ref; an existing one is kept and muect is called on it before
        // its vertices are replaced.
        jjklc primary = primaryBuffer as jjklc;
        if (primary == null)
        {
            primary = new jjklc(this);
            primaryBuffer = primary;
        }
        else
        {
            primary.muect();
        }
        primary.mtran = PrimitiveTopology.TriangleList;
        // Declares a 12-byte stride and selects mtqzv as the vertex array the buffer draws from;
        // the second buffer gets the same settings.
        primary.mtraq = sizeof(float) * 3;
        primary.mtqzr = jjklc.qmcfl.mtqzv;

        jjklc secondary = secondaryBuffer as jjklc;
        if (secondary == null)
        {
            secondary = new jjklc(this);
            secondaryBuffer = secondary;
        }
        else
        {
            secondaryBuffer.muect();
        }
        secondary.mtran = PrimitiveTopology.TriangleList;
        secondary.mtraq = sizeof(float) * 3;
        secondary.mtqzr = jjklc.qmcfl.mtqzv;

        // Initial capacity only: a quad adds six vertices and a split adds three to each list, so
        // the lists grow as needed.
        System.Collections.Generic.List<jjkje> primaryVertices = new System.Collections.Generic.List<jjkje>((samples.Length - 1) * 2);
        System.Collections.Generic.List<jjkje> secondaryVertices = new System.Collections.Generic.List<jjkje>((samples.Length - 1) * 2);

        ElvaRo.RenderingDefinitions.PointFloat[] quad = new ElvaRo.RenderingDefinitions.PointFloat[6];
        ElvaRo.RenderingDefinitions.PointFloat[] triangle = new ElvaRo.RenderingDefinitions.PointFloat[3];
        PointFloat startLow, startHigh, endLow, endHigh, crossing;
        int index;
        int segmentCount = samples.Length - 1;
        // forceWhite overrides both incoming colors for every segment, so primary and secondary
        // parts get the same color.
        if (forceWhite)
        {
            primaryColor = secondaryColor = ElvaRo.RenderingDefinitions.ColorRD.White.mtssf();
        }
        // Segment index joins sample index and index + 1; the four values at each end are read as
        // start1..start4 and end1..end4.
        for (index = 0; index < segmentCount; index++)
        {
            float start1 = samples[index].mtsoi;
            float start2 = samples[index].mtsoh;
            float start3 = samples[index].mtsok;
            float start4 = samples[index].mtsoj;
            float end1 = samples[index + 1].mtsoi;
            float end2 = samples[index + 1].mtsoh;
            float end3 = samples[index + 1].mtsok;
            float end4 = samples[index + 1].mtsoj;

            // With reverse, the values of the two samples trade places, so the segment is built
            // from the later sample toward the earlier one.
            if (reverse)
            {
                float swap1 = start1;
                start1 = end1;
                end1 = swap1;

                float swap2 = start2;
                start2 = end2;
                end2 = swap2;

                float swap3 = start3;
                start3 = end3;
                end3 = swap3;

                float swap4 = start4;
                start4 = end4;
                end4 = swap4;
            }

            // The envelope of all four values at each end gives the vertical extent of the shape.
            // It is taken before the truncation below, so the drawn bounds keep fractional values.
            // Example: start values 3.7, 2.0, 5.2 and 4.1 give startMin 2.0 and startMax 5.2.
            float startMin = start2 < start3 ? start2 : start3;
            startMin = start1 < startMin ? start1 : startMin;
            startMin = start4 < startMin ? start4 : startMin;
            float startMax = start2 > start3 ? start2 : start3;
            startMax = start1 > startMax ? start1 : startMax;
            startMax = start4 > startMax ? start4 : startMax;

            float endMin = end4 < end3 ? end4 : end3;
            endMin = end1 < endMin ? end1 : endMin;
            endMin = end2 < endMin ? end2 : endMin;
            float endMax = end4 > end3 ? end4 : end3;
            endMax = end1 > endMax ? end1 : endMax;
            endMax = end2 > endMax ? end2 : endMax;

            float startX = samples[index].mtsof;
            float endX = samples[index + 1].mtsof;

            // Reversed X values also get half-unit padding: X values 10 and 20 become startX 19.5
            // and endX 10.5.
            if (reverse)
            {
                float swapX = startX;
                startX = endX - 0.5f;
                endX = swapX + 0.5f;
            }
            // Equal X values would give a zero-width shape, so the end is pushed out by half a
            // unit.
            if (endX == startX)
            {
                endX += 0.5f;
            }
            // Only the first and third values are truncated toward zero for the comparisons below,
            // so differences within one unit can count as equal: 3.7 and 3.2 both become 3, and
            // -2.5 becomes -2. The second and fourth values only feed the envelope.
            start1 = (int)start1;
            start3 = (int)start3;
            end3 = (int)end3;
            end1 = (int)end1;

            // Case one: the first value is at or below the third at both ends. The whole trapezoid
            // is drawn as the triangles (startMin, startMax, endMax) and (startMin, endMax,
            // endMin) in the primary color.
            if (start1 <= start3 && end1 <= end3)
            {
                quad[0].X = startX;
                quad[0].Y = startMin;
                quad[1].X = startX;
                quad[1].Y = startMax;
                quad[2].X = endX;
                quad[2].Y = endMax;
                quad[3].X = startX;
                quad[3].Y = startMin;
                quad[4].X = endX;
                quad[4].Y = endMax;
                quad[5].X = endX;
                quad[5].Y = endMin;
                jjkje[] vertices = new jjkje[quad.Length];
                mtrqf(ref vertices, quad, primaryColor, false);
                primaryVertices.AddRange(vertices);
            }
            else if (start3 < start1 && end3 < end1)
            {
                // Case two: the first value is above the third at both ends. The trapezoid is the
                // same as in case one, but in the secondary color.
                quad[0].X = startX;
                quad[0].Y = startMin;
                quad[1].X = startX;
                quad[1].Y = startMax;
                quad[2].X = endX;
                quad[2].Y = endMax;
                quad[3].X = startX;
                quad[3].Y = startMin;
                quad[4].X = endX;
                quad[4].Y = endMax;
                quad[5].X = endX;
                quad[5].Y = endMin;

                jjkje[] vertices = new jjkje[quad.Length];
                mtrqf(ref vertices, quad, secondaryColor, false);
                secondaryVertices.AddRange(vertices);
            }
            else if (start1 < start3 && end3 < end1)
            {
                // Case three: the first value is below the third at the start and above it at the
                // end. mttvo is given the diagonals startLow–endHigh and startHigh–endLow and
                // reports a crossing point. The part before the crossing is primary and the part
                // after it is secondary.
                startLow.X = startX;
                startLow.Y = startMin;
                startHigh.X = startX;
                startHigh.Y = startMax;
                endLow.X = endX;
                endLow.Y = endMin;
                endHigh.X = endX;
                endHigh.Y = endMax;
                if (!mttvo(startLow, endHigh, startHigh, endLow, out crossing))
                {
                    // If mttvo reports no crossing, the point falls back to startX at the mean of
                    // the four bounds; bounds 2, 6, 1 and 5 give a fallback Y of 3.5.
                    float average =
                        (startMin + startMax + endMin + endMax) / 4;
                    crossing = new PointFloat(startX, average);
                }
                triangle[0] = startLow;
                triangle[1] = startHigh;
                triangle[2] = crossing;
                jjkje[] vertices = new jjkje[triangle.Length];
                mtrqf(ref vertices, triangle, primaryColor, false);
                primaryVertices.AddRange(vertices);

                triangle[0] = crossing;
                triangle[1] = endHigh;
                triangle[2] = endLow;
                vertices = new jjkje[triangle.Length];
                mtrqf(ref vertices, triangle, secondaryColor, false);
                secondaryVertices.AddRange(vertices);
            }
            else if (start1 == start3)
            {
                // Equal truncated starts reach this case only when the end has the first value
                // above the third, since otherwise case one applies. One triangle spans from the
                // start's low point to the whole end edge.
                startLow.X = startX;
                startLow.Y = startMin;
                endLow.X = endX;
                endLow.Y = endMin;
                endHigh.X = endX;
                endHigh.Y = endMax;
                triangle[0] = startLow;
                triangle[1] = endHigh;
                triangle[2] = endLow;
                if (end3 < end1)
                {
                    jjkje[] vertices = new jjkje[triangle.Length];
                    mtrqf(ref vertices, triangle, secondaryColor, false);
                    secondaryVertices.AddRange(vertices);
                }
                else
                {
                    jjkje[] vertices = new jjkje[triangle.Length];
                    mtrqf(ref vertices, triangle, primaryColor, false);
                    primaryVertices.AddRange(vertices);
                }
            }
            else if (end3 == end1)
            {
                // Equal truncated ends reach this case only with the first value above the third
                // at the start, since below would match case one. One triangle spans the whole
                // start edge and narrows to the end's low point.
                startLow.X = startX;
                startLow.Y = startMin;
                startHigh.X = startX;
                startHigh.Y = startMax;
                endLow.X = endX;
                endLow.Y = endMin;
                triangle[0] = startLow;
                triangle[1] = startHigh;
                triangle[2] = endLow;
                if (start1 < start3)
                {
                    jjkje[] vertices = new jjkje[triangle.Length];
                    mtrqf(ref vertices, triangle, primaryColor, false);
                    primaryVertices.AddRange(vertices);
                }
                else
                {
                    jjkje[] vertices = new jjkje[triangle.Length];
                    mtrqf(ref vertices, triangle, secondaryColor, false);
                    secondaryVertices.AddRange(vertices);
                }
            }
            else
            {
                // Remaining case: the first value is above the third at the start and below it at
                // the end. This mirrors case three, so the colors swap around the crossing.
                // Without a crossing, a single secondary triangle covers the start edge and the
                // end's low point.
                startLow.X = startX;
                startLow.Y = startMin;
                startHigh.X = startX;
                startHigh.Y = startMax;
                endLow.X = endX;
                endLow.Y = endMin;
                endHigh.X = endX;
                endHigh.Y = endMax;
                if (mttvo(startLow, endHigh, startHigh, endLow, out crossing))
                {
                    triangle[0] = startLow;
                    triangle[1] = startHigh;
                    triangle[2] = crossing;
                    jjkje[] vertices = new jjkje[triangle.Length];
                    mtrqf(ref vertices, triangle, secondaryColor, false);
                    secondaryVertices.AddRange(vertices);

                    triangle[0] = crossing;
                    triangle[1] = endHigh;
                    triangle[2] = endLow;
                    vertices = new jjkje[triangle.Length];
                    mtrqf(ref vertices, triangle, primaryColor, false);
                    primaryVertices.AddRange(vertices);
                }
                else
                {
                    triangle[0] = startLow;
                    triangle[1] = startHigh;
                    triangle[2] = endLow;
                    jjkje[] vertices = new jjkje[triangle.Length];
                    mtrqf(ref vertices, triangle, secondaryColor, false);
                    secondaryVertices.AddRange(vertices);
                }
            }
        }
        // A list with no vertices sends the buffer to jjkli.mtrdm and nulls the caller's
        // reference, so the caller gets null rather than an empty buffer. Otherwise mtrao records
        // the vertex count.
        if (primaryVertices != null && 0 < primaryVertices.Count)
        {
            primary.mtqzv = primaryVertices.ToArray();
            primary.mtrao = primary.mtqzv.Length;
        }
        else
        {
            jjkli.mtrdm(primaryBuffer);
            primaryBuffer = null;
        }
        if (secondaryVertices != null && 0 < secondaryVertices.Count)
        {
            secondary.mtqzv = secondaryVertices.ToArray();
            secondary.mtrao = secondary.mtqzv.Length;
        }
        else
        {
            jjkli.mtrdm(secondaryBuffer);
            secondaryBuffer = null;
        }
    }
    /// <summary>
    /// Builds triangle-list vertex and index buffers for rowCount by columnCount data, filling the
    /// arrays row by row in parallel through an lhkmn state object. It can also build a marker
    /// buffer from per-vertex points and a second index buffer that shares the same vertices.
    /// Nothing is built, and all three out buffers stay null, unless valueType is non-default,
    /// style is mtshp or mtshq, or forceDirect is set. Out-of-memory and SharpDX failures set
    /// failed and post a warning instead of throwing.
    /// </summary>
    public override void mueau(double rangeStart, double rangeEnd, bool indexFlag, int axisIndex, float valueA, float valueB, int rowCount, int columnCount, out jjksk mainBuffer, out jjksk secondaryBuffer, out jjksk markerBuffer, int vertexCount, int triangleCount, out int stride, bool forceDirect, jjknd renderMode, jjkmm valueType, jjkmi style, jjkmk styleKind, bool unusedFlag, bool withSecondary, bool withMarkers, int level, jjkof[][] data, ref object firstCache, ref object firstIndexCache, ref object secondCache, ref object secondIndexCache, ref object firstSecondaryCache, ref object secondSecondaryCache, ref int cacheState, ref bool failed)
    {
        // Inputs are gathered in one lhkmn instance whose mtrxa member later serves as the
        // Parallel.For body, so every row works on the same arrays.
        lhkmn state = new lhkmn();
        state.mtrwl = data;
        state.mtrwm = rowCount;
        state.mtrwn = valueType;
        state.mtrwo = level;
        state.mtrwp = withMarkers;
        state.mtrws = withSecondary;
        state.mtrwt = columnCount;
        // The out parameters are set first, so both the no-build exit and the caught exceptions
        // return defined values; stride defaults to 24 bytes, six floats.
        markerBuffer = null;
        secondaryBuffer = null;
        mainBuffer = null;
        stride = 6 * 4;
        // mtrwq and mtrwr hold the last row and column index; for example, rowCount 10 gives 9.
        state.mtrwq = state.mtrwm - 1;
        state.mtrwr = state.mtrwt - 1;

        // Caching applies only in render modes mtskq and mtskp, and forceDirect turns it off.
        bool useCache = renderMode == jjknd.mtskq || renderMode == jjknd.mtskp;
        if (forceDirect)
        {
            useCache = false;
        }

        bool styled = style == jjkmi.mtshp || style == jjkmi.mtshq;
        if (state.mtrwn != default(jjkmm) || styled || forceDirect)
        {
            // Uses six-float vertices in mtqzt with a 24-byte stride; vertexCount sets both the
            // array size and the drawn count.
            jjklc buffer = new jjklc(this);
            buffer.mtqzt = new jjkjh[vertexCount];
            buffer.mtran = PrimitiveTopology.TriangleList;
            buffer.mtrao = vertexCount;
            buffer.mtraq = sizeof(float) * 6;
            buffer.mtqzr = jjklc.qmcfl.mtqzt;

            // Marker points and their per-vertex ints are allocated only when withMarkers is set;
            // otherwise these fields stay null.
            state.mtrwv = state.mtrwp ? new PointFloat[vertexCount] : (PointFloat[])null;
            state.mtrww = state.mtrwp ? new int[vertexCount] : (int[])null;
            state.mtrwu = buffer.mtqzt;

            // Three indices per triangle: triangleCount 100 gives 300 uint indices, or 1200 bytes
            // when uploaded. The secondary index array has the same length.
            int indexCount = (triangleCount * 3);
            state.mtrwx = new uint[indexCount];
            state.mtrwy = indexFlag;
            state.mtrwz = state.mtrws ? new uint[indexCount] : (uint[])null;

            // Each row index from 0 to rowCount - 1 is passed to state.mtrxa on the thread pool.
            // Parallel.For returns only after every row is done, so the arrays are complete before
            // markers and index buffers are built from them.
            Parallel.For(0, state.mtrwm, state.mtrxa);
            if (state.mtrwp)
            {
                // The marker buffer is built from the filled marker points with fixed sizes and
                // colors, and state.mtrww is passed along for each point.
                markerBuffer = mudxz(state.mtrwv, 5f, 5f, 0f, 45f, jjkmt.mtsjl, jjkms.mtsjd,
                    jjkmp.mtsiu, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.Black,
                    ElvaRo.RenderingDefinitions.ColorRD.Gray, ElvaRo.RenderingDefinitions.ColorRD.Black, state.mtrww);
            }
            try
            {
                // If the index buffer is absent, it is created as Dynamic with CPU write access;
                // otherwise it is overwritten through UpdateCpuWritableBuffer. Its byte size is
                // the index count times four.
                if (buffer.mtrai == null)
                {
                    buffer.mtrai = SharpDX.Direct3D11.Buffer.Create(mtrfd, BindFlags.IndexBuffer, state.mtrwx, state.mtrwx.Length * sizeof(uint), ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                }
                else
                {
                    UpdateCpuWritableBuffer(buffer.mtrai, state.mtrwx);
                }
                buffer.mtrae = state.mtrwx;
                buffer.mtqal = state.mtrwx.Length;
                jjkjh[] vertices = buffer.mtqzt;

                // The secondary buffer reuses the main vertex array and brings only its own index
                // buffer from mtrwz, so both draw the same vertices with different triangles.
                if (state.mtrws)
                {
                    jjklc secondary = new jjklc(this);
                    secondary.mtqzt = vertices;
                    secondary.mtran = PrimitiveTopology.TriangleList;
                    if (secondary.mtrai == null)
                    {
                        secondary.mtrai = SharpDX.Direct3D11.Buffer.Create(mtrfd, BindFlags.IndexBuffer, state.mtrwz, state.mtrwz.Length * sizeof(uint), ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                    }
                    else
                    {
                        UpdateCpuWritableBuffer(secondary.mtrai, state.mtrwz);
                    }
                    secondary.mtqal = state.mtrwz.Length;
                    secondary.mtraq = sizeof(float) * 6;
                    secondary.mtqzr = jjklc.qmcfl.mtqzt;
                    secondaryBuffer = secondary;
                }
                // With caching, the slots for axis 0, or otherwise the second-axis slots, are
                // handled. Old values that are IDisposable are disposed first, and then mudyt and
                // mudyy are called with the buffer; mudyt also sets stride. cacheState becomes 4
                // and mtrau is set on the buffer.
                if (useCache)
                {
                    if (axisIndex == 0)
                    {

                        if (firstCache is IDisposable)
                        {
                            (firstCache as IDisposable).Dispose();
                        }
                        if (firstIndexCache is IDisposable)
                        {
                            (firstIndexCache as IDisposable).Dispose();
                        }
                        firstCache = mudyt(firstCache, buffer, false, out stride);
                        firstCache = null;
                        firstIndexCache = mudyy(firstIndexCache, buffer, false);
                        firstIndexCache = null;
                        if (state.mtrws)
                        {
                            firstSecondaryCache = mudyy(firstSecondaryCache, secondaryBuffer, false);
                        }
                    }
                    else
                    {
                        if (secondCache is IDisposable)
                        {
                            (secondCache as IDisposable).Dispose();
                        }
                        if (secondIndexCache is IDisposable)
                        {
                            (secondIndexCache as IDisposable).Dispose();
                        }
                        secondCache = mudyt(secondCache, buffer, false, out stride);
                        secondCache = null;
                        secondIndexCache = mudyy(secondIndexCache, buffer, false);
                        secondIndexCache = null;
                        if (state.mtrws)
                        {
                            secondSecondaryCache = mudyy(secondSecondaryCache, secondaryBuffer, false);
                        }
                    }
                    cacheState = 4;

                    buffer.mtrau = true;
                }
                else
                {
                    buffer.mtrau = false;
                }
                // mtqib runs on the finished buffer before mainBuffer is assigned last. An
                // exception therefore leaves mainBuffer null, while a secondary or marker buffer
                // made earlier stays set.
                mtqib(ref buffer, false);
                mainBuffer = buffer;
            }
            catch (OutOfMemoryException ex)
            {
                // Out-of-memory and SharpDX errors are reported as warnings and flagged through
                // failed instead of being rethrown; any other exception propagates.
                failed = true;
                mttun(MessageSeverity.Warning, EngineMessageType.SharpDXBufferCreationError, jjkvg.mttqg<ElvaRo.WPF.ChartingMVVM.EngineMessageType>(ElvaRo.WPF.ChartingMVVM.EngineMessageType.SharpDXBufferCreationError), "OutOfMemoryException: " + ex.ToString(), this, null, DateTime.Now);
            }
            catch (SharpDX.SharpDXException ex)
            {
                failed = true;
                mttun(MessageSeverity.Warning, EngineMessageType.SharpDXBufferCreationError, jjkvg.mttqg<ElvaRo.WPF.ChartingMVVM.EngineMessageType>(ElvaRo.WPF.ChartingMVVM.EngineMessageType.SharpDXBufferCreationError), "SharpDXException: " + ex.ToString(), this, null, DateTime.Now);
            }
        }
    }
    /// <summary>
    /// Returns null and sets result to null for every input; the ref arguments are left unchanged.
    /// </summary>
    public override jjksx muebf(int valueA, int valueB, int valueC, jjkmm valueType, bool flag, int level, ref int[][] rows, ref int[,] grid, ref float minimum, ref float maximum, out jjksx result)
    {
        result = null;
        return null;
    }
    /// <summary>
    /// Draws a polyline with optional decorations at each end: a triangular arrowhead (mtshm), an
    /// arrowhead plus a circle (mtsho), or a single marker (mtshn, mtshl). For the arrowhead kinds,
    /// the end point is replaced by mttvp's output, which is computed from that end, its neighbor
    /// and the arrow height. The adjusted copy is then drawn into lineBuffer. Null input or fewer
    /// than two points returns without touching any buffer.
    /// </summary>
    public override void mtteg(ElvaRo.RenderingDefinitions.PointFloat[] points, float lineWidth, jjkmw antialiasing, int patternScale, jjkmx pattern, jjkna jointStyle, int color, jjkmh startStyle, float startSize, jjkmh endStyle, float endSize, float endScale, ref jjksk lineBuffer, ref jjksk startBuffer, ref jjksk endBuffer)
    {
        if (points == null || points.Length < 2)
        {
            return;
        }
        int count = points.Length;
        PointFloat firstPoint = points[0];
        PointFloat lastPoint = points[count - 1];

        //arrow at first point
        int arrowColor = color;
        if (startStyle == jjkmh.mtshm || startStyle == jjkmh.mtsho)
        {
            // The arrow side is three line widths times startSize, and the height is that of an
            // equilateral triangle, side * sqrt(3) / 2. lineWidth 2 and startSize 1 give side 6
            // and a height of sqrt(27), about 5.2.
            float side = lineWidth * 3f * startSize;
            float height = (float)Math.Sqrt((double)((side * side) - (side / 2f * side / 2f)));
            // The start point is moved and the arrow buffer built or refreshed only when mttvp
            // succeeds; otherwise startBuffer is left as it was.
            if (mttvp(points[0], points[1], height, out PointFloat shifted))
            {
                firstPoint = shifted;

                jjklc arrow = null;
                // A reused arrow buffer keeps extra vertices only for the circle variant, where
                // they hold the copied circle; for a plain arrow it is cut back to the three
                // triangle vertices.
                if (startBuffer is jjklc)
                {
                    arrow = startBuffer as jjklc;
                    if (startStyle != jjkmh.mtsho && 3 < arrow.mtqzv.Length)
                    {
                        arrow.mtqzv = new jjkje[3];
                    }
                    arrow.muect();
                }
                else
                {
                    // A non-null buffer of another type is disposed and reported before a new
                    // three-vertex buffer replaces it.
                    if (startBuffer != null)
                    {
                        ((IDisposable)startBuffer).Dispose();
                        mttun(MessageSeverity.RecoverableError, EngineMessageType.Unknown, "Wrong mArrowStart1 type", "proceeding with wrong type buffer(will probably crash)", this, mtreh, DateTime.Now);
                    }
                    arrow = new jjklc(this);
                    arrow.mtqzv = new jjkje[3];
                    arrow.mtran = PrimitiveTopology.TriangleList;
                    arrow.mtrao = arrow.mtqzv.Length;
                    arrow.mtraq = sizeof(float) * 3;
                    arrow.mtqzr = jjklc.qmcfl.mtqzv;
                    startBuffer = arrow;
                }

                // Vertex 0 is the tip, placed on the original first point rather than the moved
                // one.
                arrow.mtqzv[0].mtpzo = points[0].X;
                arrow.mtqzv[0].mtpzp = points[0].Y;
                arrow.mtqzv[0].mtpzj = arrowColor;

                // The transform first rotates by angle minus cfPI_Per2 and then translates to the
                // tip (SharpDX row-vector order). The corners at (side/2, height) and (-side/2,
                // height) in that frame form the arrow's base.
                float angle = mttvc(points[0].X, points[0].Y, points[1].X, points[1].Y);
                SharpDX.Matrix transform = SharpDX.Matrix.RotationZ(angle - cfPI_Per2) *
                    SharpDX.Matrix.Translation(arrow.mtqzv[0].mtpzo, arrow.mtqzv[0].mtpzp, 0f);

                SharpDX.Vector2 rightCorner;
                rightCorner.X = side / 2f;
                rightCorner.Y = height;

                rightCorner = SharpDX.Vector2.TransformCoordinate(rightCorner, transform);
                arrow.mtqzv[1].mtpzo = rightCorner.X;
                arrow.mtqzv[1].mtpzp = rightCorner.Y;
                arrow.mtqzv[1].mtpzj = arrowColor;

                SharpDX.Vector2 leftCorner;
                leftCorner.X = -side / 2f;
                leftCorner.Y = height;

                leftCorner = SharpDX.Vector2.TransformCoordinate(leftCorner, transform);
                arrow.mtqzv[2].mtpzo = leftCorner.X;
                arrow.mtqzv[2].mtpzp = leftCorner.Y;
                arrow.mtqzv[2].mtpzj = arrowColor;

                // For the circle variant, mttdq builds a circle at the original point from side
                // and a rotation derived from -angle. If the arrow array has room for exactly the
                // circle's vertices after its first three, the circle is copied in there.
                // Otherwise startBuffer becomes the mtqhv combination of arrow and circle. The
                // temporary circle is then passed to jjksk.mtsbk.
                if (startStyle == jjkmh.mtsho)
                {
                    jjksk circle = null;
                    mttdq(new PointFloat(.5f, .5f), points[0], 1f, side, (float)mttvq(-angle), ColorRD.FromArgb(color),
                        ColorRD.FromArgb(color), ref circle);
                    jjklc circleBuffer = circle as jjklc;
                    if (circleBuffer != null && arrow.mtqzv != null)
                    {
                        if (arrow.mtqzv.Length - 3 == circleBuffer.mtqzv.Length)
                        {
                            System.Array.Copy(circleBuffer.mtqzv, 0, arrow.mtqzv, 3, circleBuffer.mtqzv.Length);
                        }
                        else
                        {
                            startBuffer = mtqhv(new System.Collections.Generic.List<jjksk>()
                            { arrow, circle }, false, true);
                        }
                    }
                    jjksk.mtsbk(circle);
                }
                mtqib(ref arrow, false);
            }
        }
        else if (startStyle == jjkmh.mtshn)
        {
            // Marker ends are three line widths square and sit on the unmoved first point, so the
            // line is not shortened for them.
            float size = lineWidth * 3f;
            jjkok marker = new jjkok(jjkmt.mtshn, size, size, color, color, color, color, 0f, 0f, 1f);
            marker.mtsro = jjkms.mtsiy;
            marker.mtsrp = jjkmp.mtrbe;
            mttdy(ref startBuffer, new PointFloat[] { points[0] }, marker, true, false, null, PointColoringTarget.Off);
        }
        else if (startStyle == jjkmh.mtshl)
        {
            float size = lineWidth * 3f;
            jjkok marker = new jjkok(jjkmt.mtsjl, size, size, color, color, color, color, 0, 0, 1f);
            marker.mtsro = jjkms.mtsiy;
            marker.mtsrp = jjkmp.mtrbe;
            mttdy(ref startBuffer, new PointFloat[] { points[0] }, marker, true, false, null, PointColoringTarget.Off);
        }
        //last point
        if (endStyle == jjkmh.mtshm || endStyle == jjkmh.mtsho)
        {
            // End arrows scale differently: height is multiplied by endScale and side is divided
            // by it. endScale 2 turns side 6 and height 5.2 into side 3 and height 10.4, a longer
            // and narrower head, while endScale 1 keeps the equilateral shape.
            float side = lineWidth * 3f * endSize;
            float height = (float)Math.Sqrt((double)(side * side - (side / 2f * side / 2f)));
            height *= endScale;
            side /= endScale;
            // The end arrow is oriented from the last point toward the one before it, mirroring
            // the start.
            if (mttvp(points[count - 1], points[count - 2], height, out PointFloat shifted))
            {
                lastPoint = shifted;

                jjklc arrow = null;
                if (endBuffer is jjklc)
                {
                    arrow = endBuffer as jjklc;
                    if (endStyle != jjkmh.mtsho && 3 < arrow.mtqzv.Length)
                    {
                        arrow.mtqzv = new jjkje[3];
                    }
                    arrow.muect();
                }
                else
                {
                    arrow = new jjklc(this);
                    arrow.mtqzv = new jjkje[3];
                    endBuffer = arrow;
                    arrow.mtrao = arrow.mtqzv.Length;
                    arrow.mtraq = sizeof(float) * 3;
                    arrow.mtran = PrimitiveTopology.TriangleList;
                    arrow.mtqzr = jjklc.qmcfl.mtqzv;
                }
                // The tip is placed on the original last point, and the base corners come from the
                // same rotate-then-translate frame as at the start.
                arrow.mtqzv[0].mtpzo = points[count - 1].X;
                arrow.mtqzv[0].mtpzp = points[count - 1].Y;
                arrow.mtqzv[0].mtpzj = arrowColor;

                float angle = mttvc(points[count - 1].X, points[count - 1].Y, points[count - 2].X, points[count - 2].Y);
                SharpDX.Matrix transform = SharpDX.Matrix.RotationZ(angle - cfPI_Per2) *
                    SharpDX.Matrix.Translation((float)arrow.mtqzv[0].mtpzo, (float)arrow.mtqzv[0].mtpzp, 0f);

                SharpDX.Vector2 rightCorner;
                rightCorner.X = side / 2f;
                rightCorner.Y = height;
                rightCorner = SharpDX.Vector2.TransformCoordinate(rightCorner, transform);
                arrow.mtqzv[1].mtpzo = rightCorner.X;
                arrow.mtqzv[1].mtpzp = rightCorner.Y;
                arrow.mtqzv[1].mtpzj = arrowColor;

                SharpDX.Vector2 leftCorner;
                leftCorner.X = -side / 2f;
                leftCorner.Y = height;
                leftCorner = SharpDX.Vector2.TransformCoordinate(leftCorner, transform);
                arrow.mtqzv[2].mtpzo = leftCorner.X;
                arrow.mtqzv[2].mtpzp = leftCorner.Y;
                arrow.mtqzv[2].mtpzj = arrowColor;
                // The circle is merged the same way as at the start: it is copied in when the
                // array has exactly the room for it, and otherwise combined through mtqhv.
                if (endStyle == jjkmh.mtsho)
                {
                    jjksk circle = null;
                    mttdq(new PointFloat(.5f, .5f), points[count - 1], 1f, side,
                        (float)mttvq(-angle), ColorRD.FromArgb(color), ColorRD.FromArgb(color),
                        ref circle);
                    jjklc circleBuffer = circle as jjklc;
                    if (circleBuffer != null && arrow.mtqzv != null)
                    {
                        if (arrow.mtqzv.Length - 3 == circleBuffer.mtqzv.Length)
                        {
                            System.Array.Copy(circleBuffer.mtqzv, 0, arrow.mtqzv, 3, circleBuffer.mtqzv.Length);
                        }
                        else
                        {
                            endBuffer = mtqhv(new List<jjksk>() { arrow, circle }, false, true);
                        }
                    }
                    jjksk.mtsbk(circle);
                }
                mtqib(ref arrow, false);
            }
        }
        else if (endStyle == jjkmh.mtshn)
        {
            // End markers, unlike start markers, scale with endScale: lineWidth 2 and endScale 1.5
            // give size 9.
            float size = lineWidth * 3f * endScale;
            jjkok marker = new jjkok(jjkmt.mtshn, size, size, color, color, color, color, 0f, 0f, 1f);
            marker.mtsro = jjkms.mtsiy;
            marker.mtsrp = jjkmp.mtrbe;
            mttdy(ref endBuffer, new PointFloat[] { points[count - 1] }, marker, true, false, null, PointColoringTarget.Off);
        }
        else if (endStyle == jjkmh.mtshl)
        {
            float size = lineWidth * 3f * endScale;
            jjkok marker = new jjkok(jjkmt.mtsjl, size, size)
            {
                mtsrl = color,
                mtsrm = color,
                mtsrn = color,
                mtsrr = color,
                mtsro = jjkms.mtsiy,
                mtsrp = jjkmp.mtrbe,
                mtsru = 1f,
            };
            mttdy(ref endBuffer, new PointFloat[] { points[count - 1] }, marker, true, false, null, PointColoringTarget.Off);
        }

        //replace edge points of dataset
        PointFloat[] edges = new PointFloat[count];
        // The caller's points are copied, so moving the ends never changes the input array; only
        // the first and last entries differ.
        Array.Copy(points, 0, edges, 0, count);
        edges[0] = firstPoint;
        edges[count - 1] = lastPoint;
        // The line is drawn through the thirteen-argument mudwd in mode mtsld as one connected
        // line, with separateSegments false.
        mudwd(jjknk.mtsld, ref lineBuffer, edges, false, lineWidth, antialiasing, patternScale, pattern, color, jointStyle, false, false, false);
    }
    /// <summary>
    /// Builds a line buffer whose vertices take per-point colors from pointColors; without colors,
    /// it defers to the thirteen-argument overload. The returned jjknk comes from mttwr for the
    /// requested width, antialiasing and separateSegments, and it is returned even when no vertices
    /// are built. Width and antialiasing, after mttwq adjusts them for the mode, choose between one
    /// vertex per point, the fast mtrqd path and the builders mtqjq, mtqju, mtqjt, mtrrr and mtqjw.
    /// </summary>
    public override jjknk mudwd(jjknk mode, ref jjksk buffer, ElvaRo.RenderingDefinitions.PointFloat[] points, bool separateSegments, float width, jjkmw antialiasing, int patternScale, jjkmx pattern, int color, jjkna jointStyle, bool option1, bool option2, int[] pointColors, bool allowFast)
    {
        lhkmo state = new lhkmo();
        state.mtqmb = points;
        state.mtqng = pointColors;

        // The fast path needs both the caller's allowFast and the engine's mtttv flag.
        allowFast &= mtttv;
        if (state.mtqng == null)
        {
            return mudwd(mode, ref buffer, state.mtqmb, separateSegments, width, antialiasing, patternScale, pattern, color, jointStyle, option1, option2, allowFast);
        }
        jjknk result = mttwr(width, antialiasing, separateSegments);
        // Points must match colors one to one. A null or mismatched array sends the buffer to
        // jjkli.mtrdm and nulls the reference, but still returns the mttwr result.
        if (state.mtqmb == null || state.mtqmb.Length != state.mtqng.Length)
        {
            jjkli.mtrdm(buffer);
            buffer = null;
            return result;
        }
        // A buffer that is not a jjklc is handed to jjkli.mtrdm and replaced; a reused one gets
        // this engine assigned to mtqai.
        jjklc target = buffer as jjklc;
        if (target == null)
        {
            target = new jjklc(this);
            jjkli.mtrdm(buffer);
            buffer = target;
        }
        else
        {
            target.mtqai = this;
        }
        // The index array and the six-float vertex array are cleared, because the paths below set
        // mtqzv.
        target.mtrae = null;
        target.mtqzt = null;
        // mttwq may change width and antialiasing for the mode, so the comparisons below use the
        // adjusted values.
        mttwq(mode, ref width, ref antialiasing);
        // Exactly one unit wide with mtsiy gives one vertex per point, filled in parallel by
        // state.mtqmg. As a LineStrip, 5 points draw 4 connected segments; as a LineList they pair
        // into 2 segments and the fifth point is left over.
        if (width == 1f && antialiasing == jjkmw.mtsiy)
        {
            int pointCount = state.mtqmb.Length;
            state.mtqmd = new jjkje[pointCount];
            Parallel.For(0, pointCount, jjkim.mtpwk, state.mtqmg);
            target.mtqzv = state.mtqmd;
            target.mtran = separateSegments ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
        }
        else if ((antialiasing != jjkmw.mtsiy && width == 1f) & allowFast)
        {
            // Other antialiasing at width 1, with the fast path allowed, hands the whole job to
            // mtrqd and returns its result, skipping the shared tail below.
            return mtrqd(result, ref target, state.mtqmb, width, antialiasing, patternScale, color, separateSegments, state.mtqng);
        }
        else
        {
            target.mtran = PrimitiveTopology.TriangleList;
            jjkje[] vertices = null;
            // Widths up to one unit are drawn as a LineList; mtsiy here can only mean a width
            // below one. mtqjq receives only the first point's color, while mtqju receives color
            // -1 and the full color array.
            if (width <= 1f)
            {
                if (antialiasing == jjkmw.mtsiy)
                {
                    vertices = mtqjq(state.mtqmb, width, antialiasing, patternScale, pattern, jointStyle, state.mtqng[0]);
                }
                else
                {
                    vertices = mtqju(state.mtqmb, separateSegments, width, antialiasing, patternScale, pattern, -1, state.mtqng);
                }
                target.mtran = PrimitiveTopology.LineList;
            }
            else if (jointStyle == default(jjkna))
            {
                // With the default joint style, mtqjt handles mtsiy and mtqju handles any other
                // antialiasing, both with the per-point colors.
                if (antialiasing == jjkmw.mtsiy)
                {
                    vertices = mtqjt(state.mtqmb, separateSegments, width, antialiasing, patternScale, pattern, color, jointStyle, option1, option2, state.mtqng);
                }
                else
                {
                    vertices = mtqju(state.mtqmb, separateSegments, width, antialiasing, patternScale, pattern, -1, state.mtqng);
                }
            }
            else
            {
                // With other joint styles, separate segments go to mtrrr with per-point colors,
                // and a connected mtsiy line goes to mtqjw with the single color only.
                if (separateSegments)
                {
                    vertices = mtrrr(state.mtqmb, false, width, color, state.mtqng);
                }
                else if (antialiasing == jjkmw.mtsiy)
                {
                    vertices = mtqjw(state.mtqmb, separateSegments, width, color);
                }
                else
                {
                    vertices = mtqju(state.mtqmb, separateSegments, width, antialiasing, patternScale, pattern, -1, state.mtqng);
                }
            }
            // Joint styles other than the default are built as mitered (mtskj), so the vertices are
            // set before the length read below.
            target.mtqzv = vertices;
        }
        // Shared tail for the paths that did not return early: it sets the vertex count, the
        // 12-byte stride and the mtqzv vertex kind, then calls muect on the target.
        target.mtrao = target.mtqzv.Length;
        target.mtraq = sizeof(float) * 3;
        target.mtqzr = jjklc.qmcfl.mtqzv;

        target.muect();
        return result;
    }
    /// <summary>
    /// Convenience form that returns a new buffer. Null or empty points give null without building
    /// anything. Otherwise the thirteen-argument overload fills a fresh null reference in mode
    /// mtsld, and its jjknk result is discarded.
    /// </summary>
    public override jjksk mudwd(ElvaRo.RenderingDefinitions.PointFloat[] points, bool separateSegments, float width, jjkmw antialiasing, int patternScale, jjkmx pattern, int color, jjkna jointStyle, bool option1, bool option2, bool allowFast)
    {
        allowFast &= mtttv;
        if (points == null || points.Length < 1)
        {
            return null;
        }
        jjksk result = null;
        mudwd(jjknk.mtsld, ref result, points, separateSegments, width, antialiasing, patternScale, pattern, color, jointStyle, option1, option2, allowFast);
        return result;
    }
}
