internal partial class tavum : ElvaRo.RenderingEngine.RenderingEngineBase, tavwt
{
    /// <summary>
    /// Fills the area between two value bands along a run of points, splitting it into a positive
    /// triangle list and a negative triangle list. Each consecutive pair of points forms one
    /// segment. The side is chosen by comparing the first and third values at both ends of the
    /// segment. Both geometries are reused when they already exist. A geometry that gets no
    /// triangles is disposed and the caller's reference is set to null.
    /// </summary>
    public override void rbhna(ref tawbn positiveGeometry, tavxe[] points, float width, float height, bool reversed, bool monochrome, ElvaRo.RenderingDefinitions.ColorRD positiveColor, ElvaRo.RenderingDefinitions.ColorRD negativeColor, ref tawbn negativeGeometry)
    {
        // An empty array leaves both geometries untouched. A single point gives zero segments, so
        // both lists stay empty and both geometries are disposed at the end.
        if (points.Length < 1)
        {
            return;
        }
        tavuf positive = PrepareAreaTriangles(ref positiveGeometry);
        tavuf negative = PrepareAreaTriangles(ref negativeGeometry);
        // This is only an initial capacity. A segment adds either six vertices (a full quad) or
        // three or six vertices (one or two triangles), so the lists grow as needed.
        System.Collections.Generic.List<tavsh> positiveVertices = new System.Collections.Generic.List<tavsh>((points.Length - 1) * 2);
        System.Collections.Generic.List<tavsh> negativeVertices = new System.Collections.Generic.List<tavsh>((points.Length - 1) * 2);
        int segmentCount = points.Length - 1;
        if (monochrome)
        {
            // Both sides get the same colour, so the positive and negative areas can no longer be
            // told apart by colour.
            positiveColor = negativeColor = (ElvaRo.RenderingDefinitions.ColorRD)ElvaRo.RenderingDefinitions.ColorRD.White.rbhbh();
        }
        for (int index = 0; index < segmentCount; index++)
        {
            float startFirst = points[index].rbgxo;
            float startSecond = points[index].rbgxn;
            float startThird = points[index].rbgxq;
            float startFourth = points[index].rbgxp;
            float endFirst = points[index + 1].rbgxo;
            float endSecond = points[index + 1].rbgxn;
            float endThird = points[index + 1].rbgxq;
            float endFourth = points[index + 1].rbgxp;
            // When reversed, the start and end values trade places. Every comparison below then
            // reads the segment from its right-hand point to its left-hand point.
            if (reversed)
            {
                float swap = startFirst;
                startFirst = endFirst;
                endFirst = swap;
                swap = startSecond;
                startSecond = endSecond;
                endSecond = swap;
                swap = startThird;
                startThird = endThird;
                endThird = swap;
                swap = startFourth;
                startFourth = endFourth;
                endFourth = swap;
            }

            // The vertical extent at each end spans the lowest and highest of all four values.
            // These extremes use the untruncated values, because the truncation further down
            // happens only after this.
            float startMin = startThird;
            if (startFourth < startMin)
            {
                startMin = startFourth;
            }
            if (startFirst < startMin)
            {
                startMin = startFirst;
            }
            if (startSecond < startMin)
            {
                startMin = startSecond;
            }

            float startMax = startFourth;
            if (startMax < startThird)
            {
                startMax = startThird;
            }
            if (startMax < startFirst)
            {
                startMax = startFirst;
            }
            if (startMax < startSecond)
            {
                startMax = startSecond;
            }

            float endMin = endFirst;
            if (endFourth < endMin)
            {
                endMin = endFourth;
            }
            if (endThird < endMin)
            {
                endMin = endThird;
            }
            if (endSecond < endMin)
            {
                endMin = endSecond;
            }

            float endMax = endSecond;
            if (endMax < endFourth)
            {
                endMax = endFourth;
            }
            if (endMax < endThird)
            {
                endMax = endThird;
            }
            if (endMax < endFirst)
            {
                endMax = endFirst;
            }

            // When reversed, the X positions also swap, and each moves half a unit inward. For
            // example, start X 10 and end X 20 become start X 19.5 and end X 10.5.
            float startX = points[index].rbgxl;
            float endX = points[index + 1].rbgxl;
            if (reversed)
            {
                float previousStartX = startX;
                startX = endX - 0.5f;
                endX = previousStartX + 0.5f;
            }
            // Two points at exactly the same X would give zero-width triangles. Pushing the end
            // out by 0.5 keeps the segment visible.
            if (endX == startX)
            {
                endX += 0.5f;
            }
            // Only the first and third values are truncated toward zero, and only for the side
            // tests below; vertex positions still use the earlier min and max. For example, 3.7
            // and 3.2 both become 3, so that end counts as equal.
            startFirst = (int)startFirst;
            startThird = (int)startThird;
            endThird = (int)endThird;
            endFirst = (int)endFirst;

            // These four corners outline the segment as a quad: low and high at the start X, and
            // low and high at the end X.
            ElvaRo.RenderingDefinitions.PointFloat startLow = new ElvaRo.RenderingDefinitions.PointFloat(startX, startMin);
            ElvaRo.RenderingDefinitions.PointFloat startHigh = new ElvaRo.RenderingDefinitions.PointFloat(startX, startMax);
            ElvaRo.RenderingDefinitions.PointFloat endLow = new ElvaRo.RenderingDefinitions.PointFloat(endX, endMin);
            ElvaRo.RenderingDefinitions.PointFloat endHigh = new ElvaRo.RenderingDefinitions.PointFloat(endX, endMax);
            ElvaRo.RenderingDefinitions.PointFloat crossing;

            // The first value is at or below the third at both ends, so the whole quad goes to the
            // positive list as two triangles sharing the startLow-to-endHigh diagonal.
            if (startFirst <= startThird && endFirst <= endThird)
            {
                AppendAreaVertices(positiveVertices, new ElvaRo.RenderingDefinitions.PointFloat[] { startLow, startHigh, endHigh, startLow, endHigh, endLow }, positiveColor);
            }
            else if (startThird < startFirst && endThird < endFirst)
            {
                // The third value is strictly below the first at both ends, so the whole quad is
                // negative.
                AppendAreaVertices(negativeVertices, new ElvaRo.RenderingDefinitions.PointFloat[] { startLow, startHigh, endHigh, startLow, endHigh, endLow }, negativeColor);
            }
            else if (startFirst < startThird && endThird < endFirst)
            {
                // The sides swap from positive at the start to negative at the end. The quad is
                // split at the point where its two diagonals meet.
                if (!ElvaRo.RenderingEngine.RenderingEngineBase.rbiei(startLow, endHigh, startHigh, endLow, out crossing))
                {
                    // When no crossing is reported, the split point falls back to the start X at
                    // the mean of the four extremes. For example, extremes 0, 10, 2 and 8 give Y
                    // 5.
                    float averageY = (startMin + startMax + endMin + endMax) / 4f;
                    crossing = new ElvaRo.RenderingDefinitions.PointFloat(startX, averageY);
                }
                // The triangle on the start side goes to the positive list, and the one on the end
                // side goes to the negative list.
                AppendAreaVertices(positiveVertices, new ElvaRo.RenderingDefinitions.PointFloat[] { startLow, startHigh, crossing }, positiveColor);
                AppendAreaVertices(negativeVertices, new ElvaRo.RenderingDefinitions.PointFloat[] { crossing, endHigh, endLow }, negativeColor);
            }
            else if (startFirst == startThird)
            {
                // The start values are equal after truncation, so one triangle fanning from
                // startLow to the end edge takes the side of the end.
                ElvaRo.RenderingDefinitions.PointFloat[] triangle = new ElvaRo.RenderingDefinitions.PointFloat[] { startLow, endHigh, endLow };
                if (endThird < endFirst)
                {
                    AppendAreaVertices(negativeVertices, triangle, negativeColor);
                }
                else
                {
                    AppendAreaVertices(positiveVertices, triangle, positiveColor);
                }
            }
            else if (endThird == endFirst)
            {
                // The end values are equal after truncation, so one triangle against the start
                // edge takes the side of the start.
                ElvaRo.RenderingDefinitions.PointFloat[] triangle = new ElvaRo.RenderingDefinitions.PointFloat[] { startLow, startHigh, endLow };
                if (startFirst < startThird)
                {
                    AppendAreaVertices(positiveVertices, triangle, positiveColor);
                }
                else
                {
                    AppendAreaVertices(negativeVertices, triangle, negativeColor);
                }
            }
            else if (ElvaRo.RenderingEngine.RenderingEngineBase.rbiei(startLow, endHigh, startHigh, endLow, out crossing))
            {
                AppendAreaVertices(negativeVertices, new ElvaRo.RenderingDefinitions.PointFloat[] { startLow, startHigh, crossing }, negativeColor);
                AppendAreaVertices(positiveVertices, new ElvaRo.RenderingDefinitions.PointFloat[] { crossing, endHigh, endLow }, positiveColor);
            }
            else
            {
                // Without a crossing, only a single negative triangle on the start side is added
                // for this segment.
                AppendAreaVertices(negativeVertices, new ElvaRo.RenderingDefinitions.PointFloat[] { startLow, startHigh, endLow }, negativeColor);
            }
        }

        // The vertex count is taken from the finished array, so it always matches what was
        // appended.
        if (positiveVertices.Count > 0)
        {
            positive.rbfjr = positiveVertices.ToArray();
            positive.rbfkk = positive.rbfjr.Length;
        }
        else
        {
            // An empty side is released and the caller's reference cleared, so the caller must
            // handle a null geometry afterwards.
            tavul.rbfni((System.IDisposable)positiveGeometry);
            positiveGeometry = null;
        }
        if (negativeVertices.Count > 0)
        {
            negative.rbfjr = negativeVertices.ToArray();
            negative.rbfkk = negative.rbfjr.Length;
        }
        else
        {
            tavul.rbfni((System.IDisposable)negativeGeometry);
            negativeGeometry = null;
        }
    }

    /// <summary>
    /// Reuses the passed geometry when it already is a tavuf; otherwise it creates one and stores
    /// it back through the ref. The topology and layout settings are then applied in both cases, so
    /// a reused geometry cannot keep older settings.
    /// </summary>
    private tavuf PrepareAreaTriangles(ref tawbn geometry)
    {
        tavuf triangles = geometry as tavuf;
        if (triangles == null)
        {
            triangles = new tavuf(this);
            geometry = triangles;
        }
        else
        {
            triangles.rbrfh();
        }
        triangles.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        triangles.rbfkm = 12;
        triangles.rbfjn = tavuf.ppejf.rbfjr;
        return triangles;
    }

    /// <summary>
    /// Turns the corner points into coloured vertices through rbgaa and appends them in the given
    /// order. Because the target is drawn as a triangle list, every three corners passed in must
    /// form one triangle.
    /// </summary>
    private void AppendAreaVertices(System.Collections.Generic.List<tavsh> target, ElvaRo.RenderingDefinitions.PointFloat[] corners, ElvaRo.RenderingDefinitions.ColorRD color)
    {
        tavsh[] vertices = new tavsh[corners.Length];
        rbgaa(ref vertices, corners, color, false);
        target.AddRange(vertices);
    }

    /// <summary>
    /// Builds a surface mesh from a grid of data. The column work is spread over parallel tasks on
    /// a shared builder. Optional point markers and a wireframe index set are added, and the result
    /// can be stored in per-layer cache slots. Buffer creation failures are reported and flagged
    /// instead of thrown.
    /// </summary>
    public override void rbrdh(double minimum, double maximum, bool flag, int layer, float unusedFirst, float unusedSecond, int columnCount, int rowCount, out tawbn surface, out tawbn wireframe, out tawbn pointMarkers, int vertexCount, int triangleCount, out int stride, bool forceFill, tavwg lightingMode, tavvp fillStyle, tavvl contourStyle, tavvn paletteStyle, bool unusedFlag, bool drawWireframe, bool drawPoints, int pointStep, tavxi[][] data, ref object firstVertexCache, ref object firstIndexCache, ref object secondVertexCache, ref object secondIndexCache, ref object firstWireframeCache, ref object secondWireframeCache, ref int cacheState, ref bool bufferFailed)
    {
        tavum.daoew builder = new tavum.daoew();
        builder.rbggc = data;
        builder.rbggd = columnCount;
        builder.rbgge = fillStyle;
        builder.rbggf = pointStep;
        builder.rbggg = drawPoints;
        builder.rbggj = drawWireframe;
        builder.rbggk = rowCount;
        // All outputs start as null and stride starts at 24, so the early return and the failure
        // paths still leave every out parameter assigned.
        pointMarkers = null;
        wireframe = null;
        surface = null;
        stride = 24;
        // These are the numbers of cells between grid lines. For example, 5 columns and 4 rows
        // give 4 by 3 cells.
        builder.rbggh = builder.rbggd - 1;
        builder.rbggi = builder.rbggk - 1;
        // Caching applies only to two lighting modes, and forceFill always turns it off.
        bool useCache = lightingMode == tavwg.rbgub || lightingMode == tavwg.rbgua;
        if (forceFill)
        {
            useCache = false;
        }
        bool contoured = contourStyle == tavvl.rbgrd || contourStyle == tavvl.rbgre;
        // With the default fill style, no contouring and no forced fill there is nothing to draw,
        // so the method returns with all outputs null.
        if (builder.rbgge == default(tavvp) && !contoured && !forceFill)
        {
            return;
        }

        tavuf mesh = new tavuf(this);
        mesh.rbfjp = new tavsk[vertexCount];
        mesh.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        mesh.rbfkk = vertexCount;
        mesh.rbfkm = 24;
        mesh.rbfjn = tavuf.ppejf.rbfjp;
        // The marker position and marker index arrays exist only when points are drawn. They are
        // sized per vertex so each parallel column can write its own entries.
        builder.rbggm = builder.rbggg ? new ElvaRo.RenderingDefinitions.PointFloat[vertexCount] : null;
        builder.rbggn = builder.rbggg ? new int[vertexCount] : null;
        builder.rbggl = mesh.rbfjp;
        int indexCount = triangleCount * 3;
        builder.rbggo = new uint[indexCount];
        builder.rbggp = flag;
        // Each triangle takes three indices. The wireframe gets its own index array of the same
        // size, but only when a wireframe is requested.
        builder.rbggq = builder.rbggj ? new uint[indexCount] : null;
        // Each column index is processed on its own task, all sharing one builder. The marker
        // arrays and the index arrays are read only after this call returns, once every column has
        // finished.
        System.Threading.Tasks.Parallel.For(0, builder.rbggd, new System.Action<int>(builder.rbggr));
        if (builder.rbggg)
        {
            pointMarkers = rbram(builder.rbggm, 5f, 5f, 0f, 45f, tavvw.rbgsy, tavvv.rbgsq, tavvs.rbgsh, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.Black, ElvaRo.RenderingDefinitions.ColorRD.Gray, ElvaRo.RenderingDefinitions.ColorRD.Black, builder.rbggn);
        }
        try
        {
            // The index buffer is written before the index array is stored on the mesh. If the
            // write throws, the catch blocks below run and surface stays null.
            WriteDynamicIndexBuffer(mesh, builder.rbggo);
            mesh.rbfka = builder.rbggo;
            mesh.rbeki = builder.rbggo.Length;
            tavsk[] vertices = mesh.rbfjp;
            if (builder.rbggj)
            {
                // The wireframe shares the mesh's vertex array but has its own index buffer built
                // from the wireframe indices.
                tavuf lines = new tavuf(this);
                lines.rbfjp = vertices;
                lines.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                WriteDynamicIndexBuffer(lines, builder.rbggq);
                lines.rbeki = builder.rbggq.Length;
                lines.rbfkm = 24;
                lines.rbfjn = tavuf.ppejf.rbfjp;
                wireframe = lines;
            }
            if (useCache)
            {
                // Layer 0 uses the first set of cache slots, and any other layer value uses the
                // second. The old cached objects are disposed before being replaced.
                if (layer == 0)
                {
                    DisposeCachedResource(firstVertexCache);
                    DisposeCachedResource(firstIndexCache);
                    firstVertexCache = rbrbg(firstVertexCache, mesh, false, out stride);
                    firstVertexCache = null;
                    firstIndexCache = rbrbl(firstIndexCache, mesh, false);
                    firstIndexCache = null;
                    if (builder.rbggj)
                    {
                        firstWireframeCache = rbrbl(firstWireframeCache, wireframe, false);
                    }
                }
                else
                {
                    DisposeCachedResource(secondVertexCache);
                    DisposeCachedResource(secondIndexCache);
                    secondVertexCache = rbrbg(secondVertexCache, mesh, false, out stride);
                    secondVertexCache = null;
                    secondIndexCache = rbrbl(secondIndexCache, mesh, false);
                    secondIndexCache = null;
                    if (builder.rbggj)
                    {
                        secondWireframeCache = rbrbl(secondWireframeCache, wireframe, false);
                    }
                }
                // Caching sets cacheState to 4 and marks the mesh through rbfkq; the non-cached
                // path clears that mark.
                cacheState = 4;
                mesh.rbfkq = true;
            }
            else
            {
                mesh.rbfkq = false;
            }
            // The surface output is assigned only after rbery succeeds, so a failure leaves it
            // null. A wireframe or markers already built stay set.
            rbery(ref mesh, false);
            surface = mesh;
        }
        catch (System.OutOfMemoryException exception)
        {
            // Both exception types set bufferFailed and send a warning message that includes the
            // exception text, so the caller can detect the failure without the exception
            // propagating.
            bufferFailed = true;
            rbidh(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.SharpDXBufferCreationError, tawej.rbhza<ElvaRo.WPF.Charting.EngineMessageType>(ElvaRo.WPF.Charting.EngineMessageType.SharpDXBufferCreationError), tawgm.rbqwg(56685) + exception.ToString(), this, null, System.DateTime.Now);
        }
        catch (SharpDX.SharpDXException exception)
        {
            bufferFailed = true;
            rbidh(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.SharpDXBufferCreationError, tawej.rbhza<ElvaRo.WPF.Charting.EngineMessageType>(ElvaRo.WPF.Charting.EngineMessageType.SharpDXBufferCreationError), tawgm.rbqwg(56511) + exception.ToString(), this, null, System.DateTime.Now);
        }
    }

    /// <summary>
    /// Creates a dynamic, CPU-writable index buffer the first time the geometry has none, and
    /// otherwise overwrites the existing one. The byte size is four bytes per uint index; for
    /// example, 300 indices give 1200 bytes.
    /// </summary>
    private void WriteDynamicIndexBuffer(tavuf geometry, uint[] indices)
    {
        if (geometry.rbfke == null)
        {
            geometry.rbfke = SharpDX.Direct3D11.Buffer.Create<uint>(rbfoz, SharpDX.Direct3D11.BindFlags.IndexBuffer, indices, indices.Length * 4, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.CpuAccessFlags.Write, SharpDX.Direct3D11.ResourceOptionFlags.None, 0);
        }
        else
        {
            this.UpdateCpuWritableBuffer<uint>(geometry.rbfke, indices);
        }
    }

    /// <summary>
    /// Disposes the cached object only when it implements IDisposable. A null or non-disposable
    /// value is ignored.
    /// </summary>
    private static void DisposeCachedResource(object cached)
    {
        System.IDisposable disposable = cached as System.IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
        }
    }

    /// <summary>
    /// Builds nothing: both the return value and the secondary output are always null.
    /// </summary>
    public override tawca rbrds(int columnCount, int rowCount, int layer, tavvp fillStyle, bool flag, int step, ref int[][] indexRows, ref int[,] indexGrid, ref float minimum, ref float maximum, out tawca secondary)
    {
        secondary = null;
        return null;
    }

    /// <summary>
    /// Draws a polyline with optional start and end caps. An arrow cap moves the matching line end
    /// back, so the line stops at the arrow's base instead of running under it. Fewer than two
    /// points draws nothing and leaves all three geometries unchanged.
    /// </summary>
    public override void rbhng(ElvaRo.RenderingDefinitions.PointFloat[] points, float width, tavvz pattern, int patternScale, tavwa joinStyle, tavwd lineJoin, int color, tavvk startStyle, float startScale, tavvk endStyle, float endScale, float endAspect, ref tawbn line, ref tawbn startCap, ref tawbn endCap)
    {
        if (points == null || points.Length < 2)
        {
            return;
        }
        int count = points.Length;
        ElvaRo.RenderingDefinitions.PointFloat lineStart = points[0];
        ElvaRo.RenderingDefinitions.PointFloat lineEnd = points[count - 1];

        if (startStyle == tavvk.rbgra || startStyle == tavvk.rbgrc)
        {
            // The arrow side is three line widths times the scale. The length is the height of an
            // equilateral triangle with that side; for example, width 2 and scale 1 give side 6
            // and length √27, about 5.2.
            float arrowWidth = width * 3f * startScale;
            float arrowLength = (float)System.Math.Sqrt((double)(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f));
            // Passing true lets this start cap report and replace an incompatible existing
            // geometry. The line start is moved to the arrow's base when the shortening succeeds.
            BuildLineArrowHead(ref startCap, points[0], points[1], arrowWidth, arrowLength, startStyle, color, true, ref lineStart);
        }
        else if (startStyle == tavvk.rbgrb)
        {
            BuildLineEndMarker(ref startCap, points[0], tavvw.rbgrb, width * 3f, color);
        }
        else if (startStyle == tavvk.rbgqz)
        {
            BuildLineEndMarker(ref startCap, points[0], tavvw.rbgsy, width * 3f, color);
        }

        if (endStyle == tavvk.rbgra || endStyle == tavvk.rbgrc)
        {
            // The end arrow is stretched by endAspect, which lengthens it and narrows it by the
            // same factor. For example, aspect 2 turns side 6 and length 5.2 into width 3 and
            // length 10.4.
            float arrowWidth = width * 3f * endScale;
            float arrowLength = (float)System.Math.Sqrt((double)(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f));
            arrowLength *= endAspect;
            arrowWidth /= endAspect;
            BuildLineArrowHead(ref endCap, points[count - 1], points[count - 2], arrowWidth, arrowLength, endStyle, color, false, ref lineEnd);
        }
        else if (endStyle == tavvk.rbgrb)
        {
            // End markers are scaled by endAspect, while start markers use three line widths
            // unscaled.
            BuildLineEndMarker(ref endCap, points[count - 1], tavvw.rbgrb, width * 3f * endAspect, color);
        }
        else if (endStyle == tavvk.rbgqz)
        {
            float size = width * 3f * endAspect;
            tavxn marker = new tavxn(tavvw.rbgsy, size, size) { color1 = color, color2 = color, color3 = color, rbhat = color, rbhar = tavvv.rbgsl, rbhas = tavvs.rbfla, rbhaw = 1f };
            rbhmy(ref endCap, new ElvaRo.RenderingDefinitions.PointFloat[] { points[count - 1] }, marker, true, false, null, ElvaRo.WPF.Charting.PointColoringTarget.Off);
        }

        // Copying into a new array keeps the caller's point array unchanged while its first and
        // last points are replaced by the possibly shortened ends.
        ElvaRo.RenderingDefinitions.PointFloat[] trimmed = new ElvaRo.RenderingDefinitions.PointFloat[count];
        System.Array.Copy(points, 0, trimmed, 0, count);
        trimmed[0] = lineStart;
        trimmed[count - 1] = lineEnd;
        rbqyq(tavwn.rbgun, ref line, trimmed, false, width, pattern, patternScale, joinStyle, color, lineJoin, false, false, false);
    }

    /// <summary>
    /// Builds a triangular arrow head with its point at tip, aimed away from toward, and moves
    /// lineEnd back by the arrow length. When rbiej reports false, neither cap nor lineEnd changes.
    /// </summary>
    private void BuildLineArrowHead(ref tawbn cap, ElvaRo.RenderingDefinitions.PointFloat tip, ElvaRo.RenderingDefinitions.PointFloat toward, float arrowWidth, float arrowLength, tavvk style, int color, bool reportReplacedCap, ref ElvaRo.RenderingDefinitions.PointFloat lineEnd)
    {
        ElvaRo.RenderingDefinitions.PointFloat shortened;
        if (!ElvaRo.RenderingEngine.RenderingEngineBase.rbiej(tip, toward, arrowLength, out shortened))
        {
            return;
        }
        lineEnd = shortened;
        tavuf arrow = cap as tavuf;
        if (arrow != null)
        {
            // A reused cap may hold extra vertices from an earlier circle style. Plain arrows cut
            // it back to the three triangle vertices.
            if (style != tavvk.rbgrc && arrow.rbfjr.Length > 3)
            {
                arrow.rbfjr = new tavsh[3];
            }
            arrow.rbrfh();
        }
        else
        {
            // For the start cap only, an existing cap that is not a tavuf is disposed and a
            // recoverable error is reported before being replaced.
            if (reportReplacedCap && cap != null)
            {
                ((System.IDisposable)cap).Dispose();
                rbidh(ElvaRo.WPF.Charting.MessageSeverity.RecoverableError, ElvaRo.WPF.Charting.EngineMessageType.Unknown, tawgm.rbqwg(56073), tawgm.rbqwg(56008), this, rbfod, System.DateTime.Now);
            }
            arrow = new tavuf(this);
            arrow.rbfjr = new tavsh[3];
            arrow.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            arrow.rbfkk = arrow.rbfjr.Length;
            arrow.rbfkm = 12;
            arrow.rbfjn = tavuf.ppejf.rbfjr;
            cap = arrow;
        }

        // Vertex 0 sits at the tip. The two base corners are defined in local space at plus and
        // minus half the width, one arrow length out, then rotated by the direction angle minus
        // cfPI_Per2 and moved to the tip.
        arrow.rbfjr[0].rbejo = tip.X;
        arrow.rbfjr[0].rbejp = tip.Y;
        arrow.rbfjr[0].Color = color;
        float angle = ElvaRo.RenderingEngine.RenderingEngineBase.rbidw(tip.X, tip.Y, toward.X, toward.Y);
        SharpDX.Matrix transform = SharpDX.Matrix.RotationZ(angle - cfPI_Per2) * SharpDX.Matrix.Translation(arrow.rbfjr[0].rbejo, arrow.rbfjr[0].rbejp, 0f);
        SharpDX.Vector2 leftCorner = SharpDX.Vector2.TransformCoordinate(new SharpDX.Vector2(arrowWidth / 2f, arrowLength), transform);
        arrow.rbfjr[1].rbejo = leftCorner.X;
        arrow.rbfjr[1].rbejp = leftCorner.Y;
        arrow.rbfjr[1].Color = color;
        SharpDX.Vector2 rightCorner = SharpDX.Vector2.TransformCoordinate(new SharpDX.Vector2(-arrowWidth / 2f, arrowLength), transform);
        arrow.rbfjr[2].rbejo = rightCorner.X;
        arrow.rbfjr[2].rbejp = rightCorner.Y;
        arrow.rbfjr[2].Color = color;

        // The circle variant adds a circle at the tip. Its vertices are copied into the slots
        // after the triangle when the array has exactly that much room; otherwise the cap becomes
        // a combination of arrow and circle built by rbers.
        if (style == tavvk.rbgrc)
        {
            tawbn circle = null;
            rbhmq(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), tip, 1f, arrowWidth, (float)ElvaRo.RenderingEngine.RenderingEngineBase.rbiek(-angle), ElvaRo.RenderingDefinitions.ColorRD.FromArgb(color), ElvaRo.RenderingDefinitions.ColorRD.FromArgb(color), ref circle);
            tavuf circleTriangles = circle as tavuf;
            if (circleTriangles != null && arrow.rbfjr != null)
            {
                if (arrow.rbfjr.Length - 3 == circleTriangles.rbfjr.Length)
                {
                    System.Array.Copy(circleTriangles.rbfjr, 0, arrow.rbfjr, 3, circleTriangles.rbfjr.Length);
                }
                else
                {
                    cap = rbers(new System.Collections.Generic.List<tawbn>() { arrow, circle }, false, true);
                }
            }
            tawbn.rbgkz(circle);
        }
        rbery(ref arrow, false);
    }

    /// <summary>
    /// Draws a single marker of the given shape at one position, sized size by size, with every
    /// colour slot set to the same colour.
    /// </summary>
    private void BuildLineEndMarker(ref tawbn cap, ElvaRo.RenderingDefinitions.PointFloat position, tavvw shape, float size, int color)
    {
        tavxn marker = new tavxn(shape, size, size, color, color, color, color, 0f, 0f, 1f);
        marker.rbhar = tavvv.rbgsl;
        marker.rbhas = tavvs.rbfla;
        rbhmy(ref cap, new ElvaRo.RenderingDefinitions.PointFloat[] { position }, marker, true, false, null, ElvaRo.WPF.Charting.PointColoringTarget.Off);
    }

    /// <summary>
    /// Builds line geometry with one colour per point. It picks thin strips, shader-drawn patterns
    /// or triangulated wide lines depending on width, pattern and join style. The return value
    /// comes from rbifj, computed before any validation, so it is returned even when the geometry
    /// is dropped.
    /// </summary>
    public override tavwn rbqyq(tavwn mode, ref tawbn geometry, ElvaRo.RenderingDefinitions.PointFloat[] points, bool lineList, float width, tavvz pattern, int patternScale, tavwa joinStyle, int color, tavwd lineJoin, bool firstOption, bool secondOption, int[] pointColors, bool useShader)
    {
        tavum.daoex builder = new tavum.daoex();
        builder.rbevy = points;
        builder.rbexc = pointColors;
        // The shader path stays enabled only when rbicp also allows it.
        useShader &= rbicp;
        if (builder.rbexc == null)
        {
            // Without per-point colours, the overload that takes a single colour does all the
            // work.
            return rbqyq(mode, ref geometry, builder.rbevy, lineList, width, pattern, patternScale, joinStyle, color, lineJoin, firstOption, secondOption, useShader);
        }
        tavwn result = rbifj(width, pattern, lineList);
        // Missing points, or a colour count that differs from the point count, clears and disposes
        // the geometry.
        if (builder.rbevy == null || builder.rbevy.Length != builder.rbexc.Length)
        {
            tavul.rbfni((System.IDisposable)geometry);
            geometry = null;
            return result;
        }
        tavuf lines = geometry as tavuf;
        if (lines == null)
        {
            lines = new tavuf(this);
            // A geometry of another type is disposed and replaced by a new tavuf, so the caller's
            // reference always ends up as the tavuf.
            tavul.rbfni((System.IDisposable)geometry);
            geometry = lines;
        }
        else
        {
            lines.rbekf = this;
        }
        // Both of these arrays are cleared, so only the vertex array assigned below is used for
        // drawing.
        lines.rbfka = null;
        lines.rbfjp = null;
        // rbifi may change width and pattern for the given mode, so the branches below test the
        // adjusted values.
        rbifi(mode, ref width, ref pattern);
        // A solid line exactly one unit wide needs one vertex per point. These are filled in
        // parallel with the options in tavrp.rbegm and drawn as a line list or a line strip.
        if (width == 1f && pattern == tavvz.rbgsl)
        {
            int count = builder.rbevy.Length;
            builder.rbevz = new tavsh[count];
            System.Threading.Tasks.Parallel.For(0, count, tavrp.rbegm, new System.Action<int>(builder.rbewc));
            lines.rbfjr = builder.rbevz;
            lines.rbfkj = lineList ? SharpDX.Direct3D.PrimitiveTopology.LineList : SharpDX.Direct3D.PrimitiveTopology.LineStrip;
        }
        else
        {
            // A patterned one-unit line on the shader path returns from rbfzy directly, skipping
            // the final setup at the end of this method.
            if (pattern != tavvz.rbgsl && width == 1f && useShader)
            {
                return rbfzy(result, ref lines, builder.rbevy, width, pattern, patternScale, color, lineList, builder.rbexc);
            }
            lines.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            tavsh[] vertices = null;
            // Here a solid line is thinner than one unit, because exactly one unit was handled
            // above. Such lines and patterned thin lines are drawn as a line list. The solid case
            // passes only the first point's colour.
            if (width <= 1f)
            {
                if (pattern == tavvz.rbgsl)
                {
                    vertices = rbetn(builder.rbevy, width, pattern, patternScale, joinStyle, lineJoin, builder.rbexc[0]);
                }
                else
                {
                    vertices = rbetr(builder.rbevy, lineList, width, pattern, patternScale, joinStyle, -1, builder.rbexc);
                }
                lines.rbfkj = SharpDX.Direct3D.PrimitiveTopology.LineList;
            }
            else if (lineJoin == default(tavwd))
            {
                if (pattern == tavvz.rbgsl)
                {
                    vertices = rbetq(builder.rbevy, lineList, width, pattern, patternScale, joinStyle, color, lineJoin, firstOption, secondOption, builder.rbexc);
                }
                else
                {
                    vertices = rbetr(builder.rbevy, lineList, width, pattern, patternScale, joinStyle, -1, builder.rbexc);
                }
            }
            else if (lineJoin == tavwd.rbgtu)
            {
                if (lineList)
                {
                    vertices = rbgbm(builder.rbevy, false, width, color, builder.rbexc);
                }
                else if (pattern == tavvz.rbgsl)
                {
                    vertices = rbett(builder.rbevy, lineList, width, color);
                }
                else
                {
                    vertices = rbetr(builder.rbevy, lineList, width, pattern, patternScale, joinStyle, -1, builder.rbexc);
                }
            }
            lines.rbfjr = vertices;
        }
        // The count, stride setting and layout are set from whichever vertex array was chosen, and
        // then rbrfh runs on the geometry.
        lines.rbfkk = lines.rbfjr.Length;
        lines.rbfkm = 12;
        lines.rbfjn = tavuf.ppejf.rbfjr;
        lines.rbrfh();
        return result;
    }

    /// <summary>
    /// Convenience form that returns a new geometry instead of filling a ref. It returns null for a
    /// null or empty point array, and otherwise delegates with the rbgun mode.
    /// </summary>
    public override tawbn rbqyq(ElvaRo.RenderingDefinitions.PointFloat[] points, bool lineList, float width, tavvz pattern, int patternScale, tavwa joinStyle, int color, tavwd lineJoin, bool firstOption, bool secondOption, bool useShader)
    {
        useShader &= rbicp;
        if (points == null || points.Length < 1)
        {
            return null;
        }
        tawbn geometry = null;
        rbqyq(tavwn.rbgun, ref geometry, points, lineList, width, pattern, patternScale, joinStyle, color, lineJoin, firstOption, secondOption, useShader);
        return geometry;
    }
}
