internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast {
    /// <summary>
    /// Builds a plane through the three vertices and intersects the ray with it. The result of
    /// Ray.Intersects is not checked, so `intersection` holds whatever the call wrote even when the
    /// ray is parallel to the plane.
    /// </summary>
    private static void ceihn(ref SharpDX.Ray ray,
        ref SharpDX.Vector3 vertex1,
        ref SharpDX.Vector3 vertex2,
        ref SharpDX.Vector3 vertex3,
        ref SharpDX.Vector3 origin,
        out SharpDX.Vector3 intersection,
        out float averageDistance) {
        SharpDX.Plane plane = new SharpDX.Plane(vertex1, vertex2,
            vertex3);
        ray.Intersects(ref plane, out intersection);
        float distance1 =
            SharpDX.Vector3.Distance(origin, intersection);
        float distance2 =
            SharpDX.Vector3.Distance(origin, intersection);
        float distance3 =
            SharpDX.Vector3.Distance(origin, intersection);
        averageDistance = (distance1 + distance2 + distance3) / 3.0f;
    }
    /// <summary>
    /// Fills `geometry` with line vertices for a single colour. It takes the vertex array from
    /// hnqer (no index array), sets the vertex count from that array's length, sets stride value 16
    /// and mode yffdq, and then calls nsotu on the geometry.
    /// </summary>
    private void ceiho(ref gtaqf geometry,
        ref SharpDX.Vector3[] points,
        int colorValue,
        gtarz pattern,
        int lineWidth,
        bool closed) {
        geometry.apfmo = hnqer(points, null, closed,
            pattern, lineWidth, colorValue);
        geometry.apflo = geometry.apfmo.Length;
        geometry.apflp = 16;
        geometry.apfmj = gtaqf.okowx.yffdq;
        geometry.nsotu();
    }
    /// <summary>
    /// Does the same as ceiho but passes a per-vertex colour array to hnqes. It does not call nsotu
    /// afterwards.
    /// </summary>
    private void ceihp(ref gtaqf geometry,
        ref SharpDX.Vector3[] points,
        int[] colorValues,
        gtarz pattern,
        int lineWidth,
        bool closed) {
        geometry.apfmo = hnqes(points, null, closed,
            pattern, lineWidth,
            colorValues);
        geometry.apflo = geometry.apfmo.Length;
        geometry.apflp = 16;
        geometry.apfmj = gtaqf.okowx.yffdq;
    }
    /// <summary>
    /// Indexed variant of ceiho. The indices go to hnqer, and then any existing apfna buffer is
    /// released through hnqcv and apfmv is cleared. This leaves the geometry with a freshly built
    /// vertex array and no index data.
    /// </summary>
    private void ceihq(ref gtaqf geometry,
        ref SharpDX.Vector3[] points,
        ref uint[] indices,
        int colorValue,
        gtarz pattern,
        int lineWidth,
        bool closed) {
        geometry.apfmo = hnqer(points, indices, closed,
            pattern, lineWidth,
            colorValue);
        geometry.apflo = geometry.apfmo.Length;
        geometry.apflp = 16;
        geometry.apfmj = gtaqf.okowx.yffdq;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqcv<SharpDX.Direct3D11.Buffer>(
                ref geometry.apfna);
        geometry.apfmv = null;
    }
    /// <summary>
    /// Converts a base pattern size into a pattern length before delegating to xwzge. For
    /// patternSize 21: wsovu gives 21; wsovx gives round(7.0) = 7; wsovv gives round(4.2) = 4;
    /// wsowa gives round(3.0) = 3; wsovy gives round(8.75) = 9. Any other pattern leaves the length
    /// at 0.
    /// </summary>
    public override gtanv xwzgf(int patternSize,
        ElvaRo.RenderingDefinitions.PointFloat[] points,
        bool closed, float width, gtarz pattern, gtasa style, int colorValue,
        gtasd options, bool firstOption, bool secondOption) {
        // A null or empty point array produces no geometry at all, and callers receive null.
        if (points == null || points.Length < 1) return null;
        gtarz lineType = gtarz.wsowa;
        int patternLength = 0;
        if (pattern == gtarz.wsovu) {
            patternLength = patternSize;
        } else if (pattern == gtarz.wsovx) {
            // Math.Round defaults to round-half-to-even, so a quotient of exactly x.5 goes to the
            // even neighbour. For example, patternSize 15 with divisor 2.4 gives 6.25 → 6, and a
            // 2.5 result would give 2.
            patternLength = (int)System.Math.Round(patternSize / 3.0);
        } else if (pattern == gtarz.wsovv) {
            patternLength = (int)System.Math.Round(patternSize / 5.0);
        } else if (pattern == gtarz.wsowa) {
            patternLength = (int)System.Math.Round(patternSize / 7.0);
        } else if (pattern == gtarz.wsovy) {
            patternLength = (int)System.Math.Round(patternSize / 2.4);
        }
        gtanv result = null;
        // xwzge fills `result` by reference; the trailing `true` is passed on unchanged.
        xwzge(ref result, points, closed, width, lineType,
            patternLength, style, colorValue, options, firstOption,
            secondOption, true);
        return result;
    }
    /// <summary>
    /// Swapping the backing texture requires the Direct2D target built on it to be rebuilt. When
    /// fcvzd is set, ceiik tears the target down before the swap and ceiil recreates it afterwards.
    /// Assigning the same instance returns early and touches nothing.
    /// </summary>
    internal SharpDX.Direct3D11.Texture2D sbnyp {
        get { return fcwcb; }
        set {
            if (value == fcwcb) return;
            if (fcvzd) ceiik();
            fcwcb = value;
            // Caches the native COM pointer of the new texture alongside the managed wrapper. This
            // assumes `value` is non-null, because NativePointer is read unconditionally.
            fcwkn = fcwcb.NativePointer;
            if (fcvzd) ceiil();
        }
    }
    public override double FPS {
        get { return fcwiv.dwwfx(); }
    }
    /// <summary>
    /// Always returns a new empty array.
    /// </summary>
    public gtasv[] ceihr() {
        return new gtasv[0];
    }
    [System.ComponentModel.EditorBrowsable(
        System.ComponentModel.EditorBrowsableState.Never)]
    public gtatl sbnyq {
        get {
            if (fcwiw != null) return fcwiw.jomkk;
            gtatl result = default;
            return result;
        }
    }
    /// <summary>
    /// Builds a text report of every SharpDX object currently tracked as active. It writes a header
    /// with the count, then one entry per object containing its creation time, its type name and
    /// ToString (or a fallback text once it has been collected), and the first regex capture from
    /// its creation stack trace. The report depends on SharpDX's ObjectTracker having tracking
    /// enabled; otherwise the list is likely empty.
    /// </summary>
    private string ceihs() {
        System.Collections.Generic.List<
                  SharpDX.Diagnostics.ObjectReference> activeObjects =
            SharpDX.Diagnostics.ObjectTracker.FindActiveObjects();
        System.Text.StringBuilder builder =
            new System.Text.StringBuilder();
        string pattern = gtbbp.ljpln(64298);
        builder.Append(gtbbp.ljpln(64325));
        builder.Append(activeObjects.Count);
        builder.Append(gtbbp.ljpln(64334));
        System.Text.RegularExpressions.Regex regex =
            new System.Text.RegularExpressions.Regex(pattern);
        foreach (SharpDX.Diagnostics.ObjectReference reference in
                activeObjects) {
            builder.Append(reference.CreationTime.ToString());
            builder.Append(gtbbp.ljpln(64189));
            // IsAlive is checked first because a tracked object may already have been
            // garbage-collected, and in that case Target cannot be used.
            builder.Append(reference.Object.IsAlive
                ? reference.Object.Target.GetType().Name +
                  gtbbp.ljpln(64200) +
                  reference.Object.Target?.ToString()
                : gtbbp.ljpln(64199));
            builder.Append(gtbbp.ljpln(64200));
            System.Text.RegularExpressions.Match match =
                regex.Match(reference.StackTrace);
            // When the pattern finds nothing, a fixed fallback string is appended so that every
            // entry keeps the same shape.
            builder.Append(match.Captures.Count >= 1
                ? match.Captures[0].Value
                : gtbbp.ljpln(64058));
            builder.Append(gtbbp.ljpln(64061));
        }
        return builder.ToString();
    }
    private void ceiht() {
        // Flushes queued commands on the device context if one exists. With no context, it is a
        // no-op.
        if ((fcwax != null)) fcwax.Flush();
    }
    [System.ComponentModel.EditorBrowsable(
        System.ComponentModel.EditorBrowsableState.Never)]
    public gtatl sbnyr {
        get {
            if (fcwiw != null) return fcwiw.jomkj;
            gtatl result = default;
            return result;
        }
    }
    [System.ComponentModel.EditorBrowsable(
        System.ComponentModel.EditorBrowsableState.Never)]
    public gtatm sbnys {
        get {
            // Forwards to fcwiw.quvxl with the fixed argument 50, or returns default(gtatm) when
            // fcwiw is null.
            if (fcwiw != null) return fcwiw.quvxl(50L);
            gtatm result = default;
            return result;
        }
    }
    internal System.Windows.Threading.Dispatcher sbnyt {
        get { return fcwjd; }
    }
    /// <summary>
    /// Probes whether this machine can create a hardware Direct3D 11 device with BGRA support and
    /// then bind a Direct2D render target to it (checked by ceiim). Any exception counts as
    /// unsupported. The probe device is always handed to hnqcv in the finally block, including on
    /// the early returns. The parameter is not used.
    /// </summary>
    public static bool ceihu(bool reserved) {
        bool
            supported = false;
        SharpDX.Direct3D11.Device device = default;
        try {
            SharpDX.Direct3D11.DeviceCreationFlags flags =
                SharpDX.Direct3D11.DeviceCreationFlags.BgraSupport;
            device = new SharpDX.Direct3D11.Device(
                SharpDX.Direct3D.DriverType.Hardware, flags, fcwhu);
            supported = (device != null);
            if (!(supported)) {
                return false;
            }
            if (!(ceiim(device))) {
                return false;
            }
        } catch (System.Exception) {
            supported = false;
        } finally {
            ElvaRo.RenderingEngine.RenderingEngineBase
               .hnqcv<SharpDX.Direct3D11.Device>(ref device);
        }
        return supported;
    }
    protected override void xwzkn() {
    }
    /// <summary>
    /// Compiled away entirely unless DEBUG_LOG_BB_COUNTS is defined. When it is active, phase 0
    /// records the count that gtaql.dhdbi reports for the current texture into fcwku, and phase 1
    /// resets fcwku to 0. Other phase values do nothing.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_LOG_BB_COUNTS")]
    private void ceihv(int phase,
        string label) {
        if (fcwcb != null) {
            int count = gtaql.dhdbi(fcwcb);
            if (phase == 0) {
                fcwku = count;
            } else if (phase == 1) {
                fcwku = 0;
            }
        }
    }
    /// <summary>
    /// With these Conditional attributes, calls are emitted only in builds defining one of the
    /// listed symbols. The body is empty, so even then the call does nothing.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_VERIFY_RENDERTARGET_VALIDITY")]
    [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
    [System.Diagnostics.Conditional("DEBUG")]
    private void ceihw() {
    }
    /// <summary>
    /// Reads the rasterizer's current viewports and converts only the first one into a RectangleRD.
    /// Without a device context or rasterizer, it returns RectangleRD.Empty.
    /// </summary>
    private ElvaRo.RenderingDefinitions.RectangleRD
        ceihx() {
        if ((fcwax != null) && (fcwax.Rasterizer != null)) {
            gtaqm.eaved[] viewports =
                fcwax.Rasterizer.GetViewports<eaved>();
            return new ElvaRo.RenderingDefinitions
               .RectangleRD(viewports[0].cltrp,
                    viewports[0].cltrq, viewports[0].cltrr,
                    viewports[0].cltrs);
        }
        return ElvaRo.RenderingDefinitions
            .RectangleRD.Empty;
    }
    /// <summary>
    /// Sets a new viewport and returns the previous one, so a caller can restore it afterwards. The
    /// SetViewport call is skipped when the rectangle is unchanged, and when there is no rasterizer
    /// nothing is set, though the (empty) previous value is still returned.
    /// </summary>
    public override ElvaRo.RenderingDefinitions.RectangleRD xwzjw(ElvaRo.RenderingDefinitions.RectangleRD viewport) {
        ElvaRo.RenderingDefinitions.RectangleRD previous = ceihx();
        if ((fcwax != null) && (fcwax.Rasterizer != null)) {
            if (previous != viewport) {
                fcwax.Rasterizer.SetViewport(viewport.X, viewport.Y,
                    viewport.Width, viewport.Height);
            }
        }
        return previous;
    }
    public void ceihy() {
        // Public shortcut for ceijb with its flag set to true.
        ceijb(true);
    }
    /// <summary>
    /// Applies `transform` in place to the vertex positions of a gtaqf geometry for the first apflo
    /// entries; other geometry types are ignored. Only one vertex array is processed, chosen in the
    /// order apfml, apfmo, apfmp, apfmq, apfmr. Both vectors are transformed for array kinds that
    /// carry two. apflo must not exceed the chosen array's length.
    /// </summary>
    protected override void xwzko(gtanv geometry,
        ref SharpDX.Matrix transform) {
        gtaqf data = geometry as gtaqf;
        if (data != null) {
            for (int index = 0;
                 index < data.apflo; index++) {
                if (data.apfml != null) {
                    // vqtel is copied component by component into a Vector3 and written back after
                    // the transform, instead of being passed by ref as vqtem is below.
                    SharpDX.Vector3 position =
                        new SharpDX.Vector3(
                            data.apfml[index].vqtel.X,
                            data.apfml[index].vqtel.Y,
                            data.apfml[index].vqtel.Z);
                    SharpDX.Vector3.Transform(ref position,
                        ref transform,
                        out position);
                    data.apfml[index].vqtel = position;
                    SharpDX.Vector3
                       .Transform(
                            ref data.apfml[index].vqtem,
                            ref transform,
                            out data.apfml[index]
                               .vqtem);
                } else if (data.apfmo != null) {
                    SharpDX.Vector3
                       .Transform(
                            ref data.apfmo[index].ebhwd,
                            ref transform,
                            out data.apfmo[index]
                               .ebhwd);
                } else if (data.apfmp != null) {
                    SharpDX.Vector3
                       .Transform(
                            ref data.apfmp[index].npjhv,
                            ref transform,
                            out data.apfmp[index]
                               .npjhv);
                    SharpDX.Vector3
                       .Transform(
                            ref data.apfmp[index].npjhw,
                            ref transform,
                            out data.apfmp[index]
                               .npjhw);
                } else if (data.apfmq != null) {
                    SharpDX.Vector3
                       .Transform(
                            ref data.apfmq[index].tynub,
                            ref transform,
                            out data.apfmq[index]
                               .tynub);
                    SharpDX.Vector3
                       .Transform(
                            ref data.apfmq[index].tynuc,
                            ref transform,
                            out data.apfmq[index]
                               .tynuc);
                } else if (data.apfmr != null) {
                    SharpDX.Vector3
                       .Transform(
                            ref data.apfmr[index].onddh,
                            ref transform,
                            out data.apfmr[index]
                               .onddh);
                }
            }
        }
    }
    /// <summary>
    /// Writes a block of new values into an existing grid geometry's apfmn entries. Target indices
    /// wrap around modulo rowCount and columnCount, so the block behaves like a ring buffer. For
    /// example, with rowCount 4, rowOffset 3 and two source rows, the rows land on 3 and 0.
    /// rowCount and columnCount must be non-zero, or the modulo throws. Non-gtaqf geometry is
    /// ignored.
    /// </summary>
    public override void xwzke(ref gtanv geometry,
        double[,] values,
        uint rowOffset,
        uint columnOffset,
        uint rowCount,
        uint columnCount) {
        gtaqf data = geometry as gtaqf;
        if (data == null) return;
        uint sourceRows = (uint)values.GetLength(0);
        uint sourceColumns = (uint)values.GetLength(1);
        for (uint row = 0;
             row < sourceRows; row++) {
            for (uint column = 0;
                 column < sourceColumns; column++) {
                uint targetRow = (rowOffset + row) % rowCount;
                uint targetColumn = (columnOffset + column) % columnCount;
                // The index is row-major with a stride of columnCount. For example, targetRow 1
                // and targetColumn 2 in a 5-column grid give 1*5+2 = 7.
                uint targetIndex = targetRow * columnCount +
                             targetColumn;
                data.apfmn[targetIndex].fjwek =
                    (float)values[row, column];
            }
        }
        // nsotu is called once after all cells are written, rather than once per cell.
        data.nsotu();
    }
    /// <summary>
    /// Builds (or rebuilds) a height-grid mesh from `values`. There is one vertex per cell, and
    /// each grid square becomes two triangles in a triangle list. A new gtaqf is created and
    /// written back through `geometry` when the caller passes anything else. Existing vertex and
    /// index arrays are reused when their sizes already match.
    /// </summary>
    public override void xwzkf(ref gtanv geometry,
        double[,] values) {
        gtaqf data = geometry as gtaqf;
        if (data == null) {
            data = new gtaqf(this);
            geometry = data;
        }
        int rows = values.GetLength(0);
        int columns = values.GetLength(1);
        if ((data.apfmn == null) ||
            (data.apfmn.Length != rows * columns))
            data.apfmn = new gtani[rows * columns];
        // Each of the (rows-1)*(columns-1) squares needs 2 triangles of 3 indices. A 3×4 grid
        // gives 2*3*6 = 36 indices, and a single row or column gives 0.
        int indexCount = (rows - 1) * (columns - 1) * 2 *
                    3;
        if ((data.apfmv == null) ||
            (data.apfmv.Length != indexCount))
            data.apfmv = new uint[indexCount];
        int position = 0;
        for (uint row = 0; row < rows; row++) {
            for (uint column = 0;
                 column < columns; column++) {
                int vertexIndex = (int)(column + row * columns);
                data.apfmn[vertexIndex] =
                    new gtani(row, column,
                        (float)values[row, column]);
                // The last row and the last column have no square to their lower right, so they
                // add vertices but no indices.
                if ((row < rows - 1) &&
                    (column < columns - 1)) {
                    uint current = (uint)(column + row * columns);
                    uint below = (uint)(column + (row + 1) *
                                 columns);
                    uint belowNext = (uint)((column + 1) +
                                 (row + 1) * columns);
                    uint next = (uint)((column + 1) +
                                 row * columns);
                    // The square is split along the current→belowNext diagonal. For row 0, column
                    // 0 of a 3-column grid, current=0, below=3, belowNext=4 and next=1, giving the
                    // triangles (0,3,4) and (0,4,1).
                    data.apfmv[position++] = current;
                    data.apfmv[position++] = below;
                    data.apfmv[position++] = belowNext;
                    data.apfmv[position++] = current;
                    data.apfmv[position++] = belowNext;
                    data.apfmv[position++] = next;
                }
            }
        }
        // The vertex count, stride value 12, mode yffdp, index count and topology are set only
        // after both arrays are filled. nsotu and the wscah flag then follow.
        data.apflo = data.apfmn.Length;
        data.apflp = 12;
        data.apfmj = gtaqf.okowx.yffdp;
        data.apfnf = data.apfmv.Length;
        data.apflr =
            SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        data.nsotu();
        data.wscah = true;
    }
    /// <summary>
    /// Draws a gtaqf geometry at `position` using the fixed vertex and pixel shaders fcwdt/fcwed
    /// and four float parameters stored in fcwji. fcwjj, fcwjk and fcwjl cache the currently bound
    /// shaders, so each Set call is issued only when the bound shader differs. Any exception thrown
    /// during drawing is swallowed, and the call simply draws nothing.
    /// </summary>
    public override void xwzkg(ref gtanv geometry,
        ElvaRo.RenderingDefinitions.PointFloat position, float parameterX,
        float parameterY, float parameterZ, float parameterW) {
        try {
            gtaqf data = ceibr(geometry);
            if (data == null) return;
            // Culling is disabled for this draw.
            xwzim(gtaqz.kexvw,
                SharpDX.Direct3D11.CullMode.None);
            if (!(ceibq(data))) return;
            // Any geometry shader left bound by an earlier draw is removed; otherwise it would
            // still run on this pass.
            if (fcwjl != null) {
                fcwax.GeometryShader.Set(null);
                fcwjl = null;
            }
            if (fcwjj != fcwdt) {
                fcwax.VertexShader.Set(fcwdt);
                fcwjj = fcwdt;
            }
            if (fcwjk != fcwed) {
                fcwax.PixelShader.Set(fcwed);
                fcwjk = fcwed;
            }
            // ceibs reports through `dynamic` which path was taken, and the same value is passed
            // to ceibt at the end.
            if (!(ceibs(data,
                out bool dynamic))) return;
            fcwji.rjesi = parameterX;
            fcwji.rjesj = parameterY;
            fcwji.rjesk = parameterZ;
            fcwji.rjesl = parameterW;
            ceibe(1f, new ElvaRo.RenderingDefinitions
               .PointFloat(position.X, position.Y),
                    true, 0, -1, 0, 1, false, false, false,
                    1f, true,
                    1);
            // drawCount stays 0 when fcvxz is absent, and whatever value results is stored in
            // fcwbv.havls before ceibw and ceibt run.
            int drawCount = 0;
            if (fcvxz != null)
                fcvxz.btnhg(gtbbp.ljpln(64107),
                    ref drawCount);
            fcwbv.havls = drawCount;
            ceibw(false);
            ceibt(data, dynamic);
        } catch (System.Exception) {
        }
    }
    /// <summary>
    /// Each of the seven ceiia–ceiig helpers asks a different RenderingEngineBase routine (hnqej,
    /// hnqel, hnqem, hnqek, hnqen, hnqep, hnqeo) for the offsets and per-offset visibility of a
    /// marker of the given size and angle. They then build the vertices through ceiih. The only
    /// difference between them is which routine supplies the offsets.
    /// </summary>
    private gtanh[] ceiia(
        ElvaRo.RenderingDefinitions.PointFloat center,
        gtarw shape,
        float width,
        float height,
        float angle,
        int colorValue,
        out int count,
        out bool pooled) {
        SharpDX.Vector2[] offsets;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqej(width,
                height, angle, out offsets,
                out visible);
        return ceiih(center,
            shape, offsets, visible, colorValue, out count,
            out pooled);
    }
    private gtanh[] ceiib(
        ElvaRo.RenderingDefinitions.PointFloat center,
        gtarw shape,
        float width,
        float height,
        float angle,
        int colorValue,
        out int count,
        out bool pooled) {
        SharpDX.Vector2[] offsets;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqel(width,
                height, angle, out offsets,
                out visible);
        return ceiih(center,
            shape, offsets, visible, colorValue, out count,
            out pooled);
    }
    private gtanh[] ceiic(
        ElvaRo.RenderingDefinitions.PointFloat center,
        gtarw shape,
        float width,
        float height,
        float angle,
        int colorValue,
        out int count,
        out bool pooled) {
        SharpDX.Vector2[] offsets;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqem(width,
                height, angle, out offsets,
                out visible);
        return ceiih(center,
            shape, offsets, visible, colorValue, out count,
            out pooled);
    }
    private gtanh[] ceiid(
        ElvaRo.RenderingDefinitions.PointFloat center,
        gtarw shape,
        float width,
        float height,
        float angle,
        int colorValue,
        out int count,
        out bool pooled) {
        SharpDX.Vector2[] offsets;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqek(width,
                height, angle, out offsets,
                out visible);
        return ceiih(center,
            shape, offsets, visible, colorValue, out count,
            out pooled);
    }
    private gtanh[] ceiie(
        ElvaRo.RenderingDefinitions.PointFloat center,
        gtarw shape,
        float width,
        float height,
        float angle,
        int colorValue,
        out int count,
        out bool pooled) {
        SharpDX.Vector2[] offsets;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqen(width,
                height, angle, out offsets,
                out visible);
        return ceiih(center,
            shape, offsets, visible, colorValue, out count,
            out pooled);
    }
    private gtanh[] ceiif(
        ElvaRo.RenderingDefinitions.PointFloat center,
        gtarw shape,
        float width,
        float height,
        float angle,
        int colorValue,
        out int count,
        out bool pooled) {
        SharpDX.Vector2[] offsets;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqep(width,
                height, angle, out offsets,
                out visible);
        return ceiih(center,
            shape, offsets, visible, colorValue, out count,
            out pooled);
    }
    private gtanh[] ceiig(
        ElvaRo.RenderingDefinitions.PointFloat center,
        gtarw shape,
        float width,
        float height,
        float angle,
        int colorValue,
        out int count,
        out bool pooled) {
        SharpDX.Vector2[] offsets;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqeo(width,
                height, angle, out offsets,
                out visible);
        return ceiih(center,
            shape, offsets, visible, colorValue, out count,
            out pooled);
    }
    /// <summary>
    /// Turns offsets into absolute vertices around `center`. Hidden offsets are given colour fcwan
    /// instead of colorValue. `count` is the number of offsets, and because the array comes from
    /// ceihz with no geometry, it may be longer than `count`. When `pooled` is true, the array came
    /// from the shared ArrayPool.
    /// </summary>
    private static gtanh[] ceiih(
        ElvaRo.RenderingDefinitions.PointFloat center,
        gtarw shape,
        SharpDX.Vector2[] offsets,
        bool[] visible,
        int colorValue,
        out int count,
        out bool pooled) {
        // With zero offsets, count is 0 and ceihz returns a new empty array, so the loop does not
        // run.
        int offsetCount = offsets.Length;
        int visibleColor = colorValue;
        count = offsetCount;
        gtanh[] vertices = ceihz(null, count,
            out pooled);
        int vertexIndex = 0;
        for (int index = 0;
             index < offsetCount; index++) {
            float x = center.X + offsets[index].X;
            float y = center.Y + offsets[index].Y;
            vertices[vertexIndex].dvaep = x;
            vertices[vertexIndex].dvaeq = y;
            ref gtanh vertex = ref vertices[vertexIndex];
            // Each vertex takes either the caller's colour or fcwan, depending on the visible flag
            // at the same position.
            vertex.dvaer = visible[index]
                ? visibleColor
                : fcwan;
            vertexIndex++;
        }
        return vertices;
    }
    /// <summary>
    /// Chooses the vertex storage. A gtaqf supplies its own buffer through nsott and reports its
    /// own pooled flag (apfmi). Without one, requests above 100 vertices are rented from
    /// ArrayPool.Shared, whose arrays can be longer than requested. Requests of 100 or fewer use a
    /// plain new array.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private static gtanh[] ceihz(gtaqf data,
        int count,
        out bool pooled) {
        // If no branch below replaced it, this initial value would be returned; every path does
        // replace it, so this only gives the local a definite start value.
        gtanh[] result = System.Array.Empty<gtanh>();
        pooled = false;
        if (data != null) {
            result = data.nsott(count);
            pooled = data.apfmi;
        } else if (count > 100) {
            result = System.Buffers
               .ArrayPool<gtanh>.Shared.Rent(count);
            pooled = true;
        } else {
            result = new gtanh[count];
        }
        return result;
    }
    /// <summary>
    /// Creates the Direct2D and DirectWrite factories and the render-target settings, then builds
    /// the first Direct2D target on the current texture. It runs only when fcwlc is enabled. It
    /// throws when fcwbx is missing or when initialisation already happened (fcwkz set), so it must
    /// run once, after fcwbx exists.
    /// </summary>
    private void ceiii() {
        if (!(fcwlc)) return;
        if ((fcwbx == null) || fcwkz) {
            throw new System.Exception(
                gtbbp.ljpln(64959));
        }
        SharpDX.Direct2D1.DebugLevel debugLevel =
            SharpDX.Direct2D1.DebugLevel.None;
        // gtami.bsasi selects a single-threaded factory. Otherwise the factory is created
        // multi-threaded.
        fcwkv = new SharpDX.Direct2D1.Factory(gtami
               .bsasi
                   ? SharpDX.Direct2D1.FactoryType
                      .SingleThreaded
                   : SharpDX.Direct2D1.FactoryType
                      .MultiThreaded,
            debugLevel);
        // ceiip must run after the factory exists, because it only computes fcwle and fcwlf when
        // fcwkv is set. The DPI values read a few lines below depend on that.
        ceiip();
        fcwkw = new SharpDX.DirectWrite.Factory(SharpDX.DirectWrite.FactoryType.Shared);
        fcwkx =
            new SharpDX.Direct2D1.RenderTargetProperties();
        fcwkx.MinLevel = SharpDX.Direct2D1.FeatureLevel
           .Level_DEFAULT;
        fcwkx.Type =
            SharpDX.Direct2D1.RenderTargetType.Default;
        fcwkx.Usage =
            SharpDX.Direct2D1.RenderTargetUsage.None;
        fcwkx.PixelFormat =
            new SharpDX.Direct2D1.PixelFormat(
                SharpDX.DXGI.Format.Unknown,
                SharpDX.Direct2D1.AlphaMode.Premultiplied);
        fcwkx.DpiX = fcwle.Width;
        fcwkx.DpiY = fcwle.Height;
        // fcwkz marks the factories as ready and fcwld requests target creation. ceiil checks both
        // before it builds anything.
        fcwkz = true;
        fcwld = true;
        ceiil();
        ceiiu();
        fcwlb = true;
    }
    /// <summary>
    /// Falls back to 96×96 DPI when no Direct2D factory exists yet.
    /// </summary>
    private SharpDX.Size2F ceiij() {
        if (fcwkv == null) {
            return new SharpDX.Size2F(96f, 96f);
        }
        return fcwkv.DesktopDpi;
    }
    /// <summary>
    /// Releases the Direct2D render target and clears fcwlb so that nothing draws through it
    /// meanwhile, then calls ceiix. It does nothing unless fcwlc is enabled.
    /// </summary>
    private void ceiik() {
        if (!(fcwlc)) return;
        fcwlb = false;
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqcv<SharpDX.Direct2D1.RenderTarget>(
                ref fcwky);
        ceiix();
    }
    /// <summary>
    /// Creates the Direct2D render target on the DXGI surface of the current texture. It requires
    /// fcwlc and a finished ceiii (fcwkz), and it throws if there is no texture. fcwlg++ gives each
    /// target a new number, which ceiin puts into its Tag.
    /// </summary>
    private void ceiil() {
        if (!(fcwlc)) return;
        if (!(fcwkz)) return;
        if ((fcwcb == null)) {
            throw new System.Exception(
                gtbbp.ljpln(65005));
        }
        SharpDX.DXGI.Surface surface =
            fcwcb.QueryInterface<SharpDX.DXGI.Surface>();
        try {
            if (fcwld) {
                // Format Unknown lets Direct2D take the pixel format from the surface. The DPI
                // comes from fcwle, so any change ceiip made is used on every rebuild.
                fcwkx.PixelFormat.Format =
                    SharpDX.DXGI.Format.Unknown;
                fcwkx.DpiX = fcwle.Width;
                fcwkx.DpiY = fcwle.Height;
                System.Exception error;
                fcwky = ceiin(fcwlg++, fcwkv, surface,
                    fcwkx, out fcwld, out error);
                // A creation error releases any partial target and posts a warning-level
                // RequirementsNotMet message. The error is rethrown only when fcwcn is set;
                // otherwise execution continues with no target.
                if ((error != null)) {
                    ElvaRo.RenderingEngine.RenderingEngineBase
                       .hnqcv<SharpDX.Direct2D1
                           .RenderTarget>(
                            ref fcwky);
                    hnqcr(ElvaRo.WinForms.Charting
                       .MessageSeverity.Warning,
                        ElvaRo.WinForms.Charting
                           .EngineMessageType
                           .RequirementsNotMet,
                        gtazj.ekhtl(ElvaRo
                                .WinForms.Charting
                                .EngineMessageType
                                .TextureCreateError),
                        string.Format(gtbbp.ljpln(64789),
                            error), this, this,
                        System.DateTime.Now);
                    if (fcwcn) {
                        throw error;
                    }
                }
                // fcwld was rewritten by ceiin's `supported` output, so the antialias modes are
                // applied only when the target exists and was reported supported.
                if (fcwld && (fcwky != null)) {
                    fcwky.AntialiasMode = SharpDX.Direct2D1
                       .AntialiasMode.PerPrimitive;
                    fcwky.TextAntialiasMode =
                        SharpDX.Direct2D1.TextAntialiasMode
                           .Cleartype;
                }
            }
            // ceiiy runs whether or not a target was built, and the surface obtained from
            // QueryInterface is released in every case.
            ceiiy();
        } finally {
            ElvaRo.RenderingEngine.RenderingEngineBase
               .hnqcv<SharpDX.DXGI.Surface>(ref surface);
        }
        fcwlb = true;
    }
    /// <summary>
    /// Test-creates a 200×200 BGRA shared texture on `device` and checks that a Direct2D render
    /// target can be built on its surface at 96 DPI. Every created object is released in the
    /// finally block, whatever the outcome, and any exception returns false.
    /// </summary>
    private static bool ceiim(SharpDX.Direct3D11.Device device) {
        SharpDX.Direct2D1.Factory
            factory = default;
        SharpDX.DXGI.Surface surface = default;
        SharpDX.Direct3D11.Texture2D
            texture = default;
        SharpDX.Direct2D1.RenderTarget renderTarget = default;
        try {
            factory = new SharpDX.Direct2D1.Factory(
                gtami.bsasi
                    ? SharpDX.Direct2D1.FactoryType
                       .SingleThreaded
                    : SharpDX.Direct2D1.FactoryType
                       .MultiThreaded,
                SharpDX.Direct2D1.DebugLevel.None);
            if (factory == null) return false;
            SharpDX.Direct3D11.Texture2DDescription
                description = new SharpDX.Direct3D11
                   .Texture2DDescription();
            description.ArraySize = 1;
            description.BindFlags =
                SharpDX.Direct3D11.BindFlags.RenderTarget
                |
                SharpDX.Direct3D11.BindFlags.ShaderResource;
            description.CpuAccessFlags =
                SharpDX.Direct3D11.CpuAccessFlags.None;
            description.Format =
                SharpDX.DXGI.Format.B8G8R8A8_UNorm;
            description.Height = 200;
            description.MipLevels = 1;
            description.OptionFlags = SharpDX.Direct3D11
               .ResourceOptionFlags.Shared;
            description.Usage =
                SharpDX.Direct3D11.ResourceUsage.Default;
            description.Width = 200;
            description.SampleDescription =
                new SharpDX.DXGI.SampleDescription(1, 0);
            texture = new SharpDX.Direct3D11.Texture2D(device,
                description);
            surface = texture.QueryInterface<SharpDX.DXGI
               .Surface>();
            if (surface == null) return false;
            SharpDX.Direct2D1.RenderTargetProperties
                properties = new SharpDX.Direct2D1
                   .RenderTargetProperties();
            properties.MinLevel = SharpDX.Direct2D1.FeatureLevel
               .Level_DEFAULT;
            properties.Type =
                SharpDX.Direct2D1.RenderTargetType.Default;
            properties.Usage =
                SharpDX.Direct2D1.RenderTargetUsage.None;
            properties.PixelFormat =
                new SharpDX.Direct2D1.PixelFormat(
                    SharpDX.DXGI.Format.Unknown,
                    SharpDX.Direct2D1.AlphaMode
                       .Premultiplied);
            properties.DpiX = 96f;
            properties.DpiY = 96f;
            bool supported = false;
            System.Exception error = null;
            renderTarget = ceiin(-1, factory, surface, properties,
                out supported, out error);
            // The probe passes only when all four checks hold: supported, a target was returned,
            // the texture exists, and no error was reported.
            if (!(supported)) return false;
            if (renderTarget == null) return false;
            if (texture == null) return false;
            if (error != null) return false;
        } catch (System.Exception) {
            return false;
        } finally {
            ElvaRo.RenderingEngine.RenderingEngineBase
               .hnqcv<SharpDX.Direct2D1.Factory>(
                    ref factory);
            ElvaRo.RenderingEngine.RenderingEngineBase
               .hnqcv<SharpDX.DXGI.Surface>(ref surface);
            ElvaRo.RenderingEngine.RenderingEngineBase
               .hnqcv<
                    SharpDX.Direct3D11.Texture2D>(ref texture);
            ElvaRo.RenderingEngine.RenderingEngineBase
               .hnqcv<
                    SharpDX.Direct2D1.RenderTarget>(ref renderTarget);
        }
        return true;
    }
    /// <summary>
    /// Wraps Direct2D render-target creation so that failures are returned rather than thrown. On
    /// success, `supported` is true and `error` is null. On a SharpDXException, `error` is set, and
    /// `supported` is false only for that one result code. Any other exception sets `supported` to
    /// false, and in both failure cases a null target is returned.
    /// </summary>
    private static SharpDX.Direct2D1.RenderTarget ceiin(int number,
        SharpDX.Direct2D1.Factory factory,
        SharpDX.DXGI.Surface surface,
        SharpDX.Direct2D1.RenderTargetProperties properties,
        out bool supported,
        out System.Exception error) {
        SharpDX.Direct2D1.RenderTarget
            renderTarget = null;
        supported = true;
        error = null;
        try {
            renderTarget = new SharpDX.Direct2D1.RenderTarget(factory, surface,
                properties);
            renderTarget.Tag = gtbbp.ljpln(64520) +
                        number.ToString();
        } catch (SharpDX.SharpDXException dxException) {
            // Only this single result code marks the surface as unsupported. Other SharpDX
            // failures leave `supported` true while still returning the error.
            if (dxException.ResultCode.Code == -2147467262) {
                supported = false;
            }
            ElvaRo.RenderingEngine.RenderingEngineBase
               .hnqcv<SharpDX.Direct2D1.RenderTarget>(
                    ref renderTarget);
            error = dxException;
        } catch (System.Exception exception) {
            ElvaRo.RenderingEngine.RenderingEngineBase
               .hnqcv<SharpDX.Direct2D1.RenderTarget>(
                    ref renderTarget);
            supported = false;
            error = exception;
            renderTarget = null;
        }
        return renderTarget;
    }
    /// <summary>
    /// Tears down everything ceiii built: readiness flags first so nothing uses the objects
    /// mid-teardown, then the render target (ceiik), then ceiiw, then the DirectWrite factory and
    /// finally the Direct2D factory. It runs only when fcwlc is enabled.
    /// </summary>
    private void ceiio() {
        if (!(fcwlc)) return;
        fcwkz = false;
        fcwlb = false;
        ceiik();
        ceiiw();
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqcv<SharpDX.DirectWrite.Factory>(ref fcwkw);
        ElvaRo.RenderingEngine.RenderingEngineBase
           .hnqcv<SharpDX.Direct2D1.Factory>(ref fcwkv);
    }
    /// <summary>
    /// Reports DPI for the parent window via hnqdt. When that yields an X of 0, the Direct2D
    /// factory's desktop DPI is used instead. Before the factory exists, (0,0) is returned.
    /// </summary>
    public ElvaRo.RenderingDefinitions.PointFloat sbnyu {
        get {
            if ((fcwkv != null)) {
                ElvaRo.RenderingDefinitions
                   .PointFloat dpi =
                    ElvaRo.RenderingEngine
                       .RenderingEngineBase
                       .hnqdt(m_parentHandle);
                if (dpi.X == 0) {
                    dpi = new ElvaRo
                       .RenderingDefinitions
                       .PointFloat(
                            fcwkv.DesktopDpi.Width,
                            fcwkv.DesktopDpi.Height);
                }
                return new ElvaRo
                   .RenderingDefinitions.PointFloat(
                        dpi.X,
                        dpi.Y);
            }
            return new ElvaRo.RenderingDefinitions
               .PointFloat(0, 0);
        }
    }
    /// <summary>
    /// Recomputes fcwle, the DPI for render targets, and fcwlf, the scale relative to 96. When
    /// DPI-aware, both axes use DpiXFactor, so a factor of 1.5 gives 144×144 DPI and a scale of
    /// 1.5; otherwise both stay at 96 and the scale is 1.
    /// </summary>
    private void ceiip() {
        if ((fcwkv != null)) {
            fcwle = m_bDpiAware
                ? new SharpDX.Size2F(
                    ElvaRo.WinForms.Charting
                       .DpiHelper.DpiXFactor *
                    96f,
                    ElvaRo.WinForms.Charting
                       .DpiHelper.DpiXFactor *
                    96f)
                : new SharpDX.Size2F(96f, 96f);
            fcwlf = new ElvaRo.RenderingDefinitions
               .PointFloat(fcwle.Width, fcwle.Height) /
                    96f;
        }
        // Once everything is initialised, the existing target gets the new DPI directly rather
        // than being rebuilt, and ceijb(true) is then called. The window-based fcwle path applies
        // only when there is no factory.
        if (fcwlb && fcwkz) {
            if (fcwkv == null) {
                fcwle = gtaob.xyyfn(
                    ElvaRo.RenderingEngine
                       .RenderingEngineBase
                       .hnqdt(m_parentHandle));
            }
            if (fcwky != null) {
                fcwky.DotsPerInch = fcwle;
            }
            ceijb(true);
        }
    }
    /// <summary>
    /// ceiiq and ceiir convert a rectangle using the fcwlf DPI scale through gtaql.dhdar and
    /// gtaql.dhdas respectively. They therefore reflect the value from the last ceiip call.
    /// </summary>
    private ElvaRo.RenderingDefinitions.RectangleRD
        ceiiq(
            ElvaRo.RenderingDefinitions.RectangleRD rectangle) {
        return gtaql.dhdar(rectangle, fcwlf);
    }
    private ElvaRo.RenderingDefinitions.RectangleRD
        ceiir(
            ElvaRo.RenderingDefinitions.RectangleRD rectangle) {
        return gtaql.dhdas(rectangle, fcwlf);
    }
    /// <summary>
    /// ceiis and ceiit apply the same fcwlf scale to a single value through gtaql.dhdat and dhdav.
    /// `horizontal` is passed on to select which axis of the scale is used.
    /// </summary>
    private float ceiis(float value,
        bool horizontal) {
        return gtaql.dhdat(value, fcwlf, horizontal);
    }
    private float ceiit(float value,
        bool horizontal) {
        return gtaql.dhdav(value, fcwlf, horizontal);
    }
}
