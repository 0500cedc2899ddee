/*
 * Builds tavsq mesh objects, returned as tawbn, for simple 3D shapes: a horizontal plane that is
 * textured or one color, point clouds with one or per-point colors, a point-style mesh that
 * reuses, replaces or disposes the caller's existing result, a box, a rounded cylinder, a closed
 * cylinder and open tubes. Each method copies or computes positions itself and stores them in the
 * tavsq array that matches its rbekj tag. The solid shapes pass their finished array to rbetz or
 * rbeva with true before returning. Several methods first fill a builder object's fields and then
 * let Parallel.For, with tavrp.rbegm options, run one of its methods over an index range, so every
 * builder field must be set before that call.
 */
using System;
using SharpDX;

internal partial class RenderingEngine : ElvaRo.RenderingEngine.RenderingEngineBase
{
    /// <summary>
    /// Creates a horizontal plane. Either textured or filled with one color.
    /// </summary>
    public override void rbqza(double scaleX, double scaleY, int colorLookUpTablePaletteColormode, bool textured, tavwc textureMode, int reservedValue1, int reservedValue2, tavws textureSize, int columnCount, int rowCount, ElvaRo.RenderingEngine.RenderingEngineBase.jjbmh parameters, Vector3 cameraPosition, ref int reservedCount,
    ref tawbn result)
    {
        // The plane lies at Y = 0 with scaleX along X and scaleY along Z; result is written only
        // at the very end, so the caller sees nothing if an earlier step throws.
        tavsq plane = new tavsq(this);
        // Provisional tag: the textured branch replaces it with rbelt and the untextured branch
        // sets rbelq again, so the final value depends only on textured.
        plane.rbekj = tavvy.rbelq;

        // Half extents, with scaleY going to Z and scaleX to X. For scaleX = 4 and scaleY = 2, b =
        // 2 and ii = 1, so the corners run from x = -2 to 2 and from z = 1 to -1.
        float ii = (float)(scaleY / 2F);
        float b = (float)(scaleX / 2F);

        // c and e are the X edges; d is the larger Z edge and f the smaller, and the grid code
        // below steps from d toward f.
        float c = -b;
        float d = ii;
        float e = b;
        float f = -ii;

        // Two triangles, (c,d)-(e,d)-(e,f) and (c,d)-(e,f)-(c,f), sharing the diagonal from (c,d)
        // to (e,f); the texture coordinate arrays below use the same six-slot order, so slot k of
        // both describes one vertex.
        Vector3[] g = new Vector3[]
        {
            new Vector3(c, 0, d), 
            new Vector3(e, 0, d), 
            new Vector3(e, 0, f), 

            new Vector3(c, 0, d), 
            new Vector3(e, 0, f), 
            new Vector3(c, 0, f)
        };
        if (textured)
        {
            // Default texture span of 1 by 1; the branches below replace it with values from rbidn
            // or with the grid counts.
            float i = 1;
            float l = 1;
            // rbenz, a member of this engine, selects coordinates derived from textureSize;
            // without it the span stays 1 by 1 or becomes columnCount by rowCount.
            if (rbenz)
            {
                ElvaRo.RenderingDefinitions.SizeFloat ij;
                ij = textureSize.rbivb();

                // The texture size is truncated to whole numbers before rbidn turns it into the
                // coordinate span i by l.
                int m = ((int)(ij.Width));
                int n = ((int)(ij.Height));

                ElvaRo.RenderingEngine.RenderingEngineBase.rbidn(m, n, out i, out l);

                // Same order as g: (0,0) at (c,d), (i,0) at (e,d), (i,l) at (e,f) and (0,l) at
                // (c,f).
                ElvaRo.RenderingDefinitions.PointFloat[] o = new ElvaRo.RenderingDefinitions.PointFloat[]
                {
                    new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f), 
                    new ElvaRo.RenderingDefinitions.PointFloat(i, 0f), 
                    new ElvaRo.RenderingDefinitions.PointFloat(i, l), 

                    new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f), 
                    new ElvaRo.RenderingDefinitions.PointFloat(i, l), 
                    new ElvaRo.RenderingDefinitions.PointFloat(0f, l)
                };


                // Grid mode splits the plane into columnCount by rowCount cells, each a pair of
                // triangles carrying the full o range, so the coordinates repeat in every cell.
                // For 3 columns and 2 rows the array holds 3 * 2 * 6 = 36 vertices. Both counts
                // must be at least 1, because the check after the branch reads element 0.
                if (textureMode == tavwc.rbgtr)
                {

                    // Texture mapping for 3D surface
                    int r = columnCount * rowCount * 2 * 3;
                    plane.rbekn = new tavtj[r];
                    // Running write index; it grows by six per cell and equals r once both loops
                    // finish.
                    int s = 0;

                    // Cell size in world units. For scaleX = 4 and columnCount = 2, widthAdd = 2,
                    // so column u = 1 spans x = 0 to 2.
                    float widthAdd = ((float)(scaleX)) / columnCount;
                    float heightAdd = ((float)(scaleY)) / rowCount;
                    // Columns form the outer loop, so all rows of one column are stored together;
                    // cell (u, v) starts at s = (u * rowCount + v) * 6.
                    for (int u = 0; u < columnCount; u++)
                    {
                        float xStart = c + (u) * widthAdd;
                        float xEnd = xStart + widthAdd;
                        for (int v = 0; v < rowCount; v++)
                        {
                            // Rows run from the d edge toward f, so zEnd is smaller than zStart,
                            // matching the d-to-f direction in g.
                            float zStart = d - (v) * heightAdd;
                            float zEnd = zStart - heightAdd;

                            // The six writes follow the corner order of g, (xStart,zStart),
                            // (xEnd,zStart), (xEnd,zEnd), then (xStart,zStart), (xEnd,zEnd),
                            // (xStart,zEnd), each paired with the o entry of the same slot.
                            plane.rbekn[s].rbejm.X = xStart;
                            plane.rbekn[s].rbejm.Y = 0;
                            plane.rbekn[s].rbejm.Z = zStart;
                            plane.rbekn[s].rbejt.X = o[0].X;
                            plane.rbekn[s].rbejt.Y = o[0].Y;
                            s += 1;
                            plane.rbekn[s].rbejm.X = xEnd;
                            plane.rbekn[s].rbejm.Y = 0;
                            plane.rbekn[s].rbejm.Z = zStart;
                            plane.rbekn[s].rbejt.X = o[1].X;
                            plane.rbekn[s].rbejt.Y = o[1].Y;
                            s += 1;
                            plane.rbekn[s].rbejm.X = xEnd;
                            plane.rbekn[s].rbejm.Y = 0;
                            plane.rbekn[s].rbejm.Z = zEnd;
                            plane.rbekn[s].rbejt.X = o[2].X;
                            plane.rbekn[s].rbejt.Y = o[2].Y;
                            s += 1;

                            plane.rbekn[s].rbejm.X = xStart;
                            plane.rbekn[s].rbejm.Y = 0;
                            plane.rbekn[s].rbejm.Z = zStart;
                            plane.rbekn[s].rbejt.X = o[3].X;
                            plane.rbekn[s].rbejt.Y = o[3].Y;
                            s += 1;
                            plane.rbekn[s].rbejm.X = xEnd;
                            plane.rbekn[s].rbejm.Y = 0;
                            plane.rbekn[s].rbejm.Z = zEnd;
                            plane.rbekn[s].rbejt.X = o[4].X;
                            plane.rbekn[s].rbejt.Y = o[4].Y;
                            s += 1;
                            plane.rbekn[s].rbejm.X = xStart;
                            plane.rbekn[s].rbejm.Y = 0;
                            plane.rbekn[s].rbejm.Z = zEnd;
                            plane.rbekn[s].rbejt.X = o[5].X;
                            plane.rbekn[s].rbejt.Y = o[5].Y;
                            s += 1;
                        }
                    }
                }
                else
                {
                    // Simple texture mapping
                    plane.rbekn = new tavtj[6];
                    for (int dd = 0; dd < 6; dd++)
                    {
                        plane.rbekn[dd].rbejm.X = g[dd].X;
                        plane.rbekn[dd].rbejm.Y = g[dd].Y;
                        plane.rbekn[dd].rbejm.Z = g[dd].Z;
                        plane.rbekn[dd].rbejt.X = o[dd].X;
                        plane.rbekn[dd].rbejt.Y = o[dd].Y;
                    }
                }
            }
            else
            {
                // Without rbenz, grid mode keeps one quad but stretches the coordinates to
                // columnCount by rowCount; for 4 by 3 the (e,f) corner gets (4,3). Other modes
                // keep the 1 by 1 span.
                if (textureMode == tavwc.rbgtr)
                {
                    // Texture mapping for 3D surface
                    i = ((float)(columnCount));
                    l = ((float)(rowCount));
                }

                ElvaRo.RenderingDefinitions.PointFloat[] o = new ElvaRo.RenderingDefinitions.PointFloat[]
                {
                    new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f), 
                    new ElvaRo.RenderingDefinitions.PointFloat(i, 0f), 
                    new ElvaRo.RenderingDefinitions.PointFloat(i, l), 

                    new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f), 
                    new ElvaRo.RenderingDefinitions.PointFloat(i, l), 
                    new ElvaRo.RenderingDefinitions.PointFloat(0f, l)
                };
                // This branch always emits six vertices, whatever textureMode is.
                plane.rbekn = new tavtj[6];
                for (int id = 0; id < 6; id++)
                {
                    plane.rbekn[id].rbejm.X = g[id].X;
                    plane.rbekn[id].rbejm.Y = g[id].Y;
                    plane.rbekn[id].rbejm.Z = g[id].Z;
                    plane.rbekn[id].rbejt.X = o[id].X;
                    plane.rbekn[id].rbejt.Y = o[id].Y;
                }
            }
            plane.rbekj = tavvy.rbelt;
            // rbeva processes the whole array first; the test then reads rbejn of the first vertex
            // together with the vector from cameraPosition to that vertex, and rbeua is applied to
            // the array only when rbiel of the two is below PI_Per2Double.
            rbeva(plane.rbekn, true);
            if (ElvaRo.RenderingEngine.RenderingEngineBase.rbiel(plane.rbekn[0].rbejn, plane.rbekn[0].rbejm - cameraPosition) < PI_Per2Double)
            {
                rbeua(plane.rbekn);
            }
        }
        else
        {
            // One color from parameters.rbgzr, converted once by rbhbh and stored on each of the
            // six tavth vertices.
            plane.rbekj = tavvy.rbelq;
            int colorValue = parameters.rbgzr.rbhbh();
            plane.rbekk = new tavth[6];
            for (int ih = 0; ih < 6; ih++)
            {
                plane.rbekk[ih].rbejm.X = g[ih].X;
                plane.rbekk[ih].rbejm.Y = g[ih].Y;
                plane.rbekk[ih].rbejm.Z = g[ih].Z;
                plane.rbekk[ih].Color = colorValue;
            }
            // Same pattern as the textured path, with rbetz for the tavth array, followed by the
            // same first-vertex test against cameraPosition.
            rbetz(plane.rbekk, true);
            if (ElvaRo.RenderingEngine.RenderingEngineBase.rbiel(plane.rbekk[0].rbejn, plane.rbekk[0].rbejm - cameraPosition) < PI_Per2Double)
            {
                rbeua(plane.rbekk);
            }
        }

        result = plane;
    }

    public override tawbn rbqzb(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] points, ElvaRo.RenderingDefinitions.ColorRD color, int pointCount)
    {
        // Copies each point into a tavtd (X to rbejo, Y to rbejp, Z to rbfbg) with one shared
        // color and tags the result rbelu; unlike the shape methods it does not call rbetz. The
        // builder holds inputs and the output array so that builder.rbewz can reach them from
        // Parallel.For.
        xtxwr builder = new xtxwr();
        builder.rbewd = points;

        tavsq result = new tavsq(this);
        result.rbekj = tavvy.rbelu;
        // The loop length comes from points.Length, while pointCount only chooses between the
        // parallel and serial paths.
        int dImax = builder.rbewd.Length;
        builder.rbewy = new tavtd[dImax];

        // Converted once before either loop, so every point receives the same int color.
        builder.rbewg = color.rbhbh();

        // Parallel only when pointCount is strictly greater than c_ParallelForMinCount; at or
        // below it the loop runs on the calling thread. rbewd, rbewy and rbewg must be set before
        // this line.
        if (c_ParallelForMinCount < pointCount)
        {
            System.Threading.Tasks.Parallel.For(0, dImax, tavrp.rbegm, builder.rbewz);
        }
        else
        {
            for (int index = 0; index < dImax; index++)
            {
                builder.rbewy[index].Color = builder.rbewg;
                builder.rbewy[index].rbejo = builder.rbewd[index].X;
                builder.rbewy[index].rbejp = builder.rbewd[index].Y;
                builder.rbewy[index].rbfbg = builder.rbewd[index].Z;
            }
        }

        result.rbekl = builder.rbewy;

        return result;
    }

    public override tawbn rbqzb(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] points, ElvaRo.RenderingDefinitions.ColorRD[] colors, int pointCount)
    {
        // Same as the single-color overload except that point k takes colors[k], converted by
        // rbhbh inside the loop, so colors needs at least points.Length entries.
        xtxws builder = new xtxws();
        builder.rbexa = colors;
        builder.rbewd = points;

        tavsq result = new tavsq(this);
        result.rbekj = tavvy.rbelu;
        int dImax = builder.rbewd.Length;
        builder.rbewy = new tavtd[dImax];

        // As above, pointCount and not points.Length decides the path.
        if (c_ParallelForMinCount < pointCount)
        {
            System.Threading.Tasks.Parallel.For(0, dImax, tavrp.rbegm, builder.rbewz);
        }
        else
        {
            for (int index = 0; index < dImax; index++)
            {
                builder.rbewy[index].Color = builder.rbexa[index].rbhbh();
                builder.rbewy[index].rbejo = builder.rbewd[index].X;
                builder.rbewy[index].rbejp = builder.rbewd[index].Y;
                builder.rbewy[index].rbfbg = builder.rbewd[index].Z;
            }
        }

        result.rbekl = builder.rbewy;

        return result;
    }

    public override void rbqzb(ref tawbn result, Vector3[] positions, int[] indices, Vector2[] textureCoordinates, Vector3[] normals, tavxn pointStyle, bool flag)
    {
        // Rebuilds or replaces the mesh held in result from positions, optional indices, texture
        // coordinates and normals, with pointStyle choosing the path. If result holds a tawbn that
        // is not a tavsq, the cast yields null and a new object is built.
        xtxwt builder = new xtxwt();
        builder.rbewd = positions;
        builder.rbexc = indices;
        builder.rbexd = pointStyle;
        builder.rbexb = result as tavsq;

        // Null or empty positions clear the mesh: an existing tavsq is disposed and result becomes
        // null, so callers must handle a null result.
        if (builder.rbewd == null || builder.rbewd.Length < 1)
        {
            if (builder.rbexb != null)
            {
                builder.rbexb.Dispose();
            }

            result = null;

            return;
        }

        // Fast path, taken when rbhay is 0, rbhan is rbgsy and no texture coordinates are given:
        // one tavtd per position plus a four-corner rbekp array, returning without setting
        // indices, normals or the rbeis, rbeit and rbeiu fields set further down.
        if (builder.rbexd.rbhay == 0 && builder.rbexd.rbhan == tavvw.rbgsy
&& textureCoordinates == null)
        {
            // A new object is created and published to result only when none exists; otherwise the
            // existing one is updated in place and result keeps pointing at it.
            if (builder.rbexb == null)
            {
                builder.rbexb = new tavsq(this);
                builder.rbexb.rbekj = tavvy.rbelu;
                builder.rbexb.rbekp = new Vector3[4];
                result = builder.rbexb; 
            }

            // Drops any positions array stored by an earlier call on the general path, which sets
            // rbekx.
            builder.rbexb.rbekx = null;
            // The array is reused when the position count is unchanged and reallocated otherwise;
            // two calls in a row with 1000 positions write into the same array.
            if (builder.rbexb.rbekl == null || builder.rbexb.rbekl.Length != builder.rbewd.Length)
            {
                builder.rbexb.rbekl = new tavtd[builder.rbewd.Length];
            }
            // No serial fallback here: builder.rbewz runs through Parallel.For for every position
            // count.
            System.Threading.Tasks.Parallel.For(0, builder.rbewd.Length, tavrp.rbegm, builder.rbewz);

            builder.rbexb.rbiaf = true;

            int n = 0;
            // Half extents from the style; for rbewf = 6 and rbhaq = 4 the corners are (-3,2),
            // (-3,-2), (3,2) and (3,-2), in that order. Only X and Y of each corner are written.
            float b = builder.rbexd.rbewf / 2F;
            float d = builder.rbexd.rbhaq / 2F;

            builder.rbexb.rbekp[n].X = -b;
            builder.rbexb.rbekp[n].Y = d;
            n += 1;

            builder.rbexb.rbekp[n].X = -b;
            builder.rbexb.rbekp[n].Y = -d;
            n += 1;

            builder.rbexb.rbekp[n].X = b;
            builder.rbexb.rbekp[n].Y = d;
            n += 1;

            builder.rbexb.rbekp[n].X = b;
            builder.rbexb.rbekp[n].Y = -d;
            n += 1;
            builder.rbexb.rbiaf = true;
            builder.rbexb.rbiag = true;

            return;
        }


        // General path: x receives an intermediate object, from rbqzn when rbhay is 0 and from
        // rbifh otherwise, whose data then goes into a tavsq.
        tawbn x = null;
        if (builder.rbexd.rbhay == 0)
        {
            // x starts as a fresh tavsr; rbqzn takes it by ref, so it is checked for null
            // afterwards.
            x = new tavsr(this);
            rbqzn(ref x, 0, 0, builder.rbexd);


            if (x == null)
            {
                // A null x with rbhan equal to rbgte is retried once with rbhan switched to rbgsy;
                // the switch stays in builder.rbexd, which later steps also read.
                if (builder.rbexd.rbhan == tavvw.rbgte)
                {
                    builder.rbexd.rbhan = tavvw.rbgsy;
                    rbqzn(ref x, 0, 0, builder.rbexd);
                }

                // If x is still null the method returns with result set to null.
                if (x == null)
                {
                    result = null;

                    return;
                }
            }
        }
        else
        {
            rbifh(ref builder.rbexd, ref x);
        }

        // The tavsq cast yields null when result holds no tavsq.
        builder.rbexb = result as tavsq;
        bool disposeSource = false;

        // A tavsr source is converted rather than adopted: its data is copied with the sign of Y
        // (rbejp) flipped, so rbejp = 5 is stored as -5. Only the first non-null array among
        // rbekl, rbelk, rbelg and rbelf is copied.
        if (x is tavsr)
        {
            if (builder.rbexb == null)
            {
                builder.rbexb = new tavsq(this);
            }
            // The copy below owns its own data, so the temporary x is disposed at the end.
            disposeSource = true;

            tavsr source = x as tavsr;
            if (source.rbekl != null)
            {
                int d = source.rbekl.Length;
                builder.rbexb.rbekl = new tavtd[d];
                for (int eb = 0; eb < d; eb++)
                {
                    builder.rbexb.rbekl[eb].rbejo = source.rbekl[eb].rbejo;
                    builder.rbexb.rbekl[eb].rbejp = -source.rbekl[eb].rbejp;
                    builder.rbexb.rbekl[eb].rbfbg = source.rbekl[eb].rbfbg;
                    builder.rbexb.rbekl[eb].Color = source.rbekl[eb].Color;
                }
                // Only the rbelm and rbeln kinds carry over to the tavvy tags of the same names;
                // any other kind leaves rbekj unchanged.
                if (source.rbekj == tavss.rbelm)
                {
                    builder.rbexb.rbekj = tavvy.rbelm;
                }
                else if (source.rbekj == tavss.rbeln)
                {
                    builder.rbexb.rbekj = tavvy.rbeln;
                }
            }
            else if (source.rbelk != null)
            {
                int pi = source.rbelk.Length;
                builder.rbexb.rbeku = new tavtk[pi];
                for (int gh = 0; gh < pi; gh++)
                {
                    // Textured vertices get Z = 0 and texture coordinates from rbfbs and rbfbt;
                    // rbekd is taken through rbrem and rbeke copied with them.
                    builder.rbexb.rbeku[gh].rbejm.X = source.rbelk[gh].rbejo;
                    builder.rbexb.rbeku[gh].rbejm.Y = -source.rbelk[gh].rbejp;
                    builder.rbexb.rbeku[gh].rbejm.Z = 0;
                    builder.rbexb.rbeku[gh].rbejt.X = source.rbelk[gh].rbfbs;
                    builder.rbexb.rbeku[gh].rbejt.Y = source.rbelk[gh].rbfbt;
                    builder.rbexb.rbeku[gh].Color = source.rbelk[gh].Color;
                }
                builder.rbexb.rbekd = source.rbekd.rbrem();
                builder.rbexb.rbeke = source.rbeke;
            }
            else if (source.rbelg != null)
            {
                int z = source.rbelg.Length;
                builder.rbexb.rbekm = new tavte[z];
                for (int ij = 0; ij < z; ij++)
                {
                    builder.rbexb.rbekm[ij].rbejo = source.rbelg[ij].rbejo;
                    builder.rbexb.rbekm[ij].rbejp = -source.rbelg[ij].rbejp;
                    builder.rbexb.rbekm[ij].rbfbg = 0;
                    builder.rbexb.rbekm[ij].Value = source.rbelg[ij].Value;
                }
            }
            else if (source.rbelf != null)
            {
                int pa = source.rbelf.Length;
                builder.rbexb.rbekl = new tavtd[pa];
                for (int ek = 0; ek < pa; ek++)
                {
                    builder.rbexb.rbekl[ek].rbejo = source.rbelf[ek].rbejo;
                    builder.rbexb.rbekl[ek].rbejp = -source.rbelf[ek].rbejp;
                    builder.rbexb.rbekl[ek].rbfbg = 0;
                    builder.rbexb.rbekl[ek].Color = source.rbelf[ek].Color;
                }
            }

            result = builder.rbexb;

            // Runs when the target's rbeke is 0 or more; after the rbelk branch that is the value
            // just copied from source. rbekd is taken from source through rbrem when present, and
            // rbhoj.rbhzq is called with rbeke and 1.
            if (0 <= builder.rbexb.rbeke)
            {
                if (source.rbekd != null)
                {
                    builder.rbexb.rbekd = source.rbekd.rbrem();
                }

                builder.rbexb.rbeke = source.rbeke;
                rbhoj.rbhzq(builder.rbexb.rbeke, 1);
            }
        }
        else if (x is tavsq)
        {
            // A tavsq source becomes the result directly when there is no existing mesh and is
            // then not disposed; otherwise its array references and tags are copied onto the
            // existing object and it is marked for disposal.
            if (builder.rbexb == null)
            {
                builder.rbexb = x as tavsq;
            }
            else
            {
                tavsq sourceResult = x as tavsq;
                // These assignments share the arrays with x rather than duplicating them, since
                // arrays are reference types.
                builder.rbexb.rbekn = sourceResult.rbekn;
                builder.rbexb.rbeko = sourceResult.rbeko;
                builder.rbexb.rbekl = sourceResult.rbekl;
                builder.rbexb.rbekm = sourceResult.rbekm;
                builder.rbexb.rbekk = sourceResult.rbekk;
                if (0 <= builder.rbexb.rbeke)
                {
                    if (sourceResult.rbekd != null)
                    {
                        builder.rbexb.rbekd = sourceResult.rbekd.rbrem();
                    }

                    builder.rbexb.rbeke = sourceResult.rbeke;
                    rbhoj.rbhzq(builder.rbexb.rbeke, 1);
                }

                builder.rbexb.rbekj = sourceResult.rbekj;

                builder.rbexb.rbekb = sourceResult.rbekb;
                builder.rbexb.rbekc = sourceResult.rbekc;

                disposeSource = true;
            }
        }
        // Both general cases end here: indices, texture coordinates, positions and normals are
        // stored by reference, so later changes the caller makes to those arrays show in the mesh.
        builder.rbexb.rbekz = builder.rbexc;
        builder.rbexb.rbekw = textureCoordinates;
        builder.rbexb.rbekx = builder.rbewd;
        builder.rbexb.rbeky = normals;


        builder.rbexb.rbiaf = true;
        builder.rbexb.rbiag = true;



        // rbeis and rbeit are always 1 on this path; rbeiu is 0 when rbhay is 0 and 1 otherwise.
        builder.rbexb.rbeis = 1;
        builder.rbexb.rbeit = 1;

        if (builder.rbexd.rbhay == 0)
        {
            builder.rbexb.rbeiu = 0;
        }
        else
        {
            builder.rbexb.rbeiu = 1;

            // When rbhay is not 0 and no indices were given, rbesi is called with a color built by
            // ColorRD.FromArgb from the style's color1.
            if (builder.rbexb.rbekz == null)
            {

                this.rbesi(builder.rbexb, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(builder.rbexd.color1));
            }
        }

        result = builder.rbexb;

        // x is disposed only after its data has been copied; when x itself became the result,
        // disposeSource stays false.
        if (disposeSource)
        {
            (x as tavsp).Dispose();
        }

        // positions passed the emptiness check above, so rbekx is non-null and this is true on
        // every path that reaches it.
        builder.rbexb.rbela = (builder.rbexb.rbekx != null);
    }

    /// <summary>
    /// Creates a box centered at moveTo. All surfaces are same color.
    /// </summary>
    public override tawbn rbqzc(float width, float height, float length, Vector3 moveTo, ElvaRo.RenderingDefinitions.ColorRD color)
    {
        // Thirty-six vertices, six per face in the order near (Z - length/2), far (Z + length/2),
        // left, right, bottom, top, all sharing one color converted once by rbhbh.
        tavsq result = new tavsq(this);
        result.rbekj = tavvy.rbelq;
        int vertexCount = 12 * 3;

        tavth[] vertices = new tavth[vertexCount];
        int colorValue = color.rbhbh();
        for (int ihg = 0; ihg < vertexCount; ihg++)
        {
            vertices[ihg].Color = colorValue;
        }

        // Near means smaller Z, bottom smaller Y, left smaller X. For width = 2 at moveTo.X = 5, X
        // runs from 4 to 6.
        Vector3 nearBottomLeft = new Vector3(moveTo.X - width / 2, moveTo.Y - height / 2, moveTo.Z - length / 2);
        Vector3 nearBottomRight = new Vector3(moveTo.X + width / 2, moveTo.Y - height / 2, moveTo.Z - length / 2);
        Vector3 nearTopRight = new Vector3(moveTo.X + width / 2, moveTo.Y + height / 2, moveTo.Z - length / 2);
        Vector3 nearTopLeft = new Vector3(moveTo.X - width / 2, moveTo.Y + height / 2, moveTo.Z - length / 2);
        Vector3 farBottomLeft = new Vector3(moveTo.X - width / 2, moveTo.Y - height / 2, moveTo.Z + length / 2);
        Vector3 farBottomRight = new Vector3(moveTo.X + width / 2, moveTo.Y - height / 2, moveTo.Z + length / 2);
        Vector3 farTopRight = new Vector3(moveTo.X + width / 2, moveTo.Y + height / 2, moveTo.Z + length / 2);
        Vector3 farTopLeft = new Vector3(moveTo.X - width / 2, moveTo.Y + height / 2, moveTo.Z + length / 2);

        int index = 0;
        // Each run of six writes is two triangles of one face; the post-increment leaves index at
        // 36 after the last write, matching vertexCount.
        vertices[index++].rbejm = nearBottomLeft;
        vertices[index++].rbejm = nearTopLeft;
        vertices[index++].rbejm = nearBottomRight;
        vertices[index++].rbejm = nearTopLeft;
        vertices[index++].rbejm = nearTopRight;
        vertices[index++].rbejm = nearBottomRight;
        vertices[index++].rbejm = farBottomRight;
        vertices[index++].rbejm = farTopRight;
        vertices[index++].rbejm = farBottomLeft;
        vertices[index++].rbejm = farTopRight;
        vertices[index++].rbejm = farTopLeft;
        vertices[index++].rbejm = farBottomLeft;
        vertices[index++].rbejm = farBottomLeft;
        vertices[index++].rbejm = farTopLeft;
        vertices[index++].rbejm = nearBottomLeft;
        vertices[index++].rbejm = farTopLeft;
        vertices[index++].rbejm = nearTopLeft;
        vertices[index++].rbejm = nearBottomLeft;
        vertices[index++].rbejm = nearTopRight;
        vertices[index++].rbejm = farTopRight;
        vertices[index++].rbejm = farBottomRight;
        vertices[index++].rbejm = farBottomRight;
        vertices[index++].rbejm = nearBottomRight;
        vertices[index++].rbejm = nearTopRight;
        vertices[index++].rbejm = nearBottomLeft;
        vertices[index++].rbejm = farBottomRight;
        vertices[index++].rbejm = farBottomLeft;
        vertices[index++].rbejm = farBottomRight;
        vertices[index++].rbejm = nearBottomLeft;
        vertices[index++].rbejm = nearBottomRight;
        vertices[index++].rbejm = nearTopLeft;
        vertices[index++].rbejm = farTopLeft;
        vertices[index++].rbejm = nearTopRight;
        vertices[index++].rbejm = farTopLeft;
        vertices[index++].rbejm = farTopRight;
        vertices[index++].rbejm = nearTopRight;

        rbetz(vertices, true);

        result.rbekk = vertices;

        return result;
    }


    /// <summary>
    /// Creates a cylinder with rounded top and bottom edges.
    /// </summary>
    public override tawbn rbqzd(float xWidth, float yWidth, float zWidth, int segmentCount, int roundingSteps, Vector3 moveTo, ElvaRo.RenderingDefinitions.ColorRD color)
    {
        // Builds a profile in the XY plane at Z = 0, from the axis out to the rim and around two
        // rounded edges, then rotates it around Y in segmentCount steps and joins each pair of
        // neighbouring profiles with triangles. Y values are absolute; moveTo.X and moveTo.Z are
        // added to every vertex after rotation.
        int c = color.rbhbh();
        // zWidth is the rounding radius; it is clamped to at most xWidth here and to at most half
        // the height below. For xWidth = 3, yWidth = 2 and zWidth = 5 it becomes 3, then 1.
        if (xWidth < zWidth)
        {
            zWidth = xWidth;
        }
        if (roundingSteps < 1)
        {
            roundingSteps = 1;
        }

        // e is the smaller Y and f the larger; moveYTop sits zWidth above e and moveYBottom zWidth
        // below f, and the two arcs are centered on them.
        float e = moveTo.Y - yWidth / 2;
        float f = moveTo.Y + yWidth / 2;

        if ((f - e) / 2 < zWidth)
        {
            zWidth = (f - e) / 2;
        }

        float moveYTop = ((float)(e + zWidth));
        float moveYBottom = ((float)(f - zWidth));
        float moveX = moveTo.X;
        float moveZ = moveTo.Z;

        // stepRadian divides a full turn by segmentCount; stepDeltaCutConeRadian divides a quarter
        // turn by roundingSteps.
        double stepRadian = 3.141592653589793 / ((double)(segmentCount)) * 2;
        double stepDeltaCutConeRadian = 3.141592653589793 / ((double)(roundingSteps)) / 2;

        // Layout: index 0 is the axis point at e, then roundingSteps + 1 points of the first arc,
        // roundingSteps + 1 of the second, and the axis point at f last. For roundingSteps = 2 the
        // length is 8: [0], [1..3], [4..6], [7].
        Vector3[] vertexGemLevelCoordinates = new Vector3[1 + (roundingSteps + 1) * 2 + 1];

        vertexGemLevelCoordinates[0] = new Vector3(0, e, 0);
        vertexGemLevelCoordinates[-1 + vertexGemLevelCoordinates.Length] = new Vector3(0, f, 0);

        float pointX = 0;
        float pointY = 0;
        int coordinateIndex = 1;
        double angle = 4.71238898038469;

        // Each point lies zWidth from (xWidth - zWidth, moveYTop). The last step forces angle 0,
        // which pins that point exactly at (xWidth, moveYTop) instead of relying on the
        // accumulated sum.
        for (int step = 0; step < roundingSteps + 1; step++)
        {
            if (step == roundingSteps)
            {
                angle = 0;
            }
            pointX = ((float)(xWidth - zWidth + (float)(Math.Cos(angle) * zWidth)));
            pointY = ((float)(moveYTop + (float)(Math.Sin(angle) * zWidth)));

            vertexGemLevelCoordinates[coordinateIndex++] = new Vector3(pointX, pointY, 0);

            angle += stepDeltaCutConeRadian;
        }
        angle = 0;
        // Second arc around (xWidth - zWidth, moveYBottom), starting at angle 0, that is at
        // (xWidth, moveYBottom), with its last angle forced to PI_Per2Double.
        for (int step = 0; step < roundingSteps + 1; step++)
        {
            if (step == roundingSteps)
            {
                angle = PI_Per2Double;
            }


            pointX = ((float)(xWidth - zWidth + (float)(Math.Cos(angle) * zWidth)));
            pointY = ((float)(moveYBottom + (float)(Math.Sin(angle) * zWidth)));

            vertexGemLevelCoordinates[coordinateIndex++] = new Vector3(pointX, pointY, 0);

            angle += stepDeltaCutConeRadian;
        }

        Vector3[] mainGemLevelCoordinates = null;
        SharpDX.Matrix rotateMatrix;

        // RotationY(0) is the identity, so previousGemLevelCoordinates starts as a copy of the
        // profile.
        double rotateAngle = 0;
        rotateMatrix = SharpDX.Matrix.RotationY(((float)(rotateAngle)));
        Vector3[] previousGemLevelCoordinates = new Vector3[vertexGemLevelCoordinates.Length];
        Vector3.TransformCoordinate(vertexGemLevelCoordinates, ref rotateMatrix, previousGemLevelCoordinates);

        // Per segment: 3 vertices at e, 6 per level on the first arc, 6 for the straight side, 6
        // per level on the second arc and 3 at f, i.e. 12 * roundingSteps + 12. For segmentCount =
        // 8 and roundingSteps = 2 that is 288.
        tavth[] vertices = new tavth[segmentCount * (roundingSteps * 2 * 6 + 6 + 6)];
        int k = 0;
        for (int q = 0; q < segmentCount; q++)
        {
            // main is the profile one step beyond previous; main is allocated anew each segment,
            // so handing it over as previous at the loop end needs no copy.
            rotateMatrix = SharpDX.Matrix.RotationY(((float)(rotateAngle + stepRadian)));
            mainGemLevelCoordinates = new Vector3[vertexGemLevelCoordinates.Length];
            Vector3.TransformCoordinate(vertexGemLevelCoordinates, ref rotateMatrix, mainGemLevelCoordinates);

            // Fan triangle joining the axis point at e with profile index 1 on both columns.
            vertices[k++] = new tavth(previousGemLevelCoordinates[0].X + moveX, previousGemLevelCoordinates[0].Y, previousGemLevelCoordinates[0].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(mainGemLevelCoordinates[1].X + moveX, mainGemLevelCoordinates[1].Y, mainGemLevelCoordinates[1].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(previousGemLevelCoordinates[1].X + moveX, previousGemLevelCoordinates[1].Y, previousGemLevelCoordinates[1].Z + moveZ, 0, 0, 0, c);

            int jk = 0;
            // Quads between profile indices jk and jk + 1 along the first arc, jk from 1 to
            // roundingSteps, each as two triangles.
            for (int level = 0; level < roundingSteps; level++)
            {
                jk = level + 1;
                vertices[k++] = new tavth(previousGemLevelCoordinates[jk].X + moveX, previousGemLevelCoordinates[jk].Y, previousGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(mainGemLevelCoordinates[jk].X + moveX, mainGemLevelCoordinates[jk].Y, mainGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(previousGemLevelCoordinates[jk + 1].X + moveX, previousGemLevelCoordinates[jk + 1].Y, previousGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(previousGemLevelCoordinates[jk + 1].X + moveX, previousGemLevelCoordinates[jk + 1].Y, previousGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(mainGemLevelCoordinates[jk].X + moveX, mainGemLevelCoordinates[jk].Y, mainGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(mainGemLevelCoordinates[jk + 1].X + moveX, mainGemLevelCoordinates[jk + 1].Y, mainGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
            }
            // jk becomes roundingSteps + 1, the last point of the first arc; its quad to jk + 1,
            // the first point of the second arc, forms the straight side.
            jk++;

            vertices[k++] = new tavth(previousGemLevelCoordinates[jk].X + moveX, previousGemLevelCoordinates[jk].Y, previousGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(mainGemLevelCoordinates[jk].X + moveX, mainGemLevelCoordinates[jk].Y, mainGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(previousGemLevelCoordinates[jk + 1].X + moveX, previousGemLevelCoordinates[jk + 1].Y, previousGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(previousGemLevelCoordinates[jk + 1].X + moveX, previousGemLevelCoordinates[jk + 1].Y, previousGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(mainGemLevelCoordinates[jk].X + moveX, mainGemLevelCoordinates[jk].Y, mainGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(mainGemLevelCoordinates[jk + 1].X + moveX, mainGemLevelCoordinates[jk + 1].Y, mainGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
            // Quads along the second arc, jk from roundingSteps + 2 to 2 * roundingSteps + 1.
            for (int level = 0; level < roundingSteps; level++)
            {
                jk++;
                vertices[k++] = new tavth(previousGemLevelCoordinates[jk].X + moveX, previousGemLevelCoordinates[jk].Y, previousGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(mainGemLevelCoordinates[jk].X + moveX, mainGemLevelCoordinates[jk].Y, mainGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(previousGemLevelCoordinates[jk + 1].X + moveX, previousGemLevelCoordinates[jk + 1].Y, previousGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(previousGemLevelCoordinates[jk + 1].X + moveX, previousGemLevelCoordinates[jk + 1].Y, previousGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(mainGemLevelCoordinates[jk].X + moveX, mainGemLevelCoordinates[jk].Y, mainGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
                vertices[k++] = new tavth(mainGemLevelCoordinates[jk + 1].X + moveX, mainGemLevelCoordinates[jk + 1].Y, mainGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
            }
            // jk becomes 2 * roundingSteps + 2, the last arc point, and jk + 1 is the axis point
            // at f, closing the segment with one fan triangle.
            jk++;
            vertices[k++] = new tavth(previousGemLevelCoordinates[jk + 1].X + moveX, previousGemLevelCoordinates[jk + 1].Y, previousGemLevelCoordinates[jk + 1].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(previousGemLevelCoordinates[jk].X + moveX, previousGemLevelCoordinates[jk].Y, previousGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
            vertices[k++] = new tavth(mainGemLevelCoordinates[jk].X + moveX, mainGemLevelCoordinates[jk].Y, mainGemLevelCoordinates[jk].Z + moveZ, 0, 0, 0, c);
            previousGemLevelCoordinates = mainGemLevelCoordinates;

            // The angle accumulates, so segment q spans q * stepRadian to (q + 1) * stepRadian.
            rotateAngle += stepRadian;
        }

        tavsq result = new tavsq
        (this)
        {
            rbekj = tavvy.rbelq,
            rbekk = vertices
        };
        rbetz(result.rbekk, true);

        return result;
    }


    /// <summary>
    /// Creates a closed cylinder centered at moveTo.
    /// </summary>
    public override tawbn rbqze(float cylinderWidth, float cylinderHeight, int cylinderLineCount, Vector3 moveTo, ElvaRo.RenderingDefinitions.ColorRD color)
    {
        // Per-line work runs in builder.rbexm for line indices 0 to cylinderLineCount - 1; every
        // builder field is set before Parallel.For starts.
        xtxwu builder = new xtxwu();
        builder.rbexf = cylinderLineCount;
        builder.rbexh = cylinderWidth;
        builder.rbewg = color.rbhbh();
        // The Y range is centered on moveTo.Y: for moveTo.Y = 10 and cylinderHeight = 4, rbexk = 8
        // and rbexl = 12.
        builder.rbexk = moveTo.Y - cylinderHeight / 2F;
        builder.rbexl = moveTo.Y + cylinderHeight / 2F;
        builder.rbexg = moveTo.X;
        builder.rbexi = moveTo.Z;
        // A full turn divided by the line count, e.g. 2π/16 for 16 lines.
        builder.rbexe = 3.141592653589793 / ((double)(builder.rbexf)) * 2;

        // Twelve vertices per line; 16 lines give 192.
        int n = builder.rbexf * 4 * 3;
        builder.rbexj = new tavth[n];

        System.Threading.Tasks.Parallel.For(0, builder.rbexf, tavrp.rbegm, builder.rbexm);

        tavsq result = new tavsq(this);
        result.rbekj = tavvy.rbelq;
        result.rbekk = builder.rbexj;
        rbetz(result.rbekk, true);

        return result;
    }

    /// <summary>
    /// Creates an open tube, transformed with the given matrix.
    /// </summary>
    public override tawbn rbqzf(float cylinderWidth, float cylinderHeight, int cylinderLineCount, SharpDX.Matrix transform, ElvaRo.RenderingDefinitions.ColorRD color)
    {
        // Builds the tube around the origin with the same builder fields as the closed cylinder,
        // then moves every vertex through transform.
        xtxwv builder = new xtxwv();
        builder.rbexf = cylinderLineCount;
        builder.rbexh = cylinderWidth;

        Vector3 moveTo = new Vector3(0, 0, 0);
        builder.rbewg = color.rbhbh();
        builder.rbexk = moveTo.Y - cylinderHeight / 2F;
        builder.rbexl = moveTo.Y + cylinderHeight / 2F;
        builder.rbexg = moveTo.X;
        builder.rbexi = moveTo.Z;
        builder.rbexe = 3.141592653589793 / ((double)(builder.rbexf)) * 2;

        // Six vertices per line; 16 lines give 96.
        int n = builder.rbexf * 2 * 3;
        builder.rbexj = new tavth[n];
        System.Threading.Tasks.Parallel.For(0, builder.rbexf, tavrp.rbegm, builder.rbexn);

        // Vector3.TransformCoordinate applies the full matrix with the w divide, so translation,
        // rotation and scale in transform all take effect; rbetz runs only after this loop, on the
        // transformed positions.
        for (int nms = 0; nms < n; nms++)
        {
            Vector3 signalCoordinateTranformed;
            Vector3.TransformCoordinate(ref builder.rbexj[nms].rbejm, ref transform, out signalCoordinateTranformed);
            builder.rbexj[nms].rbejm.X = signalCoordinateTranformed.X;
            builder.rbexj[nms].rbejm.Y = signalCoordinateTranformed.Y;
            builder.rbexj[nms].rbejm.Z = signalCoordinateTranformed.Z;
        }

        tavsq result = new tavsq(this);
        result.rbekj = tavvy.rbelq;
        result.rbekk = builder.rbexj;
        rbetz(result.rbekk, true);

        return result;
    }

    /// <summary>
    /// Creates an open tube centered at moveTo.
    /// </summary>
    public override tawbn rbqzf(float width, float height, int count, Vector3 moveTo, ElvaRo.RenderingDefinitions.ColorRD color, bool reversed)
    {
        // Same six-per-line layout as the matrix overload, but placed directly around moveTo with
        // no transform step; reversed reaches the builder as rbexo before Parallel.For runs
        // builder.rbexn.
        xtxww builder = new xtxww();
        builder.rbexf = count;
        builder.rbexh = width;
        builder.rbexo = reversed;
        builder.rbewg = color.rbhbh();
        builder.rbexk = moveTo.Y - height / 2F;
        builder.rbexl = moveTo.Y + height / 2F;
        builder.rbexg = moveTo.X;
        builder.rbexi = moveTo.Z;
        builder.rbexe = 3.141592653589793 / ((double)(builder.rbexf)) * 2;

        int n = builder.rbexf * 2 * 3;
        builder.rbexj = new tavth[n];
        System.Threading.Tasks.Parallel.For(0, builder.rbexf, tavrp.rbegm, builder.rbexn);

        tavsq result = new tavsq(this);
        result.rbekj = tavvy.rbelq;
        result.rbekk = builder.rbexj;
        rbetz(result.rbekk, true);

        return result;
    }
}
