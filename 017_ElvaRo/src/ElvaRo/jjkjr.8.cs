/*
 * Turns polylines into filled triangle lists, maps a line request to a pattern scale before
 * handing it to mudwd, and hit-tests geometry both as a 2D point inside triangles and as a ray
 * through a chain of nodes. mtqjw builds one quad per segment plus a two-triangle joint at each
 * inner point, carrying a per-point value into every vertex. mueam searches the first usable
 * vertex array of a jjkjo mesh triangle by triangle, rejecting most triangles with a bounding-box
 * check before asking mttve for the exact test. muean walks nodes through mttsq, feeds each
 * triangle to mttwo with a vertex number that runs on across meshes, and reports the smallest
 * distance from the transformed nearest hit to mttub. The instance fields these methods read are
 * mtqck and mttub, and only muean reads them.
 */
using ElvaRo.Tools;
using SharpDX;
using SharpDX.Direct3D9;
using System;
using Buffer = SharpDX.Direct3D9.Buffer;
using SharpDX.Mathematics.Interop;

namespace ElvaRo
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;

    internal partial class jjkjr : RenderingEngineBase
    {
        /// <summary>
        /// Builds a non-indexed triangle list for a polyline of width lineWidth, where each vertex
        /// gets X in mtpzo, Y in mtpzp and the matching entry of values in mtpzn. Segments and
        /// joints alternate in the output: segment 0, joint at point 1, segment 1, joint at point
        /// 2, and so on. Returns null when there are fewer than two points or when values does not
        /// hold exactly one entry per point.
        /// </summary>
        private jjkju[] mtqjw(PointFloat[] points, float lineWidth, float[] values)
        {
            int length = points.Length;
            if (length < 2)
            {
                //At least two points needed to draw a line
                return null;
            }
            // A null values array and a values array of the wrong length both give null, the same
            // result as too few points, so callers cannot tell these failures apart.
            if (values == null || values.Length != points.Length)
            {
                return null;
            }
            int segmentCount = length - 1;
            // Each segment needs 6 vertices and each of the segmentCount - 1 inner joints needs 6
            // more, which gives 12 * (segmentCount - 1) + 6. For 2 points this is 6 and for 4
            // points it is 30, and the loop fills every slot exactly.
            jjkju[] vertices = new jjkju[(segmentCount - 1) * 12 + 6];
            // The current segment (start, end and their upper and lower edge points) and the
            // following segment (the next* values) are both kept, so each segment's edges are
            // computed once, as "next", and then reused as "current" on the following pass.
            PointFloat start = default(PointFloat);
            PointFloat startUpper = default(PointFloat);
            PointFloat startLower = default(PointFloat);
            PointFloat end = default(PointFloat);
            PointFloat endUpper = default(PointFloat);
            PointFloat endLower = default(PointFloat);
            PointFloat nextStart = default(PointFloat);
            PointFloat nextStartUpper = default(PointFloat);
            PointFloat nextStartLower = default(PointFloat);
            PointFloat nextEnd = default(PointFloat);
            PointFloat nextEndUpper = default(PointFloat);
            PointFloat nextEndLower = default(PointFloat);
            // joint1 to joint6 hold the two triangles that close the gap at the shared point
            // between the current and next segment. They are filled on one pass and written on the
            // next.
            PointFloat joint1 = default(PointFloat);
            PointFloat joint2 = default(PointFloat);
            PointFloat joint3 = default(PointFloat);
            PointFloat joint4 = default(PointFloat);
            PointFloat joint5 = default(PointFloat);
            PointFloat joint6 = default(PointFloat);
            // angle and nextAngle are only reassigned for segments of non-zero length, so a
            // zero-length segment inherits the last computed direction, and a zero-length first
            // segment uses 0, which is horizontal.
            float angle = 0f;
            float nextAngle = 0f;
            float halfWidth = lineWidth / 2f;
            float offsetX, offsetY;
            int index = 0;
            // Set once the current segment has a following one, so that the joint is written after
            // this segment's quad, at the start of the next pass.
            bool pendingJoint = false;
            float startValue = 0f;
            float endValue = 0f;
            // index advances by 6 for every quad and every joint, so its position always matches
            // the layout that the array size assumes.
            for (int i = 0; i < segmentCount; i++)
            {
                bool isLast = i == segmentCount - 1;
                if (pendingJoint)
                {
                    // The joint's six vertices form the triangles (endUpper, nextStartUpper, end)
                    // and (end, nextStartLower, endLower), and all of them carry the single value
                    // of the shared point.
                    vertices[index].mtpzo = joint1.X;
                    vertices[index].mtpzp = joint1.Y;
                    vertices[index].mtpzn = endValue;
                    index++;
                    vertices[index].mtpzo = joint2.X;
                    vertices[index].mtpzp = joint2.Y;
                    vertices[index].mtpzn = endValue;
                    index++;
                    vertices[index].mtpzo = joint3.X;
                    vertices[index].mtpzp = joint3.Y;
                    vertices[index].mtpzn = endValue;
                    index++;
                    vertices[index].mtpzo = joint4.X;
                    vertices[index].mtpzp = joint4.Y;
                    vertices[index].mtpzn = endValue;
                    index++;
                    vertices[index].mtpzo = joint5.X;
                    vertices[index].mtpzp = joint5.Y;
                    vertices[index].mtpzn = endValue;
                    index++;
                    vertices[index].mtpzo = joint6.X;
                    vertices[index].mtpzp = joint6.Y;
                    vertices[index].mtpzn = endValue;
                    index++;
                    // Cleared here so a joint is written only once, and it is set again below only
                    // if another segment follows.
                    pendingJoint = false;
                }
                // Only the first segment is computed from the input here. Every later segment was
                // already computed as "next" on the pass before it.
                if (i == 0)
                {
                    start = points[i];
                    end = points[i + 1];
                    startValue = values[i];
                    endValue = values[i + 1];
                    // Identical endpoints would make Atan2 meaningless, so angle keeps its prior
                    // value of 0 and the degenerate segment is widened as if horizontal.
                    if (start.X != end.X || start.Y != end.Y)
                    {
                        float dx = end.X - start.X;
                        angle = (float)Math.Atan2(end.Y - start.Y, dx);
                    }
                    // offsetX is halfWidth * sin(angle), and offsetY
                    // is -halfWidth * cos(angle). Together they give the perpendicular offset
                    // from the centre line to each edge. At angle 0 the offset is (0, -halfWidth),
                    // so a horizontal line gets edges halfWidth above and below it.
                    offsetX = halfWidth * (float)Math.Sin(angle);
                    offsetY = -halfWidth * (float)Math.Cos(angle);
                    // Upper edge points are the centre point plus the offset and lower edge points
                    // are the centre point minus it. For (0,0) to (10,0) with lineWidth 4,
                    // halfWidth is 2 and the offset is (0,-2), which gives startUpper (0,-2),
                    // startLower (0,2), endUpper (10,-2) and endLower (10,2).
                    startUpper.X = start.X + offsetX;
                    startUpper.Y = start.Y + offsetY;
                    endUpper.X = end.X + offsetX;
                    endUpper.Y = end.Y + offsetY;
                    startLower.X = start.X - offsetX;
                    startLower.Y = start.Y - offsetY;
                    endLower.X = end.X - offsetX;
                    endLower.Y = end.Y - offsetY;
                }
                else
                {
                    // Takes over the geometry computed as "next" on the previous pass, including
                    // its angle, so no trigonometry is repeated for this segment.
                    angle = nextAngle;
                    start = nextStart;
                    end = nextEnd;
                    startUpper = nextStartUpper;
                    endUpper = nextEndUpper;
                    startLower = nextStartLower;
                    endLower = nextEndLower;
                    // The start value of a later segment is the end value of the one before it,
                    // because both belong to the same shared point.
                    startValue = endValue;
                    endValue = values[i + 1];
                }
                // For every segment except the last, this computes the following segment's edges
                // and the joint between the two. The last segment has no point i + 2, so it gets
                // no joint.
                if (!isLast)
                {
                    nextStart = end;
                    nextEnd = points[i + 2];
                    // A zero-length next segment keeps the previous nextAngle, so it takes the
                    // direction of the last segment that had length. Its upper and lower points
                    // then lie on the shared point's offsets.
                    if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
                    {
                        float dx = nextEnd.X - nextStart.X;
                        nextAngle = (float)Math.Atan2(nextEnd.Y - nextStart.Y, dx);
                    }
                    offsetX = halfWidth * (float)Math.Sin(nextAngle);
                    offsetY = -halfWidth * (float)Math.Cos(nextAngle);
                    nextStartUpper.X = nextStart.X + offsetX;
                    nextStartUpper.Y = nextStart.Y + offsetY;
                    nextEndUpper.X = nextEnd.X + offsetX;
                    nextEndUpper.Y = nextEnd.Y + offsetY;
                    nextStartLower.X = nextStart.X - offsetX;
                    nextStartLower.Y = nextStart.Y - offsetY;
                    nextEndLower.X = nextEnd.X - offsetX;
                    nextEndLower.Y = nextEnd.Y - offsetY;
                    // Each joint triangle pairs the current segment's end edge with the next
                    // segment's start edge around the centre point end: one triangle on the upper
                    // side and one on the lower side. Whichever side is on the outside of the bend
                    // fills the wedge left open between the two quads.
                    joint1 = endUpper;
                    joint2 = nextStartUpper;
                    joint3 = end;
                    joint4 = end;
                    joint5 = nextStartLower;
                    joint6 = endLower;
                    // Deferred rather than written now, because this segment's own quad has to
                    // come first in the output order.
                    pendingJoint = true;
                }
                // The segment quad is the triangle (startUpper, endLower, startLower) followed by
                // (startUpper, endUpper, endLower). Start corners get startValue and end corners
                // get endValue, so the value is interpolated along the segment.
                vertices[index].mtpzo = startUpper.X;
                vertices[index].mtpzp = startUpper.Y;
                vertices[index].mtpzn = startValue;
                index++;
                vertices[index].mtpzo = endLower.X;
                vertices[index].mtpzp = endLower.Y;
                vertices[index].mtpzn = endValue;
                index++;
                vertices[index].mtpzo = startLower.X;
                vertices[index].mtpzp = startLower.Y;
                vertices[index].mtpzn = startValue;
                index++;
                // The second triangle of the quad shares the diagonal from startUpper to endLower
                // with the first one.
                vertices[index].mtpzo = startUpper.X;
                vertices[index].mtpzp = startUpper.Y;
                vertices[index].mtpzn = startValue;
                index++;
                vertices[index].mtpzo = endUpper.X;
                vertices[index].mtpzp = endUpper.Y;
                vertices[index].mtpzn = endValue;
                index++;
                vertices[index].mtpzo = endLower.X;
                vertices[index].mtpzp = endLower.Y;
                vertices[index].mtpzn = endValue;
                index++;
            }
            // At this point index equals vertices.Length. For 3 points that is 6 for segment 0, 6
            // for the joint and 6 for segment 1, which makes 18.
            return vertices;
        }

        /// <summary>
        /// Validates the points, turns patternType and lineWidth into an integer pattern scale, and
        /// delegates to mudwd with jjknk.mtsld. The geometry that mudwd produces through its ref
        /// argument is what gets returned.
        /// </summary>
        public override jjksk mttel(int lineWidth, PointFloat[] points, bool closed, float thickness, jjkmw patternType, jjkmx lineStyle, int layer, jjkna mode, bool optionA, bool optionB)
        {
            // Null or single-point input returns null without calling mudwd.
            if (points == null || points.Length < 2)
            {
                return null;
            }
            // The type passed on is mtskd for every input, whatever patternType is. patternType
            // only decides patternScale.
            jjkmw type = jjkmw.mtskd;
            int patternScale = 0;
            // Scale per pattern: mtsiy gives twice lineWidth, mtska gives 9, mtsjy gives lineWidth
            // / 5 rounded, mtskd gives 1, mtskb gives 8, and any other pattern keeps 0.
            if (patternType == jjkmw.mtsiy)
            {
                // For example, lineWidth 6 gives a scale of 12.
                patternScale = 2 * lineWidth;
            }
            else if (patternType == jjkmw.mtska)
            {
                patternScale = 9;
            }
            else if (patternType == jjkmw.mtsjy)
            {
                // lineWidth 12 gives Math.Round(2.4) = 2, and lineWidth 2 gives Math.Round(0.4) =
                // 0. An int divided by 5.0 never ends in .5, so the midpoint rule of Math.Round
                // never comes into play.
                patternScale = (int)Math.Round((double)lineWidth / 5.0);
            }
            else if (patternType == jjkmw.mtskd)
            {
                patternScale = 1;
            }
            else if (patternType == jjkmw.mtskb)
            {
                patternScale = 8;
            }
            // Starts as null, so the method returns null unless mudwd assigns a result through the
            // ref argument.
            jjksk produced = null;
            // lineWidth itself is not passed on. It reaches mudwd only through patternScale, and
            // closed, thickness, lineStyle, layer, mode and both options are forwarded unchanged.
            mudwd(jjknk.mtsld, ref produced, points, closed, thickness, type, patternScale, lineStyle, layer, mode, optionA, optionB, false);
            return produced;
        }

        /// <summary>
        /// Tests whether the 2D point (x, y) lies in a triangle of a jjkjo mesh and returns on the
        /// first triangle mttve accepts. triangleIndex is that triangle's ordinal within its index
        /// or vertex list. Only mesh kinds mtqbt and mtqbw are searched, and every other geometry
        /// returns false.
        /// </summary>
        public override bool mueam(jjksk geometry, float x, float y, float tolerance, out int triangleIndex)
        {
            // Stays -1 on every path that returns false.
            triangleIndex = -1;
            // Only x is checked for NaN. A NaN x would fail every comparison in the box tests
            // below.
            if (float.IsNaN(x))
            {
                return false;
            }
            // The as cast yields null for any geometry that is not a jjkjo, and such geometry is
            // reported as no hit rather than raising an error.
            jjkjo mesh = geometry as jjkjo;
            if (mesh == null)
            {
                return false;
            }
            // All Z components stay 0, so mttve works in the XY plane and any depth in the
            // vertices is ignored.
            Vector3 corner1 = default(Vector3);
            corner1.Z = 0f;
            Vector3 corner2 = default(Vector3);
            corner2.Z = 0f;
            Vector3 corner3 = default(Vector3);
            corner3.Z = 0f;
            Vector3 point = default(Vector3);
            point.X = x;
            point.Y = y;
            point.Z = 0f;
            // Kinds other than the two cases below skip straight to the final return false.
            switch (mesh.mtqam)
            {
                case jjkmv.mtqbt:
                    {
                        // Vertex arrays are tried in a fixed order, mtqao, then mtqbi, then mtqbj,
                        // each only if it has at least 3 entries. Only the first array that
                        // qualifies is searched, even when it yields no hit.
                        if (mesh.mtqao != null && mesh.mtqao.Length >= 3)
                        {
                            // The 32-bit index list mtqaf takes priority over the 16-bit mtqae,
                            // and with neither present the vertices are read in consecutive
                            // triples.
                            if (mesh.mtqaf != null)
                            {
                                uint[] indices = mesh.mtqaf;
                                jjkjw[] vertices = mesh.mtqao;
                                int indexCount = indices.Length;
                                // The loop reads k + 1 and k + 2, so the index count must be a
                                // multiple of three.
                                for (int k = 0; k < indexCount; k += 3)
                                {
                                    // These four tests skip a triangle when the point is strictly
                                    // left of, right of, above or below all three of its vertices.
                                    // A point on the box edge passes through, and tolerance plays
                                    // no part, so only points inside or on the bounding box ever
                                    // reach mttve.
                                    if (x < vertices[(int)indices[k]].mtpzo && x < vertices[(int)indices[k + 1]].mtpzo && x < vertices[(int)indices[k + 2]].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[k]].mtpzo < x && vertices[(int)indices[k + 1]].mtpzo < x && vertices[(int)indices[k + 2]].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[(int)indices[k]].mtpzp && y < vertices[(int)indices[k + 1]].mtpzp && y < vertices[(int)indices[k + 2]].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[k]].mtpzp < y && vertices[(int)indices[k + 1]].mtpzp < y && vertices[(int)indices[k + 2]].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    // Copies the corners into the reused Vector3 locals, changing
                                    // only X and Y so Z stays 0.
                                    corner1.X = vertices[(int)indices[k]].mtpzo;
                                    corner1.Y = vertices[(int)indices[k]].mtpzp;
                                    corner2.X = vertices[(int)indices[k + 1]].mtpzo;
                                    corner2.Y = vertices[(int)indices[k + 1]].mtpzp;
                                    corner3.X = vertices[(int)indices[k + 2]].mtpzo;
                                    corner3.Y = vertices[(int)indices[k + 2]].mtpzp;
                                    // mttve makes the exact decision using tolerance. The first
                                    // accepted triangle wins, and k / 3 turns the index position
                                    // into a triangle number: k = 9 is triangle 3.
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = k / 3;
                                        return true;
                                    }
                                }
                            }
                            else if (mesh.mtqae != null)
                            {
                                // This branch is the same search as above, using 16-bit indices.
                                // It is reached only when mtqaf is null.
                                ushort[] indices = mesh.mtqae;
                                jjkjw[] vertices = mesh.mtqao;
                                int indexCount = indices.Length;
                                for (int m = 0; m < indexCount; m += 3)
                                {
                                    if (x < vertices[(int)indices[m]].mtpzo && x < vertices[(int)indices[m + 1]].mtpzo && x < vertices[(int)indices[m + 2]].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[m]].mtpzo < x && vertices[(int)indices[m + 1]].mtpzo < x && vertices[(int)indices[m + 2]].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[(int)indices[m]].mtpzp && y < vertices[(int)indices[m + 1]].mtpzp && y < vertices[(int)indices[m + 2]].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[m]].mtpzp < y && vertices[(int)indices[m + 1]].mtpzp < y && vertices[(int)indices[m + 2]].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[(int)indices[m]].mtpzo;
                                    corner1.Y = vertices[(int)indices[m]].mtpzp;
                                    corner2.X = vertices[(int)indices[m + 1]].mtpzo;
                                    corner2.Y = vertices[(int)indices[m + 1]].mtpzp;
                                    corner3.X = vertices[(int)indices[m + 2]].mtpzo;
                                    corner3.Y = vertices[(int)indices[m + 2]].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = m / 3;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // Without an index list, every three consecutive vertices form one
                                // triangle, and l / 3 numbers the triangles in the same way as the
                                // indexed branches.
                                jjkjw[] vertices = mesh.mtqao;
                                int vertexCount = mesh.mtqao.Length;
                                for (int l = 0; l < vertexCount; l += 3)
                                {
                                    if (x < vertices[l].mtpzo && x < vertices[l + 1].mtpzo && x < vertices[l + 2].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[l].mtpzo < x && vertices[l + 1].mtpzo < x && vertices[l + 2].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[l].mtpzp && y < vertices[l + 1].mtpzp && y < vertices[l + 2].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[l].mtpzp < y && vertices[l + 1].mtpzp < y && vertices[l + 2].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[l].mtpzo;
                                    corner1.Y = vertices[l].mtpzp;
                                    corner2.X = vertices[l + 1].mtpzo;
                                    corner2.Y = vertices[l + 1].mtpzp;
                                    corner3.X = vertices[l + 2].mtpzo;
                                    corner3.Y = vertices[l + 2].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = l / 3;
                                        return true;
                                    }
                                }
                            }
                        }
                        else if (mesh.mtqbi != null && mesh.mtqbi.Length >= 3)
                        {
                            // This branch is used only when mtqao is null or has fewer than 3
                            // vertices. The index priority and box tests are the same as for
                            // mtqao, applied to jjkjt vertices.
                            jjkjt[] vertices = mesh.mtqbi;
                            if (mesh.mtqaf != null)
                            {
                                uint[] indices = mesh.mtqaf;
                                int indexCount = indices.Length;
                                for (int j = 0; j < indexCount; j += 3)
                                {
                                    if (x < vertices[(int)indices[j]].mtpzo && x < vertices[(int)indices[j + 1]].mtpzo && x < vertices[(int)indices[j + 2]].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[j]].mtpzo < x && vertices[(int)indices[j + 1]].mtpzo < x && vertices[(int)indices[j + 2]].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[(int)indices[j]].mtpzp && y < vertices[(int)indices[j + 1]].mtpzp && y < vertices[(int)indices[j + 2]].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[j]].mtpzp < y && vertices[(int)indices[j + 1]].mtpzp < y && vertices[(int)indices[j + 2]].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[(int)indices[j]].mtpzo;
                                    corner1.Y = vertices[(int)indices[j]].mtpzp;
                                    corner2.X = vertices[(int)indices[j + 1]].mtpzo;
                                    corner2.Y = vertices[(int)indices[j + 1]].mtpzp;
                                    corner3.X = vertices[(int)indices[j + 2]].mtpzo;
                                    corner3.Y = vertices[(int)indices[j + 2]].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = j / 3;
                                        return true;
                                    }
                                }
                            }
                            else if (mesh.mtqae != null)
                            {
                                ushort[] indices = mesh.mtqae;
                                int indexCount = indices.Length;
                                for (int j = 0; j < indexCount; j += 3)
                                {
                                    if (x < vertices[(int)indices[j]].mtpzo && x < vertices[(int)indices[j + 1]].mtpzo && x < vertices[(int)indices[j + 2]].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[j]].mtpzo < x && vertices[(int)indices[j + 1]].mtpzo < x && vertices[(int)indices[j + 2]].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[(int)indices[j]].mtpzp && y < vertices[(int)indices[j + 1]].mtpzp && y < vertices[(int)indices[j + 2]].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[j]].mtpzp < y && vertices[(int)indices[j + 1]].mtpzp < y && vertices[(int)indices[j + 2]].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[(int)indices[j]].mtpzo;
                                    corner1.Y = vertices[(int)indices[j]].mtpzp;
                                    corner2.X = vertices[(int)indices[j + 1]].mtpzo;
                                    corner2.Y = vertices[(int)indices[j + 1]].mtpzp;
                                    corner3.X = vertices[(int)indices[j + 2]].mtpzo;
                                    corner3.Y = vertices[(int)indices[j + 2]].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = j / 3;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                int vertexCount = vertices.Length;
                                for (int j = 0; j < vertexCount; j += 3)
                                {
                                    if (x < vertices[j].mtpzo && x < vertices[j + 1].mtpzo && x < vertices[j + 2].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[j].mtpzo < x && vertices[j + 1].mtpzo < x && vertices[j + 2].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[j].mtpzp && y < vertices[j + 1].mtpzp && y < vertices[j + 2].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[j].mtpzp < y && vertices[j + 1].mtpzp < y && vertices[j + 2].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[j].mtpzo;
                                    corner1.Y = vertices[j].mtpzp;
                                    corner2.X = vertices[j + 1].mtpzo;
                                    corner2.Y = vertices[j + 1].mtpzp;
                                    corner3.X = vertices[j + 2].mtpzo;
                                    corner3.Y = vertices[j + 2].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = j / 3;
                                        return true;
                                    }
                                }
                            }
                        }
                        else if (mesh.mtqbj != null && mesh.mtqbj.Length >= 3)
                        {
                            // This is the last fallback for mtqbt and uses the jjkju layout that
                            // mtqjw produces. A non-indexed list from mtqjw is searched in its
                            // emitted triples.
                            jjkju[] vertices = mesh.mtqbj;
                            if (mesh.mtqaf != null)
                            {
                                uint[] indices = mesh.mtqaf;
                                int indexCount = indices.Length;
                                for (int i = 0; i < indexCount; i += 3)
                                {
                                    if (x < vertices[(int)indices[i]].mtpzo && x < vertices[(int)indices[i + 1]].mtpzo && x < vertices[(int)indices[i + 2]].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[i]].mtpzo < x && vertices[(int)indices[i + 1]].mtpzo < x && vertices[(int)indices[i + 2]].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[(int)indices[i]].mtpzp && y < vertices[(int)indices[i + 1]].mtpzp && y < vertices[(int)indices[i + 2]].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[i]].mtpzp < y && vertices[(int)indices[i + 1]].mtpzp < y && vertices[(int)indices[i + 2]].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[(int)indices[i]].mtpzo;
                                    corner1.Y = vertices[(int)indices[i]].mtpzp;
                                    corner2.X = vertices[(int)indices[i + 1]].mtpzo;
                                    corner2.Y = vertices[(int)indices[i + 1]].mtpzp;
                                    corner3.X = vertices[(int)indices[i + 2]].mtpzo;
                                    corner3.Y = vertices[(int)indices[i + 2]].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else if (mesh.mtqae != null)
                            {
                                ushort[] indices = mesh.mtqae;
                                int indexCount = indices.Length;
                                for (int i = 0; i < indexCount; i += 3)
                                {
                                    if (x < vertices[(int)indices[i]].mtpzo && x < vertices[(int)indices[i + 1]].mtpzo && x < vertices[(int)indices[i + 2]].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[i]].mtpzo < x && vertices[(int)indices[i + 1]].mtpzo < x && vertices[(int)indices[i + 2]].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[(int)indices[i]].mtpzp && y < vertices[(int)indices[i + 1]].mtpzp && y < vertices[(int)indices[i + 2]].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[i]].mtpzp < y && vertices[(int)indices[i + 1]].mtpzp < y && vertices[(int)indices[i + 2]].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[(int)indices[i]].mtpzo;
                                    corner1.Y = vertices[(int)indices[i]].mtpzp;
                                    corner2.X = vertices[(int)indices[i + 1]].mtpzo;
                                    corner2.Y = vertices[(int)indices[i + 1]].mtpzp;
                                    corner3.X = vertices[(int)indices[i + 2]].mtpzo;
                                    corner3.Y = vertices[(int)indices[i + 2]].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                int vertexCount = vertices.Length;
                                for (int i = 0; i < vertexCount; i += 3)
                                {
                                    if (x < vertices[i].mtpzo && x < vertices[i + 1].mtpzo && x < vertices[i + 2].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[i].mtpzo < x && vertices[i + 1].mtpzo < x && vertices[i + 2].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[i].mtpzp && y < vertices[i + 1].mtpzp && y < vertices[i + 2].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[i].mtpzp < y && vertices[i + 1].mtpzp < y && vertices[i + 2].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[i].mtpzo;
                                    corner1.Y = vertices[i].mtpzp;
                                    corner2.X = vertices[i + 1].mtpzo;
                                    corner2.Y = vertices[i + 1].mtpzp;
                                    corner3.X = vertices[i + 2].mtpzo;
                                    corner3.Y = vertices[i + 2].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                        }
                        // Reached when no array qualifies or no triangle matches, and control
                        // falls to the final return false.
                        break;
                    }
                case jjkmv.mtqbw:
                    {
                        // For mtqbw only mtqbn is searched, and it also needs at least 3 vertices.
                        if (mesh.mtqbn != null && mesh.mtqbn.Length >= 3)
                        {
                            jjkkn[] vertices = mesh.mtqbn;
                            if (mesh.mtqaf != null)
                            {
                                uint[] indices = mesh.mtqaf;
                                int indexCount = indices.Length;
                                for (int j = 0; j < indexCount; j += 3)
                                {
                                    if (x < vertices[(int)indices[j]].mtpzo && x < vertices[(int)indices[j + 1]].mtpzo && x < vertices[(int)indices[j + 2]].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[j]].mtpzo < x && vertices[(int)indices[j + 1]].mtpzo < x && vertices[(int)indices[j + 2]].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[(int)indices[j]].mtpzp && y < vertices[(int)indices[j + 1]].mtpzp && y < vertices[(int)indices[j + 2]].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[j]].mtpzp < y && vertices[(int)indices[j + 1]].mtpzp < y && vertices[(int)indices[j + 2]].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[(int)indices[j]].mtpzo;
                                    corner1.Y = vertices[(int)indices[j]].mtpzp;
                                    corner2.X = vertices[(int)indices[j + 1]].mtpzo;
                                    corner2.Y = vertices[(int)indices[j + 1]].mtpzp;
                                    corner3.X = vertices[(int)indices[j + 2]].mtpzo;
                                    corner3.Y = vertices[(int)indices[j + 2]].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = j / 3;
                                        return true;
                                    }
                                }
                            }
                            else if (mesh.mtqae != null)
                            {
                                ushort[] indices = mesh.mtqae;
                                int indexCount = indices.Length;
                                for (int j = 0; j < indexCount; j += 3)
                                {
                                    if (x < vertices[(int)indices[j]].mtpzo && x < vertices[(int)indices[j + 1]].mtpzo && x < vertices[(int)indices[j + 2]].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[j]].mtpzo < x && vertices[(int)indices[j + 1]].mtpzo < x && vertices[(int)indices[j + 2]].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < vertices[(int)indices[j]].mtpzp && y < vertices[(int)indices[j + 1]].mtpzp && y < vertices[(int)indices[j + 2]].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (vertices[(int)indices[j]].mtpzp < y && vertices[(int)indices[j + 1]].mtpzp < y && vertices[(int)indices[j + 2]].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[(int)indices[j]].mtpzo;
                                    corner1.Y = vertices[(int)indices[j]].mtpzp;
                                    corner2.X = vertices[(int)indices[j + 1]].mtpzo;
                                    corner2.Y = vertices[(int)indices[j + 1]].mtpzp;
                                    corner3.X = vertices[(int)indices[j + 2]].mtpzo;
                                    corner3.Y = vertices[(int)indices[j + 2]].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = j / 3;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                int vertexCount = vertices.Length;
                                for (int j = 0; j < vertexCount; j += 3)
                                {
                                    // mesh.mtqbn is the same array as vertices here, so the box
                                    // test and the corners read identical data.
                                    if (x < mesh.mtqbn[j].mtpzo && x < mesh.mtqbn[j + 1].mtpzo && x < mesh.mtqbn[j + 2].mtpzo)
                                    {
                                        continue;
                                    }
                                    if (mesh.mtqbn[j].mtpzo < x && mesh.mtqbn[j + 1].mtpzo < x && mesh.mtqbn[j + 2].mtpzo < x)
                                    {
                                        continue;
                                    }
                                    if (y < mesh.mtqbn[j].mtpzp && y < mesh.mtqbn[j + 1].mtpzp && y < mesh.mtqbn[j + 2].mtpzp)
                                    {
                                        continue;
                                    }
                                    if (mesh.mtqbn[j].mtpzp < y && mesh.mtqbn[j + 1].mtpzp < y && mesh.mtqbn[j + 2].mtpzp < y)
                                    {
                                        continue;
                                    }
                                    corner1.X = vertices[j].mtpzo;
                                    corner1.Y = vertices[j].mtpzp;
                                    corner2.X = vertices[j + 1].mtpzo;
                                    corner2.Y = vertices[j + 1].mtpzp;
                                    corner3.X = vertices[j + 2].mtpzo;
                                    corner3.Y = vertices[j + 2].mtpzp;
                                    if (mttve(corner1, corner2, corner3, point, tolerance))
                                    {
                                        triangleIndex = j / 3;
                                        return true;
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            // Reached on every miss, including unknown mesh kinds, with triangleIndex still -1.
            return false;
        }

        /// <summary>
        /// Every call sets distance to 0 and returns false, whatever the arguments are.
        /// </summary>
        public override bool mttgf(jjksz item, float x, float y, Ray ray, Vector3[] corners, Vector3[] normals, out float distance, bool flag)
        {
            distance = 0f;
            return false;
        }

        /// <summary>
        /// Casts a ray through every mesh in the chain that begins at firstNode and is linked by
        /// mttsq. For each triangle mesh it keeps the nearest hit, transforms that point by mtqck
        /// and measures how far it lies from mttub. Returns true when any such distance was
        /// recorded, with distance holding the smallest one.
        /// </summary>
        public override bool muean(jjksp firstNode, float x, float y, Ray ray, out float distance, out jjksp hitNode)
        {
            // float.MaxValue marks "no hit yet", and the final return tests against it.
            distance = float.MaxValue;
            hitNode = null;
            // The explicit cast throws an InvalidCastException if mtrzl holds another non-null
            // type. A null mesh on the first node ends the search at once, even if later nodes
            // carry meshes.
            jjkjn mesh = (jjkjn)firstNode.mtrzl;
            if (mesh == null)
            {
                return false;
            }
            jjksp node = firstNode;
            // Running vertex number across the chain, so each mesh's vertices are numbered after
            // those of the meshes before it.
            uint vertexOffset = 0u;
            while (node != null)
            {
                mesh = (jjkjn)node.mtrzl;
                if (mesh == null)
                {
                    node = node.mttsq;
                    continue;
                }
                int vertexCount = 0;
                // A positive mtqal takes precedence. Otherwise the count is the length of the
                // first present array among mtqaq, mtqan and mtqao, and with none of them it stays
                // 0.
                if (0 < mesh.mtqal)
                {
                    vertexCount = mesh.mtqal;
                }
                else if (mesh.mtqaq != null)
                {
                    vertexCount = mesh.mtqaq.Length;
                }
                else if (mesh.mtqan != null)
                {
                    vertexCount = mesh.mtqan.Length;
                }
                else if (mesh.mtqao != null)
                {
                    vertexCount = mesh.mtqao.Length;
                }
                // Only these two kinds are ray-tested, but every mesh kind still advances
                // vertexOffset below.
                if (mesh.mtqam == jjkmv.mtqbt || mesh.mtqam == jjkmv.mtqbw)
                {
                    Vector3 nearestPoint = default(Vector3);
                    // hitDistance is created once per mesh and passed by ref to every mttwo call
                    // for that mesh, so it carries over from one triangle to the next instead of
                    // being reset.
                    float hitDistance = float.MaxValue;
                    float nearestDistance = float.MaxValue;
                    // Comparing a uint with the int vertexCount - 2 promotes both to long, so a
                    // vertexCount of 0, 1 or 2 produces no passes and no wraparound. A vertexCount
                    // of 6 runs i = 0 and i = 3.
                    for (uint i = 0u; i < vertexCount - 2; i += 3u)
                    {
                        uint index = i;
                        uint index2 = i + 1;
                        uint index3 = i + 2;
                        // i counts up to vertexCount even when indexed. Here the 16-bit list mtqae
                        // is preferred over mtqaf, which is the reverse of the order mueam uses,
                        // and with neither list i is itself the vertex number.
                        if (mesh.mtqae != null)
                        {
                            index = mesh.mtqae[i];
                            index2 = mesh.mtqae[i + 1];
                            index3 = mesh.mtqae[i + 2];
                        }
                        else if (mesh.mtqaf != null)
                        {
                            index = mesh.mtqaf[i];
                            index2 = mesh.mtqaf[i + 1];
                            index3 = mesh.mtqaf[i + 2];
                        }
                        Vector3 p1;
                        Vector3 p2;
                        Vector3 p3;
                        // Positions come from the first present array among mtqaq, mtqan and
                        // mtqao, all of which expose a Vector3 in mtpzl.
                        if (mesh.mtqaq != null)
                        {
                            p1 = mesh.mtqaq[index].mtpzl;
                            p2 = mesh.mtqaq[index2].mtpzl;
                            p3 = mesh.mtqaq[index3].mtpzl;
                        }
                        else if (mesh.mtqan != null)
                        {
                            p1 = mesh.mtqan[index].mtpzl;
                            p2 = mesh.mtqan[index2].mtpzl;
                            p3 = mesh.mtqan[index3].mtpzl;
                        }
                        else if (mesh.mtqao != null)
                        {
                            p1 = mesh.mtqao[index].mtpzl;
                            p2 = mesh.mtqao[index2].mtpzl;
                            p3 = mesh.mtqao[index3].mtpzl;
                        }
                        else
                        {
                            // With no position array, all three corners are the zero vector, which
                            // makes a degenerate triangle at the origin.
                            p3 = (p1 = (p2 = default(Vector3)));
                        }
                        // firstNode, not the current node, is passed along with the chain-wide
                        // vertex number. For example, if the first mesh has 30 vertices, index 4
                        // of the second mesh is passed as 34. hitNode is shared across the whole
                        // chain and ends up with whatever mttwo last assigned to it.
                        Vector3 hitPoint = mttwo(firstNode, ref ray, ref hitDistance, ref hitNode, vertexOffset + index, ref p1, ref p2, ref p3);
                        // The point returned by a call is kept only when that call left
                        // hitDistance below the best seen so far for this mesh.
                        if (hitDistance < nearestDistance)
                        {
                            nearestDistance = hitDistance;
                            nearestPoint = hitPoint;
                        }
                    }
                    // Skipped when no triangle of this mesh lowered hitDistance, so that mesh adds
                    // nothing to distance.
                    if (nearestDistance < float.MaxValue)
                    {
                        Vector3 transformed;
                        // TransformCoordinate applies mtqck including the perspective divide by w,
                        // giving the point that is measured against mttub.
                        Vector3.TransformCoordinate(ref nearestPoint, ref mtqck, out transformed);
                        // A transformed point exactly at the origin does not set distance.
                        if (transformed.X != 0f || transformed.Y != 0f || transformed.Z != 0f)
                        {
                            // This is the Euclidean distance between the transformed hit point and
                            // mttub, e.g. a difference of (3, 4, 0) gives 5; the smallest over the
                            // chain is kept.
                            distance = Math.Min(distance, (float)Math.Sqrt(Math.Pow(transformed.X - mttub.X, 2.0) + Math.Pow(transformed.Y - mttub.Y, 2.0) + Math.Pow(transformed.Z - mttub.Z, 2.0)));
                        }
                    }
                }
                // Advances by the count used for this mesh, whether or not it was ray-tested.
                vertexOffset += (uint)vertexCount;
                node = node.mttsq;
            }
            // True only when at least one mesh gave a hit whose transformed point is not exactly
            // at the origin.
            return distance < float.MaxValue;
        }
    }
}
