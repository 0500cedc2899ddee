/*
 * Builds and queries triangle-list geometry for the renderer: a ring swept around the Y axis with
 * a rounded rectangular cross-section, meshes filled in parallel from caller point arrays, a
 * per-vertex transform into caller-owned arrays, and the smallest squared distance from a point to
 * any vertex. Each builder returns a jjkjn with mtqam set to jjkmv.mtqbt and its vertices in
 * mtqan, where the ring code writes three vertices per triangle. mttgz and mudwz read those vertex
 * arrays back, and mttgz prefers mtqaq when it is present. mudww and mudwx hand their finished
 * vertex arrays to mtqkc before returning; mudwy does not.
 */
using System;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;

/// <summary>
/// Implementation of DirectX9 rendering engine.
/// </summary>
internal partial class jjkjr : ElvaRo.RenderingEngine.RenderingEngineBase
{
    /// <summary>
    /// Creates a 3D ring as slices of a sphere and a cylinder.
    /// Overrides base class.
    /// </summary>
    /// <param name="xhamp">Inner diameter.</param>
    /// <param name="xhamq">Outer diameter.</param>
    /// <param name="xhamr">Ring thickness.</param>
    /// <param name="xhams">Ring's connection round tube radius.</param>
    /// <param name="xhamt">Number of arc sections.</param>
    /// <param name="xhamu">Number of slice rounds.</param>
    /// <param name="xhamv">Begin angle, rad.</param>
    /// <param name="xhamw">End angle, rad.</param>
    /// <param name="xhamx">Center.</param>
    /// <param name="xhamy">Color.</param>
    /// <param name="xhamz">Middle point of the ring, in start.</param>
    /// <param name="xhana">Middle point of the start slice.</param>
    /// <param name="xhanb">Middle point of the end slice.</param>
    /// <returns>Triangles.</returns>
    public override jjksk mudww(float xhamp, float xhamq, float
      xhamr,
        float xhams, int xhamt, int xhamu, double xhamv, double xhamw, Vector3
      xhamx, ElvaRo.RenderingDefinitions.ColorRD xhamy, out Vector3
      xhamz,
        out Vector3 xhana, out Vector3 xhanb)
    {
        //Color of the triangles.
        int color = xhamy.mtssf();
        // Together with the check below, this leaves the corner radius xhams at most half of
        // xhamr, so the bottom and top corner arcs cannot overlap. For example, thickness 1 and
        // radius 0.8 pass this test (1 < 0.4 is false), but the check below then sets the radius
        // to 0.5.
        if (xhamr < xhams / 2f) xhams = xhamr / 2f;
        // At least one step per corner arc is needed. gap divides by xhamu, and each fan and strip
        // loop runs xhamu times.
        if (xhamu < 1) xhamu = 1;
        // The bottom and top faces sit half the thickness below and above the center height. Y 0
        // and thickness 2 give -1 and 1.
        float y_low = xhamx.Y - xhamr / 2f;
        float y_high = xhamx.Y + xhamr / 2f;
        // (y_high - y_low) / 2 equals xhamr / 2, so the radius is capped at half the thickness.
        // With the radius exactly at that cap, y_low_clip and y_high_clip coincide and the
        // profile's straight vertical edges shrink to zero height.
        if ((y_high - y_low) / 2f < xhams) xhams = (y_high - y_low) / 2f;
        // These are the heights where the straight vertical sides of the cross-section meet the
        // corner arcs, one radius inside the bottom and top faces.
        float y_low_clip = (float)(y_low + xhams);
        float y_high_clip = (float)(y_high - xhams);
        // The center's X and Z are added again to every vertex after rotation, although the
        // profile points themselves are also built with xhamx.X in X and center_z_ring in Z.
        float center_x_ring_inner = xhamx.X;
        float center_z_ring = xhamx.Z;
        // This is the angle covered by one swept section: begin 0, end PI/2 and 4 sections give
        // PI/8 per section. xhamt is used as given, unlike xhamu.
        double arcSpan = ((xhamw - xhamv) / xhamt);
        // This is the angular step along one quarter-circle corner: PI/2 split into xhamu steps,
        // so xhamu 4 gives PI/8.
        double gap = Math.PI / xhamu / 2d;
        //Points to create the clipped circle.
        Vector3[] points = new Vector3[(xhamu + 1) * 4];
        // The profile array holds four corner arcs of xhamu + 1 points each, written in order
        // through pos: arc one at 0..xhamu, arc two at xhamu+1..2*xhamu+1, arc three at
        // 2*xhamu+2..3*xhamu+2, and arc four at 3*xhamu+3..4*xhamu+3, the last index. Despite its
        // name, z receives the vertical Y coordinate of each profile point.
        float x = 0, z = 0;
        int pos = 0;
        // These are the center of the first corner arc, radius xhams beyond the xhamq offset at
        // the bottom clip height, and the point straight below it on the bottom face. Both lie in
        // the plane Z = center_z_ring.
        Vector3 outerTop_0 = new Vector3(xhamx.X + xhamq + xhams, y_low_clip, center_z_ring);
        Vector3 outerBottom_0 = new Vector3(xhamx.X + xhamq + xhams, y_low, center_z_ring);
        // The first arc starts at angle PI, the point (xhamx.X + xhamq, y_low_clip). It turns
        // downward, because the sine is negative past PI, and ends on the bottom face at x =
        // xhamx.X + xhamq + xhams.
        double val = Math.PI;
        for (int i = 0; i < xhamu + 1; i++)
        {
            // The last point uses the literal angle instead of the accumulated val, so drift from
            // repeatedly adding gap cannot shift it. For xhamu 2, val runs PI, then PI plus a
            // quarter of PI, and then the literal. The next arc begins at the same literal angle
            // about its own center.
            if (i == xhamu) val = 4.71238898038469;
            x = xhamx.X + xhamq + xhams + (float)(Math.Cos(val) * xhams);
            z = y_low_clip + (float)(Math.Sin(val) * xhams);
            points[pos++] = new Vector3(x, z, center_z_ring);
            val += gap;
        }
        // These are the second arc's center, radius xhams inside the xhamp offset at the bottom
        // clip height, and the point below it on the bottom face.
        Vector3 innerTop_0 = new Vector3(xhamx.X + xhamp - xhams, y_low_clip, center_z_ring);
        Vector3 innerBottom_0 = new Vector3(xhamx.X + xhamp - xhams, y_low, center_z_ring);
        val = 4.71238898038469;
        // This arc climbs from the bottom face at x = xhamx.X + xhamp - xhams to (xhamx.X + xhamp,
        // y_low_clip). Its final point is pinned to angle 0 rather than to the accumulated value.
        for (int i = 0; i < xhamu + 1; i++)
        {
            if (i == xhamu) val = 0;
            x = xhamx.X + xhamp - xhams + (float)(Math.Cos(val) * xhams);
            z = y_low_clip + (float)(Math.Sin(val) * xhams);
            points[pos++] = new Vector3(x, z, center_z_ring);
            val += gap;
        }
        // xhams has not changed since the first assignment, so these lines reassign the same clip
        // heights.
        y_low_clip = (float)(y_low + xhams);
        y_high_clip = (float)(y_high - xhams);
        // These are the third arc's center at the top clip height inside the xhamp offset, and the
        // point above it on the top face.
        Vector3 innerBottom_90 = new Vector3(xhamx.X + xhamp - xhams, y_high_clip, center_z_ring);
        Vector3 innerTop_90 = new Vector3(xhamx.X + xhamp - xhams, y_high, center_z_ring);
        val = 0;
        // This arc runs from (xhamx.X + xhamp, y_high_clip) around to the top face and ends pinned
        // at PI_Per2Double, the value the fourth arc starts from.
        for (int i = 0; i < xhamu + 1; i++)
        {
            if (i == xhamu) val = PI_Per2Double;
            x = xhamx.X + xhamp - xhams + (float)(Math.Cos(val) * xhams);
            z = y_high_clip + (float)(Math.Sin(val) * xhams);
            points[pos++] = new Vector3(x, z, center_z_ring);
            val += gap;
        }
        // These are the fourth arc's center at the top clip height beyond the xhamq offset, and
        // the point above it on the top face.
        Vector3 outerBottom_90 = new Vector3(xhamx.X + xhamq + xhams, y_high_clip, center_z_ring);
        Vector3 outerTop_90 = new Vector3(xhamx.X + xhamq + xhams, y_high, center_z_ring);
        val = PI_Per2Double;
        // The arc ends pinned at PI, at (xhamx.X + xhamq, y_high_clip), directly above the first
        // arc's start point. Those two points are later joined by the side strip that closes the
        // profile loop.
        for (int i = 0; i < xhamu + 1; i++)
        {
            if (i == xhamu) val = Math.PI;
            x = xhamx.X + xhamq + xhams + (float)(Math.Cos(val) * xhams);
            z = y_high_clip + (float)(Math.Sin(val) * xhams);
            points[pos++] = new Vector3(x, z, center_z_ring);
            val += gap;
        }
        //Create the rotations...
        double currentAngle = xhamv;
        // The profile is placed at the begin angle by rotating about the Y axis through the
        // origin. points_rot_0 then serves as the trailing ring that each swept section is joined
        // to.
        Matrix rotationMatrixOrigin = Matrix.RotationY((float)currentAngle);
        Vector3[] points_rot_0 = new Vector3[points.Length]; //Record every points for every rotation.
        Vector3.TransformCoordinate(points, ref rotationMatrixOrigin, points_rot_0);
        // The first array holds the four corner-arc centers, used as fan hubs for the caps. The
        // second holds the four corners of the full-height middle rectangle that spans
        // horizontally between those centers. Both are rotated to the begin angle here and to
        // xhamw below.
        Vector3[] points_origin = new Vector3[] { outerTop_0, innerTop_0, innerBottom_90, outerBottom_90 };
        Vector3[] points_origin_quad = new Vector3[] { outerBottom_0, innerBottom_0, innerTop_90, outerTop_90 };
        Vector3[] points_rot_origin = new Vector3[points_origin.Length];
        Vector3.TransformCoordinate(points_origin, ref rotationMatrixOrigin, points_rot_origin);
        Vector3[] points_rot_origin_quad = new Vector3[points_origin_quad.Length];
        Vector3.TransformCoordinate(points_origin_quad, ref rotationMatrixOrigin, points_rot_origin_quad);
        // The cap at xhamw needs its own rotated hubs and rectangle. Its profile ring is not
        // rotated here; it is taken from the last swept ring.
        Matrix rotationMatrixEnd = Matrix.RotationY((float)xhamw);
        Vector3[] points_rot_90 = new Vector3[points_origin.Length];
        Vector3.TransformCoordinate(points_origin, ref rotationMatrixEnd, points_rot_90);
        Vector3[] points_rot_90_quad = new Vector3[points_origin_quad.Length];
        Vector3.TransformCoordinate(points_origin_quad, ref rotationMatrixEnd, points_rot_90_quad);
        //Mid points of the slice...
        Matrix rotationMatrix_start = Matrix.RotationY((float)(xhamv + xhamw) / 2f);
        // xhana and xhanb are the point at offset xhamp and mid-height, rotated PI_Per2Double
        // further before the begin angle and past the end angle respectively. The center's X and Z
        // are not added to these outputs or to xhamz.
        Matrix rotationMatrix_middle = Matrix.RotationY((float)(xhamv - PI_Per2Double));
        Vector3 step_middle = new Vector3(xhamx.X + xhamp, (y_high + y_low) / 2f, 0);
        Vector3.TransformCoordinate(ref step_middle, ref rotationMatrix_middle, out xhana);
        Matrix rotationMatrix_end = Matrix.RotationY((float)(xhamw + PI_Per2Double));
        Vector3.TransformCoordinate(ref step_middle, ref rotationMatrix_end, out xhanb);
        // xhamz is the radial midpoint between the xhamq and xhamp offsets at mid-height, rotated
        // to the mean angle. For example, X 0, xhamq 2 and xhamp 4 give radius 3 before rotation.
        Vector3 middle_start_step = new Vector3(xhamx.X + xhamq + (xhamp - xhamq) / 2f, (y_low + y_high) / 2f, 0);
        Vector3.TransformCoordinate(ref middle_start_step, ref rotationMatrix_start, out xhamz);
        //GENERATE THE TRIANGLES HERE PER POINTS.
        jjkke[] triangles = new jjkke[(2 * ((xhamu * 4) * 3 + 6 * 3) + xhamt * (8 * 3 + (xhamu * 4) * 3 * 2))];
        // triPos is the next free slot in triangles, and index walks the profile array.
        int triPos = 0, index = 0;
        uint index_x = 0;
        //First slice.
        for (int k = 0; k < xhamu; k++)
        {
            // Start cap, first corner: a fan of xhamu triangles, each from the arc's center to two
            // consecutive arc points, covers the quarter disc at that corner.
            triangles[triPos++] = new jjkke(points_rot_origin[0].X + center_x_ring_inner, points_rot_origin[0].Y,
              points_rot_origin[0].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
              points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            index++;
        }

        // This steps over the arc's last point so the next fan begins at the first point of the
        // following arc. With xhamu 4, index moves from 4 to 5.
        index++;
        //Second slice.
        for (int k = 0; k < xhamu; k++)
        {
            // The same fan is built for the second corner around its center, points_rot_origin[1].
            triangles[triPos++] = new jjkke(points_rot_origin[1].X + center_x_ring_inner, points_rot_origin[1].Y,
              points_rot_origin[1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);

            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
              points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            index++;
        }

        index++;
        //Third slice.
        for (int k = 0; k < xhamu; k++)
        {
            // This is the fan for the third corner around points_rot_origin[2]; the fourth follows
            // around points_rot_origin[3].
            triangles[triPos++] = new jjkke(points_rot_origin[2].X + center_x_ring_inner, points_rot_origin[2].Y,
              points_rot_origin[2].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
              points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            index++;
        }

        index++;
        //Fourth slice.
        for (int k = 0; k < xhamu; k++)
        {
            triangles[triPos++] = new jjkke(points_rot_origin[3].X + center_x_ring_inner, points_rot_origin[3].Y,
              points_rot_origin[3].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
              points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            index++;
        }

        // This is the last profile index, the fourth arc's end point, which sits at the xhamq
        // offset and y_high_clip before rotation.
        index_x = (uint)(points.Length - 1);
        // Two triangles fill the side strip between the first and fourth arcs, from the xhamq edge
        // to the arc centers and between the two clip heights.
        triangles[triPos++] = new jjkke(points_rot_origin[0].X + center_x_ring_inner, points_rot_origin[0].Y,
          points_rot_origin[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin[3].X + center_x_ring_inner, points_rot_origin[3].Y,
          points_rot_origin[3].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[(int)index_x].X + center_x_ring_inner,
          points_rot_0[(int)index_x].Y, points_rot_0[(int)index_x].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[0].X + center_x_ring_inner, points_rot_0[0].Y,
          points_rot_0[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin[0].X + center_x_ring_inner, points_rot_origin[0].Y,
          points_rot_origin[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[(int)index_x].X + center_x_ring_inner,
          points_rot_0[(int)index_x].Y, points_rot_0[(int)index_x].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        // Two triangles over the four rectangle corners fill the full-height middle of the cap
        // between the arc centers.
        triangles[triPos++] = new jjkke(points_rot_origin_quad[0].X + center_x_ring_inner,
          points_rot_origin_quad[0].Y, points_rot_origin_quad[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin_quad[1].X + center_x_ring_inner,
          points_rot_origin_quad[1].Y, points_rot_origin_quad[1].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin_quad[2].X + center_x_ring_inner,
          points_rot_origin_quad[2].Y, points_rot_origin_quad[2].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin_quad[0].X + center_x_ring_inner,
          points_rot_origin_quad[0].Y, points_rot_origin_quad[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin_quad[2].X + center_x_ring_inner,
          points_rot_origin_quad[2].Y, points_rot_origin_quad[2].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin_quad[3].X + center_x_ring_inner,
          points_rot_origin_quad[3].Y, points_rot_origin_quad[3].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        // 2*xhamu+1 is the second arc's last point, and the next index is the third arc's first
        // point (9 and 10 for xhamu 4). Together with the second and third centers, they fill the
        // side strip on the xhamp edge.
        index = xhamu * 2 + 1;
        triangles[triPos++] = new jjkke(points_rot_origin[1].X + center_x_ring_inner, points_rot_origin[1].Y,
          points_rot_origin[1].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
          points_rot_0[index].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin[2].X + center_x_ring_inner, points_rot_origin[2].Y,
          points_rot_origin[2].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_origin[2].X + center_x_ring_inner, points_rot_origin[2].Y,
          points_rot_origin[2].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
          points_rot_0[index].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
          points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        Vector3[] next_step;
        //Now start creating the other points for the following four chunks. these consist of squares.
        next_step = new Vector3[points.Length];
        // Each pass builds one swept section. It rotates the profile to the section's far angle
        // and joins it to the trailing ring points_rot_0 with two triangles per profile edge. The
        // edges between arcs and the closing edge from the last point back to the first are
        // included.
        for (int j = 0; j < xhamt; j++)
        {
            // On the last section the angle is reset so the far ring lands on xhamw itself, not on
            // begin plus accumulated steps. This keeps it aligned with the end-cap hubs rotated by
            // xhamw.
            if (j == xhamt - 1) currentAngle = xhamw - arcSpan;
            Matrix rotMatrix = Matrix.RotationY((float)(currentAngle + arcSpan));
            // A fresh array is required on every pass. points_rot_0 is set to this array at the
            // end of the pass, so reusing one buffer would overwrite the trailing ring before the
            // next section reads it.
            next_step = new Vector3[points.Length];
            Vector3.TransformCoordinate(points, ref rotMatrix, next_step);
            // The first two triangles close the profile loop, joining the last point (fourth arc
            // end) to the first point (first arc start) between the two rings.
            index = 0;
            //One chunk of square is 6 vertexes.
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
              points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[points.Length - 1].X + center_x_ring_inner,
              next_step[points.Length - 1].Y, next_step[points.Length - 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
              next_step[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
              points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[points.Length - 1].X + center_x_ring_inner,
              points_rot_0[points.Length - 1].Y,
              points_rot_0[points.Length - 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[points.Length - 1].X + center_x_ring_inner,
              next_step[points.Length - 1].Y,
              next_step[points.Length - 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            // These are two triangles per segment of the first arc, from the trailing ring to the
            // new ring. After xhamu segments, index sits on the arc's last point.
            for (int k = 0; k < xhamu; k++)
            {
                triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
                  points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
                  next_step[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
                  points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
                  points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
                  next_step[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
                  next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                index++;
            }

            // This joins the first arc's end to the second arc's start, forming the strip along
            // the bottom face.
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
              points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
              next_step[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
              next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
              points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
              next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            //END of chunk.

            //SECOND CHUNK.+++++++++++++>>>
            for (int k = 0; k < xhamu; k++)
            {
                // index is advanced before use here, so these loops cover the second arc's
                // segments starting at xhamu+1. The same pattern repeats for the third and fourth
                // arcs.
                index++;
                triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
                  points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
                  next_step[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
                  points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
                  points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
                  next_step[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
                  next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
            }

            // This is the strip between the second arc's end and the third arc's start, along the
            // xhamp edge.
            index++;
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
              points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
              next_step[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
              next_step[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
              next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            //Third chunk.
            for (int k = 0; k < xhamu; k++)
            {
                index++;
                triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
                  points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
                  next_step[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
                  points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
                  points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
                  next_step[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
                  next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
            }

            // This is the strip along the top face, from the third arc's end to the fourth arc's
            // start.
            index++;
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
              points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
              next_step[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
              next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
              points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
              next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            //FOURTH CHUNK.----------------------------
            for (int k = 0; k < xhamu; k++)
            {
                // These are the fourth arc's segments. Its last segment reaches index+1 equal to
                // the final profile index, so every profile edge has been joined exactly once in
                // this pass.
                index++;
                triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner,
                  points_rot_0[index].Y, points_rot_0[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
                  next_step[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
                  points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
                  points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index].X + center_x_ring_inner, next_step[index].Y,
                  next_step[index].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
                triangles[triPos++] = new jjkke(next_step[index + 1].X + center_x_ring_inner,
                  next_step[index + 1].Y, next_step[index + 1].Z + center_z_ring,
                  0.0f, 0.0f, 0.0f, color);
            }

            // The new ring becomes the trailing ring of the next section and, after the loop, the
            // profile ring used by the end cap.
            points_rot_0 = next_step;
            currentAngle += arcSpan;
        }

        //Create the last side.
        index = 0;
        // The end cap uses the same fans, strips and rectangle as the start cap, built from
        // points_rot_0 at the end angle and the hubs in points_rot_90. Each triangle lists its
        // vertices in the reverse order of its start-cap counterpart.
        for (int k = 0; k < xhamu; k++)
        {
            triangles[triPos++] = new jjkke(points_rot_90[0].X + center_x_ring_inner, points_rot_90[0].Y,
              points_rot_90[0].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y
              , points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            index++;
        }

        index++;
        for (int k = 0; k < xhamu; k++)
        {
            triangles[triPos++] = new jjkke(points_rot_90[1].X + center_x_ring_inner, points_rot_90[1].Y,
              points_rot_90[1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y
              , points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            index++;
        }

        index++;
        for (int k = 0; k < xhamu; k++)
        {
            triangles[triPos++] = new jjkke(points_rot_90[2].X + center_x_ring_inner, points_rot_90[2].Y,
              points_rot_90[2].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y
              , points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            index++;
        }

        index++;
        for (int k = 0; k < xhamu; k++)
        {
            triangles[triPos++] = new jjkke(points_rot_90[3].X + center_x_ring_inner, points_rot_90[3].Y,
              points_rot_90[3].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
              points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y
              , points_rot_0[index].Z + center_z_ring,
              0.0f, 0.0f, 0.0f, color);
            index++;
        }

        // This side strip on the xhamq edge closes the end cap between the first and fourth arcs.
        index = points.Length - 1;
        triangles[triPos++] = new jjkke(points_rot_90[0].X + center_x_ring_inner, points_rot_90[0].Y,
          points_rot_90[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
          points_rot_0[index].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90[3].X + center_x_ring_inner, points_rot_90[3].Y,
          points_rot_90[3].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[0].X + center_x_ring_inner, points_rot_0[0].Y,
          points_rot_0[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
          points_rot_0[index].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90[0].X + center_x_ring_inner, points_rot_90[0].Y,
          points_rot_90[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        // This is the middle rectangle of the end cap, built from the corners rotated by xhamw.
        triangles[triPos++] = new jjkke(points_rot_90_quad[0].X + center_x_ring_inner,
          points_rot_90_quad[0].Y, points_rot_90_quad[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90_quad[2].X + center_x_ring_inner,
          points_rot_90_quad[2].Y, points_rot_90_quad[2].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90_quad[1].X + center_x_ring_inner,
          points_rot_90_quad[1].Y, points_rot_90_quad[1].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90_quad[0].X + center_x_ring_inner,
          points_rot_90_quad[0].Y, points_rot_90_quad[0].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90_quad[3].X + center_x_ring_inner,
          points_rot_90_quad[3].Y, points_rot_90_quad[3].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90_quad[2].X + center_x_ring_inner,
          points_rot_90_quad[2].Y, points_rot_90_quad[2].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        // This side strip on the xhamp edge runs between the second arc's last point and the third
        // arc's first point, as in the start cap.
        index = xhamu * 2 + 1;
        triangles[triPos++] = new jjkke(points_rot_90[1].X + center_x_ring_inner, points_rot_90[1].Y,
          points_rot_90[1].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90[2].X + center_x_ring_inner, points_rot_90[2].Y,
          points_rot_90[2].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
          points_rot_0[index].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_90[2].X + center_x_ring_inner, points_rot_90[2].Y,
          points_rot_90[2].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[index + 1].X + center_x_ring_inner,
          points_rot_0[index + 1].Y, points_rot_0[index + 1].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        triangles[triPos++] = new jjkke(points_rot_0[index].X + center_x_ring_inner, points_rot_0[index].Y,
          points_rot_0[index].Z + center_z_ring,
          0.0f, 0.0f, 0.0f, color);
        //Create geometry class instance and save data to one triangle.
        jjkjn returnData = new jjkjn(this);

        // The geometry holds the triangles array by reference. mtqkc receives that same array with
        // true only after every slot has been written.
        returnData.mtqam = jjkmv.mtqbt;
        returnData.mtqan = triangles;

        mtqkc(returnData.mtqan, true);

        return returnData;
    }

    /// <summary>
    /// Creates a user-defined 3D object. Points are set
    /// to be connected following the array order three
    /// by three, to form triangle meshes. The normal vector
    /// for each triangle is automatically calculated. Overrides
    /// base class.
    /// </summary>
    /// <param name="xhamp">Array of points of the object.</param>
    /// <param name="xhamq">Number of points in the array. If -1,
    /// all points are accounted for.</param>
    /// <param name="xhamr">Render state values to establish the outline.</param>
    /// <param name="xhams">Additional data with a transparent color generated for the outline.</param>
    /// <returns>The geometry data.</returns>
    public override jjksk mudwx(PointDouble3D[] xhamp, int xhamq, xwbyz xhamr, out jjksk xhams)
    {
        // data bundles the inputs and the output geometry. The per-index callback data.mtqnu is a
        // method on it and reaches them from there.
        osfgd data = new osfgd();
        data.mtqnt = xhamp;
        // xhamq is stored on data, but the vertex array below is sized from xhamp.Length, not from
        // xhamq.
        data.mtqmk = xhamq;

        data.mtqnf = new jjkjn(this);

        data.mtqnf.mtqam = jjkmv.mtqbt;
        int count = data.mtqnt.Length;
        data.mtqnf.mtqan = new jjkke[count];
        //Calculate vertexes.
        System.Threading.Tasks.Parallel.For(0, count, jjkim.mtpwk, new Action<int>(data.mtqnu));
        mtqkc(data.mtqnf.mtqan, true);

        //Outline
        if (xhamr.mtsql.A < 255)
        {
            // When the A component of xhamr.mtsql is below 255, a second geometry is built and
            // returned through xhams; otherwise xhams is null. It has the same mtqam and its own
            // array of equal length, filled by Array.Copy after mtqkc has run, and that copy is
            // passed to mtqkd.
            var outline = new jjkjn(this);

            outline.mtqam = data.mtqnf.mtqam;
            outline.mtqan = new jjkke[count];
            Array.Copy(data.mtqnf.mtqan, outline.mtqan, count);
            mtqkd(outline.mtqan);
            xhams = outline;
        }
        else
            xhams = null;

        return data.mtqnf;
    }

    /// <summary>
    /// Rotates a point set. Overrides base class.
    /// </summary>
    /// <param name="xhamp">Geometry data to be rotated.</param>
    /// <param name="xhamq">Matrix to rotate geometry data.</param>
    /// <param name="xhamr">If the geometry data or outline data is
    /// in array, out array is set to null.otherwise null.</param>
    /// <param name="xhams">If the geometry data or the outline data is
    /// in rotated out arrays and the object is
    /// rotated the out arrays are set to null.</param>
    public override void mttgz(jjksk xhamp, ref Matrix xhamq, ref Vector3[]
      xhamr, ref Vector3[] xhams)
    {
        // Anything that is not a jjkjn, including null, returns at once and leaves both ref arrays
        // unchanged.
        var geometry = xhamp as jjkjn;

        if (geometry is null) return;

        Vector3 transformed;

        // mtqaq takes precedence over mtqan. When it is present, only xhamr is filled and xhams is
        // set to null, so a caller can check which array is non-null to see which vertex set was
        // transformed.
        if (geometry.mtqaq != null)
        {
            xhams = null;
            int count = geometry.mtqaq.Length;
            // The caller's array is reused when its length matches the vertex count, so repeated
            // calls on the same geometry allocate nothing. A null or mismatched array is replaced.
            if (xhamr == null || count != xhamr.Length)
                xhamr = new Vector3[count];

            jjkkg[] vertices = geometry.mtqaq;

            for (int i = 0; i < count; i++)
            {
                // Each vertex position mtpzl is transformed by xhamq, and only X, Y and Z are
                // written into the existing output element.
                Vector3.Transform(ref vertices[i].mtpzl, ref xhamq, out transformed);
                xhamr[i].X = transformed.X;
                xhamr[i].Y = transformed.Y;
                xhamr[i].Z = transformed.Z;
            }
        }
        else if (geometry.mtqan != null)
        {
            // This is the mtqan fallback with the roles swapped: xhams receives the positions and
            // xhamr is cleared. When both vertex arrays are null, neither output changes.
            xhamr = null;
            int count = geometry.mtqan.Length;
            if (xhams == null || count != xhams.Length) xhams = new Vector3[count];
            jjkke[] vertices = geometry.mtqan;
            for (int i = 0; i < count; i++)
            {
                Vector3.Transform(ref vertices[i].mtpzl, ref xhamq, out transformed);
                xhams[i].X = transformed.X;
                xhams[i].Y = transformed.Y;
                xhams[i].Z = transformed.Z;
            }
        }
    }

    /// <summary>
    /// Creates a user-defined 3D object. Coordinates are set
    /// to be connected following the array order three by
    /// three, to form triangle meshes. Overrides base class.
    /// </summary>
    /// <param name="xhamp">Array of points of the object.</param>
    /// <param name="xhamq">Users can define other kinds of normal
    /// vector instead of the ones automatically calculated
    /// of the object.</param>
    /// <returns>The geometry data.</returns>
    public override jjksk mudwy(PointFloat3DNormal[] xhamp,
      PointFloat3DNormal[] xhamq)
    {
        // data bundles both input arrays and the output geometry for the two per-index callbacks,
        // mtqny and mtqnz.
        osfge data = new osfge();
        data.mtqnv = xhamp;
        data.mtqnx = xhamq;
        // mttvs is applied to the input point array, with two true flags, before any callback
        // reads that array.
        mttvs(data.mtqnv, true, true);
        data.mtqnf = new jjkjn(this);

        data.mtqnf.mtqam = jjkmv.mtqbt;
        int pointCount = data.mtqnv.Length;
        // xhamq may be null; it then adds no slots and the second parallel loop runs zero times.
        int extraCount = 0;
        if (data.mtqnx != null) extraCount = data.mtqnx.Length;

        // One array holds both sets: slots 0..pointCount-1 are filled for xhamp by mtqny, and the
        // remaining extraCount slots are sized for xhamq.
        data.mtqnf.mtqan = new jjkke[pointCount + extraCount];
        // mtqny handles each index concurrently under jjkim.mtpwk, and the call returns only when
        // all indices are done.
        System.Threading.Tasks.Parallel.For(0, pointCount, jjkim.mtpwk, new Action<int>(data.mtqny));

        // mtqnw is assigned before the second loop starts, so every mtqnz call sees pointCount,
        // the first slot after xhamp's vertices.
        data.mtqnw = pointCount;
        System.Threading.Tasks.Parallel.For(0, extraCount, jjkim.mtpwk, new Action<int>(data.mtqnz));

        return data.mtqnf;
    }

    /// <summary>
    /// Calculates least distance between the given point
    /// and geometry data. Overrides base class.
    /// </summary>
    /// <param name="xhamp">Geometry data to measure the distance with to the point.</param>
    /// <param name="xhamq">Point to be measured.</param>
    /// <param name="xhamr">Least distance.</param>
    /// <returns>NaN, or when calculation can not be done.</returns>
    public override float mudwz(jjksk xhamp, ref Vector3 xhamq, ref float
      xhamr)
    {
        // Input that is not a jjkjn returns NaN without touching xhamr.
        var geometry = xhamp as jjkjn;
        if (geometry != null)
        {
            float distance = float.NaN;
            jjkke[] vertices = geometry.mtqan;
            int count = vertices.Length;
            // xhamr starts at float.MaxValue and keeps the smallest DistanceSquared found, so it
            // holds a squared value. An empty vertex array leaves it at float.MaxValue.
            xhamr = float.MaxValue;
            for (int i = 0; i < count; i++)
            {
                // Squared distance needs no square root and orders points the same way as true
                // distance: distances 2 and 3 compare as 4 and 9.
                distance = Vector3.DistanceSquared(xhamq, vertices[i].mtpzl);
                if (distance < xhamr)
                    xhamr = distance;
            }
            return distance;
        }
        return float.NaN;
    }
}
