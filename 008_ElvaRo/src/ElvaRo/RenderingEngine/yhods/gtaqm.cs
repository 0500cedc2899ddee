/*
 * Builds triangle-list vertex data for two shapes and wraps each in a new gtaqf result tied to
 * this engine. xwzgm turns every input point into a flat, rotated rectangle centered on that
 * point. In one path the rectangle is two triangles, and the drawing mode picks each corner's
 * color. In the other it is a four-triangle fan whose center takes the point's color and whose
 * corners take the background color. xwzgn sweeps a cross-section with two rounded outer corners
 * around the Y axis between two angles, closes both ends with flat caps, and returns three
 * reference points through out parameters.
 */
using System;

namespace ElvaRo.RenderingEngine.yhods
{
    partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
    {
        public override gtanv xwzgm(
            RenderingDefinitions.PointFloat[] points,
            float sizeX,
            float sizeY,
            float sizeZ,
            float rotationDeg,
            gtarw allgoup,
            gtarv qstyle,
            gtars drawmode,
            RenderingDefinitions.ColorRD drwingmodeclr,
            RenderingDefinitions.ColorRD bckg,
            RenderingDefinitions.ColorRD borderColor,
            RenderingDefinitions.ColorRD contentColor,
            int[] OuterColorConfigs)
        {
            // Each point is colored from the OuterColorConfigs entry at the same index, so that
            // array must be at least as long as points.
            int pclen = points.Length;
            int m_numversper = 4;

            // Half sizes are used because the template corners sit at ±1: sizeX = 10 and sizeY = 4
            // give corners at (±5, ±2) before rotation. Z is scaled to zero, so the shape stays
            // flat.
            var sc = SharpDX.Matrix.Scaling(sizeX / 2, sizeY / 2, 0f);
            // Converts degrees to radians with the sign flipped, so rotationDeg = 90 gives a
            // rotation of -π/2 about Z.
            var rots = SharpDX.Matrix.RotationZ(-rotationDeg * (float)Math.PI / 180f);

            // Corner template of a 2×2 square in the order (1,-1), (1,1), (-1,1), (-1,-1); corner
            // numbers 0–3 below refer to this order.
            SharpDX.Vector2[] versarray = new SharpDX.Vector2[m_numversper];
            versarray[0].X = 1f;
            versarray[0].Y = -1f;
            versarray[1].X = 1f;
            versarray[1].Y = 1f;
            versarray[2].X = -1f;
            versarray[2].Y = 1f;
            versarray[3].X = -1f;
            versarray[3].Y = -1f;

            for (int ii = 0; ii < m_numversper; ii++)
            {
                // With SharpDX's row-vector matrices, sc * rots scales first and then rotates, so
                // the rectangle keeps its proportions when turned. These offsets are computed once
                // and added to every point.
                versarray[ii] = SharpDX.Vector2.TransformCoordinate(versarray[ii], sc * rots);
            }

            // quadever ends up as the total vertex count. gllines comes from ceihz, and its
            // array_taken flag is passed on to the result as apfmi.
            int quadever = 0;
            gtanh[] gllines = null;
            bool array_taken = false;

            // Two-triangle path with 6 vertices per point, taken for style dskvv, for the default
            // style, or when the drawing color equals the background.
            if (qstyle == (gtarv.dskvv) || qstyle == default(gtarv) || drwingmodeclr == bckg)
            {
                // Offsets for the first triangle (corners 3, 0, 2) and, below, the second (corners
                // 0, 1, 2); the two triangles share the edge from corner 0 to corner 2.
                float quad0_to_2_x = versarray[3].X;
                float quad0_to_1_x = versarray[0].X;
                float quad2_to_3_x = versarray[2].X;
                float quad0_to_2_y = versarray[3].Y;
                float quad0_to_1_y = versarray[0].Y;
                float quad2_to_3_y = versarray[2].Y;

                float quad0_to_1_x2 = versarray[0].X;
                float quad1_to_2_x = versarray[1].X;
                float quad0_to_2_x2 = versarray[2].X;
                float quad0_to_1_y2 = versarray[0].Y;
                float quad1_to_2_y = versarray[1].Y;
                float quad0_to_2_y2 = versarray[2].Y;

                int triver = 2;     // triangles for one quad
                int numtri = 3;     // vertices for one triangle
                // Three points give 3 × 2 × 3 = 18 vertices, the exact size the loop below fills.
                quadever = points.Length * triver * numtri;

                gllines = ceihz(null, quadever, out array_taken);

                int i = 0;
                int ypind = 0;
                // twyarkind is each rectangle's second color. It starts as the background color
                // and changes only if the test below replaces it.
                int twyarkind = bckg.ivhfw();
                for (int po = 0; po < pclen; po++)
                {
                    ypind = OuterColorConfigs[po];
                    // Because && binds tighter than ||, this reads (dskvv and default mode) or
                    // default style. The test does not depend on the point, so either every
                    // rectangle uses its own color in both slots or none does.
                    if (qstyle == (gtarv.dskvv) && drawmode == default(gtars) || qstyle == default(gtarv))
                    {
                        twyarkind = ypind;
                    }

                    // Each corner gets one color: corner 3 gets cwr0, corner 0 gets cwr1, corner 2
                    // gets cwr0b and corner 1 gets cwr1b. Modes not matched below keep these
                    // defaults, which equal the bouhn/bouho case.
                    int cwr0 = ypind;
                    int cwr0b = twyarkind;
                    int cwr1 = ypind;
                    int cwr1b = twyarkind;

                    if (drawmode == (gtars.bouhn) || drawmode == (gtars.bouho))
                    {
                        // bouhn/bouho: the template's y = -1 edge (corners 3 and 0) takes the
                        // point color, and the y = +1 edge takes the second color.
                        cwr0 = ypind;
                        cwr0b = twyarkind;
                        cwr1 = ypind;
                        cwr1b = twyarkind;
                    }
                    else if (drawmode == (gtars.bouhl))
                    {
                        // bouhl reverses that: the y = -1 edge gets the second color and the y =
                        // +1 edge gets the point color.
                        cwr0 = twyarkind;
                        cwr0b = ypind;
                        cwr1 = twyarkind;
                        cwr1b = ypind;
                    }
                    else if (drawmode == (gtars.bouhm))
                    {
                        // bouhm splits by x instead: the x = +1 corners (0 and 1) take the point
                        // color and the x = -1 corners take the second color.
                        cwr0b = twyarkind;
                        cwr1b = ypind;
                        cwr0 = twyarkind;
                        cwr1 = ypind;
                    }
                    else if (drawmode == (gtars.bouhk) || drawmode == (gtars.bouhp))
                    {
                        // bouhk/bouhp: the x = -1 corners (3 and 2) take the point color and the x
                        // = +1 corners take the second color.
                        cwr0 = ypind;
                        cwr1 = twyarkind;
                        cwr0b = ypind;
                        cwr1b = twyarkind;
                    }

                    // dvaep and dvaeq receive the position and dvaer the packed color. i advances
                    // by exactly 6 per point, matching the allocation.
                    gllines[i].dvaep = points[po].X + quad0_to_2_x;
                    gllines[i].dvaeq = points[po].Y + quad0_to_2_y;
                    gllines[i].dvaer = cwr0;
                    i++;

                    gllines[i].dvaep = points[po].X + quad0_to_1_x;
                    gllines[i].dvaeq = points[po].Y + quad0_to_1_y;
                    gllines[i].dvaer = cwr1;
                    i++;

                    gllines[i].dvaep = points[po].X + quad2_to_3_x;
                    gllines[i].dvaeq = points[po].Y + quad2_to_3_y;
                    gllines[i].dvaer = cwr0b;
                    i++;

                    // The second triangle repeats corners 0 and 2 with the same colors as the
                    // first, so the shared edge matches on both sides.
                    gllines[i].dvaep = points[po].X + quad0_to_1_x2;
                    gllines[i].dvaeq = points[po].Y + quad0_to_1_y2;
                    gllines[i].dvaer = cwr1;
                    i++;

                    gllines[i].dvaep = points[po].X + quad1_to_2_x;
                    gllines[i].dvaeq = points[po].Y + quad1_to_2_y;
                    gllines[i].dvaer = cwr1b;
                    i++;

                    gllines[i].dvaep = points[po].X + quad0_to_2_x2;
                    gllines[i].dvaeq = points[po].Y + quad0_to_2_y2;
                    gllines[i].dvaer = cwr0b;
                    i++;
                }

            }
            else
            {
                // Fan path with 12 vertices per point: four triangles share the center, which
                // takes the point color, while every outer corner takes the background color cr.
                // Two points give 2 × 4 × 3 = 24 vertices.
                int cr = bckg.ivhfw();
                quadever = pclen * m_numversper * 3;
                gllines = ceihz(null, quadever, out array_taken);
                int i = 0;
                for (int po = 0; po < pclen; po++)
                {
                    int ypind = OuterColorConfigs[po];
                    float x = points[po].X;
                    float y = points[po].Y;

                    for (int j = 0; j < m_numversper; j++)
                    {
                        gllines[i].dvaep = x;
                        gllines[i].dvaeq = y;
                        gllines[i].dvaer = ypind;
                        i++;

                        gllines[i].dvaep = x + versarray[j].X;
                        gllines[i].dvaeq = y + versarray[j].Y;
                        gllines[i].dvaer = cr;
                        i++;

                        // k is the next corner, wrapping from 3 back to 0 so the fourth triangle
                        // closes the fan.
                        int k = j + 1;
                        if (j == m_numversper - 1)
                            k = 0;

                        gllines[i].dvaep = x + versarray[k].X;
                        gllines[i].dvaeq = y + versarray[k].Y;
                        gllines[i].dvaer = cr;
                        i++;
                    }
                }
            }

            // The vertex count is stored in both apfmg and apflo; the topology is a plain triangle
            // list with no index data.
            gtaqf hk = new gtaqf(this);
            hk.apflr = (SharpDX.Direct3D.PrimitiveTopology.TriangleList);
            hk.apfmm = gllines;
            hk.apfmi = array_taken;
            hk.apfmg = quadever;
            hk.apflo = quadever;
            hk.apflp = 12;
            hk.apfmj = gtaqf.okowx.yffdo;
            return hk;
        }

        //---------------------------------------------------
        // Slice
        //---------------------------------------------------
        public override gtanv xwzgn(float radius, float donut_width, float cornerRadius, int Div2, int Div1, double m_ang_from, double m_ang_to, SharpDX.Vector3 cent, RenderingDefinitions.ColorRD drawclr, out SharpDX.Vector3 cntd, out SharpDX.Vector3 s1, out SharpDX.Vector3 e1)
        {
            // The whole slice uses one color: col is passed by ref to every vertex.
            int col = drawclr.ivhfw();
            // cornerRadius is capped at half of donut_width so the two rounded corners cannot
            // overlap, and the check on f0 and f1 enforces the same bound. For example,
            // donut_width = 4 and cornerRadius = 10 gives 4 < 5, so cornerRadius becomes 2. Div1
            // is raised to at least 1 so each arc has a segment.
            if (donut_width < cornerRadius / 2)
                cornerRadius = donut_width / 2;
            if (Div1 < 1)
                Div1 = 1;

            // f0 and f1 bound the cross-section in Y, and f2 and f3 are the Y values of the two
            // arc centers, cornerRadius inside them.
            float f0 = (cent.Y - donut_width / 2);
            float f1 = (cent.Y + donut_width / 2);
            if ((f1 - f0) / 2 < cornerRadius)
                cornerRadius = (f1 - f0) / 2;

            float f2 = (float)(f0 + cornerRadius);
            float f3 = (float)(f1 - cornerRadius);
            float px0 = cent.X;
            float pz0 = cent.Z;

            // delta splits a quarter circle into Div1 steps, so Div1 = 2 gives π/4 per step.
            double delta = Math.PI / Div1 / 2;

            // arc_top holds the outer profile: Div1 + 1 points for the corner nearer f0, then Div1
            // + 1 for the corner nearer f1. Div1 = 2 gives 6 points, at indices 0–2 and 3–5.
            SharpDX.Vector3[] arc_top = new SharpDX.Vector3[(Div1 + 1) * 2];
            float px = 0, py = 0;

            int ind1 = 0;
            // The profile's inner edge runs between really_top_left and really_bottom_left at x =
            // cent.X. The arc centers are inner_top_right and iter_bottom_right at x = cent.X +
            // radius - cornerRadius.
            var really_top_left = new SharpDX.Vector3(cent.X, f0, pz0);
            var inner_top_right = new SharpDX.Vector3(cent.X + radius - cornerRadius, f2, pz0);

            // The first arc starts at three times PI_Per2Double and steps by delta. Its last point
            // is pinned to angle 0, so cos is exactly 1 and it lands on x = cent.X + radius with
            // no accumulated rounding.
            double angle = PI_Per2Double * 3;

            for (int i = 0; i < Div1 + 1; i++)
            {
                if (i == Div1)
                    angle = 0;
                px = cent.X + radius - cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
                py = f2 + (float)(Math.Sin(angle) * cornerRadius);
                arc_top[ind1++] = new SharpDX.Vector3(px, py, pz0);
                angle += delta;
            }

            f2 = (float)(f0 + cornerRadius);
            f3 = (float)(f1 - cornerRadius);

            SharpDX.Vector3 iter_bottom_right = new SharpDX.Vector3(cent.X + radius - cornerRadius, f3, pz0);
            // The second arc, centered at f3, starts at angle 0 and its last point is pinned to
            // PI_Per2Double in the same way.
            angle = 0;

            for (int i = 0; i < Div1 + 1; i++)
            {
                if (i == Div1)
                    angle = PI_Per2Double;
                px = cent.X + radius - cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
                py = f3 + (float)(Math.Sin(angle) * cornerRadius);
                arc_top[ind1++] = new SharpDX.Vector3(px, py, pz0);
                angle += delta;
            }

            var really_bottom_left = new SharpDX.Vector3(cent.X, f1, pz0);

            double ang1 = m_ang_from;
            // rm turns the profile to m_ang_from about the Y axis. arc0 is the profile there, and
            // arr1_movd holds the two arc centers the start cap fans from.
            var rm = SharpDX.Matrix.RotationY((float)ang1);

            SharpDX.Vector3[] arc0 = new SharpDX.Vector3[arc_top.Length];
            SharpDX.Vector3[] arc0_movd = new SharpDX.Vector3[arc_top.Length];
            SharpDX.Vector3.TransformCoordinate(arc_top, ref rm, arc0);

            SharpDX.Vector3[] arr1 = new SharpDX.Vector3[] { inner_top_right, iter_bottom_right };
            SharpDX.Vector3[] arr1_movd = new SharpDX.Vector3[arr1.Length];

            SharpDX.Vector3.TransformCoordinate(arr1, ref rm, arr1_movd);

            // Only the arc centers are turned to m_ang_to here. The end profile itself is what
            // arc0 holds after the segment loop.
            var rm2 = SharpDX.Matrix.RotationY((float)m_ang_to);
            SharpDX.Vector3[] arc0_at_end = new SharpDX.Vector3[arr1.Length];
            SharpDX.Vector3.TransformCoordinate(arr1, ref rm2, arc0_at_end);

            // s1 and e1 are the mid-radius, mid-height point turned PI_Per2Double before
            // m_ang_from and after m_ang_to. cntd is half the arc-center x at mid-height, turned
            // to the middle angle.
            var rmfromrad = SharpDX.Matrix.RotationY((float)(m_ang_from - PI_Per2Double));
            var p0 = new SharpDX.Vector3(cent.X + radius / 2f, (f1 + f0) / 2, 0f);
            SharpDX.Vector3.TransformCoordinate(ref p0, ref rmfromrad, out s1);
            var rmend = SharpDX.Matrix.RotationY((float)(m_ang_to + PI_Per2Double));
            SharpDX.Vector3.TransformCoordinate(ref p0, ref rmend, out e1);

            var rmcnt = SharpDX.Matrix.RotationY((float)(m_ang_from + m_ang_to) / 2f);
            cntd = new SharpDX.Vector3(inner_top_right.X / 2f, (f0 + f1) / 2, 0f);
            SharpDX.Vector3.TransformCoordinate(ref cntd, ref rmcnt, out cntd);

            // Each cap needs 2·Div1 arc triangles plus 4, and each of the Div2 segments needs 4
            // triangles plus 2 per arc step on each corner. Div1 = 2 and Div2 = 3 give 2 × (12 +
            // 12) + 3 × (12 + 24) = 156. The writes below must match this count exactly, or one of
            // them throws IndexOutOfRangeException.
            int allvert = 2 * (Div1 * 2 * 3 + 4 * 3) + Div2 * (4 * 3 + Div1 * 2 * 6);
            gtamz[] slice_v = new gtamz[allvert];
            int vi = 0;
            int ifl = 0;

            // Start cap
            for (int i = 0; i < Div1; i++)
            {
                // Fans from the first arc center over arc0[0..Div1], one triangle per step.
                slice_v[vi++] = new gtamz(arr1_movd[0].X + px0, arr1_movd[0].Y, arr1_movd[0].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);
                ifl++;
            }

            // Skips the pair Div1/Div1+1, which joins the two arcs and is filled separately below.
            ifl++;

            for (int i = 0; i < Div1; i++)
            {
                // Fans from the second arc center over arc0[Div1+1 .. 2·Div1+1].
                slice_v[vi++] = new gtamz(arr1_movd[1].X + px0, arr1_movd[1].Y, arr1_movd[1].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);
                ifl++;
            }

            // Two triangles fill the strip between the two arc centers and the profile points
            // arc0[Div1] and arc0[Div1+1].
            slice_v[vi++] = new gtamz(arr1_movd[0].X + px0, arr1_movd[0].Y, arr1_movd[0].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[Div1].X + px0, arc0[Div1].Y, arc0[Div1].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arr1_movd[1].X + px0, arr1_movd[1].Y, arr1_movd[1].Z + pz0, ref col);

            slice_v[vi++] = new gtamz(arr1_movd[1].X + px0, arr1_movd[1].Y, arr1_movd[1].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[Div1].X + px0, arc0[Div1].Y, arc0[Div1].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[Div1 + 1].X + px0, arc0[Div1 + 1].Y, arc0[Div1 + 1].Z + pz0, ref col);

            // Two triangles fill the inner part between the unrotated inner edge points and the
            // first and last profile points; ind1 - 1 is the last index.
            slice_v[vi++] = new gtamz(really_bottom_left.X + px0, really_bottom_left.Y, really_bottom_left.Z + pz0, ref col);
            slice_v[vi++] = new gtamz(really_top_left.X + px0, really_top_left.Y, really_top_left.Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[0].X + px0, arc0[0].Y, arc0[0].Z + pz0, ref col);

            slice_v[vi++] = new gtamz(really_bottom_left.X + px0, really_bottom_left.Y, really_bottom_left.Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[0].X + px0, arc0[0].Y, arc0[0].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[ind1 - 1].X + px0, arc0[ind1 - 1].Y, arc0[ind1 - 1].Z + pz0, ref col);

            // Each segment spans deg_delta: from 0 to π with Div2 = 4 gives π/4.
            double slice_deg = (m_ang_to - m_ang_from);
            double deg_delta = slice_deg / Div2;

            for (int out_inc = 0; out_inc < Div2; out_inc++)
            {
                // On the last segment ang1 is reset so that ang1 + deg_delta equals m_ang_to
                // exactly. This removes the float error built up by the repeated additions.
                if (out_inc == Div2 - 1)
                {
                    ang1 = m_ang_to - deg_delta;
                }
                rm = SharpDX.Matrix.RotationY((float)(ang1 + deg_delta));
                // arc0_movd receives the profile at the segment's far angle; arc0 already holds
                // the near one.
                SharpDX.Vector3.TransformCoordinate(arc_top, ref rm, arc0_movd);

                ifl = 0;       //first outer line

                // Triangle joining the inner point really_top_left to the first point of both
                // profiles.
                slice_v[vi++] = new gtamz(really_top_left.X + px0, really_top_left.Y, really_top_left.Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0_movd[ifl].X + px0, arc0_movd[ifl].Y, arc0_movd[ifl].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);

                // Quads, two triangles each, between matching points of the near and far profiles
                // along the first arc.
                for (int i = 0; i < Div1; i++)
                {
                    slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);
                    slice_v[vi++] = new gtamz(arc0_movd[ifl].X + px0, arc0_movd[ifl].Y, arc0_movd[ifl].Z + pz0, ref col);
                    slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);

                    slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);
                    slice_v[vi++] = new gtamz(arc0_movd[ifl].X + px0, arc0_movd[ifl].Y, arc0_movd[ifl].Z + pz0, ref col);
                    slice_v[vi++] = new gtamz(arc0_movd[ifl + 1].X + px0, arc0_movd[ifl + 1].Y, arc0_movd[ifl + 1].Z + pz0, ref col);
                    ifl++;
                }

                // Quad across the band joining profile indices Div1 and Div1 + 1.
                slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0_movd[ifl].X + px0, arc0_movd[ifl].Y, arc0_movd[ifl].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);

                slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0_movd[ifl].X + px0, arc0_movd[ifl].Y, arc0_movd[ifl].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0_movd[ifl + 1].X + px0, arc0_movd[ifl + 1].Y, arc0_movd[ifl + 1].Z + pz0, ref col);

                for (int i = 0; i < Div1; i++)
                {
                    // ifl is advanced first, so this loop covers pairs from Div1+1 up to 2·Div1+1
                    // along the second arc.
                    ifl++;

                    slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);
                    slice_v[vi++] = new gtamz(arc0_movd[ifl].X + px0, arc0_movd[ifl].Y, arc0_movd[ifl].Z + pz0, ref col);
                    slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);

                    slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);
                    slice_v[vi++] = new gtamz(arc0_movd[ifl].X + px0, arc0_movd[ifl].Y, arc0_movd[ifl].Z + pz0, ref col);
                    slice_v[vi++] = new gtamz(arc0_movd[ifl + 1].X + px0, arc0_movd[ifl + 1].Y, arc0_movd[ifl + 1].Z + pz0, ref col);
                }

                // ifl is now 2·Div1 + 1, the last profile point, used by the closing triangle to
                // really_bottom_left.
                ifl++;

                //----------------------//

                slice_v[vi++] = new gtamz(really_bottom_left.X + px0, really_bottom_left.Y, really_bottom_left.Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0_movd[ifl].X + px0, arc0_movd[ifl].Y, arc0_movd[ifl].Z + pz0, ref col);

                // Swaps the buffers: the far profile becomes the near one, and the old array is
                // overwritten as the next far target. After the last segment, arc0 holds the
                // profile at m_ang_to, which the end cap reads.
                SharpDX.Vector3[] t = arc0;
                arc0 = arc0_movd;
                arc0_movd = t;

                ang1 += deg_delta;
            }

            // End cap
            ifl = 0;
            // The end cap mirrors the start cap, with arc0_at_end as the fan centers. It lists
            // each triangle's last two vertices in reverse order, giving the opposite winding for
            // the opposite end.
            for (int i = 0; i < Div1; i++)
            {
                slice_v[vi++] = new gtamz(arc0_at_end[0].X + px0, arc0_at_end[0].Y, arc0_at_end[0].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);
                ifl++;
            }

            ifl++;

            for (int i = 0; i < Div1; i++)
            {
                slice_v[vi++] = new gtamz(arc0_at_end[1].X + px0, arc0_at_end[1].Y, arc0_at_end[1].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl + 1].X + px0, arc0[ifl + 1].Y, arc0[ifl + 1].Z + pz0, ref col);
                slice_v[vi++] = new gtamz(arc0[ifl].X + px0, arc0[ifl].Y, arc0[ifl].Z + pz0, ref col);
                ifl++;
            }

            // Same band and inner-part triangles as the start cap, each with reversed vertex
            // order.
            slice_v[vi++] = new gtamz(arc0_at_end[0].X + px0, arc0_at_end[0].Y, arc0_at_end[0].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0_at_end[1].X + px0, arc0_at_end[1].Y, arc0_at_end[1].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[Div1].X + px0, arc0[Div1].Y, arc0[Div1].Z + pz0, ref col);

            slice_v[vi++] = new gtamz(arc0_at_end[1].X + px0, arc0_at_end[1].Y, arc0_at_end[1].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[Div1 + 1].X + px0, arc0[Div1 + 1].Y, arc0[Div1 + 1].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[Div1].X + px0, arc0[Div1].Y, arc0[Div1].Z + pz0, ref col);

            slice_v[vi++] = new gtamz(really_bottom_left.X + px0, really_bottom_left.Y, really_bottom_left.Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[0].X + px0, arc0[0].Y, arc0[0].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(really_top_left.X + px0, really_top_left.Y, really_top_left.Z + pz0, ref col);

            slice_v[vi++] = new gtamz(really_bottom_left.X + px0, really_bottom_left.Y, really_bottom_left.Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[ind1 - 1].X + px0, arc0[ind1 - 1].Y, arc0[ind1 - 1].Z + pz0, ref col);
            slice_v[vi++] = new gtamz(arc0[0].X + px0, arc0[0].Y, arc0[0].Z + pz0, ref col);

            // The vertex count comes from the array length. ceihd is then given the finished
            // vertices with a flag that is true here, because the topology was just set to
            // TriangleList.
            gtaqf hk = new gtaqf(this);
            hk.apflr = (SharpDX.Direct3D.PrimitiveTopology.TriangleList);
            hk.apfmp = slice_v;
            hk.apflp = 28;
            hk.apfmj = gtaqf.okowx.yffdr;
            hk.apflo = slice_v.Length;
            ceihd<gtamz>(hk.apfmp, true, hk.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList);

            return hk;
        }

    }
}
