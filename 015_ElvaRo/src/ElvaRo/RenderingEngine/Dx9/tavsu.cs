/*
 * Builds and queries vertex geometry for the tavsu engine. rbqzj sweeps a rounded-rectangle
 * profile around the Y axis and writes the result as triangles, three vertices each. rbqzk and
 * rbqzl turn point arrays into tavsq objects by filling tavth arrays in Parallel.For passes.
 * rbqzj, rbqzk and rbqzl each create a tavsq bound to this engine, set rbekj to tavvy.rbelq and
 * store the vertices in rbekk; rbqzj and rbqzk then pass that array to rbetz with true. rbhpy
 * transforms a tavsq's stored positions by a matrix, and rbqzm finds the nearest stored vertex by
 * squared distance.
 */
namespace ElvaRo.RenderingEngine.Dx9 {
    using System;
    using System.Threading.Tasks;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using SharpDX;

    internal partial class tavsu : RenderingEngineBase {
        /// <summary>
        /// Sweeps a profile around the Y axis from angle avwyn to avwyo in avwyl segments. The
        /// profile spans X from avwyp.X + avwyi to avwyp.X + avwyh and has height avwyj centred on
        /// avwyp.Y, with corner radius avwyk and avwym steps per corner arc. The emitted geometry
        /// is a start cap, then avwyl bands between consecutive rings, then an end cap. Every
        /// vertex gets the colour value a. avwyq, avwyr and avwys return reference points set up
        /// before the vertices are built.
        /// </summary>
        public override tawbn rbqzj(float avwyh, float avwyi, float avwyj, float avwyk, int avwyl, int avwym, double avwyn, double avwyo, Vector3 avwyp, ColorRD color, out Vector3 avwyq, out Vector3 avwyr, out Vector3 avwys) {
            // One int taken from the colour is stamped on every emitted vertex.
            int a = color.rbhbh();
            #region Fix parameters
            // Clamps the corner radius to half the height when the height is below half the
            // radius. For example, height 1 and radius 4 gives 1 < 2, so the radius becomes 0.5.
            if (avwyj < avwyk / 2f) {
                avwyk = avwyj / 2f;
            }
            // At least one step per corner arc, because avwym divides the arc step and sets the
            // length of every fan and arc loop below.
            if (avwym < 1) {
                avwym = 1;
            }
            // b and c are the bottom and top Y of the profile.
            float b = avwyp.Y - avwyj / 2f;
            float c = avwyp.Y + avwyj / 2f;
            // (c - b) / 2 equals half the height, so the radius can never exceed it and the two
            // corners on one vertical side can never overlap. For example, height 4 and radius 5
            // passes the first test (4 < 2.5 is false), then becomes 2 here.
            if ((c - b) / 2 < avwyk) {
                avwyk = (c - b) / 2f;
            }
            #endregion
            // d and e are the Y of the lower and upper corner centres.
            float d = (float)(b + avwyk);
            float e = (float)(c - avwyk);
            // f and g are the centre's X and Z. They are added to every emitted position after
            // rotation, on top of the X and Z already built into the profile points.
            float f = avwyp.X;
            float g = avwyp.Z;

            // i is the angle covered by one segment. For example, avwyn 0, avwyo 1 and avwyl 4
            // give 0.25 per segment.
            double i = (avwyo - avwyn) / avwyl;
            // angle is the step along one corner arc, and avwym such steps make a quarter turn.
            // For example, avwym 2 gives PI / 4.
            double angle = Math.PI / avwym / 2;

            // Holds four corner arcs of avwym + 1 points each. Arc k takes indices k * (avwym + 1)
            // through k * (avwym + 1) + avwym, so n ends equal to the array length. All points lie
            // in the plane Z = g.
            Vector3[] vertices = new Vector3[(avwym + 1) * 4];
            float x = 0, y = 0;
            int n = 0;

            #region Add Caps
            // a1 is the centre of the first arc, on the inner X side at the lower Y. a2 is the
            // point straight below it on the bottom edge. a3/a4, a5/a6 and a7/a8 follow the same
            // pattern for the other three corners.
            Vector3 a1 = new Vector3(avwyp.X + avwyi + avwyk, d, g);
            Vector3 a2 = new Vector3(avwyp.X + avwyi + avwyk, b, g);
            double value = Math.PI;
            for (int ai = 0; ai < avwym + 1; ai++) {
                // The last point is pinned to a literal angle instead of the accumulated value, so
                // rounding from repeated value += angle cannot shift where the arc ends. The
                // second arc starts from the same literal.
                if (ai == avwym) {
                    value = 4.71238898038469;
                }
                x = avwyp.X + avwyi + avwyk + (float)(Math.Cos(value) * avwyk);
                y = d + (float)(Math.Sin(value) * avwyk);
                vertices[n++] = new Vector3(x, y, g);
                value += angle;
            }
            // Second arc, around the lower corner centre on the outer X side, running from the
            // first arc's end angle up to 0.
            Vector3 a3 = new Vector3(avwyp.X + avwyh - avwyk, d, g);
            Vector3 a4 = new Vector3(avwyp.X + avwyh - avwyk, b, g);
            value = 4.71238898038469;
            for (int ai = 0; ai < avwym + 1; ai++) {
                if (ai == avwym) {
                    value = 0;
                }
                x = avwyp.X + avwyh - avwyk + (float)(Math.Cos(value) * avwyk);
                y = d + (float)(Math.Sin(value) * avwyk);
                vertices[n++] = new Vector3(x, y, g);
                value += angle;
            }

            d = (float)(b + avwyk);
            e = (float)(c - avwyk);
            // Third arc, around the upper corner centre on the outer X side, running from 0 to
            // PI_Per2Double. Its end is pinned the same way as the first arc's.
            Vector3 a5 = new Vector3(avwyp.X + avwyh - avwyk, e, g);
            Vector3 a6 = new Vector3(avwyp.X + avwyh - avwyk, c, g);
            value = 0;
            for (int ai = 0; ai < avwym + 1; ai++) {
                if (ai == avwym) {
                    value = PI_Per2Double;
                }
                x = avwyp.X + avwyh - avwyk + (float)(Math.Cos(value) * avwyk);
                y = e + (float)(Math.Sin(value) * avwyk);
                vertices[n++] = new Vector3(x, y, g);
                value += angle;
            }
            // Fourth arc, around the upper inner centre, running from PI_Per2Double to PI. PI is
            // the angle the first arc started at, so the outline closes.
            Vector3 a7 = new Vector3(avwyp.X + avwyi + avwyk, e, g);
            Vector3 a8 = new Vector3(avwyp.X + avwyi + avwyk, c, g);
            value = PI_Per2Double;
            for (int ai = 0; ai < avwym + 1; ai++) {
                if (ai == avwym) {
                    value = Math.PI;
                }
                x = avwyp.X + avwyi + avwyk + (float)(Math.Cos(value) * avwyk);
                y = e + (float)(Math.Sin(value) * avwyk);
                vertices[n++] = new Vector3(x, y, g);
                value += angle;
            }
            #endregion
            // j tracks the angle of the ring held in verticesWithRotation. Because j starts at
            // avwyn, that array begins as the profile rotated to the start angle.
            double j = avwyn;
            Matrix r = Matrix.RotationY((float)j);
            var verticesWithRotation = new Vector3[vertices.Length];
            Vector3.TransformCoordinate(vertices, ref r, verticesWithRotation);

            // Corner centres and edge points go through the start rotation r for the start cap and
            // through the end rotation s for the end cap.
            var a1a2Points = new[] {a1, a3, a5, a7};
            var a2a3Points = new[] {a2, a4, a6, a8};
            Vector3[] a1a2PointsTransform, a2a3PointsTransform;
            a1a2PointsTransform = new Vector3[a1a2Points.Length];
            Vector3.TransformCoordinate(a1a2Points, ref r, a1a2PointsTransform);
            a2a3PointsTransform = new Vector3[a2a3Points.Length];
            Vector3.TransformCoordinate(a2a3Points, ref r, a2a3PointsTransform);

            Matrix s = Matrix.RotationY((float)avwyo);
            Vector3[] a1a2PointsEnd = new Vector3[a1a2Points.Length];
            Vector3.TransformCoordinate(a1a2Points, ref s, a1a2PointsEnd);
            Vector3[] a2a3PointsEnd = new Vector3[a2a3Points.Length];
            Vector3.TransformCoordinate(a2a3Points, ref s, a2a3PointsEnd);

            // u is the middle angle of the sweep. v and w lie PI_Per2Double before the start angle
            // and after the end angle.
            Matrix u = Matrix.RotationY((float)(avwyn + avwyo) / 2f);
            Matrix v = Matrix.RotationY((float)(avwyn - PI_Per2Double));
            // xs is the outer X edge at mid height, with Z 0. avwyr and avwys are xs rotated by v
            // and w. None of the three out points gets the f or g offset.
            Vector3 xs = new Vector3(avwyp.X + avwyh, (c + b) / 2f, 0);
            Vector3.TransformCoordinate(ref xs, ref v, out avwyr);
            Matrix w = Matrix.RotationY((float)(avwyo + PI_Per2Double));
            Vector3.TransformCoordinate(ref xs, ref w, out avwys);

            // avwyq is the middle of the profile's X span at mid height, rotated to the middle
            // angle u.
            avwyq = new Vector3(avwyp.X + avwyi + (avwyh - avwyi) / 2f, (b + c) / 2f, 0);
            Vector3.TransformCoordinate(ref avwyq, ref u, out avwyq);

            #region Build Vertices

            // Each cap has four fans of avwym triangles (12 * avwym vertices) plus three 6-vertex
            // pairs. Each segment has four flat quads plus 4 * avwym arc quads, at 6 vertices per
            // quad. With avwym 2 and avwyl 3 that is 42 per cap and 72 per segment, 300 in all.
            // count must land exactly on this total, so any change to the emitted triangles needs
            // the formulas changed with it.
            var groupVerticesCounter = avwym * 4 * 3 + 18;
            var totalVerticesCount = groupVerticesCounter * 2 + avwyl * (24 + avwym * 4 * 6);

            var tavthArr = new tavth[totalVerticesCount];
            int count = 0;
            // index walks the start ring. Each fan below joins one corner centre to consecutive
            // points of its arc. The extra index++ between fans skips from one arc's last point to
            // the next arc's first point, so no fan triangle spans that gap.
            int index = 0;

            // 1
            for (int ai = 0; ai < avwym; ai++) {
                tavthArr[count++] = new tavth(a1a2PointsTransform[0].X + f, a1a2PointsTransform[0].Y, a1a2PointsTransform[0].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                index++;
            }
            index++;
            for (int ai = 0; ai < avwym; ai++) {
                tavthArr[count++] = new tavth(a1a2PointsTransform[1].X + f, a1a2PointsTransform[1].Y, a1a2PointsTransform[1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                index++;
            }
            index++;
            for (int ai = 0; ai < avwym; ai++) {
                tavthArr[count++] = new tavth(a1a2PointsTransform[2].X + f, a1a2PointsTransform[2].Y, a1a2PointsTransform[2].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                index++;
            }
            index++;
            for (int ai = 0; ai < avwym; ai++) {
                tavthArr[count++] = new tavth(a1a2PointsTransform[3].X + f, a1a2PointsTransform[3].Y, a1a2PointsTransform[3].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                index++;
            }

            // Caps
            index = n - 1;
            // These two triangles fill the strip on the inner X side. They use the first and
            // fourth corner centres and the ring points at n - 1 and 0, which sit at the PI ends
            // of those arcs.
            tavthArr[count++] = new tavth(a1a2PointsTransform[0].X + f, a1a2PointsTransform[0].Y, a1a2PointsTransform[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a1a2PointsTransform[3].X + f, a1a2PointsTransform[3].Y, a1a2PointsTransform[3].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[0].X + f, verticesWithRotation[0].Y, verticesWithRotation[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a1a2PointsTransform[0].X + f, a1a2PointsTransform[0].Y, a1a2PointsTransform[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);

            // The edge points a2, a4, a6 and a8 bound the central column of the profile, from
            // bottom to top edge. Two triangles cover it.
            tavthArr[count++] = new tavth(a2a3PointsTransform[0].X + f, a2a3PointsTransform[0].Y, a2a3PointsTransform[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsTransform[1].X + f, a2a3PointsTransform[1].Y, a2a3PointsTransform[1].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsTransform[2].X + f, a2a3PointsTransform[2].Y, a2a3PointsTransform[2].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsTransform[0].X + f, a2a3PointsTransform[0].Y, a2a3PointsTransform[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsTransform[2].X + f, a2a3PointsTransform[2].Y, a2a3PointsTransform[2].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsTransform[3].X + f, a2a3PointsTransform[3].Y, a2a3PointsTransform[3].Z + g, 0, 0, 0, a);

            // Index 2 * avwym + 1 is the last point of the second arc, and index + 1 is the first
            // point of the third. Together with the second and third centres they fill the strip
            // on the outer X side.
            index = avwym * 2 + 1;
            tavthArr[count++] = new tavth(a1a2PointsTransform[1].X + f, a1a2PointsTransform[1].Y, a1a2PointsTransform[1].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a1a2PointsTransform[2].X + f, a1a2PointsTransform[2].Y, a1a2PointsTransform[2].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a1a2PointsTransform[2].X + f, a1a2PointsTransform[2].Y, a1a2PointsTransform[2].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);

            #region Render Pipe
            // Each pass emits one band from the ring in verticesWithRotation (at angle j) to a new
            // ring at j + i. On the last pass j is reset to avwyo - i, so the final ring lands
            // exactly on avwyo despite drift from j += i. For example, avwyn 0, avwyo 1 and avwyl
            // 3 give rings at 1/3, 2/3 and then exactly 1.
            for (int ai = 0; ai < avwyl; ai++) {
                if (ai == avwyl - 1) {
                    j = avwyo - i;
                }
                Matrix matrix = Matrix.RotationY((float)(j + i));

                // The new ring is rotated from the unrotated profile, not from the previous ring,
                // so rotation error does not pile up from band to band.
                var groupVerticesPoints = new Vector3[vertices.Length];
                Vector3.TransformCoordinate(vertices, ref matrix, groupVerticesPoints);

                index = 0;
                // This quad closes the outline between index 0 and n - 1, which is the flat inner
                // X side.
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[n - 1].X + f, groupVerticesPoints[n - 1].Y, groupVerticesPoints[n - 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[n - 1].X + f, verticesWithRotation[n - 1].Y, verticesWithRotation[n - 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[n - 1].X + f, groupVerticesPoints[n - 1].Y, groupVerticesPoints[n - 1].Z + g, 0, 0, 0, a);

                // Quads along the first arc, between indices 0 and avwym.
                for (int ak = 0; ak < avwym; ak++) {
                    tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);
                    index++;
                }

                // index is now avwym. This quad spans from the first arc's end to the second arc's
                // start, which is the flat bottom. Its diagonal is split differently from the arc
                // quads.
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);

                // index++ runs before each quad here, so this loop covers the second arc, starting
                // from avwym + 1.
                for (int ak = 0; ak < avwym; ak++) {
                    index++;
                    tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);
                }
                // This quad spans from the second arc's end at 2 * avwym + 1 to the third arc's
                // start, which is the flat outer X side.
                index++;
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);

                // Quads along the third arc.
                for (int ak = 0; ak < avwym; ak++) {
                    index++;
                    tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);
                }
                // This quad spans from the third arc's end to the fourth arc's start, which is the
                // flat top. It uses the same diagonal split as the bottom quad.
                index++;
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);

                // Quads along the fourth arc. The last quad reaches index + 1 = n - 1, the final
                // profile point.
                for (int ak = 0; ak < avwym; ak++) {
                    index++;
                    tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index].X + f, groupVerticesPoints[index].Y, groupVerticesPoints[index].Z + g, 0, 0, 0, a);
                    tavthArr[count++] = new tavth(groupVerticesPoints[index + 1].X + f, groupVerticesPoints[index + 1].Y, groupVerticesPoints[index + 1].Z + g, 0, 0, 0, a);
                }
                // The new ring becomes the old ring for the next pass. After the loop it holds the
                // final ring at avwyo, which the end cap relies on.
                verticesWithRotation = groupVerticesPoints;
                j += i;
            }
            #endregion
            #region Render Pipe's End Caps

            // The end cap has the same layout as the start cap, but uses the final ring and the
            // corners rotated by s. Each triangle lists its vertices in the reverse order of its
            // start-cap counterpart, so the two caps wind opposite ways.
            index = 0;
            // 1
            for (int ai = 0; ai < avwym; ai++) {
                tavthArr[count++] = new tavth(a1a2PointsEnd[0].X + f, a1a2PointsEnd[0].Y, a1a2PointsEnd[0].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                index++;
            }
            index++;
            for (int ai = 0; ai < avwym; ai++) {
                tavthArr[count++] = new tavth(a1a2PointsEnd[1].X + f, a1a2PointsEnd[1].Y, a1a2PointsEnd[1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                index++;
            }
            index++;
            for (int ai = 0; ai < avwym; ai++) {
                tavthArr[count++] = new tavth(a1a2PointsEnd[2].X + f, a1a2PointsEnd[2].Y, a1a2PointsEnd[2].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                index++;
            }
            index++;
            for (int ai = 0; ai < avwym; ai++) {
                tavthArr[count++] = new tavth(a1a2PointsEnd[3].X + f, a1a2PointsEnd[3].Y, a1a2PointsEnd[3].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
                tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
                index++;
            }

            // This is the inner X strip of the end cap, using the same points as the start cap but
            // in reversed order.
            index = n - 1;
            tavthArr[count++] = new tavth(a1a2PointsEnd[0].X + f, a1a2PointsEnd[0].Y, a1a2PointsEnd[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a1a2PointsEnd[3].X + f, a1a2PointsEnd[3].Y, a1a2PointsEnd[3].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[0].X + f, verticesWithRotation[0].Y, verticesWithRotation[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a1a2PointsEnd[0].X + f, a1a2PointsEnd[0].Y, a1a2PointsEnd[0].Z + g, 0, 0, 0, a);

            // The central column, reversed relative to the start cap.
            tavthArr[count++] = new tavth(a2a3PointsEnd[0].X + f, a2a3PointsEnd[0].Y, a2a3PointsEnd[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsEnd[2].X + f, a2a3PointsEnd[2].Y, a2a3PointsEnd[2].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsEnd[1].X + f, a2a3PointsEnd[1].Y, a2a3PointsEnd[1].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsEnd[0].X + f, a2a3PointsEnd[0].Y, a2a3PointsEnd[0].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsEnd[3].X + f, a2a3PointsEnd[3].Y, a2a3PointsEnd[3].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a2a3PointsEnd[2].X + f, a2a3PointsEnd[2].Y, a2a3PointsEnd[2].Z + g, 0, 0, 0, a);

            // The outer X strip, reversed relative to the start cap.
            index = avwym * 2 + 1;
            tavthArr[count++] = new tavth(a1a2PointsEnd[1].X + f, a1a2PointsEnd[1].Y, a1a2PointsEnd[1].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a1a2PointsEnd[2].X + f, a1a2PointsEnd[2].Y, a1a2PointsEnd[2].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(a1a2PointsEnd[2].X + f, a1a2PointsEnd[2].Y, a1a2PointsEnd[2].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index + 1].X + f, verticesWithRotation[index + 1].Y, verticesWithRotation[index + 1].Z + g, 0, 0, 0, a);
            tavthArr[count++] = new tavth(verticesWithRotation[index].X + f, verticesWithRotation[index].Y, verticesWithRotation[index].Z + g, 0, 0, 0, a);
            #endregion
            #endregion

            // The result is bound to this engine and keeps tavthArr as rbekk. rbetz is called on
            // that same array with true before the object is returned.
            tavsq tavtq;
            tavtq = new tavsq(this) {
                rbekj = tavvy.rbelq,
                rbekk = tavthArr,
            };
            rbetz(tavtq.rbekk, true);
            return tavtq;
        }

        /// <summary>
        /// Converts the point array avwyh into a tavsq with one tavth per point. The work runs
        /// through a helper object, because a Parallel.For callback receives only the index. avwyi
        /// is kept on the helper as rbewg.
        /// </summary>
        public override tawbn rbqzk(PointDouble3D[] avwyh, int avwyi, jjbmh avwyj, out tawbn avwyk) {
            xtxwx tavsux = new xtxwx();
            tavsux.rbexp = avwyh;
            tavsux.rbewg = avwyi;
            tavsux.rbexb = new tavsq(this);
            tavsux.rbexb.rbekj = tavvy.rbelq;
            int ai = tavsux.rbexp.Length;
            tavsux.rbexb.rbekk = new tavth[ai];
            // rbexq runs once for each index from 0 to ai - 1, under the options in tavrp.rbegm,
            // in no fixed order across threads.
            Parallel.For(0, ai, tavrp.rbegm, tavsux.rbexq);
            rbetz(tavsux.rbexb.rbekk, true);
            // When avwyj.rbgzr.A is below 255, a second tavsq is built with its own array, filled
            // by Array.Copy from the first one. rbeua runs on that copy only, and the copy goes
            // out through avwyk. Otherwise avwyk is null. Either way the first object is the
            // return value.
            if (avwyj.rbgzr.A < 255) {
                tavsq tavtqCopy = new tavsq(this);
                tavtqCopy.rbekj = tavsux.rbexb.rbekj;
                tavtqCopy.rbekk = new tavth[ai];
                Array.Copy(tavsux.rbexb.rbekk, tavtqCopy.rbekk, ai);
                rbeua(tavtqCopy.rbekk);
                avwyk = tavtqCopy;
            } else {
                avwyk = null;
            }
            return tavsux.rbexb;
        }

        /// <summary>
        /// Applies matrix avwyi to every stored vertex position and writes X, Y and Z into one of
        /// two caller-owned buffers. It writes to avwyj when rbekn is set; rbekn wins even if rbekk
        /// is also set. It writes to avwyk when only rbekk is set. The buffer not written is set to
        /// null.
        /// </summary>
        public override void rbhpy(tawbn avwyh, ref Matrix avwyi, ref Vector3[] avwyj, ref Vector3[] avwyk) {
            tavsq tavtqState = avwyh as tavsq;
            // If avwyh is not a tavsq, both ref arguments are left as they were. They are also
            // left unchanged when rbekn and rbekk are both null.
            if (tavtqState == null) {
                return;
            }
            Vector3 tb;
            if (tavtqState.rbekn != null) {
                avwyk = null;
                int ai = tavtqState.rbekn.Length;
                // The buffer is replaced only when it is null or its length differs, so repeated
                // calls for the same object reuse it.
                if (avwyj == null || ai != avwyj.Length) {
                    avwyj = new Vector3[ai];
                }
                var tavtjTransformedPoints = tavtqState.rbekn;
                for (int aj = 0; aj < ai; aj++) {
                    // Only the X, Y and Z of each transform result are copied into the buffer.
                    Vector3.Transform(ref tavtjTransformedPoints[aj].rbejm, ref avwyi, out tb);
                    avwyj[aj].X = tb.X;
                    avwyj[aj].Y = tb.Y;
                    avwyj[aj].Z = tb.Z;
                }
            } else if (tavtqState.rbekk != null) {
                avwyj = null;
                int ak = tavtqState.rbekk.Length;
                // Same reuse rule as above, applied to avwyk.
                if (avwyk == null || ak != avwyk.Length) {
                    avwyk = new Vector3[ak];
                }
                var vertexPoints = tavtqState.rbekk;
                for (int aj = 0; aj < ak; aj++) {
                    Vector3.Transform(ref vertexPoints[aj].rbejm, ref avwyi, out tb);
                    avwyk[aj].X = tb.X;
                    avwyk[aj].Y = tb.Y;
                    avwyk[aj].Z = tb.Z;
                }
            }
        }

        /// <summary>
        /// Builds a tavsq from avwyh plus the optional avwyi. A null avwyi counts as zero points.
        /// The vertex array is sized for both arrays together. rbiem runs on avwyh with true, true
        /// before any conversion.
        /// </summary>
        public override tawbn rbqzl(PointFloat3DNormal[] avwyh, PointFloat3DNormal[] avwyi) {
            xtxwy tavsuy = new xtxwy();
            tavsuy.rbexr = avwyh;
            tavsuy.rbext = avwyi;
            rbiem(tavsuy.rbexr, true, true);
            tavsuy.rbexb = new tavsq(this);
            tavsuy.rbexb.rbekj = tavvy.rbelq;
            int ai = tavsuy.rbexr.Length;
            int aj = 0;
            if (tavsuy.rbext != null) {
                aj = tavsuy.rbext.Length;
            }
            tavsuy.rbexb.rbekk = new tavth[ai + aj];
            // The first pass fills entries through rbexu. rbexs is set to ai only after this pass
            // and before the second pass over avwyi through rbexv, so that second pass sees the
            // first array's count. When aj is 0 the second Parallel.For runs nothing.
            Parallel.For(0, ai, tavrp.rbegm, tavsuy.rbexu);
            tavsuy.rbexs = ai;
            Parallel.For(0, aj, tavrp.rbegm, tavsuy.rbexv);
            return tavsuy.rbexb;
        }


        /// <summary>
        /// Scans every vertex in rbekk for the smallest squared distance to avwyi and stores that
        /// minimum in avwyj. The return value is t as the loop leaves it: the squared distance to
        /// the final vertex, or NaN when rbekk is empty. In the empty case avwyj stays
        /// float.MaxValue.
        /// </summary>
        public override float rbqzm(tawbn avwyh, ref Vector3 avwyi, ref float avwyj) {
            tavsq tavtqState = avwyh as tavsq;
            if (tavtqState != null) {
                float t;
                t = float.NaN;
                tavth[] newTavthArray = tavtqState.rbekk;
                int ai = newTavthArray.Length;
                avwyj = float.MaxValue;
                for (int aj = 0; aj < ai; aj++) {
                    // Squared distance keeps the same ordering as true distance without a square
                    // root per vertex.
                    t = Vector3.DistanceSquared(avwyi, newTavthArray[aj].rbejm);
                    if (t < avwyj) {
                        avwyj = t;
                    }
                }
                return t;
            } else {
                // For anything other than a tavsq the result is NaN and avwyj is not touched.
                return float.NaN;
            }
        }
    }
}
