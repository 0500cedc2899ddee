/*
 * Builds and refreshes gtaqf vertex sets for the D3D11 engine from point clouds, triangle lists,
 * pyramid markers, 2D quads and gradients, candlestick bodies and textured rectangles. Most
 * methods either reuse the gtaqf handed in by ref, resetting it with nsotu, or create a new one
 * bound to this engine, and then fill one vertex array: apfmo, apfmp, apfmm or apfmk. Each then
 * sets the topology apflr, the vertex count apflo, and the apflp value that goes with the okowx
 * format chosen in apfmj, and most finish with ceieh or ceihd. An apfmm array is returned to
 * ArrayPool<gtanh>.Shared before it is replaced whenever apfmi is set, and each apfmm array
 * created here with new clears apfmi.
 */
using System;
using System.Linq;
using SharpDX.Direct3D;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingEngine;
using System.Threading.Tasks;
using System.Buffers;

/// <summary>
/// A specialized <see cref="ElvaRo.RenderingEngine.RenderingEngineBase"/> that creates D3D11 engined <see cref="gtanv">graphics objects</see>.
/// </summary>
internal partial class gtaqm : RenderingEngineBase, gtast
{
    /// <inheritdoc/>
    public override void xwzgs(ref gtanv dxsxw, SharpDX.Vector3[] dxsxx, int[] dxsxy, SharpDX.Vector2[] dxsxz, SharpDX.Vector3[] dxsya, gtatn dxsyb, bool dxsyc)
    {
        // The ref argument ends in one of three states: disposed and set to null when there are no
        // positions, turned into a plain point list on the fast path, or rebuilt from a temporary
        // template gtaqf made by xwzes or hnqff, whose settings are copied across before the
        // template is disposed.
        gtaqf gtaafInstance = dxsxw as gtaqf;
        // Null or empty positions leave nothing to draw, so an existing gtaqf is disposed and the
        // caller's reference is cleared.
        if (dxsxx == null || dxsxx.Length < 1)
        {
            if (gtaafInstance != null)
                gtaafInstance.Dispose();
            dxsxw = null;
            return;
        }
        int gtaafUpperIndex;
        // This is the point-list path. Because && binds tighter than ||, dxsyc alone is enough;
        // otherwise wrnxi must be grtaj, wrnws must be grtam and dxsxz must be null.
        if (dxsyc || dxsyb.wrnxi == gtask.grtaj && dxsyb.wrnws == gtarw.grtam && dxsxz == null)
        {
            gtaafUpperIndex = dxsxx.Length;

            // A reused instance keeps its apfmo array only if its length already equals the point
            // count. For example, 500 positions after an earlier call with 500 reuse the same
            // array.
            if (gtaafInstance == null)
            {
                gtaafInstance = new gtaqf(this);
                gtaafInstance.apfmo = new gtant[gtaafUpperIndex];
                dxsxw = gtaafInstance;
            }
            else if (gtaafInstance.apfmo == null || gtaafInstance.apfmo.Length != gtaafUpperIndex)
                gtaafInstance.apfmo = new gtant[gtaafUpperIndex];

            gtaafInstance.apflr = PrimitiveTopology.PointList;
            gtaafInstance.apflo = gtaafUpperIndex;
            // Each index writes only its own element, so the copy is split across threads using
            // the options in gtami.bsasj, with no locking.
            Parallel.For(0, gtaafUpperIndex, gtami.bsasj, gtaaf =>
            {
                gtaafInstance.apfmo[gtaaf].hlvvp = dxsxx[gtaaf].X;
                gtaafInstance.apfmo[gtaaf].hlvvq = dxsxx[gtaaf].Y;
                gtaafInstance.apfmo[gtaaf].hlvvr = dxsxx[gtaaf].Z;
            });
            // The int casts truncate wrnwv and wrnww before they are stored in apflc and apfld, so
            // 4.7 becomes 4.
            gtaafInstance.apflc = (int)dxsyb.wrnwv;
            gtaafInstance.apfld = (int)dxsyb.wrnww;
            gtaafInstance.apfmu = true;
            gtaafInstance.apflp = 16;
            gtaafInstance.apfmj = gtaqf.okowx.yffdq;
            gtaafInstance.wscaf = true;
            return;
        }
        // On the template path, a temporary gtaqf holds the geometry and settings produced from
        // dxsyb, and only its fields are kept.
        gtanv gtaafTemp = null;
        if (dxsyb.wrnxi == gtask.grtaj)
        {
            gtaafTemp = new gtaqf(this);
            xwzes(ref gtaafTemp, 0, 0, dxsyb);
            // If xwzes leaves the reference null and wrnws was grtat, wrnws on dxsyb is switched
            // to grtam and xwzes is tried once more. A second null clears the caller's reference
            // and returns.
            if (gtaafTemp == null)
            {
                if (dxsyb.wrnws == gtarw.grtat)
                {
                    dxsyb.wrnws = gtarw.grtam;
                    xwzes(ref gtaafTemp, 0, 0, dxsyb);
                }
                if (gtaafTemp == null)
                {
                    dxsxw = null;
                    return;
                }
            }
        }
        else
            hnqff(ref dxsyb, ref gtaafTemp);
        // The caller's object is created only after a usable template exists, so a failed template
        // never allocates a new instance.
        if (gtaafInstance == null)
        {
            gtaafInstance = new gtaqf(this);
            dxsxw = gtaafInstance;
        }
        // These source arrays are stored by reference, not copied, so later changes the caller
        // makes to them are seen through the gtaqf.
        gtaafInstance.apflb = dxsxy;
        gtaafInstance.apfky = dxsxz;
        gtaafInstance.apfkz = dxsxx;
        gtaafInstance.apfla = dxsya;
        // The fields below come from the template. The arrays are shared with it by reference, but
        // apfkg is handled separately.
        gtaqf gtaqfValue = gtaafTemp as gtaqf;
        gtaafInstance.apfms = gtaqfValue.apfms;
        gtaafInstance.apfmx = gtaqfValue.apfmx;
        gtaafInstance.apfmv = gtaqfValue.apfmv;
        gtaafInstance.apfnf = gtaqfValue.apfnf;
        gtaafInstance.apflr = gtaqfValue.apflr;
        gtaafInstance.apfmk = gtaqfValue.apfmk;
        gtaafInstance.apfml = gtaqfValue.apfml;
        // apfmm and apfmg are cleared on the instance because any 2D vertices in the template are
        // converted into apfml below instead.
        gtaafInstance.apfmm = null;
        gtaafInstance.apfmg = 0;
        gtaafInstance.apfmn = gtaqfValue.apfmn;
        gtaafInstance.apfmo = gtaqfValue.apfmo;
        gtaafInstance.apfmp = gtaqfValue.apfmp;
        gtaafInstance.apfmq = gtaqfValue.apfmq;
        gtaafInstance.apfmr = gtaqfValue.apfmr;
        gtaafInstance.apflo = gtaqfValue.apflo;
        gtaafInstance.apfkh = gtaqfValue.apfkh;
        // apfkg is copied through ndkep rather than shared. It keeps its previous value when the
        // template has none.
        if (gtaqfValue.apfkg != null)
            gtaafInstance.apfkg = (gtaqr)(gtaqfValue.apfkg.ndkep());
        gtaafInstance.apflp = gtaqfValue.apflp;
        // apfng records how many source positions there are, and apfnh is set to 12 alongside it;
        // qodoy sets the same pair.
        gtaafInstance.apfng = dxsxx.Length;
        gtaafInstance.apfnh = 12;
        gtaafInstance.apfmj = gtaqfValue.apfmj;
        gtaafInstance.wscag = true;
        gtaafInstance.wscah = true;
        gtaafInstance.wscaf = true;
        gtaafInstance.apfmu = false;
        // When the template has 2D vertices in apfmm, only its first apfmg entries are converted
        // to gtanl. Y is negated, Z is set to 0 and vqteo is zeroed, so a template vertex at (10,
        // 20) becomes (10, -20, 0).
        if (gtaqfValue.apfmm != null)
        {
            int gtaafColorsCount = gtaqfValue.apfmg;
            gtaafInstance.apfml = new gtanl[gtaafColorsCount];
            gtanh[] gtaafSourceColors = gtaqfValue.apfmm;
            for (int gtaaf = 0; gtaaf < gtaafColorsCount; gtaaf++)
            {
                ref gtanh gtaafColor = ref gtaafSourceColors[gtaaf];
                gtaafInstance.apfml[gtaaf].vqtel.X = gtaafColor.dvaep;
                gtaafInstance.apfml[gtaaf].vqtel.Y = -gtaafColor.dvaeq;
                gtaafInstance.apfml[gtaaf].vqtel.Z = 0f;
                gtaafInstance.apfml[gtaaf].vqten = gtaafColor.dvaer;
                gtaafInstance.apfml[gtaaf].vqteo.X = 0f;
                gtaafInstance.apfml[gtaaf].vqteo.Y = 0f;
            }
            gtaafInstance.nuofp();
        }
        else if (gtaafInstance.apfmk != null)
        {
            // Otherwise gtank corners from apfmk are converted the same way but also carry their
            // iyhnl pair into vqteo. apfmk is then cleared so only apfml remains.
            gtaafInstance.apfml = new gtanl[gtaafInstance.apfmk.Length];
            for (int gtaafCorner = 0; gtaafCorner < gtaafInstance.apfmk.Length; gtaafCorner++)
            {
                gtaafInstance.apfml[gtaafCorner].vqtel.X = gtaafInstance.apfmk[gtaafCorner].iyhni;
                gtaafInstance.apfml[gtaafCorner].vqtel.Y = -gtaafInstance.apfmk[gtaafCorner].iyhnj;
                gtaafInstance.apfml[gtaafCorner].vqtel.Z = 0f;
                gtaafInstance.apfml[gtaafCorner].vqten = gtaafInstance.apfmk[gtaafCorner].iyhnk;
                gtaafInstance.apfml[gtaafCorner].vqteo.X = gtaafInstance.apfmk[gtaafCorner].iyhnl.X;
                gtaafInstance.apfml[gtaafCorner].vqteo.Y = gtaafInstance.apfmk[gtaafCorner].iyhnl.Y;
            }
            gtaafInstance.apfmk = null;
            gtaafInstance.nuofp();
        }
        // If neither apfmm nor apfmk was set, apfml keeps the array copied from the template. For
        // the grtaj kind, apflc, apfld and apfle are fixed at 1, 1 and 0. Otherwise they come from
        // the width, height and depth of wrnxk, and xwzar is also called with the colour from
        // wrnwx unless fsnpp is set.
        if (dxsyb.wrnxi == gtask.grtaj)
        {
            gtaafInstance.apflc = 1f;
            gtaafInstance.apfld = 1f;
            gtaafInstance.apfle = 0f;
        }
        else
        {
            gtaafInstance.apfle = dxsyb.wrnxk.Depth;
            gtaafInstance.apflc = dxsyb.wrnxk.Width;
            gtaafInstance.apfld = dxsyb.wrnxk.Height;
            if (!gtaafInstance.fsnpp)
                xwzar(gtaafInstance, ColorRD.FromArgb(dxsyb.wrnwx));
        }
        (gtaafTemp as gtaqf).Dispose();
    }

    /// <inheritdoc/>
    public override void qodoy(ref gtanv dxsxw, PointFloat3DWithIndex[] dxsxx, object dxsxy, ColorRD dxsxz, bool dxsya, bool dxsyb)
    {
        // This only acts when dxsxy is a gtaqf; any other object leaves the ref untouched.
        // Settings and vertex arrays are taken from that object by reference, while positions come
        // from dxsxx.
        if (dxsxy is gtaqf)
        {
            gtaqf gtaafInstanceB = dxsxy as gtaqf;
            gtaqf gtaafInstance = dxsxw as gtaqf;
            if (gtaafInstance == null)
            {
                gtaafInstance = new gtaqf(this);
                dxsxw = gtaafInstance;
            }
            else
            {
                // A reused instance is reset with nsotu, and its apfna buffer is passed to hnqcv
                // before new data is attached.
                gtaafInstance.nsotu();
                RenderingEngineBase.hnqcv<SharpDX.Direct3D11.Buffer>(ref gtaafInstance.apfna);
            }

            gtaafInstance.apfmj = gtaafInstanceB.apfmj;
            gtaafInstance.apfmv = gtaafInstanceB.apfmv;
            gtaafInstance.apfnf = gtaafInstanceB.apfnf;
            gtaafInstance.apflr = gtaafInstanceB.apflr;
            gtaafInstance.apfmo = gtaafInstanceB.apfmo;
            gtaafInstance.apfmp = gtaafInstanceB.apfmp;
            gtaafInstance.apflo = gtaafInstanceB.apflo;
            gtaafInstance.apflp = gtaafInstanceB.apflp;
            gtaafInstance.wscaf = true;
            gtaafInstance.wscah = true;
            // A new Vector3 array sized to dxsxx is allocated on every call, and each coordinate
            // is narrowed to float.
            gtaafInstance.apfkz = new Vector3[dxsxx.Length];
            Parallel.For(0, dxsxx.Length, gtami.bsasj, gtaaf =>
            {
                gtaafInstance.apfkz[gtaaf].X = (float)(dxsxx[gtaaf].X);
                gtaafInstance.apfkz[gtaaf].Y = (float)(dxsxx[gtaaf].Y);
                gtaafInstance.apfkz[gtaaf].Z = (float)(dxsxx[gtaaf].Z);
            });
            // ceiei, ceifi and ceieh run in this order. Because ceifi takes the instance by ref,
            // the later steps use whatever reference it leaves.
            ceiei(gtaafInstance);
            ceifi(ref gtaafInstance);
            ceieh(gtaafInstance, false);
            gtaafInstance.apfng = gtaafInstance.apfkz.Length;
            gtaafInstance.apfnh = 12;
        }
    }

    /// <inheritdoc/>
    public override gtanv xwzgt(PointDouble3D[] dxsxw, int dxsxx, RenderingEngineBase.pogrb dxsxy, out gtanv dxsxz)
    {
        // Builds a triangle list with one gtamz per input point. When the alpha of dxsxy.cwyhl is
        // below 255, it also builds a second list and returns it through dxsxz.
        gtaqf gtaafInstance = new gtaqf(this);
        gtaafInstance.apflr = PrimitiveTopology.TriangleList;
        int gtaafUpperIndex = dxsxw.Length;
        gtaafInstance.apfmp = new gtamz[gtaafUpperIndex];
        gtaafInstance.apflo = gtaafUpperIndex;
        gtaafInstance.apflp = 28;
        gtaafInstance.apfmj = gtaqf.okowx.yffdr;
        Parallel.For(0, gtaafUpperIndex, gtami.bsasj, gtaaf =>
        {
            // Every vertex gets the same colour, from ColorMgr.dumox applied to a fixed ColorRD.
            // The colour is recomputed in each iteration and passed by ref to the gtamz
            // constructor.
            int gtaafColor = LightningChart.ColorMgr.dumox(new ColorRD(255, 0, 0, 0));

            // Each coordinate is shifted by 0.0001 before being narrowed to float, so X = 1.0
            // becomes 1.0001f.
            gtaafInstance.apfmp[gtaaf] = new gtamz((float)(dxsxw[gtaaf].X + 0.0001), (float)(dxsxw[gtaaf].Y + 0.0001),
            (float)(dxsxw[gtaaf].Z + 0.0001), ref gtaafColor);
        });
        // The third argument is true here because the topology was just set to TriangleList.
        ceihd<gtamz>(gtaafInstance.apfmp, true, gtaafInstance.apflr == PrimitiveTopology.TriangleList);
        if (dxsxy.cwyhl.A < 255)
        {
            // Array.Copy gives the second instance a separate array, which ceihe then receives by
            // ref. Unlike the main list, this copy is not passed to ceihd here.
            gtaqf gtaafReflectionInstance = new gtaqf(this);
            gtaafReflectionInstance.apflr = gtaafInstance.apflr;
            gtaafReflectionInstance.apfmp = new gtamz[gtaafUpperIndex];
            Array.Copy(gtaafInstance.apfmp, gtaafReflectionInstance.apfmp, gtaafUpperIndex);
            ceihe(ref gtaafReflectionInstance.apfmp);
            gtaafReflectionInstance.apflo = gtaafUpperIndex;
            gtaafReflectionInstance.apflp = 28;
            gtaafReflectionInstance.apfmj = gtaqf.okowx.yffdr;
            dxsxz = gtaafReflectionInstance;
        }
        else
        {
            dxsxz = null;
        }
        return gtaafInstance;
    }

    /// <inheritdoc/>
    public override gtanv xwzgu(float dxsxw, float dxsxx, float dxsxy, SharpDX.Vector3 dxsxz, ColorRD dxsya, bool dxsyb)
    {
        // Builds a four-sided pyramid in one colour from 18 vertices, six triangles: two for the
        // base square and four sides meeting at an apex centred over it. dxsxw, dxsxx and dxsxy
        // are the full extents on X, Y and Z around the centre dxsxz.
        int gtaafColor = dxsya.ivhfw();
        float gtaafLeft = dxsxz.X - dxsxw / 2f;
        float gtaafRight = dxsxz.X + dxsxw / 2f;
        float gtaafBottom = dxsxz.Y - dxsxx / 2f;
        float gtaafTop = dxsxz.Y + dxsxx / 2f;
        float gtaafBack = dxsxz.Z - dxsxy / 2f;
        float gtaafFront = dxsxz.Z + dxsxy / 2f;
        float gtaafCenterX = dxsxz.X;
        float gtaafCenterZ = dxsxz.Z;
        int gtaafVertexCount = 18;
        int gtaafIndex = 0;
        gtamz[] gtaafVertices = new gtamz[gtaafVertexCount];
        // When dxsyb is set, the base lies on the top plane and the apex at the bottom; otherwise
        // this is reversed. With extents 2, 4, 2 at the origin, the base spans -1 to 1 on X and Z,
        // and the apex sits at Y = -2 or Y = 2 respectively.
        if (dxsyb)
        {
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafTop, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafTop, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafTop, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafTop, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafTop, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafTop, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafCenterX, gtaafBottom, gtaafCenterZ, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafTop, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafTop, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafCenterX, gtaafBottom, gtaafCenterZ, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafTop, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafTop, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafCenterX, gtaafBottom, gtaafCenterZ, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafTop, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafTop, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafCenterX, gtaafBottom, gtaafCenterZ, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafTop, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafTop, gtaafFront, ref gtaafColor);
        }
        else
        {
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafBottom, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafBottom, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafBottom, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafBottom, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafBottom, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafBottom, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafCenterX, gtaafTop, gtaafCenterZ, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafBottom, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafBottom, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafCenterX, gtaafTop, gtaafCenterZ, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafBottom, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafBottom, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafCenterX, gtaafTop, gtaafCenterZ, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafBottom, gtaafBack, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafBottom, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafCenterX, gtaafTop, gtaafCenterZ, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafLeft, gtaafBottom, gtaafFront, ref gtaafColor);
            gtaafVertices[gtaafIndex++] = new gtamz(gtaafRight, gtaafBottom, gtaafFront, ref gtaafColor);
        }
        gtaqf gtaafInstance = new gtaqf(this);
        gtaafInstance.apflr = PrimitiveTopology.TriangleList;
        gtaafInstance.apfmp = gtaafVertices;
        // apflo takes the running index, which is 18 after either branch.
        gtaafInstance.apflo = gtaafIndex;
        gtaafInstance.apflp = 28;
        gtaafInstance.apfmj = gtaqf.okowx.yffdr;
        ceihd<gtamz>(gtaafInstance.apfmp, true, gtaafInstance.apflr == PrimitiveTopology.TriangleList);
        return gtaafInstance;
    }

    /// <inheritdoc/>
    public override void xwzgw(PointFloat dxsxw, PointFloat dxsxx, float dxsxy, float dxsxz, float dxsya, ColorRD dxsyb, ColorRD dxsyc, ref gtanv dxsyd)
    {
        // Draws a quad of width dxsxy and height dxsxz as two triangles, rotated by dxsya degrees
        // about dxsxx. Colour dxsyb goes on one X edge and dxsyc on the other.
        gtaqf gtaafInstance = dxsyd as gtaqf;
        if (gtaafInstance == null)
        {
            gtaafInstance = new gtaqf(this);
            dxsyd = gtaafInstance;
        }
        else
            gtaafInstance.nsotu();
        // The angle is converted from degrees to radians for the Z rotation, so 90 becomes about
        // 1.5708.
        SharpDX.Matrix gtaafRotation = Matrix.RotationZ(dxsya * (float)Math.PI / 180f);
        // A pooled apfmm, marked by apfmi, is returned to the shared pool before it is replaced.
        // The new six-entry array is not pooled, so apfmi is set false below.
        if (gtaafInstance.apfmm != null && gtaafInstance.apfmi)
        {
            System.Buffers.ArrayPool<gtanh>.Shared.Return(gtaafInstance.apfmm, false);
            gtaafInstance.apfmm = null;
        }
        gtanh[] gtaafColorTable = new gtanh[6];
        gtaafInstance.apflr = PrimitiveTopology.TriangleList;
        // dxsxw acts as an anchor within the quad. (0.5, 0.5) centres the quad on dxsxx. An X of 0
        // with width 10 gives a shift of 5, so before rotation the corners run from 0 to 10 to the
        // right of dxsxx.
        float gtaafXshift = (0.5f - dxsxw.X) * dxsxy;
        float gtaafYshift = (dxsxw.Y - 0.5f) * dxsxz;
        // gtaafXplus and gtaafYplus hold the lower edge offsets, and gtaafXminus and gtaafYminus
        // hold the higher ones. Offsets are rotated first and then added to dxsxx, with the Y part
        // subtracted.
        float gtaafXplus = -dxsxy / 2f + gtaafXshift;
        float gtaafYplus = -dxsxz / 2f + gtaafYshift;
        float gtaafXminus = dxsxy / 2f + gtaafXshift;
        float gtaafYminus = dxsxz / 2f + gtaafYshift;
        Vector2 gtaafVector = new Vector2(gtaafXplus, gtaafYplus);
        gtaafVector = Vector2.TransformCoordinate(gtaafVector, gtaafRotation);
        // The slots are filled out of index order. The first triangle is [0] low X low Y, [1] low
        // X high Y, [2] high X low Y. The second is [3] low X high Y, [4] high X high Y, [5] high
        // X low Y. Low-X corners take dxsyb and high-X corners take dxsyc.
        gtaafColorTable[0] = new gtanh(dxsxx.X + gtaafVector.X, dxsxx.Y - gtaafVector.Y, dxsyb.ivhfw());
        gtaafVector = new Vector2(gtaafXminus, gtaafYplus);
        gtaafVector = Vector2.TransformCoordinate(gtaafVector, gtaafRotation);
        gtaafColorTable[2] = new gtanh(dxsxx.X + gtaafVector.X, dxsxx.Y - gtaafVector.Y, dxsyc.ivhfw());
        gtaafVector = new Vector2(gtaafXplus, gtaafYminus);
        gtaafVector = Vector2.TransformCoordinate(gtaafVector, gtaafRotation);
        gtaafColorTable[1] = new gtanh(dxsxx.X + gtaafVector.X, dxsxx.Y - gtaafVector.Y, dxsyb.ivhfw());
        gtaafColorTable[3] = new gtanh(dxsxx.X + gtaafVector.X, dxsxx.Y - gtaafVector.Y, dxsyb.ivhfw());
        gtaafVector = new Vector2(gtaafXminus, gtaafYplus);
        gtaafVector = Vector2.TransformCoordinate(gtaafVector, gtaafRotation);
        gtaafColorTable[5] = new gtanh(dxsxx.X + gtaafVector.X, dxsxx.Y - gtaafVector.Y, dxsyc.ivhfw());
        gtaafVector = new Vector2(gtaafXminus, gtaafYminus);
        gtaafVector = Vector2.TransformCoordinate(gtaafVector, gtaafRotation);
        gtaafColorTable[4] = new gtanh(dxsxx.X + gtaafVector.X, dxsxx.Y - gtaafVector.Y, dxsyc.ivhfw());

        gtaafInstance.apfmm = gtaafColorTable;
        gtaafInstance.apfmg = 6;
        gtaafInstance.apfmi = false;
        gtaafInstance.apflo = 6;
        gtaafInstance.apflp = 12;
        gtaafInstance.apfmj = gtaqf.okowx.yffdo;
        ceieh(gtaafInstance, false);
    }

    /// <inheritdoc/>
    public override void xwzgw(RectangleRD dxsxw, double dxsxx, ColorRD dxsxy, ColorRD dxsxz, ref gtanv dxsya)
    {
        // Fills a four-vertex triangle strip for an axis-aligned rectangle with a two-colour
        // gradient whose direction follows dxsxx in 90-degree steps. Unlike xwzgy, the corners
        // themselves are never rotated.
        gtaqf gtaafInstance;
        
        gtaafInstance = dxsya as gtaqf;
        if (gtaafInstance == null)
        {
            // If the ref does not hold a gtaqf, it is first passed to gtanv.cfdum, and then a
            // fresh instance replaces it.
            gtanv.cfdum(ref dxsya);
            gtaafInstance = new gtaqf(this);
            dxsya = gtaafInstance;
            gtaafInstance.apfmm = new gtanh[4];
            gtaafInstance.apfmi = false;
            gtaafInstance.apfmg = 4;
            gtaafInstance.apflo = 4;
            gtaafInstance.apflp = 12;
            gtaafInstance.apfmj = gtaqf.okowx.yffdo;
            gtaafInstance.apflr = PrimitiveTopology.TriangleStrip;
        }
        else
        {
            // Both branches give the instance a fresh, unpooled four-entry apfmm. Only the reuse
            // branch returns a pooled array and calls nsotu.
            if (gtaafInstance.apfmm != null && gtaafInstance.apfmi)
                System.Buffers.ArrayPool<gtanh>.Shared.Return(gtaafInstance.apfmm, false);
            gtaafInstance.apfmm = new gtanh[4];
            gtaafInstance.apfmi = false;
            gtaafInstance.apfmg = 4;
            gtaafInstance.apflo = 4;
            gtaafInstance.apflp = 12;
            gtaafInstance.apfmj = gtaqf.okowx.yffdo;
            gtaafInstance.apflr = PrimitiveTopology.TriangleStrip;
            gtaafInstance.nsotu();
        }
        // The % on a double keeps the sign, so 450 becomes 90 and -90 stays -90. Only 0, 90, 180,
        // -180, 270 and -90 are matched, so 45 or -270 are drawn as for 0.
        dxsxx %= 360;

        // At 0 degrees, the two vertices on the X edge take dxsxy and the two on the X + Width
        // edge take dxsxz, so the gradient runs across X.
        ColorRD gtaafHorisontalAxis = dxsxy;
        ColorRD gtaafVerticalAxis = dxsxz;
        ColorRD gtaafRightColor = dxsxy;
        ColorRD gtaafLeftColor = dxsxz;
        
        if (dxsxx != 0)
        {
            // At 90 degrees, the Y + Height edge gets dxsxy and the Y edge gets dxsxz. 270 and -90
            // reverse that, and 180 or -180 reverse the 0-degree case.
            if (dxsxx == 90)
            {
                gtaafHorisontalAxis = dxsxz;
                gtaafVerticalAxis = dxsxz;
                gtaafRightColor = dxsxy;
                gtaafLeftColor = dxsxy;
                // For 90 and 270, width and height are swapped about the rectangle's centre. For
                // example, (0, 0, 100, 20) becomes (40, -40, 20, 100), and the centre stays at
                // (50, 10).
                float gtaafXCopy = dxsxw.Left + dxsxw.Width / 2 - dxsxw.Height / 2;
                float gtaafYCopy = dxsxw.Top - dxsxw.Width / 2 + dxsxw.Height / 2;
                float gtaafWidthTemp = dxsxw.Width;
                dxsxw.X = gtaafXCopy;
                dxsxw.Y = gtaafYCopy;
                dxsxw.Width = dxsxw.Height;
                dxsxw.Height = gtaafWidthTemp;
            }
            else if (dxsxx == 180 || dxsxx == -180) 
            {
                gtaafHorisontalAxis = dxsxz;
                gtaafVerticalAxis = dxsxy;
                gtaafRightColor = dxsxz;
                gtaafLeftColor = dxsxy;
            }
            else if (dxsxx == 270 || dxsxx == -90)
            {
                gtaafHorisontalAxis = dxsxy;
                gtaafVerticalAxis = dxsxy;
                gtaafRightColor = dxsxz;
                gtaafLeftColor = dxsxz;
                float gtaafXCopy = dxsxw.Left + dxsxw.Width / 2 - dxsxw.Height / 2;
                float gtaafYCopy = dxsxw.Top - dxsxw.Width / 2 + dxsxw.Height / 2;
                float gtaafWidthTemp = dxsxw.Width;
                dxsxw.X = gtaafXCopy;
                dxsxw.Y = gtaafYCopy;
                dxsxw.Width = dxsxw.Height;
                dxsxw.Height = gtaafWidthTemp;
            }
        }
        // The strip order (X, Y+H), (X, Y), (X+W, Y+H), (X+W, Y) covers the rectangle with two
        // triangles.
        gtaafInstance.apfmm[0].dvaep = dxsxw.X;
        gtaafInstance.apfmm[0].dvaeq = dxsxw.Y + dxsxw.Height;
        gtaafInstance.apfmm[0].dvaer = gtaafRightColor.ivhfw();
        gtaafInstance.apfmm[1].dvaep = dxsxw.X;
        gtaafInstance.apfmm[1].dvaeq = dxsxw.Y;
        gtaafInstance.apfmm[1].dvaer = gtaafHorisontalAxis.ivhfw();
        gtaafInstance.apfmm[2].dvaep = dxsxw.X + dxsxw.Width;
        gtaafInstance.apfmm[2].dvaeq = dxsxw.Y + dxsxw.Height;
        gtaafInstance.apfmm[2].dvaer = gtaafLeftColor.ivhfw();
        gtaafInstance.apfmm[3].dvaep = dxsxw.X + dxsxw.Width;
        gtaafInstance.apfmm[3].dvaeq = dxsxw.Y;
        gtaafInstance.apfmm[3].dvaer = gtaafVerticalAxis.ivhfw();

        ceieh(gtaafInstance, false);
    }

    /// <inheritdoc/>
    public override gtanv xwzgy(RectangleRD dxsxw, double dxsxx, ColorRD dxsxy)
    {
        // Builds a single-colour rectangle rotated about its own centre by dxsxx degrees, as a
        // four-vertex triangle strip.
        gtaqf gtaafInstance = new gtaqf(this);
        gtanh[] gtaafColorTable = new gtanh[4];
        gtaafInstance.apflr = PrimitiveTopology.TriangleStrip;
        dxsxx %= 360;
        // The angle is negated before conversion, so 90 gives -π/2, with cos 0 and sin -1. Corner
        // (X, Y) of a 100 by 20 rectangle then lands at the centre plus (-10, 50).
        double gtaafRotationAngle = -dxsxx / 180 * Math.PI;
        float gtaafCos = (float)Math.Cos(gtaafRotationAngle);
        float gtaafSin = (float)Math.Sin(gtaafRotationAngle);
        float gtaafXCenter = dxsxw.X + dxsxw.Width / 2;
        float gtaafYCenter = dxsxw.Y + dxsxw.Height / 2;
        float gtaafXTL = gtaafXCenter + (dxsxw.X - gtaafXCenter) * gtaafCos - (dxsxw.Y - gtaafYCenter) * gtaafSin;
        float gtaafYTL = gtaafYCenter + (dxsxw.X - gtaafXCenter) * gtaafSin + (dxsxw.Y - gtaafYCenter) * gtaafCos;
        float gtaafXTR = gtaafXCenter + (dxsxw.X + dxsxw.Width - gtaafXCenter) * gtaafCos - (dxsxw.Y - gtaafYCenter) * gtaafSin;
        float gtaafYTR = gtaafYCenter + (dxsxw.X + dxsxw.Width - gtaafXCenter) * gtaafSin + (dxsxw.Y - gtaafYCenter) * gtaafCos;
        float gtaafXBL = gtaafXCenter + (dxsxw.X - gtaafXCenter) * gtaafCos - (dxsxw.Y + dxsxw.Height - gtaafYCenter) * gtaafSin;
        float gtaafYBL = gtaafYCenter + (dxsxw.X - gtaafXCenter) * gtaafSin + (dxsxw.Y + dxsxw.Height - gtaafYCenter) * gtaafCos;
        float gtaafXBR = gtaafXCenter + (dxsxw.X + dxsxw.Width - gtaafXCenter) * gtaafCos - (dxsxw.Y + dxsxw.Height - gtaafYCenter) * gtaafSin;
        float gtaafYBR = gtaafYCenter + (dxsxw.X + dxsxw.Width - gtaafXCenter) * gtaafSin + (dxsxw.Y + dxsxw.Height - gtaafYCenter) * gtaafCos;
        // The strip uses the rotated corners (X, Y+H), (X, Y), (X+W, Y+H), (X+W, Y), the same
        // sequence the rectangle gradient overload uses.
        gtaafColorTable[0] = new gtanh(gtaafXBL, gtaafYBL, dxsxy.ivhfw());
        gtaafColorTable[1] = new gtanh(gtaafXTL, gtaafYTL, dxsxy.ivhfw());
        gtaafColorTable[2] = new gtanh(gtaafXBR, gtaafYBR, dxsxy.ivhfw());
        gtaafColorTable[3] = new gtanh(gtaafXTR, gtaafYTR, dxsxy.ivhfw());
        gtaafInstance.apfmm = gtaafColorTable;
        gtaafInstance.apfmi = false;
        gtaafInstance.apfmg = 4;
        gtaafInstance.apflo = 4;
        gtaafInstance.apflp = 12;
        gtaafInstance.apfmj = gtaqf.okowx.yffdo;
        ceieh(gtaafInstance, false);
        return gtaafInstance;
    }

    /// <inheritdoc/>
    public override gtanv xwzgx(StockSeriesPointCoordinates[] dxsxw, ColorRD dxsxx, ColorRD dxsxy, ColorRD dxsxz, ColorRD dxsya, gtaru dxsyb, gtaru dxsyc)
    {
        // Emits six vertices, two triangles, per candlestick body from each entry's Range. Three
        // entries give 18 vertices, and an empty array gives none.
        gtaqf gtaafInstance = new gtaqf(this);
        gtaafInstance.apflr = PrimitiveTopology.TriangleList;
        int gtaafPointCount = dxsxw.Length;
        int gtaafVertexCount = gtaafPointCount * 2 * 3;
        gtanh[] gtaafVertices;
        bool gtaafPooled;
        // ceihz supplies the vertex array for the instance. It is filled up to gtaafVertexCount,
        // which also becomes apfmg and apflo.
        gtaafVertices = ceihz(gtaafInstance, gtaafVertexCount, out gtaafPooled);
        int gtaafIndex = 0;
        int gtaafLeftColor = 0;
        int gtaafRightColor = 0;
        int gtaafUpColor = dxsxx.ivhfw();
        int gtaafUpColor2 = dxsxy.ivhfw();
        int gtaafDownColor = dxsxz.ivhfw();
        int gtaafDownColor2 = dxsya.ivhfw();
        float gtaafX = 0f;
        float gtaafY = 0f;
        float gtaafWidth = 0f;
        float gtaafHeight = 0f;
        for (int gtaafPoint = 0; gtaafPoint < gtaafPointCount; gtaafPoint++)
        {
            StockSeriesPointCoordinates gtaafCoordinates = dxsxw[gtaafPoint];
            // Entries with CloseAboveOpen use dxsxx and dxsxy; the others use dxsxz and dxsya.
            // When the matching gtaru setting is wrnwt, the right colour is replaced by the left,
            // making the body one colour.
            if (gtaafCoordinates.CloseAboveOpen)
            {
                gtaafLeftColor = gtaafUpColor;
                gtaafRightColor = gtaafUpColor2;
                if (dxsyb == gtaru.wrnwt)
                    gtaafRightColor = gtaafLeftColor;
            }
            else
            {
                gtaafLeftColor = gtaafDownColor;
                gtaafRightColor = gtaafDownColor2;
                if (dxsyc == gtaru.wrnwt)
                    gtaafRightColor = gtaafLeftColor;
            }
            RectangleRD gtaafRange = gtaafCoordinates.Range;
            gtaafX = (float)gtaafRange.X;
            gtaafY = (float)gtaafRange.Y;
            gtaafWidth = (float)gtaafRange.Width;
            gtaafHeight = (float)gtaafRange.Height;
            // The triangles are (X, Y), (X+W, Y), (X, Y+H) and (X+W, Y), (X+W, Y+H), (X, Y+H).
            // Vertices at X take the left colour and those at X+W the right.
            gtaafVertices[gtaafIndex].dvaep = gtaafX;
            gtaafVertices[gtaafIndex].dvaeq = gtaafY;
            gtaafVertices[gtaafIndex].dvaer = gtaafLeftColor;
            gtaafIndex++;
            gtaafVertices[gtaafIndex].dvaep = gtaafX + gtaafWidth;
            gtaafVertices[gtaafIndex].dvaeq = gtaafY;
            gtaafVertices[gtaafIndex].dvaer = gtaafRightColor;
            gtaafIndex++;
            gtaafVertices[gtaafIndex].dvaep = gtaafX;
            gtaafVertices[gtaafIndex].dvaeq = gtaafY + gtaafHeight;
            gtaafVertices[gtaafIndex].dvaer = gtaafLeftColor;
            gtaafIndex++;
            gtaafVertices[gtaafIndex].dvaep = gtaafX + gtaafWidth;
            gtaafVertices[gtaafIndex].dvaeq = gtaafY;
            gtaafVertices[gtaafIndex].dvaer = gtaafRightColor;
            gtaafIndex++;
            gtaafVertices[gtaafIndex].dvaep = gtaafX + gtaafWidth;
            gtaafVertices[gtaafIndex].dvaeq = gtaafY + gtaafHeight;
            gtaafVertices[gtaafIndex].dvaer = gtaafRightColor;
            gtaafIndex++;
            gtaafVertices[gtaafIndex].dvaep = gtaafX;
            gtaafVertices[gtaafIndex].dvaeq = gtaafY + gtaafHeight;
            gtaafVertices[gtaafIndex].dvaer = gtaafLeftColor;
            gtaafIndex++;
        }
        gtaafInstance.apfmm = gtaafVertices;
        gtaafInstance.apfmg = gtaafVertexCount;
        gtaafInstance.apflo = gtaafVertexCount;
        gtaafInstance.apflp = 12;
        gtaafInstance.apfmj = gtaqf.okowx.yffdo;
        ceieh(gtaafInstance, false);
        return gtaafInstance;
    }

    /// <inheritdoc/>
    public override gtanv xwzgz(ref gtanv dxsxw, int dxsxx, float dxsxy, float dxsxz, float dxsya, float dxsyb, bool dxsyc, bool dxsyd, bool dxsye = false)
    {
        // Builds a six-vertex textured rectangle between (dxsxy, dxsya) and (dxsxz, dxsyb) using
        // texture id dxsxx, and stores the corners as gtank values in apfmk.
        gtaqf gtaafInstance = dxsxw as gtaqf;
        if (gtaafInstance == null)
        {
            gtaafInstance = new gtaqf(this);
            gtaafInstance.apfkh = dxsxx;
            // A new instance registers a non-negative id with fcvvv.dujuw(id, 1). A reused
            // instance whose id changes passes the old id to fcvvv.dujva and then registers the
            // new one, so repeated calls with the same id register it once.
            if (0 <= dxsxx)
                fcvvv.dujuw(dxsxx, 1);
            dxsxw = gtaafInstance;
        }
        else
        {
            gtaafInstance.nsotu();
            if (gtaafInstance.apfkh != dxsxx)
            {
                fcvvv.dujva(gtaafInstance.apfkh);
                gtaafInstance.apfkh = dxsxx;
                if (0 <= dxsxx)
                    fcvvv.dujuw(dxsxx, 1);
            }
        }

        gtaafInstance.apflr = PrimitiveTopology.TriangleList;
        // Without a texture both sizes fall back to 1, so the corner values below range from 0 to
        // 1 rather than over krvej by krvek.
        gtaqr gtaafTexture = fcvvv.dujux(dxsxx) as gtaqr;

        gtank[] gtaafCorners = new gtank[6];
        int gtaafColor = ColorRD.White.ivhfw();
        float gtaafTextureWidthPixels = gtaafTexture != null ? gtaafTexture.krvej : 1;
        float gtaafTextureHeightPixels = gtaafTexture != null ? gtaafTexture.krvek : 1;
        float gtaafXLUCorner = 0f;
        float gtaafYLUCorner = 0f;
        float gtaafXRLCorner = gtaafTextureWidthPixels;
        float gtaafYRLCorner = gtaafTextureHeightPixels;

        float gtaafWidth = Math.Abs(dxsxz - dxsxy);
        float gtaafHeight = Math.Abs(dxsyb - dxsya);

        float gtaafXL = Math.Min(dxsxy, dxsxz);
        float gtaafXU = Math.Max(dxsxy, dxsxz);
        float gtaafYL = Math.Min(dxsya, dxsyb);
        float gtaafYU = Math.Max(dxsya, dxsyb);
        // gtaafBackX and gtaafBackY are the right and bottom limits inside the margins;
        // m_iMarginLeft and m_iMarginTop are the left and top limits.
        float gtaafBackX = m_iBackBufferW - m_iMarginRight;
        float gtaafBackY = m_iBackBufferH - m_iMarginBottom;

        // With dxsye set, hnqez computes every corner value and may change the four coordinates
        // through ref. The margin clipping below is skipped.
        if (dxsye)
        {
            float gtaafXLRepeatX = 0f;
            float gtaafYLRepeatY = 0f;
            float gtaafRURepeatX = 1f;
            float gtaafLURepeatY = 0f;
            float gtaafLLRepeatX = 0f;
            float gtaafRDRepeatY = 1f;
            float gtaafRLRepeatX = 1f;
            float gtaafRLRepeatY = 1f;

            hnqez(ref dxsxy, ref dxsxz, ref dxsya, ref dxsyb, dxsyc, dxsyd, gtaafTextureWidthPixels, gtaafTextureHeightPixels, gtaafXLUCorner, gtaafYLUCorner, gtaafXL, gtaafXU, gtaafYL, gtaafYU, out gtaafXLRepeatX, out gtaafYLRepeatY, out gtaafRURepeatX, out gtaafLURepeatY, out gtaafLLRepeatX, out gtaafRDRepeatY, out gtaafRLRepeatX, out gtaafRLRepeatY);

            gtaafCorners[0] = new gtank(dxsxy, dxsya, 0f, 1f, gtaafColor, gtaafXLRepeatX, gtaafYLRepeatY);
            gtaafCorners[1] = new gtank(dxsxz, dxsya, 0f, 1f, gtaafColor, gtaafRURepeatX, gtaafLURepeatY);
            gtaafCorners[2] = new gtank(dxsxz, dxsyb, 0f, 1f, gtaafColor, gtaafRLRepeatX, gtaafRLRepeatY);
            gtaafCorners[3] = new gtank(dxsxy, dxsya, 0f, 1f, gtaafColor, gtaafXLRepeatX, gtaafYLRepeatY);
            gtaafCorners[4] = new gtank(dxsxz, dxsyb, 0f, 1f, gtaafColor, gtaafRLRepeatX, gtaafRLRepeatY);
            gtaafCorners[5] = new gtank(dxsxy, dxsyb, 0f, 1f, gtaafColor, gtaafLLRepeatX, gtaafRDRepeatY);
        }
        else
        {
            // An edge beyond a margin is moved to that limit, and its texture value is scaled by
            // the fraction cut off. With X from 0 to 200, m_iMarginLeft 50 and texture width 100,
            // the value becomes 50 / 200 * 100 = 25 and dxsxy becomes 50.
            if (gtaafXL < m_iMarginLeft)
            {
                gtaafXLUCorner = (m_iMarginLeft - gtaafXL) / gtaafWidth * gtaafTextureWidthPixels;
                dxsxy = m_iMarginLeft;
            }
            else
            {
                gtaafXLUCorner = 0;
                dxsxy = gtaafXL;
            }
            if (gtaafYL < m_iMarginTop)
            {
                gtaafYLUCorner = (m_iMarginTop - gtaafYL) / gtaafHeight * gtaafTextureHeightPixels;
                dxsya = m_iMarginTop;
            }
            else
            {
                gtaafYLUCorner = 0;
                dxsya = gtaafYL;
            }
            if (gtaafXU < gtaafBackX)
            {
                gtaafXRLCorner = gtaafTextureWidthPixels;
                dxsxz = gtaafXU;
            }
            else
            {
                // The right and bottom values are measured from the lower edge. With the same X
                // range and gtaafBackX at 150, the value is 150 / 200 * 100 = 75.
                gtaafXRLCorner = (gtaafBackX - gtaafXL) / gtaafWidth * gtaafTextureWidthPixels;
                dxsxz = gtaafBackX;
            }
            if (gtaafYU < gtaafBackY)
            {
                gtaafYRLCorner = gtaafTextureHeightPixels;
                dxsyb = gtaafYU;
            }
            else
            {
                gtaafYRLCorner = (gtaafBackY - gtaafYL) / gtaafHeight * gtaafTextureHeightPixels;
                dxsyb = gtaafBackY;
            }
            // A set dxsyc mirrors the horizontal values within the texture width, so 25 and 75
            // become 75 and 25. A cleared dxsyd mirrors the vertical values the same way.
            if (dxsyc)
            {
                gtaafXLUCorner = gtaafTextureWidthPixels - gtaafXLUCorner;
                gtaafXRLCorner = gtaafTextureWidthPixels - gtaafXRLCorner;
            }
            if (!dxsyd)
            {
                gtaafYLUCorner = gtaafTextureHeightPixels - gtaafYLUCorner;
                gtaafYRLCorner = gtaafTextureHeightPixels - gtaafYRLCorner;
            }
            // Clipping leaves the right X below the left when the rectangle lies wholly outside
            // the margin area on X. In that case both the X values and their horizontal texture
            // values are swapped.
            if (dxsxz < dxsxy)
            {
                float gtaafSwitch = dxsxy;
                dxsxy = dxsxz;
                dxsxz = gtaafSwitch;
                gtaafCorners[0] = new gtank(dxsxy, dxsya, 0f, 1f, gtaafColor, gtaafXRLCorner, gtaafYLUCorner);
                gtaafCorners[1] = new gtank(dxsxz, dxsya, 0f, 1f, gtaafColor, gtaafXLUCorner, gtaafYLUCorner);
                gtaafCorners[2] = new gtank(dxsxz, dxsyb, 0f, 1f, gtaafColor, gtaafXLUCorner, gtaafYRLCorner);
                gtaafCorners[3] = new gtank(dxsxy, dxsya, 0f, 1f, gtaafColor, gtaafXRLCorner, gtaafYLUCorner);
                gtaafCorners[4] = new gtank(dxsxz, dxsyb, 0f, 1f, gtaafColor, gtaafXLUCorner, gtaafYRLCorner);
                gtaafCorners[5] = new gtank(dxsxy, dxsyb, 0f, 1f, gtaafColor, gtaafXRLCorner, gtaafYRLCorner);
            }
            else
            {
                // Both branches lay out the vertices as (x1, y1), (x2, y1), (x2, y2), (x1, y1),
                // (x2, y2), (x1, y2), where x1 and x2 are dxsxy and dxsxz, and y1 and y2 are dxsya
                // and dxsyb.
                gtaafCorners[0] = new gtank(dxsxy, dxsya, 0f, 1f, gtaafColor, gtaafXLUCorner, gtaafYLUCorner);
                gtaafCorners[1] = new gtank(dxsxz, dxsya, 0f, 1f, gtaafColor, gtaafXRLCorner, gtaafYLUCorner);
                gtaafCorners[2] = new gtank(dxsxz, dxsyb, 0f, 1f, gtaafColor, gtaafXRLCorner, gtaafYRLCorner);
                gtaafCorners[3] = new gtank(dxsxy, dxsya, 0f, 1f, gtaafColor, gtaafXLUCorner, gtaafYLUCorner);
                gtaafCorners[4] = new gtank(dxsxz, dxsyb, 0f, 1f, gtaafColor, gtaafXRLCorner, gtaafYRLCorner);
                gtaafCorners[5] = new gtank(dxsxy, dxsyb, 0f, 1f, gtaafColor, gtaafXLUCorner, gtaafYRLCorner);
            }
        }

        // An apfmk array like this one is what xwzgs converts into apfml entries when it finds one
        // on a template.
        gtaafInstance.apfmk = gtaafCorners;
        gtaafInstance.apflo = gtaafCorners.Length;
        gtaafInstance.apflp = 24;
        gtaafInstance.apfmj = gtaqf.okowx.yffdm;

        ceieh(gtaafInstance, false);
        return gtaafInstance;
    }
}
