/*
 * Part of a Direct3D 11 rendering engine class, built on SharpDX. It covers three jobs: releasing
 * the engine's GPU objects and other fields, copying the current sampler's description, and
 * turning a polyline into a vertex array. All three work on fields of the same instance. rbgbj
 * releases things in a set order: render targets are unbound from the output merger before the
 * later fields go, and the device context is cleared and flushed before its own release. rbfoz is
 * released last of all.
 */
using System;
using SharpDX.Direct3D11;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

/// <summary>
/// Derives from RenderingEngineBase and uses its rbidw and cfPI_Per2 when building outlines. The
/// fields listed in rbgbj are the state shared by the methods below.
/// </summary>
internal class tavum : RenderingEngineBase, tavwt
{
    #region Dispose
    /// <summary>
    /// Each field is passed by reference to rbhzt, so that call can change the field itself.
    /// Unbinding the output merger and clearing the context are placed between groups of these
    /// calls, and the order matters there.
    /// </summary>
    private void rbgbj()
    {
        rbgck();

        // Blend state
        rbhzt(ref rbfxu);

        // The tavtt objects are disposed one by one. The eight fields after the loop are only set
        // to null, not passed to rbhzt. When the list is null or empty they are left as they are.
        if (rbfnt != null && 0 < rbfnt.Count)
        {
            foreach (tavtt obj in rbfnt)
            {
                obj.Dispose();
            }
            rbfti = null;
            rbftj = null;
            rbftm = null;
            rbftn = null;
            rbftk = null;
            rbftl = null;
            rbfto = null;
            rbftp = null;
        }

        // A negative rbfoe counts as nothing to release, so rbhoj.rbhzt is called only for zero or
        // above.
        if (rbfoe >= 0)
        {
            rbhoj.rbhzt(ref rbfoe);
        }

        rbfod = null;
        rbfwf = null;
        rbemq = null;
        rbfvj = null;
        rbhzt(ref rbfpy);
        // tavul.rbfni gets each field's value, not a reference, so each of these five fields is
        // set to null by hand right after the call.
        tavul.rbfni(rbfwd);
        rbfwd = null;
        tavul.rbfni(rbful);
        rbful = null;
        tavul.rbfni(rbfum);
        rbfum = null;
        tavul.rbfni(rbfun);
        rbfun = null;
        tavul.rbfni(rbfuo);
        rbfuo = null;
        tavul.rbfni(rbfup);
        rbfup = null;
        rbhzt(ref rbfwb);
        rbhzt(ref rbfwc);
        rbfox = default(tavry);
        rbhzt(ref rbfwe);
        rbhzt(ref rbfsf);
        rbhzt(ref rbfsh);
        rbhzt(ref rbfsi);
        rbhzt(ref rbfsj);
        rbhzt(ref rbfsk);
        rbhzt(ref rbfsl);
        rbhzt(ref rbfsm);
        rbhzt(ref rbfsg);
        rbhzt(ref rbfrp);
        rbhzt(ref rbfsc);
        rbhzt(ref rbfsd);
        rbhzt(ref rbfrq);
        rbhzt(ref rbfrr);
        rbhzt(ref rbfrs);
        rbhzt(ref rbfrt);
        rbhzt(ref rbfse);
        rbhzt(ref rbfra);
        rbhzt(ref rbfrb);
        rbhzt(ref rbfrd);
        rbhzt(ref rbfre);
        rbhzt(ref rbfrf);
        rbhzt(ref rbfrm);
        rbhzt(ref rbfrn);
        rbhzt(ref rbfro);
        rbhzt(ref rbfrg);
        rbhzt(ref rbfrj);
        rbhzt(ref rbfrk);
        rbhzt(ref rbfrl);
        rbhzt(ref rbfri);
        rbhzt(ref rbfrh);
        rbhzt(ref rbfrc);
        rbhzt(ref rbfqf);
        rbhzt(ref rbfru);
        rbhzt(ref rbfrv);
        rbhzt(ref rbfqe);
        rbhzt(ref rbfqm);
        rbhzt(ref rbfsa);
        rbhzt(ref rbfsb);
        rbhzt(ref rbfqn);
        rbhzt(ref rbfqo);
        rbhzt(ref rbfrx);
        rbhzt(ref rbfqg);
        rbhzt(ref rbfry);
        rbhzt(ref rbfqh);
        rbhzt(ref rbfrz);
        rbhzt(ref rbfqp);
        rbhzt(ref rbfco);
        rbhzt(ref rbfqk);
        rbhzt(ref rbfcp);
        rbhzt(ref rbfdb);
        rbhzt(ref rbfdc);
        rbhzt(ref rbfqi);
        rbhzt(ref rbfqj[0]);
        rbhzt(ref rbfqj[1]);
        rbhzt(ref rbfqj[2]);
        rbhzt(ref rbfdd);
        rbhzt(ref rbfde);
        rbhzt(ref rbfdf);
        rbhzt(ref rbfdg);
        rbhzt(ref rbfql);
        rbhzt(ref rbfdh);
        rbhzt(ref rbfdj);
        rbhzt(ref rbfqq);
        rbhzt(ref rbfqs);
        rbhzt(ref rbfqt);
        rbhzt(ref rbfqu);
        rbhzt(ref rbfqv);
        rbhzt(ref rbfqw);
        rbhzt(ref rbfqr);
        rbhzt(ref rbfqx);
        rbhzt(ref rbfqy);
        rbhzt(ref rbfsn);
        rbhzt(ref rbfqz);
        rbhzt(ref rbfcm);
        rbhzt(ref rbfcn);
        rbhzt(ref rbfco);
        rbhzt(ref rbfcp);
        rbhzt(ref rbfcq);
        rbhzt(ref rbfcs);
        rbhzt(ref rbfcr);
        rbhzt(ref rbfcl);
        rbhzt(ref rbfct);
        rbhzt(ref rbfqc);
        rbhzt(ref rbfqd);
        rbhzt(ref rbfcv);
        rbhzt(ref rbfcw);
        rbhzt(ref rbfcx);
        rbhzt(ref rbfda);
        rbhzt(ref rbfok);
        rbhzt(ref rbfol);
        rbhzt(ref rbfom);
        rbhzt(ref rbfon);
        rbhzt(ref rbfoq);
        rbhzt(ref rbfor);
        rbhzt(ref rbfos);
        rbhzt(ref rbfot);
        rbhzt(ref rbfso);
        rbhzt(ref rbftb);
        rbhzt(ref rbfsz);
        rbhzt(ref rbfta);
        rbhzt(ref rbfsw);
        rbhzt(ref rbfsx);
        rbhzt(ref rbfsy);
        rbhzt(ref rbfss);
        rbhzt(ref rbfst);
        rbhzt(ref rbfsu);
        rbhzt(ref rbfsv);
        rbhzt(ref rbfsr);
        rbhzt(ref rbfsp);
        rbhzt(ref rbfsq);
        rbhzt(ref rbftc);
        rbhzt(ref rbftd);
        rbhzt(ref rbfte);
        rbhzt(ref rbftf);

        if (rbfnz != null)
        {
            // Binding a null depth-stencil view and a null render-target view detaches the current
            // targets from the pipeline. This happens before the fields below are released.
            rbfnz.OutputMerger.SetRenderTargets((DepthStencilView)null, (RenderTargetView)null);
        }

        rbhzt(ref rbfoa);
        rbhzt(ref rbfoj);
        rbhzt(ref rbfem);

        rbhzt(ref rbfpd);
        rbhzt(ref rbfpf);
        rbhzt(ref rbfpe);
        rbhzt(ref rbfvm);
        rbhzt(ref rbfvp);
        rbhzt(ref rbfvs);
        rbhzt(ref rbfvn);
        rbhzt(ref rbfvq);
        rbhzt(ref rbfvt);
        rbhzt(ref rbfvo);
        rbhzt(ref rbfvr);
        rbhzt(ref rbfvu);
        rbhzt(ref rbfob);
        rbhzt(ref rbfoc);

        rbhzt(ref rbfpj);
        rbhzt(ref rbfph);
        rbhzt(ref rbfpi);
        rbhzt(ref rbfut);
        rbhzt(ref rbfpk);
        rbhzt(ref rbfpl);
        rbhzt(ref rbeqd);

        rbriq();
        rbfvc = null;
        rbfvj = null;
        rbfvh = null;
        rbfvg = null;
        rbfvf = null;
        rbhzt(ref rbfvk);
        rbhzt(ref rbfvl);
        // The parent window handle is only cleared here; nothing is released for it.
        this.m_parentHandle = IntPtr.Zero;

        rbhzt(ref rbfoo);
        rbhzt(ref rbftg);
        rbhzt(ref rbfoi);
        rbhzt(ref rbfth);
        rbhzt(ref rbfns);
        rbhzt(ref rbfwi);

        rbhzt(ref rbfpp);
        rbhzt(ref rbfus);
        rbhzt(ref rbfou);
        rbhzt(ref rbfov);
        rbhzt(ref rbfoh);

        // A context that is null or already disposed is skipped. Otherwise ClearState resets all
        // pipeline bindings and Flush submits queued commands, and only then is the context itself
        // released.
        if (rbfnz != null && !rbfnz.IsDisposed)
        {
            rbfnz.ClearState();
            rbfnz.Flush();
            rbhzt(ref rbfnz);
        }

        // If the first release throws, it is tried once more and a second failure is swallowed. In
        // every case rbfoz is set to null afterwards.
        try
        {
            rbhzt(ref rbfoz);
        }
        catch (Exception)
        {
            try
            {
                rbhzt(ref rbfoz);
            }
            catch
            {
            }
        }
        rbfoz = null;
    }
    #endregion

    #region GetDesc
    /// <summary>
    /// Copies the sampler description of rbfoj into the caller's struct one field at a time. If
    /// rbfoj is null, the target keeps whatever values the caller put in it.
    /// </summary>
    private void rbgbk(ref SamplerStateDescription target)
    {
        if (rbfoj != null)
        {
            var desc = rbfoj.Description;
            target.AddressU = desc.AddressU;
            target.AddressV = desc.AddressV;
            target.AddressW = desc.AddressW;
            target.BorderColor = desc.BorderColor;
            target.ComparisonFunction = desc.ComparisonFunction;
            target.Filter = desc.Filter;
            target.MaximumAnisotropy = desc.MaximumAnisotropy;
            target.MaximumLod = desc.MaximumLod;
            target.MinimumLod = desc.MinimumLod;
            target.MipLodBias = desc.MipLodBias;
        }
    }
    #endregion

    /// <summary>
    /// Returns null for fewer than two points. Otherwise it returns 2 vertices per segment (a line
    /// pair) when lineWidth &lt;= 1, or 6 (two triangles) above that. Every segment adds its
    /// vertices, so the result is not empty.
    /// </summary>
    private tavsh[] rbetn(ElvaRo.RenderingDefinitions.PointFloat[] points,
        float lineWidth, tavvz lineStyle, int styleParameter,
        tavwa joinStyle, tavwd capStyle, int color)
    {
        // With 0 or 1 point there is no segment. An empty array also has a Length of 0 and returns
        // null here.
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }
        int segmentCount = pointCount - 1;
        // The array has room for the wide case, 6 vertices per segment. The thin case fills only 2
        // per segment, and the resize at the end trims the rest. With 3 points: 2 segments and 12
        // slots, of which 4 or all 12 are used.
        tavsh[] vertices = new tavsh[segmentCount * 2 * 3];
        ElvaRo.RenderingDefinitions.PointFloat segStart;
        segStart = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat startLeft;
        startLeft = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat startRight;
        startRight = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat segEnd;
        segEnd = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat nextStartLeft;
        nextStartLeft = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat endLeft;
        endLeft = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat endRight;
        endRight = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat nextStart;
        nextStart = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat nextEnd;
        nextEnd = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat nextEndLeft;
        nextEndLeft = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat nextStartRight;
        nextStartRight = default(ElvaRo.RenderingDefinitions.PointFloat);
        ElvaRo.RenderingDefinitions.PointFloat nextEndRight;
        nextEndRight = default(ElvaRo.RenderingDefinitions.PointFloat);
        float angle = 0f;
        float nextAngle = 0f;
        // Each edge is offset by half the width on one side, so the band between the left and
        // right edges is lineWidth wide.
        float halfWidth = lineWidth / 2f;
        float x, y;
        int vertexIndex = 0;
        // Every vertex gets the same colour.
        int vertexColor = color;
        float tolerance = 1f;
        ElvaRo.RenderingDefinitions.PointFloat lastPoint;
        lastPoint = default(ElvaRo.RenderingDefinitions.PointFloat);
        bool restartSegment = false;
        // Each pass writes segment i. It reuses the corners built for it in pass i-1, unless a
        // restart was flagged, and builds the corners of segment i+1 for the next pass.
        for (int i = 0; i < segmentCount; i++)
        {
            if (i == 0)
            {
                lastPoint = points[0];
            }
            else
            {
                // A point within tolerance (1) on both axes of the last kept point is skipped. The
                // test is against the last kept point, not the previous one: with (0,0), (0.5,0),
                // (1.5,0), the point (0.5,0) is dropped. A skipped point's segment starts at the
                // last kept point instead, and its geometry is computed afresh.
                if (points[i].X >= lastPoint.X - tolerance && points[i].X <= lastPoint.X + tolerance && points[i].Y >= lastPoint.Y - tolerance && points[i].Y <= lastPoint.Y + tolerance)
                {
                    restartSegment = true;
                }
                else
                {
                    lastPoint = points[i];
                }
            }
            bool isLast = i == segmentCount - 1;
            // Corners are built from scratch for the first segment and after any restart. Clearing
            // the flag here makes the cached path apply again from the next pass.
            if (i == 0 || restartSegment)
            {
                segStart = lastPoint;
                segEnd = points[i + 1];
                restartSegment = false;
                // When both ends are the same point, angle keeps its previous value (0 on the
                // first segment). The zero-length segment still gets offsets, but startLeft equals
                // endLeft and startRight equals endRight, so its triangles have no area.
                if (segStart.X != segEnd.X || segStart.Y != segEnd.Y)
                {
                    angle = RenderingEngineBase.rbidw(segStart.X, segStart.Y, segEnd.X, segEnd.Y);
                }
                // The left corners are offset by angle minus cfPI_Per2 and the right ones by angle
                // plus it. Example with halfWidth 2, angle 0 and cfPI_Per2 taken as π/2: the left
                // offset is (0,-2) and the right one is (0,2). For (0,0)→(10,0) that gives
                // startLeft (0,-2) and endRight (10,2).
                x = halfWidth * (float)Math.Cos(angle - RenderingEngineBase.cfPI_Per2);
                y = halfWidth * (float)Math.Sin(angle - RenderingEngineBase.cfPI_Per2);
                startLeft.X = segStart.X + x;
                startLeft.Y = segStart.Y + y;
                endLeft.X = segEnd.X + x;
                endLeft.Y = segEnd.Y + y;
                x = halfWidth * (float)Math.Cos(angle + RenderingEngineBase.cfPI_Per2);
                y = halfWidth * (float)Math.Sin(angle + RenderingEngineBase.cfPI_Per2);
                startRight.X = segStart.X + x;
                startRight.Y = segStart.Y + y;
                endRight.X = segEnd.X + x;
                endRight.Y = segEnd.Y + y;
            }
            else
            {
                // Uses the cached next-segment corners, so a shared point is not recomputed. Here
                // segStart equals the previous segEnd.
                angle = nextAngle;
                segStart = nextStart;
                segEnd = nextEnd;
                startLeft = nextStartLeft;
                endLeft = nextEndLeft;
                startRight = nextStartRight;
                endRight = nextEndRight;
            }

            // This branch only runs while i ≤ pointCount - 3, so points[i + 2] is always in range.
            if (!isLast)
            {
                nextStart = segEnd;
                nextEnd = points[i + 2];
                // A next segment whose two ends are the same point has no direction, so its angle
                // is not computed from it.
                if (nextEnd.X == nextStart.X && nextStart.Y == nextEnd.Y)
                {
                    // The next* offsets are not updated here, so the next iteration computes its
                    // own geometry.
                    restartSegment = true;
                }
                else
                {
                    nextAngle = RenderingEngineBase.rbidw(nextStart.X, nextStart.Y, nextEnd.X, nextEnd.Y);
                    x = halfWidth * (float)Math.Cos(nextAngle - RenderingEngineBase.cfPI_Per2);
                    y = halfWidth * (float)Math.Sin(nextAngle - RenderingEngineBase.cfPI_Per2);
                    nextStartLeft.X = nextStart.X + x;
                    nextStartLeft.Y = nextStart.Y + y;
                    nextEndLeft.X = nextEnd.X + x;
                    nextEndLeft.Y = nextEnd.Y + y;
                    x = halfWidth * (float)Math.Cos(nextAngle + RenderingEngineBase.cfPI_Per2);
                    y = halfWidth * (float)Math.Sin(nextAngle + RenderingEngineBase.cfPI_Per2);
                    nextStartRight.X = nextStart.X + x;
                    nextStartRight.Y = nextStart.Y + y;
                    nextEndRight.X = nextEnd.X + x;
                    nextEndRight.Y = nextEnd.Y + y;
                }
            }

            // At width 1 or less, only the centre line is written as a start/end pair, and the
            // offset corners go unused. With 4 points that makes 6 vertices.
            if (lineWidth <= 1f)
            {
                vertices[vertexIndex].rbejo = segStart.X;
                vertices[vertexIndex].rbejp = segStart.Y;
                vertices[vertexIndex].Color = vertexColor;
                vertexIndex++;
                vertices[vertexIndex].rbejo = segEnd.X;
                vertices[vertexIndex].rbejp = segEnd.Y;
                vertices[vertexIndex].Color = vertexColor;
                vertexIndex++;
                continue;
            }

            // Two triangles cover the band: startLeft, endRight, startRight, then startLeft,
            // endLeft, endRight. They share the diagonal from startLeft to endRight.
            vertices[vertexIndex].rbejo = startLeft.X;
            vertices[vertexIndex].rbejp = startLeft.Y;
            vertices[vertexIndex].Color = vertexColor;
            vertexIndex++;
            vertices[vertexIndex].rbejo = endRight.X;
            vertices[vertexIndex].rbejp = endRight.Y;
            vertices[vertexIndex].Color = vertexColor;
            vertexIndex++;
            vertices[vertexIndex].rbejo = startRight.X;
            vertices[vertexIndex].rbejp = startRight.Y;
            vertices[vertexIndex].Color = vertexColor;
            vertexIndex++;
            vertices[vertexIndex].rbejo = startLeft.X;
            vertices[vertexIndex].rbejp = startLeft.Y;
            vertices[vertexIndex].Color = vertexColor;
            vertexIndex++;
            vertices[vertexIndex].rbejo = endLeft.X;
            vertices[vertexIndex].rbejp = endLeft.Y;
            vertices[vertexIndex].Color = vertexColor;
            vertexIndex++;
            vertices[vertexIndex].rbejo = endRight.X;
            vertices[vertexIndex].rbejp = endRight.Y;
            vertices[vertexIndex].Color = vertexColor;
            vertexIndex++;
        }
        // Trims the unused slots, which leaves exactly 2 or 6 vertices per segment.
        Array.Resize(ref vertices, vertexIndex);
        return vertices;
    }
}
