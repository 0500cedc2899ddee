/*
 * Part of a Direct3D 9 rendering engine that places and draws text through a font and sprite,
 * copies pixel data into locked textures, and reads render targets back into images. It also keeps
 * a lock-guarded list of registered resources and builds height-field meshes with triangle
 * indices. Points and segments are expanded into vertex arrays and oriented cylinder meshes.
 * Several nested classes carry shared inputs, and those with a one-index method write only that
 * index's output slot, the shape of the Parallel.For body used in mtqld. The sprite mtqdd gets a
 * transform for one text draw and is reset to identity afterwards.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal partial class jjkjr : RenderingEngineBase {

    /// <summary>
    /// Draws text so its rotated bounding box is aligned to position. The box is centred on the
    /// origin, rotated, reduced to axis-aligned extents, and then shifted by the chosen alignment.
    /// bounds is measured only when it arrives empty, and the measured value is written back to the
    /// caller through ref.
    /// </summary>
    private void mtqkx(string text, PointFloat position, PointFloat origin, jjkmq horizontalAlignment, jjkmq verticalAlignment, jjkol fontSettings, ColorRD color, double angle, ref RectangleRD bounds, float verticalShift = 0f) {
        if (string.IsNullOrEmpty(text)) {
            return;
        }
        Font font = mtqkn(fontSettings);
        mtqku(ref mtqdd);
        if (bounds == RectangleRD.Empty && text != null) {
            bounds = mttee(text, fontSettings);
        }
        float dwidth = bounds.Width;
        float eheight = bounds.Height;
        // The constant converts degrees to radians, and the angle is negated before building the Z
        // rotation.
        var qmatrix = Matrix.RotationZ(-(float)(0.017453292519943295 * angle));
        int ijcount = 4;
        // Corners of the unrotated box, centred on (0,0), in the order top-left, top-right,
        // bottom-right, bottom-left.
        var gops = new Vector2[ijcount];
        gops[0].X = -dwidth / 2f;
        gops[0].Y = -eheight / 2f;
        gops[1].X = dwidth / 2f;
        gops[1].Y = -eheight / 2f;
        gops[2].X = dwidth / 2f;
        gops[2].Y = eheight / 2f;
        gops[3].X = -dwidth / 2f;
        gops[3].Y = eheight / 2f;
        for (int t = 0; t < ijcount; t++) {
            gops[t] = Vector2.TransformCoordinate(gops[t], qmatrix);
        }
        // Axis-aligned extents of the rotated corners. Example: a 100×20 box at 90° gives x in ±10
        // and y in ±50.
        float maxx = float.MinValue;
        float minx = float.MaxValue;
        float maxy = float.MinValue;
        float miny = float.MaxValue;
        for (int r = 0; r < ijcount; r++) {
            if (gops[r].X > maxx) {
                maxx = gops[r].X;
            }
            if (gops[r].X < minx) {
                minx = gops[r].X;
            }
            if (gops[r].Y > maxy) {
                maxy = gops[r].Y;
            }
            if (gops[r].Y < miny) {
                miny = gops[r].Y;
            }
        }
        float offsetx = 0;
        float offsety = 0;
        // mtrvw moves the maximum edge onto position and mtrvx moves the minimum edge onto it; any
        // other value leaves the box centred. In the 90° example, mtrvw horizontally gives offsetx
        // = -10.
        if (horizontalAlignment == jjkmq.mtrvw) {
            offsetx = -maxx;
        } else if (horizontalAlignment == jjkmq.mtrvx) {
            offsetx = -minx;
        }
        if (verticalAlignment == jjkmq.mtrvw) {
            offsety = -maxy;
        } else if (verticalAlignment == jjkmq.mtrvx) {
            offsety = -miny;
        }
        // The translation is truncated to whole pixels.
        var mqmatrix = Matrix.Translation((int)(position.X + offsetx), (int)(position.Y + offsety), 0);
        if (font != null) {

            // The rectangle origin is shifted by the fractional origin times the box size, rounded
            // through mttvm.
            int axr = mttvm(-origin.X * dwidth);
            int ayr = mttvm(-origin.Y * eheight);
            float fwidth = bounds.Width;
            float gheight = bounds.Height;
            var kops = new RawRectangle(axr, ayr, (int)fwidth, (int)gheight);
            RawColorBGRA rawc;
            rawc.A = color.A;
            rawc.B = color.B;
            rawc.G = color.G;
            rawc.R = color.R;

            // Outside the WPF control, a uniform scale from mtqkp sits between rotation and
            // translation. The rectangle offsets are divided by that scale so they land at the
            // same pixel distance after scaling.
            if (m_bIsWPFControl) {
                mtqdd.Transform = qmatrix * mqmatrix;
            } else {
                float scl = mtqkp();
                mtqdd.Transform = qmatrix * Matrix.Scaling(scl, scl, 0) * mqmatrix;
                kops.Left = (int)(kops.Left / scl);
                kops.Top = (int)(kops.Top / scl);
                kops.Right = kops.Left;
                kops.Bottom = kops.Top;
            }
            // verticalShift is subtracted after any scaling, so it is applied in unscaled units.
            kops.Top -= (int)verticalShift;
            kops.Bottom -= (int)verticalShift;

            font.DrawText(mtqdd, text, kops, FontDrawFlags.NoClip, rawc);
        }
        // Resetting the sprite transform keeps this rotation and translation from leaking into
        // later draws that use mtqdd.
        mtqdd.Transform = Matrix.Identity;
    }


    /// <summary>
    /// Copies 4-byte-per-pixel rows from unmanaged memory into mip level 0 of the texture. Disposed
    /// or null textures and zero sizes are ignored.
    /// </summary>
    private static void mtqky(Texture texture, IntPtr source, int width, int height, int byteCount) {
        if (texture == null || texture.IsDisposed || width == 0 || height == 0) {
            return;
        }
        DataStream stream = null;
        DataRectangle rect = texture.LockRectangle(0, LockFlags.None, out stream);
        if (stream != null) {
            int soff = 0;
            int dpitch = 4 * width;
            int spitch = rect.Pitch;
            // When the texture's row pitch is wider than width*4, each source row is written
            // followed by zero padding up to the pitch. Example: width 10 with pitch 48 writes 40
            // data bytes plus 8 padding bytes per row.
            if (dpitch != spitch) {
                int ddiff = spitch - dpitch;
                byte[] padding = new byte[ddiff];
                for (int i = 0; i < height; i++) {
                    stream.Write(source, soff, dpitch);
                    stream.Write(padding, 0, ddiff);
                    soff += dpitch;
                }
            } else {
                // With equal pitches, the caller's byteCount is copied in one write.
                stream.Write(source, 0, byteCount);
            }
            stream.Dispose();
        }
        // Unlocking happens even when no stream came back, so the lock from LockRectangle is
        // always released.
        texture.UnlockRectangle(0);
    }


    /// <summary>
    /// Reads a render target into a jjksd image. A non-negative targetIndex selects a surface
    /// through mttfk; otherwise device render target 0 is used.
    /// </summary>
    private jjknp mtqkz(ImageFileFormat format, int targetIndex = -1) {
        Surface surface = null;
        if (0 <= targetIndex) {
            surface = mttfk.mttqx(targetIndex).mueca() as Surface;
        } else {
            surface = mtqfk.GetRenderTarget(0);
        }
        jjknp image;
        // Without multisampling, the target is copied into a system-memory surface of the same
        // size and format, and the image is built from that copy. With multisampling, the surface
        // itself is handed to jjksd.
        if (mtqey.MultiSampleType == MultisampleType.None) {
            Surface offscreen = Surface.CreateOffscreenPlain(mtqfk, surface.Description.Width, surface.Description.Height, surface.Description.Format, Pool.SystemMemory);

            mtqfk.GetRenderTargetData(surface, offscreen);
            image = new jjksd(offscreen);
            offscreen.Dispose();
        } else {
            image = new jjksd(surface);
        }
        // The source surface is disposed after the image is built, so the returned image cannot
        // depend on it staying alive.
        surface.Dispose();
        return image;
    }

    /// <summary>
    /// Same row-by-row copy as the IntPtr overload, taking bytes from an array. A non-null palette
    /// switches the row width to one byte per pixel. When the pitches match, the whole array length
    /// is written.
    /// </summary>
    private static void mtqky(Texture texture, byte[] data, int width, int height, ColorRD[] palette = null) {
        if (texture == null || texture.IsDisposed || data == null || width == 0 || height == 0) {
            return;
        }
        DataStream stream = null;
        DataRectangle rect = texture.LockRectangle(0, LockFlags.None, out stream);
        if (stream != null) {
            int soff = 0;
            int dpitch = palette == null ? 4 * width : width;
            int spitch = rect.Pitch;
            if (dpitch != spitch) {
                int ddiff = spitch - dpitch;
                byte[] padding = new byte[ddiff];
                for (int i = 0; i < height; i++) {
                    stream.Write(data, soff, dpitch);
                    stream.Write(padding, 0, ddiff);
                    soff += dpitch;
                }
            } else {
                stream.Write(data, 0, data.Length);
            }
            stream.Dispose();
        }
        texture.UnlockRectangle(0);
    }

    /// <summary>
    /// Removes a resource from mtqde under the mtqfm lock. It is installed as the callback in
    /// mtqlb, and a null list is tolerated.
    /// </summary>
    private void mtqla(jjkjz resource) {
        lock (mtqfm) {
            if (mtqde != null) {
                mtqde.Remove((jjksx)resource);
            }
        }
    }

    /// <summary>
    /// Registers a resource under the same lock. jjkjz resources get mtqla as their mtqrr callback,
    /// so they can unregister themselves later.
    /// </summary>
    private void mtqlb(jjksx resource) {
        lock (mtqfm) {
            mtqde.Add(resource);
            if (resource is jjkjz) {
                (resource as jjkjz).mtqrr = mtqla;
            }
        }
    }


    /// <summary>
    /// Scales every fourth byte, starting at offset 3, of the locked level 0 by alpha/255. Example:
    /// byte 200 with alpha 128 gives 25600/255 = 100. The whole buffer is read, modified, then
    /// rewritten from position 0.
    /// </summary>
    private static void mtqlc(Texture texture, int alpha) {
        if (texture != null && !texture.IsDisposed) {
            DataStream stream = null;
            texture.LockRectangle(0, LockFlags.None, out stream);
            if (stream != null) {
                int numpix = (int)stream.Length;
                byte[] dat = new byte[stream.Length];
                stream.ReadRange(dat, 0, numpix);
                for (int i = 3; i < numpix; i = i + 4) {
                    dat[i] = (byte)((uint)(dat[i] * alpha) / 255u);
                }
                stream.Position = 0;
                stream.WriteRange(dat);
                stream.Dispose();
            }
            texture.UnlockRectangle(0);
        }
    }


    /// <summary>
    /// Runs props.mtqrd once per whole vertex triple, in parallel, with jjkim.mtpwk as the options.
    /// Example: 10 vertices give 3 iterations, and the last vertex is not visited. flip becomes a
    /// -1 or +1 factor stored in mtqqr.
    /// </summary>
    internal static void mtqld(jjkkg[] vertices, bool flip) {
        var props = new osfhd();
        props.mtqqq = vertices;
        int count = props.mtqqq.Length / 3;
        props.mtqqr = flip ? -1.0f : 1.0f;
        Parallel.For(0, count, jjkim.mtpwk, props.mtqrd);
    }

    /// <summary>
    /// Builds vertices with mttwd, passing no index array, then copies only mtpzl and mtpzj of each
    /// into a new mesh.mtqao of the same length.
    /// </summary>
    private void mtqle(ref jjkjn mesh, ref Vector3[] points, int[] pointValues, jjkmw mode, int parameter, bool option) {
        jjksi[] vertices = mttwd(points, (uint[])null, option, mode, parameter, pointValues);
        int count = vertices.Length;
        mesh.mtqao = new jjkka[count];
        for (int i = 0; i < count; i++) {
            mesh.mtqao[i].mtpzl = vertices[i].mtpzl;
            mesh.mtqao[i].mtpzj = vertices[i].mtpzj;
        }
    }


    public override bool HasRenderedImage {
        get {
            return false;
        }
    }

    protected override void muebh() {
    }

    /// <summary>
    /// Sets the device viewport to area (truncated to ints, depth range 0 to 1) and returns the
    /// previous viewport so a caller can restore it. Without a device, nothing is set and
    /// RectangleRD.Empty is returned.
    /// </summary>
    public override RectangleRD muebi(RectangleRD area) {
        var view = default(RawViewport);
        view.X = (int)area.X;
        view.Y = (int)area.Y;
        view.Width = (int)area.Width;
        view.Height = (int)area.Height;
        view.MinDepth = 0;
        view.MaxDepth = 1.0f;
        RectangleRD r = RectangleRD.Empty;
        if (mtqfk != null) {
            r = new RectangleRD(mtqfk.Viewport.X, mtqfk.Viewport.Y, mtqfk.Viewport.Width, mtqfk.Viewport.Height);
            mtqfk.Viewport = view;
        }
        return r;
    }


    /// <summary>
    /// Transforms mesh vertices in place for the first non-null array among mtqaq, mtqar, mtqao,
    /// mtqap and mtqan, for mtqbh entries. Only meshes of type jjkjn are touched.
    /// </summary>
    protected override void muebj(jjksk shape, ref Matrix transform) {
        var meshshape = shape as jjkjn;
        if (meshshape != null) {
            for (int icount = 0; icount < meshshape.mtqbh; icount++) {
                if (meshshape.mtqaq != null) {
                    // In the first, second and fifth arrays, both mtpzl and mtpzm are passed
                    // through the same matrix.
                    Vector3.Transform(ref meshshape.mtqaq[icount].mtpzl, ref transform, out meshshape.mtqaq[icount].mtpzl);
                    Vector3.Transform(ref meshshape.mtqaq[icount].mtpzm, ref transform, out meshshape.mtqaq[icount].mtpzm);
                } else if (meshshape.mtqar != null) {
                    Vector3.Transform(ref meshshape.mtqar[icount].mtpzl, ref transform, out meshshape.mtqar[icount].mtpzl);
                    Vector3.Transform(ref meshshape.mtqar[icount].mtpzm, ref transform, out meshshape.mtqar[icount].mtpzm);
                } else if (meshshape.mtqao != null) {
                    // In these arrays the coordinates are separate floats, so they are packed into
                    // a Vector3, transformed, and unpacked.
                    var point = new Vector3(meshshape.mtqao[icount].mtpzo, meshshape.mtqao[icount].mtpzp, meshshape.mtqao[icount].mtqrk);
                    Vector3.Transform(ref point, ref transform, out point);
                    meshshape.mtqao[icount].mtpzo = point.X;
                    meshshape.mtqao[icount].mtpzp = point.Y;
                    meshshape.mtqao[icount].mtqrk = point.Z;
                } else if (meshshape.mtqap != null) {
                    var point = new Vector3(meshshape.mtqap[icount].mtpzo, meshshape.mtqap[icount].mtpzp, meshshape.mtqap[icount].mtqrk);
                    Vector3.Transform(ref point, ref transform, out point);
                    meshshape.mtqap[icount].mtpzo = point.X;
                    meshshape.mtqap[icount].mtpzp = point.Y;
                    meshshape.mtqap[icount].mtqrk = point.Z;
                } else if (meshshape.mtqan != null) {
                    Vector3.Transform(ref meshshape.mtqan[icount].mtpzl, ref transform, out meshshape.mtqan[icount].mtpzl);
                    Vector3.Transform(ref meshshape.mtqan[icount].mtpzm, ref transform, out meshshape.mtqan[icount].mtpzm);
                }
            }
        }
    }

    public override void muebk(ColorRD[] colors, float[][] values) {
    }


    public override void muebl(ref jjksk shape, double[][,] values, float[][][] coordinates, double[][][,] data, jjkod settings) {
    }

    public override void muebm(jjksk shape, jjkod settings, int index) {
    }

    public override void muebo(jjksk shape, Vector3 vector) {
    }

    public override void muebq(RectangleRD area, bool enabled) {
    }

    public override void muebs(RectangleRD area) {
    }

    public override void muebu() {
    }

    /// <summary>
    /// Maps the mesh kind mtqam to a jjknk value. Both mtqbt and mtqbu give mtsli, so height fields
    /// built by muebx report mtsli. Non-jjkjo shapes and unlisted kinds give mtsld.
    /// </summary>
    public override jjknk muebv(jjksk shape) {
        var mesh = shape as jjkjo;
        if (mesh != null) {
            switch (mesh.mtqam) {
            case jjkjp.mtqbx:
                return jjknk.mtslf;
            case jjkjp.mtqbp:
                return jjknk.mtslg;
            case jjkjp.mtqbq:
                return jjknk.mtslh;
            case jjkjp.mtqbt:
                return jjknk.mtsli;
            case jjkjp.mtqbv:
                return jjknk.mtslj;
            case jjkjp.mtqbr:
                return jjknk.mtslk;
            case jjkjp.mtqbs:
                return jjknk.mtsll;
            case jjkjp.mtqbu:
                return jjknk.mtsli;
            default:
                return jjknk.mtsld;
            }
        }
        return jjknk.mtsld;
    }

    /// <summary>
    /// Writes a block of heights into an existing jjkjo, wrapping indices modulo the grid size.
    /// Example: sizeX 4, startX 3 and c0 2 give xmod 1. The index xmod*sizeY+ymod matches the
    /// layout muebx uses.
    /// </summary>
    public override void muebw(ref jjksk shape, double[,] values, uint startX, uint startY, uint sizeX, uint sizeY) {
        if (!(shape is jjkjo tdmesh)) {
            return;
        }
        uint c0Length = (uint)values.GetLength(0);
        uint c1Length = (uint)values.GetLength(1);
        for (uint c0 = 0; c0 < c0Length; c0++) {
            for (uint c1 = 0; c1 < c1Length; c1++) {
                uint xmod = (startX + c0) % sizeX;
                uint ymod = (startY + c1) % sizeY;
                uint hmIndex = (xmod * sizeY) + ymod;
                tdmesh.mtqbk[hmIndex].mtqrk = (float)values[c0, c1];
            }
        }
        // muect runs after all heights are written, once per call.
        tdmesh.muect();
    }


    /// <summary>
    /// Builds or rebuilds a height-field mesh from a grid of values, creating a jjkjo when shape is
    /// not one. Vertex and index arrays are reused when their lengths already match.
    /// </summary>
    public override void muebx(ref jjksk shape, double[,] values) {
        if (!(shape is jjkjo tdmesh)) {
            tdmesh = new jjkjo(this);
            shape = tdmesh;
        }
        int c0Length = values.GetLength(0);
        int c1Length = values.GetLength(1);
        if (tdmesh.mtqbk == null || tdmesh.mtqbk.Length != c0Length * c1Length) {
            tdmesh.mtqbk = new jjkjx[c0Length * c1Length];
        }
        // Each of the (n0-1)*(n1-1) cells yields two triangles of three indices. Example: a 3×2
        // grid gives 2*1*6 = 12 indices.
        int indexCount = (c0Length - 1) * (c1Length - 1) * 2 * 3;
        // mtqgj at its default value selects the 16-bit index array mtqae; any other value selects
        // the 32-bit mtqaf.
        if (mtqgj == default(osffd)) {
            if (tdmesh.mtqae == null || tdmesh.mtqae.Length != indexCount) {
                tdmesh.mtqae = new ushort[indexCount];
            }
        } else {
            if (tdmesh.mtqaf == null || tdmesh.mtqaf.Length != indexCount) {
                tdmesh.mtqaf = new uint[indexCount];
            }
        }
        int offset = 0;
        for (uint c1 = 0; c1 < c1Length; c1++) {
            for (uint c0 = 0; c0 < c0Length; c0++) {
                // Vertex index is c1 + c0*c1Length, so c1 varies fastest.
                int itemIndex = (int)(c1 + c0 * c1Length);
                tdmesh.mtqbk[itemIndex] = new jjkjx(c0, c1, (float)values[c0, c1]);
                if (c0 < c0Length - 1 && c1 < c1Length - 1) {
                    // Cell corners a, b, c and d are split into triangles a-b-c and a-c-d.
                    // Example: cell (0,0) of a 3×2 grid gives a=0, b=2, c=3, d=1.
                    uint a = (uint)(c1 + c0 * c1Length);
                    uint b = (uint)(c1 + (c0 + 1) * c1Length);
                    uint c = (uint)(c1 + 1 + (c0 + 1) * c1Length);
                    uint d = (uint)(c1 + 1 + c0 * c1Length);
                    if (mtqgj == default(osffd)) {
                        tdmesh.mtqae[offset++] = (ushort)a;
                        tdmesh.mtqae[offset++] = (ushort)b;
                        tdmesh.mtqae[offset++] = (ushort)c;
                        tdmesh.mtqae[offset++] = (ushort)a;
                        tdmesh.mtqae[offset++] = (ushort)c;
                        tdmesh.mtqae[offset++] = (ushort)d;
                    } else {
                        tdmesh.mtqaf[offset++] = a;
                        tdmesh.mtqaf[offset++] = b;
                        tdmesh.mtqaf[offset++] = c;
                        tdmesh.mtqaf[offset++] = a;
                        tdmesh.mtqaf[offset++] = c;
                        tdmesh.mtqaf[offset++] = d;
                    }
                }
            }
        }
        tdmesh.muect();
        // Marks the mesh with kind mtqbu and sets mttrn after the data is complete.
        tdmesh.mtqam = jjkjp.mtqbu;
        tdmesh.mttrn = true;
    }

    /// <summary>
    /// Passes a jjkjo shape to mttde. Any exception raised inside is caught and discarded, so the
    /// call does not throw to its caller.
    /// </summary>
    public override void mueby(ref jjksk shape, PointFloat position, float width, float height, float depth, float angle) {
        try {
            if (!(shape is jjkjo tpmesh)) {
                return;
            }
            mttde((jjksk)tpmesh);
        } catch (Exception) {
        }
    }

    /// <summary>
    /// Each of these seven builders gets per-symbol offsets and colour flags from a different mttv*
    /// or mttw* helper, then expands the points with mtqlm.
    /// </summary>
    private jjkjt[] mtqlf(PointFloat[] points, jjkmt shape, float width, float height, float lineWidth, int color) {
        mttvv(width, height, lineWidth, out var deltaPoints, out var isTextPoint);
        return mtqlm(points, shape, deltaPoints, isTextPoint, color);
    }

    private jjkjt[] mtqlg(PointFloat[] points, jjkmt shape, float width, float height, float lineWidth, int color) {
        mttvx(width, height, lineWidth, out var deltaPoints, out var isTextPoint);
        return mtqlm(points, shape, deltaPoints, isTextPoint, color);
    }

    private jjkjt[] mtqlh(PointFloat[] points, jjkmt shape, float width, float height, float lineWidth, int color) {
        mttvy(width, height, lineWidth, out var deltaPoints, out var isTextPoint);
        return mtqlm(points, shape, deltaPoints, isTextPoint, color);
    }

    private jjkjt[] mtqli(PointFloat[] points, jjkmt shape, float width, float height, float lineWidth, int color) {
        mttvw(width, height, lineWidth, out var deltaPoints, out var isTextPoint);
        return mtqlm(points, shape, deltaPoints, isTextPoint, color);
    }

    private jjkjt[] mtqlj(PointFloat[] points, jjkmt shape, float width, float height, float lineWidth, int color) {
        mttvz(width, height, lineWidth, out var deltaPoints, out var isTextPoint);
        return mtqlm(points, shape, deltaPoints, isTextPoint, color);
    }

    private jjkjt[] mtqlk(PointFloat[] points, jjkmt shape, float width, float height, float lineWidth, int color) {
        mttwb(width, height, lineWidth, out var deltaPoints, out var isTextPoint);
        return mtqlm(points, shape, deltaPoints, isTextPoint, color);
    }

    private jjkjt[] mtqll(PointFloat[] points, jjkmt shape, float width, float height, float lineWidth, int color) {
        mttwa(width, height, lineWidth, out var deltaPoints, out var isTextPoint);
        return mtqlm(points, shape, deltaPoints, isTextPoint, color);
    }

    /// <summary>
    /// Emits offsets.Length vertices per point, in point-major order. Example: 2 points and 3
    /// offsets give 6 vertices, where vertex z = i*3 + j. Offsets flagged false in useColor take
    /// mtqgw instead of color, so useColor must be at least as long as offsets.
    /// </summary>
    private static jjkjt[] mtqlm(PointFloat[] points, jjkmt shape, Vector2[] offsets, bool[] useColor, int color) {
        int width = points.Length;
        int height = offsets.Length;
        int c = color;
        jjkjt[] gpsize = new jjkjt[width * height];
        int z = 0;
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                float qx = points[i].X + offsets[j].X;
                float qy = points[i].Y + offsets[j].Y;
                gpsize[z].mtpzo = qx;
                gpsize[z].mtpzp = qy;
                gpsize[z].mtpzj = useColor[j] ? c : mtqgw;
                z++;
            }
        }
        return gpsize;
    }

    /// <summary>
    /// Doubles the sample count, starting from at least the anti-alias factor, while mtqji accepts
    /// the D16/A8R8G8B8 combination, then returns the last accepted value. Example: from 1, with 2
    /// and 4 accepted and 8 rejected, it returns 4. If 2 is rejected, it returns 1.
    /// </summary>
    private uint mtqln() {
        uint q = Math.Max(m_uiAntiAliasFactor, 1u);
        do {
            q *= 2u;
        } while (mtqji(Format.D16, Format.A8R8G8B8, (MultisampleType)q, out int _, mtqez));
        return q / 2u;
    }


    private class osffe {
        public int mtqlq;
        public float mtqls;
        public bool mtqlr = true;
    }

    /// <summary>
    /// Holds a single shared instance in af and two converter slots. Both instance methods cast an
    /// object to jjkjo, which throws for any other type.
    /// </summary>
    [Serializable]
    private sealed class k {
        public static readonly k af;
        public static Converter<object, jjkjo> ag;
        public static Converter<object, jjkjo> ah;
        static k() {
            af = new k();
        }

        internal jjkjo mtqlz(object item) {
            return (jjkjo)item;
        }

        internal jjkjo mtqma(object item) {
            return (jjkjo)item;
        }
    }

    private sealed class osffj {
        public PointFloat[] mtqmb;
        public ColorRD[] mtqmc;
        public jjkjt[] mtqmd;

        /// <summary>
        /// Copies point index and colour index into vertex index. All three arrays must cover every
        /// index used.
        /// </summary>
        internal void mtqme(int index) {
            mtqmd[index].mtpzo = mtqmb[index].X;
            mtqmd[index].mtpzp = mtqmb[index].Y;
            mtqmd[index].mtpzj = mtqmc[index].mtssf();
        }
    }

    private sealed class osffk {
        public PointFloat[] mtqmb;
        public RawVector2[] mtqmf;

        /// <summary>
        /// Copies the X and Y of one point into the matching RawVector2.
        /// </summary>
        internal void mtqmg(int index) {
            mtqmf[index].X = mtqmb[index].X;
            mtqmf[index].Y = mtqmb[index].Y;
        }
    }


    /// <summary>
    /// Shared inputs for the cylinder builders below. mtqmh holds the points and mtqmi is the
    /// engine whose mtqhq and mtqke are called. mtqmj is passed as the first two mtqhq arguments,
    /// and mtqmk as the last two.
    /// </summary>
    private sealed class osffl {
        public Vector3[] mtqmh;
        public jjkjr mtqmi;
        public float mtqmj;
        public int mtqmk;
    }

    /// <summary>
    /// Adds mtqml, passed as the fourth mtqhq argument.
    /// </summary>
    private sealed class osffm {
        public int mtqml;
        public osffl mtqmm;
    }

    private sealed class osffn {
        public osffm mtqmo;
        public jjkjn[] mtqmn;

        /// <summary>
        /// Builds the cylinder for the segment from point index to point index+1. Consecutive
        /// segments therefore share endpoints, and the last valid index is one less than the final
        /// point.
        /// </summary>
        internal void mtqmp(int index) {
            var p = mtqmo.mtqmm.mtqmh[index + 0];
            var v = mtqmo.mtqmm.mtqmh[index + 1] - mtqmo.mtqmm.mtqmh[index];

            var cyl = (jjkjn)mtqmo.mtqmm.mtqmi.mtqhq(mtqmo.mtqmm.mtqmj, mtqmo.mtqmm.mtqmj, v.Length(),
                mtqmo.mtqml, 1, mtqmo.mtqmm.mtqmk, mtqmo.mtqmm.mtqmk);

            // The cylinder is placed at the segment midpoint p + v/2.
            var tr = Matrix.Translation(p + v / 2);
            var normV = new Vector3(v.X, v.Y, v.Z);
            normV.Normalize();
            // Yaw and pitch come from the unit direction. Example: direction (0,0,1) gives yaw 0
            // and pitch acos(0)+π/2 = π.
            float yaw = (float)Math.Atan2(normV.X, normV.Z);
            float pitch = (float)(Math.Acos(normV.Y) + Math.PI / 2.0);
            var rot = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

            mtqmo.mtqmm.mtqmi.mtqke(ref cyl, ref rot, ref tr);
            mtqmn[index] = cyl;
        }
    }

    private sealed class osffo {
        public jjksi[] mtqmq;
        public jjkjn[] mtqmn;
        public osffm mtqmr;


        /// <summary>
        /// Like mtqmp, but the segments are disjoint pairs of jjksi vertices at 2*index and
        /// 2*index+1, using their mtpzl positions.
        /// </summary>
        internal void mtqms(int index) {
            var p = mtqmq[index * 2 + 0].mtpzl;
            var v = mtqmq[index * 2 + 1].mtpzl - mtqmq[index * 2 + 0].mtpzl;

            var cyl = (jjkjn)mtqmr.mtqmm.mtqmi.mtqhq(mtqmr.mtqmm.mtqmj,
                mtqmr.mtqmm.mtqmj, v.Length(),
                mtqmr.mtqml, 1, mtqmr.mtqmm.mtqmk, mtqmr.mtqmm.mtqmk);

            var tr = Matrix.Translation(p + v / 2);
            var normV = new Vector3(v.X, v.Y, v.Z);
            normV.Normalize();
            float yaw = (float)Math.Atan2(normV.X, normV.Z);
            float pitch = (float)(Math.Acos(normV.Y) + Math.PI / 2.0);
            var rot = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

            mtqmr.mtqmm.mtqmi.mtqke(ref cyl, ref rot, ref tr);
            mtqmn[index] = cyl;
        }
    }

    private sealed class osffp {
        public osffl mtqmt;
        public int mtqml;
    }


    private sealed class osffq {
        public osffp mtqmu;
        public jjkjn[] mtqmn;

        /// <summary>
        /// Builds the cylinder for disjoint point pairs 2*index and 2*index+1 of mtqmh.
        /// </summary>
        internal void mtqmv(int index) {
            var i = index * 2;
            var p = mtqmu.mtqmt.mtqmh[i + 0];
            var v = mtqmu.mtqmt.mtqmh[i + 1] - mtqmu.mtqmt.mtqmh[i + 0];

            var cyl = (jjkjn)mtqmu.mtqmt.mtqmi.mtqhq(mtqmu.mtqmt.mtqmj, mtqmu.mtqmt.mtqmj, v.Length(),
                mtqmu.mtqml, 1, mtqmu.mtqmt.mtqmk, mtqmu.mtqmt.mtqmk);

            var tr = Matrix.Translation(p + v / 2);
            // v is normalized in place, after v.Length() has set the cylinder length and v/2 has
            // set the midpoint; moving this line earlier would change both.
            v.Normalize();
            float yaw = (float)Math.Atan2(v.X, v.Z);
            float pitch = (float)(Math.Acos(v.Y) + Math.PI / 2.0);
            var rot = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

            mtqmu.mtqmt.mtqmi.mtqke(ref cyl, ref rot, ref tr);
            mtqmn[index] = cyl;
        }
    }

    private sealed class osffr {
        public osffp mtqmw;
        public jjkjn[] mtqmn;
        public jjksi[] mtqmq;

        /// <summary>
        /// Same as mtqms, with the shared settings reached through osffp.
        /// </summary>
        internal void mtqmx(int index) {
            var p = mtqmq[index * 2 + 0].mtpzl;
            var v = mtqmq[index * 2 + 1].mtpzl - mtqmq[index * 2 + 0].mtpzl;

            var cyl = (jjkjn)mtqmw.mtqmt.mtqmi.mtqhq(mtqmw.mtqmt.mtqmj,
                mtqmw.mtqmt.mtqmj, v.Length(),
                mtqmw.mtqml, 1, mtqmw.mtqmt.mtqmk, mtqmw.mtqmt.mtqmk);

            var tr = Matrix.Translation(p + v / 2);
            var normV = new Vector3(v.X, v.Y, v.Z);
            normV.Normalize();
            float yaw = (float)Math.Atan2(normV.X, normV.Z);
            float pitch = (float)(Math.Acos(normV.Y) + Math.PI / 2.0);
            var rot = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

            mtqmw.mtqmt.mtqmi.mtqke(ref cyl, ref rot, ref tr);
            mtqmn[index] = cyl;
        }
    }

    /// <summary>
    /// Shared inputs like osffl, with a colour array mtqmy in place of the segment count.
    /// </summary>
    private sealed class osffs {
        public Vector3[] mtqmh;
        public jjkjr mtqmi;
        public float mtqmj;
        public ColorRD[] mtqmy;
    }
}
