/*
 * Drives a SharpDX Direct3D 11 renderer around one render texture (rbfpd) and one device context
 * (rbfnz), which most members read: it reads and changes the viewport, flushes commands and reads
 * the last frame back into a bitmap. Mesh work runs on tavuf objects: rbrek builds a row-major
 * grid of vertices with two triangles per cell, rbrej writes value blocks into that grid with
 * wrap-around, and rbrdw and rbeub move positions and normals by matrices in place. Per-vertex
 * normals come either from triangle cross products, summed in parallel per load unit and then
 * merged (rbeue), or from grid neighbours (rbgbv). Hit testing is split the same way: a ray pick
 * over triangles (rbeui) and 2D point or square tests (rbgbr) that switch to Parallel.For above
 * size thresholds.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.GraphicsEngines;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SDXVect = SharpDX.Vector3;
using System.Diagnostics;
using SharpDX.Diagnostics;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Linq;
using ElvaRo.GDIExports;

namespace ElvaRo.RenderingEngine
{
    internal partial class tavum : RenderingEngineBase, tavwt
    {  
        #region ----- INTERNAL MEMBERS -------

        /// <summary>
        /// Swapping the texture is bracketed by rbgcg and rbgch while rbepg is set, and the native
        /// pointer is cached in rbfwk on every real change.
        /// </summary>
        internal Texture2D rbgdy
        {
            get { return rbfpd; }
            set 
			{
				// Assigning the same texture again returns at once, so the rbgcg/rbgch pair below
				// runs only on an actual change.
				if (value == rbfpd)
					return;
			
                // The order matters: rbgcg runs while rbfpd still holds the old texture, and rbgch
                // runs only after rbfpd and rbfwk refer to the new one.
                if (rbepg)
                    rbgcg();

                rbfpd = value;

                // Store native resource pointer.
                rbfwk = rbfpd.NativePointer;

                if (rbepg)
                    rbgch();
            }
        }

        #endregion

        public override double FPS
        {
            get { return rbfur.rbhqx(); }
        }

        /// <summary>
        /// Always returns a new empty array and never null, so callers can iterate the result
        /// without a check.
        /// </summary>
        public tavwv[] rbgbx()
        {
            return new tavwv[] { };
        }

        /// <summary>
        /// Builds a text report from SharpDX's ObjectTracker: a count line, then one line per
        /// tracked object with its creation time, its type and ToString for live objects or "DEAD",
        /// and the first call found in its creation stack trace.
        /// </summary>
        private string rbgby()
        {
            List<ObjectReference> refs = ObjectTracker.FindActiveObjects();
            StringBuilder sb = new StringBuilder();
            // Captures[0] is the whole match, so the kept text starts at the first run of letters
            // and dots directly followed by "(" and runs to the end of that line; for "   at
            // Foo.Bar(Int32 x)" the word "at" is skipped, because a space follows it, and
            // "Foo.Bar(Int32 x)" is kept.
            string pattern = @"([a-zA-Z\.]+)\(.*";

            sb.Append("Found ");
            sb.Append(refs.Count);
            sb.Append(" active objects...\n");

            Regex regex = new Regex(pattern);

            foreach (var @ref in refs)
            {
                sb.Append(@ref.CreationTime.ToString());
                sb.Append(" ");
                // The weak reference's IsAlive is checked before Target is touched, so collected
                // objects print as DEAD instead of failing.
                sb.Append(@ref.Object.IsAlive ? @ref.Object.Target.GetType().Name + " -> " + @ref.Object.Target?.ToString() : "DEAD");
                sb.Append(" -> ");
                var match = regex.Match(@ref.StackTrace);
                // A failed match has no captures, so traces without any "name(" text are reported
                // as N/A.
                var method = (match.Captures.Count >= 1) ? match.Captures[0].Value : "N/A";
                sb.Append(method);
                sb.Append(" \n");
            }

            return sb.ToString();
        }

        // Flush pending GPU commands.
        private void rbgbz()
        {            
            // Does nothing while no device context exists.
            if (rbfnz != null)
                rbfnz.Flush();
        }

        #region ------ NEW FRAMEWORK INTERFACE -----

        /// <summary>
        /// This getter and the two below it return a fresh default value while rbfus is null, so
        /// they can be read before rbfus exists.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public tavxl rbfhd
        {
            get { return rbfus != null ? rbfus.rbfhd : new tavxl(); }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public tavxl rbfhc
        {
            get { return rbfus != null ? rbfus.rbfhc : new tavxl(); }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public tavxm rbgdz
        {
            get { return rbfus != null ? rbfus.rbfgm(50L) : new tavxm(); }
        }

        #endregion

        internal Dispatcher rbgea
        {
            get { return rbfuz; }
        }

        /// <summary>
        /// Returns true only when a hardware device with BGRA support can be created for the
        /// feature levels in rbftt and rbgci accepts that device; any exception during the probe
        /// gives false.
        /// </summary>
        public static bool rbesj(bool rbfvb)
        {
            bool rbfvc = false;
            SharpDX.Direct3D11.Device rbfvd = null; 
            try {
                var creationflags = DeviceCreationFlags.BgraSupport;

                rbfvd = new SharpDX.Direct3D11.Device(
                    DriverType.Hardware,
                    creationflags,
                    rbftt);

                rbfvc = rbfvd != null;
                if (!rbfvc)
                    return false;

                if (!rbgci(rbfvd))
                    return false;
            }
            catch (System.Exception) {
                rbfvc = false;
            }
            finally {
                // Runs on every exit path, including both early returns and the catch, so the
                // probe device is always handed to rbhzt before this method ends.
                rbhzt(ref rbfvd);
            }
            return rbfvc;
        }

        protected override void rbrdu()
        {
             
        }

        /// <summary>
        /// Calls to this method are kept only in builds that define DEBUG_LOG_BB_COUNTS.
        /// </summary>
        [Conditional("DEBUG_LOG_BB_COUNTS")]
        private void rbgca(int rbfvh, string rbfvi)
        {
            if (rbfpd != null)
            {
               // Count references used by the current G.P.U buffer.
                int nCurrentBBCount = tavul.rbfnj(rbfpd); 

                // Mode 0 stores the current reference count in rbfwr, mode 1 resets it to zero,
                // and any other mode leaves it unchanged; with no texture nothing happens.
                if (rbfvh == 0)
                    rbfwr = nCurrentBBCount;
                else if (rbfvh == 1)
                    rbfwr = 0;
            }
        }

        /// <summary>
        /// Calls are kept only in builds that define one of the three symbols, and the body is
        /// empty.
        /// </summary>
        [Conditional("DEBUG_VERIFY_RENDERTARGET_VALIDITY"), Conditional("LANNEREN_DEBUG"), Conditional("DEBUG")]
        private void rbgcb()
        {
        }

        /// <summary>
        /// Reads only the first bound viewport; without a context or rasterizer it returns
        /// RectangleRD.Empty.
        /// </summary>
        private RectangleRD rbgcc()
        {
            if (rbfnz != null && rbfnz.Rasterizer != null)
            {
                var viewport00 = rbfnz.Rasterizer.GetViewports<daoem>();
                return new RectangleRD(viewport00[0].rbgfj, viewport00[0].rbgfk, viewport00[0].rbgfl, viewport00[0].rbgfm);
            }

            return RectangleRD.Empty;
        }

        /// <summary>
        /// Sets the viewport to rbfvw and returns the previous one so the caller can restore it;
        /// e.g. with (0,0,800,600) bound and (0,0,400,300) requested, SetViewport is called and
        /// (0,0,800,600) is returned, while an equal request skips SetViewport.
        /// </summary>
        public override RectangleRD rbrdv(RectangleRD rbfvw)
        {
            RectangleRD rbfvx = rbgcc();
             
            if (rbfnz != null && rbfnz.Rasterizer != null && rbfvx != rbfvw){
                rbfnz.Rasterizer.SetViewport(rbfvw.X, rbfvw.Y, rbfvw.Width, rbfvw.Height);
            }
            return rbfvx;
        }

        public void rbgcd()
        { 
            rbgcw(true);
        }

        /// <summary>
        /// Moves a tavuf mesh's vertices in place by rbfvy; other tawbn types are ignored, and the
        /// first non-null array among rbfjq, rbfjt, rbfju, rbfjv and rbfjw is the one that changes.
        /// </summary>
        protected override void rbrdw(tawbn rbfwy, ref SharpDX.Matrix rbfvy)
        {
            var mesh = rbfwy as tavuf;

            // Transform all stored objects. 
            if (mesh != null)
            {
                var normalMatrix = SharpDX.Matrix.Invert(rbfvy);
                // The code treats a Zero result from Invert as "not invertible" and then uses the
                // matrix itself for normals instead of its inverse transpose.
                normalMatrix = normalMatrix == SharpDX.Matrix.Zero ? rbfvy : SharpDX.Matrix.Transpose(normalMatrix);
                // rbfkk is the vertex count for whichever array is present, so it must not exceed
                // that array's length.
                for (int i = 0; i < mesh.rbfkk; i++)
                {
                    if (mesh.rbfjq != null)
                    {
                        var pos = new SDXVect(mesh.rbfjq[i].rbejm.X, mesh.rbfjq[i].rbejm.Y, mesh.rbfjq[i].rbejm.Z);
                        SDXVect.Transform(ref pos, ref rbfvy, out pos);
                        
                        mesh.rbfjq[i].rbejm = pos;
                        
                        // The normal goes through the inverse transpose of the matrix, without its translation, renormalised.
                        SDXVect.TransformNormal(ref mesh.rbfjq[i].rbejn, ref normalMatrix, out mesh.rbfjq[i].rbejn); // transform normal too.
                        mesh.rbfjq[i].rbejn.Normalize();
                    }
                    else if (mesh.rbfjt != null)
                    {
                        // This array carries positions only, so its vertices have no normal to
                        // update; the rbfjw branch below is the same.
                        SDXVect.Transform(ref mesh.rbfjt[i].rbejm, ref rbfvy, out mesh.rbfjt[i].rbejm);
                    }
                    else if (mesh.rbfju != null)
                    {
                        SDXVect.Transform(ref mesh.rbfju[i].rbejm, ref rbfvy, out mesh.rbfju[i].rbejm);
                        SDXVect.TransformNormal(ref mesh.rbfju[i].rbejn, ref normalMatrix, out mesh.rbfju[i].rbejn);
                        mesh.rbfju[i].rbejn.Normalize();
                    }
                    else if (mesh.rbfjv != null)
                    {
                        SDXVect.Transform(ref mesh.rbfjv[i].rbejm, ref rbfvy, out mesh.rbfjv[i].rbejm);
                        SDXVect.TransformNormal(ref mesh.rbfjv[i].rbejn, ref normalMatrix, out mesh.rbfjv[i].rbejn);
                        mesh.rbfjv[i].rbejn.Normalize();
                    }
                    else if (mesh.rbfjw != null)
                    {
                        SDXVect.Transform(ref mesh.rbfjw[i].rbejm, ref rbfvy, out mesh.rbfjw[i].rbejm);
                      
                    }
                }  
            }
        }

        /// <summary>
        /// Maps the mesh's primitive topology to a tavwn kind; any other topology, or any object
        /// that is not a tavuf, gives rbgun.
        /// </summary>
        public override tavwn rbrei(tawbn rbfwy)
        {
            var rbfwz = rbfwy as tavuf;
            if (rbfwz != null)
            {
                switch (rbfwz.rbfkj)
                {
                    case SharpDX.Direct3D.PrimitiveTopology.PointList:
                        return tavwn.rbgup;
                    case SharpDX.Direct3D.PrimitiveTopology.LineList:
                        return tavwn.rbguq;                    
                    case SharpDX.Direct3D.PrimitiveTopology.LineListWithAdjacency:
                        return tavwn.rbguu;
                    case SharpDX.Direct3D.PrimitiveTopology.LineStrip:
                        return tavwn.rbgur;                   
                    case SharpDX.Direct3D.PrimitiveTopology.TriangleList:
                        return tavwn.rbgus;                   
                    case SharpDX.Direct3D.PrimitiveTopology.TriangleStrip:
                        return tavwn.rbgut;                   
                    default:
                        return tavwn.rbgun;                   
                }
            }
            return tavwn.rbgun;
        }

        /// <summary>
        /// Writes the block rbfxb into an existing grid mesh of rbfxe rows by rbfxf columns,
        /// starting at row rbfxc and column rbfxd and wrapping at the edges, then calls rbrfh;
        /// rbfxe and rbfxf must be nonzero, because the modulo by zero throws.
        /// </summary>
        public override void rbrej(ref tawbn rbfxa, double[,] rbfxb, uint rbfxc, uint rbfxd, uint rbfxe, uint rbfxf)
        {
            var rbfxg = rbfxa as tavuf;
            
            if (rbfxg == null)
                return;

            uint nHeight = (uint)(rbfxb.GetLength(0));
            uint nWidth = (uint)(rbfxb.GetLength(1));
            

            for (uint i = 0; i < nHeight; i++)
            {
                for (uint j = 0; j < nWidth; j++)
                {
                    // Wrap-around example: in a 4 x 5 grid with the block starting at row 3,
                    // column 4, block element (1,1) gives y = 4 % 4 = 0 and x = 5 % 5 = 0, so it
                    // lands on vertex 0.
                    uint y = (rbfxc + i) % rbfxe;
                    uint x = (rbfxd + j) % rbfxf;
                    // Row-major index, the same x + y * width layout that rbrek uses when it
                    // builds the grid.
                    var vertexIndex = y * rbfxf + x;
                    rbfxg.rbfjs[vertexIndex].Value = (float)rbfxb[i, j];
                    
                }
            }

            rbfxg.rbrfh();
        }

        /// <summary>
        /// Builds or rebuilds a grid mesh from a 2D value array; a null mesh is created here and
        /// handed back through the ref parameter, and the vertex and index arrays are reallocated
        /// only when their sizes change.
        /// </summary>
        public override void rbrek(ref tawbn rbfxh, double[,] rbfxi)
        {
            var rbfxj = rbfxh as tavuf;

            if (rbfxj == null)
            {
                rbfxj = new tavuf(this);
                rbfxh = rbfxj;
            }

            var height = rbfxi.GetLength(0);
            var width = rbfxi.GetLength(1);
            if (rbfxj.rbfjs == null || rbfxj.rbfjs.Length != height * width)
                rbfxj.rbfjs = 
                    new tavsi[height * width];

            // Each of the (height-1)*(width-1) cells gives two triangles of three indices; e.g. 3
            // rows by 4 columns give 12 vertices and 2*3*6 = 36 indices, and a single row or
            // column gives none.
            int nCount = (height - 1) * (width - 1) * 2 * 3;
            if (rbfxj.rbfka == null || rbfxj.rbfka.Length != nCount)
                rbfxj.rbfka = new uint[nCount];

            int index = 0;
            for (uint y = 0; y < height; y++)
            {
                for (uint x = 0; x < width; x++)
                {
                    var vertexIndex = x + y * width;
                    rbfxj.rbfjs[vertexIndex] = new tavsi(y, x, (float)rbfxi[y, x]);

                    // Only vertices that are not in the last row or last column start a cell; for
                    // width 4 the cell at (0,0) gives i1=0, i2=4, i3=5, i4=1, so the triangles
                    // (0,4,5) and (0,5,1).
                    if (y < height - 1 && x < width - 1)
                    {
                        var i1 = (uint)(x + y * width);
                        var i2 = (uint)(x + (y + 1) * width);
                        var i3 = (uint)(x + 1 + (y + 1) * width);
                        var i4 = (uint)(x + 1 + y * width);

                        rbfxj.rbfka[index++] = i1;
                        rbfxj.rbfka[index++] = i2;
                        rbfxj.rbfka[index++] = i3;
                        rbfxj.rbfka[index++] = i1;
                        rbfxj.rbfka[index++] = i3;
                        rbfxj.rbfka[index++] = i4;
                    }
                }
            }

            // Set default values.
            rbfxj.rbfkk = rbfxj.rbfjs.Length;
            rbfxj.rbfkm = 12;
            // rbfjn is set to the ppejf member named after the array that was filled, as rbevb and
            // rbgbw do for rbfjt.
            rbfxj.rbfjn = tavuf.ppejf.rbfjs;

            rbfxj.rbeki = rbfxj.rbfka.Length;
            rbfxj.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

            rbfxj.rbrfh();

            rbfxj.rbiah = true;
        }
    }

    internal partial class tavum
    {
        /// <summary>
        /// Forwards the texture held in rbhal.rbfbk.
        /// </summary>
        internal tavws rbgbs(tavur rbhal, BitmapAntialiasOptions rbyimd)
        {
            return rbgbs(rbhal.rbfbk, rbyimd);
        }

        /// <summary>
        /// # brief: Read back the last rendered scene.
        /// </summary>
        internal tavws rbgbs(Texture2D rbhal, BitmapAntialiasOptions rbyimd)
        {
            // Returns null when there is no texture to read or no device context.
            if (rbhal == null || rbfnz == null)
                return null;

			// The copy made by rbfzk is disposed when the using block ends, so rbieh must finish
			// with the tavua wrapper built on that copy before the method returns.
			using (Texture2D buf = rbfzk(rbhal))
			{
				// Only clears the local parameter; the caller's reference is unaffected.
				rbhal = null;
	            return RenderingEngineBase.rbieh(new tavua(buf, rbfnz), rbyimd);
			}
        }

        /// <summary>
        /// Iterates from the last element down; an empty array leaves everything unchanged.
        /// </summary>
        private void rbeua(ref tavsf[] rbifx)
        {
            // Negate normals.
            for (var j = rbifx.Length; j-- > 0;)
                rbifx[j].rbejn *= -1;
        }

        /// <summary>
        /// Same negation as the tavsf overload, for tavsl vertices.
        /// </summary>
        private void rbeua(ref tavsl[] rbifx)
        {
            // Negate normals.
            for (var j = rbifx.Length; j-- > 0;)
                rbifx[j].rbejn *= -1;
        }

        /// <summary>Transform vertex set.</summary>
        private void rbeub(ref tavuf dirtyMesh, ref Matrix modelMatrix, ref Matrix viewMatrix)
        {
            if (dirtyMesh == null)
                return;

            // SharpDX multiplies row vectors, so model * view applies the model transform first.
            var modelViewMatrix = Matrix.Multiply(modelMatrix, viewMatrix);

            if (dirtyMesh.rbfju != null && dirtyMesh.rbfju.Length >= 1)
            {                
                for (int i = 0; i < dirtyMesh.rbfju.Length; i++)
                {
                    // This Transform overload returns a four-component result; only X, Y and Z are
                    // kept, with no divide by W.
                    var pos = SDXVect.Transform(dirtyMesh.rbfju[i].rbejm, modelViewMatrix);
                    dirtyMesh.rbfju[i].rbejm = new SDXVect(pos.X, pos.Y, pos.Z);
                    var nrm = SDXVect.Transform(dirtyMesh.rbfju[i].rbejn, modelMatrix);

                    dirtyMesh.rbfju[i].rbejn = SDXVect.Normalize(new SDXVect(nrm.X, nrm.Y, nrm.Z));
                }
            } 
            else if (dirtyMesh.rbfjv != null && dirtyMesh.rbfjv.Length >= 1)
            {                
                for (int i = 0; i < dirtyMesh.rbfjv.Length; i++)
                {
                    var pos = SDXVect.Transform(dirtyMesh.rbfjv[i].rbejm, modelViewMatrix);
                    dirtyMesh.rbfjv[i].rbejm = new SDXVect(pos.X, pos.Y, pos.Z);
                    var nrm = SDXVect.Transform(dirtyMesh.rbfjv[i].rbejn, modelMatrix);

                    dirtyMesh.rbfjv[i].rbejn = SDXVect.Normalize(new SDXVect(nrm.X, nrm.Y, nrm.Z));
                }
            } 
            else if (dirtyMesh.rbfjw != null && dirtyMesh.rbfjw.Length >= 1)
            {                
                for (int i = 0; i < dirtyMesh.rbfjw.Length; i++)
                {
                    var pos = SDXVect.Transform(dirtyMesh.rbfjw[i].rbejm, modelViewMatrix);
                    dirtyMesh.rbfjw[i].rbejm = new SDXVect(pos.X, pos.Y, pos.Z);
                }
            }
        }

        /// <summary>
        /// Builds a point-sprite vertex array from points in a single color, records its length and
        /// kind on the mesh, and calls rbrfh.
        /// </summary>
        private void rbevb(ref tavuf mesh, ref SDXVect[] points, int color, tavvz shape, int size, bool flag)
        {
            mesh.rbfjt = base.rbiex(points, (uint[])null, flag, shape, size, color);
            mesh.rbfkk = mesh.rbfjt.Length;
            mesh.rbfkm = 16;
            mesh.rbfjn = tavuf.ppejf.rbfjt;
            mesh.rbrfh();
        }

        /// <summary>
        /// Takes one color per point; unlike the single-color overload, it does not call rbrfh.
        /// </summary>
        private void rbevb(ref tavuf mesh, ref SDXVect[] points, int[] colors, tavvz shape, int size, bool flag)
        {
            mesh.rbfjt = rbiex(points, (uint[])null, flag, shape, size, colors);
            mesh.rbfkk = mesh.rbfjt.Length;
            mesh.rbfkm = 16;
            mesh.rbfjn = tavuf.ppejf.rbfjt;
        }

        /// <summary>
        /// After the vertex array is replaced, the mesh's previous index array is cleared and rbfke
        /// is handed to rbhzt.
        /// </summary>
        private void rbgbw(ref tavuf mesh, ref SDXVect[] points, ref uint[] index, int color, tavvz shape, int size, bool flag)
        {
            mesh.rbfjt = rbiex(points, index, flag, shape, size, color);
            mesh.rbfkk = mesh.rbfjt.Length;
            mesh.rbfkm = 16;
            mesh.rbfjn = tavuf.ppejf.rbfjt;
            rbhzt(ref mesh.rbfke);
            mesh.rbfka = null;
        }

        /// <summary>
        /// Returns null for null or empty input; otherwise the point size follows the requested
        /// shape, while the mesh itself is always built with shape rbgto.
        /// </summary>
        public override tawbn rbhnl(int size, PointFloat[] points, bool flag, float width, tavvz shape, tavwa fill, int fillSize, tavwd pattern, bool optionA, bool optionB)
        {
            if (points == null || points.Length < 1)
                return null;

            tavvz pointShape = tavvz.rbgto;
            int pointSize = 0;

            // Sizes by shape: rbgsl keeps size, rbgtl divides by 3, rbgtj by 5, rbgto by 7, rbgtm
            // by 2.4, and any other shape gives 0; e.g. size 10 with rbgtl gives Math.Round(3.33)
            // = 3, and with rbgtm Math.Round(4.17) = 4.
            if (shape == tavvz.rbgsl)
                pointSize = size;
            else if (shape == tavvz.rbgtl)
                pointSize = (int)Math.Round(size / 3d);
            else if (shape == tavvz.rbgtj)
                pointSize = (int)Math.Round(size / 5d);
            else if (shape == tavvz.rbgto)
                pointSize = (int)Math.Round(size / 7d);
            else if (shape == tavvz.rbgtm)
                pointSize = (int)Math.Round(size / 2.4);

            tawbn mesh = null;
            // rbqyq fills mesh through the ref parameter, so a null return means it produced
            // nothing.
            rbqyq(tavwn.rbgun, ref mesh, points, flag, width, pointShape, pointSize, fill, fillSize, pattern, optionA, optionB, true);
            return mesh;
        }
    }

    internal partial class tavum
    {
        /// <summary>
        /// Runs rbfaz once per primitive in parallel with the shared tavrp.rbegm options; rbfzg
        /// chooses the sign factor -1 or 1 stored in rbfan.
        /// </summary>
        internal static void rbeva(tavsl[] rbfzf, bool rbfzg, bool rbfzh)
        {
            daogf normals = new daogf();
            normals.rbgin = rbfzh;
            normals.rbfam = rbfzf;

            var n = normals.rbfam.Length;
            int loop = 0;

            // Calc loop count
            if (normals.rbgin) // triangle-list
                loop = n / 3;
            else
                loop = n / 4;

            normals.rbfan = rbfzg ? -1.0f : 1.0f;
            Parallel.For(0, loop, tavrp.rbegm, normals.rbfaz);
        }

        /// <summary>
        /// Fills rbhay from positions and colors, reallocating it only when its length differs;
        /// color must be at least as long as pos, and trailing vertices past a multiple of three
        /// are left as they were.
        /// </summary>
        private static void rbgaa(ref tavsh[] rbhay, PointFloat[] pos, ColorRD[] color, bool rbhaz)
        {
            var len = pos.Length;
            if (rbhay == null || rbhay.Length != len)
                rbhay = new tavsh[len];

            if (rbhaz) // clockwise
            {
                for (var i = 0; i < len / 3; i++)
                {
                    rbhay[i * 3].rbejo = pos[i * 3].X;
                    rbhay[i * 3].rbejp = pos[i * 3].Y;
                    rbhay[i * 3].Color = color[i * 3].Color;

                    rbhay[i * 3 + 1].rbejo = pos[i * 3 + 1].X;
                    rbhay[i * 3 + 1].rbejp = pos[i * 3 + 1].Y;
                    rbhay[i * 3 + 1].Color = color[i * 3 + 1].Color;

                    rbhay[i * 3 + 2].rbejo = pos[i * 3 + 2].X;
                    rbhay[i * 3 + 2].rbejp = pos[i * 3 + 2].Y;
                    rbhay[i * 3 + 2].Color = color[i * 3 + 2].Color;
                }
            }
            else
            {
                // Counter-clockwise input is reversed by swapping each triangle's second and third
                // vertex, so (a,b,c) is stored as (a,c,b).
                for (var i = 0; i < len / 3; i++)
                { 
                    rbhay[i * 3].rbejo = pos[i * 3].X;
                    rbhay[i * 3].rbejp = pos[i * 3].Y;
                    rbhay[i * 3].Color = color[i * 3].Color;
                    
                    rbhay[i * 3 + 1].rbejo = pos[i * 3 + 2].X;
                    rbhay[i * 3 + 1].rbejp = pos[i * 3 + 2].Y;
                    rbhay[i * 3 + 1].Color = color[i * 3 + 2].Color;
                    
                    rbhay[i * 3 + 2].rbejo = pos[i * 3 + 1].X;
                    rbhay[i * 3 + 2].rbejp = pos[i * 3 + 1].Y;
                    rbhay[i * 3 + 2].Color = color[i * 3 + 1].Color;
                }
            }
        }

        /// <summary>
        /// Handles one load unit: for the triangles in the index slice starting at rbevs with rbevt
        /// indices, it adds each face normal to all three of its vertices in the unit's own
        /// accumulator rbevv.
        /// </summary>
        private static void rbgbu<XYZFarbeUVKoordinaten>(daoel rbiba, uint[] rbibb, XYZFarbeUVKoordinaten[] rbibc) where XYZFarbeUVKoordinaten : tawbk
        { 
                var i_StartIndex = rbiba.rbevs;
                int i_EndIndex = i_StartIndex + rbiba.rbevt;

                SDXVect[] e = rbiba.rbevv;

                for (int i = i_StartIndex; i < i_EndIndex; i += 3)
                {
                    var i1 = rbibb[i];
                    var i2 = rbibb[i + 1];
                    var i3 = rbibb[i + 2];

                    var v1 = rbibc[(int)i2].rbroa;
                    var v0 = rbibc[(int)i1].rbroa;

                    var e1x = v1.X - v0.X;
                    var e1y = v1.Y - v0.Y;
                    var e1z = v1.Z - v0.Z;

                    var v2 = rbibc[(int)i3].rbroa;

                    var e2x = v2.X - v0.X;
                    var e2y = v2.Y - v0.Y;
                    var e2z = v2.Z - v0.Z;

                    // Triangles whose edge Y is negative infinity are skipped and add nothing.
                    if (e1y != float.NegativeInfinity && e2y != float.NegativeInfinity)
                    {
                        // Cross product of e1, e2. //
                        var nx = (e1y * e2z) - (e1z * e2y);
                        var ny = (e1z * e2x) - (e1x * e2z);
                        var nz = (e1x * e2y) - (e1y * e2x);

                        var length = nx * nx + ny * ny + nz * nz;
                        // The cross product is scaled by -1 over its squared length, which
                        // reverses its direction; e.g. e1=(1,0,0), e2=(0,1,0) give (0,0,1),
                        // squared length 1, and (0,0,-1) is added to each vertex. A zero cross
                        // product adds nothing.
                        if (length != 0)
                        {
                            var inverseLength = -1 / length;
                            nx *= inverseLength;
                            ny *= inverseLength;
                            nz *= inverseLength;
                        }

                        e[(int)i1].X += nx;
                        e[(int)i1].Y += ny;
                        e[(int)i1].Z += nz;
                        e[(int)i2].X += nx;
                        e[(int)i2].Y += ny;
                        e[(int)i2].Z += nz;
                        e[(int)i3].X += nx;
                        e[(int)i3].Y += ny;
                        e[(int)i3].Z += nz;
                    } 
                } 
        }

        /// <summary>
        /// Computes grid normals row by row, where rbibe is the row width and rbibf the row count;
        /// the first and last vertex of each row get normals from their neighbours in the rows
        /// above and below, scaled by flip.
        /// </summary>
        private void rbgbv<XYZFarbeUVKoordinaten>(XYZFarbeUVKoordinaten[] rbibd, int rbibe, int rbibf, bool rbibg)
            where XYZFarbeUVKoordinaten : tawbk, tavse
        { 
            daogg<XYZFarbeUVKoordinaten> normalData = new daogg<XYZFarbeUVKoordinaten>();
            normalData.rbfam = rbibd;

            var x1 = rbibe - 1;
            float flip = rbibg ? -1.0f : 1.0f;

            for (int y = 0; y < rbibf; y++)
            {
                float tempx = 0.0f, tempy = 0.0f, tempz = 0.0f;

                int index = y * rbibe;
                // Calc first row 
                if (0 < y)
                {
                    var i1 = index - rbibe;
                    var i2 = index + 1;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);
                }

                if (y < rbibf - 1)
                {
                    var i1 = index + 1;
                    var i2 = index + rbibe;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);
                }

                // Sums are normalized and then multiplied by flip, e.g. (0,3,4) with rbibg set
                // gives (0,-0.6,-0.8); a zero sum, as for a single-row grid, stays a zero vector.
                var length = (float)Math.Sqrt(tempx * tempx + tempy * tempy + tempz * tempz);
                if (length != 0)
                {
                    var invLength = flip / length;
                    tempx *= invLength;
                    tempy *= invLength;
                    tempz *= invLength;
                }
                rbibd[y * rbibe].rbrnz = new SDXVect(tempx, tempy, tempz);

                // Calc end row
                x1 = rbibe - 1;
                index = y * rbibe + x1;
                tempx = 0.0f;
                tempy = 0.0f;
                tempz = 0.0f;
                // The last-column vertex mirrors the first: (left, up) with a row above, and
                // (down, left) with a row below.
                if (0 < y)
                {
                    var i1 = index - 1;
                    var i2 = index - rbibe;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);
                }

                if (y < rbibf - 1)
                {
                    var i1 = index + rbibe;
                    var i2 = index - 1;               

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);
                }

                length = (float)Math.Sqrt(tempx * tempx + tempy * tempy + tempz * tempz);
                if (length != 0)
                {
                    var invLength = flip / length;
                    tempx *= invLength;
                    tempy *= invLength;
                    tempz *= invLength;
                }
                rbibd[y * rbibe + x1].rbrnz = new SDXVect(tempx, tempy, tempz);
                x1--;

                // Calc single row
                tempx = 0.0f;
                tempy = 0.0f;
                tempz = 0.0f;

                // Calc internal
                if (y == 0)
                {
                    var i1 = index + rbibe;
                    var i2 = index - 1;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);

                    i2 = i1;
                    i1 = index + 1;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);
                }
                else if (y < rbibf - 1)
                {
                    var i1 = index - 1;
                    var i2 = index - rbibe;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);

                    i1 = index - rbibe;
                    i2 = index + 1;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);

                    i1 = index + rbibe;
                    i2 = index - 1;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);

                    i1 = index + 1;
                    i2 = index + rbibe;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);
                }
                else
                {
                    var i1 = index - 1;
                    var i2 = index - rbibe;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);

                    i1 = index - rbibe;
                    i2 = index + 1;

                    rbgdv(index, i1, i2, ref tempx, ref tempy, ref tempz, ref normalData);
                }

                length = (float)Math.Sqrt(tempx * tempx + tempy * tempy + tempz * tempz);
                if (length != 0)
                {
                    var invLength = flip / length;
                    tempx *= invLength;
                    tempy *= invLength;
                    tempz *= invLength;
                }
                rbibd[y * rbibe + x1].rbrnz = new SDXVect(tempx, tempy, tempz);
            }
        }

        /// <summary>
        /// Splits the triangles across cores with rbidi, runs one load unit per part in parallel
        /// through rbfar, then merges per vertex in parallel through rbfas; rbidi must return at
        /// least one part, because element 0 is read.
        /// </summary>
        internal static void rbeue<XYZFarbeUVKoordinaten>(XYZFarbeUVKoordinaten[] rbibh, uint[] rbibi, bool rbibj) where XYZFarbeUVKoordinaten : tawbk, tavse
        {
            daogh<XYZFarbeUVKoordinaten> normals = new daogh<XYZFarbeUVKoordinaten>();
            normals.rbevr = rbibi;
            normals.rbfam = rbibh;

            var n = normals.rbfam.Length;

            var loadsharing = RenderingEngineBase.rbidi(normals.rbevr.Length / 3, RenderingEngineBase.m_iCoreCount); 
            normals.rbfaq = loadsharing.Length;           
            normals.rbfap = new daoel[normals.rbfaq];
            var startIndex = loadsharing[0].rbihs; 

            // Dispatch loads.
            for (int i = 0; i < normals.rbfaq; i++)
            { 
                daoel loadUnit = default(daoel);
                loadUnit.rbevs = startIndex;
                loadUnit.rbevt = loadsharing[i].rbfbj * 3;
                loadUnit.rbevv = new SDXVect[n];

                normals.rbfap[i] = loadUnit;
                startIndex += loadUnit.rbevt;
            }

            Parallel.For(0, normals.rbfaq, normals.rbfar);

            // The sign must be set between the two passes, because only the merge reads it.
            normals.rbfan = rbibj ? -1.0f : 1.0f;

            // Merge.
            Parallel.For(0, n, tavrp.rbegm, normals.rbfas);
        }
    }

    internal partial class tavum
    {
        /// <summary>
        /// Ray pick over triangles, indexed when rbibl is given and taken three vertices at a time
        /// otherwise; a SpinLock guards the nearest hit shared by the parallel workers.
        /// </summary>
        private void rbeui<XYZFarbeUVKoordinaten>(XYZFarbeUVKoordinaten[] rbibk, uint[] rbibl, SharpDX.Ray rbibm, int rbibn, out int rbibo, out int rbibp, out float rbibq)
            where XYZFarbeUVKoordinaten : tawbk
        {
            daogi<XYZFarbeUVKoordinaten> search = new daogi<XYZFarbeUVKoordinaten>();
            search.rbfam = rbibk;
            search.rbevr = rbibl;
            search.rbfat = rbibm;

            // Without a hit, both indices stay -1 and the distance is whatever search.rbfav holds,
            // which starts at float.MaxValue.
            rbibo = -1; rbibp = -1; rbibq = float.MaxValue;

            var len = search.rbfam.Length;
            if (search.rbevr != null)
                len = search.rbevr.Length;

            var resultIndex = -1;
            var resultCol = -1;

            search.rbfav = float.MaxValue;
            search.rbfaw = -1;
            search.rbfau = new SpinLock();

            if (search.rbevr != null)
                Parallel.For(0, len / 3, tavrp.rbegm, search.rbfax);
            else
				Parallel.For(0, len / 3, tavrp.rbegm, search.rbfay);

			// The found position splits into a column and an index; e.g. rbibn = 60 and rbfaw =
			// 135 give column 2, remainder 15 and index 15 / 6 = 2.
			if (0 <= search.rbfaw)
			{
				resultCol = search.rbfaw / rbibn;
				resultIndex = (search.rbfaw - (resultCol * rbibn)) / 6;
			}

            rbibq = search.rbfav;
            rbibo = resultIndex;
            rbibp = resultCol;
        }

        /// <summary>
        /// Intersects the ray with the plane through p0, p1 and p2 and returns that point with its
        /// distance r from rbidb.
        /// </summary>
        private static void rbetv(ref SharpDX.Ray aSrc, ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, ref Vector3 rbidb, out Vector3 intersected, out float r)
        {
            // Convert the three points to a SharpDX.Plane.
            var plane = new SharpDX.Plane(p0, p1, p2);

            // Do a ray/plane collision test on the ray and the plane to find the intersection point
            aSrc.Intersects(ref plane, out intersected);

            float d0 = Vector3.Distance(rbidb, intersected);
            float d1 = Vector3.Distance(rbidb, intersected); 
            float d2 = Vector3.Distance(rbidb, intersected);
            r = (d0 + d1 + d2) / 3;
        }
    }

    internal partial class tavum
    {
        /// <summary>
        /// 2D hit test of the point (rbicv, rbicw) with tolerance rbicx against a triangle list,
        /// whose length must be a multiple of three; with offsets, each triangle is also tested
        /// shifted by every offset.
        /// </summary>
        private bool rbgbr(float rbicv, float rbicw, float rbicx, tavsh[] rbicy, PointFloat[] rbicz)
        {
            daogc test = new daogc();
            test.rbezt = rbicy;
            test.rbgil = rbicx;
            test.rbgic = rbicz;
            test.rbgih = false;
            test.rbgik = new SDXVect(rbicv, rbicw, 0.0f);
            test.rbgii = test.rbezt.Length;

            var len = test.rbgii;

            // Do regular triangle intersection test 
            if (rbicz == null || rbicz.Length == 0)
            {
                // Above 100000 vertices the test runs in parallel through rbgij and reports
                // through test.rbgih; smaller lists are tested in sequence and return at the first
                // hit.
                if (len > 100000)
                {
                    Parallel.For(0, len / 3, tavrp.rbegm, test.rbgij);
                }
                else
                {
                    for (var i = 0; i < len; i += 3)
                    {
                        var pos0 = new SDXVect();
                        var pos1 = new SDXVect();
                        var pos2 = new SDXVect();

                        pos0.Z = 0.0f;
                        pos1.Z = 0.0f;
                        pos2.Z = 0.0f;
                        pos0.X = rbicy[i].rbejo;
                        pos0.Y = rbicy[i].rbejp;
                        pos1.X = rbicy[i + 1].rbejo;
                        pos1.Y = rbicy[i + 1].rbejp;
                        pos2.X = rbicy[i + 2].rbejo;
                        pos2.Y = rbicy[i + 2].rbejp;

                        if (RenderingEngineBase.rbidy(pos0, pos1, pos2, test.rbgik, test.rbgil))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            { 
                // With offsets, the switch to parallel depends on the offset count, above 2000,
                // not on the vertex count.
                if (2000 < rbicz.Length)
                {
                    Parallel.For(0, rbicz.Length, tavrp.rbegm, test.rbgim);
                }
                else
                {
                    for (int j = 0; j < rbicz.Length; j++)
                    {
                        var offset = rbicz[j];

                        for (int i = 0; i < len; i += 3)
                        {
                            var pos0 = new SDXVect();
                            var pos1 = new SDXVect();
                            var pos2 = new SDXVect();

                            pos0.Z = 0.0f;
                            pos1.Z = 0.0f;
                            pos2.Z = 0.0f;
                            pos0.X = rbicy[i].rbejo + offset.X;
                            pos0.Y = rbicy[i].rbejp + offset.Y;
                            pos1.X = rbicy[i + 1].rbejo + offset.X;
                            pos1.Y = rbicy[i + 1].rbejp + offset.Y;
                            pos2.X = rbicy[i + 2].rbejo + offset.X;
                            pos2.Y = rbicy[i + 2].rbejp + offset.Y;

                            if (RenderingEngineBase.rbidy(pos0, pos1, pos2, test.rbgik, test.rbgil))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return test.rbgih;
        }

        /// <summary>
        /// Tests a square of half-size rbidg centred on (rbide, rbidf) against grid vertices,
        /// always in parallel; e.g. centre (10,5) and half-size 2 give corners (8,3), (12,3),
        /// (12,7) and (8,7).
        /// </summary>
        private bool rbgbr(float rbide, float rbidf, float rbidg, tavsi[] rbidh, PointFloat[] rbidi)
        {
            daogd test = new daogd();
            test.rbezt = rbidh;
            test.rbgic = rbidi;
            test.rbgih = false;
            test.rbgid = new SDXVect(rbide - rbidg, rbidf - rbidg, 0.0f);
            test.rbgie = new SDXVect(rbide + rbidg, rbidf - rbidg, 0.0f);
            test.rbgif = new SDXVect(rbide + rbidg, rbidf + rbidg, 0.0f);
            test.rbgig = new SDXVect(rbide - rbidg, rbidf + rbidg, 0.0f);
            test.rbgii = test.rbezt.Length;

            // Do regular triangle intersection test.
            if (rbidi == null || rbidi.Length == 0)
            {
                // Without offsets, rbgij runs once per triangle; with offsets, rbgim runs once per
                // offset, and either way the result comes back through test.rbgih.
                Parallel.For(0, test.rbgii / 3, tavrp.rbegm, test.rbgij);
            }
            else
            {
                Parallel.For(0, rbidi.Length, tavrp.rbegm, test.rbgim);
            }

            return test.rbgih;
        }
    }
}
