/*
 * Builds Direct3D vertex lists with SharpDX types: a pie slice of a ring whose cross-section is a
 * rectangle with rounded corners, as an unindexed triangle list, and colored point lists in 2D and
 * 3D. Each builder fills a new vertex array and wraps it in a DrawData11 created for this engine.
 * It sets the topology on that object and, when there is vertex data, also sets the stride, the
 * vertex count and which array is the active source. The slice builder runs in stages whose order
 * matters: it traces one profile, rotates copies of it about the Y axis, writes the start cap,
 * then one band per sector, then the end cap, and only then passes the finished list on for
 * normals. The point builders fill their arrays with Parallel.For; the 3D ones do so only above a
 * count threshold.
 */
using System;

namespace ElvaRo.RenderingEngine11;
/// <summary>
/// Supplies geometry builders of the base engine; every builder here returns a DrawData11
/// constructed with this instance.
/// </summary>
internal class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, ElvaRo.RenderingDefinitions.IDebugRE {
    /// <summary>
    /// Sweeps the rounded-rectangle profile (x from center.X+radiusInner to center.X+radiusOuter,
    /// height centered on center.Y) from startAngle to endAngle in sectorCount steps, roundCount
    /// segments per corner arc. The out values are a point at mid radius, mid height and mid angle,
    /// and two points at radiusOuter turned a quarter turn outside each end angle.
    /// </summary>
    public override ElvaRo.RenderingEngine.DrawData MakePieSliceDrawData3DTorus(float radiusOuter, float radiusInner, float height, float cornerRadiusOuter, int sectorCount, int roundCount, double startAngle, double endAngle, SharpDX.Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color, out SharpDX.Vector3 vectorCenter, out SharpDX.Vector3 vectorDirectionStart, out SharpDX.Vector3 vectorDirectionEnd) {
        // Packed once; the same int is passed by ref to every vertex constructor below.
        int iColor = color.ToArgb();
        // Only the height limits the corner radius here; together with the check below the radius
        // ends up at most half the height.
        if (height < cornerRadiusOuter / 2)
            cornerRadiusOuter = height / 2;
        // At least one segment per corner, so ra stays finite and each arc has two or more points.
        if (roundCount < 1)
            roundCount = 1;
        float y1 = center.Y - height / 2;
        float y2 = center.Y + height / 2;
        // Example: height 10 and cornerRadiusOuter 8 give 10/2 = 5 < 8, so the radius becomes 5,
        // yc1 and yc2 both equal center.Y, and the inner and outer walls shrink to zero height.
        if ((y2 - y1) / 2 < cornerRadiusOuter)
            cornerRadiusOuter = (y2 - y1) / 2;
        // yc1 and yc2 are the heights of the centers of the lower and upper corner arcs.
        float yc1 = y1 + cornerRadiusOuter;
        float yc2 = y2 - cornerRadiusOuter;
        float xc = center.X, zc = center.Z;
        // Angle per sector. Example: startAngle 0, endAngle π/2, sectorCount 6 give da = π/12, a
        // 15 degree band each.
        double da = (endAngle - startAngle) / sectorCount;
        // Example: roundCount 3 gives ra = π/6, three 30 degree steps per corner.
        double ra = Math.PI / roundCount / 2; // roundCount * ra = 90[deg]
        // Profile point count: four corner arcs of roundCount+1 points each, with no shared
        // endpoints; the straight edges are the gaps between one arc's last point and the next
        // arc's first. Example: roundCount 2 gives g = 12.
        int g = (roundCount + 1) * 4;
        // Unrotated profile in the plane z = center.Z. Arc k occupies indices k*(roundCount+1)
        // through k*(roundCount+1)+roundCount.
        SharpDX.Vector3[] coordsOuter = new SharpDX.Vector3[g];
        float xa = 0, ya = 0;
        int g2 = 0;
        // π points to the left of an arc center, so the first profile point lies on the inner
        // wall.
        double ag = Math.PI;
        // p1 is the lower-inner arc center and p2 the point straight below it on the bottom edge;
        // the p pairs feed the cap fill, not the side bands.
        SharpDX.Vector3 p1 = new(center.X + radiusInner + cornerRadiusOuter, yc1, center.Z);
        SharpDX.Vector3 p2 = new(center.X + radiusInner + cornerRadiusOuter, y1, center.Z);
        double pi2 = 2 * Math.PI;
        // Lower-inner corner from π to 3π/2. The last angle is set outright instead of relying on
        // the running sum of ra, so the arc ends exactly at the bottom of its circle.
        for (int i = 0; i < roundCount + 1; i++) {
            if (i == roundCount) ag = 3 * Math.PI / 2;
            xa = center.X + radiusInner + cornerRadiusOuter + (float)(Math.Cos(ag) * cornerRadiusOuter);
            ya = yc1 + (float)(Math.Sin(ag) * cornerRadiusOuter);
            coordsOuter[g2++] = new SharpDX.Vector3(xa, ya, center.Z);
            ag += ra;
        }
        // p3 is the lower-outer arc center, p4 the bottom-edge point beneath it.
        SharpDX.Vector3 p3 = new(center.X + radiusOuter - cornerRadiusOuter, yc1, center.Z);
        SharpDX.Vector3 p4 = new(center.X + radiusOuter - cornerRadiusOuter, y1, center.Z);
        ag = 3 * Math.PI / 2;
        // Lower-outer corner from 3π/2 to a full turn; the final angle 0 puts the last point on
        // the outer wall.
        for (int i = 0; i < roundCount + 1; i++) {
            if (i == roundCount) ag = 0;
            xa = center.X + radiusOuter - cornerRadiusOuter + (float)(Math.Cos(ag) * cornerRadiusOuter);
            ya = yc1 + (float)(Math.Sin(ag) * cornerRadiusOuter);
            coordsOuter[g2++] = new SharpDX.Vector3(xa, ya, center.Z);
            ag += ra;
        }
        // p5 is the upper-outer arc center, p6 the top-edge point above it.
        SharpDX.Vector3 p5 = new(center.X + radiusOuter - cornerRadiusOuter, yc2, center.Z);
        SharpDX.Vector3 p6 = new(center.X + radiusOuter - cornerRadiusOuter, y2, center.Z);
        ag = 0;
        // Upper-outer corner from 0 to π/2, ending on the top edge.
        for (int i = 0; i < roundCount + 1; i++) {
            if (i == roundCount) ag = pi2 / 4;
            xa = center.X + radiusOuter - cornerRadiusOuter + (float)(Math.Cos(ag) * cornerRadiusOuter);
            ya = yc2 + (float)(Math.Sin(ag) * cornerRadiusOuter);
            coordsOuter[g2++] = new SharpDX.Vector3(xa, ya, center.Z);
            ag += ra;
        }
        // p7 is the upper-inner arc center, p8 the top-edge point above it.
        SharpDX.Vector3 p7 = new(center.X + radiusInner + cornerRadiusOuter, yc2, center.Z);
        SharpDX.Vector3 p8 = new(center.X + radiusInner + cornerRadiusOuter, y2, center.Z);
        ag = pi2 / 4;
        // Upper-inner corner from π/2 to π. After this loop g2 equals g, and the profile runs
        // bottom-left, bottom-right, top-right, top-left, counterclockwise seen from +Z.
        for (int i = 0; i < roundCount + 1; i++) {
            if (i == roundCount) ag = Math.PI;
            xa = center.X + radiusInner + cornerRadiusOuter + (float)(Math.Cos(ag) * cornerRadiusOuter);
            ya = yc2 + (float)(Math.Sin(ag) * cornerRadiusOuter);
            coordsOuter[g2++] = new SharpDX.Vector3(xa, ya, center.Z);
            ag += ra;
        }
        // Create side faces
        double angle = startAngle;
        // RotationY turns about the Y axis through the origin, so Y values are unchanged; xc and
        // zc are added to X and Z as each vertex is written.
        SharpDX.Matrix m = SharpDX.Matrix.RotationY((float)angle);
        SharpDX.Vector3[] coordsSide = new SharpDX.Vector3[coordsOuter.Length];
        SharpDX.Vector3.TransformCoordinate(coordsOuter, ref m, coordsSide);
        // The four arc centers and four edge points in profile order, so index k of each array
        // belongs to arc k.
        SharpDX.Vector3[] coordsP1 = { p1, p3, p5, p7 };
        SharpDX.Vector3[] coordsP2 = { p2, p4, p6, p8 };
        SharpDX.Vector3[] coordsSide1 = new SharpDX.Vector3[coordsP1.Length];
        SharpDX.Vector3.TransformCoordinate(coordsP1, ref m, coordsSide1);
        SharpDX.Vector3[] coordsSide2 = new SharpDX.Vector3[coordsP2.Length];
        SharpDX.Vector3.TransformCoordinate(coordsP2, ref m, coordsSide2);
        // End-angle copies of the centers and edge points, used by the far cap.
        m = SharpDX.Matrix.RotationY((float)endAngle);
        SharpDX.Vector3[] coordsSide1e = new SharpDX.Vector3[coordsP1.Length];
        SharpDX.Vector3.TransformCoordinate(coordsP1, ref m, coordsSide1e);
        SharpDX.Vector3[] coordsSide2e = new SharpDX.Vector3[coordsP2.Length];
        SharpDX.Vector3.TransformCoordinate(coordsP2, ref m, coordsSide2e);
        // Middle angle of the slice, used only for vectorCenter.
        SharpDX.Matrix mm = SharpDX.Matrix.RotationY((float)(startAngle + endAngle) / 2);
        SharpDX.Matrix m90d = SharpDX.Matrix.RotationY((float)(startAngle - Math.PI / 2));
        // A point at radiusOuter and mid height with Z 0, turned to startAngle minus a quarter
        // turn and endAngle plus a quarter turn. The results are transformed points, not
        // normalized, and get no xc or zc.
        SharpDX.Vector3 vv = new(center.X + radiusOuter, (y2 + y1) / 2, 0);
        SharpDX.Vector3.TransformCoordinate(ref vv, ref m90d, out vectorDirectionStart);
        m90d = SharpDX.Matrix.RotationY((float)(endAngle + Math.PI / 2));
        SharpDX.Vector3.TransformCoordinate(ref vv, ref m90d, out vectorDirectionEnd);
        // Mid radius, mid height, Z 0, then rotated to the middle angle. Example: center.X 0,
        // radiusInner 2, radiusOuter 4 put it at radius 3.
        vectorCenter = new SharpDX.Vector3(center.X + radiusInner + (radiusOuter - radiusInner) / 2, (y1 + y2) / 2, 0);
        SharpDX.Vector3.TransformCoordinate(ref vectorCenter, ref mm, out vectorCenter);
        // Per cap: four fans of roundCount triangles plus six fill triangles (18 vertices). Per
        // sector: four straight-edge quads (24 vertices) plus four arcs of roundCount quads (24
        // vertices each). Example: roundCount 2, sectorCount 10 give 2*(24+18) + 10*(24+48) = 804
        // vertices.
        int CI = 2 * ((roundCount * 4 * 3) + 18) + (sectorCount * (24 + (roundCount * 4 * 6)));
        Vector3Normal3ColorInt[] pointsO = new Vector3Normal3ColorInt[CI];
        // j is the write cursor into pointsO; p indexes the profile.
        int j = 0;
        int p = 0;

        #region Cut faces
        // Fan from the lower-inner arc center over each segment of that arc, taken from the
        // start-angle profile.
        for (int i = 0; i < roundCount; i++) {
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[0].X + xc, coordsSide1[0].Y, coordsSide1[0].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            p++;
        }
        // Steps past the arc's last point so p lands on the first point of the next arc.
        p++;
        for (int i = 0; i < roundCount; i++) {
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[1].X + xc, coordsSide1[1].Y, coordsSide1[1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            p++;
        }
        p++;
        for (int i = 0; i < roundCount; i++) {
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[2].X + xc, coordsSide1[2].Y, coordsSide1[2].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            p++;
        }
        p++;
        for (int i = 0; i < roundCount; i++) {
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[3].X + xc, coordsSide1[3].Y, coordsSide1[3].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            p++;
        }
        // Index g-1 is the upper-inner arc's last point and 0 the lower-inner arc's first; these
        // two triangles fill the inner strip between the two inner arc centers.
        int pp = g - 1;
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[0].X + xc, coordsSide1[0].Y, coordsSide1[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[3].X + xc, coordsSide1[3].Y, coordsSide1[3].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp].X + xc, coordsSide[pp].Y, coordsSide[pp].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[0].X + xc, coordsSide[0].Y, coordsSide[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[0].X + xc, coordsSide1[0].Y, coordsSide1[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp].X + xc, coordsSide[pp].Y, coordsSide[pp].Z + zc, ref iColor);
        // Two triangles over p2, p4, p6, p8 fill the central rectangle, which spans the full
        // height between the inner and outer arc centers.
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2[0].X + xc, coordsSide2[0].Y, coordsSide2[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2[1].X + xc, coordsSide2[1].Y, coordsSide2[1].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2[2].X + xc, coordsSide2[2].Y, coordsSide2[2].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2[0].X + xc, coordsSide2[0].Y, coordsSide2[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2[2].X + xc, coordsSide2[2].Y, coordsSide2[2].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2[3].X + xc, coordsSide2[3].Y, coordsSide2[3].Z + zc, ref iColor);
        // Last point of the lower-outer arc; pp+1 is the first point of the upper-outer arc.
        // Together with the outer centers they fill the outer strip. Example: roundCount 1 gives
        // pp = 3 and pp+1 = 4.
        pp = roundCount * 2 + 1;
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[1].X + xc, coordsSide1[1].Y, coordsSide1[1].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp].X + xc, coordsSide[pp].Y, coordsSide[pp].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[2].X + xc, coordsSide1[2].Y, coordsSide1[2].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1[2].X + xc, coordsSide1[2].Y, coordsSide1[2].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp].X + xc, coordsSide[pp].Y, coordsSide[pp].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp + 1].X + xc, coordsSide[pp + 1].Y, coordsSide[pp + 1].Z + zc, ref iColor);
        #endregion

        #region Sides
        // Target for each newly rotated profile; it swaps roles with coordsSide after every
        // sector.
        SharpDX.Vector3[] newcoords = new SharpDX.Vector3[coordsOuter.Length];
        SharpDX.Vector3[] tmp = null;
        // Each pass joins the previous profile ring (coordsSide) to the next ring (newcoords) with
        // two triangles per profile edge, g edges in all.
        for (int n = 0; n < sectorCount; n++) {
            // The last sector takes its angle from endAngle, so the final ring lands on endAngle
            // rather than on the running sum of da.
            if (n == sectorCount - 1) angle = endAngle - da;
            m = SharpDX.Matrix.RotationY((float)(angle + da));
            SharpDX.Vector3.TransformCoordinate(coordsOuter, ref m, newcoords);
            p = 0;
            // The closing edge from point g-1 back to point 0, which is the inner wall.
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[g - 1].X + xc, newcoords[g - 1].Y, newcoords[g - 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[g - 1].X + xc, coordsSide[g - 1].Y, coordsSide[g - 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[g - 1].X + xc, newcoords[g - 1].Y, newcoords[g - 1].Z + zc, ref iColor);
            // Lower-inner arc segments, each quad split along its coordsSide[p+1]–newcoords[p]
            // diagonal.
            for (int i = 0; i < roundCount; i++) {
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
                p++;
            }
            // Bottom edge from the last lower-inner point to the first lower-outer point. It is
            // split along the other diagonal, and the vertex order keeps the same winding as the
            // arc quads.
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            // Lower-outer arc segments; p is advanced first because it still points at the bottom
            // edge's start.
            for (int i = 0; i < roundCount; i++) {
                p++;
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
            }
            // Outer wall, from the last lower-outer point to the first upper-outer point.
            p++;
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
            for (int i = 0; i < roundCount; i++) {
                p++;
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
            }
            // Top edge, from the last upper-outer point to the first upper-inner point.
            p++;
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            // Upper-inner arc segments; on the last pass p+1 reaches g-1, which is where the
            // closing edge starts.
            for (int i = 0; i < roundCount; i++) {
                p++;
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p].X + xc, newcoords[p].Y, newcoords[p].Z + zc, ref iColor);
                pointsO[j++] = new Vector3Normal3ColorInt(newcoords[p + 1].X + xc, newcoords[p + 1].Y, newcoords[p + 1].Z + zc, ref iColor);
            }
            // The old ring array is reused as the next target. The start cap must be written
            // before this loop, because this swap overwrites the start-angle profile it reads.
            tmp = coordsSide;
            coordsSide = newcoords;
            newcoords = tmp;
            angle += da;
        }
        #endregion

        #region Cut faces on the second end
        // coordsSide now holds the ring at endAngle. Each triangle lists its two profile vertices
        // in reverse order, so this cap winds opposite to the start cap and faces the other way.
        p = 0;
        for (int i = 0; i < roundCount; i++) {
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[0].X + xc, coordsSide1e[0].Y, coordsSide1e[0].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            p++;
        }
        p++;
        for (int i = 0; i < roundCount; i++) {
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[1].X + xc, coordsSide1e[1].Y, coordsSide1e[1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            p++;
        }
        p++;
        for (int i = 0; i < roundCount; i++) {
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[2].X + xc, coordsSide1e[2].Y, coordsSide1e[2].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            p++;
        }
        p++;
        for (int i = 0; i < roundCount; i++) {
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[3].X + xc, coordsSide1e[3].Y, coordsSide1e[3].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p + 1].X + xc, coordsSide[p + 1].Y, coordsSide[p + 1].Z + zc, ref iColor);
            pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[p].X + xc, coordsSide[p].Y, coordsSide[p].Z + zc, ref iColor);
            p++;
        }
        // Same three fills as the start cap (inner strip, central rectangle, outer strip) with
        // reversed vertex order.
        pp = g - 1;
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[0].X + xc, coordsSide1e[0].Y, coordsSide1e[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp].X + xc, coordsSide[pp].Y, coordsSide[pp].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[3].X + xc, coordsSide1e[3].Y, coordsSide1e[3].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[0].X + xc, coordsSide[0].Y, coordsSide[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp].X + xc, coordsSide[pp].Y, coordsSide[pp].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[0].X + xc, coordsSide1e[0].Y, coordsSide1e[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2e[0].X + xc, coordsSide2e[0].Y, coordsSide2e[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2e[2].X + xc, coordsSide2e[2].Y, coordsSide2e[2].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2e[1].X + xc, coordsSide2e[1].Y, coordsSide2e[1].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2e[0].X + xc, coordsSide2e[0].Y, coordsSide2e[0].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2e[3].X + xc, coordsSide2e[3].Y, coordsSide2e[3].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide2e[2].X + xc, coordsSide2e[2].Y, coordsSide2e[2].Z + zc, ref iColor);
        pp = roundCount * 2 + 1;
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[1].X + xc, coordsSide1e[1].Y, coordsSide1e[1].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[2].X + xc, coordsSide1e[2].Y, coordsSide1e[2].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp].X + xc, coordsSide[pp].Y, coordsSide[pp].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide1e[2].X + xc, coordsSide1e[2].Y, coordsSide1e[2].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp + 1].X + xc, coordsSide[pp + 1].Y, coordsSide[pp + 1].Z + zc, ref iColor);
        pointsO[j++] = new Vector3Normal3ColorInt(coordsSide[pp].X + xc, coordsSide[pp].Y, coordsSide[pp].Z + zc, ref iColor);
        #endregion
        // Unindexed triangle list; VertexCount equals CI because j fills pointsO exactly.
        DrawData11 dataf = new(this);
        dataf.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        dataf.V3NCI = pointsO;
        // 28 bytes per vertex in the V3NCI layout.
        dataf.VertexStride = 28;
        dataf.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
        dataf.VertexCount = pointsO.Length;
        // The vertices were built from position and color only; the finished list goes here so
        // normals come from each triangle's own three vertices.
        CalculateNormalsForNonIndexedTriangles(dataf.V3NCI, true, dataf.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
        return dataf;
    }

    /// <summary>
    /// One point per entry, with 2D positions and a color taken from the same index.
    /// </summary>
    public override ElvaRo.RenderingEngine.DrawData MakePointDrawData(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.RenderingDefinitions.ColorRD[] color) {
        DrawData11 data = new(this);
        data.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.PointList;
        // With null points, only the topology is set and no vertex source, count or stride.
        if (points != null) {
            int count = points.Length;
            Vector2ColorInt[] aPrimitiveVertices = new Vector2ColorInt[count];
            // Each iteration writes only its own slot, so no locking is needed; color must have at
            // least as many entries as points, or an index fails.
            _ = System.Threading.Tasks.Parallel.For(0, count, SM.DefaultParallelOptions, i => {
                aPrimitiveVertices[i].X = points[i].X;
                aPrimitiveVertices[i].Y = points[i].Y;
                aPrimitiveVertices[i].Color = color[i].ToArgb();
            });
            data.V2CI = aPrimitiveVertices;
            data.VertexCount = aPrimitiveVertices.Length;
            // 12 bytes per vertex: two floats and a packed color int.
            data.VertexStride = 12;
            data.CurrentVectorSource = DrawData11.VectorSource.V2CI;
        }
        return data;
    }

    /// <summary>
    /// Points share one color; only the first count entries of coordsW are used.
    /// </summary>
    public override ElvaRo.RenderingEngine.DrawData MakePointDrawData3D(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] coordsW, ElvaRo.RenderingDefinitions.ColorRD color, int count) {
        DrawData11 data = new(this);
        data.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.PointList;
        int coordCount = coordsW.Length;
        // Sized by coordsW.Length but filled up to count. Slots past count keep default values and
        // are excluded by VertexCount; a count above coordsW.Length fails on indexing.
        ElvaRo.RenderingEngine.Vector3ColorInt[] aVertices = new ElvaRo.RenderingEngine.Vector3ColorInt[coordCount];
        int iColor = color.ToArgb();
        // Threads are used only when count is strictly above the threshold; otherwise a plain loop
        // avoids the scheduling cost.
        if (ElvaRo.RenderingEngine.RenderingEngineBase.c_ParallelForMinCount < count) {
            _ = System.Threading.Tasks.Parallel.For(0, count, SM.DefaultParallelOptions,
                        i => {
                            aVertices[i].Color = iColor;
                            aVertices[i].Position.X = coordsW[i].X;
                            aVertices[i].Position.Y = coordsW[i].Y;
                            aVertices[i].Position.Z = coordsW[i].Z;
                        });
        }
        else {
            for (int i = 0; i < count; i++) {
                aVertices[i].Color = iColor;
                aVertices[i].Position.X = coordsW[i].X;
                aVertices[i].Position.Y = coordsW[i].Y;
                aVertices[i].Position.Z = coordsW[i].Z;
            }
        }
        data.V3CI = aVertices;
        data.VertexCount = count;
        // 16 bytes per vertex: three floats and a packed color int.
        data.VertexStride = 16;
        data.CurrentVectorSource = DrawData11.VectorSource.V3CI;
        return data;
    }

    /// <summary>
    /// Same as the single-color overload, but the color is read per point from aColor.
    /// </summary>
    public override ElvaRo.RenderingEngine.DrawData MakePointDrawData3D(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] coordsW, ElvaRo.RenderingDefinitions.ColorRD[] aColor, int count) {
        DrawData11 data = new(this);
        data.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.PointList;
        // Sized by count, so both coordsW and aColor need at least count entries.
        ElvaRo.RenderingEngine.Vector3ColorInt[] aVertices = new ElvaRo.RenderingEngine.Vector3ColorInt[count];
        // Same threshold rule as above; each iteration writes a distinct index.
        if (ElvaRo.RenderingEngine.RenderingEngineBase.c_ParallelForMinCount < count) {
            _ = System.Threading.Tasks.Parallel.For(0, count, SM.DefaultParallelOptions,
                        i => {
                            aVertices[i].Color = aColor[i].ToArgb();
                            aVertices[i].Position.X = coordsW[i].X;
                            aVertices[i].Position.Y = coordsW[i].Y;
                            aVertices[i].Position.Z = coordsW[i].Z;
                        });
        }
        else {
            for (int i = 0; i < count; i++) {
                aVertices[i].Color = aColor[i].ToArgb();
                aVertices[i].Position.X = coordsW[i].X;
                aVertices[i].Position.Y = coordsW[i].Y;
                aVertices[i].Position.Z = coordsW[i].Z;
            }
        }
        data.V3CI = aVertices;
        data.VertexCount = count;
        data.VertexStride = 16;
        data.CurrentVectorSource = DrawData11.VectorSource.V3CI;
        return data;
    }
}
